/*
 * A Prism module that registers the Azure services in the Unity container. It registers one
 * MobileServiceClient built from the string registered as "AzureAppUri", the email request
 * factory, and an open generic mapping so that any IAzureDataService<T> resolves to
 * AzureDataService<T>.
 */
using Dorrivan.Libs.App.Azure.Contracts;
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
        /// <summary>
        /// The cast below requires Prism's Unity container extension; with any other registry it
        /// throws InvalidCastException.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One client for every data service, so the shared local store is initialized by one sync context.
            ((UnityContainerExtension)containerRegistry).Instance.RegisterSingleton<MobileServiceClient>(new Unity.Injection.InjectionConstructor(new ResolvedParameter(typeof(string), "AzureAppUri"), new HttpMessageHandler[0]));
            // This has no singleton lifetime, so each resolve creates a new factory.
            containerRegistry.Register<IEMailRequestFactory, AzureEMailRequestFactory>();
            // An open generic mapping, so a request for IAzureDataService<Order> is built as
            // AzureDataService<Order> with the shared client.
            containerRegistry.Register(typeof(IAzureDataService<>), typeof(AzureDataService<>));
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
