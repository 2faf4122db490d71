// Stands in for the RRU4DotNet driver and the reader device behind it: inventories and tag commands, run on the
// simulated tags in the reader's field (Any: every tag; Specific: the tag with the EPC; none there: NOTAG).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace RRU4DotNet
{
    public partial class CRRU4
    {
        private string _runningASync;
        private SimulatedTag _openTag;
        private ushort _handle;
        private readonly List<SimulatedTag> _inventoried = new List<SimulatedTag>();

        #region Inventories

        public tReaderErrorCode SyncGetEPCs() => Command(nameof(SyncGetEPCs), () => Tags(Field, null));
        public tReaderErrorCode SyncBulkGetEPCs(ushort time) => Command(nameof(SyncBulkGetEPCs), () => Tags(Field, null));
        public tReaderErrorCode DirectBulkGetEPCs(ushort timeToRead) => Command(nameof(DirectBulkGetEPCs), () => Tags(Field, null));
        /// <summary>The port byte holds the port (low nibble) and the antenna property (high nibble); 0 in either means any.</summary>
        public tReaderErrorCode SyncRSSILedBarSpecific(CEPC epc, tRSSILedBarControlFlag flag, byte port) => Command(nameof(SyncRSSILedBarSpecific), () =>
            Tags(Specific(epc).Where(c => (port & 0x0F) is 0 || (port & 0x0F) == (c.Port & 0x0F)).Where(c => (port & 0xF0) is 0 || (port & 0xF0) == (c.Port & 0xF0)), null));
        /// <summary>Starts an inventory round: every tag in the field is not inventoried again.</summary>
        public tReaderErrorCode StartInventory() => Command(nameof(StartInventory), () => { _inventoried.Clear(); return A(Field.Count > 0 ? OK : tResultFlag.NOTAG); });
        public tReaderErrorCode ASyncGetTagRate() => Command(nameof(ASyncGetTagRate), () => A(OK, (ushort)Field.Count));

        public tReaderErrorCode ASyncGetEPCs() => ASync(nameof(ASyncGetEPCs), null);
        public tReaderErrorCode ASyncReadDataAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => ASync(nameof(ASyncReadDataAny), t => ReadEntry(t, memoryBank, pointer, wordCount));
        public tReaderErrorCode ASyncReadDataUntilEndOfBankAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => ASync(nameof(ASyncReadDataUntilEndOfBankAny), t => ReadEntry(t, memoryBank, pointer, 0));
        public tReaderErrorCode ASyncMultiReadDataAny(uint password, tMultiReadDataCall[] calls) => ASync(nameof(ASyncMultiReadDataAny), t => MultiReadEntry(t, calls));
        public tReaderErrorCode ASyncReadAndAuthenticateAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message)
            => ASync(nameof(ASyncReadAndAuthenticateAny), t => ReadAndAuthenticate(t, memoryBank, pointer, wordCount, message));

        public tReaderErrorCode ASyncGetRawEPCs() => Command(nameof(ASyncGetRawEPCs), () =>
        {
            _runningASync = nameof(ASyncGetRawEPCs);
            Send(_runningASync, OK, tStartStopHeartbeatFlag.START);
            if (Field.Count > 0) Send(_runningASync + ".ASync", ExtendedResultFlag, Field.Select(t => Entry(t, null, tTagErrorCode.NOERROR)).ToArray());
            return null;
        });

        /// <summary>Stops the running asynchronous command: its start/stop handler gets STOP.</summary>
        public tReaderErrorCode ASyncStopCommand() => Command(nameof(ASyncStopCommand), () =>
        {
            if (_runningASync != null) Send(_runningASync, OK, tStartStopHeartbeatFlag.STOP);
            _runningASync = null;
            return A(OK);
        });

        /// <summary>Starts an asynchronous command: START, then the tags in the field as coming, until ASyncStopCommand.</summary>
        private tReaderErrorCode ASync(string name, Func<SimulatedTag, tEPCListEntry> entry) => Command(name, () =>
        {
            _runningASync = name;
            Send(name, OK, tStartStopHeartbeatFlag.START);
            if (Field.Count > 0) Send(name + ".ASync", tComingGoingFlag.EPC_COMING, ExtendedResultFlag, Field.Select(t => entry?.Invoke(t) ?? Entry(t, null, tTagErrorCode.NOERROR)).ToArray());
            return null;
        });

        #endregion

        #region Tag memory

        public tReaderErrorCode SyncReadDataAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => Command(nameof(SyncReadDataAny), () => Tags(Field, t => ReadEntry(t, memoryBank, pointer, wordCount)));
        public tReaderErrorCode SyncReadDataSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => Command(nameof(SyncReadDataSpecific), () => Tags(Specific(epc), t => ReadEntry(t, memoryBank, pointer, wordCount)));
        public tReaderErrorCode SyncReadDataUntilEndOfBankAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => Command(nameof(SyncReadDataUntilEndOfBankAny), () => Tags(Field, t => ReadEntry(t, memoryBank, pointer, 0)));
        public tReaderErrorCode SyncReadDataUntilEndOfBankSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => Command(nameof(SyncReadDataUntilEndOfBankSpecific), () => Tags(Specific(epc), t => ReadEntry(t, memoryBank, pointer, 0)));
        public tReaderErrorCode SyncMultiReadDataAny(uint password, tMultiReadDataCall[] calls) => Command(nameof(SyncMultiReadDataAny), () => Tags(Field, t => MultiReadEntry(t, calls)));
        public tReaderErrorCode SyncMultiReadDataSpecific(CEPC epc, uint password, tMultiReadDataCall[] calls) => Command(nameof(SyncMultiReadDataSpecific), () => Tags(Specific(epc), t => MultiReadEntry(t, calls)));
        public tReaderErrorCode SyncWriteDataAny(uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data) => Command(nameof(SyncWriteDataAny), () => Tags(Field, t => Entry(t, null, Write(t, password, memoryBank, pointer, data, null))));
        public tReaderErrorCode SyncWriteDataSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data) => Command(nameof(SyncWriteDataSpecific), () => Tags(Specific(epc), t => Entry(t, null, Write(t, password, memoryBank, pointer, data, null))));
        public tReaderErrorCode SyncWriteMaskedDataAny(uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data, ushort[] mask) => Command(nameof(SyncWriteMaskedDataAny), () => Tags(Field, t => Entry(t, null, Write(t, password, memoryBank, pointer, data, mask))));
        public tReaderErrorCode SyncWriteMaskedDataSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data, ushort[] mask) => Command(nameof(SyncWriteMaskedDataSpecific), () => Tags(Specific(epc), t => Entry(t, null, Write(t, password, memoryBank, pointer, data, mask))));
        public tReaderErrorCode SyncReadAfterWriteAny(uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data) => Command(nameof(SyncReadAfterWriteAny), () => Tags(Field, t => WriteRead(t, password, memoryBank, pointer, data)));
        public tReaderErrorCode SyncReadAfterWriteSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, ushort[] data) => Command(nameof(SyncReadAfterWriteSpecific), () => Tags(Specific(epc), t => WriteRead(t, password, memoryBank, pointer, data)));

        /// <summary>Writes a new EPC (and its length into the PC word) into the only tag in the field.</summary>
        public tReaderErrorCode SyncWriteEPCToSingleTag(CEPC epc, uint password) => Command(nameof(SyncWriteEPCToSingleTag), () =>
            Field.Count > 1 ? A(tResultFlag.MORETHANONETAGINFIELD, ExtendedResultFlag, Array.Empty<tEPCListEntry>()) : Tags(Field, t => WriteEPC(t, password, epc)));
        public tReaderErrorCode SyncWriteEPCSpecific(CEPC epc, uint password, CEPC newEPC) => Command(nameof(SyncWriteEPCSpecific), () => Tags(Specific(epc), t => WriteEPC(t, password, newEPC)));

        #endregion

        #region Tag access: kill (removes the tag), lock and protection (access password), crypto (ISO/IEC 29167-10 TAM1/TAM2 with the tag's AES keys)

        /// <summary>
        /// recommissioningBits is ignored, and a matching kill always removes the tag. Under Gen2,
        /// nonzero recommissioning bits make the tag recommission itself instead of dying.
        /// </summary>
        public tReaderErrorCode SyncKillAny(uint password, byte recommissioningBits) => Command(nameof(SyncKillAny), () => Tags(Field, t => Kill(t, password)));
        public tReaderErrorCode SyncKillSpecific(CEPC epc, uint password, byte recommissioningBits) => Command(nameof(SyncKillSpecific), () => Tags(Specific(epc), t => Kill(t, password)));
        public tReaderErrorCode SyncLockAny(uint password, uint payload) => Command(nameof(SyncLockAny), () => Tags(Field, t => Lock(t, password, payload)));
        public tReaderErrorCode SyncLockSpecific(CEPC epc, uint password, uint payload) => Command(nameof(SyncLockSpecific), () => Tags(Specific(epc), t => Lock(t, password, payload)));
        /// <summary>
        /// Block permalock only compares the access password and changes nothing. A Gen2
        /// BlockPermalock with readLock set permanently locks the memory blocks its mask names.
        /// </summary>
        public tReaderErrorCode SyncBlockPermalockAny(uint password, byte readLock, tTagMemoryBank memoryBank, uint blockPointer, ushort[] mask) => Command(nameof(SyncBlockPermalockAny), () => Tags(Field, t => Access(t, password)));
        public tReaderErrorCode SyncBlockPermalockSpecific(CEPC epc, uint password, byte readLock, tTagMemoryBank memoryBank, uint blockPointer, ushort[] mask) => Command(nameof(SyncBlockPermalockSpecific), () => Tags(Specific(epc), t => Access(t, password)));
        public tReaderErrorCode SyncNXPG2XReadProtectAny(uint password) => Command(nameof(SyncNXPG2XReadProtectAny), () => Tags(Field, t => Access(t, password)));
        public tReaderErrorCode SyncNXPG2XReadProtectSpecific(CEPC epc, uint password) => Command(nameof(SyncNXPG2XReadProtectSpecific), () => Tags(Specific(epc), t => Access(t, password)));
        public tReaderErrorCode SyncNXPG2XResetReadProtectAny(uint password) => Command(nameof(SyncNXPG2XResetReadProtectAny), () => Tags(Field, t => Access(t, password)));
        public tReaderErrorCode SyncNXPG2XResetReadProtectSpecific(CEPC epc, uint password) => Command(nameof(SyncNXPG2XResetReadProtectSpecific), () => Tags(Specific(epc), t => Access(t, password)));
        /// <summary>
        /// Only the access password is compared, and the tag keeps its EPC, TID and User memory
        /// visible. A Gen2 Untraceable command would hide the parts it names.
        /// </summary>
        public tReaderErrorCode SyncUntraceableSpecific(CEPC epc, uint password, bool u, byte memoryBankEPC, byte memoryBankTID, bool memoryBankUser, byte range) => Command(nameof(SyncUntraceableSpecific), () => Tags(Specific(epc), t => Access(t, password)));
        /// <summary>
        /// csi and messageLength are ignored: every message is handled as ISO/IEC 29167-10, with
        /// the array's own length. In a Gen2 Authenticate, the CSI picks the crypto suite the tag
        /// must support.
        /// </summary>
        public tReaderErrorCode SyncAuthenticateAny(uint password, byte csi, ushort messageLength, byte[] message) => Command(nameof(SyncAuthenticateAny), () => Tags(Field, t => Authenticate(t, null, message)));
        public tReaderErrorCode SyncAuthenticateSpecific(CEPC epc, uint password, byte csi, ushort messageLength, byte[] message) => Command(nameof(SyncAuthenticateSpecific), () => Tags(Specific(epc), t => Authenticate(t, null, message)));
        public tReaderErrorCode SyncReadAndAuthenticateAny(uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message) => Command(nameof(SyncReadAndAuthenticateAny), () => Tags(Field, t => ReadAndAuthenticate(t, memoryBank, pointer, wordCount, message)));
        public tReaderErrorCode SyncReadAndAuthenticateSpecific(CEPC epc, uint password, tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message) => Command(nameof(SyncReadAndAuthenticateSpecific), () => Tags(Specific(epc), t => ReadAndAuthenticate(t, memoryBank, pointer, wordCount, message)));

        #endregion

        #region Single Gen2 commands on the opened tag

        public tReaderErrorCode OpenSpecificTag(CEPC epc) => Command(nameof(OpenSpecificTag), () => Open(Specific(epc).FirstOrDefault()));
        /// <summary>Opens the next tag of the inventory round not yet inventoried; when every tag was: NOTAG.</summary>
        public tReaderErrorCode OpenNoninventoriedTag(byte flag) => Command(nameof(OpenNoninventoriedTag), () =>
        {
            var tag = Field.FirstOrDefault(c => !_inventoried.Contains(c));
            if (tag != null) _inventoried.Add(tag);
            return Open(tag);
        });
        /// <summary>
        /// Select changes nothing here, and no later inventory or Open heeds it. Under Gen2, a
        /// Select sets the flags that decide which tags take part in later inventory rounds.
        /// </summary>
        public tReaderErrorCode TxGen2CommandSelect(byte target, byte action, tTagMemoryBank memoryBank, uint pointer, byte maskBitLength, byte[] mask) => Command(nameof(TxGen2CommandSelect), () => A(OK));
        /// <summary>
        /// The handle argument is not compared. A Gen2 tag answers ReqRN only when the command
        /// carries its current RN16 or handle.
        /// </summary>
        public tReaderErrorCode TxGen2CommandReqRN(ushort handle) => Command(nameof(TxGen2CommandReqRN), () => _openTag == null ? A(tResultFlag.NOTAG, (ushort)0) : A(OK, _handle = (ushort)Random.Shared.Next(1, 0x10000)));
        public tReaderErrorCode TxGen2CommandRead(ushort handle, tTagMemoryBank memoryBank, uint pointer, byte wordCount) => Command(nameof(TxGen2CommandRead), () =>
        {
            if (_openTag == null || handle != _handle) return A(tResultFlag.NOTAG, tTagErrorCode.NOERROR, handle, Array.Empty<ushort>());
            var error = Read(_openTag, memoryBank, pointer, wordCount, out var data);
            return A(OK, error, handle, data);
        });
        public tReaderErrorCode TxGen2CommandWrite(ushort handle, tTagMemoryBank memoryBank, uint pointer, ushort data) => Command(nameof(TxGen2CommandWrite), () => TxWrite(handle, memoryBank, pointer, new[] { data }));
        public tReaderErrorCode TxGen2CommandBlockWrite(ushort handle, tTagMemoryBank memoryBank, uint pointer, ushort[] data) => Command(nameof(TxGen2CommandBlockWrite), () => TxWrite(handle, memoryBank, pointer, data));
        /// <summary>The simulated tags know no custom commands: they stay silent.</summary>
        public tReaderErrorCode TxGen2CommandCustomCommand(byte txBitCount, byte[] txData, byte rxBitCount, byte flagRegister) => Command(nameof(TxGen2CommandCustomCommand), () => A(tResultFlag.NOTAG, NoBytes));

        private object[] Open(SimulatedTag tag)
        {
            _openTag = tag;
            // With the handle reset to 0, Read and Write with handle 0 reach the opened tag before
            // any ReqRN. A Gen2 tag accepts access commands only with the handle its ReqRN issued.
            _handle = 0;
            return Tags(tag == null ? Enumerable.Empty<SimulatedTag>() : new[] { tag }, null);
        }

        private object[] TxWrite(ushort handle, tTagMemoryBank memoryBank, uint pointer, ushort[] data) =>
            _openTag == null || handle != _handle ? A(tResultFlag.NOTAG, tTagErrorCode.NOERROR, handle) : A(OK, Write(_openTag, 0, memoryBank, pointer, data, null), handle);

        #endregion

        #region Helpers

        private IEnumerable<SimulatedTag> Specific(CEPC epc) => Field.Where(t => ToCEPC(t.EPC).Compare(epc));

        /// <summary>The driver's EPC of the words of a tag's memory (the driver takes them last word first).</summary>
        private static CEPC ToCEPC(ushort[] epc) => new CEPC(epc.Reverse().ToArray());

        /// <summary>The answer (result flag, extended result flag, one entry per tag) of a tag command.</summary>
        private object[] Tags(IEnumerable<SimulatedTag> tags, Func<SimulatedTag, tEPCListEntry> entry)
        {
            var entries = tags.ToList().Select(t => entry?.Invoke(t) ?? Entry(t, null, tTagErrorCode.NOERROR)).ToArray();
            return A(entries.Length > 0 ? OK : tResultFlag.NOTAG, ExtendedResultFlag, entries);
        }

        private tEPCListEntry Entry(SimulatedTag tag, ushort[] data, tTagErrorCode error) => new tEPCListEntry
        {
            pEPC = ToCEPC(tag.EPC),
            rguwData = data ?? Array.Empty<ushort>(),
            ubCountWords = (byte)(data?.Length ?? 0),
            enTagErrorCode = error,
            ubPort = tag.Port,
            ubRSSI = tag.RSSI,
            swRSSIdBmValue = (short)(tag.RSSI * 5 - 1280),
            uwTagPhase = tag.Phase,
            rguwPC = new[] { tag.PC },
            udwFrequency = V("Frequency", 865700u),
            uwReadCount = 1,
            udwTimestamp = (uint)(DateTime.UtcNow - _connectedAt).TotalMilliseconds,
        };

        /// <summary>Reads words of a bank; a word count of 0 reads to the end of the bank.</summary>
        private static tTagErrorCode Read(SimulatedTag tag, tTagMemoryBank bank, uint pointer, int wordCount, out ushort[] data)
        {
            // Reads check neither lock bits nor a password, so the kill and access passwords can
            // always be read. Under Gen2, a password field locked for read/write is readable only
            // in the secured state.
            var memory = tag.Banks[bank];
            var count = wordCount == 0 ? memory.Length - (int)Math.Min(pointer, memory.Length) : wordCount;
            var error = pointer + count > memory.Length ? tTagErrorCode.ERROR_MEMORY_OVERRUN
                : InActivatedKey(tag, bank, pointer, count) ? tTagErrorCode.ERROR_MEMORY_LOCKED : tTagErrorCode.NOERROR;
            data = error == tTagErrorCode.NOERROR ? memory.Skip((int)pointer).Take(count).ToArray() : Array.Empty<ushort>();
            return error;
        }

        /// <summary>Whether words of the USER bank touch an activated key (its words 192 + 16 * key id to 200 + 16 * key id).</summary>
        private static bool InActivatedKey(SimulatedTag tag, tTagMemoryBank bank, uint pointer, int count) => bank == tTagMemoryBank.USER
            && Enumerable.Range(0, 256).Any(id => pointer <= 200 + 16 * id && pointer + count > 192 + 16 * id && ActivatedKey(tag, (byte)id, out _));

        /// <summary>Writes words into a bank, where its lock bits allow (the access password secures the tag); with a mask only the mask's bits change.</summary>
        private static tTagErrorCode Write(SimulatedTag tag, uint password, tTagMemoryBank bank, uint pointer, ushort[] data, ushort[] mask)
        {
            var memory = tag.Banks[bank];
            data ??= Array.Empty<ushort>();
            if (pointer + data.Length > memory.Length) return tTagErrorCode.ERROR_MEMORY_OVERRUN;
            if (InActivatedKey(tag, bank, pointer, data.Length)) return tTagErrorCode.ERROR_MEMORY_LOCKED;
            var fields = bank == tTagMemoryBank.reserved ? Enumerable.Range((int)pointer, data.Length).Select(c => c < 2 ? 4 : 3).Distinct() : new[] { 3 - (int)bank };
            foreach (var lockBits in fields.Select(c => tag.Lock >> 2 * c & 3))
                if (lockBits == 3 || lockBits == 2 && password != tag.AccessPassword) return tTagErrorCode.ERROR_MEMORY_LOCKED;
            for (var i = 0; i < data.Length; i++)
            {
                var bits = mask == null || i >= mask.Length ? (ushort)0xFFFF : mask[i];
                memory[pointer + i] = (ushort)(memory[pointer + i] & ~bits | data[i] & bits);
            }
            return tTagErrorCode.NOERROR;
        }

        private tEPCListEntry ReadEntry(SimulatedTag tag, tTagMemoryBank bank, uint pointer, int wordCount)
        {
            var error = Read(tag, bank, pointer, wordCount, out var data);
            return Entry(tag, data, error);
        }

        private tEPCListEntry MultiReadEntry(SimulatedTag tag, tMultiReadDataCall[] calls)
        {
            var entry = Entry(tag, null, tTagErrorCode.NOERROR);
            entry.rgstMultiReadDataResult = (calls ?? Array.Empty<tMultiReadDataCall>()).Select(c =>
            {
                var error = Read(tag, c.enMemoryBank, c.udwPointer, c.ubWordCount, out var data);
                return new tMultiReadDataResult { enTagErrorCode = error, rguwData = data };
            }).ToArray();
            return entry;
        }

        private tEPCListEntry WriteRead(SimulatedTag tag, uint password, tTagMemoryBank bank, uint pointer, ushort[] data)
        {
            var error = Write(tag, password, bank, pointer, data, null);
            return error == tTagErrorCode.NOERROR ? ReadEntry(tag, bank, pointer, data?.Length ?? 0) : Entry(tag, null, error);
        }

        private tEPCListEntry WriteEPC(SimulatedTag tag, uint password, CEPC newEPC)
        {
            var epc = newEPC?.GetEPC().Reverse().ToArray() ?? Array.Empty<ushort>();
            var before = Entry(tag, null, tTagErrorCode.NOERROR);
            var error = Write(tag, password, tTagMemoryBank.EPC, 2, epc, null);
            if (error == tTagErrorCode.NOERROR) Write(tag, password, tTagMemoryBank.EPC, 1, new[] { (ushort)(epc.Length << 11) }, new ushort[] { 0xF800 });
            before.enTagErrorCode = error;
            return before;
        }

        /// <summary>Gen2 Lock: the payload's mask (bits 19-10) chooses the lock bits that take the action's value (bits 9-0); the bits of a
        /// permalocked field cannot change.</summary>
        private tEPCListEntry Lock(SimulatedTag tag, uint password, uint payload)
        {
            if (password != tag.AccessPassword) return Entry(tag, null, tTagErrorCode.ACCESS_DENIED);
            var mask = (int)(payload >> 10 & 0x3FF);
            var permalocked = tag.Lock & 0x155 | (tag.Lock & 0x155) << 1;
            if (((tag.Lock ^ payload) & mask & permalocked) != 0) return Entry(tag, null, tTagErrorCode.ERROR_MEMORY_LOCKED);
            tag.Lock = (ushort)(tag.Lock & ~mask | (int)payload & mask);
            return Entry(tag, null, tTagErrorCode.NOERROR);
        }

        /// <summary>ISO/IEC 29167-10 with the tag's AES key of the message's key id, activated in its USER memory (a key it
        /// lacks: ERROR_NOT_SUPPORTED). TAM1 (message: 0x00, key id, 10-byte challenge) answers AES-ECB(key, 0x96C5 | 4 random bytes |
        /// challenge). TAM2 (bit 5 of the first byte; then profile and block pointer, block count, protection mode) adds the profile's
        /// 64-bit blocks (profile 0: EPC, 1: TID, 2: User memory) and answers all of it in AES-CBC with a zero IV.</summary>
        private tEPCListEntry Authenticate(SimulatedTag tag, ushort[] data, byte[] message)
        {
            var entry = Entry(tag, data, tTagErrorCode.NOERROR);
            if (message == null || message.Length < 12 || (message[0] & 0x20) != 0 && message.Length < 15)
            {
                entry.enTagErrorCode = tTagErrorCode.OTHER;
                return entry;
            }
            if (!ActivatedKey(tag, message[1], out var key))
            {
                entry.enTagErrorCode = tTagErrorCode.ERROR_NOT_SUPPORTED;
                return entry;
            }
            var response = new byte[] { 0x96, 0xC5 }.Concat(RandomNumberGenerator.GetBytes(4)).Concat(message.Skip(2).Take(10)).ToArray();
            using var aes = Aes.Create();
            aes.Key = key;
            if ((message[0] & 0x20) == 0)
                response = aes.EncryptEcb(response, PaddingMode.None);
            else
            {
                var banks = new[] { tTagMemoryBank.EPC, tTagMemoryBank.TID, tTagMemoryBank.USER };
                var blocks = Array.Empty<ushort>();
                var error = message[12] >> 4 < banks.Length
                    ? Read(tag, banks[message[12] >> 4], (uint)((message[12] & 0x0F) << 8 | message[13]) * 4, ((message[14] >> 4) + 1) * 4, out blocks)
                    : tTagErrorCode.OTHER;
                if (error != tTagErrorCode.NOERROR)
                {
                    entry.enTagErrorCode = error;
                    return entry;
                }
                response = response.Concat(blocks.SelectMany(c => new[] { (byte)(c >> 8), (byte)c })).ToArray();
                response = aes.EncryptCbc(response.Concat(new byte[(16 - response.Length % 16) % 16]).ToArray(), new byte[16], PaddingMode.None);
            }
            entry.stGen2V2Message = new tGen2V2Message { udwMessageLength = (uint)response.Length * 8, rgubMessage = response };
            return entry;
        }

        /// <summary>A key written into USER words 192 + 16 * key id (8 words) whose word 200 + 16 * key id holds the activation 0xE200.</summary>
        private static bool ActivatedKey(SimulatedTag tag, byte keyId, out byte[] key)
        {
            var user = tag.Banks[tTagMemoryBank.USER];
            var at = 192 + 16 * keyId;
            key = user.Length > at + 8 && user[at + 8] == 0xE200 ? user.Skip(at).Take(8).SelectMany(c => new[] { (byte)(c >> 8), (byte)c }).ToArray() : null;
            return key != null;
        }

        private tEPCListEntry ReadAndAuthenticate(SimulatedTag tag, tTagMemoryBank bank, uint pointer, byte wordCount, byte[] message)
        {
            var error = Read(tag, bank, pointer, wordCount, out var data);
            return error == tTagErrorCode.NOERROR ? Authenticate(tag, data, message) : Entry(tag, null, error);
        }

        private tEPCListEntry Access(SimulatedTag tag, uint password) => Entry(tag, null, password == tag.AccessPassword ? tTagErrorCode.NOERROR : tTagErrorCode.ACCESS_DENIED);

        /// <summary>A tag with a kill password other than 0 dies when given it and leaves the field.</summary>
        private tEPCListEntry Kill(SimulatedTag tag, uint password)
        {
            var ok = tag.KillPassword != 0 && password == tag.KillPassword;
            if (ok) Field.Remove(tag);
            return Entry(tag, null, ok ? tTagErrorCode.NOERROR : tTagErrorCode.ACCESS_DENIED);
        }

        #endregion
    }
}
