/*
 * Declares the Prism event for added pictures, which carries a MediasEventArgs<object> payload.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IDataService.DefineEvents
{
     public class AddPictureEvent : CompositePresentationEvent<MediasEventArgs<object>>
    {
    }
}
