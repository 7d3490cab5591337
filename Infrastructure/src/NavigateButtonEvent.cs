using Microsoft.Practices.Prism.Events;

namespace QualaRix.Infrastructure
{
    /// <summary>
    /// Which navigation button a page should show as selected.
    /// </summary>
    public enum NavigateType
    {
        AppStore,
        Contact,
        Application,
        SMS,
        PhoneConsole
    }

    public class NavigateButtonEventArgs
    {
        public object Sender { get; set; }

        public NavigateType NavigateType { get; set; }
    }

    public class NavigateButtonEvent : CompositePresentationEvent<NavigateButtonEventArgs>
    {
    }
}
