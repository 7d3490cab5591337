// Stand-in for Prism 4's Microsoft.Practices.Prism.Modularity and UnityExtensions bootstrapper
// (not served): a module catalogue initialised in order, and a Unity bootstrapper that builds
// the container, sets CommonServiceLocator over it, creates the shell and initialises modules.
using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleCatalog
    {
        private readonly List<Type> modules = new List<Type>();

        public IEnumerable<Type> Modules { get { return modules; } }

        public ModuleCatalog AddModule(Type moduleType)
        {
            modules.Add(moduleType);
            return this;
        }
    }
}

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; private set; }

        public ModuleCatalog ModuleCatalog { get; private set; }

        public DependencyObject Shell { get; private set; }

        public void Run()
        {
            Container = new UnityContainer();
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();
            Container.RegisterInstance(Container);
            Container.RegisterInstance<IEventAggregator>(new EventAggregator());
            Container.RegisterInstance<IRegionManager>(new RegionManager());
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(Container));
            // The base method is empty and the default services are registered above, so an
            // override need not call base, unlike Prism 4.
            ConfigureContainer();
            Shell = CreateShell();
            InitializeShell();
            // Modules start in the order they were added, with no sorting by declared dependencies
            // as in Prism 4.
            foreach (var moduleType in ModuleCatalog.Modules)
            {
                ((IModule)Container.Resolve(moduleType)).Initialize();
            }
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual void ConfigureContainer()
        {
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }
    }
}
