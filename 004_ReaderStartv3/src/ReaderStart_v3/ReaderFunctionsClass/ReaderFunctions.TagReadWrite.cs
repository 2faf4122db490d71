/*
 * Wraps reader tag commands in one awaitable pattern. Each call takes a lock kept for that
 * operation alone, calls Reset on the operation's event, and runs the blocking _reader call
 * through Task.Run. If the reader returns NOERROR, the call waits for the event and copies the
 * matching static Data field of RRU4DotNetEventHandler into the result. The reply therefore
 * travels through shared static state on the event handler class, while the call's own return
 * value carries only the reader error code. Every wait is bounded by the shared _timeout, and a
 * missed wait sets result.Timeout instead of throwing.
 */
using System.Threading.Tasks;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        #region ISO 18000-6C Gen2 methods (Advance)

        //Authenticate specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateSpecific> > SyncAuthenticateSpecificTask(
            RRU4DotNet.CEPC epc, uint password, byte csi, ushort messageLength, byte[] message)
        {
            // Every method below repeats this pattern. The result object is created first so that
            // each exit path, including a lock timeout, returns the same object. ResultData is
            // assigned only on the success path, so on any other path it keeps whatever
            // ResultClass gives it at construction.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateSpecific>();

            // This lock belongs to this operation alone. A second authenticate-specific call waits
            // here until the first has copied its reply, so two calls never share
            // EventSyncAuthenticateSpecific and DataSyncAuthenticateSpecific at once. If the lock
            // is not obtained within _timeout, no command is sent and the else branch flags a
            // timeout.
            if (await _syncAuthenticateSpecificLock.WaitAsync(_timeout))
            {                
                // Reset runs on the event before the command goes out, so it acts before any reply
                // this call could produce. The try starts here so that finally releases the lock
                // even if Reset, the reader call or the wait throws.
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncAuthenticateSpecific);
                // The reader call blocks, so Task.Run moves it off the caller's thread, and the
                // awaited value is only the reader's error code. The wrapper puts no timeout
                // around this call itself. An exception from it passes through finally, so the
                // caller gets the exception and no result.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncAuthenticateSpecific(epc, password, csi, messageLength, message); }));
                // Only NOERROR leads to a wait for the reply. Any other code is returned as it is,
                // with no wait on the event and Timeout left as constructed.
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Example: if _timeout is two seconds, the caller may wait up to two seconds
                    // for the lock, then for as long as the reader call takes, then up to two more
                    // seconds here. NOERROR together with Timeout set means the command was
                    // accepted but no signal came in time.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncAuthenticateSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncAuthenticateSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncAuthenticateSpecificLock.Release(); }
            }
            else result.Timeout = true;
            // Three outcomes reach this line. A lock timeout sets Timeout and sends nothing. A
            // reader error leaves only the code set. NOERROR comes back with either ResultData
            // filled or Timeout set.
            return result;
        }

        //Authenticate any tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateAny> > SyncAuthenticateAnyTask(uint password, byte csi, ushort messageLength, byte[] message)
        {
            // Runs the same lock, reset, call and wait sequence as SyncAuthenticateSpecificTask
            // but takes no EPC argument. The reply comes through EventSyncAuthenticateAny and
            // DataSyncAuthenticateAny.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateAny> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncAuthenticateAny>();

            // This lock is separate from the specific variant's. An authenticate-any call and an
            // authenticate-specific call can therefore be in flight together, each waiting on its
            // own event.
            if (await _syncAuthenticateAnyLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncAuthenticateAny);
                // password, csi, messageLength and message go to the reader as given, and this
                // layer makes no check on them.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncAuthenticateAny(password, csi, messageLength, message); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // A missed signal here sets Timeout while ReaderErrorCode stays NOERROR. That
                    // is how a caller can tell a lost reply from a lock timeout.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncAuthenticateAny.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncAuthenticateAny;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncAuthenticateAnyLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Untraceable specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncUntraceableSpecific> > SyncUntraceableSpecificTask(RRU4DotNet.CEPC epc, uint password, bool u, byte memoryBankEPC, byte memoryBankTID, bool memoryBankUser, byte range)
        {
            // Passes the EPC, password and the arguments u, memoryBankEPC, memoryBankTID,
            // memoryBankUser and range straight to the reader's untraceable command. It then waits
            // for the reply in the same way as the authenticate wrappers.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncUntraceableSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncUntraceableSpecific>();

            // If this wait expires, the reader is never called, so this call sends nothing to any
            // tag.
            if (await _syncUntraceableSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncUntraceableSpecific);
                // Only the status comes back from this call. The tag's reply is picked up later
                // through EventSyncUntraceableSpecific.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncUntraceableSpecific(epc, password, u, memoryBankEPC, memoryBankTID, memoryBankUser, range); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The wait stays inside the try, so the lock is held until the reply has been
                    // copied or the wait has expired. Another untraceable call therefore cannot
                    // replace DataSyncUntraceableSpecific in between.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncUntraceableSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncUntraceableSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncUntraceableSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        #endregion

        #region ISO 18000-6C Gen2 methods (Air interface)
        
        //Read any tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataAny> > SyncReadDataAnyTask(
            uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, byte wordCount, bool wordCountZeroMode = false)
        {
            // Sends password, memoryBank, pointer and wordCount to the reader's read-any command.
            // The reply is copied from DataSyncReadDataAny.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataAny> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataAny>();
            
            // Serializes read-any calls only. A concurrent read-specific call uses its own lock
            // and event.
            if (await _syncReadDataAnyLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataAny);
                // wordCount is a byte, so at most 255 can be requested through this wrapper, while
                // pointer may be any uint value.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadDataAny(password, memoryBank, pointer, wordCount); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The shared static field is read right after the signal, while the lock is
                    // still held.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataAny.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadDataAny;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadDataAnyLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Read specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataSpecific> > SyncReadDataSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, byte wordCount, bool wordCountZeroMode = false)
        {
            // Works like SyncReadDataAnyTask with an EPC in front. The reply is taken from
            // DataSyncReadDataSpecific.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataSpecific>();

            // The read-specific lock is independent of the read-any lock, so the two reads can
            // overlap on _reader.
            if (await _syncReadDataSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataSpecific);
                // The arguments keep the reader's order: epc, password, memoryBank, pointer,
                // wordCount.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadDataSpecific(epc, password, memoryBank, pointer, wordCount); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // A NOERROR result with Timeout set carries no read data, because ResultData
                    // is assigned only in the branch above.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadDataSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadDataSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Read specific tag until end of bank.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataUntilEndOfBankSpecific> > SyncReadDataUntilEndOfBankSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, byte wordCount)
        {
            // Runs the same sequence for the until-end-of-bank read. Its arguments match
            // SyncReadDataSpecificTask except that there is no wordCountZeroMode parameter.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataUntilEndOfBankSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadDataUntilEndOfBankSpecific>();
            
            // Has its own lock, so it does not wait behind an ordinary read-specific call.
            if (await _syncReadDataUntilEndOfBankSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataUntilEndOfBankSpecific);
                // pointer and wordCount are passed unchanged. Whatever reading up to the end of
                // the bank involves happens inside the reader call.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadDataUntilEndOfBankSpecific(epc, password, memoryBank, pointer, wordCount); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Only one signal is awaited, so the whole read result must arrive as the
                    // single DataSyncReadDataUntilEndOfBankSpecific value.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadDataUntilEndOfBankSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadDataUntilEndOfBankSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadDataUntilEndOfBankSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //MultiRead specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncMultiReadDataSpecific> > SyncMultiReadDataSpecificTask(RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tMultiReadDataCall[] multiReadDataCall)
        {
            // Hands the whole multiReadDataCall array to the reader in one command. One lock
            // acquisition and one wait cover every entry, so one Timeout flag is reported for all
            // of them.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncMultiReadDataSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncMultiReadDataSpecific>();

            if (await _syncMultiReadDataSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncMultiReadDataSpecific);
                // The lambda captures the array reference, so the reader sees the entries as they
                // are when the delegate runs, not as they were when the method was called.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncMultiReadDataSpecific(epc, password, multiReadDataCall); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // One signal and one data value cover the whole multi-read, whatever the array
                    // length.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncMultiReadDataSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncMultiReadDataSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncMultiReadDataSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Read and authenticate specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAndAuthenticateSpecific> > SyncReadAndAuthenticateSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, byte wordCount, byte csi, ushort messageLength, byte[] message)
        {
            // Combines the read arguments memoryBank, pointer and wordCount with the authenticate
            // arguments csi, messageLength and message in one reader command. The result is one
            // reply on EventSyncReadAndAuthenticateSpecific.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAndAuthenticateSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAndAuthenticateSpecific>();
            
            // Uses its own lock, separate from both the read-specific and the
            // authenticate-specific locks.
            if (await _syncReadAndAuthenticateSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAndAuthenticateSpecific);
                // The eight arguments keep the reader's order, with the read fields before the
                // authenticate fields.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadAndAuthenticateSpecific(epc, password, memoryBank, pointer, wordCount, csi, messageLength, message); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The result type StructSyncReadAndAuthenticateSpecific holds whatever the
                    // handler stored for the combined reply.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAndAuthenticateSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadAndAuthenticateSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadAndAuthenticateSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }
        
        //Write specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteDataSpecific> > SyncWriteDataSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, ushort[] data)
        {
            // Sends the data array for pointer in memoryBank of the tag given by epc. Each ushort
            // element carries 16 bits.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteDataSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteDataSpecific>();
            
            // On a lock timeout the reader is never called, so this call has written nothing and
            // the caller can retry it.
            if (await _syncWriteDataSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteDataSpecific);
                // The data array is captured by reference for the delegate, as in the multi-read
                // wrapper.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncWriteDataSpecific(epc, password, memoryBank, pointer, data); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // A timeout here follows a NOERROR from the reader, so the result alone cannot
                    // show whether the tag was changed.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteDataSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncWriteDataSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncWriteDataSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Read after write any tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteAny> > SyncReadAfterWriteAnyTask(
            uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, ushort[] data)
        {
            // Runs the common sequence for the read-after-write-any command, with no EPC and a
            // ushort data array.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteAny> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteAny>();
            
            if (await _syncReadAfterWriteAnyLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAfterWriteAny);
                // password, memoryBank, pointer and data go to the reader in this order.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadAfterWriteAny(password, memoryBank, pointer, data); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Any read-back result is expected in DataSyncReadAfterWriteAny once this
                    // signal arrives.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAfterWriteAny.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadAfterWriteAny;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadAfterWriteAnyLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Read after write specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteSpecific> > SyncReadAfterWriteSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, ushort[] data)
        {
            // Same as SyncReadAfterWriteAnyTask with an EPC added, and it uses separate lock,
            // event and data fields.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncReadAfterWriteSpecific>();
            
            if (await _syncReadAfterWriteSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAfterWriteSpecific);
                // The epc argument comes first, then the same four arguments as the any variant.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncReadAfterWriteSpecific(epc, password, memoryBank, pointer, data); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // A lost signal leaves ResultData unset while ReaderErrorCode shows NOERROR.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncReadAfterWriteSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncReadAfterWriteSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncReadAfterWriteSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Write EPC to single tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCToSingleTag> > SyncWriteEPCToSingleTagTask(RRU4DotNet.CEPC epc, uint password)
        {
            // Takes only an EPC and a password. The reply goes through
            // EventSyncWriteEPCToSingleTag.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCToSingleTag> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCToSingleTag>();
            
            if (await _syncWriteEPCToSingleTagLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteEPCToSingleTag);
                // Both arguments are passed unchanged to the reader's write-EPC-to-single-tag
                // command.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncWriteEPCToSingleTag(epc, password); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Timeout here means the command was accepted and no signal followed within
                    // _timeout.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteEPCToSingleTag.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncWriteEPCToSingleTag;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncWriteEPCToSingleTagLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Write EPC specific tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCSpecific> > SyncWriteEPCSpecificTask(
            RRU4DotNet.CEPC epc, uint password, RRU4DotNet.CEPC newEPC)
        {
            // epc comes first and newEPC second, the same order the reader call below uses.
            // Swapping them at the call site would reverse the two EPCs.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCSpecific> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructSyncWriteEPCSpecific>();
            
            if (await _syncWriteEPCSpecificLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteEPCSpecific);
                // Both EPC objects are captured by the delegate and handed over together in one
                // command.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.SyncWriteEPCSpecific(epc, password, newEPC); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The reply lands in DataSyncWriteEPCSpecific, which the lock keeps from being
                    // shared by two write-EPC-specific calls.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventSyncWriteEPCSpecific.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataSyncWriteEPCSpecific;
                    else
                        result.Timeout = true;                        
                }
                } finally { _syncWriteEPCSpecificLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }
        
        #endregion
        
        #region ISO 18000-6C Gen2 methods (TAG OPERATION commands)
        
        //Block Write the memory bank of a tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandBlockWrite> > TxGen2CommandBlockWriteTask(ushort handle, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, ushort[] data)
        {
            // Tag operation commands take a ushort handle instead of an EPC, and the same lock,
            // reset, call and wait pattern applies.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandBlockWrite> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandBlockWrite>();
            // Block writes and single writes use different locks, so a TxGen2CommandWriteTask can
            // run at the same time as this one.
            if (await _txGen2CommandBlockWriteLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandBlockWrite);
                // data is a ushort array here, while TxGen2CommandWriteTask takes a single ushort.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.TxGen2CommandBlockWrite(handle, memoryBank, pointer, data); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The reply comes from DataTxGen2CommandBlockWrite after this signal.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandBlockWrite.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataTxGen2CommandBlockWrite;
                    else
                        result.Timeout = true;                        
                }
                } finally { _txGen2CommandBlockWriteLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }
        
        //Write the memory bank of a tag.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandWrite> > TxGen2CommandWriteTask(ushort handle, RRU4DotNet.tTagMemoryBank memoryBank, uint pointer, ushort data)
        {
            // This is the single-value form of the block write and sends one ushort for pointer in
            // memoryBank.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandWrite> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandWrite>();
            if (await _txGen2CommandWriteLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandWrite);
                // handle, memoryBank, pointer and data are forwarded in the reader's order.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.TxGen2CommandWrite(handle, memoryBank, pointer, data); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // The result is copied from DataTxGen2CommandWrite only when the signal
                    // arrives within _timeout.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandWrite.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataTxGen2CommandWrite;
                    else
                        result.Timeout = true;                        
                }
                } finally { _txGen2CommandWriteLock.Release(); }
            }
            else result.Timeout = true;
            return result;
        }

        //Request RN.
        internal static async Task<ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandReqRN> > TxGen2CommandReqRNTask(ushort handle)
        {
            // Needs only the handle and otherwise follows the same wrapper pattern as the other
            // tag operations.
            ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandReqRN> result = new ResultClass<RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.StructTxGen2CommandReqRN>();
            if (await _txGen2CommandReqRNLock.WaitAsync(_timeout))
            {                
                try { Reset(RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandReqRN);
                // The handle is the only value sent, and the reader's status is stored as
                // ReaderErrorCode.
                result.ReaderErrorCode = (await Task.Run(() => { return _reader.TxGen2CommandReqRN(handle); }));
                if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                {
                    // Apart from the error code, the only output is the value read from
                    // DataTxGen2CommandReqRN after the signal.
                    if (await RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.EventTxGen2CommandReqRN.WaitAsync(_timeout))
                        result.ResultData = RRU4DotNetEventHandlerClass.RRU4DotNetEventHandler.DataTxGen2CommandReqRN;
                    else
                        result.Timeout = true;                        
                }
                } finally { _txGen2CommandReqRNLock.Release(); }
            }
            else result.Timeout = true;
            // As in every method here, timeouts are reported in the result, not thrown. Only an
            // exception from Reset, the reader call or a wait escapes.
            return result;
        }
        
        #endregion
    }    
}
