namespace Dorrivan.Libs.App.UserInterface.Contracts
{
    /// <summary>
    /// Implemented by a view model whose page must not be left with the back button.
    /// </summary>
    public interface IBackButtonNavigationControl
    {
        bool CanNavigateBack { get; }
    }
}
