/*
 * Declares a yes-or-no access check for a path; what the result means is left to implementations.
 */
namespace Dorrivan.DeviceAppEvo.Shared
{
    public interface IAccessRights
    {
        bool CheckAccessRights(string path);
    }
}
