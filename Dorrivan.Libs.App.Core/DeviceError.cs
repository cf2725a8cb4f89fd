/*
 * Plain data holders without logic: a device error entry with code, cause, remedy, video link,
 * device and language strings, and an object carrying only a file size.
 */
namespace Dorrivan.Libs.App.Core
{
    public class DeviceError
    {
        public string Id { get; set; }
        public string ErrorCode { get; set; }
        public string CauseDescription { get; set; }
        public string SolutionDescription { get; set; }
        public string VideoLink { get; set; }
        public string Device { get; set; }
        public string DeviceLongName { get; set; }
        public string Language { get; set; }
    }

    public class DownloadableObject
    {
        public long FileSize { get; set; }
    }
}
