namespace Dorrivan.DeviceAppEvo.QrScan.Contracts
{
    /// <summary>
    /// Represents the scanned relevant information of a errorcode.
    /// </summary>
    public class ScannedErrorCode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScannedErrorCode"/> class.
        /// </summary>
        public ScannedErrorCode()
        {

        }
        /// <summary>
        /// Gets or sets the errorcode.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Gets or sets the devices serial number.
        /// </summary>
        /// <value>
        /// The device serial number.
        /// </value>
        public string DeviceSerialNumber { get; set; }
    }
}
