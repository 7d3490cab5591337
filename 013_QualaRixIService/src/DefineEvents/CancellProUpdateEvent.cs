using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    /// <summary>
    /// 取消比价通知事件
    /// </summary>
    public class CancellProUpdateEvent : CompositePresentationEvent<CancellProUpdateEventArgscs>
    {

    }
}
