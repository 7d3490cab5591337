using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    /// <summary>
    /// 应用安装完成
    /// </summary>
    public class AppInstallCompleteEvent : CompositePresentationEvent<AppInstallCompleteEventArgs>
    {
    }
}
