using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using Ionic.Zip;

namespace QualaRix.Service.TaskCenter
{
    /// <summary>
    /// The icon of an APK: parseApkAsync finds the largest icon image in the package on a worker
    /// thread and reports whether it found one; bind then makes AppIcon of it.
    /// </summary>
    public class ApkInfo
    {
        private byte[] iconBytes;

        public BitmapSource AppIcon { get; private set; }

        /// <summary>
        /// The callback runs on the worker thread, never the UI thread. It gets false when no icon
        /// matched or reading failed; a failure is logged, not thrown.
        /// </summary>
        public void parseApkAsync(string apkPath, Action<bool> parsed)
        {
            new Thread(() =>
            {
                bool found = false;
                try
                {
                    using (ZipFile zip = ZipFile.Read(apkPath))
                    {
                        // Takes entries under res/ named icon*.png, largest uncompressed size
                        // first, so a 48 KB icon wins over a 12 KB one.
                        var icon = zip.Entries
                            .Where(e => e.FileName.StartsWith("res/") && Path.GetFileName(e.FileName).StartsWith("icon", StringComparison.OrdinalIgnoreCase) && e.FileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                            .OrderByDescending(e => e.UncompressedSize).FirstOrDefault();
                        if (icon != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                icon.Extract(ms);
                                // Written on the worker thread, so call bind only after parsed has
                                // reported true.
                                iconBytes = ms.ToArray();
                            }
                            found = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    QualaRix.Common.Tools.LoggingHelper.Error("读取安装包图标失败：" + apkPath, ex);
                }
                parsed(found);
            }) { IsBackground = true }.Start();
        }

        public void bind()
        {
            // With no icon found, or before parsing ends, AppIcon keeps its previous value.
            if (iconBytes == null)
            {
                return;
            }
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(iconBytes);
            // OnLoad decodes the whole stream at EndInit, and Freeze then lets AppIcon be read
            // from any thread.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            AppIcon = image;
        }
    }
}
