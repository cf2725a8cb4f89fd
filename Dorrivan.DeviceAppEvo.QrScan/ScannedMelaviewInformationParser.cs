/*
 * Reads IP addresses from pipe-separated scanned text, skipping the first field and any field that
 * is not a valid address. It succeeds only if at least one address is found.
 */
using Dorrivan.DeviceAppEvo.QrScan.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Dorrivan.DeviceAppEvo.QrScan
{
    public class ScannedMelaviewInformationParser : IScannedMelaviewInformationParser
    {
        public bool TryParseMelaviewIpAddresses(string s, out List<IPAddress> ipAddresses)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                ipAddresses = null;
                return false;
            }

            ipAddresses = new List<IPAddress>();

            var parts = s.Split(new string[] { "|" }, StringSplitOptions.None);

            foreach(var part in parts.Skip(1))
            {
                if(System.Net.IPAddress.TryParse(part, out var ipAddress))
                {
                    ipAddresses.Add(ipAddress);
                }
            }

            // On failure here, the caller gets an empty list rather than null.
            return ipAddresses.Count > 0;
        }
    }
}
