using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 搜索结果弹出事件
    /// </summary>
    public class SearchResultDialogEvent:CompositePresentationEvent<SearchResultDialogEventArgs>
    {
    }
}
