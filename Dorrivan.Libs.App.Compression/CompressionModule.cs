/*
 * Registers ZipArchiveFactory as the implementation of IZipArchiveFactory in the Prism container,
 * so callers can resolve archive creation; initialization does nothing.
 */
using Dorrivan.Libs.App.Compression.Contracts;

using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Compression
{
    public class CompressionModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IZipArchiveFactory, ZipArchiveFactory>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
