/*
 * Tests the Gen2 test tab's read, write, EPC, tag info, kill and lock commands against tags placed
 * in the fixture's field. Each test starts from Fresh(), adds tags, builds a new tab and runs its
 * actions through Run, which waits until the tab is no longer busy. TabWithSelectedTag first
 * inventories the field with SyncGetEPCs and selects one tag by EPC, so the Specific commands
 * address that tag. The assertions check the tab's tag list and glow states, and also look
 * directly at the tags' memory banks or at the field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The Gen2 test tab's commands against the simulated reader.</summary>
    [Collection("Reader")]
    public class Gen2TabTests
    {
        /// <summary>
        /// The two EPCs differ only in their last word, so a command addressed by EPC has to pick
        /// exactly one of them.
        /// </summary>
        private static readonly ushort[] EPC1 = { 0x3034, 0x0001 };
        private static readonly ushort[] EPC2 = { 0x3034, 0x0002 };
        private readonly ReaderFixture _fixture;

        public Gen2TabTests(ReaderFixture fixture) => _fixture = fixture;

        private TabTestGen2FunctionsViewModel NewTab()
        {
            var eventAggregator = new EventAggregator();
            return new TabTestGen2FunctionsViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), _fixture.GlobalReader);
        }

        /// <summary>Runs an action of the tab (async void) and waits until the tab is no longer busy.</summary>
        private static async Task Run(TabTestGen2FunctionsViewModel tab, Action action)
        {
            action();
            // This gives up after 500 polls of 10 ms, and the assert then fails rather than
            // letting a stuck action hang the test.
            for (var i = 0; tab.IsBusy && i < 500; i++)
                await Task.Delay(10);
            Assert.False(tab.IsBusy);
        }

        private async Task<TabTestGen2FunctionsViewModel> TabWithSelectedTag(ushort[] epc)
        {
            var tab = NewTab();
            await Run(tab, tab.SyncGetEPCs);
            // The CEPC is built from the reversed words and compared with each inventoried tag;
            // Single throws if no tag or more than one tag matches.
            tab.Tag = tab.Tags.Single(t => t.EPC.Compare(new CEPC(epc.Reverse().ToArray())));
            return tab;
        }

        [Fact]
        public async Task ReadDataAny_ListsEveryTagWithTheWordsReadFromTheChosenAddress()
        {
            _fixture.Fresh().Field.AddRange(new[]
            {
                new SimulatedTag(EPC1, user: new ushort[] { 1, 2, 3, 4 }),
                new SimulatedTag(EPC2, user: new ushort[] { 5, 6, 7, 8 }),
            });
            var tab = NewTab();
            // This reads 2 words from word address 1 of the user bank, so tag one is expected to
            // give 2,3 and tag two 6,7.
            tab.MemoryBankRead = MemoryBankClass.MemoryBankUser;
            tab.MemoryAddressReadAsString = "1";
            tab.WordCount = 2;

            await Run(tab, tab.ReadDataAny);

            Assert.Equal(new[] { "2,3", "6,7" }, tab.Tags.Select(t => string.Join(",", t.Data.Select(d => d.Value))));
            // Every tag's first data entry carries the start address 1.
            Assert.All(tab.Tags, t => Assert.Equal(1u, t.Data[0].Address));
            Assert.Equal(Effects.GlowBehavior.GlowState.OK, tab.ReadDataAnyGlowState);
        }

        [Fact]
        public async Task ReadDataSpecific_AndUntilEndOfBank_TwoTagsWithTheSelectedEPCAreBothListedWithTheirDataAndMarkedAsMultiple()
        {
            // Both tags share EPC1, so a Specific command addressed by that EPC is answered by
            // both, and each is expected to be flagged MultipleTag.
            _fixture.Fresh().Field.AddRange(new[]
            {
                new SimulatedTag(EPC1, user: new ushort[] { 1, 2 }),
                new SimulatedTag(EPC1, user: new ushort[] { 3, 4 }),
            });
            var tab = NewTab();
            await Run(tab, tab.SyncGetEPCs);
            tab.Tag = tab.Tags.First();
            tab.MemoryBankRead = MemoryBankClass.MemoryBankUser;

            await Run(tab, tab.ReadDataUntilEndOfBankSpecific);
            var untilEndOfBank = tab.Tags.Select(t => (string.Join(",", t.Data.Select(d => d.Value)), t.MultipleTag)).ToList();
            tab.Tag = tab.Tags.First();
            // One word from the default start address gives each tag's first user word, 1 and 3.
            tab.WordCount = 1;
            await Run(tab, tab.ReadDataSpecific);

            Assert.Equal(new[] { ("1,2", true), ("3,4", true) }, untilEndOfBank);
            Assert.Equal(new[] { ("1", true), ("3", true) }, tab.Tags.Select(t => (string.Join(",", t.Data.Select(d => d.Value)), t.MultipleTag)));
        }

        [Fact]
        public async Task WriteDataSpecific_WritesTheSelectedTagOnly()
        {
            var tag1 = new SimulatedTag(EPC1);
            var tag2 = new SimulatedTag(EPC2);
            _fixture.Fresh().Field.AddRange(new[] { tag1, tag2 });
            var tab = await TabWithSelectedTag(EPC2);
            tab.MemoryBankWrite = MemoryBankClass.MemoryBankUser;
            // The hex text CAFEBEEF becomes two words written from word address 4, so the test
            // checks words 4 and 5 of tag2.
            tab.MemoryAddressWriteAsString = "4";
            tab.DataAsString = "CAFEBEEF";

            await Run(tab, tab.WriteDataSpecific);

            Assert.Equal(new ushort[] { 0xCAFE, 0xBEEF }, tag2.Banks[tTagMemoryBank.USER].Skip(4).Take(2));
            // The unselected tag's user bank must stay all zero.
            Assert.All(tag1.Banks[tTagMemoryBank.USER], w => Assert.Equal(0, w));
            Assert.Equal(Effects.GlowBehavior.GlowState.OK, tab.WriteDataSpecificGlowState);
        }

        [Fact]
        public async Task WriteEPCWithAutoIncrement_WritesTheEPCAsEnteredAndCountsTheNextEPCUp()
        {
            var tag = new SimulatedTag(EPC1);
            _fixture.Fresh().Field.Add(tag);
            var tab = await TabWithSelectedTag(EPC1);
            // With AutoIncrement the tab writes the EPC as entered and then counts it up: FFFF + 1
            // wraps to 0000 and carries into the word before, giving E20011120000.
            tab.NewEPCAsString = "E2001111FFFF";
            tab.AutoIncrement = true;

            await Run(tab, tab.WriteEPCSpecific);
            await Run(tab, tab.SyncGetEPCs);

            Assert.Equal(Effects.GlowBehavior.GlowState.OK, tab.WriteEPCSpecificGlowState);
            Assert.Equal(new ushort[] { 0xE200, 0x1111, 0xFFFF }, tag.EPC);
            // The formatted EPC shows four hex digits per word, separated by spaces.
            Assert.Equal("E200 1111 FFFF", Assert.Single(tab.Tags).EPCAsFormattedString);
            Assert.Equal("E20011120000", tab.NewEPCAsString);
        }

        [Fact]
        public async Task TagInfo_NamesTheManufacturerFromTheTID_AlsoWithTheXTIDSecurityAndFileFlags_OrShowsItsCodeWhenUnknown()
        {
            ushort[] epc3 = { 0x3034, 0x0003 };
            // Tag 1's TID is expected to name a known manufacturer and type. Tag 3's TID has more
            // bits set in its first word and is still expected to name one. Tag 2's TID is
            // expected to fall back to showing its code.
            _fixture.Fresh().Field.AddRange(new[]
            {
                new SimulatedTag(EPC1, tid: new ushort[] { 0xE280, 0x1100 }),
                new SimulatedTag(EPC2, tid: new ushort[] { 0xE2FF, 0xF123 }),
                new SimulatedTag(epc3, tid: new ushort[] { 0xE2E0, 0x6F92 }),
            });
            var tab = await TabWithSelectedTag(EPC1);
            await Run(tab, tab.TagInfo);
            // The tag objects are kept as each TagInfo finishes, because the next selection
            // changes tab.Tag before the assertions run.
            var known = tab.Tag;
            tab.Tag = tab.Tags.Single(t => t.EPC.Compare(new CEPC(epc3.Reverse().ToArray())));
            await Run(tab, tab.TagInfo);
            var flagged = tab.Tag;
            tab.Tag = tab.Tags.Single(t => t.EPC.Compare(new CEPC(EPC2.Reverse().ToArray())));
            await Run(tab, tab.TagInfo);

            Assert.Equal("Impinj", known.TagManufacturer);
            Assert.Equal("Monza 4D", known.TagType);
            Assert.Equal("NXP", flagged.TagManufacturer);
            // An unknown manufacturer is shown as the resource text followed by its code in hex,
            // 0xFFF for tag 2.
            Assert.Equal($"{Properties.Resources.UnknownManufacturer} (0xFFF)", tab.Tag.TagManufacturer);
        }

        [Fact]
        public async Task KillSpecific_RemovesTheTagOnlyWithItsKillPassword()
        {
            var tag = new SimulatedTag(EPC1);
            // Word 1 of the reserved bank holds the kill password, set here to 0x1234.
            tag.Banks[tTagMemoryBank.reserved][1] = 0x1234;
            var reader = _fixture.Fresh();
            reader.Field.Add(tag);
            var tab = await TabWithSelectedTag(EPC1);

            // The first kill uses the tab's default password, which does not match, so the tag
            // must stay in the field.
            await Run(tab, tab.KillSpecific);
            Assert.Contains(tag, reader.Field);

            tab.PasswordAsString = "1234";
            await Run(tab, tab.KillSpecific);
            Assert.DoesNotContain(tag, reader.Field);
        }

        [Fact]
        public async Task LockSpecific_APermalockedUserBankStaysUnwritableAndLocked()
        {
            var tag = new SimulatedTag(EPC1);
            _fixture.Fresh().Field.Add(tag);
            var tab = await TabWithSelectedTag(EPC1);
            tab.MemoryBankWrite = MemoryBankClass.MemoryBankUser;
            tab.MemoryAddressWriteAsString = "0";
            tab.DataAsString = "CAFE";

            // The user bank is permalocked as not writable. Under Gen2 a permalock cannot be
            // undone, so the later switch back to Writeable must fail, and both writes of CAFE
            // must leave word 0 at zero.
            tab.LockUserMemoryBank = LockUserMemoryBankClass.NotWriteablePermalock;
            await Run(tab, tab.LockSpecific);
            await Run(tab, tab.WriteDataSpecific);
            tab.LockUserMemoryBank = LockUserMemoryBankClass.Writeable;
            await Run(tab, tab.LockSpecific);
            await Run(tab, tab.WriteDataSpecific);

            Assert.Equal(0, tag.Banks[tTagMemoryBank.USER][0]);
        }
    }
}
