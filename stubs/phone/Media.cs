// Part of the stand-in phone (no device here): the phone's media store, read off the files in
// sdcard/ with the tags media/change recorded in media.json.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Snadb
{
    /// <summary>
    /// Each call rescans the sdcard folder and picks files by extension alone. Title, album, artist
    /// and duration come only from the tags kept in media.json, falling back to the file name
    /// without its extension, empty strings and "0". Nothing inside a media file is read here,
    /// unlike Android's media scanner, which takes such tags from the files themselves.
    /// </summary>
    public static class Media
    {
        public static readonly string[] ImageFiles = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
        public static readonly string[] MusicFiles = { ".mp3", ".wma", ".wav", ".ogg", ".m4a" };
        public static readonly string[] VideoFiles = { ".mp4", ".3gp", ".avi", ".mkv", ".wmv" };
        public static readonly string[] BookFiles = { ".txt", ".epub", ".pdf", ".umd" };

        private static string[] Files(Phone phone, string[] kinds)
        {
            if (!Directory.Exists(phone.Sdcard))
            {
                return new string[0];
            }
            return Directory.GetFiles(phone.Sdcard, "*", SearchOption.AllDirectories)
                .Where(f => kinds.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToArray();
        }

        private static string Id(Phone phone, string file)
        {
            return ((uint)phone.PhonePath(file).GetHashCode() % 100000).ToString();
        }

        public static JArray Images(Phone phone)
        {
            var folders = new JArray();
            foreach (var group in Files(phone, ImageFiles).GroupBy(Path.GetDirectoryName))
            {
                folders.Add(new JObject
                {
                    ["bucketPath"] = phone.PhonePath(group.Key) + "/",
                    ["bucketName"] = Path.GetFileName(group.Key),
                    ["images"] = new JArray(group.Select(f => new JObject
                    {
                        ["id"] = Id(phone, f),
                        ["displayName"] = Path.GetFileName(f),
                        ["path"] = phone.PhonePath(f),
                        ["size"] = new FileInfo(f).Length.ToString()
                    }))
                });
            }
            return folders;
        }

        public static JArray Audio(Phone phone, string[] kinds)
        {
            var tags = (JObject)phone.Read("media.json", "{}");
            return new JArray(Files(phone, kinds).Select(f =>
            {
                var tag = tags[phone.PhonePath(f)] ?? new JObject();
                return new JObject
                {
                    ["_id"] = Id(phone, f),
                    ["_data"] = phone.PhonePath(f),
                    ["_size"] = new FileInfo(f).Length.ToString(),
                    ["title"] = (string)tag["title"] ?? Path.GetFileNameWithoutExtension(f),
                    ["album"] = (string)tag["album"] ?? "",
                    ["artist"] = (string)tag["artist"] ?? "",
                    ["duration"] = (string)tag["duration"] ?? "0"
                };
            }));
        }

        public static JArray Books(Phone phone)
        {
            return new JArray(Files(phone, BookFiles).Select(f => new JObject
            {
                ["path"] = phone.PhonePath(f),
                ["suffix"] = Path.GetExtension(f).TrimStart('.'),
                ["date_modified"] = ((long)(File.GetLastWriteTimeUtc(f) - new DateTime(1970, 1, 1)).TotalSeconds).ToString(),
                ["name"] = Path.GetFileName(f),
                ["size"] = new FileInfo(f).Length.ToString()
            }));
        }

        /// <summary>media/change: state 1 adds (or 2 changes) a file's tags, 3 forgets them.</summary>
        public static void Change(Phone phone, JObject change)
        {
            string path = (string)change["path"];
            phone.Update("media.json", tags =>
            {
                if ((string)change["state"] == "3")
                {
                    ((JObject)tags).Remove(path);
                }
                else
                {
                    tags[path] = change;
                }
                return tags;
            }, "{}");
        }
    }
}
