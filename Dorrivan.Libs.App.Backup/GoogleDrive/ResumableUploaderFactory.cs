/*
 * Builds the Drive upload address once from the platform configuration and gives every uploader it
 * creates the HttpClient shared with GoogleDriveApi.
 */
using System;
using Dorrivan.Libs.App.Configuration.Contracts;
using Newtonsoft.Json;
using Unity;

namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    /// <summary>
    /// Hands out uploaders to the Drive upload address of the platform configuration.
    /// </summary>
    internal class ResumableUploaderFactory : IResumableUploaderFactory {
        private readonly JsonSerializer _jsonSerializer;
        private readonly Uri _uploadUri;

        public ResumableUploaderFactory(JsonSerializer jsonSerializer,
            [Dependency("PlatformConfigurationDictionary")] IConfigDictionary<string> platformConfiguration) {
            _jsonSerializer = jsonSerializer;
            _uploadUri = new Uri(new Uri(platformConfiguration[GoogleDriveConstants.ApiUrlKey]), GoogleDriveConstants.UploadPath);
        }

        public IResumableUploader Create() {
            // Each call returns a new uploader with no token set, so the caller has to set one.
            return new ResumableUploader(GoogleDriveApi.HttpClient, _uploadUri, _jsonSerializer);
        }
    }
}
