/*
 * Shows a strip of picture thumbnails and one large picture for a list of ShowImgObj items. Each
 * item carries a model path and a physical path. m_ShowType chooses which path is used, and
 * m_Source keeps the bound list. ImageBand rebuilds the strip. Along the way, IsShowChangeBtn may
 * force the mode, and the first existing file becomes the large picture. Clicking a thumbnail
 * shows that item's picture in the large view. The toggle button flips the mode and calls
 * ImageBand again on m_Source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Galrarix.Wpf.Controls;
using Galrarix.Wpf.Utility;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// ucProductPictureShow.xaml 的交互逻辑
    /// </summary>
    public partial class ucProductPictureShow : UserControl
    {

        public ucProductPictureShow()
        {
            InitializeComponent();
        }



        /// <summary>
        /// The mode is set by IsShowChangeBtn when only one kind exists and flipped by the toggle
        /// button. ImageBand and Btn_Click read it.
        /// </summary>
        private PicShowType m_ShowType = PicShowType.Modelmap;

        /// <summary>
        /// This holds the last non-empty list given to ImageBand, so a mode toggle can rebuild the
        /// strip from it.
        /// </summary>
        private List<ShowImgObj> m_Source;

        /// <summary>
        /// It returns true only when some item has each kind of path. When only one kind is
        /// present, the mode is forced to that kind. When both or neither are present, the mode is
        /// left as it is. A null path differs from "", so it counts as present.
        /// </summary>
        private bool IsShowChangeBtn(List<ShowImgObj> lst)
        {
            bool bModelmap = false;
            bool bPhysicalmap = false;
            foreach(ShowImgObj m_Picture in lst)
            {
                if (m_Picture.Modelmap != "" && !bModelmap)
                {
                    bModelmap = true;
                }

                if (m_Picture.Physicalmap != "" && !bPhysicalmap)
                {
                    bPhysicalmap = true;
                }
            }

            if (bModelmap && !bPhysicalmap)
            {
                m_ShowType = PicShowType.Modelmap;
            }
            if (bPhysicalmap && !bModelmap)
            {
                m_ShowType = PicShowType.Physicalmap;
            }

            return (bPhysicalmap && bModelmap);
        }


        public void ImageBand(List<ShowImgObj> lst)
        {
            this.lstImageList.Items.Clear();
            // The strip is cleared first, so null or empty input leaves it empty. m_Source and the
            // large picture keep their previous values.
            if (lst == null)
            {
                return;
            }
            if (lst.Count <= 0)
            {
                return;
            }
            m_Source = lst;
            if (IsShowChangeBtn(lst))
            {
                this.btnChangeModel.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnChangeModel.Visibility = Visibility.Collapsed;
            }
            // This collects the first path, in list order, whose file exists for the current mode.
            // That path becomes the large picture.
            string leastImg = "";

            foreach (ShowImgObj m_ShowImgObj in lst)
            {
                ImageButton btnImage = new ImageButton();
                btnImage.Style = this.Resources["smallImageStyle"] as Style;
                if (m_ShowType == PicShowType.Modelmap)
                {
                    // An item without a path of the current kind gets no thumbnail at all.
                    if (m_ShowImgObj.Modelmap == "")
                    {
                        continue;
                    }
                    if (System.IO.File.Exists(m_ShowImgObj.Modelmap))
                    {
                        btnImage.IconUrl = Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile( m_ShowImgObj.Modelmap);
                        if (leastImg == "")
                        {
                            leastImg = m_ShowImgObj.Modelmap;
                        }
                    }
                    else
                    {
                        // A path whose file is missing still gets a clickable thumbnail, but with
                        // no icon.
                        btnImage.IconUrl = null;
                    }
                }
                else
                {
                    if (m_ShowImgObj.Physicalmap == "")
                    {
                        continue;
                    }
                    if (System.IO.File.Exists(m_ShowImgObj.Physicalmap))
                    {
                        btnImage.IconUrl = Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile( m_ShowImgObj.Physicalmap);
                        if (leastImg == "")
                        {
                            leastImg = m_ShowImgObj.Physicalmap;
                        }
                    }
                    else
                    {
                        btnImage.IconUrl = null;
                    }
                }

                this.lstImageList.Items.Add(btnImage);

                // Tag keeps the source item, so a click can pick its path by the mode in force at
                // that time.
                btnImage.Tag = m_ShowImgObj;
                btnImage.Click += new RoutedEventHandler(Btn_Click);
            }

            string strImage = leastImg;
            // If no file exists, the large picture keeps whatever it showed before.
            if (strImage == "")
            {
                return;
            }
            if (System.IO.File.Exists(strImage))
            {
                this.bigImg.IconUrl =Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile( strImage);

            }
            else
            {
                this.bigImg.IconUrl = null;
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            ImageButton MyBtn = sender as ImageButton;
            if (MyBtn != null)
            {
                string file = "";
                ShowImgObj m_ShowImgObj = MyBtn.Tag as ShowImgObj;
                // The mode is read at click time. Toggling rebuilds every thumbnail, so the mode
                // matches the strip.
                if (m_ShowType == PicShowType.Modelmap)
                {
                    file = m_ShowImgObj.Modelmap;
                }
                else
                {
                    file = m_ShowImgObj.Physicalmap;
                }
                // An empty path or a missing file clears the large picture instead of leaving the
                // previous one.
                if (file == "" || !System.IO.File.Exists(file))
                {
                    this.bigImg.IconUrl = null;
                    return;
                }
                this.bigImg.IconUrl = Galrarix.Wpf.Utility.ImageSourceHelper.GetImageSourceByFile(file);

            }
        }

        private void btnChangeModel_Click(object sender, RoutedEventArgs e)
        {
          // The button text is changed together with the mode.
          if(m_ShowType==PicShowType.Modelmap)
          {
              m_ShowType=PicShowType.Physicalmap;
                this.btnChangeModel.Content="切换实物图";
          }
          else
          {
              m_ShowType=PicShowType.Modelmap;
              this.btnChangeModel.Content = "切换模型图";

          }
            // This rebuilds the strip and the large picture in the new mode. If nothing was bound
            // yet, m_Source is null and ImageBand only clears the strip.
            ImageBand( m_Source);
        }
    }


    /// <summary>
    /// This holds the two picture paths for one item. An empty string means there is no picture of
    /// that kind.
    /// </summary>
    public class ShowImgObj
    {
        /// <summary>
        /// 模型
        /// </summary>
        public string Modelmap { get; set; }

        /// <summary>
        /// This is the physical picture path. It is checked against "" and then for an existing
        /// file before it is loaded.
        /// </summary>
        public string Physicalmap { get; set; }


        /// <summary>
        /// 对象
        /// </summary>
        public object Tag { get; set; }

    }
}
