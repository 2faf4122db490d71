/*
 * Checks that the AccessManager view model exports tag user groups to a file, checks a file's rows
 * and imports the valid ones, all against the app on the fixture's reader. A shared helper fills
 * the app's tables with raw SQL sent through AccessManagerTask and then builds the view model on
 * the fixture's global reader. Each test calls export, check and import in the order it needs and
 * compares the files written or the valid and invalid lists returned. The licence text installed
 * on the app sets how many rows an import can add.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels.Apps.AccessManager;
using RRU4DotNet;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The AccessManager's tag user groups to and from a file.</summary>
    [Collection("Reader")]
    public class AccessManagerImportTests
    {
        private readonly ReaderFixture _fixture;

        public AccessManagerImportTests(ReaderFixture fixture) => _fixture = fixture;

        /// <summary>A reader with the AccessManager app holding user group 1, the given tag user groups and, when licensed, a licence for 2 tags.</summary>
        private async Task<AppAccessManagerViewModel> AccessManager(bool licensed, params string[] tagUserGroups)
        {
            // The reader from Fresh gets a new Linux module that holds only this app, so the
            // seeding SQL below reaches this app.
            var reader = _fixture.Fresh();
            reader.LinuxModule = new SimulatedLinuxModule();
            var app = new SimulatedAccessManager();
            // Only a licensed app gets the licence text whose kLicenseKeyCount is 2; without it,
            // the third test expects every row to be refused as MaxTagCountReached.
            if (licensed)
                app.InstallLicense("[Config<License/Tags]\nkLicenseKeyCount=2\n[Config>License/Tags]");
            reader.LinuxModule.Apps.Add(app);
            // Each caller string is spliced verbatim after the Name, EPC and TID columns and
            // followed by ", 1", so every row points at IdUserGroup 1, the Staff group inserted
            // first; e.g. "\"Anna\", \"30340001\", \"E2001111\"" becomes VALUES ("Anna",
            // "30340001", "E2001111", 1).
            var sql = "INSERT INTO UserGroup (Name) VALUES (\"Staff\");" + string.Concat(tagUserGroups.Select(c => $"INSERT INTO TagUserGroup (Name, EPC, TID, IdUserGroup) VALUES ({c}, 1);"));
            // The statements go as UTF-8 with a trailing NUL byte, the same framing the DELETE in
            // the first test uses.
            await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes(sql + "\0"));
            var eventAggregator = new EventAggregator();
            return new AppAccessManagerViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);
        }

        [Fact]
        public async Task TagUserGroups_ExportThenImportAddsThemAgain()
        {
            // Two rows, which fits the licence for 2 tags; the three temp files hold the CSV
            // export, the XML export and the CSV export after the re-import.
            var app = await AccessManager(true, "\"Anna\", \"30340001\", \"E2001111\"", "\"Bob\", \"30340002\", \"E2002222\"");
            var (csv, xml, again) = (Path.GetTempFileName(), Path.GetTempFileName(), Path.GetTempFileName());

            // A null result means the export succeeded; the bool picks XML (true) or CSV (false),
            // which is how the XML file is later checked with true.
            Assert.Null(await app.ExportTagUserGroupTask(csv, false));
            Assert.Null(await app.ExportTagUserGroupTask(xml, true));
            // The table is emptied so the import has to create both rows again instead of meeting
            // them as duplicates.
            await ReaderFunctions.AccessManagerTask(ReaderFunctions.EnumAccessManager.SQLTableCommand, Encoding.UTF8.GetBytes("DELETE FROM TagUserGroup\0"));
            // The check only sorts the file's rows into valid and invalid; nothing is written
            // until the valid list is handed to the import.
            var (valid, invalid) = await app.CheckImportTagUserGroupTask(xml, true);
            await app.ImportTagUserGroupTask(valid, true);
            await app.ExportTagUserGroupTask(again, false);

            // Each CSV line is Name;EPC;TID;IdUserGroup.
            Assert.Equal(new[] { "Anna;30340001;E2001111;1", "Bob;30340002;E2002222;1" }, File.ReadAllLines(csv));
            Assert.Empty(invalid);
            Assert.Equal(File.ReadAllLines(csv), File.ReadAllLines(again));
        }

        [Fact]
        public async Task TagUserGroups_ImportPutsBadRowsIntoTheInvalidList()
        {
            var app = await AccessManager(true, "\"Anna\", \"30340001\", \"E2001111\"");
            var file = Path.GetTempFileName();
            // Each rejected row trips one check: Anna's name is already stored, Bob's EPC is XYZ
            // and Dora's user group 7 does not exist. Eve is valid, but Anna plus Carl already use
            // the licence's 2 tags, so she is expected to hit MaxTagCountReached; this depends on
            // Carl coming before Eve.
            File.WriteAllLines(file, new[] { "Anna;30340009;E2009999;1", "Bob;XYZ;E2002222;1", "Dora;30340004;E2004444;7", "Carl;30340003;E2003333;1", "Eve;30340005;E2005555;1" });

            var (valid, invalid) = await app.CheckImportTagUserGroupTask(file, false);

            Assert.Equal(new[] { "Carl" }, valid.Select(c => c.Name));
            // The invalid list keeps the file's order, and each row is expected to carry only its
            // own error flag.
            Assert.Equal(new[] { ("Anna", true, false, false, false), ("Bob", false, true, false, false), ("Dora", false, false, true, false), ("Eve", false, false, false, true) },
                invalid.Select(c => (c.Name, c.NameNotUnique, c.EPCHasError, c.IdUserGroupHasError, c.MaxTagCountReached)));
        }

        [Fact]
        public async Task TagUserGroups_WithoutLicenceNothingIsImportedAndEachRowIsMarkedMaxTagCountReached()
        {
            var app = await AccessManager(false);
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "Anna;30340001;E2001111;1", "Bob;30340002;E2002222;1" });

            var (valid, invalid) = await app.CheckImportTagUserGroupTask(file, false);
            await app.ImportTagUserGroupTask(valid, false);
            // The export overwrites the import file itself, so the empty read below shows the
            // table stayed empty.
            await app.ExportTagUserGroupTask(file, false);

            Assert.Empty(valid);
            Assert.Equal(new[] { ("Anna", false, false, true), ("Bob", false, false, true) }, invalid.Select(c => (c.Name, c.EPCHasError, c.IdUserGroupHasError, c.MaxTagCountReached)));
            Assert.Empty(File.ReadAllLines(file));
        }
    }
}
