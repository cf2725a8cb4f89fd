namespace Dorrivan.Libs.App.UserInterface.LandingPage
{
    public interface ILandingPageElementsProvider
    {
        /// <summary>
        /// The landing page's elements in display order.
        /// </summary>
        LandingPageElement[] GetElements();
    }
}
