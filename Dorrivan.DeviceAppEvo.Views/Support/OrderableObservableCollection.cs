using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dorrivan.DeviceAppEvo.Views.Support
{
    /// <summary>
    /// A list the user reorders by dragging: the reorderable list moves its items through
    /// ChangeOrdinal.
    /// </summary>
    public class OrderableObservableCollection<T> : ObservableCollection<T>, IOrderableCollection
    {
        public OrderableObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public event ChangedOrdinalEventHandler ChangedOrdinal;

        public void ChangeOrdinal(int source, int target)
        {
            Move(source, target);
            ChangedOrdinal?.Invoke(target, source);
        }
    }
}
