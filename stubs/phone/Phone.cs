// Stand-in for an Android phone (no device here): the phone's state kept in one folder, read
// and written by the adb command line (Adb.cs) and the agent server (Agent.cs).
//   about.json memory.json apps.json sms.json contacts.json calls.json media.json ringtones.json
//   icons/<package>.png  apks/<package>.apk  sdcard/ (the external storage, /sdcard on the phone)
// The folder is QUALARIX_PHONE, else "phone" beside snadb.exe.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Snadb
{
    public class Phone
    {
        public const string AgentPackage = "com.zalronia.market";
        public const string Serial = "QRX0123456789";
        private static readonly object gate = new object();

        public string Folder { get; private set; }

        public Phone()
        {
            string folder = Environment.GetEnvironmentVariable("QUALARIX_PHONE");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone");
            }
            Folder = folder;
        }

        public bool Plugged { get { return File.Exists(Path.Combine(Folder, "about.json")); } }

        public string Sdcard { get { return Path.Combine(Folder, "sdcard"); } }

        public JToken Read(string name, string empty = "[]")
        {
            lock (gate)
            {
                string file = Path.Combine(Folder, name);
                return JToken.Parse(File.Exists(file) ? File.ReadAllText(file) : empty);
            }
        }

        public void Write(string name, JToken value)
        {
            lock (gate)
            {
                // Written beside and then swapped in, so the other process (adb or the agent)
                // never reads a half-written file.
                string file = Path.Combine(Folder, name);
                File.WriteAllText(file + ".new", value.ToString(Formatting.Indented));
                if (File.Exists(file))
                {
                    File.Replace(file + ".new", file, null);
                }
                else
                {
                    File.Move(file + ".new", file);
                }
            }
        }

        /// <summary>Changes a stored list or object under the lock and stores it again. The adb
        /// processes and the agent change the files at the same time, so the lock also holds the
        /// folder's .lock file, which the system frees when the process ends.</summary>
        public JToken Update(string name, Func<JToken, JToken> change, string empty = "[]")
        {
            lock (gate)
            using (var hold = new FileStream(Path.Combine(Folder, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                for (bool held = false; !held; )
                {
                    try
                    {
                        hold.Lock(0, 1);
                        held = true;
                    }
                    catch (IOException)
                    {
                        System.Threading.Thread.Sleep(5);
                    }
                }
                var value = change(Read(name, empty));
                Write(name, value);
                return value;
            }
        }

        public JArray Apps { get { return (JArray)Read("apps.json"); } }

        public JObject App(string package)
        {
            return Apps.OfType<JObject>().FirstOrDefault(a => (string)a["packageName"] == package);
        }

        public string ExternalStorage
        {
            get { return ((string)Read("about.json", "{}")["externalStorageDirectory"] ?? "/sdcard").TrimEnd('/'); }
        }

        /// <summary>A path on the phone as a file in the folder: external storage (or a path
        /// relative to it) lies under sdcard/, any other absolute path under root/.</summary>
        public string Local(string phonePath)
        {
            phonePath = phonePath.Trim().Trim('"', '\'');
            string ext = ExternalStorage + "/";
            string rest;
            if (phonePath.StartsWith(ext) || phonePath == ExternalStorage)
            {
                rest = phonePath.Length > ext.Length ? phonePath.Substring(ext.Length) : "";
                return Path.Combine(Sdcard, rest);
            }
            if (phonePath.StartsWith("/"))
            {
                return Path.Combine(Folder, "root", phonePath.TrimStart('/'));
            }
            return Path.Combine(Sdcard, phonePath);
        }

        public string PhonePath(string local)
        {
            string rel = local.Substring(Sdcard.Length).Replace(Path.DirectorySeparatorChar, '/').TrimStart('/');
            return ExternalStorage + "/" + rel;
        }

        /// <summary>Parses sizes such as "12.5 GB" or "800 MB" into bytes.</summary>
        public static long Bytes(string size)
        {
            if (string.IsNullOrEmpty(size))
            {
                return 0;
            }
            var parts = size.Trim().Split(' ');
            double value;
            if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            string unit = parts.Length > 1 ? parts[1].ToUpperInvariant() : "B";
            long factor = unit.StartsWith("G") ? 1L << 30 : unit.StartsWith("M") ? 1L << 20 : unit.StartsWith("K") ? 1L << 10 : 1;
            return (long)(value * factor);
        }

        public static string Size(long bytes)
        {
            if (bytes >= 1L << 30) return (bytes / (double)(1L << 30)).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " GB";
            if (bytes >= 1L << 20) return (bytes / (double)(1L << 20)).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " MB";
            return (bytes / 1024.0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " KB";
        }

        /// <summary>Takes bytes from (or gives back to) the free ROM or SD card space.</summary>
        public void UseSpace(long bytes, bool sdcard)
        {
            Update("memory.json", m =>
            {
                string total = sdcard ? "totalSDCardMemory" : "totalROM";
                string free = sdcard ? "availableSDCardMemeory" : "availableROM";
                string used = sdcard ? "usedSDCardMemory" : "usedROM";
                long available = Math.Max(0, Bytes((string)m[free]) - bytes);
                m[free] = Size(available);
                m[used] = Size(Math.Max(0, Bytes((string)m[total]) - available));
                return m;
            }, "{}");
        }

        public long NextId(JArray list, string key)
        {
            long max = 0;
            foreach (var item in list)
            {
                long id;
                if (long.TryParse((string)item[key], out id) && id > max)
                {
                    max = id;
                }
            }
            return max + 1;
        }

        public static string Now()
        {
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
        }
    }
}
