/*
 * Prism event type; publishing it delivers a CloseApplicationEventArgs payload to subscribers.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    public class CloseApplicationEvent : CompositePresentationEvent<CloseApplicationEventArgs>
    {
    }
}
