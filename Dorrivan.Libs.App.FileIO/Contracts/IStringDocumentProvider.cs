/*
 * A document that can be copied into a folder and read as text.
 */
namespace Dorrivan.Libs.App.FileIO.Contracts
{
    public interface IStringDocumentProvider : IDocumentProvider
    {
        string GetStringDocument();
    }
}
