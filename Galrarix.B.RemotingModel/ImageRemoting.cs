/*
 * Serves offline image files as raw bytes to remote callers. Each public method asks ImageUtility
 * for a file path, always passing true as the last argument, and hands that path to ImageData.
 * ImageData returns null when no file exists at the path, and otherwise returns the file's full
 * contents.
 */
using System;
using System.Linq;

namespace Galrarix.B.RemotingModel
{
    public class ImageRemoting : MarshalByRefObject
    {
        public byte[] GetOfflineCompLogoPath(int compId)
        {
            string lPath = ImageUtility.GetOfflineCompLogoPath(compId, true);
            return ImageData(lPath);
        }

        public byte[] GetOfflinePkgLogoPath(string pkgId)
        {
            string lPath = ImageUtility.GetOfflinePkgLogoPath(pkgId, true);
            return ImageData(lPath);
        }

        public byte[] GetOfflinePkgImagePath(string pkgId, int imgId)
        {
            string lPath = ImageUtility.GetOfflinePkgImagePath(pkgId, imgId, true);
            return ImageData(lPath);
        }

        /// <summary>
        /// Callers must treat null as "not found". A missing file raises no exception here, but a
        /// read error on a file that does exist still reaches the caller.
        /// </summary>
        private byte[] ImageData(String strImagePath)
        {
            if (!System.IO.File.Exists(strImagePath))
            {
                return null;
            }
            // The MemoryStream wraps the bytes already read, and ToArray returns a copy of them.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(strImagePath));
            return ms.ToArray();
        }

		public byte[] GetOfflinePkgWXImagePath(string pkgId)
		{
			string lPath = ImageUtility.GetOfflinePkgWXImagePath(pkgId, true);
            return ImageData(lPath);
		}

		public byte[] GetOfflinePkgSwImagePath(string pkgId, int imgId)
		{
			string lPath = ImageUtility.GetOfflinePkgSWImagePath(pkgId, imgId, true);
            return ImageData(lPath);
		}
    }
}
