/*
 * Wraps reader commands as awaitable calls that each return a ResultClass. The commands cover
 * select filters, GPIO action lists and outputs, the buzzer, antenna mode and selection, the
 * carrier, frequency, test and random modulation, and noise readings. Every method runs the same
 * steps: take that command's own lock within _timeout, reset the command's event in
 * RRU4DotNetEventHandler, and run the blocking _reader call on the thread pool. When the reader
 * answers NOERROR, it waits again up to _timeout for the event and copies the handler's matching
 * Data field into ResultData. Shared state is _reader, _timeout and the handler's event and data
 * pair for each command, which that command's lock holds to one caller at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        /// <summary>
        /// Reads the on/off state of one select filter. If the reader returns a code other than
        /// NOERROR, the result carries that code, ResultData keeps its initial value and Timeout
        /// stays false. Callers should therefore check ReaderErrorCode before trusting Timeout or
        /// ResultData.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetSelectFilterOnOff>> GetSelectFilterOnOffTask(byte selectFilter)
        {
            // Created before the lock wait so that a result object comes back on every path, even
            // when the lock is never obtained.
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetSelectFilterOnOff>();
            // Two waits can each use up to _timeout, so a call can take about twice _timeout plus
            // the reader call itself. For example, if _timeout were 2 seconds, a call whose reply
            // never comes returns after roughly 4 seconds plus the reader's own time.
            if (await _getSelectFilterOnOffLock.WaitAsync(_timeout))
            {
                // The event is reset before the command is issued, because resetting it after the
                // call could discard a reply the handler had already signalled, and the wait below
                // would then expire even though the reader answered. The finally block releases
                // the lock, so an exception from the reader call or the wait does not leave it
                // held.
                try { Reset(RRU4DotNetEventHandler.EventGetSelectFilterOnOff);
                // Task.Run keeps the synchronous reader call off the caller's thread. Only the
                // call's immediate return code is stored here; the reply data arrives later
                // through the handler's event.
                result.ReaderErrorCode = await Task.Run(() => _reader.GetSelectFilterOnOff(selectFilter));
                // The event is only awaited after the reader accepts the command; any other code
                // goes straight to releasing the lock and returning.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // Waits for RRU4DotNetEventHandler to signal that this command's reply has
                    // arrived; false means _timeout passed without a signal.
                    if(await RRU4DotNetEventHandler.EventGetSelectFilterOnOff.WaitAsync(_timeout))
                    {
                        // Reads the handler's static data field for this command. The held lock
                        // keeps another call of this same method from resetting the event and
                        // overwriting that field before the copy is made.
                        result.ResultData =  RRU4DotNetEventHandler.DataGetSelectFilterOnOff;
                    }
                    else
                    {
                        // In this case ReaderErrorCode is NOERROR and Timeout is true: the command
                        // was accepted, but its reply did not arrive in time.
                        result.Timeout = true;
                    }
                }

                } finally { _getSelectFilterOnOffLock.Release(); }
            }
            else
            {
                // The lock was not acquired, so nothing was sent and ReaderErrorCode keeps
                // whatever value the new ResultClass gave it. Release is not called, because the
                // try/finally is only entered after a successful wait.
                result.Timeout = true;
            }

            // One return covers all three outcomes: reply data, a reader error code, or a timeout.
            return result;
        }
        /// <summary>
        /// Switches one select filter on or off using the same steps as the getter above. It has
        /// its own lock and event, so these locks do not serialize a get and a set of select
        /// filters against each other.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetSelectFilterOnOff>> SetSelectFilterOnOffTask(byte selectFilter, tOnOffFlag onOffFlag)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetSelectFilterOnOff>();
            if (await _setSelectFilterOnOffLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetSelectFilterOnOff);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetSelectFilterOnOff(selectFilter, onOffFlag));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventSetSelectFilterOnOff.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataSetSelectFilterOnOff;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setSelectFilterOnOffLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Appends an action to the numbered action list. The action bytes are passed to the reader
        /// exactly as the caller built them.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGPIOAddActionToActionlist>> GPIOAddActionToActionlistTask(byte actionlist, byte[] action)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGPIOAddActionToActionlist>();
            if (await _gpioAddActionToActionlistLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGPIOAddActionToActionlist);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOAddActionToActionlist(actionlist, action));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGPIOAddActionToActionlist.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataGPIOAddActionToActionlist;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _gpioAddActionToActionlistLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Empties one action list. This method and the add method above each keep their own lock,
        /// so the order of a clear followed by an add depends only on the caller awaiting one
        /// before starting the other.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGPIOClearActionlist>> GPIOClearActionlistTask(byte actionlist)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGPIOClearActionlist>();
            if (await _gpioClearActionlistLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGPIOClearActionlist);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOClearActionlist(actionlist));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGPIOClearActionlist.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataGPIOClearActionlist;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _gpioClearActionlistLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Binds an input on an IO card, for the given edge, to an action list. All four bytes are
        /// passed to the reader unchanged, and the list's contents come from the add method above.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGPIOAssignInputToActionlist>> GPIOAssignInputToActionlistTask(byte ioCard, byte input, byte edge, byte actionlist)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGPIOAssignInputToActionlist>();
            if (await _gpioAssignInputToActionlistLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGPIOAssignInputToActionlist);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOAssignInputToActionlist(ioCard, input, edge, actionlist));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGPIOAssignInputToActionlist.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataGPIOAssignInputToActionlist;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _gpioAssignInputToActionlistLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Sounds the buzzer for the given ushort duration, whose units the reader defines. The
        /// wait for its confirmation is still bounded by _timeout, like every other command here.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructActivateBuzzer>> ActivateBuzzerTask(ushort duration)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructActivateBuzzer>();
            if (await _activateBuzzerLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventActivateBuzzer);
                result.ReaderErrorCode = await Task.Run(() => _reader.ActivateBuzzer(duration));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventActivateBuzzer.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataActivateBuzzer;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _activateBuzzerLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Drives an output on an IO card for a duration passed unchanged to the reader.
        /// GPIOGetIODataTask below reads a card's IO state through a separate lock and event.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGPIOSetOutput>> GPIOSetOutputTask(byte ioCard, byte output, ushort duration)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGPIOSetOutput>();
            if (await _gpioSetOutputLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGPIOSetOutput);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOSetOutput(ioCard, output, duration));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGPIOSetOutput.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataGPIOSetOutput;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _gpioSetOutputLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Requests the IO data of one card. ResultData is the handler's reply for this request and
        /// is only filled when ReaderErrorCode is NOERROR and Timeout is false.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGPIOGetIOData>> GPIOGetIODataTask(byte ioCard)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGPIOGetIOData>();
            if (await _gpioGetIODataLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGPIOGetIOData);
                result.ReaderErrorCode = await Task.Run(() => _reader.GPIOGetIOData(ioCard));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGPIOGetIOData.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataGPIOGetIOData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _gpioGetIODataLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Reads the antenna mode with no arguments. When the reply arrives, the handler's
        /// StructGetAntennaMode value is copied into ResultData.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetAntennaMode>> GetAntennaModeTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetAntennaMode>();
            if (await _getAntennaModeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetAntennaMode);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetAntennaMode());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventGetAntennaMode.WaitAsync(_timeout))
                    {
                        // Copied while the lock is still held, before the finally block lets
                        // another GetAntennaModeTask call reset the event.
                        result.ResultData =  RRU4DotNetEventHandler.DataGetAntennaMode;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getAntennaModeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        /// <summary>
        /// Sets two antenna modes, given as the sync and async parameters, in a single reader call.
        /// Both are sent together, or neither is if the lock wait fails.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetAntennaMode>> SetAntennaModeTask(tAntennaMode antennaModeSync, tAntennaMode antennaModeAsync)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetAntennaMode>();
            if (await _setAntennaModeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetAntennaMode);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetAntennaMode(antennaModeSync, antennaModeAsync));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if(await RRU4DotNetEventHandler.EventSetAntennaMode.WaitAsync(_timeout))
                    {
                        result.ResultData =  RRU4DotNetEventHandler.DataSetAntennaMode;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setAntennaModeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        #region Function
        /// <summary>
        /// Switches the carrier on or off. Because each command has its own lock, this does not
        /// hold back a concurrent SetFrequencyTask or SetAntennaTask; callers order such calls by
        /// awaiting each in turn.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructCarrierOnOff>> CarrierOnOffTask(tOnOffFlag onOffFlag)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructCarrierOnOff>();
            if (await _carrierOnOffLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventCarrierOnOff);
                result.ReaderErrorCode = await Task.Run(() => _reader.CarrierOnOff(onOffFlag));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventCarrierOnOff.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataCarrierOnOff;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _carrierOnOffLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Passes the frequency to the reader as an unsigned integer, with no range check in this
        /// method. A value the reader refuses comes back as a ReaderErrorCode other than NOERROR,
        /// and no event wait follows.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetFrequency>> SetFrequencyTask(uint frequency)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetFrequency>();
            if (await _setFrequencyLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetFrequency);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetFrequency(frequency));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetFrequency.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSetFrequency;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setFrequencyLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Selects one antenna by its byte index. As everywhere in this file, Timeout true together
        /// with NOERROR means the reader took the command but no confirmation came within _timeout.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetAntenna>> SetAntennaTask(byte antenna)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructSetAntenna>();
            if (await _setAntennaLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetAntenna);
                result.ReaderErrorCode = await Task.Run(() => _reader.SetAntenna(antenna));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetAntenna.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataSetAntenna;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setAntennaLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        #endregion
        #region Settings
        /// <summary>
        /// Switches the EN 302 208 test modulation on or off. The flag is forwarded unchanged, and
        /// the confirmation comes from the handler's own event for this command.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructEN302208TestmodulationOnOff>> EN302208TestmodulationOnOffTask(tOnOffFlag onOffFlag)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructEN302208TestmodulationOnOff>();
            if (await _en302208TestmodulationOnOffLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventEN302208TestmodulationOnOff);
                result.ReaderErrorCode = await Task.Run(() => _reader.EN302208TestmodulationOnOff(onOffFlag));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventEN302208TestmodulationOnOff.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataEN302208TestmodulationOnOff;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _en302208TestmodulationOnOffLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        
        /// <summary>
        /// Switches random modulation on or off using the same steps. It has its own lock, so it
        /// can overlap in time with the test-modulation switch above.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructRandomModulationOnOff>> RandomModulationOnOffTask(tOnOffFlag onOffFlag)
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructRandomModulationOnOff>();
            if (await _randomModulationOnOffLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventRandomModulationOnOff);
                result.ReaderErrorCode = await Task.Run(() => _reader.RandomModulationOnOff(onOffFlag));
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventRandomModulationOnOff.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataRandomModulationOnOff;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _randomModulationOnOffLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        #endregion
        #region Measurement
        /// <summary>
        /// Requests a noise reading with no arguments. The measured value comes only from the
        /// handler's reply struct, never from the immediate return code.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetNoiseValue>> GetNoiseValueTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetNoiseValue>();
            if (await _getNoiseValueLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetNoiseValue);
                // With no arguments to pass, the reader's return code alone decides whether the
                // event wait follows.
                result.ReaderErrorCode = await Task.Run(() => _reader.GetNoiseValue());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetNoiseValue.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetNoiseValue;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getNoiseValueLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        
        /// <summary>
        /// Requests the ETSI LBT reference noise value using the same steps. Each of this method
        /// and GetNoiseValueTask has its own lock and event, so a caller comparing the two readings
        /// should await them one after the other.
        /// </summary>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetETSILBTReferenceNoiseValue>> GetETSILBTReferenceNoiseValueTask()
        {
            var result = new ResultClass<RRU4DotNetEventHandler.StructGetETSILBTReferenceNoiseValue>();
            if (await _getETSILBTReferenceNoiseValueLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetETSILBTReferenceNoiseValue);
                result.ReaderErrorCode = await Task.Run(() => _reader.GetETSILBTReferenceNoiseValue());
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetETSILBTReferenceNoiseValue.WaitAsync(_timeout))
                    {
                        result.ResultData = RRU4DotNetEventHandler.DataGetETSILBTReferenceNoiseValue;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getETSILBTReferenceNoiseValueLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }
        #endregion
    }
}
