using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 展示任务界面事件
    /// </summary>
   public class ShowTaskCenterEvent: CompositePresentationEvent<ShowTaskCenterEventArgs>
    {
    }
}
