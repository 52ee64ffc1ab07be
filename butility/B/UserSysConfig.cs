using System.Collections.Generic;
using System.Data;
using Galrarix.Data;

namespace Galrarix.B
{
    /// <summary>
    /// 用户设置: the user's settings row (md_userconfig in data.db), made with its defaults when missing.
    /// </summary>
    public static class UserSysConfig
    {
        public static UserSysConfigObj GetConfigInfo()
        {
            return DB.UserConfig.GetUserConfig() ?? DB.UserConfig.IntialUserConfig();
        }

        /// <summary>
        /// Saves the flags the session keeps (UserConfig.InitUserConfig).
        /// </summary>
        public static bool SaveConfig(UserSysConfigObj obj)
        {
            return Save(new Col("TopMost", obj.TopMost), new Col("DesktopDock", obj.DesktopDock), new Col("CloseType", obj.CloseType),
                new Col("Shake", obj.Shake), new Col("Popup", obj.Popup), new Col("Voice", obj.Voice), new Col("Blink", obj.Blink),
                new Col("ChatMerge", obj.ChatMerge));
        }

        public static bool SetFontConfig(string font)
        {
            return Save(new Col("FontConfig", font));
        }

        public static string GetUserSkinConfig()
        {
            return MdConvert.ToString(Query("Skin").Rows[0]["Skin"], "");
        }

        public static bool SaveSkinConfig(string skin)
        {
            return Save(new Col("Skin", skin));
        }

        /// <summary>
        /// The main window's saved place: one row, MainLeft and MainTop.
        /// </summary>
        public static DataTable GetPositionConfig()
        {
            return Query("MainLeft,MainTop");
        }

        public static bool SaveMainLocation(double left, double top)
        {
            return Save(new Col("MainLeft", left), new Col("MainTop", top));
        }

        private static DataTable Query(string fields)
        {
            GetConfigInfo();
            return DB.UserConfig.Query(fields, "", new List<SearchParameter> { new SearchParameter("ID", 0, OperateChar.大于) }).Tables[0];
        }

        private static bool Save(params Col[] cols)
        {
            GetConfigInfo();
            return DB.UserConfig.UpdateUserConfig(cols);
        }
    }
}
