using System;

namespace Galrarix
{
    public static class MdUtility
    {
        /// <summary>
        /// The program's folder, ending with a separator.
        /// </summary>
        public static string StartupPath
        {
            get
            {
                return AppUtility.Folder(AppDomain.CurrentDomain.BaseDirectory);
            }
        }

        /// <summary>
        /// The display width of a text: a wide (e.g. Chinese) character counts two.
        /// </summary>
        public static int GetLength(string text)
        {
            int n = 0;
            foreach (char c in text ?? "")
                n += c > 0xff ? 2 : 1;
            return n;
        }
    }
}
