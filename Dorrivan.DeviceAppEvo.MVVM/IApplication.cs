/*
 * Contract that the running Xamarin.Forms application can implement so view models can report when
 * they are loaded or unloaded, read its Properties store and dark-mode flag, and save properties
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.MVVM
{
    /// <summary>
    /// Dorrivan.DeviceAppEvo.MVVM/IApplication.cs
    /// </summary>
    public interface IApplication
    {
        event System.Action<ViewModelBase> LoadedViewModel;
        event System.Action<ViewModelBase> UnloadedViewModel;

        IDictionary<string, object> Properties { get; }

        bool IsInDarkMode { get; }

        void RaiseLoadedViewModel(ViewModelBase viewModel);

        void RaiseUnloadedViewModel(ViewModelBase viewModel);

        Task SavePropertiesAsync();
    }
}
