// Stand-in for Prism.Forms (Prism.Mvvm): the AutowireViewModel attached property and the provider that finds and
// creates a view's view model.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            }
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> ViewModelTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Returns null, so a view gets a view model only when registered or after a resolver is
        /// set; Prism's default derives one by naming convention.
        /// </summary>
        private static Func<Type, Type> _viewTypeToViewModelTypeResolver = viewType => null;
        private static Func<object, Type, object> _viewModelFactory = (view, viewModelType) => Activator.CreateInstance(viewModelType);

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> viewTypeToViewModelTypeResolver)
        {
            _viewTypeToViewModelTypeResolver = viewTypeToViewModelTypeResolver;
        }

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public static void Register(string viewTypeName, Type viewModelType)
        {
            ViewModelTypes[viewTypeName] = viewModelType;
        }

        /// <summary>
        /// A view model registered for the view's type wins over the default resolver; a view without either keeps
        /// its binding context.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            if (!ViewModelTypes.TryGetValue(viewType.ToString(), out var viewModelType))
            {
                viewModelType = _viewTypeToViewModelTypeResolver(viewType);
            }

            if (viewModelType != null)
            {
                setDataContextCallback(view, _viewModelFactory(view, viewModelType));
            }
        }
    }
}
