// Stand-in for Prism.Forms (Prism.Navigation): the navigation service contract, its result and the lifecycle
// interfaces that pages and view models implement.
using System;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// Pops every page above the root of the navigation page the service's page is in.
        /// </summary>
        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null) =>
            ((PageNavigationService)navigationService).GoBackToRootAsync(parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }
}
