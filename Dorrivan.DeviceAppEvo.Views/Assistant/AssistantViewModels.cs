using Dorrivan.DeviceAppEvo.Core;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// Unknown is the default value, so an unset mode can be detected.
    /// </summary>
    public enum AssistantMode
    {
        Unknown,
        /// <summary>
        /// Complete assistant
        /// </summary>
        Full,
        /// <summary>
        /// Assitant to add a device
        /// </summary>
        AddDevices,
        /// <summary>
        /// Assitant to connect Melaview to archive seal checks
        /// </summary>
        ConnectMelaviewToArchiveSealChecks,
        /// <summary>
        /// The names AssistantPageProvider uses for the same modes.
        /// </summary>
        None = Unknown,
        RestoreBackup = Full,
        SetUpDevice = AddDevices
    }

    /// <summary>
    /// Default is the zero value, so an unset sub mode is Default.
    /// </summary>
    public enum AssistantSubMode
    {
        Default,
        ConnectMelaview
    }

    /// <summary>
    /// Bindings shared by all assistant pages for navigation buttons and texts.
    /// </summary>
    internal interface IAssistantViewModel
    {
        /// <summary>
        /// Commands are exposed so the page can bind its buttons to them.
        /// </summary>
        Command NextCommand { get; }
        Command PreviousCommand { get; }
        bool IsPreviousVisible { get; }
        bool IsNextVisible { get; }
        string MainTitle { get; }
        string Title { get; }
        string Description { get; }
        string NextCaption { get; }
        string PreviousCaption { get; }
    }
}
