/*
 * Value type describing one stored backup file: its name, timestamp, identifier, MIME type,
 * originating device and download state.
 */
using System;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    /// <summary>
    /// Being a struct, a default FileInfo has null strings, DateTime.MinValue and IsDownloaded
    /// false.
    /// </summary>
    public struct FileInfo
    {
        public string Name { get; set; }
        public DateTime Timestamp { get; set; }
        public string Id { get; set; }
        public string MimeType { get; set; }
        public string DeviceName { get; set; }
        public bool IsDownloaded { get; set; }
    }
}
