namespace Dorrivan.Libs.App.Configuration.Contracts
{
    public interface IKeyValueParser
    {
        /// <summary>
        /// The root's "default" attribute; read it only when HasDefault is true.
        /// </summary>
        string Default { get; }

        bool HasDefault { get; }

        KeyValuePair[] Parse();
    }
}
