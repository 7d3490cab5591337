using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 任务事件
    /// </summary>
    public class TaskCenterEvent:CompositePresentationEvent<TaskCenterEventArgs>
    {
    }
}
