/*
 * Contract for a service whose GetInfo returns one MemoryInfo memory sample.
 */
namespace Dorrivan.Libs.App.Logging.Contracts
{
    public interface IMemoryService
    {
        MemoryInfo GetInfo();
    }
}
