/*
 * FindIssue uses the custom FindIssueHandler delegate; a failed lookup comes back through
 * OnFindIssueFailed, a match through OnFoundIssue with its serial number.
 */
using System;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IIssuesViewModel
    {
        event FindIssueHandler FindIssue;
        event Action<string> ScanIssueCode;
        void OnFindIssueFailed(FindIssueError error);
        void OnFoundIssue(DeviceError error, string serialNumber);
    }
}
