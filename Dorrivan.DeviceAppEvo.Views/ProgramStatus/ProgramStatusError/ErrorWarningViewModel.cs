/*
 * Presents a device's current error or warning as a code, a title and a body text for binding in a
 * view. Assigning Device copies all three from the device when it reports an event number. Each
 * property raises PropertyChanged only when its value changes. While the title is blank, the title
 * and text getters return runs of spaces instead of the stored strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusError
{
    public class ErrorWarningViewModel : IDeviceStatusViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Whitespace-only filler returned by ErrorText while ShowPlaceholder is set; the title
        /// filler is two copies of it, so it is twice as long.
        /// </summary>
        private static readonly string PlaceholderText      = "              ";
        private static readonly string TitlePlaceholderText = PlaceholderText + PlaceholderText;
        
        private Device _device;
        private string _errorCode;
        private string _errorText;
        private string _errorTitle;
        /// <summary>
        /// Starts true, so both text getters return fillers until a title that is not blank has
        /// been assigned.
        /// </summary>
        private bool _showPlaceholder = true;

        public Device Device
        {
            get => _device;
            set
            {
                if (Equals(value, _device))
                {
                    return;
                }

                _device = value;
                // Derived values are refreshed before Device is announced, so a listener reacting
                // to the Device change already reads the new code, title and text.
                UpdateError();

                OnPropertyChanged();
            }
        }
        
        public string ErrorCode
        {
            get => _errorCode;
            set
            {
                if (value == _errorCode)
                {
                    return;
                }

                _errorCode = value;
                OnPropertyChanged();
            }
        }
        
        public string ErrorText
        {
            get
            {
                // Example: with a null title and a stored text of "Door open", this getter still
                // returns PlaceholderText because ShowPlaceholder is true.
                if (ShowPlaceholder)
                {
                    return PlaceholderText;
                }

                return _errorText;
            }
            set
            {
                if (value == _errorText)
                {
                    return;
                }

                _errorText = value;
                OnPropertyChanged();
            }
        }

        public string ErrorTitle
        {
            get
            {
                if (ShowPlaceholder)
                {
                    return TitlePlaceholderText;
                }

                return _errorTitle;
            }
            set
            {
                if (value == _errorTitle)
                {
                    return;
                }

                _errorTitle     = value;
                // A null, empty or whitespace title turns the placeholder on, which also masks
                // ErrorText; ShowPlaceholder raises its own notification before ErrorTitle's.
                ShowPlaceholder = string.IsNullOrWhiteSpace(value);
                
                OnPropertyChanged();
            }
        }

        public bool ShowPlaceholder
        {
            get => _showPlaceholder;
            set
            {
                if (value == _showPlaceholder)
                {
                    return;
                }

                _showPlaceholder = value;
                OnPropertyChanged();
            }
        }
        
        private bool   DeviceHasErrorCode              => !string.IsNullOrWhiteSpace(ErrorCodeFromDevice);
        /// <summary>
        /// The null-conditional cuts the whole chain short, so with no device this yields null and
        /// DeviceHasErrorCode is false.
        /// </summary>
        private string ErrorCodeFromDevice => Device?.EventNumber.ToString();

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
     
        #region Private Methods

        private void UpdateError()
        {
            // Without an event number nothing is updated, so the previous code, title and text
            // stay in place.
            if (DeviceHasErrorCode)
            {
                UpdateErrorCode();
                // The title goes before the text because its setter decides ShowPlaceholder, which
                // the ErrorText getter reads when listeners react to the ErrorText notification.
                UpdateErrorTitle();
                UpdateErrorText();
            }
        }
        
        private void UpdateErrorCode()
        {
            ErrorCode = ErrorCodeFromDevice;
        }

        private void UpdateErrorText()
        {
            ErrorText = _device.EventBodyText;
        }
        
        private void UpdateErrorTitle()
        {
            ErrorTitle = _device.EventText;
        }
        
        #endregion Private Methods
    }
}
