namespace Dorrivan.DeviceAppEvo.QrScan.Contracts
{
    /// <summary>
    /// Represents the scanned relevant information of a device.
    /// </summary>
    public class ScannedDeviceInformation
    {
        /// <summary>
        /// Holds the value assigned through SerialNumber and stays null until the setter is called.
        /// </summary>
        private string _serialNumber = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScannedDeviceInformation"/> class.
        /// </summary>
        public ScannedDeviceInformation()
        {

        }
        /// <summary>
        /// Gets or sets the IpAddress.
        /// </summary>
        /// <value>
        /// The ip address.
        /// </value>
        public string IpAddress { get; set; }

        /// <summary>
        /// Sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber
        {
            // This property has only a setter, so callers can assign the serial number but cannot
            // read it back through this class.
            set
            {
                _serialNumber = value;
            }
        }
    }
}
