/*
 * Contract for opening one Document and sharing one or several under a subject.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public interface IDocumentService {
    	void Open(Document document);
    	void Share(Document document, string subject, System.Action completionHandler);
    	/// <summary>
    	/// The collection overload takes several documents in one share call.
    	/// </summary>
    	void Share(System.Collections.Generic.IEnumerable<Document> shareFileObjects, string subject, System.Action completionHandler);
    }
}
