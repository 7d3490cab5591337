// Stand-in for adb (no device here): answers the command lines QualaRix runs against the phone
// folder (Phone.cs), with the output its callers parse.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace Snadb
{
    /// <summary>
    /// Answers adb command lines from files in the phone folder, not by talking to a device through
    /// an adb server. Commands it does not know fail with exit code 1. For the commands it knows,
    /// it prints output shaped the way its callers parse it.
    /// </summary>
    public class Adb
    {
        private readonly Phone phone = new Phone();

        public int Run(string[] args)
        {
            if (args.Length == 0)
            {
                return Fail("adb: usage: adb COMMAND");
            }
            if (args[0] == "devices")
            {
                Console.Write("List of devices attached\n" + (phone.Plugged ? Phone.Serial + "\tdevice\n" : "") + "\n");
                return 0;
            }
            if (!phone.Plugged)
            {
                return Fail("error: no devices/emulators found");
            }
            switch (args[0])
            {
                case "get-state":
                    Console.WriteLine("device");
                    return 0;
                case "forward":
                    // forward reports success but sets up no port forwarding, unlike adb, which
                    // relays a host port to the device.
                    return 0;
                case "install":
                    return Install(args.Skip(1).ToArray());
                case "uninstall":
                    return Uninstall(args.Last());
                case "push":
                    return Push(args[1], args[2]);
                case "pull":
                    return Pull(args[1], args[2]);
                case "shell":
                    return Shell(args.Skip(1).ToArray());
                // adb has no sms command and would reject this line. Here it is accepted so the
                // phone folder can be given an incoming text message.
                case "sms":
                    return ReceiveSms(args[1], string.Join(" ", args.Skip(2)));
                default:
                    return Fail("adb: unknown command " + args[0]);
            }
        }

        private static int Fail(string message)
        {
            Console.WriteLine(message);
            return 1;
        }

        /// <summary>
        /// The program's Windows absolute paths ("C:\Users\...") are file names in its working
        /// folder here (README, Paths under Mono). ADBCommand starts adb in that folder's "C:\",
        /// so such a path is looked up one level up.
        /// </summary>
        private static string HostFile(string path)
        {
            string cwd = Directory.GetCurrentDirectory();
            if (path.Length > 2 && path[1] == ':' && path[2] == '\\' && Path.GetFileName(cwd) == "C:\\")
            {
                return Path.Combine(Path.GetDirectoryName(cwd), path);
            }
            return path;
        }

        private int Install(string[] args)
        {
            string apk = HostFile(args.Last());
            bool replace = args.Contains("-r");
            bool toSdcard = args.Contains("-s");
            Console.WriteLine("Performing Streamed Install");
            if (!File.Exists(apk))
            {
                return Fail("adb: failed to stat " + apk + ": No such file or directory");
            }
            string package, label, versionName, versionCode;
            byte[] icon;
            try
            {
                // The manifest is read as text XML. In an APK built by the Android tools,
                // AndroidManifest.xml is compiled binary XML, which XmlDocument cannot load. Such
                // an APK therefore ends here with INSTALL_FAILED_INVALID_APK, where Android would
                // install it.
                ReadManifest(apk, out package, out label, out versionName, out versionCode, out icon);
            }
            catch (Exception)
            {
                return Fail("Failure [INSTALL_FAILED_INVALID_APK]");
            }
            var existing = phone.App(package);
            if (existing != null && !replace)
            {
                return Fail("Failure [INSTALL_FAILED_ALREADY_EXISTS]");
            }
            long size = new FileInfo(apk).Length;
            var memory = phone.Read("memory.json", "{}");
            string free = toSdcard ? "availableSDCardMemeory" : "availableROM";
            if (Phone.Bytes((string)memory[free]) < size)
            {
                return Fail("Failure [INSTALL_FAILED_INSUFFICIENT_STORAGE]");
            }
            if (existing != null && (bool)existing["isSystemApp"] && toSdcard)
            {
                return Fail("Failure [INSTALL_FAILED_INVALID_INSTALL_LOCATION]");
            }
            Directory.CreateDirectory(Path.Combine(phone.Folder, "apks"));
            File.Copy(apk, Path.Combine(phone.Folder, "apks", package + ".apk"), true);
            if (icon != null)
            {
                Directory.CreateDirectory(Path.Combine(phone.Folder, "icons"));
                File.WriteAllBytes(Path.Combine(phone.Folder, "icons", package + ".png"), icon);
            }
            phone.Update("apps.json", list =>
            {
                var apps = (JArray)list;
                var old = apps.OfType<JObject>().FirstOrDefault(a => (string)a["packageName"] == package);
                var app = old ?? new JObject();
                app["appName"] = label;
                app["packageName"] = package;
                app["currentVersionName"] = versionName;
                app["currentVersionCode"] = int.Parse(versionCode);
                app["lastUpdateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                app["isSystemApp"] = old != null && (bool)old["isSystemApp"];
                app["moveAble"] = true;
                app["installLocation"] = toSdcard ? "sdcard" : "internal";
                app["isInInternal"] = !toSdcard;
                app["size"] = Phone.Size(size);
                if (old == null)
                {
                    apps.Add(app);
                }
                return apps;
            });
            phone.UseSpace(size, toSdcard);
            Console.WriteLine("Success");
            return 0;
        }

        /// <summary>Reads package, label, version and icon from the APK's AndroidManifest.xml
        /// (kept as text in the sample APKs) and its res/icon.png.</summary>
        public static void ReadManifest(string apk, out string package, out string label, out string versionName, out string versionCode, out byte[] icon)
        {
            using (var zip = ZipFile.OpenRead(apk))
            {
                var entry = zip.GetEntry("AndroidManifest.xml");
                var xml = new XmlDocument();
                using (var stream = entry.Open())
                {
                    xml.Load(stream);
                }
                const string android = "http://schemas.android.com/apk/res/android";
                var root = xml.DocumentElement;
                package = root.GetAttribute("package");
                versionCode = root.GetAttribute("versionCode", android);
                versionName = root.GetAttribute("versionName", android);
                var application = (XmlElement)root.SelectSingleNode("application");
                label = application == null ? package : application.GetAttribute("label", android);
                icon = null;
                var iconEntry = zip.GetEntry("res/icon.png");
                if (iconEntry != null)
                {
                    using (var stream = iconEntry.Open())
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        icon = ms.ToArray();
                    }
                }
            }
        }

        private int Uninstall(string package)
        {
            var app = phone.App(package);
            if (app == null)
            {
                return Fail("Failure [DELETE_FAILED_INTERNAL_ERROR]");
            }
            phone.Update("apps.json", list =>
            {
                var apps = (JArray)list;
                apps.OfType<JObject>().First(a => (string)a["packageName"] == package).Remove();
                return apps;
            });
            string apk = Path.Combine(phone.Folder, "apks", package + ".apk");
            if (File.Exists(apk))
            {
                phone.UseSpace(-new FileInfo(apk).Length, !(bool)app["isInInternal"]);
                File.Delete(apk);
            }
            Console.WriteLine("Success");
            return 0;
        }

        private int Push(string local, string remote)
        {
            local = HostFile(local);
            if (!File.Exists(local))
            {
                return Fail("adb: error: cannot stat '" + local + "': No such file or directory");
            }
            string target = phone.Local(remote);
            if (remote.EndsWith("/") || Directory.Exists(target))
            {
                target = Path.Combine(target, Path.GetFileName(local));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(local, target, true);
            long size = new FileInfo(local).Length;
            phone.UseSpace(size, true);
            Console.WriteLine(local + ": 1 file pushed, 0 skipped. (" + size + " bytes)");
            return 0;
        }

        private int Pull(string remote, string local)
        {
            local = HostFile(local);
            string source = phone.Local(remote);
            if (!File.Exists(source))
            {
                return Fail("adb: error: failed to stat remote object '" + remote + "': No such file or directory");
            }
            if (Directory.Exists(local))
            {
                local = Path.Combine(local, Path.GetFileName(source));
            }
            File.Copy(source, local, true);
            Console.WriteLine(remote + ": 1 file pulled, 0 skipped. (" + new FileInfo(source).Length + " bytes)");
            return 0;
        }

        private int Shell(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            string path = args.Length > 0 ? args.Last() : "";
            switch (command)
            {
                // am here only checks that the package before the slash is installed, then prints
                // a start line. Unlike Android's am, it starts nothing and never checks the
                // activity class itself, although its error message names that class.
                case "am":
                    string component = args[args.Length - 1];
                    if (phone.App(component.Split('/')[0]) == null)
                    {
                        Console.WriteLine("Error type 3");
                        return Fail("Error: Activity class {" + component + "} does not exist.");
                    }
                    Console.WriteLine("Starting: Intent { cmp=" + component + " }");
                    return 0;
                case "ls":
                    string local = phone.Local(path);
                    if (Directory.Exists(local))
                    {
                        foreach (var entry in Directory.GetFileSystemEntries(local).OrderBy(e => e))
                        {
                            Console.WriteLine(Path.GetFileName(entry));
                        }
                        return 0;
                    }
                    if (File.Exists(local))
                    {
                        Console.WriteLine(path);
                        return 0;
                    }
                    return Fail("ls: " + path + ": No such file or directory");
                case "rm":
                    string file = phone.Local(path);
                    if (!File.Exists(file))
                    {
                        return Fail("rm: " + path + ": No such file or directory");
                    }
                    phone.UseSpace(-new FileInfo(file).Length, true);
                    File.Delete(file);
                    return 0;
                case "mkdir":
                    Directory.CreateDirectory(phone.Local(path));
                    return 0;
                case "rename":
                    string from = phone.Local(args[1]);
                    if (!File.Exists(from))
                    {
                        return Fail("rename: " + args[1] + ": No such file or directory");
                    }
                    File.Move(from, phone.Local(args[2]));
                    return 0;
                case "/system/bin/screencap":
                    string shot = phone.Local(path);
                    Directory.CreateDirectory(Path.GetDirectoryName(shot));
                    File.WriteAllBytes(shot, Agent.BlankPng());
                    return 0;
                default:
                    return Fail("/system/bin/sh: " + command + ": not found");
            }
        }

        /// <summary>The phone receives a text message (for trying the SMS push).</summary>
        private int ReceiveSms(string address, string body)
        {
            phone.Update("sms.json", list =>
            {
                var sms = (JArray)list;
                sms.Add(new JObject
                {
                    ["id"] = phone.NextId(sms, "id").ToString(),
                    ["address"] = address,
                    ["body"] = body,
                    ["person"] = "",
                    ["status"] = -1,
                    ["read"] = 0,
                    ["type"] = 1,
                    ["date"] = Phone.Now()
                });
                return sms;
            });
            return 0;
        }
    }
}
