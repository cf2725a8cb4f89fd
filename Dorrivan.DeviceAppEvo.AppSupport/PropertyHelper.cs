/*
 * Typed get and set extension methods over a dictionary of objects keyed by string, used here for
 * application properties.
 */
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.AppSupport;

internal static class PropertyHelper
{
    public static T? GetValue<T>(this IDictionary<string, object> properties, string propertyName)
    {
        // A missing key, or a stored value of another type, gives the default: for example, false
        // for bool.
        return properties.ContainsKey(propertyName) && properties[propertyName] is T value ? value : default;
    }

    public static void SetValue<T>(this IDictionary<string, object> applicationProperties, string propertyName, T value)
    {
        if (!applicationProperties.ContainsKey(propertyName))
        {
            applicationProperties.Add(propertyName, value);
            return;
        }

        applicationProperties[propertyName] = value;
    }
}
