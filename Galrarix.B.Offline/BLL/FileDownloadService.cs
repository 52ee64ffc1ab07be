/*
 * Holds a start offset, a length, a bufferSize of 1024 and a file name; GetFileSize always returns
 * 0 and DownloadFile always returns true.
 */
namespace Galrarix.B.Offline.BLL
{
    public class FileDownloadService
    {
        private long start;
        private long len;
        private long bufferSize = 1024;
        private string fileName;
        public int GetFileSize()
        {
            return 0;
        }
        public bool DownloadFile(string serverFileName, string localFileName)
        {
            return true;
        }
    }
}
