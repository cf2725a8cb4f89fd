// Stand-in for Prism.Forms (Prism.Navigation.PageNavigationService): navigation by URI over Xamarin.Forms pages.
// "/A/B/C?k=v" builds a new MainPage (C pushed into B, B the Detail of A when A is a MasterDetailPage); "X?k=v"
// pushes X onto the navigation page of the current page (modally when there is none or with
// useModalNavigation=true); each "../" in front removes one more page after the push. Pages are resolved from the
// container under their registered name; each step runs IInitialize on the new page and its view model, the push,
// then OnNavigatedFrom on the page left and OnNavigatedTo on the page shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Unlike Prism, no page or view model is asked through IConfirmNavigation before it is left,
    /// IDestructible.Destroy is never called on pages removed or replaced, and no navigation mode
    /// is added to the parameters.
    /// </summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        private const string RemovePageSegment = "__RemovePage";
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>
        /// The page whose view model uses this service; null for the application's service, which works on MainPage.
        /// </summary>
        public Page Page { get; set; }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Run(async () =>
        {
            var page = GetCurrentPage();
            var segmentParameters = GetSegmentParameters(null, parameters);
            var navigationPage = page.Parent as NavigationPage;
            var useModal = navigationPage == null
                           || (navigationPage.CurrentPage == navigationPage.RootPage && navigationPage.Parent is Application && Application.Current.MainPage != navigationPage);
            var previousPage = GetPreviousPage(page, useModal);

            var poppedPage = useModal ? await page.Navigation.PopModalAsync() : await page.Navigation.PopAsync();
            if (poppedPage == null)
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            InvokeOnPageAndViewModel<INavigatedAware>(page, aware => aware.OnNavigatedFrom(segmentParameters));
            InvokeOnPageAndViewModel<INavigatedAware>(previousPage, aware => aware.OnNavigatedTo(segmentParameters));
        });

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) => Run(async () =>
        {
            parameters = parameters ?? new NavigationParameters();
            var page = GetCurrentPage();
            var pagesToLeave = page.Navigation.NavigationStack.Reverse().ToList();
            var root = pagesToLeave.Last();
            pagesToLeave.Remove(root);

            await page.Navigation.PopToRootAsync();

            foreach (var pageLeft in pagesToLeave)
            {
                InvokeOnPageAndViewModel<INavigatedAware>(pageLeft, aware => aware.OnNavigatedFrom(parameters));
            }

            InvokeOnPageAndViewModel<INavigatedAware>(root, aware => aware.OnNavigatedTo(parameters));
        });

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => Run(() =>
        {
            var absoluteUri = uri.IsAbsoluteUri ? uri : new Uri(new Uri("http://localhost/"), uri);
            var segments = new Queue<string>(absoluteUri.PathAndQuery.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString));
            var currentPage = uri.IsAbsoluteUri ? null : GetCurrentPage();

            // Navigating from the master of a MasterDetailPage navigates its Detail.
            if (currentPage?.Parent is MasterDetailPage masterDetailPage && masterDetailPage.Master == currentPage)
            {
                currentPage = masterDetailPage;
            }

            return ProcessNavigation(currentPage, segments, parameters, null, true);
        });

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            if (name.StartsWith("../", StringComparison.Ordinal))
            {
                name = name.Replace("../", RemovePageSegment + "/");
            }

            return NavigateAsync(name.StartsWith("/", StringComparison.Ordinal) ? new Uri("http://localhost" + name, UriKind.Absolute) : new Uri(name, UriKind.Relative), parameters);
        }

        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            var result = new NavigationResult();
            try
            {
                await navigation();
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Exception = exception;
            }

            return result;
        }

        private Page GetCurrentPage() => Page ?? Application.Current.MainPage;

        private async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0)
            {
                return;
            }

            var segment = segments.Dequeue();
            var segmentParameters = GetSegmentParameters(segment, null);
            if (segmentParameters.ContainsKey("useModalNavigation"))
            {
                useModalNavigation = segmentParameters.GetValue<bool>("useModalNavigation");
            }

            if (segmentParameters.ContainsKey("animated"))
            {
                animated = segmentParameters.GetValue<bool>("animated");
            }

            if (segment == RemovePageSegment)
            {
                await ProcessNavigationForRemovePageSegments(currentPage, segments, parameters, useModalNavigation, animated);
            }
            else if (currentPage == null)
            {
                var rootPage = CreatePage(segment);
                await ProcessNavigation(rootPage, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(GetCurrentPage(), segment, rootPage, parameters, () =>
                {
                    Application.Current.MainPage = rootPage;
                    return Task.CompletedTask;
                });
            }
            else if (currentPage is MasterDetailPage masterDetailPage && useModalNavigation != true)
            {
                // A new Detail is always created; Prism reuses the current Detail when it is
                // already of the requested page type.
                var oldDetail = masterDetailPage.Detail;
                var newDetail = CreatePage(segment);
                await ProcessNavigation(newDetail, segments, parameters, !(newDetail is NavigationPage), animated);
                await DoNavigateAction(oldDetail, segment, newDetail, parameters, null, () =>
                {
                    if (oldDetail is NavigationPage oldNavigationPage)
                    {
                        InvokeOnPageAndViewModel<INavigatedAware>(oldNavigationPage.CurrentPage, aware => aware.OnNavigatedFrom(parameters));
                    }

                    // Always closes the master here; Prism lets
                    // IMasterDetailPageOptions.IsPresentedAfterNavigation decide when the page or
                    // view model implements it.
                    masterDetailPage.IsPresented = false;
                    masterDetailPage.Detail = newDetail;
                });
            }
            else if (currentPage is NavigationPage navigationPage)
            {
                var nextPage = CreatePage(segment);
                await DoNavigateAction(navigationPage.CurrentPage ?? navigationPage, segment, nextPage, parameters, () => navigationPage.PushAsync(nextPage, animated));
                await ProcessNavigation(nextPage, segments, parameters, false, animated);
            }
            else if (useModalNavigation ?? !(currentPage.Parent is NavigationPage))
            {
                var nextPage = CreatePage(segment);
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(currentPage, segment, nextPage, parameters, () => currentPage.Navigation.PushModalAsync(nextPage, animated));
            }
            else
            {
                var nextPage = CreatePage(segment);
                await DoNavigateAction(currentPage, segment, nextPage, parameters, () => currentPage.Navigation.PushAsync(nextPage, animated));
                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            }
        }

        /// <summary>
        /// "../X": X is pushed first, then the page navigated from (and one more page below it per further "../")
        /// is removed from the navigation page.
        /// </summary>
        private async Task ProcessNavigationForRemovePageSegments(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (!(currentPage?.Parent is NavigationPage navigationPage))
            {
                throw new InvalidOperationException("Removing views using the relative '../' syntax while navigating is only supported within a NavigationPage");
            }

            var navigationStack = navigationPage.Navigation.NavigationStack;
            var pagesToRemove = new List<Page> { currentPage };
            var pageIndex = navigationStack.Count - 1;
            while (segments.Count > 0 && segments.Peek() == RemovePageSegment)
            {
                pageIndex--;
                pagesToRemove.Add(navigationStack[pageIndex]);
                segments.Dequeue();
            }

            await ProcessNavigation(currentPage, segments, parameters, useModalNavigation, animated);

            foreach (var page in pagesToRemove)
            {
                navigationPage.Navigation.RemovePage(page);
            }
        }

        private Page CreatePage(string segment)
        {
            var name = segment.Split('?')[0];
            var page = (Page)_container.Resolve(typeof(object), name);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            return page;
        }

        private static async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction, Action onNavigationActionCompleted = null)
        {
            var segmentParameters = GetSegmentParameters(toSegment, parameters);
            // Only IInitialize is called; Prism also awaits IInitializeAsync and calls
            // INavigatingAware.OnNavigatingTo at this point.
            InvokeOnPageAndViewModel<IInitialize>(toPage, initialize => initialize.Initialize(segmentParameters));

            if (navigationAction != null)
            {
                await navigationAction();
            }

            InvokeOnPageAndViewModel<INavigatedAware>(fromPage, aware => aware.OnNavigatedFrom(segmentParameters));
            onNavigationActionCompleted?.Invoke();
            InvokeOnPageAndViewModel<INavigatedAware>(toPage, aware => aware.OnNavigatedTo(segmentParameters));
        }

        /// <summary>
        /// The query of the segment first, then the parameters handed to the navigation call.
        /// </summary>
        private static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var queryStart = segment?.IndexOf('?') ?? -1;
            var segmentParameters = new NavigationParameters(queryStart > 0 ? segment.Substring(queryStart) : null);
            foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
            {
                segmentParameters.Add(parameter.Key, parameter.Value);
            }

            return segmentParameters;
        }

        /// <summary>
        /// The page revealed when the given page goes: the one below it on its stack, else the main page; inside a
        /// MasterDetailPage or NavigationPage, the page it shows.
        /// </summary>
        private static Page GetPreviousPage(Page page, bool useModal)
        {
            var stack = (useModal ? page.Navigation.ModalStack : page.Navigation.NavigationStack).ToList();
            var index = stack.Contains(page) ? stack.IndexOf(page) : stack.Count - 1;
            var previousPage = index > 0 ? stack[index - 1] : useModal ? Application.Current.MainPage : GetPreviousPage(page, true);

            while (previousPage is MasterDetailPage || previousPage is NavigationPage)
            {
                previousPage = previousPage is MasterDetailPage masterDetailPage ? masterDetailPage.Detail : ((NavigationPage)previousPage).CurrentPage;
            }

            return previousPage;
        }

        private static void InvokeOnPageAndViewModel<T>(Page page, Action<T> action) where T : class
        {
            if (page is T pageAsT)
            {
                action(pageAsT);
            }

            if (page?.BindingContext is T viewModelAsT)
            {
                action(viewModelAsT);
            }
        }
    }
}
