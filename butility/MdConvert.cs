using System;

namespace Galrarix
{
    /// <summary>
    /// Conversions that give a default instead of throwing on null, DBNull or a bad value.
    /// </summary>
    public static class MdConvert
    {
        public static int ToInt32(object value, int def = 0)
        {
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : def;
        }

        public static string ToString(object value, string def = "")
        {
            return value == null || value is DBNull ? def : value.ToString();
        }

        public static double ToDouble(object value, double def = 0)
        {
            double result;
            return value != null && double.TryParse(value.ToString(), out result) ? result : def;
        }

        public static bool ToBoolean(object value, bool def = false)
        {
            if (value == null)
                return def;
            string s = value.ToString();
            bool result;
            if (bool.TryParse(s, out result))
                return result;
            int n;
            return int.TryParse(s, out n) ? n != 0 : def;
        }

        /// <summary>
        /// The time in format; with short, a time that is not today also shows its date, unless format holds it (a "d").
        /// </summary>
        public static string ToDateTimeString(this DateTime time, string format, bool isShort)
        {
            if (isShort && time.Date != DateTime.Today && !format.Contains("d"))
                return time.ToString("yyyy-MM-dd " + format);
            return time.ToString(format);
        }

        /// <summary>
        /// A file length as B, KB, MB or GB.
        /// </summary>
        public static string FormatFileLength(long length)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double size = length;
            int i = 0;
            while (size >= 1024 && i < units.Length - 1)
            {
                size /= 1024;
                i++;
            }
            return size.ToString("0.##") + units[i];
        }
    }

    /// <summary>
    /// Null-safe conversions as extension methods.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ToString2(this object value)
        {
            return MdConvert.ToString(value, "");
        }

        public static int ToInt(this object value)
        {
            return MdConvert.ToInt32(value, 0);
        }
    }
}
