using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    /// <summary>
    /// 搜索比价通知事件
    /// </summary>
    public class ProUpdateEvent : CompositePresentationEvent<ProUpdateEventArgs>
    {

    }
}
