/*
 * Creates an ISealCheckWriter that writes to a Stream supplied by the caller.
 */
using System.IO;

namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface ISealCheckWriterFactory
    {
        ISealCheckWriter CreateWriterFromStream(Stream stream);
    }
}
