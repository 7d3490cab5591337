/*
 * Prism event carrying a ConnectProgressEventArgs payload from publisher to subscribers through
 * the aggregator.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
   public class ConnectProgressEvent : CompositePresentationEvent<ConnectProgressEventArgs>
    {
    }
}
