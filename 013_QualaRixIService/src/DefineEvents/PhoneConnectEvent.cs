using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents

{
    /// <summary>
    /// 手机连接事件，连接成功，拔出
    /// </summary>
   public class PhoneConnectEvent: CompositePresentationEvent<PhoneConnectStatusEventArgs>
    {
    }
}
