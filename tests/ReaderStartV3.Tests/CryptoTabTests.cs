/*
 * Tests the HSM and authenticate tabs' commands against the fixture's reader and the tags placed
 * in its field. The tab actions return while their work is still running, so the tests poll IsBusy
 * or a glow state every 10 ms, up to 500 times (about 5 s), before asserting. The HSM tests check
 * that a public certificate is replaced only with the matching private key, and that encryption
 * with no key at the index gives no ciphertext. The authenticate tests read a tag's TID and take a
 * TAM1 key through being written, activated, locked and used. The steps whose tab tasks need WPF
 * are sent directly through ReaderFunctions.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Caliburn.Micro;
using ReaderFunctionsClass;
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
        /// <summary>
        /// A 16-byte AES key with the bytes 1 to 16; it is written into the tag and later used to
        /// decrypt the tag's answer.
        /// </summary>
        private static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        /// <summary>
        /// 32 bytes of plaintext, written as 64 hex characters.
        /// </summary>
        private const string Plaintext = "00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF";
        private readonly ReaderFixture _fixture;

        public CryptoTabTests(ReaderFixture fixture) => _fixture = fixture;

        private TabHSMViewModel NewTab()
        {
            var eventAggregator = new EventAggregator();
            return new TabHSMViewModel(eventAggregator, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
        }

        /// <summary>
        /// If the tab is still busy after 500 polls of 10 ms, the assert fails, so a hung action
        /// shows up as a failed test rather than a stuck one.
        /// </summary>
        private static async Task Run(TabHSMViewModel tab, Action action)
        {
            action();
            for (var i = 0; tab.IsBusy && i < 500; i++)
                await Task.Delay(10);
            Assert.False(tab.IsBusy);
        }

        [Fact]
        public async Task HSMSetPublicCertificate_TakesTheNewCertificateOnlyWithThePrivateKeyOfTheStoredOne()
        {
            var reader = _fixture.Fresh();
            // A new P-256 key pair, exported as PKCS#8 and SubjectPublicKeyInfo PEM into temp
            // files that the tab reads by path; the finally block deletes the files.
            using var newKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var factoryPrivate = Path.GetTempFileName();
            var newPrivate = Path.GetTempFileName();
            var newPublic = Path.GetTempFileName();
            File.WriteAllText(factoryPrivate, reader.HSMFactoryPrivateCertificate);
            File.WriteAllText(newPrivate, newKey.ExportPkcs8PrivateKeyPem());
            File.WriteAllText(newPublic, newKey.ExportSubjectPublicKeyInfoPem());
            try
            {
                var tab = NewTab();
                tab.NewPublicCertificate = newPublic;

                // The first attempt signs with the new private key instead of the stored one's, so
                // it is expected to glow Error.
                tab.OldPrivateCertificate = newPrivate;
                await Run(tab, tab.HSMSetPublicCertificate);
                var withAnotherKey = tab.HSMSetPublicCertificateGlowState;
                // The factory private key matches the certificate the reader holds at the start,
                // so this replacement is expected to succeed.
                tab.OldPrivateCertificate = factoryPrivate;
                await Run(tab, tab.HSMSetPublicCertificate);
                var withTheFactoryKey = tab.HSMSetPublicCertificateGlowState;
                // This repeats the call with the factory key after the stored certificate is now
                // the new one, so it is expected to fail again; the success above really replaced
                // the certificate.
                await Run(tab, tab.HSMSetPublicCertificate);

                Assert.Equal(Effects.GlowBehavior.GlowState.Error, withAnotherKey);
                Assert.Equal(Effects.GlowBehavior.GlowState.OK, withTheFactoryKey);
                Assert.Equal(Effects.GlowBehavior.GlowState.Error, tab.HSMSetPublicCertificateGlowState);
            }
            finally
            {
                File.Delete(factoryPrivate);
                File.Delete(newPrivate);
                File.Delete(newPublic);
            }
        }

        [Fact]
        public async Task HSMEncrypt_WithoutAKeyAtTheIndexShowsNoCiphertext()
        {
            _fixture.Fresh();
            var tab = NewTab();
            tab.PlaintextAsString = Plaintext;
            // The ciphertext is preset to "FF", so the null afterwards shows the tab cleared it
            // when encryption failed.
            tab.CiphertextAsString = "FF";

            await Run(tab, tab.HSMEncrypt);

            Assert.Null(tab.CiphertextAsString);
            Assert.Equal(Effects.GlowBehavior.GlowState.Error, tab.HSMEncryptGlowState);
        }
        [Fact]
        public async Task GetTIDAsDiversificationData_TakesTheWholeTIDOfTheSelectedTag()
        {
            // A single tag with three TID words; the diversification data is expected to be all
            // three as hex, E28011002233, not only a prefix.
            _fixture.Fresh().Field.Add(new SimulatedTag(new ushort[] { 0x3034, 0x0001 }, tid: new ushort[] { 0xE280, 0x1100, 0x2233 }));
            var eventAggregator = new EventAggregator();
            var tab = new TabAuthenticateViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
            // The inventory read fills tab.Tags; Single below fails unless exactly one tag was
            // found.
            tab.ReadDataUntilEndOfBankAny();
            for (var i = 0; tab.IsBusy && i < 500; i++)
                await Task.Delay(10);
            tab.Tag = tab.Tags.Single();

            tab.GetTIDAsDiversificationData();
            // This polls the glow state instead of IsBusy and ends once it leaves None.
            for (var i = 0; tab.GetTIDAsDiversificationDataGlowState == Effects.GlowBehavior.GlowState.None && i < 500; i++)
                await Task.Delay(10);

            Assert.Equal("E28011002233", tab.DiversificationDataAsString);
        }

        [Fact]
        public async Task AuthenticateTAM1_AKeyTheTabWroteIntoTheTagAnswersOnceActivated_AndIsThenLocked()
        {
            var words = new ushort[] { 0x3034, 0x0001 };
            // The CEPC is built from the EPC words in reverse order, the same way the Gen2 tests
            // build it to match tab tags.
            var epc = new CEPC(words.Reverse().ToArray());
            // The 256 zero words of user memory are where the key and its activation word get
            // written.
            _fixture.Fresh().Field.Add(new SimulatedTag(words, user: new ushort[256]));
            var eventAggregator = new EventAggregator();
            var tab = new TabAuthenticateViewModel(eventAggregator, null, new ApplicationSettings(eventAggregator), new OEMSettings(eventAggregator), _fixture.GlobalReader);
            tab.ReadDataUntilEndOfBankAny();
            await ReaderFixture.Until(() => !tab.IsBusy && tab.Tags.Count == 1);
            tab.Tag = tab.Tags.Single();
            tab.KeyID = 1;
            // The tab writes the key with id 1. The message built below is 12 bytes: 0x00, the key
            // id 1 and a 10-byte random challenge.
            tab.AESKeyAsString = Convert.ToHexString(Key);
            // AuthenticateSpecificTAM1Task's message (0x00, key id, challenge); the task itself holds WPF types
            var message = new byte[] { 0x00, 1 }.Concat(RandomNumberGenerator.GetBytes(10)).ToArray();

            // Authenticating after the key is written but before it is activated is expected to
            // fail with ERROR_NOT_SUPPORTED.
            tab.SetNXPUCODEAESKey();
            await ReaderFixture.Until(() => tab.SetNXPUCODEAESKeyGlowState == Effects.GlowBehavior.GlowState.OK);
            var notActivated = await ReaderFunctions.SyncAuthenticateSpecificTask(epc, 0, 0, 96, message);
            // ActivateNXPUCODEAESKeyTask (its dialogs hold WPF types): the key read back, then 0xE200 at 200 + 16 * key id
            var readBack = await ReaderFunctions.SyncReadDataSpecificTask(epc, 0, tTagMemoryBank.USER, 192 + 16, 8, false);
            // For key id 1 the key sits in user words 192 + 16 = 208 to 215 and the activation
            // word at 200 + 16 = 216; each word is split high byte first, so the 8 words compare
            // with the 16 key bytes.
            Assert.Equal(Key, readBack.ResultData.EPCList.Single().rguwData.SelectMany(c => new[] { (byte)(c >> 8), (byte)c }));
            await ReaderFunctions.SyncWriteDataSpecificTask(epc, 0, tTagMemoryBank.USER, 200 + 16, new ushort[] { 0xE200 });
            // a second Activate's read ("Key already activated"), and Set key's write
            var readAgain = await ReaderFunctions.SyncReadDataSpecificTask(epc, 0, tTagMemoryBank.USER, 192 + 16, 8, false);
            // After activation, both reading and overwriting the key words are expected to give
            // ERROR_MEMORY_LOCKED.
            var overwrite = await ReaderFunctions.SyncWriteDataSpecificTask(epc, 0, tTagMemoryBank.USER, 192 + 16, new ushort[8]);
            var activated = await ReaderFunctions.SyncAuthenticateSpecificTask(epc, 0, 0, 96, message);

            Assert.Equal(tTagErrorCode.ERROR_NOT_SUPPORTED, notActivated.ResultData.EPCList.Single().enTagErrorCode);
            Assert.Equal(tTagErrorCode.ERROR_MEMORY_LOCKED, readAgain.ResultData.EPCList.Single().enTagErrorCode);
            Assert.Equal(tTagErrorCode.ERROR_MEMORY_LOCKED, overwrite.ResultData.EPCList.Single().enTagErrorCode);
            using var aes = Aes.Create();
            aes.Key = Key;
            // The tag's answer is decrypted with AES-ECB and no padding; after its first 6 bytes,
            // the remaining 10 must equal the challenge, which is the message without its 2-byte
            // header.
            Assert.Equal(message.Skip(2), aes.DecryptEcb(activated.ResultData.EPCList.Single().stGen2V2Message.rgubMessage, PaddingMode.None).Skip(6));
        }
    }
}
