using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extension methods for System.Object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Gets the value of a property by name.
        /// </summary>
        /// <typeparam name="T">The basetype of the property to get the value of.</typeparam>
        /// <param name="o">The object with the property.</param>
        /// <param name="propertyName">The name of the property to get the value of.</param>
        /// <returns>The value of the property.</returns>
        public static T GetPropertyValue<T>(this object o, string propertyName)
        {
            // GetRuntimeProperty matches the name case-sensitively; a null object throws here
            // before any check.
            PropertyInfo prop = o.GetType().GetRuntimeProperty(propertyName);
            // The property type must be assignable to T, so reading a string property as object
            // works, but reading an int property as long does not.
            if (prop != null && prop.CanRead && typeof(T).GetTypeInfo().IsAssignableFrom(prop.PropertyType.GetTypeInfo()))
            {
                return (T)prop.GetValue(o);
            }

            // A missing, unreadable or incompatible property all end in the same ArgumentException
            // without a message.
            throw new ArgumentException();
        }

        /// <summary>
        /// Gets the value of a property by name.
        /// </summary>
        /// <param name="o">The object with the property.</param>
        /// <param name="propertyName">The name of the property to get the value of.</param>
        /// <returns>The value of the property.</returns>
        public static object GetPropertyValue(this object o, string propertyName)
        {
            PropertyInfo prop = o.GetType().GetRuntimeProperty(propertyName);
            if (prop != null && prop.CanRead)
            {
                return prop.GetValue(o);
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Gets a value indicating whether an object has a specific readable property.
        /// </summary>
        /// <param name="o">The object to check.</param>
        /// <param name="propertyName">The name of the property to check for.</param>
        /// <returns>True if the property exists.</returns>
        public static bool HasReadableProperty(this object o, string propertyName)
        {
            PropertyInfo prop = o.GetType().GetRuntimeProperty(propertyName);
            return prop != null && prop.CanRead;
        }

        /// <summary>
        /// Gets a value indicating whether an object has a specific writeable property.
        /// </summary>
        /// <param name="o">The object to check.</param>
        /// <param name="propertyName">The name of the property to check for.</param>
        /// <returns>True if the property exists.</returns>
        public static bool HasWritableProperty(this object o, string propertyName)
        {
            PropertyInfo prop = o.GetType().GetRuntimeProperty(propertyName);
            return prop != null && prop.CanWrite;
        }

        /// <summary>
        /// Sets the value of a property by name.
        /// </summary>
        /// <typeparam name="T">The type of the property to set.</typeparam>
        /// <param name="o">The object to whose property to set.</param>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="propertyValue">The value to assign to the property.</param>
        public static void SetPropertyValue<T>(this object o, string propertyName, T propertyValue)
        {
            PropertyInfo prop = o.GetType().GetRuntimeProperty(propertyName);
            // Unlike the getter, the property type must equal T exactly; setting an object
            // property with a string value throws here.
            if (prop != null && prop.CanWrite && prop.PropertyType == typeof(T))
            {
                prop.SetValue(o, propertyValue);
                return;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Creates a new object of Type T and copies it's properties.
        /// </summary>
        /// <typeparam name="T">The type of the object to create.</typeparam>
        /// <param name="source">The source object to copy from.</param>
        /// <returns>The new object of type T.</returns>
        /// <remarks>Any properties would be copied if their names and types match between source and target.</remarks>
        public static T CopyTo<T>(this object source) where T : class, new()
        {
            // A null source gives a null result instead of an empty new object.
            if (source == null)
            {
                return null;
            }

            var target = new T();

            // Only properties that are both readable and writable on the source are considered; on
            // the target the name and exact type must match and the property must be writable.
            foreach (var property in source.GetType().GetRuntimeProperties().Where(property => property.CanRead && property.CanWrite))
            {
                CopyProperty(property.Name, source, target);
            }

            return target;
        }

        private static void CopyProperty(string name, object source, object target)
        {
            PropertyInfo sourceProperty = source.GetType().GetRuntimeProperty(name);
            PropertyInfo targetProperty = target.GetType().GetRuntimeProperty(name);
            // Properties whose names match but whose types differ are skipped without an error.
            if (sourceProperty != null && targetProperty != null && targetProperty.CanWrite && sourceProperty.PropertyType == targetProperty.PropertyType)
            {
                // Values are assigned as they are, so reference-type properties end up shared
                // between source and target.
                targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }
        }
    }
}
