/*
 * Common contract for the initializer classes, each of which does its work in Initialize.
 */
namespace Dorrivan.DeviceAppEvo.Initializer
{
    public interface IInitializer
    {
        void Initialize();
    }
}
