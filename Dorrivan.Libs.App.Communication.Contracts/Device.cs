/*
 * Describes a device by serial number, IP address and designation, all read-only.
 */
using System;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    [Serializable]
    public class Device
    {
        public string SerialNumber => this.m_SerialNumber;

        public string IpAddress => this.m_IpAddress;

        public string Designation => this.m_Designation;

        /// <summary>
        /// The properties above only return these fields, and nothing shown here assigns them.
        /// </summary>
        private string m_SerialNumber;
        private string m_IpAddress;
        private string m_Designation;
    }
}
