/*
 * Describes one file in a transfer list for display: the name and size are worked out from
 * FilePath each time they are read, and the status text is shortened for showing.
 */
namespace Galrarix.B
{
    /// <summary>
    /// 传输文件信息
    /// </summary>
    public class TransFileInfo
    {
        /// <summary>
        /// 名称
        /// </summary> 
        public string Name
        {
            get { return RichTextBoxMethod.TransFileName(System.IO.Path.GetFileName(FilePath), 20); }
        }

        public string Size
        {
            get
            {
                // An empty, null or missing path gives an empty size string instead of letting
                // FileInfo fail.
                if (string.IsNullOrEmpty(FilePath) || !System.IO.File.Exists(FilePath))
                {
                    return "";
                }
                System.IO.FileInfo info = new System.IO.FileInfo(FilePath);
                return Galrarix.MdConvert.FormatFileLength(info.Length);
            }
        }
        /// <summary>
        /// 文件路径 
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 截取后
        /// </summary> 
        public string ViewStaus
        {
            get
            {
                if (Galrarix.MdConvert.ToString(Status, "") != "")
                {
                    // A status longer than 25 characters keeps its first 25 and gains "...", so a
                    // 30-character status shows as 28 characters.
                    if (Status.Length > 25)
                    {
                        return Status.Substring(0, 25) + "...";
                    }
                    return Status;
                }
                return "";
            }
        }
    }
}
