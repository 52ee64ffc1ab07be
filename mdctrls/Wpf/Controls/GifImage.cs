using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Galrarix.Wpf.Controls
{
    /// <summary>
    /// 播放 GIF 动画的图片；Source 为图片地址（pack URI 或文件路径）
    /// </summary>
    public class GifImage : Image
    {
        private string source;

        /// <summary>
        /// 图片地址
        /// </summary>
        public new string Source
        {
            get { return source; }
            set
            {
                source = value;
                Load();
            }
        }

        private void Load()
        {
            BeginAnimation(Image.SourceProperty, null);
            base.Source = null;
            if (string.IsNullOrEmpty(source))
                return;
            GifBitmapDecoder decoder = new GifBitmapDecoder(new Uri(source, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            base.Source = decoder.Frames[0];
            if (decoder.Frames.Count < 2)
                return;
            // 逐帧切换，帧间隔取自 GIF 的 Delay（单位 1/100 秒），没有时取 100 毫秒
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames() { RepeatBehavior = RepeatBehavior.Forever };
            TimeSpan time = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += TimeSpan.FromMilliseconds(GetDelay(frame));
            }
            animation.Duration = time;
            BeginAnimation(Image.SourceProperty, animation);
        }

        private static int GetDelay(BitmapFrame frame)
        {
            BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
            object delay = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") : null;
            int value = delay == null ? 0 : Convert.ToInt32(delay) * 10;
            return value > 0 ? value : 100;
        }
    }
}
