/*
 * Prism event delivering a WindowStateChangeEventArgs payload to subscribers through the event
 * aggregator.
 */
using  Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;
namespace QualaRix.IService.DefineEvents
{
    public class WindowStateChangeEvent : CompositePresentationEvent<WindowStateChangeEventArgs>
    {
    }
}
