/*
 * Prism module that registers the tutorials parser and file-name provider against their contracts,
 * so other code can resolve them through the container.
 */
using Dorrivan.Libs.App.Tutorials.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Tutorials
{
    public class TutorialsModule : IModule
    {
        #region IModule implementation

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Prism's Register adds a transient mapping, so each resolve of these contracts gets a
            // new instance.
            containerRegistry.Register<ITutorialsParser, TutorialsParser>();
            containerRegistry.Register<ITutorialsFileNameProvider, TutorialsFileNameProvider>();
        }

        #endregion
    }
}
