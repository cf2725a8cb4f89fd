/*
 * One downloadable manual, with its device type name, file name, and whether that file exists.
 */
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Manuals.Contracts
{
	public class Manual : DownloadableObject
	{
		public string DeviceTypeName { get; set; }
	    public string FileName { get; set; }
        public bool FileExists { get; set; }
	}
}
