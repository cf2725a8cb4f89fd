/*
 * Locates the ubiquity container and resolves file Uris, reporting through callbacks instead of
 * return values.
 */
using System;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IUbiquityContainerProvider
    {
        bool HasDefaultContainerUri();

        /// <summary>
        /// Either onGotUri receives the Uri or onHasNoDefaultContainerUri runs when no default
        /// container exists.
        /// </summary>
        void GetUriForFile(string fileName, Action<Uri> onGotUri, Action onHasNoDefaultContainerUri);
    }
}
