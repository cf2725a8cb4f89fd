/*
 * Plain data carrier that IDocumentFactory returns and IDocumentService opens or shares.
 */
namespace Dorrivan.Libs.App.SystemServices.Contracts {
    
    public class Document {
    	public System.IO.Stream Stream {
    		get;
    		set;
    	}
    	public string FileName {
    		get;
    		set;
    	}
    	public string Text {
    		get;
    		set;
    	}
    	public string MimeType {
    		get;
    		set;
    	} = "*/*";
    	
    	public Document() {
    	}
    }
}
