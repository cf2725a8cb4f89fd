/*
 * Registers the backup feature's services in the Unity container that sits behind Prism's
 * registry. Google Drive classes fill the remote load, save and authentication roles, and the zip
 * classes fill IBackup and IRestore. The local and remote client factories are registered as
 * concrete types. After registering, it resolves the timestamp provider and stores it in the
 * static AccountExtensions property that the token-expiry checks read.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Backup.GoogleDrive;
using Dorrivan.Libs.App.Backup.LocalBackup;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;
using Unity.Lifetime;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;

namespace Dorrivan.Libs.App.Backup {
    public class BackupModule : IModule {
        public void OnInitialized(IContainerProvider containerProvider) {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry) {
            // The cast assumes Prism's Unity container extension; any other registry type throws
            // InvalidCastException here.
            Initialize(((UnityContainerExtension)containerRegistry).Instance);
        }

        private void Initialize(IUnityContainer container) {
            // This registers a factory delegate, not an authenticator. The configuration
            // dictionary is resolved once per delegate, but each call of the delegate builds a
            // fresh OAuth2Authenticator and reads the OAuth2 keys from the dictionary at that
            // moment.
            container.RegisterFactory<System.Func<Xamarin.Auth.OAuth2Authenticator>>(localContainer =>
            {
                var configurationDictionary = localContainer.Resolve<IConfigDictionary<string>>("PlatformConfigurationDictionary");
                return new System.Func<OAuth2Authenticator>(() => new OAuth2Authenticator(configurationDictionary["OAuth2ClientId"], null,
                    configurationDictionary["OAuth2Scope"], new System.Uri(configurationDictionary["OAuth2AuthEndpoint"]), 
                    new System.Uri(configurationDictionary["OAuth2RedirectUrl"]), new System.Uri(configurationDictionary["OAuth2TokenEndpoint"]),
                    null, true));
            });

            container.RegisterType<OAuthLoginPresenter>();
            // One AccountStore per container, created by Xamarin.Auth's platform factory.
            container.RegisterFactory<AccountStore>(ctx => AccountStore.Create(), new ContainerControlledLifetimeManager());

            // The container-controlled lifetime makes the authentication a singleton, so every
            // resolver shares its state.
            container.RegisterType<IAuthentication, GoogleAuthentication>(
                new ContainerControlledLifetimeManager());
            container.RegisterType<GoogleAccountStore>();
            container.RegisterType<IGoogleDriveApi, GoogleDriveApi>();
            container.RegisterType<IBackupFileLoader, GoogleDriveDownloader>();
            container.RegisterType<Newtonsoft.Json.JsonSerializer>();
            container.RegisterType<IBackupFileSaver, GoogleDriveUploader>();
            container.RegisterType<IBackup, ZipBackup>();
            // When resolved through this container, a BackupClient gets ZipBackup and ZipRestore
            // wired to the Google Drive uploader and downloader. This is the client
            // RemoteBackupClientFactory receives.
            container.RegisterType<IBackupClient, BackupClient>();
            container.RegisterType<IResumableUploaderFactory, ResumableUploaderFactory>();
            container.RegisterType<IFileRestorer, FileRestorer>();
            container.RegisterType<IRestore, ZipRestore>();
            container.RegisterType<RemoteBackupClientFactory>();
            container.RegisterType<LocalBackupClientFactory>();
            container.RegisterType<IBackupClientFactory, BackupClientFactory>();
            container.RegisterType<IBackupFileNameProvider, BackupFileNameProvider>();
            container.RegisterType<IBackupErrorFactory, BackupErrorFactory>();

            // AccountExtensions reads this static, so its expiry methods throw
            // NullReferenceException until this line has run.
            AccountExtensions.TimestampProvider = container.Resolve<ITimestampProvider>();
        }
    }
}
