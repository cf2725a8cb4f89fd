/*
 * Code-behind for the share-issue form page that hands the safe-area service to its base page and
 * moves keyboard focus forward as the user finishes the serial number entry or leaves the serial
 * numbers picker.
 */
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
using Dorrivan.DeviceAppEvo.Views.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution.ShareIssue;

public partial class ShareIssueFormPage : ContentPageBase
{
    public ShareIssueFormPage(Libs.App.SafeAreaInsets.Contracts.ISafeAreaInsetsService safeAreaInsetsService)
        : base(safeAreaInsetsService)
    {
        InitializeComponent();
    }
    void OnSerialNumberCompleted(CustomEntry sender)
    {
        SenderName.Focus();
    }

    /// <summary>
    /// Leaving the picker focuses the serial number entry only while it is visible; otherwise focus
    /// skips straight to the sender name field.
    /// </summary>
    void SerialNumbersPicker_OnUnfocused(View view)
    {
        if (SerialNumberEntry.IsVisible)
            SerialNumberEntry.Focus();
        else
            SenderName.Focus();
    }
}
