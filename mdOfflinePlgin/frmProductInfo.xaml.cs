/*
 * Shows one product in an offline window. BandOfflineData looks the product up through a remoting
 * service and hands it to InitalProductInfo, which fills the title and brief, the picture strip,
 * the WX image and the technical-parameter grid. Images are read from local offline paths, and the
 * remoting factory is asked for a file first when it is missing. m_ProductObj holds the product
 * set by InitalProductInfo and is read later by the model-building and image-view handlers, so
 * InitalProductInfo must run before them. Building a model reads the selected grid row, then
 * either opens a download window when the link is remote or generates the model from a local model
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Linq;

using Galrarix.B.Model;
using Galrarix.B.Offline.BLL;
using Galrarix.B.RemotingModel;
using Galrarix.Wpf.Utility;
using MdFile;


namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// frmProductInfo.xaml 的交互逻辑
    /// </summary>
    public partial class frmProductInfo : OfflineBaseWindows
    {
        /// <summary>
        /// Product currently shown; it is set only by InitalProductInfo and read by
        /// MakeModelByLocalPath, btnSaveName_Click and ImagePicView, which dereference it without a
        /// null check.
        /// </summary>
        ProductObj m_ProductObj;
        public frmProductInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化产品信息
        /// </summary>
        /// <param name="pdt"></param>
        public void InitalProductInfo(ProductObj pdt)
        {
            // A failure in any binding step is shown in a message box, and LoadDataFlag is still
            // set after the catch, so the window counts as loaded even when only part of the
            // binding succeeded.
            try
            {
                m_ProductObj = pdt;
                txtProductTitile.Text = pdt.Name;
                txtProductInfo.Text = pdt.ProdBrief;

                this.Title = pdt.Name;

                // The product ID is also used as the package ID for the picture and parameter
                // lookups.
                BandImage(pdt.ID);

                BandYBImage(pdt);

                BandJSCS(pdt.ID);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            this.LoadDataFlag = true;
        }

        /// <summary>
        /// 构造产品级参数
        /// </summary>
        /// <param name="strPkgId"></param>
        /// <param name="dicColumnName"></param>
        /// <returns></returns>
        private DataTable MakeJSCS(string strPkgId, Dictionary<string, string> dicColumnName)
        {
            // Fetches the property list and the configuration list for the same package and lets
            // ProductProBLL.MakeJSSC combine them into one table; dicColumnName is the caller's
            // own instance, so anything MakeJSSC puts in it is visible to the caller.
            ProductProRemoting prdtproremoting = (ProductProRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductProRemoting");
            ProductStuRemoting prdtsturemoting = (ProductStuRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductStuRemoting");

            List<ProductProObj> lstPdtPro = prdtproremoting.GetProductProListByPkgID(strPkgId);
            List<ProductStuObj> lstPdtStu = prdtsturemoting.GetProductStuObjList(strPkgId);
            return ProductProBLL.MakeJSSC(lstPdtPro, lstPdtStu, dicColumnName);
        }




        /// <summary>
        /// 绑定产品技术参数
        /// </summary>
        /// <param name="strPkgId"></param>
        public void BandJSCS(string strPkgId)
        {
            ProductProRemoting prdtproremoting = (ProductProRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductProRemoting");

            // The dictionary starts empty, and the same instance goes to MakeJSCS and then to
            // MakeRow, so the grid rows are built with whatever column names were produced along
            // with the table.
            Dictionary<string, string> dicColumnName = new Dictionary<string, string>();
            DataTable tb = MakeJSCS(strPkgId, dicColumnName);
            dataGrid.MakeRow(tb, dicColumnName);
        }


        /// <summary>
        /// 绑定图片
        /// </summary>
        /// <param name="pdtId"></param>
        private void BandImage(string pdtId)
        {
            ProductPictureRemoting prdtpicremoting =
                (ProductPictureRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductPictureRemoting");

            // Each picture becomes one ShowImgObj: entity pictures fill Modelmap and leave
            // Physicalmap empty, and the others do the reverse, so exactly one of the two paths is
            // set per item.
            List<ProductPictureObj> lstPic = prdtpicremoting.GetPictureByPkgId(pdtId);
            List<ShowImgObj> lstImg = new List<ShowImgObj>();

            foreach (ProductPictureObj p in lstPic)
            {
                ShowImgObj s = new ShowImgObj();
                if (p.IsEntityPic)
                {
                    string strPicPath = ImageUtility.GetOfflinePkgSWImagePath(pdtId, p.Id, true);
                    // A missing local file is requested from the remoting factory under the
                    // ProductSwImage key, and the path is assigned afterwards whether or not the
                    // file now exists.
                    if (!File.Exists(strPicPath))
                    {
                        RemotingObjFactory.GetObjectImage("ProductSwImage",pdtId, p.Id);
                    }
                    s.Modelmap = strPicPath;
                    s.Physicalmap = "";
                }
                else
                {
                    string strPicPath = ImageUtility.GetOfflinePkgImagePath(pdtId, p.Id, true);
                    if (!File.Exists(strPicPath))
                    {
                        RemotingObjFactory.GetObjectImage("ProductImage", pdtId, p.Id);
                    }
                    s.Physicalmap = strPicPath;
                    s.Modelmap = "";
                }
                // Keeps the source picture record on the item so the picture control can reach it
                // later.
                s.Tag = p;

                lstImg.Add(s);
            }
            ucProdPicShow.ImageBand(lstImg);
        }
        private void BandYBImage(ProductObj pdt)
        {
            // A product without HasWX leaves imageWX untouched, so it keeps whatever source it
            // already had.
            if (pdt.HasWX)
            {
                string strPath = ImageUtility.GetOfflinePkgWXImagePath(pdt.ID, true);
                // The second File.Exists check decides the result after the download attempt: the
                // image is shown only if the file is present now, and otherwise the source is
                // cleared. The picture id passed here is 0.
                if (!File.Exists(strPath))
                {
                    RemotingObjFactory.GetObjectImage("ProductWXImage",pdt.ID, 0);
                }
                if (File.Exists(strPath))
                {
                    this.imageWX.Source = ImageSourceHelper.GetImageSourceByFile(strPath);
                }
                else
                {
                    this.imageWX.Source = null;
                }
            }
        }



        //起用本地生成模型
        public void MakeModelByLocalPath()
        {
            try
            {

                // The selected row is a Grid whose column 0 is expected to be a TextBlock holding
                // the configuration ID; MakeDicValue collects the row values that are later passed
                // to OpenModel.
                if (dataGrid.SelectedItem == null)
                {
                    return;
                }

                Grid gd = dataGrid.SelectedItem as Grid;
                if (gd == null)
                {
                    return;
                }
                UIElement txtColumn = dataGrid.GetColumnControl(gd, 0);
                if (txtColumn == null)
                {
                    return;
                }

                string strStuid = (txtColumn as TextBlock).Text;
                Dictionary<string, string> dicSaveName = dataGrid.MakeDicValue(gd);


                ProductStuRemoting prdtsturemoting =
                    (ProductStuRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductStuRemoting");

                ProductStuObj stuObj = prdtsturemoting.GetProductStuObjById(strStuid, m_ProductObj.ID);

                //先取单文件


                string strFilename = AppUtility.GetModelDBPath(m_ProductObj.ID, m_ProductObj.Name, true);
                // The local model database for this product must exist; otherwise the user is told
                // and nothing else runs.
                if (!File.Exists(strFilename))
                {
                    MessageBox.Show("文件不存在，无法生成模型");
                    return;
                }



                // These SoftReg fields are set before MdFileCheckList is called; a result of 1
                // from the check ends the build without a message from this method.
                Galrarix.Lisence.SoftReg.ProdID = "MDB";
                Galrarix.Lisence.SoftReg.SoftName = "迈迪宝";
                Galrarix.Lisence.SoftReg.isMain = false;

                if (CommonCls.MdFileCheckList() == 1)
                {
                    return;
                }

                Galrarix.MdFile md = new Galrarix.MdFile(m_ProductObj.ID, m_ProductObj.Name, strFilename);

                try
                {
                    // If the version read fails, the error is shown on the UI thread through the
                    // Dispatcher and the build ends; the return inside the lambda only leaves the
                    // lambda.
                    md.GetFileVerison();
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }));
                    return;
                }

                //产品配置
                if (stuObj == null)
                {
                    // A configuration ID with no match for this product ends the build silently,
                    // after the file and version checks have already run.
                    return;
                }

                // WriteFiles receives the configuration's SkuName before OpenModel opens the model
                // for the same SkuName, together with the row values in dicSaveName.
                md.WriteFiles(stuObj.SkuName);


                string strTempPath = md.GetTempPath;



                string strMainFile = md.GetMainFile;

                Galrarix.SolidWorksSession.OpenModel(md, stuObj.SkuName, dicSaveName);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 生成模型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveName_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                if (dataGrid.SelectedItem == null)
                {
                    return;
                }

                Grid gd = dataGrid.SelectedItem as Grid;
                if (gd == null)
                {
                    return;
                }
                UIElement txtColumn = dataGrid.GetColumnControl(gd, 0);
                if (txtColumn == null)
                {
                    return;
                }

                string strStuid = (txtColumn as TextBlock).Text;
                // strStuid and dicSaveName are used only on the remote branch;
                // MakeModelByLocalPath reads the selection again by itself.
                Dictionary<string, string> dicSaveName = dataGrid.MakeDicValue(gd);


                //是"1" 是远程调用
                //其余的是 本地文件

                if (RemotingObjFactory.LinkType == "1")
                {
                    MaekFile(strStuid,m_ProductObj.ID, m_ProductObj.Name, dicSaveName);
                }
                else
                {
                    MakeModelByLocalPath();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(),"错误提示",MessageBoxButton.OK,MessageBoxImage.Error);
            }


        }

        //封装成文件
        public void MaekFile(string stuId,string strProdID,string strProName,Dictionary<string,string> dicV)
        {

            string url = @"http://{0}:{1}/cGtnL214_";



            ProductStuRemoting prdtsturemoting =
                (ProductStuRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductStuRemoting");

            // The configuration is looked up first because its SkuName goes into the link form
            // below. Any '&' in SkuName is replaced by '☆' so it cannot split the query, and the
            // values are joined as key:value pairs separated by ';', e.g. {A:10, B:20} gives
            // A:10;B:20.
            ProductStuObj stuObj = prdtsturemoting.GetProductStuObjById(stuId,strProdID);

            //先取单文件

            string strFilename = AppUtility.GetModelDBPath(strProdID, strProName, true);

            // The endpoint port is the one after the remoting port, e.g. RemotingPort "8080" gives
            // 8081; int.Parse throws on a non-numeric port, and the exception reaches the caller's
            // catch.
            int iPort = int.Parse(RemotingObjFactory.RemotingPort);
            iPort++;
            string strUrl = string.Format(url, RemotingObjFactory.RemotingIp, iPort.ToString());

            // 005's window takes the product, the configuration and the values in its link form
            // (its model path is strFilename's), and does its own work after Show returns.
            frmDownloadModel f = new frmDownloadModel("prodid=" + strProdID + "&prodname=" + AppUtility.UrlEncoder(strProName)
                + "&skuname=" + stuObj.SkuName.Replace('&', '☆') + "&ver=0&param=" + string.Join(";", dicV.Select(x => x.Key + ":" + x.Value)));


            // Show is modeless, so MaekFile returns as soon as the window opens.
            f.Show();
        }

        public override void BandOfflineData(string objId)
        {
            // Every path sets LoadDataFlag: directly when the product is not found or the lookup
            // throws, and through InitalProductInfo otherwise.
            try
            {
                ProductRemoting prdtpkgremoting = (ProductRemoting)RemotingObjFactory.GetRemotingServiceObj("ProductRemoting");

                ProductObj pkgObj = prdtpkgremoting.GetProductObjById(objId);

                if (pkgObj == null)
                {
                    this.LoadDataFlag = true;
                    return;
                }
                InitalProductInfo(pkgObj);
            }
            catch (Exception ex)
            {
                this.LoadDataFlag = true;
                MessageBox.Show(ex.Message,"错误提示",MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 微信图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageWX_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the viewer; single clicks do nothing.
            if (e.ClickCount == 2)
            {
                ImagePicView();
            }
        }
        private void ImagePicView()
        {
            // Unlike BandYBImage, this does not check HasWX; it tries the download when the file
            // is missing and opens the viewer only if the file then exists.
            string strPath = ImageUtility.GetOfflinePkgWXImagePath(m_ProductObj.ID, true);
            if (!File.Exists(strPath))
            {
                RemotingObjFactory.GetObjectImage("ProductWXImage", m_ProductObj.ID, 0);
            }
            if (File.Exists(strPath))
            {
                frmImageView.Show(strPath);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button gives the same view as double-clicking the image.
            ImagePicView();
        }
    }
}
