/*
 * Update takes no arguments; implementers refresh themselves when it is called.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IUpdateOnResume
    {
        void Update();
    }
}
