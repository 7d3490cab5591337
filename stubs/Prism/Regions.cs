// Stand-in for Prism 4's Microsoft.Practices.Prism.Regions (not served): named regions hosted by
// WPF controls (the RegionName attached property), views added, activated and removed, view
// registration, and navigation by view name that reuses a view of that type name or resolves it
// by name from the container, hands the same Uri over and calls INavigationAware.OnNavigatedTo
// on the view's DataContext (or the view).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public interface IRegion
    {
        string Name { get; }

        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        void RequestNavigate(string target);

        void RequestNavigate(Uri target);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, string source);
    }

    public interface IRegionViewRegistry
    {
    }

    public class Region : IRegion
    {
        private readonly List<object> views = new List<object>();
        private readonly List<object> activeViews = new List<object>();
        private readonly DependencyObject host;

        public Region(string name, DependencyObject host, IRegionManager regionManager)
        {
            Name = name;
            this.host = host;
            RegionManager = regionManager;
        }

        public string Name { get; private set; }

        public IRegionManager RegionManager { get; private set; }

        public IEnumerable<object> Views { get { return views.ToList(); } }

        public IEnumerable<object> ActiveViews { get { return activeViews.ToList(); } }

        public IRegionManager Add(object view)
        {
            return Add(view, null);
        }

        public IRegionManager Add(object view, string viewName)
        {
            // A view already in the region is silently skipped and viewName is not stored, whereas
            // Prism 4 throws InvalidOperationException for a duplicate view or name.
            if (!views.Contains(view))
            {
                views.Add(view);
                var items = host as ItemsControl;
                if (items != null)
                {
                    items.Items.Add(view);
                }
            }
            if (host is ContentControl && activeViews.Count == 0)
            {
                Activate(view);
            }
            return RegionManager;
        }

        public void Remove(object view)
        {
            // Removing a view the region lacks passes silently here, whereas Prism 4 throws
            // ArgumentException.
            Deactivate(view);
            views.Remove(view);
            var items = host as ItemsControl;
            if (items != null)
            {
                items.Items.Remove(view);
            }
        }

        public void Activate(object view)
        {
            // A view not yet in the region is added first here, whereas Prism 4's Activate throws
            // ArgumentException for it.
            if (!views.Contains(view))
            {
                Add(view);
            }
            var content = host as ContentControl;
            if (content != null)
            {
                activeViews.Clear();
                content.Content = view;
            }
            if (!activeViews.Contains(view))
            {
                activeViews.Add(view);
            }
            SetVisible(view, true);
        }

        /// <summary>
        /// On an ItemsControl host this collapses the view, whereas Prism 4 makes such a region
        /// show all views and its Deactivate throws InvalidOperationException.
        /// </summary>
        public void Deactivate(object view)
        {
            activeViews.Remove(view);
            var content = host as ContentControl;
            if (content != null && content.Content == view)
            {
                content.Content = null;
            }
            SetVisible(view, false);
        }

        private void SetVisible(object view, bool visible)
        {
            var element = view as UIElement;
            if (element != null && host is ItemsControl)
            {
                element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void RequestNavigate(string target)
        {
            RequestNavigate(new Uri(target, UriKind.Relative));
        }

        /// <summary>
        /// Navigation runs synchronously here, with no result callback, confirmation request or
        /// journal, unlike Prism 4.
        /// </summary>
        public void RequestNavigate(Uri target)
        {
            string name = target.OriginalString.Split('?')[0];
            var context = new NavigationContext(target);
            // Views are matched by short type name only, whereas Prism 4 also matches the full
            // type name.
            object view = views.FirstOrDefault(v => v.GetType().Name == name && IsTarget(v, context));
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<object>(name);
                Add(view, name);
            }
            foreach (var active in activeViews.ToList().Where(v => v != view))
            {
                var aware = NavigationAware(active);
                if (aware != null)
                {
                    aware.OnNavigatedFrom(context);
                }
            }
            Activate(view);
            var navigationAware = NavigationAware(view);
            if (navigationAware != null)
            {
                navigationAware.OnNavigatedTo(context);
            }
        }

        private static bool IsTarget(object view, NavigationContext context)
        {
            var aware = NavigationAware(view);
            return aware == null || aware.IsNavigationTarget(context);
        }

        private static INavigationAware NavigationAware(object view)
        {
            var element = view as FrameworkElement;
            if (element != null && element.DataContext is INavigationAware)
            {
                return (INavigationAware)element.DataContext;
            }
            return view as INavigationAware;
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region;
                if (!regions.TryGetValue(regionName, out region))
                {
                    throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                }
                return region;
            }
        }

        public void Add(IRegion region)
        {
            // A second region with the same name replaces the first here, whereas Prism 4 throws
            // ArgumentException.
            regions[region.Name] = region;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return regions.ContainsKey(regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return regions.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RegionManager : IRegionManager
    {
        private readonly RegionCollection regions = new RegionCollection();
        private readonly Dictionary<string, List<Func<object>>> registered = new Dictionary<string, List<Func<object>>>();

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        /// <summary>
        /// A control named as a region becomes that region of the program's region manager, and
        /// shows the views registered with it.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            // The manager always comes from the service locator and the region is made at once,
            // whereas Prism 4 builds it through region adapters and can delay creation until the
            // host is loaded.
            var manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            manager.CreateRegion((string)e.NewValue, host);
        }

        public IRegionCollection Regions { get { return regions; } }

        public IRegion CreateRegion(string name, DependencyObject host)
        {
            var region = new Region(name, host, this);
            regions.Add(region);
            List<Func<object>> views;
            if (registered.TryGetValue(name, out views))
            {
                foreach (var view in views)
                {
                    region.Add(view());
                }
            }
            return region;
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            return RegisterViewWithRegion(regionName, () => ServiceLocator.Current.GetInstance(viewType));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            List<Func<object>> views;
            if (!registered.TryGetValue(regionName, out views))
            {
                registered[regionName] = views = new List<Func<object>>();
            }
            views.Add(getContentDelegate);
            if (regions.ContainsRegionWithName(regionName))
            {
                regions[regionName].Add(getContentDelegate());
            }
            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            Regions[regionName].RequestNavigate(source);
        }

        public void RequestNavigate(string regionName, string source)
        {
            Regions[regionName].RequestNavigate(source);
        }
    }
}
