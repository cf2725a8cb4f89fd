/*
 * Holds the XML document provider passed to its constructor; no other members read or expose it.
 */
using Dorrivan.Libs.App.FileIO.Contracts;

namespace Dorrivan.Libs.App.Configuration
{
    internal class AppConfiguration
    {
        private readonly IXDocumentProvider _xDocumentProvider;

        public AppConfiguration(IXDocumentProvider xDocumentProvider)
        {
            _xDocumentProvider = xDocumentProvider;
        }
    }
}
