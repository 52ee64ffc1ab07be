namespace Galrarix.B.controls
{
    /// <summary>
    /// 附件文件的信息（ucAttachedFile）
    /// </summary>
    public class AttachObj
    {
        public string FullPath { get; set; }
        public string DirectoryName { get; set; }
        public string FileName { get; set; }
        public string PathRoot { get; set; }
        public string FileNameWithoutExtension { get; set; }

        /// <summary>
        /// 扩展名，不带点
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// 字节数
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 兆字节数
        /// </summary>
        public double SizeUnitM { get; set; }

        /// <summary>
        /// 预览图
        /// </summary>
        public System.Drawing.Image Thumbnail { get; set; }
    }
}
