using System.Windows.Media.Imaging;

namespace QualaRix.IService.Medias
{
    /// <summary>
    /// Media operations on the connected phone: ringtones, thumbnails and library refresh.
    /// </summary>
    public interface IMediasService
    {
        /// <summary>
        /// 暂停手机当前媒体资源
        /// </summary>
        void PauseMusic();

        /// <summary>
        /// The three tone setters each report success as a bool for the given path.
        /// </summary>
        bool SetRingtones(string musicPath);

        bool SetSMSRing(string musicPath);

        bool SetAlarmtone(string musicPath);

        /// <summary>
        /// The type argument selects the kind of thumbnail for the given path.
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
    }
}
