using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace QualaRix.Tests
{
    /// <summary>
    /// Test helper: a copy of the sample phone folder (stubs/phone/sample) with its agent
    /// (snadb.exe serve) listening on 127.0.0.1:6100, as the program finds it, and the web stand-in. adb calls made by
    /// the code under test reach the same folder through QUALARIX_PHONE.
    /// </summary>
    public static class StandInPhone
    {
        private static readonly object gate = new object();
        private static Process agent;

        public static string Root
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..")); }
        }

        public static string Folder { get; private set; }

        public static string Start()
        {
            StandInWeb.Start();
            lock (gate)
            {
                if (agent != null && !agent.HasExited)
                {
                    return Folder;
                }
                Folder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
                Copy(Path.Combine(Root, "stubs", "phone", "sample"), Folder);
                Environment.SetEnvironmentVariable("QUALARIX_PHONE", Folder);
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "bin", "snadb.exe") + "\" serve 6100")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                agent = Process.Start(start);
                AppDomain.CurrentDomain.DomainUnload += (s, e) => Stop();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (var client = new TcpClient("127.0.0.1", 6100))
                        {
                        }
                        // The first connection fills the program's app lists.
                        if (UpgradeList() == null)
                        {
                            Connect(QualaRix.Service.Factory.iConnectService.ConnecttingPhone);
                        }
                        return Folder;
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                throw new InvalidOperationException("the stand-in phone's agent did not start");
            }
        }

        public static object UpgradeList()
        {
            return QualaRix.Model.DataCache<System.Collections.Generic.IList<QualaRix.Model.AppDetail>>.GetCache(QualaRix.Model.DataCacheKey.UpdateAppList);
        }

        /// <summary>
        /// Connects (the program's own connection, as a test starts it) and, when that succeeds,
        /// waits for the app lists the connection reads again in the background; the upgrade list
        /// is stored last. Two such reads at once race in the program's caches, as they would if
        /// the user refreshed during one, so no test goes on while one runs.
        /// </summary>
        public static bool Connect(Func<bool> connect)
        {
            var before = UpgradeList();
            bool connected = connect();
            for (int i = 0; connected && i < 300 && ReferenceEquals(before, UpgradeList()); i++)
            {
                Thread.Sleep(100);
            }
            return connected;
        }

        public static void Stop()
        {
            lock (gate)
            {
                if (agent != null && !agent.HasExited)
                {
                    agent.Kill();
                    agent.WaitForExit();
                }
                agent = null;
            }
        }

        public static string Read(string name)
        {
            return File.ReadAllText(Path.Combine(Folder, name));
        }

        /// <summary>Replaces a phone file whole, as the phone stores its files (the agent reads them meanwhile).</summary>
        public static string Replace(string name, string text)
        {
            string file = Path.Combine(Folder, name);
            File.WriteAllText(file + ".new", text);
            File.Replace(file + ".new", file, null);
            return file;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
