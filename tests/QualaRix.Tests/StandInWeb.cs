using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QualaRix.Tests
{
    /// <summary>
    /// Test helper: a copy of the web stand-in's data (stubs/web/data) served on 127.0.0.1:8097,
    /// which the program reaches as its proxy, as the http_proxy setting points it there.
    /// </summary>
    public static class StandInWeb
    {
        private const int Port = 8097;
        /// <summary>
        /// Start holds this lock for its whole run, so concurrent callers cannot start two servers
        /// or copy the data twice.
        /// </summary>
        private static readonly object gate = new object();
        private static Process server;

        public static string Folder { get; private set; }

        public static string Start()
        {
            lock (gate)
            {
                // A server that has exited is replaced: a new folder is copied and a new process
                // started.
                if (server != null && !server.HasExited)
                {
                    return Folder;
                }
                Folder = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Folder);
                foreach (var file in Directory.GetFiles(Path.Combine(StandInPhone.Root, "stubs", "web", "data"), "*", SearchOption.AllDirectories))
                {
                    // Cutting off the source root's length keeps each file's relative path,
                    // subfolders included, under Folder.
                    string target = Folder + file.Substring(Path.Combine(StandInPhone.Root, "stubs", "web", "data").Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                Environment.SetEnvironmentVariable("QUALARIX_WEB", Folder);
                // The variables are set before the server starts, so it and any child process
                // started later inherit them.
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
                server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(StandInPhone.Root, "bin", "webstub.exe") + "\" " + Port)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                // Kills the server when the test host exits, unless it has already stopped.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (!server.HasExited) { server.Kill(); } };
                // Polls up to 100 times, 100 ms apart (about 10 s), until the port accepts a
                // connection; the probe connection is closed at once.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (new TcpClient("127.0.0.1", Port))
                        {
                            return Folder;
                        }
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                throw new InvalidOperationException("the web stand-in did not start");
            }
        }

        public static string Posted()
        {
            // Folder is null before Start, and Path.Combine then throws ArgumentNullException.
            string log = Path.Combine(Folder, "posted.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }
    }
}
