using System;
using System.Diagnostics;
using System.IO;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The first frame of a video as a JPEG beside it in the temp folder, taken by ffmpeg where
    /// the machine has it; null otherwise.
    /// </summary>
    public class CatchImage
    {
        public static string CatchImg(string videoPath)
        {
            string image = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(videoPath) + "_frame.jpg");
            try
            {
                var start = new ProcessStartInfo("ffmpeg", "-y -i \"" + videoPath + "\" -frames:v 1 \"" + image + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };
                using (Process process = Process.Start(start))
                {
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                }
                return File.Exists(image) ? image : null;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("视频首帧截取失败：" + videoPath, ex);
                return null;
            }
        }
    }
}
