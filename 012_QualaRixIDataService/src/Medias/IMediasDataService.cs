/*
 * Defines the operations on pictures, videos, music and e-books: listing, adding, deleting,
 * exporting, thumbnails, ringtones and SD card checks. Most calls return a Task of ServerResult,
 * but the type check, thumbnail, refresh and ringtone calls return plain values.
 */
using System;
using System.Windows.Media.Imaging;
using QualaRix.Model.Client.DefineEventArgs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using QualaRix.Common;
using QualaRix.Model.Server;

namespace QualaRix.IDataService.Medias
{
    public interface IMediasDataService
    {
       /// <summary>
       /// Returns nothing, so callers cannot await a single add or observe its result.
       /// </summary>
       void AddSingleResourceAsync(string localFilePath, string localFilePathToMobile);
        //执行类型校验
        bool DetectResourceAsync(String filePath);
        //获取缩略图
        BitmapImage GetThumbnail(int type, string path);
        //媒体文件刷新算法触发
        int MediaRefresh();

        Task<ServerResult<ObservableCollection<ServerPictureFolder>>> GetPictureListAsync();

        Task<ServerResult<ObservableCollection<ServerVideo>>> GetVideoListAsync();

        Task<ServerResult<ObservableCollection<ServerMusic>>> GetMusicListAsync();

        Task<ServerResult<List<ServerEbook>>> GetBookListAsync();

        /// <summary>
        /// Adds files of one ResourceType; fileAddToPath may be omitted, and it is then null.
        /// </summary>
        Task<ServerResult<bool>> AddResourceAsync(ResourceType resourceType, List<string> localFilePathList, List<string> localFilePathToMobile, string fileAddToPath = null);

        Task<ServerResult<bool>> DeleteResourceAsync(ResourceType resourceType, List<string> filePathList);

        Task<ServerResult<bool>> ExportResourceAsync(ResourceType resourceType, string localPath, List<string> filePathList);

        /// <summary>
        /// Unlike ExportResourceAsync, this takes one file path and a local path instead of a list.
        /// </summary>
        Task<ServerResult<bool>> GetResourceToLocalByAdbCommandAsync(string localPath, string filePath);

        int SetRing(RingType ringtype, string mobilePath);

        Task<ServerResult<bool>> DeleteSingleResourceAsync(string filePath);

        Task<ServerResult<string>> FileByte(string mobilePath, string savePath);

        /// <summary>
        /// Size and action are passed as strings alongside a ServerMediaRefresh object.
        /// </summary>
        Task<ServerResult<ServerSdcardState>> CheckSdcard(string path, string size, ServerMediaRefresh mf, string action);

        Task<ServerResult<ServerImportBack>> FileImport(string path, string size, string localPath);

        Task<ServerResult<string>> RefreshDelete(string path, string fileFormat);
    }
}
