/*
 * Recursively copies a directory tree into another directory. It creates target folders that are
 * missing and copies only those files whose names are not already present at the matching target
 * path.
 */
using System;
using System.IO;
namespace Galrarix.B.Offline.DataBaseBusiness
{
    public class FileOperater
    {
       
        /// <summary>
        /// 拷贝文件到指定目录
        /// </summary>
        /// <param name="srcDir">文件源目录</param>
        /// <param name="tgtDir">目标目录</param>
        public void CopyDirectory(string srcDir, string tgtDir)
        {
            DirectoryInfo source = new DirectoryInfo(srcDir);
            DirectoryInfo aim = new DirectoryInfo(tgtDir);
            // Refuses a target whose full path begins with the source path, because copying into
            // the source's own subtree would recurse into folders as they are created. The test is
            // a case-insensitive prefix match on the full paths.
            if (aim.FullName.StartsWith(source.FullName, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new Exception("父目录不能拷贝到子目录！");
            }

            // A missing source returns quietly, so the caller cannot tell it apart from a
            // successful copy.
            if (!source.Exists)
            {
                //源目录 不存在
                return;
            }

            if (!aim.Exists)
            {
                //目标 目录为空 则创建一个
                aim.Create();
            }
            FileInfo[] allPicFile = source.GetFiles();

            for (int i = 0; i < allPicFile.Length; i++)
            {
                // Existing target files are skipped rather than replaced, so files already at the
                // target keep their content.
                if (!(File.Exists(aim.FullName + @"\" + allPicFile[i].Name)))
                {
                    File.Copy(allPicFile[i].FullName, aim.FullName + @"\" + allPicFile[i].Name, true);
                }
            }

            DirectoryInfo[] allDir = source.GetDirectories();
            for (int j = 0; j < allDir.Length; j++)
            {
                // Each subfolder recurses into a same-named folder under the target, which repeats
                // the prefix check and the skip rule at every level.
                CopyDirectory(allDir[j].FullName, aim.FullName + @"\" + allDir[j].Name);
            }
        }
    }
}
