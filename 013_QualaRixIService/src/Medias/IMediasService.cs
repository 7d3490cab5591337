/*
 * Contract for phone media: listing pictures, videos, ebooks and music, plus adding, deleting and
 * exporting files either by ResourceType or through per-kind methods. It also covers playback,
 * ringtones and thumbnails. List and transfer calls return Task<ClientResult<...>>, while the tone
 * setters and MediaRefresh return bool synchronously. Local file paths and paths on the phone are
 * passed in separate string lists.
 */
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using QualaRix.Common;
using QualaRix.Model.Client;

namespace QualaRix.IService.Medias
{
    public interface IMediasService
    {
        /// <summary>
        /// 暂停手机当前媒体资源
        /// </summary>
        void PauseMusic();

        /// <summary>
        /// Each tone setter takes a music path and reports its result as a bool.
        /// </summary>
        bool SetRingtones(string musicPath);

        bool SetSMSRing(string musicPath);

        bool SetAlarmtone(string musicPath);

        /// <summary>
        /// Takes an int type selector alongside the path and returns a WPF BitmapImage.
        /// </summary>
        BitmapImage GetThumbnail(int type, string path);

        //刷新媒体库
        bool MediaRefresh();

        /// <summary>
        /// 获取媒体文件的播放时长
        /// </summary>
        /// <returns></returns>
        int PlayTotalTime();

        /// <summary>
        /// 截取视频的第一帧
        /// </summary>
        /// <param name="localPath">封面图片地址</param>
        /// <returns></returns>
        string CatchFirstFrame(string localPath);

        Task<ClientResult<ObservableCollection<PictureFolder>>> GetPictureListAsync();

        Task<ClientResult<ObservableCollection<Video>>> GetVideoListAsync();

        Task<ClientResult<List<Ebook>>> GetBookListAsync();

        Task<ClientResult<ObservableCollection<Music>>> GetMusicListAsync();

        /// <summary>
        /// Generic add: resourceType selects the media kind, and fileAddToPath defaults to null, so
        /// callers may omit it.
        /// </summary>
        Task<ClientResult<bool>> AddResourceAsync(ResourceType resourceType, List<string> localFilePath, List<string> allPathInMobile, string fileAddToPath = null);

        Task<ClientResult<bool>> DeleteResourceAsync(ResourceType resourceType, List<string> filePath);

        Task<ClientResult<bool>> ExportResourceAsync(ResourceType resourceType, string localPath, List<string> filePath);

        Task<ClientResult<bool>> PlayVideo(string mobilePath);

        /// <summary>
        /// PlayMusic takes a window handle as an IntPtr and yields an int inside its ClientResult,
        /// whereas PlayVideo yields a bool.
        /// </summary>
        Task<ClientResult<int>> PlayMusic(string path, IntPtr Handle);

        BitmapImage GetImage(Picture picture);

        /// <summary>
        /// Per-kind add methods; AddMusicAsync also takes a Music object alongside the two path
        /// lists.
        /// </summary>
        Task<ClientResult<bool>> AddVideoAsync(List<string> localFilePath, List<string> allPathInMobile);

        Task<ClientResult<bool>> AddMusicAsync(List<string> localFilePath, List<string> allPathInMobile, Music music);

        Task<ClientResult<bool>> AddEbookAsync(List<string> localFilePath, List<string> allPathInMobile);

        Task<ClientResult<bool>> DeleteVideoAsync(List<string> filePath);

        Task<ClientResult<bool>> DeleteMusicAsync(List<string> filePath);

        Task<ClientResult<bool>> DeleteEbookAsync(List<string> filePath);

        /// <summary>
        /// Same parameters as ExportResourceAsync: a kind, a local path and a list of source paths.
        /// </summary>
        Task<ClientResult<bool>> ExportDatuimAsync(ResourceType resourceType, string localPath, List<string> filePath);

        /// <summary>
        /// Synchronous call that takes a source path and a save path and returns a
        /// ClientResult&lt;string&gt;.
        /// </summary>
        ClientResult<string> GetFileByte(string path, string savePath);
    }
}
