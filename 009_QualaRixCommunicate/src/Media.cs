/*
 * Lists and changes media on the phone and moves media files between PC and phone, each method
 * sending one command through a new SocketProxy. List and thumbnail queries return ServerResult
 * values or a decoded BitmapImage, and the media/change methods report an added or deleted file to
 * the phone. file/fetch writes a phone file to a local path. file/push is used twice: first to
 * check the sdcard with a JSON description of the file, then to stream the local file itself. JSON
 * arguments are built by string concatenation, with only title, album and artist passed through
 * SMS.EscapeJson.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;
using QualaRix.Model.Server;

namespace QualaRix.Communicate
{
    /// <summary>
    /// 多媒体
    /// </summary>
    public class Media
    {
        /// <summary>
        /// 获取图片列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<ObservableCollection<ServerPictureFolder>> GetPictureListAsync()
        {
            string cmd = "media/imageList";
            SocketProxy<ObservableCollection<ServerPictureFolder>> proxy = new SocketProxy<ObservableCollection<ServerPictureFolder>>();
            // Picture folders are requested with a null argument, while the music, video and book
            // lists below send an empty string with the same TYPE_SIMPLE_EMPTY type.
            ServerResult<ObservableCollection<ServerPictureFolder>> res = proxy.SocketSend(cmd, null, CodeTpye.TYPE_SIMPLE_EMPTY);

            return res;
        }

        /// <summary>
        /// 获取指定图片的缩略图
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static ServerResult<byte[]> GetPictureThumbnail(string imagePath)
        {
            string cmd = "media/thumbnail";
            // This variant sends the path as text in the form path=<imagePath>, while GetThumbnail
            // sends the same command as JSON with a type field.
            string args = "path=" + imagePath;
            SocketProxy<byte[]> proxy = new SocketProxy<byte[]>();
            ServerResult<byte[]> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT);

            return res;
        }

        /// <summary>
        /// 获取音乐列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<ObservableCollection<ServerMusic>> GetMusicListAsync()
        {
            string cmd = "media/musicList";
            string args = "";
            SocketProxy<ObservableCollection<ServerMusic>> proxy = new SocketProxy<ObservableCollection<ServerMusic>>();
            ServerResult<ObservableCollection<ServerMusic>> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_EMPTY);

            return res;
        }

        /// <summary>
        /// 获取视频列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<ObservableCollection<ServerVideo>> GetVideoListAsync()
        {
            string cmd = "media/videoList";
            string args = "";
            SocketProxy<ObservableCollection<ServerVideo>> proxy = new SocketProxy<ObservableCollection<ServerVideo>>();
            ServerResult<ObservableCollection<ServerVideo>> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_EMPTY);

            return res;
        }

        /// <summary>
        /// 获取电子书列表
        /// </summary>
        /// <returns></returns>
        public static ServerResult<List<ServerEbook>> GetBookListAsync()
        {
            string cmd = "media/bookList";
            string args = "";
            SocketProxy<List<ServerEbook>> proxy = new SocketProxy<List<ServerEbook>>();
            ServerResult<List<ServerEbook>> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_EMPTY);

            return res;
        }

        /// <summary>
        /// 获取媒体文件的缩略图片
        /// </summary>
        /// <param name="thumbnailType">缩略图类型</param>
        /// <param name="path">路径</param>
        /// <returns></returns>
        public static System.Windows.Media.Imaging.BitmapImage GetThumbnail(int thumbnailType, string path)
        {
            string cmd = "media/thumbnail";
            // Example: type 1 and path /sdcard/a.jpg give
            // {"data":{"type":"1","path":"/sdcard/a.jpg"}}, with the number sent as a quoted
            // string and the path placed as given.
            string args = "{\"data\":{\"type\":\"" + thumbnailType + "\",\"path\":\"" + path + "\"}}";

            SocketProxy<byte[]> proxy = new SocketProxy<byte[]>();
            ServerResult<byte[]> br = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);

            BitmapImage bmp = null;

            try
            {
                bmp = new BitmapImage();
                bmp.BeginInit();
                // A null reply data makes the MemoryStream constructor throw, and any exception
                // from BeginInit through EndInit is caught the same way. Callers therefore get
                // null instead of an exception.
                bmp.StreamSource = new MemoryStream(br.data);
                bmp.EndInit();
            }
            catch
            {
                bmp = null;
            }

            return bmp;
        }

        /// <summary>
        /// 刷新音乐、视频类型的新增媒体文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileFormat"></param>
        /// <param name="state"></param>
        /// <param name="duration"></param>
        /// <param name="title"></param>
        /// <param name="size"></param>
        /// <param name="album"></param>
        /// <param name="artist"></param>
        /// <returns></returns>
        public static ServerResult<string> RefreshAddAudioVideo(string path, string fileFormat, string state, string duration, string title, string size, string album, string artist)
        {
            string cmd = "media/change";
            // fileFormat and state are parsed with int.Parse before anything is sent, so
            // non-numeric text throws FormatException and null throws ArgumentNullException. The
            // parsed numbers are written back as quoted strings, so "02" is sent as "2". Title,
            // album and artist go through EscapeJson, and path, duration and size are placed as
            // given.
            string args = "{\"data\":{\"fileFormat\":\"" + int.Parse(fileFormat) + "\",\"path\":\"" + path + "\",\"state\":\"" + int.Parse(state) + "\",\"duration\":\""
                           + duration + "\",\"title\":\"" + SMS.EscapeJson(title) + "\",\"size\":\"" + size + "\",\"album\":\"" + SMS.EscapeJson(album) + "\",\"artist\":\"" + SMS.EscapeJson(artist) + "\"}}";

            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> br = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return br;
        }

        /// <summary>
        /// 刷新所有类型的删除媒体文件
        /// </summary>
        /// <param name="path">删除文件路径</param>
        /// <param name="fileFormat">1图片 2音频3视频4电子书</param>
        /// <param name="state">新增1修改2删除3</param>
        /// <returns></returns>
        public static ServerResult<string> RefreshDeleteMedia(string path, string fileFormat, string state)
        {
            string cmd = "media/change";
            // A delete sends only path, fileFormat and state, under the same int.Parse rules as
            // RefreshAddAudioVideo. Example: path /a.mp3 with "2" and "3" gives
            // {"data":{"path":"/a.mp3","fileFormat":"2","state":"3"}}.
            string args = "{\"data\":{\"path\":\"" + path + "\",\"fileFormat\":\"" + int.Parse(fileFormat) + "\",\"state\":\"" + int.Parse(state) + "\"}}";

            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> br = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return br;
        }

        /// <summary>
        /// 刷新图片类型的新增媒体文件
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="size"></param>
        /// <param name="path"></param>
        /// <param name="bucketDisplayName"></param>
        /// <param name="fileFormat"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static ServerResult<string> RefreshAddPicture(string displayName, string size, string path, string bucketDisplayName, string fileFormat, string state)
        {
            string cmd = "media/change";
            // Here fileFormat and state are copied as text without int.Parse, so a value such as
            // "01" is sent unchanged.
            string args = "{\"data\":{\"displayName\":\"" + (displayName) + "\",\"size\":\"" + size + "\",\"path\":\"" + path
                + "\",\"bucketDisplayName\":\"" + (bucketDisplayName) + "\",\"fileFormat\":\"" + (fileFormat) + "\",\"state\":\"" + state + "\"}}";

            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return res;
        }

        public static int MediaRefresh()
        {
            string cmd = "media/refresh";

            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> br = proxy.SocketSend(cmd, "", CodeTpye.TYPE_SIMPLE_INT);

            // The refresh goes out with an empty argument under TYPE_SIMPLE_INT. A null reply or
            // null data yields 0; otherwise data must be integer text, since int.Parse throws
            // FormatException on anything else.
            if (br == null || br.data == null)
            {
                return 0;
            }

            return int.Parse(br.data);
        }

        /// <summary>
        /// 设置铃声、通知、闹钟
        /// </summary>
        /// <param name="contenttype"></param>
        /// <param name="path"></param>
        /// <returns>int</returns>
        public static int SetRing(int contenttype, string path)
        {
            string cmd = "audio/rington/set";
            // contenttype is sent as a quoted number next to the path, and the method returns the
            // reply's result code rather than its data.
            string args = "{\"data\":{\"path\":\"" + path + "\",\"type\":\"" + contenttype + "\"}}";

            SocketProxy<string> proxy = new SocketProxy<string>();
            ServerResult<string> br = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return br.result;
        }

        /// <summary>
        /// 获取android系统文件：下载图片、音频等
        /// </summary>
        /// <param name="args"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static ServerResult<string> FileFetch(string args, string filePath)
        {
            string cmd = "file/fetch";
            SocketProxy<string> proxy = new SocketProxy<string>();
            // filePath goes to the SocketSend overload that takes an extra local path, as in
            // Appinfo.GetApkByPageName, and args is passed through as plain text.
            ServerResult<string> res = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_TEXT, filePath);
            return res;
        }

        /// <summary>
        /// 导入PC文件之前通知Sdcard检查是否满足导入条件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="size"></param>
        /// <param name="duration"></param>
        /// <param name="title"></param>
        /// <param name="artist"></param>
        /// <param name="album"></param>
        /// <param name="fileFormat"></param>
        /// <param name="state"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static ServerResult<ServerSdcardState> CheckSdcardBeforeImport(string path, string size, string duration, string title, string artist, string album, string fileFormat, string state, string action)
        {
            string cmd = "file/push";
            // The attch object repeats size and adds the media metadata. A null duration reads
            // "duration":"" because C# concatenation turns null into an empty string.
            string attchstr = "\"attch\":{\"duration\":\"" + duration + "\",\"title\":\"" + SMS.EscapeJson(title)
                + "\",\"artist\":\"" + SMS.EscapeJson(artist) + "\",\"album\":\"" + SMS.EscapeJson(album) + "\""
                + ",\"fileFormat\":\"" + fileFormat + "\",\"state\":\"" + state + "\",\"size\":\"" + size + "\"}";
            // The outer object carries path, size and action, followed by attch:
            // {"data":{"path":...,"size":...,"action":...,"attch":{...}}}.
            string args = "{\"data\":{\"path\":\"" + path + "\",\"size\":\"" + size + "\",\"action\":\"" + action + "\"," + attchstr + "}}";
            SocketProxy<ServerSdcardState> proxy = new SocketProxy<ServerSdcardState>();
            ServerResult<ServerSdcardState> serverstate = proxy.SocketSend(cmd, args, CodeTpye.TYPE_SIMPLE_JSON);
            return serverstate;
        }

        /// <summary>
        ///  导入文件传输
        /// </summary>
        /// <param name="path"></param>
        /// <param name="size"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public static ServerResult<ServerImportBack> FileImport(string path, string size, string localPath)
        {
            string cmd = "file/push";
            SocketProxy<ServerImportBack> proxy = new SocketProxy<ServerImportBack>();
            // The same file/push command goes through the SocketSend overload that takes the local
            // path, phone path and size, typed TYPE_STREAM rather than JSON.
            ServerResult<ServerImportBack> serverFileState = proxy.SocketSend(cmd, localPath, path, size, CodeTpye.TYPE_STREAM);
            return serverFileState;
        }
    }
}
