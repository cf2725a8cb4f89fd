/*
 * Registers the app's communication services in the Prism container. It adds a shared HttpClient,
 * the HTTP wrapper and pool types, and the UDP discovery service, which is either the socket-based
 * one or the stub, depending on compilation symbols. It also adds the two TCP services as
 * ready-built instances. RegisterTypes delegates to Initialize, and OnInitialized does nothing.
 * The real UDP registration reads a named string from the Unity container, so that string must be
 * registered before this module's RegisterTypes runs if it is to take effect.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Communication.TcpCommunication.DeviceDetermination;
using Dorrivan.Libs.App.Communication.TcpCommunication.SealChecks;
using Dorrivan.Libs.App.Communication.UdpCommunication;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;

namespace Dorrivan.Libs.App.Communication
{
    public class CommunicationModule : IModule
    {
        public void Initialize(IContainerRegistry containerRegistry)
        {
            // One HttpClient on the native message handler is registered as an instance, so every
            // resolution, including the HttpClientWrapper built by the next registration, receives
            // this same client.
            containerRegistry.RegisterInstance(new HttpClient(new ModernHttpClient.NativeMessageHandler()));
            // Register (not RegisterSingleton) gives a fresh object per resolution, so each
            // resolved pool has its own queue of clients.
            containerRegistry.Register<IHttpClientWrapper, HttpClientWrapper>();
            containerRegistry.Register<IHttpClientWrapperPool, HttpClientWrapperPool>();
            // This call is compiled in only when NOT_DEBUG_FAKEDEVICES is defined; the fake
            // registration below is compiled in only when DEBUG_FAKEDEVICES is defined.
            RegisterUdpCommunication(containerRegistry);
            RegisterFakeUdpCommunication(containerRegistry);
            {
                // Both TCP services are built here with port 12345 and a status writer that
                // discards messages, and are registered as instances, so every consumer shares one
                // object each.
                var tcpCommunicationDeviceDetermination = new TcpCommunicationDeviceDetermination(12345, writeStatusLineAction: statusMessage => {});
                containerRegistry.RegisterInstance<ITcpCommunicationDeviceDetermination>(tcpCommunicationDeviceDetermination);

                var tcpCommunicationSealChecks = new TcpCommunicationSealChecks(12345, writeStatusLineAction: statusMessage => {});
                containerRegistry.RegisterInstance<ITcpCommunicationSealChecks>(tcpCommunicationSealChecks);
            }
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            Initialize(containerRegistry);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// The discovery broadcast goes to the address in the named string "UdpBroadcastAddress"
        /// where the app registers one, otherwise to the limited broadcast address.
        /// </summary>
        [Conditional("NOT_DEBUG_FAKEDEVICES")]
        private void RegisterUdpCommunication(IContainerRegistry containerRegistry)
        {
            // The cast requires the registry to be Unity's extension; any other container makes it
            // throw InvalidCastException.
            var container = ((UnityContainerExtension)containerRegistry).Instance;
            // IPAddress.Parse throws FormatException if the registered string is not a valid
            // address, which aborts module registration.
            var broadcastAddress = container.IsRegistered<string>("UdpBroadcastAddress")
                ? IPAddress.Parse(container.Resolve<string>("UdpBroadcastAddress"))
                : null;
            // A null broadcastAddress makes UdpCommunication fall back to IPAddress.Broadcast.
            var udpCommunication = new UdpCommunication.UdpCommunication(writeStatusLineAction: statusMessage => {}, broadcastAddress: broadcastAddress);
            containerRegistry.RegisterInstance<IUdpCommunication>(udpCommunication);
        }

        [Conditional("DEBUG_FAKEDEVICES")]
        private void RegisterFakeUdpCommunication(IContainerRegistry containerRegistry)
        {
            // The stub is registered as a type, so each resolution creates a new stub.
            containerRegistry.Register<IUdpCommunication, StaticIpStubbedUdpCommunication>();
        }
    }
}
