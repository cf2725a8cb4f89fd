// Stand-in for Prism.Forms (Prism.Modularity): modules and the catalog the application fills.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }

        IModuleCatalog AddModule(Type moduleType, string moduleName);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules => _modules;

        /// <summary>
        /// Modules run in the order they were added; nothing looks a module up by its name.
        /// </summary>
        public IModuleCatalog AddModule(Type moduleType, string moduleName)
        {
            _modules.Add(moduleType);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule =>
            catalog.AddModule(typeof(T), typeof(T).Name);

        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, string name) where T : IModule =>
            catalog.AddModule(typeof(T), name);
    }
}
