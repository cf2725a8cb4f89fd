using Dorrivan.Libs.App.Communication.Contracts;
using Microsoft.WindowsAzure.MobileServices;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System.Net.Http;
using Unity;
using Unity.Injection;

namespace Dorrivan.Libs.App.Azure
{
    public class AzureModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            ((UnityContainerExtension)containerRegistry).Instance.RegisterType<MobileServiceClient>(new Unity.Injection.InjectionConstructor(new ResolvedParameter(typeof(string), "AzureAppUri"), new HttpMessageHandler[0]));
            // Registered without a lifetime, so every resolve yields a new factory.
            containerRegistry.Register<IEMailRequestFactory, AzureEMailRequestFactory>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
