/*
 * Discovers integration classes in the executing assembly by reflection and maps each to the view
 * model type it targets, then resolves the matching integrations from a Prism container when given
 * a view model type. LoadIntegrations must run first, since ResolveIntegrations reads the
 * dictionary it builds. Lookup tries the exact type, then every implemented interface, then the
 * nearest registered ancestor class. A view model type found only through an interface or ancestor
 * is added to the dictionary on its first lookup.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorrivan.DeviceAppEvo
{
    internal class IntegrationResolver
    {
        /// <summary>
        /// Keys are view model classes, interfaces or base classes. An entry added during lookup
        /// holds the same list instance as the entry it came from, so anything appended to one list
        /// shows in both.
        /// </summary>
        private Dictionary<Type, List<Type>> _integrations;

        public void LoadIntegrations()
        {
            // Starts from an empty dictionary, so calling this again drops entries that lookups
            // added earlier.
            _integrations = new Dictionary<Type, List<Type>>();

            foreach (Type type in GetPotentialIntegrationTypes())
            {
                if (IsIntegration(type))
                {
                    Type viewModelType = GetIntegrationViewModel(type);
                    AddIntegration(viewModelType, type);
                }
            }
        }

        /// <summary>
        /// The three checks are independent. A type that is registered and also implements a
        /// registered interface has both lists resolved in the same call.
        /// </summary>
        public void ResolveIntegrations(IContainerProvider container, Type viewModelType)
        {
            if (IsTypeInDictionary(viewModelType))
            {
                ResolveIntegrationsForKnownType(container, viewModelType);
            }

            if (IsInterfaceTypeInDictionary(viewModelType, out List<Type> interfaceTypes))
            {
                ResolveIntegrationsForUnknownType(container, viewModelType, interfaceTypes);
            }

            if (IsBaseTypeInDictionary(viewModelType, out Type baseType))
            {
                ResolveIntegrationsForUnknownType(container, viewModelType, baseType);
            }
        }

        private void ResolveIntegrationsForKnownType(IContainerProvider container, Type type)
        {
            List<Type> integrations = GetIntegrations(type);
            ResolveIntegrations(container, integrations);
        }

        private void ResolveIntegrationsForUnknownType(IContainerProvider container, Type unknownType, Type knownType)
        {
            List<Type> integrations = GetIntegrations(knownType);

            // Only the first match records unknownType, storing the known type's list itself
            // rather than a copy. Later matches in the same call, such as a second interface or a
            // base class, find the key already present but still resolve their own lists.
            if (!IsTypeInDictionary(unknownType))
            {
                AddNewIntegrationTypes(unknownType, integrations);
            }

            ResolveIntegrations(container, integrations);
        }

        private void ResolveIntegrationsForUnknownType(IContainerProvider container, Type unknownType, List<Type> knownTypes)
        {
            foreach (Type knownType in knownTypes)
            {
                ResolveIntegrationsForUnknownType(container, unknownType, knownType);
            }
        }

        private Type[] GetPotentialIntegrationTypes()
        {
            return Assembly.GetExecutingAssembly().GetTypes();
        }

        private void ResolveIntegrations(IContainerProvider container, IEnumerable<Type> integrationTypes)
        {
            foreach (Type type in integrationTypes)
            {
                // The instance returned by the container is discarded here.
                container.Resolve(type);
            }
        }

        private List<Type> GetIntegrations(Type viewModelType)
        {
            _integrations.TryGetValue(viewModelType, out List<Type> integrations);
            return integrations;
        }

        private bool IsIntegration(Type type)
        {
            if (!type.IsClass || type.IsAbstract)
            {
                return false;
            }

            Type baseType = type.BaseType;
            // Any non-abstract class whose direct base is a constructed generic type qualifies,
            // whatever that generic definition is. For KeepAwakeIntegration :
            // Integration<IKeepAwakeViewmodel>, the key becomes IKeepAwakeViewmodel.
            if (baseType == null || !baseType.IsConstructedGenericType || !baseType.GetGenericArguments().Any())
            {
                return false;
            }

            return true;
        }

        private Type GetIntegrationViewModel(Type integrationType)
        {
            if (integrationType.BaseType == null)
            {
                return null;
            }

            Type baseType = integrationType.BaseType;
            // Both null returns are unreachable from LoadIntegrations, because IsIntegration has
            // already required a base type with at least one generic argument.
            return GetFirstGenericArgumentType(baseType);
        }

        private Type GetFirstGenericArgumentType(Type type)
        {
            Type[] genericArgs = type.GetGenericArguments();
            if (!genericArgs.Any())
            {
                return null;
            }

            return genericArgs.First();
        }

        private void AddIntegration(Type viewModelType, Type integrationType)
        {
            // Several integrations for one view model append to the same list instead of failing
            // on a duplicate key.
            if (IsTypeInDictionary(viewModelType))
            {
                AddIntegrationsTypeToExistingViewModelType(viewModelType, integrationType);
                return;
            }

            AddNewIntegrationTypes(viewModelType, integrationType);
        }

        private bool IsTypeInDictionary(Type viewModelType)
        {
            return _integrations.ContainsKey(viewModelType);
        }

        private bool IsInterfaceTypeInDictionary(Type viewModelType, out List<Type> interfaceTypes)
        {
            interfaceTypes = new List<Type>();

            Type[] implementedInterfaces = viewModelType.GetInterfaces();
            foreach (Type interfaceType in implementedInterfaces)
            {
                if (IsTypeInDictionary(interfaceType))
                {
                    interfaceTypes.Add(interfaceType);
                }
            }

            return interfaceTypes.Count > 0;
        }

        private bool IsBaseTypeInDictionary(Type viewModelType, out Type baseType)
        {
            baseType = viewModelType.BaseType;

            // Walks ancestors nearest first and stops before object. Only the first registered
            // ancestor is returned, so lists keyed on more distant ancestors are not reached this
            // way.
            while (baseType != null && baseType != typeof(object))
            {
                if (IsTypeInDictionary(baseType))
                {
                    return true;
                }

                baseType = baseType.BaseType;
            }

            return false;
        }

        private void AddNewIntegrationTypes(Type viewModelType, Type integrationType)
        {
            List<Type> integrationTypes = new List<Type> { integrationType };

            AddNewIntegrationTypes(viewModelType, integrationTypes);
        }

        private void AddNewIntegrationTypes(Type viewModelType, List<Type> integrationTypes)
        {
            _integrations.Add(viewModelType, integrationTypes);
        }

        private void AddIntegrationsTypeToExistingViewModelType(Type viewModelType, Type integrationType)
        {
            // Callers have checked the key first, so this lookup is expected to succeed.
            if (_integrations.TryGetValue(viewModelType, out List<Type> integrationTypes))
            {
                integrationTypes.Add(integrationType);
            }
        }
    }
}
