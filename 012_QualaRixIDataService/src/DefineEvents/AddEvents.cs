/*
 * Declares the Prism events for added books, music and videos, each carrying a
 * MediasEventArgs<object> payload.
 */
using Microsoft.Practices.Prism.Events;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.IDataService.DefineEvents
{
    public class AddBookEvent : CompositePresentationEvent<MediasEventArgs<object>>
    {
    }

    public class AddMusicEvent : CompositePresentationEvent<MediasEventArgs<object>>
    {
    }

    //视频添加事件
    public class AddVideos : CompositePresentationEvent<MediasEventArgs<object>>
    {
    }

}
