/*
 * Prism aggregator event whose subscribers receive an AddLocalAppEventArgs payload.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    public class AddLocalAppEvent : CompositePresentationEvent<AddLocalAppEventArgs>
    {
    }
}
