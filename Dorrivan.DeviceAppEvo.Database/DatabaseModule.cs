/*
 * Registers the database layer in the Unity container behind Prism. It sets up two named
 * databases, each a singleton Database wrapped in a singleton retrying decorator, along with their
 * initializers and the repositories that look the databases up by name. The repositories and the
 * IP address provider are registered as transient, but they all share the two singleton databases.
 */
namespace Dorrivan.DeviceAppEvo.Database
{
    using System;
    using Contracts;
    using Devices;
    using Polly;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Unity;
    using SealChecks;
    using Settings;
    using SQLite;
    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;

    /// <inheritdoc />
    public class DatabaseModule : IModule
    {
        /// <inheritdoc />
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <inheritdoc />
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDatabaseInitializerFactory, DatabaseInitializerFactory>();

            // The as casts yield null unless the registry is a UnityContainerExtension, so these
            // helpers need the Unity adapter.
            RegisterInitializers(containerRegistry as UnityContainerExtension);

            // Each call derives names from the prefix: the decorator under "DataDatabase" and the
            // inner Database under "DataDatabase_Impl". It expects a string named
            // "DataDatabaseFile" and an initializer named "DataDatabaseInitializer" to resolve.
            RegisterDatabase("DataDatabase", containerRegistry as UnityContainerExtension);
            RegisterDatabase("SettingsDatabase", containerRegistry as UnityContainerExtension);

            containerRegistry.Register<IDeviceRepository, DeviceRepository>();
            containerRegistry.Register<ISealCheckRepository, SealCheckRepository>();
            containerRegistry.Register<ISettingsRepository, SettingsRepository>();
            containerRegistry.Register<Libs.App.Database.Contracts.ISettingsRepositoryBase, SettingsRepository>();
            containerRegistry.Register<IMelaviewIpAddressProvider, MelaviewIpAddressProvider>();
        }

        private void RegisterDatabase(string databaseName, UnityContainerExtension containerRegistry)
        {
            var internalDatabaseName = databaseName + "_Impl";

            containerRegistry.Instance.RegisterType<IDatabase, Database>(
                internalDatabaseName,
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor(
                    new ResolvedParameter<string>(databaseName + "File"),
                    new ResolvedParameter<IDatabaseInitializer>(databaseName + "Initializer"),
                    new ResolvedParameter<Libs.App.FileIO.Contracts.IFileManager>()));

            // Only SQLite Locked or Busy errors are retried, up to 10 more times with 100 ms
            // between attempts. A call therefore gets at most 11 attempts and about one second of
            // waiting before the last exception is rethrown, and other errors pass straight
            // through.
            var exceptionPolicy = Policy.Handle<SQLiteException>(
                    e => e.Result == SQLite3.Result.Locked || e.Result == SQLite3.Result.Busy)
                .WaitAndRetry(
                    10,
                    _ => TimeSpan.FromMilliseconds(100),
                    (exception, span) => { });

            // Resolving the inner instance inside the factory defers it until the decorator is
            // first requested. Both are container-controlled, so each name keeps a single
            // connection cache.
            containerRegistry.Instance.RegisterFactory<IDatabase>(
                databaseName,
                _ => new ResilientDatabaseDecorator(
                    containerRegistry.Resolve<IDatabase>(internalDatabaseName),
                    exceptionPolicy),
                new ContainerControlledLifetimeManager());
        }

        private void RegisterInitializers(UnityContainerExtension containerRegistry)
        {
            var initializerFactory = new DatabaseInitializerFactory();
            containerRegistry.Instance.RegisterFactory<IDatabaseInitializer>("DataDatabaseInitializer",
                context => initializerFactory.CreateDataDatabaseInitializer());
            containerRegistry.Instance.RegisterFactory<IDatabaseInitializer>("SettingsDatabaseInitializer",
                context => initializerFactory.CreateSettingsDatabaseInitializer());
        }
    }
}
