/*
 * Shows one class folder as a title plus a row of up to four folder buttons in lstViewWrap, and
 * turns clicks on them into events. BandData stores the folder in m_Source and picks a binder by
 * child count. Each binder calls the binder for one fewer level first, so the buttons are added in
 * child order, and the button at position i is wired to the handler that raises the event for
 * ChildrenFolder[i]. An empty folder gets a single placeholder button with a packaged image.
 * Exceptions raised while handling a click or a title mouse-down are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Galrarix.B.Model;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// ucCompanyClassFolder.xaml 的交互逻辑
    /// </summary>
    public partial class ucCompanyClassFolder : UserControl
    {
        public ucCompanyClassFolder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 第一层按钮点击
        /// </summary>
        public event ImageButtonClickEvent LeftRight0Click;
        /// <summary>
        /// 第二层按钮点击
        /// </summary>
        public event ImageButtonClickEvent LeftRight1Click;
        /// <summary>
        /// 第三层按钮点击
        /// </summary>
        public event ImageButtonClickEvent LeftRight10Click;
        /// <summary>
        /// 第四层按钮点击
        /// </summary>
        public event ImageButtonClickEvent LeftRight11Click;


        /// <summary>
        /// 标题双击事件
        /// </summary>
        public event EventHandler ClassDoubleClick;




        /// <summary>
        /// Folder last passed to BandData; the click handlers read its ChildrenFolder at click time
        /// by the fixed indices 0 to 3.
        /// </summary>
        ClassForder m_Source;




        private void BandNoProduct()
        {
            // Placeholder for an empty folder: it uses BigFolderButtonStyle and the packaged
            // kong.png icon, and has no text and no Click handler, so it raises no event.
            ImageButton ibn = new ImageButton();
            ibn.Style = Resources["BigFolderButtonStyle"] as Style;
            Uri uri = new Uri("pack://application:,,,/mdOfflinePlgin;component/images/kong.png");  // 生成BitmapImage，并从压缩包读取图标
            BitmapImage src = new BitmapImage(uri);
            ibn.IconUrl = src;

            this.lstViewWrap.Children.Add(ibn);
        }




        /// <summary>
        /// 绑定一级
        /// </summary>
        /// <param name="pdtFolder"></param>
        /// <param name="isFinish"></param>
        private void BandOneProduct(ProductFolder pdtFolder, string strRes, bool isFinish = true)
        {
            // The first child's button raises LeftRight0Click through Lr0_Click; its icon is
            // loaded from the file named by the folder's IconUrl.
            ImageButton ibn = new ImageButton();
            ibn.Style = Resources["FolderButtonStyle"] as Style;
            ibn.IconUrl = ImageSourceHelper.GetImageSourceByFile(pdtFolder.IconUrl);
            ibn.Click += Lr0_Click;
            ibn.Text = pdtFolder.Title;
            this.lstViewWrap.Children.Add(ibn);

        }

        /// <summary>
        /// 绑定二级
        /// </summary>
        /// <param name="pdtOneFolder"></param>
        /// <param name="pdtTwoFolder"></param>
        /// <param name="isFinish"></param>
        private void BandTwoProduct(ProductFolder pdtOneFolder, ProductFolder pdtTwoFolder, bool isFinish = true)
        {
            // Binding level one first puts the first child's button before the second's, e.g. two
            // children give buttons [child0→Lr0_Click, child1→Lr1_Click].
            BandOneProduct(pdtOneFolder, "FolderButtonStyle", false);

            ImageButton ibn = new ImageButton();
            ibn.Style = Resources["FolderButtonStyle"] as Style;
            ibn.IconUrl = ImageSourceHelper.GetImageSourceByFile(pdtTwoFolder.IconUrl);
            ibn.Click += Lr1_Click;
            ibn.Text = pdtTwoFolder.Title;
            this.lstViewWrap.Children.Add(ibn);

        }

        /// <summary>
        /// 绑定三级
        /// </summary>
        /// <param name="pdtOneFolder"></param>
        /// <param name="pdtTwoFolder"></param>
        /// <param name="pdtThreeFolder"></param>
        /// <param name="isFinish"></param>
        private void BandThreeProduct(ProductFolder pdtOneFolder, ProductFolder pdtTwoFolder, ProductFolder pdtThreeFolder, bool isFinish = true)
        {
            // Reuses the two-level chain, so the third child's button comes last and is wired to
            // Lr10_Click.
            BandTwoProduct(pdtOneFolder, pdtTwoFolder, false);

            ImageButton ibn = new ImageButton();
            ibn.Style = Resources["FolderButtonStyle"] as Style;
            ibn.IconUrl = ImageSourceHelper.GetImageSourceByFile(pdtThreeFolder.IconUrl);
            ibn.Click += Lr10_Click;
            ibn.Text = pdtThreeFolder.Title;
            this.lstViewWrap.Children.Add(ibn);

        }

        private void BandFourProduct(ProductFolder pdtOneFolder, ProductFolder pdtTwoFolder, ProductFolder pdtThreeFolder, ProductFolder pdtFourFolder)
        {
            // For four children, the chain Four→Three→Two→One adds four buttons in order, wired to
            // Lr0, Lr1, Lr10 and Lr11, which raise the events for ChildrenFolder[0] to [3].
            BandThreeProduct(pdtOneFolder, pdtTwoFolder, pdtThreeFolder, false);

            ImageButton ibn = new ImageButton();
            ibn.Style = Resources["FolderButtonStyle"] as Style;
            ibn.IconUrl = ImageSourceHelper.GetImageSourceByFile(pdtFourFolder.IconUrl);
            ibn.Click += Lr11_Click;
            ibn.Text = pdtFourFolder.Title;
            this.lstViewWrap.Children.Add(ibn);

        }



        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="source"></param>
        public void BandData(ClassForder source)
        {
            // Buttons are only added here and lstViewWrap is not cleared, so a second call appends
            // to the existing buttons.
            this.txtTitle.Text = source.Title;

            m_Source = source;

            List<ProductFolder> lstChild = source.ChildrenFolder;

            // Zero children bind the placeholder and return before the count checks.
            if (lstChild.Count == 0)
            {
                BandNoProduct();
                return;
            }

            if (lstChild.Count == 1)
            {
                BandOneProduct(lstChild[0], "BigFolderButtonStyle");
            }
            else if (lstChild.Count == 2)
            {
                BandTwoProduct(lstChild[0], lstChild[1]);
            }
            // This chain is a separate if, but the counts exclude each other, so at most one
            // binder runs; five or more children match no branch, so no buttons are added.
            if (lstChild.Count == 3)
            {
                BandThreeProduct(lstChild[0], lstChild[1], lstChild[2]);
            }
            else if (lstChild.Count == 4)
            {
                BandFourProduct(lstChild[0], lstChild[1], lstChild[2], lstChild[3]);
            }
        }


        private void Lr11_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The event is raised only when a subscriber is attached, and it receives the
                // fourth child, looked up when the click happens.
                if (this.LeftRight11Click != null)
                {
                    this.LeftRight11Click(this.m_Source.ChildrenFolder[3]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// 第三层按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lr10_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.LeftRight10Click != null)
                {
                    // The third button's click passes ChildrenFolder[2] to LeftRight10Click
                    // subscribers.
                    this.LeftRight10Click(this.m_Source.ChildrenFolder[2]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Lr1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.LeftRight1Click != null)
                {
                    // The second button's click passes ChildrenFolder[1] to LeftRight1Click
                    // subscribers.
                    this.LeftRight1Click(m_Source.ChildrenFolder[1]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Lr0_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.LeftRight0Click != null)
                {
                    // The first button's click passes ChildrenFolder[0] to LeftRight0Click
                    // subscribers.
                    this.LeftRight0Click(m_Source.ChildrenFolder[0]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void bdTitil_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ClassDoubleClick is raised on each mouse-down on the title without a ClickCount
                // check, with m_Source as sender and null event args.
                if (this.ClassDoubleClick != null)
                {
                    this.ClassDoubleClick(this.m_Source, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
