using System.Collections.Generic;

namespace Dorrivan.Libs.App.Configuration.Contracts
{
    /// <summary>
    /// Read-only configuration values by key; an unknown key gives the file's default, if it has one.
    /// </summary>
    public interface IConfigDictionary<T> : IReadOnlyDictionary<T, string>
    {
    }
}
