using Microsoft.Practices.Prism.Events;

namespace QualaRix.IService.DefineEvents
{
    /// <summary>
    /// 批量操作事件
    /// </summary>
    public class BatchOperateAppEvent : CompositePresentationEvent<BatchOperateAppEvent>
    {
    }
}
