// Stand-in for the product's web server (not in this repository, and not reachable): one HTTP
// server on a loopback port that the program reaches through its http_proxy setting, so the
// code's hosts (appstore.example, appjson.example, mobile-store.example) stay as written. It
// takes absolute-URI request lines, routes by path, and answers from its data folder
// (QUALARIX_WEB, else "webdata" beside the exe): catalogue.json and apks/ (the store's apps),
// devices.xml (the device list), upgrade.json and its package (a program upgrade, only when one
// is put there). Posted feedback and statistics are appended to posted.log.
//   webstub [port]     (default 8090)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebStub
{
    /// <summary>
    /// Main accepts connections without end and gives each one its own background thread. Serve
    /// reads one request: the request line, the headers up to the blank line, then a body of
    /// Content-Length bytes. It merges the query and a form-encoded body into one collection, where
    /// a posted key overrides the same query key, and passes that to Answer. Each connection
    /// carries one request and one reply and is then closed with Connection: close, unlike a full
    /// HTTP/1.1 server, which keeps connections open for further requests by default.
    /// </summary>
    public static class Program
    {
        private static string data;

        public static int Main(string[] args)
        {
            data = Environment.GetEnvironmentVariable("QUALARIX_WEB");
            if (string.IsNullOrEmpty(data))
            {
                data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "webdata");
            }
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("web stand-in on 127.0.0.1:" + port + ", data " + data);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    string[] request = ReadLine(stream).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        int colon = line.IndexOf(':');
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string body = "";
                    string length;
                    // Only a Content-Length body is read. A chunked request body is neither
                    // decoded nor consumed, so body stays empty, whereas an HTTP/1.1 server must
                    // accept chunked transfer coding.
                    if (headers.TryGetValue("Content-Length", out length) && int.Parse(length) > 0)
                    {
                        var buffer = new byte[int.Parse(length)];
                        int read = 0;
                        while (read < buffer.Length)
                        {
                            read += stream.Read(buffer, read, buffer.Length - read);
                        }
                        body = Encoding.UTF8.GetString(buffer);
                    }
                    string target = request[1];
                    Uri uri = target.StartsWith("http") ? new Uri(target) : new Uri("http://" + headers["Host"] + target);
                    var form = HttpUtility.ParseQueryString(uri.Query.TrimStart('?'));
                    var posted = HttpUtility.ParseQueryString(body);
                    foreach (string key in posted.AllKeys.Where(k => k != null))
                    {
                        form[key] = posted[key];
                    }
                    string range;
                    headers.TryGetValue("Range", out range);
                    Answer(stream, uri, form, body, range);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    bytes.Add((byte)b);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Answer(Stream stream, Uri uri, System.Collections.Specialized.NameValueCollection form, string body, string range)
        {
            string path = uri.AbsolutePath;
            string file = Path.GetFileName(path);
            JArray catalogue = JArray.Parse(File.ReadAllText(Path.Combine(data, "catalogue.json")));
            string apkBase = "http://" + uri.Host + "/apk/";
            string iconBase = "http://" + uri.Host + "/icon/";
            switch (file)
            {
                case "checkAllUpdate.php":
                    Text(stream, HttpUtility.UrlEncode(JsonConvert.SerializeObject(Updates(catalogue, form["checkUpdate"], apkBase, iconBase))));
                    return;
                case "necessarySoft.php":
                    Text(stream, HttpUtility.UrlEncode(JsonConvert.SerializeObject(catalogue.Select(a => WebApp((JObject)a, apkBase, iconBase)))));
                    return;
                case "suite_recommend.php":
                    int page = int.Parse(form["page"] ?? "1"), limit = int.Parse(form["limit"] ?? "10");
                    Text(stream, HttpUtility.UrlEncode(JsonConvert.SerializeObject(catalogue.Skip((page - 1) * limit).Take(limit).Select((a, i) => new JObject
                    {
                        ["id"] = i + 1, ["type"] = 1, ["pack"] = a["package"], ["softname"] = a["name"], ["title"] = a["name"],
                        ["softDesc"] = a["description"], ["img"] = iconBase + a["package"] + ".png", ["apkDownloadPath"] = apkBase + a["package"] + ".apk"
                    }))));
                    return;
                case "search.php":
                    string keyword = (form["keyword"] ?? "").ToUpperInvariant();
                    int max = int.Parse(form["limit"] ?? "10");
                    var found = catalogue.Where(a => ((string)a["name"]).ToUpperInvariant().Contains(keyword) || ((string)a["package"]).ToUpperInvariant().Contains(keyword)).ToList();
                    if (form["action"] == "getlist")
                    {
                        Text(stream, JsonConvert.SerializeObject(found.Take(max).Select(a => (string)a["name"])));
                    }
                    else
                    {
                        Text(stream, JsonConvert.SerializeObject(new JObject { ["count"] = found.Count, ["list"] = new JArray(found.Take(max).Select(a => WebApp((JObject)a, apkBase, iconBase))) }));
                    }
                    return;
                case "updateSuite.php":
                    string upgrade = Path.Combine(data, "upgrade.json");
                    long current;
                    long.TryParse(form["currentVersion"], out current);
                    if (File.Exists(upgrade))
                    {
                        var info = JObject.Parse(File.ReadAllText(upgrade));
                        if (long.Parse((string)info["innerVersion"]) > current)
                        {
                            info["fullPkgURL"] = "http://" + uri.Host + "/package/" + info["package"];
                            Text(stream, HttpUtility.UrlEncode(info.ToString(Formatting.None)));
                            return;
                        }
                    }
                    Text(stream, "");
                    return;
                case "feedback.php":
                case "subDeviceInfo.php":
                case "statistics.php":
                    File.AppendAllText(Path.Combine(data, "posted.log"), file + " " + body + Environment.NewLine);
                    Text(stream, "true");
                    return;
                case "popDeviceInfoList.php":
                    var devices = new FileInfo(Path.Combine(data, "devices.xml"));
                    Text(stream, JsonConvert.SerializeObject(new JObject
                    {
                        ["listVersion"] = devices.LastWriteTimeUtc.ToString("yyyyMMddHH"),
                        ["listURL"] = "http://" + uri.Host + "/devices.xml"
                    }));
                    return;
                case "devices.xml":
                    Send(stream, "200 OK", "text/xml", File.ReadAllBytes(Path.Combine(data, "devices.xml")));
                    return;
                case "index.php":
                    Send(stream, "200 OK", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(StorePage(catalogue, form, apkBase, iconBase)));
                    return;
            }
            string local = path.StartsWith("/apk/") ? Path.Combine(data, "apks", file)
                : path.StartsWith("/package/") ? Path.Combine(data, file)
                : path.StartsWith("/icon/") ? Path.Combine(data, "icon.png") : null;
            if (local != null && File.Exists(local))
            {
                FileBytes(stream, File.ReadAllBytes(local), range);
                return;
            }
            Send(stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        private static JObject WebApp(JObject app, string apkBase, string iconBase)
        {
            return new JObject
            {
                ["apkId"] = app["package"], ["apkName"] = app["name"], ["packageName"] = app["package"],
                ["versionCode"] = app["versionCode"].ToString(), ["versionName"] = app["versionName"], ["size"] = app["size"],
                ["apkDownloadPath"] = apkBase + app["package"] + ".apk", ["apkLogoPath"] = iconBase + app["package"] + ".png",
                ["score"] = "5", ["downloadNum"] = "1000", ["lastModified"] = "2014-05-01", ["author"] = app["author"] ?? ""
            };
        }

        /// <summary>The catalogue's apps newer than those the phone has: checkUpdate is
        /// URL-encoded Base64 of the GZip of {imei, apkSum, apkInfo:[[package, versionName,
        /// versionCode, name], ...]}.</summary>
        private static IEnumerable<JObject> Updates(JArray catalogue, string checkUpdate, string apkBase, string iconBase)
        {
            byte[] zipped = Convert.FromBase64String(checkUpdate);
            string json;
            using (var gzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                json = reader.ReadToEnd();
            }
            var installed = JObject.Parse(json)["apkInfo"].Select(a => new { package = (string)a[0], code = (int)a[2] });
            return catalogue.OfType<JObject>().Where(c => installed.Any(i => i.package == (string)c["package"] && i.code < (int)c["versionCode"]))
                .Select(c => WebApp(c, apkBase, iconBase));
        }

        /// <summary>The store's page: the catalogue (or what matches keywords, or one package),
        /// each app with a download link that hands the APK to the program's callbackObj.</summary>
        private static string StorePage(JArray catalogue, System.Collections.Specialized.NameValueCollection form, string apkBase, string iconBase)
        {
            IEnumerable<JToken> apps = catalogue;
            if (!string.IsNullOrEmpty(form["keywords"]))
            {
                apps = apps.Where(a => ((string)a["name"]).IndexOf(form["keywords"], StringComparison.OrdinalIgnoreCase) >= 0);
            }
            if (!string.IsNullOrEmpty(form["package"]))
            {
                apps = apps.Where(a => (string)a["package"] == form["package"]);
            }
            var html = new StringBuilder("<html><head><title>应用商店</title></head><body><h1>应用商店</h1><ul>");
            foreach (var a in apps)
            {
                string message = apkBase + a["package"] + ".apk#name=" + HttpUtility.UrlEncode((string)a["name"]) + "&icon=" + iconBase + a["package"]
                    + ".png&content-type=application&filename=" + a["package"] + "&vcode=" + a["versionCode"];
                html.AppendFormat("<li id=\"{0}\"><span>{1} {2}</span> <a href=\"javascript:callbackObj.showMessage('{3}')\">下载</a></li>",
                    a["package"], HttpUtility.HtmlEncode((string)a["name"]), a["versionName"], message);
            }
            return html.Append("</ul></body></html>").ToString();
        }

        private static void Text(Stream stream, string text)
        {
            Send(stream, "200 OK", "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void FileBytes(Stream stream, byte[] bytes, string range)
        {
            long from = 0;
            if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
            {
                // Only the first number of the range is used. On a 1000-byte file, bytes=100-199
                // gets bytes 100 to 999. A suffix range such as bytes=-500 parses no start, and a
                // start of 1000 or more fails the check below; both get the whole file with 200. A
                // standard HTTP server honours the range's end and suffix forms and answers 416
                // for a start past the end.
                long.TryParse(range.Substring(6).Split('-')[0], out from);
            }
            if (from > 0 && from < bytes.Length)
            {
                Send(stream, "206 Partial Content", "application/octet-stream", bytes.Skip((int)from).ToArray(),
                    "Content-Range: bytes " + from + "-" + (bytes.Length - 1) + "/" + bytes.Length + "\r\n");
                return;
            }
            Send(stream, "200 OK", "application/octet-stream", bytes);
        }

        private static void Send(Stream stream, string status, string type, byte[] payload, string extra = "")
        {
            var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + payload.Length
                + "\r\nAccept-Ranges: bytes\r\n" + extra + "Connection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }
    }
}
