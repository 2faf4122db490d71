/*
 * Wraps each reader command for tag read protection, kill, lock, plain and masked writes, and the
 * HSM operations (encrypt, decrypt, random data, challenge, authenticate, public certificate,
 * wrapping key) as an awaitable task that returns a ResultClass. Every method follows the same
 * sequence: take the lock for that operation within _timeout, pass its completion event to Reset,
 * run the blocking _reader call on the thread pool, and on NOERROR wait within _timeout for the
 * matching RRU4DotNetEventHandler event before reading the static Data field that goes with it.
 * The lock, event and data field are static state for one operation, so calls to the same
 * operation run one at a time while different operations can overlap. Timeout is set when either
 * wait runs out, and a reader error only fills ReaderErrorCode.
 */
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using System;
using System.Threading.Tasks;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
#region Tasks

        /// <summary>
        /// Forwards only the password, with no EPC, to the reader's ReadProtectAny command and
        /// returns its error code, timeout flag and, on success, the event data.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectAny>> SyncNXPG2XReadProtectAnyTask(uint password)
        {
            // The result is created before the lock is tried so that every exit path, including a
            // lock timeout, returns an object; any field not assigned later keeps whatever default
            // ResultClass gives it.
            ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectAny> result = new ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectAny>();
            // A false result means the lock was not taken within _timeout, so the try/finally is
            // skipped and Release is never called for a lock this call does not hold.
            if (await _syncNXPG2XReadProtectAnyLock.WaitAsync(_timeout))
            {
                // Reset is applied to the completion event before the command is sent, so its
                // effect on the event is in place before any completion for this command can be
                // signalled.
                try { Reset(RRU4DotNetEventHandler.EventSyncNXPG2XReadProtectAny);
                // Task.Run moves the blocking reader call off the caller's thread. Its return code
                // is the first of two outcomes, and the event awaited below is the second.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncNXPG2XReadProtectAny(password); });
                // Only NOERROR goes on to wait for the event. Any other code returns with Timeout
                // still false and ResultData unset, so callers must check ReaderErrorCode as well
                // as Timeout.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // This wait uses the same _timeout as the lock wait, so one call can take up
                    // to twice that plus the reader call. With a 2-second timeout, that is up to 2
                    // s for the lock, the call itself, then up to 2 s for the event.
                    if (await RRU4DotNetEventHandler.EventSyncNXPG2XReadProtectAny.WaitAsync(_timeout))
                    {
                        // The shared Data field is read while the lock is still held, so another
                        // call of the same operation cannot Reset and replace it before this value
                        // is taken.
                        result.ResultData = RRU4DotNetEventHandler.DataSyncNXPG2XReadProtectAny;
                    }
                    else
                    {
                        // Here ReaderErrorCode is NOERROR and Timeout is true: the command was
                        // accepted but its event never came. This sets it apart from the lock
                        // timeout below, where ReaderErrorCode is never assigned.
                        result.Timeout = true;
                    }
                }
                } finally { _syncNXPG2XReadProtectAnyLock.Release(); }
            }
            else
            {
                // Lock timeout: neither Reset nor the reader call happens, so the reader receives
                // no command from this call.
                result.Timeout = true;
            }
            // This is the single return point for all outcomes: lock timeout, reader error, event
            // timeout or data.
            return result;
        }

        /// <summary>
        /// Same flow as the Any variant, but the epc is passed unchanged to the reader together
        /// with the password, and the result type and event are the Specific ones.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectSpecific>> SyncNXPG2XReadProtectSpecificTask(CEPC epc, uint password)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectSpecific> result = new ResultClass<RRU4DotNetEventHandler.StructSyncNXPG2XReadProtectSpecific>();
            // Uses its own lock, so it can run at the same time as a ReadProtectAny call but not
            // alongside another ReadProtectSpecific call.
            if (await _syncNXPG2XReadProtectSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncNXPG2XReadProtectSpecific);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncNXPG2XReadProtectSpecific(epc, password); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncNXPG2XReadProtectSpecific.WaitAsync(_timeout))
                    {
                        // The data comes from the Specific event's field, which is separate from
                        // the one the Any variant reads.
                        result.ResultData = RRU4DotNetEventHandler.DataSyncNXPG2XReadProtectSpecific;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncNXPG2XReadProtectSpecificLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Sends the password and recommissioningBits to the reader's KillAny command. The byte is
        /// not checked here, so any value from 0 to 255 reaches the reader as given.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncKillAny>> SyncKillAnyTask(uint password, byte recommissioningBits)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncKillAny> result = new ResultClass<RRU4DotNetEventHandler.StructSyncKillAny>();
            if (await _syncKillAnyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncKillAny);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncKillAny(password, recommissioningBits); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // The kill result is taken only from the event. A NOERROR return code alone
                    // leaves ResultData unset if the event does not arrive within _timeout.
                    if (await RRU4DotNetEventHandler.EventSyncKillAny.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncKillAny;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncKillAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Combines the epc with the same password and recommissioningBits arguments as KillAny,
        /// serialised by its own lock.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncKillSpecific>> SyncKillSpecificTask(CEPC epc, uint password, byte recommissioningBits)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncKillSpecific> result = new ResultClass<RRU4DotNetEventHandler.StructSyncKillSpecific>();
            if (await _syncKillSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncKillSpecific);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncKillSpecific(epc, password, recommissioningBits); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncKillSpecific.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncKillSpecific;
                    }
                    else
                    {
                        // The command was accepted but no completion arrived, so ResultData stays
                        // unset and Timeout is the only sign.
                        result.Timeout = true;
                    }
                }
                } finally { _syncKillSpecificLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Passes the password and the uint payload unchanged to the reader's LockAny command. The
        /// payload is neither built nor validated in this method.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncLockAny>> SyncLockAnyTask(uint password, uint payload)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncLockAny> result = new ResultClass<RRU4DotNetEventHandler.StructSyncLockAny>();
            if (await _syncLockAnyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncLockAny);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncLockAny(password, payload); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncLockAny.WaitAsync(_timeout))
                    {
                        // The event data is handed back as read, with no copy step, unlike the HSM
                        // methods that return byte arrays.
                        result.ResultData = RRU4DotNetEventHandler.DataSyncLockAny;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncLockAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// The EPC-addressed form of the lock command: epc, password and payload go to the reader
        /// together under the LockSpecific lock.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncLockSpecific>> SyncLockSpecificTask(CEPC epc, uint password, uint payload)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncLockSpecific> result = new ResultClass<RRU4DotNetEventHandler.StructSyncLockSpecific>();
            if (await _syncLockSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncLockSpecific);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncLockSpecific(epc, password, payload); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncLockSpecific.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncLockSpecific;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncLockSpecificLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// The memory bank, word pointer, data and mask are forwarded to the reader as the same
        /// array instances the caller passed. This method does not check their lengths, so a caller
        /// that changes the arrays while the call runs changes what the reader receives.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataAny>> SyncWriteMaskedDataAnyTask(uint password, tTagMemoryBank memoryBank, uint wordPointer, ushort[] data, ushort[] mask)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataAny> result = new ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataAny>();
            if (await _syncWriteMaskedDataAnyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncWriteMaskedDataAny);
                // The lambda captures the arrays by reference. It runs on the thread pool after
                // this line starts, so their contents are read at that point, not when the method
                // was entered.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncWriteMaskedDataAny(password, memoryBank, wordPointer, data, mask); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncWriteMaskedDataAny.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncWriteMaskedDataAny;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncWriteMaskedDataAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Same as SyncWriteMaskedDataAnyTask with the epc added in front. It has its own lock and
        /// event, so masked writes to any tag and to a specific tag do not block each other.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataSpecific>> SyncWriteMaskedDataSpecificTask(CEPC epc, uint password, tTagMemoryBank memoryBank, uint wordPointer, ushort[] data, ushort[] mask)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataSpecific> result = new ResultClass<RRU4DotNetEventHandler.StructSyncWriteMaskedDataSpecific>();
            if (await _syncWriteMaskedDataSpecificLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncWriteMaskedDataSpecific);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncWriteMaskedDataSpecific(epc, password, memoryBank, wordPointer, data, mask); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSyncWriteMaskedDataSpecific.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncWriteMaskedDataSpecific;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncWriteMaskedDataSpecificLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// A plain write: the same arguments as the masked Any write without the mask, sent through
        /// the WriteDataAny lock, event and data field.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSyncWriteDataAny>> SyncWriteDataAnyTask(uint password, tTagMemoryBank memoryBank, uint wordPointer, ushort[] data)
        {
            ResultClass<RRU4DotNetEventHandler.StructSyncWriteDataAny> result = new ResultClass<RRU4DotNetEventHandler.StructSyncWriteDataAny>();
            if (await _syncWriteDataAnyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSyncWriteDataAny);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SyncWriteDataAny(password, memoryBank, wordPointer, data); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // As in every method here, only a NOERROR return leads to this wait. A
                    // rejected write returns at once with its error code.
                    if (await RRU4DotNetEventHandler.EventSyncWriteDataAny.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSyncWriteDataAny;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _syncWriteDataAnyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Forwards keyIndex, aesMode, plaintext, iv and diversificationData to the reader's HSM
        /// encrypt command without checking key index range or buffer sizes.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMEncrypt>> HSMEncryptTask(byte keyIndex, tAESMode aesMode, byte[] plaintext, byte[] iv, byte[] diversificationData)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMEncrypt> result = new ResultClass<RRU4DotNetEventHandler.StructHSMEncrypt>();
            if (await _hsmEncryptLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMEncrypt);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMEncrypt(keyIndex, aesMode, plaintext, iv, diversificationData); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMEncrypt.WaitAsync(_timeout))
                    {
                        // The struct read from the shared field is taken first, then its
                        // Ciphertext is replaced with what CopyArray returns. This keeps the
                        // result from holding the array reference from the static field, which a
                        // later encrypt event can replace.
                        RRU4DotNetEventHandler.StructHSMEncrypt resultData = RRU4DotNetEventHandler.DataHSMEncrypt;
                        resultData.Ciphertext = CopyArray(RRU4DotNetEventHandler.DataHSMEncrypt.Ciphertext);
                        result.ResultData = resultData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmEncryptLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Mirror of HSMEncryptTask: the ciphertext goes in, and Plaintext in the event data is
        /// passed through CopyArray before it is returned.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMDecrypt>> HSMDecryptTask(byte keyIndex, tAESMode aesMode, byte[] ciphertext, byte[] iv, byte[] diversificationData)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMDecrypt> result = new ResultClass<RRU4DotNetEventHandler.StructHSMDecrypt>();
            if (await _hsmDecryptLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMDecrypt);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMDecrypt(keyIndex, aesMode, ciphertext, iv, diversificationData); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMDecrypt.WaitAsync(_timeout))
                    {
                        RRU4DotNetEventHandler.StructHSMDecrypt resultData = RRU4DotNetEventHandler.DataHSMDecrypt;
                        // Only Plaintext goes through CopyArray; the other fields of the struct
                        // are kept as they were read from DataHSMDecrypt.
                        resultData.Plaintext = CopyArray(RRU4DotNetEventHandler.DataHSMDecrypt.Plaintext);
                        result.ResultData = resultData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmDecryptLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// randomDataLength is forwarded unchanged, and zero is not rejected here. The RandomData
        /// returned is whatever array the event delivers, passed through CopyArray.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMGetRandomData>> HSMGetRandomDataTask(uint randomDataLength)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMGetRandomData> result = new ResultClass<RRU4DotNetEventHandler.StructHSMGetRandomData>();
            if (await _hsmGetRandomDataLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMGetRandomData);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMGetRandomData(randomDataLength); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMGetRandomData.WaitAsync(_timeout))
                    {
                        RRU4DotNetEventHandler.StructHSMGetRandomData resultData = RRU4DotNetEventHandler.DataHSMGetRandomData;
                        // Reading DataHSMGetRandomData twice, once for the struct and once for
                        // RandomData, takes place under the same lock, so both reads see the
                        // result of this call's event.
                        resultData.RandomData = CopyArray(RRU4DotNetEventHandler.DataHSMGetRandomData.RandomData);
                        result.ResultData = resultData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmGetRandomDataLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Takes no arguments. The reader returns a challenge through its event, and its Challenge
        /// array is passed through CopyArray like the other HSM byte outputs.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMGetChallenge>> HSMGetChallengeTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMGetChallenge> result = new ResultClass<RRU4DotNetEventHandler.StructHSMGetChallenge>();
            if (await _hsmGetChallengeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMGetChallenge);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMGetChallenge(); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMGetChallenge.WaitAsync(_timeout))
                    {
                        RRU4DotNetEventHandler.StructHSMGetChallenge resultData = RRU4DotNetEventHandler.DataHSMGetChallenge;
                        resultData.Challenge = CopyArray(RRU4DotNetEventHandler.DataHSMGetChallenge.Challenge);
                        result.ResultData = resultData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmGetChallengeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Sends the caller's signedChallenge to the reader. The authenticate event data is
        /// returned as read, with no CopyArray step.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMAuthenticate>> HSMAuthenticateTask(byte[] signedChallenge)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMAuthenticate> result = new ResultClass<RRU4DotNetEventHandler.StructHSMAuthenticate>();
            if (await _hsmAuthenticateLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMAuthenticate);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMAuthenticate(signedChallenge); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMAuthenticate.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataHSMAuthenticate;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmAuthenticateLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Forwards the publicCertificate bytes to the reader and returns the event data as read.
        /// The bytes are not checked here, so only the reader's return code or event reports a
        /// problem.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMSetPublicCertificate>> HSMSetPublicCertificateTask(byte[] publicCertificate)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMSetPublicCertificate> result = new ResultClass<RRU4DotNetEventHandler.StructHSMSetPublicCertificate>();
            if (await _hsmSetPublicCertificateLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMSetPublicCertificate);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMSetPublicCertificate(publicCertificate); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMSetPublicCertificate.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataHSMSetPublicCertificate;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }
                } finally { _hsmSetPublicCertificateLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

        /// <summary>
        /// Sends wrappingKey, iv and the wrapping algorithm to the reader in that order, serialised
        /// by the SetWrappingKey lock, and returns the event data without a copy step.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructHSMSetWrappingKey>> HSMSetWrappingKeyTask(byte[] wrappingKey, byte[] iv, tHSMWrappingAlgorithm hsmWrappingAlgorithm)
        {
            ResultClass<RRU4DotNetEventHandler.StructHSMSetWrappingKey> result = new ResultClass<RRU4DotNetEventHandler.StructHSMSetWrappingKey>();
            if (await _hsmSetWrappingKeyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventHSMSetWrappingKey);
                result.ReaderErrorCode = await Task.Run(() => { return _reader.HSMSetWrappingKey(wrappingKey, iv, hsmWrappingAlgorithm); });
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventHSMSetWrappingKey.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataHSMSetWrappingKey;
                    }
                    else
                    {
                        // Reached only after a NOERROR return, so it means the reader accepted the
                        // key command but reported no completion within _timeout.
                        result.Timeout = true;
                    }
                }
                } finally { _hsmSetWrappingKeyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }
            return result;
        }

#endregion Tasks
    }
}
