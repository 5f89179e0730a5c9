// Stand-in for the host client's framework, which can't be had here: the host's settings, and a
// folder of archives in place of the camera archive server. The pictures of archive <archID> are
// the files <archivPath>/<archID>/<id>.jpg, each dated by its last-write time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace hs_client_framework
{
    public class CQuadEnvironment
    {
        public static CQuadEnvironment _item = new CQuadEnvironment();

        public double scaleWidth = 1;
        public double scaleHeight = 1;
        // 0 native size, 1 fill, 2 fit
        public int scaleCamera = 0;
        public string archivPath = "archiv";

        public void getCamArchiv(int _archID, Action<int, string[], string[]> _onComplete)
        {
            SortedDictionary<int, DateTime> picList = new SortedDictionary<int, DateTime>();
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(archivPath, _archID.ToString()));
            if (dir.Exists)
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    int nId;
                    if (string.Equals(file.Extension, ".jpg", StringComparison.OrdinalIgnoreCase)
                        && int.TryParse(Path.GetFileNameWithoutExtension(file.Name), NumberStyles.None, CultureInfo.InvariantCulture, out nId)
                        && nId + file.Extension == file.Name)
                        picList[nId] = file.LastWriteTime;
                }
            }
            List<string> date = new List<string>();
            List<string> id = new List<string>();
            foreach (KeyValuePair<int, DateTime> pic in picList)
            {
                id.Add(pic.Key.ToString());
                date.Add(pic.Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
            }
            _onComplete(_archID, date.ToArray(), id.ToArray());
        }
        public Uri buildCamArchivPicUrl(int _archID, int _picID)
        {
            return new Uri(Path.GetFullPath(Path.Combine(archivPath, _archID.ToString(), _picID + ".jpg")));
        }
    }
}
