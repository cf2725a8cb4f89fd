/*
 * Events request login, a status check or logout; OnAuthenticationChanged passes back whether the
 * user is authenticated.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IAuthenticationViewModel
    {
        event Action Authenticate;
        event Action CheckAuthenticationStatus;
        event Action LogOut;
        void OnAuthenticationChanged(bool isAuthenticated);
    }
}
