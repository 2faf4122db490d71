using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The HSM and authenticate tabs' commands against the simulated reader.</summary>
    [Collection("Reader")]
    public class CryptoTabTests
    {
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        private const string Plaintext = "00112233445566778899AABBCCDDEEFF";
        private readonly ReaderFixture _fixture;

        public CryptoTabTests(ReaderFixture fixture) => _fixture = fixture;

        private TabHSMViewModel NewTab()
        {
            var eventAggregator = new EventAggregator();
            return new TabHSMViewModel(eventAggregator, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
        }

        private static async Task Run(TabHSMViewModel tab, Action action)
        {
            action();
            for (var i = 0; tab.IsBusy && i < 500; i++)
                await Task.Delay(10);
            Assert.False(tab.IsBusy);
        }

        [Fact]
        public async Task HSMEncrypt_ShowsThePlaintextEncryptedWithTheKeyOfTheChosenIndex()
        {
            _fixture.Fresh().Values["HSMAESKey2"] = Key;
            var tab = NewTab();
            tab.HSMKeyIndex = 2;
            tab.AESMode = AESModeClass.AESModeECB;
            tab.PlaintextAsString = Plaintext;

            await Run(tab, tab.HSMEncrypt);

            using var aes = Aes.Create();
            aes.Key = Key;
            var expected = aes.EncryptEcb(Convert.FromHexString(Plaintext), PaddingMode.None);
            Assert.Equal(string.Join(" ", expected.Select(b => b.ToString("X2"))), tab.CiphertextAsString);
            Assert.Equal(Effects.GlowBehavior.GlowState.OK, tab.HSMEncryptGlowState);
        }

        [Fact]
        public async Task HSMEncrypt_WithoutAKeyAtTheIndexShowsNoCiphertext()
        {
            _fixture.Fresh();
            var tab = NewTab();
            tab.PlaintextAsString = Plaintext;
            tab.CiphertextAsString = "FF";

            await Run(tab, tab.HSMEncrypt);

            Assert.Null(tab.CiphertextAsString);
            Assert.Equal(Effects.GlowBehavior.GlowState.Error, tab.HSMEncryptGlowState);
        }
        [Fact]
        public async Task GetTIDAsDiversificationData_TakesTheWholeTIDOfTheSelectedTag()
        {
            _fixture.Fresh().Field.Add(new SimulatedTag(new ushort[] { 0x3034, 0x0001 }, tid: new ushort[] { 0xE280, 0x1100, 0x2233 }));
            var eventAggregator = new EventAggregator();
            var tab = new TabAuthenticateViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
            tab.ReadDataUntilEndOfBankAny();
            for (var i = 0; tab.IsBusy && i < 500; i++)
                await Task.Delay(10);
            tab.Tag = tab.Tags.Single();

            tab.GetTIDAsDiversificationData();
            for (var i = 0; tab.GetTIDAsDiversificationDataGlowState == Effects.GlowBehavior.GlowState.None && i < 500; i++)
                await Task.Delay(10);

            Assert.Equal("E28011002233", tab.DiversificationDataAsString);
        }
    }
}
