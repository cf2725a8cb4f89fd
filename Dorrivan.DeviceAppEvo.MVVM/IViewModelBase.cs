namespace Dorrivan.DeviceAppEvo.MVVM
{
    /// <summary>
    /// Marks a binding context as one of the app's view models.
    /// </summary>
    public interface IViewModelBase
    {
    }
}
