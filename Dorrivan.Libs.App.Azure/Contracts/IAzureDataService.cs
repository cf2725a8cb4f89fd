using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Azure.Contracts
{
    /// <summary>
    /// One backend table kept in a local store: Sync pulls it, GetData reads the local copy.
    /// </summary>
    public interface IAzureDataService<T>
    {
        Task<IEnumerable<T>> GetData();

        Task Sync();
    }
}
