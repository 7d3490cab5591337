/*
 * Sends MCI command strings under one fixed alias, so only one song can be open at a time.
 * OpenMusic must succeed before play or GetMusicLength, and CloseMusic frees the alias for the
 * next song.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Plays one song at a time through Windows' media control interface (winmm).
    /// </summary>
    public class MusicPlayer
    {
        private const string Alias = "QualaRixMusic";

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr callback);

        public static bool OpenMusic(string path, IntPtr handle)
        {
            // mciSendString returns 0 on success; opening while the alias is still open fails, so
            // call CloseMusic first.
            return mciSendString("open \"" + path + "\" type mpegvideo alias " + Alias, null, 0, handle) == 0;
        }

        public static void play()
        {
            mciSendString("play " + Alias, null, 0, IntPtr.Zero);
        }

        public static void CloseMusic()
        {
            mciSendString("close " + Alias, null, 0, IntPtr.Zero);
        }

        /// <summary>Length of the open song in milliseconds.</summary>
        public static int GetMusicLength()
        {
            var length = new StringBuilder(32);
            mciSendString("status " + Alias + " length", length, length.Capacity, IntPtr.Zero);
            int result;
            // If the status command fails or returns no number, TryParse leaves 0 as the result.
            int.TryParse(length.ToString(), out result);
            return result;
        }
    }
}
