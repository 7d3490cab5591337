/*
 * Prism event whose payload is PhoneCommunicateEventArgs closed over object, so subscribers must
 * cast.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IService.DefineEvents
{
    public  class PhoneCommunicateEvent : CompositePresentationEvent<PhoneCommunicateEventArgs<object>>
    {
    }



}
