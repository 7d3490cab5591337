using System;
using System.IO;
using System.Text;

namespace QualaRix.Common
{
    /// <summary>
    /// Tags of a song file from its ID3v1 block: [0] time (m:ss), [1] album, [2] title,
    /// [3] artist, [4] size. A file without tags gives its name as title and empty tags.
    /// </summary>
    public class GetSongInfo
    {
        public static string[] getSongInfoFromWma(string path, IntPtr handle)
        {
            var info = new string[5];
            var file = new FileInfo(path);
            double seconds = GetMp3Time.Getduration(path);
            info[0] = string.Format("{0}:{1:00}", (int)seconds / 60, (int)seconds % 60);
            info[1] = string.Empty;
            info[2] = Path.GetFileNameWithoutExtension(path);
            info[3] = string.Empty;
            info[4] = file.Length.ToString();
            if (file.Length >= 128)
            {
                byte[] tag = new byte[128];
                using (FileStream fs = file.OpenRead())
                {
                    fs.Seek(-128, SeekOrigin.End);
                    fs.Read(tag, 0, 128);
                }
                if (tag[0] == 'T' && tag[1] == 'A' && tag[2] == 'G')
                {
                    Encoding encoding = Encoding.Default;
                    info[2] = encoding.GetString(tag, 3, 30).TrimEnd('\0', ' ');
                    info[3] = encoding.GetString(tag, 33, 30).TrimEnd('\0', ' ');
                    info[1] = encoding.GetString(tag, 63, 30).TrimEnd('\0', ' ');
                }
            }
            return info;
        }
    }
}
