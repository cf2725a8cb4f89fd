namespace Dorrivan.Libs.App.PlatformValues.Contracts {
    
    /// <summary>
    /// The platform's folders and the app's version, as each platform head defines them.
    /// </summary>
    public interface IPlatformValues {
    	string AppBaseFolder {
    		get;
    	}
    	string PublicExternalFilesDir {
    		get;
    	}
    	string ImageFolderPath {
    		get;
    	}
    	string GetPrivateExternalFileName(string baseFileName);
    	string GetVersion();
    }
}
