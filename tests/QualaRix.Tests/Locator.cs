using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;

namespace QualaRix.Tests
{
    /// <summary>
    /// Test helper: the container the WPF program's bootstrapper sets up for the services (an
    /// event aggregator and the shared AppContext), behind CommonServiceLocator.
    /// </summary>
    public static class Locator
    {
        private static IUnityContainer container;

        public static IUnityContainer Ensure()
        {
            if (container == null)
            {
                container = new UnityContainer();
                container.RegisterInstance<IEventAggregator>(new EventAggregator());
                container.RegisterInstance(new QualaRix.Common.AppContext());
            }
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(container));
            return container;
        }

        /// <summary>
        /// As in the WinForms program, which sets up no container.
        /// </summary>
        public static void None()
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }
}
