namespace Dorrivan.Libs.App.Configuration.Contracts
{
    /// <summary>
    /// One key and value of a configuration file, both as written there.
    /// </summary>
    public class KeyValuePair
    {
        public KeyValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
