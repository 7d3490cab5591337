using System;
using System.Windows.Media.Imaging;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IDataService.Medias
{
    public interface IMediasDataService
    {
       /// <summary>
       /// Takes the local source path and the destination path on the phone; returns no result.
       /// </summary>
       void AddSingleResourceAsync(string localFilePath, string localFilePathToMobile);
        //执行类型校验
        bool DetectResourceAsync(String filePath);
        //获取缩略图
        BitmapImage GetThumbnail(int type, string path);
        //媒体文件刷新算法触发
        int MediaRefresh();
    }
}
