/*
 * ChangeOrdinal takes the source and then the target, while the handler delegate takes the new
 * ordinal first and then the old one.
 */
namespace Dorrivan.DeviceAppEvo.Views.Support
{
    public delegate void ChangedOrdinalEventHandler(int newOrdinal, int oldOrdinal);

    public interface IOrderableCollection
    {
        event ChangedOrdinalEventHandler ChangedOrdinal;

        void ChangeOrdinal(int source, int target);
    }
}
