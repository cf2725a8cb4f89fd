/*
 * Base for integrations that connect view models to services. Each instance listens to the
 * application's load and unload events and keeps the most recently loaded view model of its type.
 * Subclasses only implement SubscribeEvents and UnsubscribeEvents; the base decides when they run.
 */
using System;
using Dorrivan.Libs.App.Core;
using Xamarin.Forms;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo
{
    internal abstract class Integration<TViewModel> where TViewModel : class
    {
        private TViewModel _viewModel;

        internal event Action ViewModelChanged;

        protected abstract void SubscribeEvents(TViewModel viewModel);

        protected abstract void UnsubscribeEvents(TViewModel viewModel);

        protected Integration()
        {
            // Hooks up only when the running application implements IApplication; otherwise
            // ViewModel stays null for the life of this instance.
            if (Application.Current is IApplication application)
            {
                application.LoadedViewModel += OnLoadedViewModel;
                application.UnloadedViewModel += OnUnloadedViewModel;
            }
        }
        
        protected internal TViewModel ViewModel
        {
            get => _viewModel;
            private set
            {
                // Reference comparison, so ViewModelChanged fires only when a different instance,
                // or null, is set.
                if (value == ViewModel) return;

                _viewModel = value;
                InvokeViewModelChanged();
            }
        }

        internal void OnLoadedViewModel(object loadedViewModel)
        {
            if (loadedViewModel is TViewModel viewModel)
            {
                if (ViewModel != null)
                {
                    UnsubscribeEvents(ViewModel);
                }

                ViewModel = viewModel;
                UnsubscribeEvents(ViewModel);
                SubscribeEvents(ViewModel);
            }
        }

        internal void OnUnloadedViewModel(object viewModel)
        {
            if (viewModel is TViewModel currentViewModel)
            {
                UnsubscribeEvents(currentViewModel);
                ViewModel = null;
            }
        }

        protected virtual void InvokeViewModelChanged()
        {
            ViewModelChanged?.Invoke();
        }
    }

}
