/*
 * Registers ImageProvider as the IImageProvider implementation with the Prism container, which
 * gives a new instance on each resolve.
 */
using Dorrivan.Libs.App.Images.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Images
{
    public class ImagesModule : IModule
    {
        public void RegisterTypes (IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IImageProvider, ImageProvider>();
        }

        public void OnInitialized (IContainerProvider containerProvider)
        {
        }
    }
}
