// Stand-in for the phone agent app (not in this repository): the socket server QualaRix reaches
// on 127.0.0.1:6100, answering its protocol (TYPE#CODE#LEN#ARGS; reply TYPE#CODE# then a payload
// by code) from the phone folder, and storing every change there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Snadb
{
    public class Agent
    {
        private readonly Phone phone = new Phone();

        public void Serve(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("agent listening on 127.0.0.1:" + port + ", phone folder " + phone.Folder);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Connection(client)) { IsBackground = true }.Start();
            }
        }

        private void Connection(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        string type = Field(stream);
                        if (type == null)
                        {
                            return;
                        }
                        // The agent app runs only while it is installed on the phone.
                        if (!phone.Plugged || phone.App(Phone.AgentPackage) == null)
                        {
                            return;
                        }
                        int code = int.Parse(Field(stream));
                        string args = "";
                        byte[] upload = null;
                        if (code == 301)
                        {
                            int pathLength = int.Parse(Field(stream));
                            args = Encoding.UTF8.GetString(Read(stream, pathLength));
                            upload = Read(stream, int.Parse(Field(stream)));
                        }
                        else if (code != 104)
                        {
                            args = Encoding.UTF8.GetString(Read(stream, int.Parse(Field(stream))));
                        }
                        Handle(stream, type, args, upload);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static string Field(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
                }
                if (b == '#')
                {
                    return Encoding.UTF8.GetString(bytes.ToArray());
                }
                bytes.Add((byte)b);
            }
        }

        private static byte[] Read(Stream stream, int length)
        {
            var data = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(data, read, length - read);
                if (n <= 0)
                {
                    throw new IOException("closed");
                }
                read += n;
            }
            return data;
        }

        private static void Send(Stream stream, string type, int code, byte[] payload)
        {
            var header = Encoding.UTF8.GetBytes(type + "#" + code + "#");
            stream.Write(header, 0, header.Length);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        private static byte[] Sized(byte[] data)
        {
            return Encoding.UTF8.GetBytes(data.Length + "#").Concat(data).ToArray();
        }

        private static void Json(Stream stream, string type, int result, string msg, JToken data)
        {
            var reply = new JObject { ["result"] = result, ["msg"] = msg, ["data"] = data };
            Send(stream, type, 103, Sized(Encoding.UTF8.GetBytes(reply.ToString(Formatting.None))));
        }

        private static void Ok(Stream stream, string type, JToken data = null)
        {
            Json(stream, type, 0, "", data ?? "");
        }

        private static void Bytes(Stream stream, string type, byte[] data)
        {
            Send(stream, type, 201, Sized(data ?? new byte[0]));
        }

        private static void File301(Stream stream, string type, string file)
        {
            var name = Encoding.UTF8.GetBytes(Path.GetFileName(file));
            Send(stream, type, 301, Sized(name).Concat(Sized(System.IO.File.ReadAllBytes(file))).ToArray());
        }

        private static JToken Data(string args)
        {
            return JObject.Parse(args)["data"];
        }

        private void Handle(Stream stream, string type, string args, byte[] upload)
        {
            switch (type)
            {
                case "aboutphone/get":
                    Ok(stream, type, phone.Read("about.json", "{}"));
                    break;
                case "baseinfo/get":
                    Ok(stream, type, phone.Read("memory.json", "{}"));
                    break;
                case "app/fetch/version/code":
                    Ok(stream, type, new JObject { ["versionCode"] = phone.App(Phone.AgentPackage)["currentVersionCode"] });
                    break;
                case "appinfo/get":
                    bool system = args == "true";
                    Ok(stream, type, new JArray(phone.Apps.Where(a => (bool)a["isSystemApp"] == system)));
                    break;
                case "app/fetch/icon":
                    string icon = Path.Combine(phone.Folder, "icons", args + ".png");
                    Bytes(stream, type, System.IO.File.Exists(icon) ? System.IO.File.ReadAllBytes(icon) : null);
                    break;
                case "app/fetch/apk":
                    string apk = Path.Combine(phone.Folder, "apks", args + ".apk");
                    if (System.IO.File.Exists(apk))
                    {
                        File301(stream, type, apk);
                    }
                    else
                    {
                        Json(stream, type, 1, "no such app", "");
                    }
                    break;
                case "sms/query":
                    Ok(stream, type, phone.Read("sms.json"));
                    break;
                case "sms/send/simple":
                    var sent = (JObject)Data(args);
                    phone.Update("sms.json", list =>
                    {
                        sent["id"] = phone.NextId((JArray)list, "id").ToString();
                        sent["person"] = "";
                        sent["status"] = 0;
                        sent["read"] = 1;
                        sent["type"] = 2;
                        sent["date"] = Phone.Now();
                        ((JArray)list).Add(sent);
                        return list;
                    });
                    Ok(stream, type, sent);
                    break;
                case "sms/delete":
                    var ids = args.Split('|');
                    Remove("sms.json", "id", ids);
                    Ok(stream, type);
                    break;
                case "sms/set/read":
                    phone.Update("sms.json", list =>
                    {
                        foreach (var m in list.Where(m => (string)m["id"] == args))
                        {
                            m["read"] = 1;
                        }
                        return list;
                    });
                    Ok(stream, type);
                    break;
                case "sms/import":
                    var imported = (JArray)Data(args);
                    foreach (JObject m in imported)
                    {
                        phone.Update("sms.json", list =>
                        {
                            m["id"] = phone.NextId((JArray)list, "id").ToString();
                            ((JArray)list).Add(m);
                            return list;
                        });
                        Ok(stream, type, m["id"]);
                    }
                    break;
                case "sms/notify":
                    Notify(stream, type);
                    break;
                case "contacts/export":
                    Ok(stream, type, phone.Read("contacts.json"));
                    break;
                case "contacts/add":
                case "contacts/update":
                    var contact = (JObject)Data(args);
                    phone.Update("contacts.json", list =>
                    {
                        var contacts = (JArray)list;
                        var old = contacts.FirstOrDefault(c => (string)c["id"] == (string)contact["id"]);
                        if (old != null && type == "contacts/update")
                        {
                            old.Replace(contact);
                        }
                        else
                        {
                            contact["id"] = phone.NextId(contacts, "id").ToString();
                            contacts.Add(contact);
                        }
                        return contacts;
                    });
                    Ok(stream, type, contact["id"]);
                    break;
                case "contacts/delete":
                    Json(stream, type, Remove("contacts.json", "id", new[] { args }) ? 0 : 1, "", "");
                    break;
                case "contacts/import":
                    Import("contacts.json", "id", (JArray)Data(args));
                    Ok(stream, type);
                    break;
                case "callHistory/list":
                    Ok(stream, type, phone.Read("calls.json"));
                    break;
                case "callHistory/delete":
                    Json(stream, type, Remove("calls.json", "_id", new[] { args }) ? 0 : 1, "", "");
                    break;
                case "callHistory/import":
                    Import("calls.json", "_id", (JArray)Data(args));
                    Ok(stream, type);
                    break;
                case "media/imageList":
                    Ok(stream, type, Media.Images(phone));
                    break;
                case "media/musicList":
                    Ok(stream, type, Media.Audio(phone, Media.MusicFiles));
                    break;
                case "media/videoList":
                    Ok(stream, type, Media.Audio(phone, Media.VideoFiles));
                    break;
                case "media/bookList":
                    Ok(stream, type, Media.Books(phone));
                    break;
                case "media/thumbnail":
                    string path = args.StartsWith("path=") ? args.Substring(5) : (string)Data(args)["path"];
                    string local = phone.Local(path);
                    bool image = Media.ImageFiles.Contains(Path.GetExtension(local).ToLowerInvariant());
                    Bytes(stream, type, image && System.IO.File.Exists(local) ? System.IO.File.ReadAllBytes(local) : BlankPng());
                    break;
                case "media/change":
                    Media.Change(phone, (JObject)Data(args));
                    Ok(stream, type);
                    break;
                case "media/refresh":
                    Send(stream, type, 100, Encoding.UTF8.GetBytes("200#"));
                    break;
                case "audio/rington/set":
                    var ring = (JObject)Data(args);
                    bool exists = System.IO.File.Exists(phone.Local((string)ring["path"]));
                    if (exists)
                    {
                        phone.Update("ringtones.json", r => { r[(string)ring["type"]] = ring["path"]; return r; }, "{}");
                    }
                    Json(stream, type, exists ? 0 : 1, exists ? "" : "no such file", "");
                    break;
                case "file/fetch":
                    string fetched = phone.Local(args);
                    if (System.IO.File.Exists(fetched))
                    {
                        File301(stream, type, fetched);
                    }
                    else
                    {
                        Json(stream, type, 1, "no such file", "");
                    }
                    break;
                case "file/push":
                    if (upload == null)
                    {
                        CheckPush(stream, type, (JObject)Data(args));
                    }
                    else
                    {
                        Upload(stream, type, args, upload);
                    }
                    break;
                default:
                    Json(stream, type, 1, "unknown command", "");
                    break;
            }
        }

        private bool Remove(string file, string key, string[] ids)
        {
            bool found = false;
            phone.Update(file, list =>
            {
                foreach (var item in list.Where(i => ids.Contains((string)i[key])).ToList())
                {
                    item.Remove();
                    found = true;
                }
                return list;
            });
            return found;
        }

        private void Import(string file, string key, JArray items)
        {
            phone.Update(file, list =>
            {
                foreach (JObject item in items)
                {
                    item[key] = phone.NextId((JArray)list, key).ToString();
                    ((JArray)list).Add(item);
                }
                return list;
            });
        }

        private void CheckPush(Stream stream, string type, JObject request)
        {
            var memory = phone.Read("memory.json", "{}");
            long available = Phone.Bytes((string)memory["availableSDCardMemeory"]);
            if (string.IsNullOrEmpty((string)memory["totalSDCardMemory"]))
            {
                Json(stream, type, 1, "501", "");
                return;
            }
            long size;
            long.TryParse((string)request["size"], out size);
            if (size > available)
            {
                Json(stream, type, 1, "502", "");
                return;
            }
            Ok(stream, type, new JObject
            {
                ["path"] = request["path"],
                ["availableSize"] = available.ToString(),
                ["size"] = request["size"],
                ["root"] = phone.ExternalStorage
            });
        }

        private void Upload(Stream stream, string type, string path, byte[] data)
        {
            string local = phone.Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            System.IO.File.WriteAllBytes(local, data);
            phone.UseSpace(data.Length, true);
            var memory = phone.Read("memory.json", "{}");
            Ok(stream, type, new JObject
            {
                ["path"] = phone.PhonePath(local),
                ["size"] = data.Length.ToString(),
                ["fileName"] = Path.GetFileName(local),
                ["absolutePath"] = phone.PhonePath(local),
                ["mount"] = phone.ExternalStorage,
                ["root"] = phone.ExternalStorage,
                ["availableSize"] = Phone.Bytes((string)memory["availableSDCardMemeory"]).ToString()
            });
        }

        /// <summary>Holds the connection and pushes each message the phone receives from now on.</summary>
        private void Notify(Stream stream, string type)
        {
            long seen = phone.NextId((JArray)phone.Read("sms.json"), "id") - 1;
            while (true)
            {
                Thread.Sleep(500);
                foreach (var m in phone.Read("sms.json").Where(m => (int)m["type"] == 1 && long.Parse((string)m["id"]) > seen))
                {
                    seen = long.Parse((string)m["id"]);
                    var push = new JObject { ["result"] = 0, ["msg"] = "", ["data"] = m };
                    Send(stream, type, 103, Sized(Encoding.UTF8.GetBytes(push.ToString(Formatting.None))));
                }
            }
        }

        /// <summary>A 1x1 PNG, the screen capture and the thumbnail of what is not a picture.</summary>
        public static byte[] BlankPng()
        {
            return Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
        }
    }
}
