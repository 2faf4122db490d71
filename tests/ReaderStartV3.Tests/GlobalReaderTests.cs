/*
 * Checks how the shared GlobalReader is rebuilt from the simulated reader's INI data. Refresh
 * installs a hardware INI, a licence and, if given, restriction data on the reader from Fresh(),
 * then runs RefreshINIDataTask and copies the ports, power limit and sorted standards into a
 * record. The hardware INI alone supplies the GPIO counts and the serial number. The licence
 * grants ports and standards, and restrictions remove standards or replace the port count. Two
 * further tests pin version comparison and frequency range coverage.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ReaderStartV3.Classes;
using Xunit;
using static ReaderStartV3.Classes.CommunicationStandardClass;

namespace ReaderStartV3.Tests
{
    [Collection("Reader")]
    public class GlobalReaderTests
    {
        /// <summary>
        /// Declares four antenna ports, two GPIs, three GPOs and two frequency ranges; the first
        /// test shows these four ports are not granted without a licence.
        /// </summary>
        private const string HardwareIni =
            "[global]\nReaderSerialNumber=123\nRevision=B\n[AntennaPorts]\nNumberOfAntennaPorts=4\n[GPIO]\nNumberOfGPIs=2\nNumberOfGPOs=3\n" +
            "[FrequencySupport]\nNumberOfFrequencyRanges=2\nRange1StartFrequency=865000\nRange1StopFrequency=868000\n" +
            "Range2StartFrequency=902000\nRange2StopFrequency=928000\n";

        private readonly ReaderFixture _fixture;

        public GlobalReaderTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>
        /// The restriction test calls this twice in a row on the one GlobalReader the fixture
        /// holds, so the values are copied into the record before the next refresh overwrites them.
        /// </summary>
        private async Task<GlobalReaderState> Refresh(string licence, string restriction = null)
        {
            var reader = _fixture.Fresh();
            reader.HardwareIni = HardwareIni;
            reader.InstallLicense(licence);
            // The restriction text is sent as ASCII bytes behind one leading zero byte; with a
            // null restriction, RestrictionData is left as Fresh() provides it.
            if (restriction != null) reader.RestrictionData = new byte[] { 0 }.Concat(Encoding.ASCII.GetBytes(restriction)).ToArray();
            await _fixture.GlobalReader.RefreshINIDataTask();
            var globalReader = _fixture.GlobalReader;
            // Standards are ordered by enum value, so the assertions can list them in a fixed
            // order whatever order the reader reports them in.
            return new GlobalReaderState(globalReader.NumberOfAntennaPorts, globalReader.PortPowerLimit,
                globalReader.CommunicationStandards.Select(c => c.Value).OrderBy(c => c).ToArray());
        }

        private record GlobalReaderState(int Ports, int? PortPowerLimit, EnumCommunicationStandard[] Standards);

        [Fact]
        public async Task RefreshINIData_HardwareIniIsReadButWithoutLicenceNothingIsGranted()
        {
            var state = await Refresh("");

            // With an empty licence, the ports are 0 and the power limit is null even though the
            // hardware INI declares 4 ports. The GPIO counts and "123 (B)", the serial number
            // followed by the revision in brackets, still come from the hardware INI.
            Assert.Equal((0, (int?)null), (state.Ports, state.PortPowerLimit));
            Assert.Empty(state.Standards);
            Assert.Equal((2, 3), (_fixture.GlobalReader.NumberOfGPIs, _fixture.GlobalReader.NumberOfGPOs));
            Assert.Equal("123 (B)", _fixture.GlobalReader.SerialNumberRevision);
        }

        [Fact]
        public async Task RefreshINIData_LicenceGrantsItsStandardsAndPorts()
        {
            // EN302208=1 grants two standards, ETSI and ETSIUB, FCC=1 grants FCC, and Japan=0
            // grants nothing; the port count 2 and power limit 30 pass through unchanged.
            var state = await Refresh("[AntennaPorts]\nNumberOfAntennaPorts=2\nPortPowerLimit=30\n[CommunicationStandards]\nEN302208=1\nFCC=1\nJapan=0\n");

            Assert.Equal(2, state.Ports);
            Assert.Equal(30, state.PortPowerLimit);
            Assert.Equal(new[] { EnumCommunicationStandard.CommunicationStandardETSI, EnumCommunicationStandard.CommunicationStandardETSIUB, EnumCommunicationStandard.CommunicationStandardFCC }, state.Standards);
        }

        [Fact]
        public async Task RefreshINIData_RestrictionRemovesStandardsAndReplacesPorts()
        {
            const string licence = "[AntennaPorts]\nNumberOfAntennaPorts=4\n[CommunicationStandards]\nEN302208=1\nFCC=1\nChina=1\n";

            // By key, FCC=0 removes FCC from the three licensed standards and
            // NumberOfAntennaPorts=1 replaces the licence's 4. By star, *=0 removes every standard
            // and the following China=1 keeps China alone.
            var byKey = await Refresh(licence, "[AntennaPorts]\nNumberOfAntennaPorts=1\n[CommunicationStandards]\nFCC=0\n");
            var byStar = await Refresh(licence, "[CommunicationStandards]\n*=0\nChina=1\n");

            Assert.Equal(1, byKey.Ports);
            Assert.Equal(new[] { EnumCommunicationStandard.CommunicationStandardETSI, EnumCommunicationStandard.CommunicationStandardETSIUB, EnumCommunicationStandard.CommunicationStandardChina }, byKey.Standards);
            Assert.Equal(new[] { EnumCommunicationStandard.CommunicationStandardChina }, byStar.Standards);
        }

        [Fact]
        public void VersionClass_ComparesNumericallyPartByPart()
        {
            // 3.10.0 beats 3.9.9 because each dotted part is compared as a number, where an
            // ordinal text comparison would put "10" before "9".
            Assert.True(new VersionClass("3.10.0") > new VersionClass("3.9.9"));
            Assert.True(new VersionClass("2.99.99") < new VersionClass("3.0.0"));
            Assert.True(new VersionClass("3.8.2").GreaterEqualV30802);
            Assert.False(new VersionClass("3.8.1").GreaterEqualV30802);
            Assert.True(new VersionClass("2.9.0").LessV30000);
        }

        [Fact]
        public void FrequencyRange_CoversAStandardOnlyWhenEveryChannelIsInside()
        {
            // The range 865000 to 868000 covers ETSI, but stopping at 867800 does not, so a range
            // that leaves out any channel fails; the last line pins the first channel's DMValue of
            // ETSI and FCC.
            Assert.True(new FrequencyRangeClass(865000, 868000).IsInRange(CommunicationStandardETSI));
            Assert.False(new FrequencyRangeClass(865000, 867800).IsInRange(CommunicationStandardETSI));
            Assert.Equal(new[] { 100.0, 3001.0 + 250 }, new[] { CommunicationStandardETSI.Frequencies[0].DMValue, CommunicationStandardFCC.Frequencies[0].DMValue });
        }
    }
}
