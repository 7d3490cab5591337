/*
 * Declares the Prism events for deleted books, music and videos, each carrying a
 * MediasEventArgs<object> payload; the classes add no members of their own.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IDataService.DefineEvents
{
    public class DeleteBook : CompositePresentationEvent<MediasEventArgs<object>>
    { }

    public class DeleteMusicEvent : CompositePresentationEvent<MediasEventArgs<object>>
    { }

    public class DeleteVideos : CompositePresentationEvent<MediasEventArgs<object>>
    {
    }

}
