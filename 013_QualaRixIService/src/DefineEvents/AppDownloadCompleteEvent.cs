using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    /// <summary>
    /// 应用下载完成
    /// </summary>
    public class AppDownloadCompleteEvent : CompositePresentationEvent<AppDownloadCompleteEventArgs>
    {
    }
}
