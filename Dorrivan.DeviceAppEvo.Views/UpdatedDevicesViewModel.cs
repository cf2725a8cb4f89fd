/*
 * Abstract view model that passes navigation, localization and, through the second constructor,
 * dialog services straight to ViewModelBase.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views
{
    public abstract class UpdatedDevicesViewModel : ViewModelBase, IUpdatedDevicesViewModel
    {
        protected UpdatedDevicesViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer) : base(navigationService, stringLocalizer)
        { }

        protected UpdatedDevicesViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs) : base(navigationService, stringLocalizer, userDialogs)
        { }

        #region Methods

        /// <summary>
        /// Derived view models implement this to react to one updated Device.
        /// </summary>
        public abstract void OnUpdatedDevice(Device device);
        #endregion
    }
}
