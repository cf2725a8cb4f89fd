/*
 * Prism module that registers the views' types. In DEBUG builds on Android, the memory view's view
 * model is built from a timer and memory service taken from the container, then registered as one
 * shared instance.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    using System.Diagnostics;
    using CustomControls.Memory;
    using Dorrivan.Libs.App.Threading.Contracts;
    using Dorrivan.Libs.App.Logging.Contracts;
    using Prism.Ioc;
    using Prism.Modularity;
    using Unity;
    using Xamarin.Forms;

    public partial class ViewsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registration work goes through Initialize.
            Initialize(containerRegistry);
        }

        #region Memory View

        /// <summary>
        /// This function registers the MemoryView
        /// </summary>
        /// <param name="container">The prism container</param>
        [Conditional("DEBUG")]
        private void RegisterMemoryView(IUnityContainer container)
        {
            // Other platforms return before resolving anything, so they get no memory view model.
            if (Device.RuntimePlatform != "Android")
            {
                return;
            }

            // ITimer and IMemoryService must already be registered, or these resolves fail.
            var timer = container.Resolve<ITimer>();
            var memoryService = container.Resolve<IMemoryService>();
            var memoryViewViewModel = new MemoryViewViewModel(timer, memoryService);
            container.RegisterInstance(memoryViewViewModel);
        }

        #endregion
    }
}
