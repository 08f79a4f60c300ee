// Stand-in for Prism.Regions: named regions hosted by ContentControls, filled by navigation to views
// registered with RegisterForNavigation, or with the views registered for the region.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public int Count => _entries.Count;

        /// <summary>The value stored under the key, or null.</summary>
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }

    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegion
    {
        void RequestNavigate(string target);

        void RequestNavigate(string target, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>Shows a new view of the type in the region now if it exists, else when it appears.</summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        // The application's region manager: regions named in XAML join it.
        private static RegionManager _current;

        private readonly IContainerExtension _container;
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();
        private readonly Dictionary<string, List<Type>> _registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager(IContainerExtension container)
        {
            _container = container;
            _current = this;
        }

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => _regions.TryGetValue(regionName, out Region region)
            ? region
            : throw new KeyNotFoundException("The region manager does not contain the region '" + regionName + "'.");

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!_registeredViews.TryGetValue(regionName, out List<Type> types))
            {
                _registeredViews[regionName] = types = new List<Type>();
            }
            types.Add(viewType);
            // The new view replaces the one shown; Prism's ContentControl region keeps its active
            // view.
            if (_regions.TryGetValue(regionName, out Region region))
            {
                region.Activate(_container.Resolve(viewType));
            }
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ContentControl hosts become regions, joined at once to the last RegionManager
            // built; Prism also adapts ItemsControl and Selector hosts through region adapters.
            if (e.NewValue is string name && d is ContentControl host && _current != null)
            {
                _current.AttachHost(name, host);
            }
        }

        /// <summary>A new region gets its registered views; a known one moves to the new host with its view.</summary>
        private void AttachHost(string name, ContentControl host)
        {
            // A second host with a known name takes the region over here; Prism's region
            // collection throws ArgumentException for a duplicate region name.
            if (_regions.TryGetValue(name, out Region region))
            {
                region.Host = host;
                return;
            }
            _regions[name] = region = new Region(this) { Host = host };
            if (_registeredViews.TryGetValue(name, out List<Type> types))
            {
                // Each is activated in turn, so the last registered view shows; Prism shows the
                // first.
                foreach (Type type in types)
                {
                    region.Activate(_container.Resolve(type));
                }
            }
        }

        private class Region : IRegion
        {
            private readonly RegionManager _manager;
            private readonly List<object> _views = new List<object>();
            private ContentControl _host;
            private object _activeView;

            public Region(RegionManager manager)
            {
                _manager = manager;
            }

            public ContentControl Host
            {
                set
                {
                    if (_host != null && _host != value && _host.Content == _activeView)
                    {
                        _host.Content = null;
                    }
                    _host = value;
                    _host.Content = _activeView;
                }
            }

            public void Activate(object view)
            {
                if (!_views.Contains(view))
                {
                    _views.Add(view);
                }
                _activeView = view;
                if (_host != null)
                {
                    _host.Content = view;
                }
            }

            public void RequestNavigate(string target)
            {
                RequestNavigate(target, new NavigationParameters());
            }

            /// <summary>
            /// Reuses a view of the target's type that accepts the navigation, else creates one; tells the
            /// view left and the view shown (and their view models) through INavigationAware.
            /// </summary>
            public void RequestNavigate(string target, NavigationParameters navigationParameters)
            {
                // The target is a plain registration name, with no query string parsed into
                // parameters; an unknown one throws here, where Prism reports a failed result to
                // the navigation callback.
                Type viewType = _manager._container.GetRegistrationType(target)
                    ?? throw new InvalidOperationException("No view is registered for navigation as '" + target + "'.");
                var context = new NavigationContext(navigationParameters);
                object view = _views.FirstOrDefault(v => v.GetType() == viewType && Aware(v).All(a => a.IsNavigationTarget(context)))
                    ?? _manager._container.Resolve(viewType);
                if (_activeView != null && _activeView != view)
                {
                    foreach (INavigationAware aware in Aware(_activeView))
                    {
                        aware.OnNavigatedFrom(context);
                    }
                }
                Activate(view);
                foreach (INavigationAware aware in Aware(view))
                {
                    aware.OnNavigatedTo(context);
                }
            }

            private static IEnumerable<INavigationAware> Aware(object view)
            {
                if (view is INavigationAware viewAware)
                {
                    yield return viewAware;
                }
                if ((view as FrameworkElement)?.DataContext is INavigationAware modelAware && modelAware != view)
                {
                    yield return modelAware;
                }
            }
        }
    }
}
