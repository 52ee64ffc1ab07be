namespace Galrarix.B
{
    /// <summary>
    /// 图片信息。
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// 初始化图片信息的新实例。
        /// </summary>
        /// <param name="path">图片的完整路径。</param>
        public ImageInfo(string path)
        {
            // The key is the file name without its extension, so "abc.jpg" gives "abc".
            // GetTextMessage writes it into the message text as [abc].
            this.Key = System.IO.Path.GetFileNameWithoutExtension(path);
            this.Path = path;
        }
        /// <summary>
        /// 初始化图片信息的新实例。
        /// </summary>
        /// <param name="key">图片的键值。</param>
        /// <param name="path">图片的完整路径。</param>
        public ImageInfo(string key, string path)
        {
            this.Key = key;
            this.Path = path;
        }
        /// <summary>
        /// 获取图片的键值。
        /// </summary>
        public string Key { get; private set; }
        /// <summary>
        /// 获取图片的完整路径。
        /// </summary>
        public string Path { get; private set; }
    }
}
