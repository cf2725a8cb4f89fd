/*
 * Builds a read-only lookup from typed keys to string values, using pairs that an IKeyValueParser
 * supplies once, during construction. Each string key is converted to T as it is stored. The
 * indexer falls back to the parser's default value when a key is missing, and throws only when no
 * default was loaded. HasDefault is checked before Default is read because KeyValueParser.Default
 * throws when the attribute is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorrivan.Libs.App.Configuration.Contracts;
using KeyValuePair = Dorrivan.Libs.App.Configuration.Contracts.KeyValuePair;

namespace Dorrivan.Libs.App.Configuration
{
    public class ConfigDictionary<T> : IConfigDictionary<T>
    {
        private readonly IKeyValueParser _keyValueParser;
        private readonly Dictionary<T, string> _base = new Dictionary<T, string>();
        private string _default;

        public ConfigDictionary(IKeyValueParser keyValueParser)
        {
            _keyValueParser = keyValueParser;

            // Loading happens eagerly, so parse and key-conversion failures surface from the
            // constructor, and later changes to the source are not seen.
            LoadValues();
        }

        public int Count => _base.Count;

        public IEnumerable<T> Keys => _base.Keys;

        public IEnumerable<string> Values => _base.Values;

        public string this[T key]
        {
            get
            {
                if (TryGetValue(key, out var val))
                {
                    return val;
                }

                // A null default means none was loaded, so a missing key then throws.
                if (_default != null)
                {
                    return _default;
                }

                throw new KeyNotFoundException();
            }
        }

        public bool ContainsKey(T key)
        {
            return _base.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<T, string>> GetEnumerator()
        {
            return _base.GetEnumerator();
        }

        public bool TryGetValue(T key, out string value)
        {
            return _base.TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void LoadValues()
        {
            foreach (var keyValuePair in GetKeyValuePairs())
            {
                AddKeyValuePair(keyValuePair);
            }

            if (_keyValueParser.HasDefault)
            {
                _default = _keyValueParser.Default;
            }
        }

        private KeyValuePair[] GetKeyValuePairs()
        {
            return _keyValueParser.Parse();
        }

        private void AddKeyValuePair(KeyValuePair keyValuePair)
        {
            // Add throws on a duplicate converted key. For example, with T as int, the keys "1"
            // and "01" both become 1, so the second one fails.
            _base.Add(
                ChangeToKeyType(keyValuePair.Key),
                keyValuePair.Value);
        }

        private T ChangeToKeyType(string value)
        {
            // Enum keys are parsed case-sensitively, by member name or by numeric string. Other
            // types go through Convert.ChangeType, which throws on text it cannot convert.
            return !typeof(T).IsEnum
                ? (T)Convert.ChangeType(value, typeof(T))
                : (T)Enum.Parse(typeof(T), value);
        }
    }
}
