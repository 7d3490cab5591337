/*
 * Prism event type whose published payload is a ContactsEventArgs instance.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
   public  class ContactsEvent : CompositePresentationEvent<ContactsEventArgs>
    {
    }
}
