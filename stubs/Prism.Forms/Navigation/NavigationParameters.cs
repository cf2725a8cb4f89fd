// Stand-in for Prism.Forms (Prism.Navigation): navigation parameters, filled from a query string ("a=1&b=true") or by
// Add; values read as another type are converted (text to bool, number or enum).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split('&'))
            {
                var separator = pair.IndexOf('=');
                if (separator >= 0)
                {
                    Add(Uri.UnescapeDataString(pair.Substring(0, separator)), Uri.UnescapeDataString(pair.Substring(separator + 1)));
                }
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Exists(entry => string.Equals(entry.Key, key, StringComparison.Ordinal));

        /// <summary>
        /// Returns the default of T when the key is missing; throws when the value cannot be converted.
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (!TryGetValue(key, out T value) && ContainsKey(key))
            {
                throw new InvalidCastException($"Unable to convert the value of '{key}' to '{typeof(T).FullName}'");
            }

            return value;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            var index = _entries.FindIndex(entry => string.Equals(entry.Key, key, StringComparison.Ordinal));
            if (index < 0 || !TryConvert(_entries[index].Value, typeof(T), out var converted))
            {
                return false;
            }

            value = (T)converted;
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static bool TryConvert(object value, Type type, out object converted)
        {
            converted = type.IsValueType ? Activator.CreateInstance(type) : null;
            if (value == null || type.IsInstanceOfType(value))
            {
                converted = value ?? converted;
                return true;
            }

            if (type.IsEnum)
            {
                var text = value.ToString();
                if (Enum.IsDefined(type, text))
                {
                    converted = Enum.Parse(type, text);
                    return true;
                }

                if (int.TryParse(text, out var number))
                {
                    converted = Enum.ToObject(type, number);
                    return true;
                }
            }

            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                converted = Convert.ChangeType(value, type);
                return true;
            }

            return false;
        }
    }
}
