/*
 * Base window that loads its data behind a progress window and offers a delete menu for product
 * packages. LoadData shows a frmProcess window and starts a thread whose only job is to dispatch
 * BandOfflineData back onto this window's dispatcher thread, where a subclass does the actual
 * binding. The progress window is closed only by the DataLoadFinishEvent handler, and that event
 * is raised only when LoadDataFlag is set to true, so an override must set the flag when it is
 * done. CreateContextMenu ties a delete item to an image button whose Tag holds a ProductObj, and
 * clicking it removes that package remotely and then deletes its local folder.
 */
using System;
using System.Windows;
using Galrarix.Wpf.Controls;
using System.Windows.Controls;
using System.Threading;
using Galrarix.B.RemotingModel;
using Galrarix.B.Offline.Plgin;
namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 容器窗体的父类
    /// 系统中的容器窗体都从此继承
    /// </summary>
    public class OfflineBaseWindows : BaseWindow
    {
        /// <summary>
        /// Progress window shared by both LoadData overloads; null means none is showing, and a new
        /// one is created on the next load after the old one is closed.
        /// </summary>
        frmProcess m_ProcessFrm;
        /// <summary>
        /// 数据加载标志
        /// </summary>
        private bool m_LoadDataFlag = false;
        public event EventHandler DataLoadFinishEvent;
        public bool LoadDataFlag
        {
            get
            {
                return m_LoadDataFlag;
            }
            set
            {
                m_LoadDataFlag = value;
                // Setting true raises DataLoadFinishEvent with a null sender and null args;
                // setting false, or setting true with no subscribers, only stores the value.
                if (value && DataLoadFinishEvent != null)
                    DataLoadFinishEvent(null, null);
            }
        }

        /// <summary>
        /// 绑定容器窗体事件
        /// </summary>
        public void LoadData()
        {
            // Each call adds one more subscription, so after repeated loads the handler runs
            // several times per event; the null check in the handler turns the later runs into
            // no-ops.
            DataLoadFinishEvent += new EventHandler(OfflineBaseWindows_DataLoadFinishEvent);
            if (m_ProcessFrm == null)
                m_ProcessFrm = new frmProcess();

            // The thread does no loading itself: Dispatcher.Invoke blocks it until BandOfflineData
            // has run on the window's own thread, where UI elements may be touched.
            Thread thread = new Thread(new ThreadStart(
                delegate()
                {
                    Dispatcher.Invoke(new Action(delegate()
                    {
                        BandOfflineData();
                    }));
                }));
            thread.Start();
            m_ProcessFrm.Owner = this;
            m_ProcessFrm.Show();
        }

        void OfflineBaseWindows_DataLoadFinishEvent(object sender, EventArgs e)
        {
            if (m_ProcessFrm != null)
            {
                m_ProcessFrm.Close();
                // The field is cleared so that the next LoadData creates a fresh window, since a
                // closed WPF window cannot be shown again.
                m_ProcessFrm = null;
            }
        }

        /// <summary>
        /// 绑定容器窗体事件
        /// </summary>
        public virtual void BandOfflineData()
        {
        }

        /// <summary>
        /// 绑定容器窗体事件
        /// </summary>
        public virtual void BandOfflineData(string objId)
        {

        }

        /// <summary>
        /// 绑定容器窗体事件
        /// </summary>
        /// <param name="objId"></param>
        public void LoadData(string objId)
        {
            // The try covers only showing the window and starting the thread; an exception from
            // BandOfflineData(objId) surfaces through Dispatcher.Invoke on the background thread,
            // not here.
            try
            {
                DataLoadFinishEvent += new EventHandler(OfflineBaseWindows_DataLoadFinishEvent);
                if (m_ProcessFrm == null)
                    m_ProcessFrm = new frmProcess();

                m_ProcessFrm.Show();
                Thread thread = new Thread(new ThreadStart(
                    delegate()
                    {
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            BandOfflineData(objId);
                        }));
                    }));
                thread.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 创建菜单
        /// </summary>
        /// <returns></returns>
        public ContextMenu CreateContextMenu(ImageButton imgButton)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem mitem = new MenuItem();
            mitem.Header = "删除";
            mitem.Click += new RoutedEventHandler(MenuItem_Click);
            // The button is stored in Tag so that the shared click handler can tell which package
            // to delete.
            mitem.Tag = imgButton;
            menu.Items.Add(mitem);
            return menu;
        }

        /// <summary>
        /// 菜单事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = sender as MenuItem;
            if (mitem == null) return;
            ImageButton imgBtn = mitem.Tag as ImageButton;
            if (imgBtn == null) return;
            // Nothing happens unless the menu item's Tag is an ImageButton whose own Tag is a
            // ProductObj.
            ProductObj pdkObj = imgBtn.Tag as ProductObj;
            if (pdkObj != null)
            {
                //删除包
                DeletProject(pdkObj);
            }
        }

        /// <summary>
        /// 删除专辑
        /// </summary>
        /// <param name="pdkObj">专辑对象</param>
        private void DeletProject(ProductObj pdkObj)
        {
            // Remote records are deleted first, then the local package folder with all its
            // contents; if the folder delete throws, the remote deletion has already happened.
            ProductRemoting pdkRemot = RemotingObjFactory.GetRemotingServiceObj("ProductRemoting") as ProductRemoting;
            pdkRemot.DeleteAllInfoById(pdkObj.ID);
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(AppUtility.GetOfflinePkgFolder(pdkObj.ID, true));
            dir.Delete(true);
        }
    }
}
