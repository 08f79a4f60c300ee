// Stand-in for Prism.Mvvm: property-change base class and the view-to-view-model wiring.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets the field and raises PropertyChanged; false when the value is unchanged.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Finds a view's view model: an explicit pair first, else X.Views.NameView → X.ViewModels.NameViewModel
    /// and X.Views.Name → X.ViewModels.NameViewModel; the instance comes from the factory (the container).
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> _pairs = new Dictionary<Type, Type>();
        private static Func<Type, object> _factory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> factory)
        {
            _factory = factory;
        }

        public static void Register<TView, TViewModel>()
        {
            _pairs[typeof(TView)] = typeof(TViewModel);
        }

        /// <summary>
        /// Only explicit pairs and the naming convention are tried; Prism also lets
        /// SetDefaultViewTypeToViewModelTypeResolver replace the convention, which this stub lacks.
        /// </summary>
        private static Type GetViewModelType(Type viewType)
        {
            if (_pairs.TryGetValue(viewType, out Type paired))
            {
                return paired;
            }
            string viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            string suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewName + suffix);
        }

        public static object CreateViewModel(Type viewType)
        {
            Type viewModelType = GetViewModelType(viewType);
            return viewModelType == null ? null : _factory(viewModelType);
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator),
                new PropertyMetadata(false, AutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Prism skips this wiring in the designer; this stub wires at design time too.
            if ((bool)e.NewValue && d is FrameworkElement view)
            {
                object viewModel = ViewModelLocationProvider.CreateViewModel(view.GetType());
                if (viewModel != null)
                {
                    view.DataContext = viewModel;
                }
            }
        }
    }
}
