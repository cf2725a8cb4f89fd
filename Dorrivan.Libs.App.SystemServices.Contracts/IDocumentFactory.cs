/*
 * Contract that builds a Document from a stream and its file name.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IDocumentFactory {
    	Document CreateFromStream(System.IO.Stream stream, string fileName);
    }
}
