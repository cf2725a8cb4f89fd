/*
 * A Prism module that registers the field factory and the text localizer against their contracts.
 * It uses plain Register rather than a singleton registration, and OnInitialized does nothing.
 */
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Globalization
{
    public class GlobalizationModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ILocalizableFieldFactory, LocalizableFieldFactory>();
            containerRegistry.Register<ITextLocalizer, TextLocalizer>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
