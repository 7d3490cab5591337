using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 搜索类型弹出事件
    /// </summary>
    public class SearchTypeEvent:CompositePresentationEvent<SearchTypeEventArgs<object>>
    {
    }
}
