using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using ReaderStartV3.ViewModels.Apps.SJ5511;
using ReaderStartV3.ViewModels.Apps.TorvozoEthernet;
using ReaderStartV3.ViewModels.Apps.Unknown;
using ReaderStartV3LicenseManagement;
using Xunit;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class AppManagerTests
    {
        private const string SJ5511 = "BB329CD6-B256-4C32-AD43-7484F2FBAE3D";
        private const string Other = "00000000-0000-0000-0000-000000000001";
        private readonly ReaderFixture _fixture;

        public AppManagerTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public void LicenceFile_GetMedDataReadsAKeyOfItsSectionOnly()
        {
            const string licence = "[Config<Infos]\r\nkLicenseValidUntil=0\r\n[Config>Infos]\r\n[Config<Other]\r\nkLicenseType=ReaderStart\r\n[Config>Other]";

            Assert.Equal("0", licence.GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseValidUntil"));
            Assert.Null(licence.GetMedData("[Config<Infos]", "[Config>Infos]", "kLicenseType"));
        }

        [Fact]
        public void LicenceFile_IsShownOkOnlyWhileNotExpired()
        {
            static string Licence(string validUntil, string utc) =>
                $"[Config<Infos]\nkLicenseValidUntil={validUntil}\nkLicenseValidUntilUtc={utc}\n[Config>Infos]\n" +
                "[Config<License/Reader/Key]\nkLicenseKeyValidUntil=0\n[Config>License/Reader/Key]";

            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("0", ""), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.Ok, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2999-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString(Licence("2", "2001-01-01 00:00:00"), "HW"));
            Assert.Equal(LicenseKeyChecker.LicenseKeyString.LicenseExpiredOrInvalid, LicenseKeyChecker.LicenseKeyDisplayString("KEY-123", "HW"));
        }
    }
}
