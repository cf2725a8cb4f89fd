using Prism.Mvvm;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    /// <summary>
    /// A row of the seal check list: the seal check and whether it is selected. Selected notifies,
    /// so the row restyles when the view model toggles it.
    /// </summary>
    public class SelectableSealCheck : BindableBase
    {
        private bool _selected;

        public Core.SealCheck SealCheck { get; set; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
