/*
 * Carries a message with its sender's name, address, phone and a device serial number, all as
 * plain strings.
 */
namespace Dorrivan.Libs.App.Core
{
    public class EMail
    {
        public string SenderName { get; set; }
        public string SenderEMail { get; set; }
        public string SenderPhone { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string Message { get; set; }
    }
}
