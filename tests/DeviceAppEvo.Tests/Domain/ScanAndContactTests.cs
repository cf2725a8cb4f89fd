/*
 * Tests parsers for scanned code texts, validation of contact mails and the manual download
 * decision. Each test resolves its service from a container holding a single module, or builds the
 * object directly, with no database involved. Parsers are checked on one well-formed and one
 * malformed input each.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Contact;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.QrScan;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;
using Dorrivan.Libs.App.Core;
using DeviceAppEvo.Tests.Libs;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Domain
{
    public class ScanAndContactTests
    {
        [Fact]
        public void Scanned_codes_give_the_device_address_the_melaview_addresses_and_the_error_code()
        {
            var container = Modules.Load(new QrScanModule());
            var device = container.Resolve<IScannedDeviceInformationParser>();
            // Two spaces between the address and SN: are accepted.
            Assert.True(device.TryParse("Device IP:192.168.3.12  SN:201841-B0001", out var information));
            Assert.Equal("192.168.3.12", information.IpAddress);
            // A three-part address such as 192.168.3 makes the parse fail.
            Assert.False(device.TryParse("IP:192.168.3 SN:201841-B0001", out information));

            var melaview = container.Resolve<IScannedMelaviewInformationParser>();
            // The text must start with the MELAview field; entries that are not addresses, here
            // none, are dropped and the IPv4 and IPv6 addresses keep their order.
            Assert.True(melaview.TryParseMelaviewIpAddresses("MELAview|192.168.3.2|fe80::1|none", out var addresses));
            Assert.Equal(new[] { IPAddress.Parse("192.168.3.2"), IPAddress.Parse("fe80::1") }, addresses);
            // A bare address without that first field is rejected.
            Assert.False(melaview.TryParseMelaviewIpAddresses("192.168.3.2", out addresses));

            var errorCode = container.Resolve<IScannedErrorCodeParser>();
            Assert.True(errorCode.TryParse("EV:007 SN:201841-B0001", out var code));
            Assert.Equal(("007", "201841-B0001"), (code.ErrorCode, code.DeviceSerialNumber));
            // An empty code after EV: makes the parse fail.
            Assert.False(errorCode.TryParse("EV: SN:201841-B0001", out code));
        }

        [Theory]
        [InlineData("Hello", "a.b@example.de", null, "")]
        [InlineData("Hello", "a.b@mail.example.co.uk", null, "")]
        [InlineData("Hello", null, "0123", "")]
        [InlineData("Hello", "a..b@example", null, "EMailFormatIncorrect")]
        [InlineData(" ", " ", "", "NoContactInformationGiven,MessageIsNotSet")]
        public void A_contact_mail_needs_a_message_and_a_well_formed_reply_address_or_phone(string message, string senderEMail, string senderPhone, string expectedErrors)
        {
            // The initial value none would show that neither callback ran; success sets an empty
            // string and failure joins the names of the flags set, e.g.
            // NoContactInformationGiven,MessageIsNotSet for the whitespace-only case.
            var errors = "none";
            Modules.Load(new ContactModule()).Resolve<IEMailValidator>().ValidateEMail(
                new EMail { Message = message, SenderEMail = senderEMail, SenderPhone = senderPhone },
                () => errors = "",
                result => errors = string.Join(",", new[] { ("EMailFormatIncorrect", result.EMailFormatIncorrect),
                    ("NoContactInformationGiven", result.NoContactInformationGiven), ("MessageIsNotSet", result.MessageIsNotSet) }
                    .Where(flag => flag.Item2).Select(flag => flag.Item1)));
            Assert.Equal(expectedErrors, errors);
        }

        [Theory]
        [InlineData(true, false, true, false)]
        [InlineData(false, true, true, true)]
        [InlineData(false, false, false, true)]
        public async Task Manuals_download_on_wifi_or_when_the_user_accepts_mobile_data(bool wifi, bool accepts, bool downloads, bool asked)
        {
            // Wifi downloads without asking; otherwise the user is asked and the download runs
            // only if they accept.
            bool wasAsked = false, downloaded = false;
            var operations = new Dorrivan.DeviceAppEvo.DownloadOperations.DownloadOperations();

            await operations.ShallDownload(wifi, () => { wasAsked = true; return Task.FromResult(accepts); }, () => { downloaded = true; return Task.CompletedTask; });

            Assert.Equal((downloads, asked), (downloaded, wasAsked));
            // 512 bytes of a 2048 byte file gives 512 / 2048 = 0.25.
            Assert.Equal(0.25, operations.CalculateDownloadPercentage(new DownloadableObject { FileSize = 2048 }, 512));
        }
    }
}
