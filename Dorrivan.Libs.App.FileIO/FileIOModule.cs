/*
 * Prism module that registers FileManager and FileAccess against their contracts; Register gives a
 * new instance on each resolve, and initialization needs no further work.
 */
using Dorrivan.Libs.App.FileIO.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.FileIO
{
    public class FileIOModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IFileManager, FileManager>();
            containerRegistry.Register<IFileAccess, FileAccess>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
