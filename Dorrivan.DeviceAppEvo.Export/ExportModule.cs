/*
 * Registers the export services with the Unity container behind Prism, so that seal-check sharing
 * and issue sharing can be resolved. The seal-check writer factory gets an explicit constructor,
 * so its template provider comes from the registration named SealCheckTemplate rather than the
 * unnamed one.
 */
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;
using Unity.Injection;

namespace Dorrivan.DeviceAppEvo.Export
{
    // ReSharper disable once UnusedMember.Global
    public class ExportModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            var containerExt = (UnityContainerExtension)containerRegistry;
            var container = containerExt.Instance;
            // Registrations without a lifetime manager are transient, so each resolve builds a new
            // instance.
            container.RegisterType<IShareSealCheckService, ShareSealCheckService>();
            container.RegisterType<IShareIssueService, ShareIssueService>();
            container.RegisterType<IShareIssueTextFormatter, ShareIssueTextFormatter>();
            container.RegisterType<ISealCheckWriterFactory, SealCheckWriterFactory>(
                new InjectionConstructor(
                    new ResolvedParameter<IStringDocumentProvider>("SealCheckTemplate"),
                    new ResolvedParameter<ITextLocalizer>()));
            container.RegisterType<ISealCheckFileNameProvider, SealCheckFileNameProvider>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
