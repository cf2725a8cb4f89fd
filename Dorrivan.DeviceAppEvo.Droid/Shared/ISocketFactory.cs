/*
 * Produces ISocket instances so callers can get sockets without depending on a concrete socket
 * type.
 */
namespace Dorrivan.DeviceAppEvo.Shared
{
    public interface ISocketFactory
    {
        ISocket Create();
    }
}
