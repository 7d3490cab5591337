using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 短信事件
    /// </summary>
   public class SmsServiceEvent: CompositePresentationEvent<SmsServiceEventArgs>
    {
    }
}
