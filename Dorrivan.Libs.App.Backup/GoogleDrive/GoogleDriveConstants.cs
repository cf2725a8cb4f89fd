namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    /// <summary>
    /// Names shared by the sign-in and the Drive v3 calls.
    /// </summary>
    internal static class GoogleDriveConstants {
        /// <summary>
        /// The OAuth2 token reply's key that the stored account keeps the access token under.
        /// </summary>
        public const string AccountPropertyAccessToken = "access_token";

        /// <summary>
        /// The app's own account key for the RFC 1123 expiry that AccountExtensions writes.
        /// </summary>
        public const string AccountPropertyExpiry = "expires_at";

        public const string FolderMimeType = "application/vnd.google-apps.folder";

        /// <summary>
        /// Platform configuration key of the Drive base address, e.g. "https://www.googleapis.com/".
        /// </summary>
        public const string ApiUrlKey = "GoogleDriveApiUrl";

        public const string FilesPath = "drive/v3/files";

        public const string UploadPath = "upload/drive/v3/files?uploadType=resumable";
    }
}
