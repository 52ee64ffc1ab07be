namespace Galrarix.B
{
    /// <summary>
    /// 提示音
    /// </summary>
    public static class SoundPlayer
    {
        /// <summary>
        /// 新消息提示音；系统设置中关闭了声音（UserConfig.CloseVoice 不为 0）时不响
        /// </summary>
        public static void PlayMessageNotice()
        {
            if (UserConfig.CloseVoice == 0)
            {
                System.Media.SystemSounds.Asterisk.Play();
            }
        }
    }
}
