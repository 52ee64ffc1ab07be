namespace Galrarix.B
{
    /// <summary>
    /// 视图界面配置对象
    /// </summary>
    public class UserSysConfigObj
    {
        /// <summary>
        /// Flag fields use ints; DesktopDock, CloseType and LockType take the coded values listed
        /// beside them.
        /// </summary>
        public int ID { get; set; }
        
        /// <summary>
        /// 是否总是显示登录面板
        /// </summary>
        public int TopMost { get; set; }
        
        /// <summary>
        /// 是否在桌面吸边隐藏 0，无,1，上,2，下 3，左 4，右
        /// </summary>
        public int DesktopDock { get; set; }
        
        /// <summary>
        /// 点击关闭按钮是缩小到托盘还是销毁 0，托盘 1，销毁
        /// </summary>
        public int CloseType { get; set; }
        
        /// <summary>
        /// 聊天对话框合并(格式：0-1，0:0-不作处理，1-全局作合并 ，1，单个客户端自行合并0-不合并，1-合并)
        /// </summary>
        public int ChatMerge { get; set; }
        
        /// <summary>
        /// 闪烁
        /// </summary>
        public int Blink { get; set; }
        
        /// <summary>
        /// 弹出
        /// </summary>
        public int Popup { get; set; }
        
        /// <summary>
        /// 震动
        /// </summary>
        public int Shake { get; set; }

        /// <summary>
        /// 是否启用锁定
        /// </summary>
        public int EnabledLock { get; set; }

        /// <summary>
        /// 锁定类型 0,无密码 1,时间 2,密码
        /// </summary>
        public int LockType { get; set; }
        
        /// <summary>
        /// 声音
        /// </summary>
        public int Voice { get; set; }

        /// <summary>
        /// Lock password, separate from the login PassWord below, which pairs with IsRememberPass.
        /// </summary>
        public string LockPassWord { get; set; }

        public int IsRememberPass { get; set; }

        public string PassWord { get; set; }

        /// <summary>
        /// 聊天字体
        /// </summary>
        public string FontConfig { get; set; }
    }
}
