using System.IO;

namespace QualaRix.Common
{
    /// <summary>
    /// The length of an MP3 file in seconds, from the bit rate of its first frame (after any
    /// ID3v2 tag) and the size of the audio; 0 when no frame is found.
    /// </summary>
    public class GetMp3Time
    {
        private static readonly int[] BitRates = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };

        public static double Getduration(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int start = 0;
            if (data.Length > 10 && data[0] == 'I' && data[1] == 'D' && data[2] == '3')
            {
                start = 10 + (data[6] << 21 | data[7] << 14 | data[8] << 7 | data[9]);
            }
            for (int i = start; i + 3 < data.Length; i++)
            {
                if (data[i] == 0xFF && (data[i + 1] & 0xE0) == 0xE0)
                {
                    int bitRate = BitRates[data[i + 2] >> 4];
                    if (bitRate > 0)
                    {
                        return (data.Length - i) * 8.0 / (bitRate * 1000);
                    }
                }
            }
            return 0;
        }
    }
}
