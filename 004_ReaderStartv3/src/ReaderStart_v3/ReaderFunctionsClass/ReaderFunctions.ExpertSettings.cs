/*
 * Wraps a set of reader get and set commands as awaitable calls that each return a ResultClass
 * holding the reader's error code, the reply data and a timeout flag. Each method follows the same
 * sequence. It takes its own lock within _timeout, calls Reset on its RRU4DotNetEventHandler
 * event, and runs the synchronous _reader command through Task.Run. When the command returns
 * NOERROR, it waits up to _timeout for that event and then reads the matching static Data field of
 * RRU4DotNetEventHandler. The lock is released in a finally block, so it is freed even when the
 * reader call or the event wait throws. Two getters also pass an array field through CopyArray
 * before returning the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using RRU4DotNet;

using RRU4DotNetEventHandlerClass;

namespace ReaderFunctionsClass
{
    public static partial class ReaderFunctions
    {
        /// <summary>
        /// Can be used to get actual PortMultiplex and Exposure Time and the global Exposure Time option
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetPortMultiplexSequenceAndExposureTime>> GetPortMultiplexSequenceAndExposureTimeTask()
        {
            // The result starts empty, and which fields end up set shows how far the sequence got.
            // Timeout with no error code set here means the lock was never taken. A code other
            // than NOERROR means the reader refused the command. NOERROR together with Timeout
            // means the reply event never came.
            ResultClass<RRU4DotNetEventHandler.StructGetPortMultiplexSequenceAndExposureTime> result = new ResultClass<RRU4DotNetEventHandler.StructGetPortMultiplexSequenceAndExposureTime>();

            // Each method has its own lock, so only one call of this command is in flight at a
            // time, while calls to other commands are not held back by it. If _timeout is 2000 ms,
            // a call can wait up to 2000 ms here and again up to 2000 ms for the reply, plus
            // however long the reader call itself takes.
            if (await _getPortMultiplexSequenceAndExposureTimeLock.WaitAsync(_timeout))
            {
                // Reset runs only after the lock is held and before the command is sent, so no
                // other call of this method can touch the same event between the reset and the
                // wait below.
                try { Reset(RRU4DotNetEventHandler.EventGetPortMultiplexSequenceAndExposureTime);

                // The reader command is synchronous and returns only an error code, and Task.Run
                // moves it onto the thread pool so the caller's thread is not blocked. An
                // exception thrown here propagates out of this method after the finally block has
                // released the lock.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetPortMultiplexSequenceAndExposureTime(); });

                // Only a NOERROR return leads to waiting for the reply. On any other code the
                // method returns at once, with ResultData left at its default and Timeout not set.
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    // The reply data arrives through the event handler, not as the return value of
                    // the reader call, so this wait is what links the reply to the request.
                    if (await RRU4DotNetEventHandler.EventGetPortMultiplexSequenceAndExposureTime.WaitAsync(_timeout))
                    {
                        // This is a static field shared by all callers. It is read right after the
                        // event fires and while the lock is still held.
                        result.ResultData = RRU4DotNetEventHandler.DataGetPortMultiplexSequenceAndExposureTime;
                    }
                    else
                    {
                        // The command was accepted but no reply came within _timeout. ResultData
                        // stays at its default, so callers must check Timeout before using it.
                        result.Timeout = true;
                    }
                }

                } finally { _getPortMultiplexSequenceAndExposureTimeLock.Release(); }
            }
            else
            {
                // The lock could not be taken within _timeout, so the reader was never called and
                // ReaderErrorCode is left as this method found it.
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual Hardware Modulation type of your reader
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetModulationType>> GetModulationTypeTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructGetModulationType> result = new ResultClass<RRU4DotNetEventHandler.StructGetModulationType>();

            // Same lock, command, event sequence as the method above, with _getModulationTypeLock
            // guarding only this command.
            if (await _getModulationTypeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetModulationType);

                // GetModulationType takes no arguments, and its return code alone decides whether
                // the reply event is awaited.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetModulationType(); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetModulationType.WaitAsync(_timeout))
                    {
                        // The modulation type reply is taken from the handler's shared field once
                        // EventGetModulationType has been signalled.
                        result.ResultData = RRU4DotNetEventHandler.DataGetModulationType;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getModulationTypeLock.Release(); }
            }
            else
            {
                // No command was sent, because another modulation type request still held the lock
                // when _timeout ran out.
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual Software Profile of your reader
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetProfile>> GetProfileTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructGetProfile> result = new ResultClass<RRU4DotNetEventHandler.StructGetProfile>();

            if (await _getProfileLock.WaitAsync(_timeout))
            {
                // Both the reset and the wait below happen while _getProfileLock is held. A second
                // GetProfileTask call therefore cannot send its own request until this one has
                // read its reply or timed out.
                try { Reset(RRU4DotNetEventHandler.EventGetProfile);

                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetProfile(); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetProfile.WaitAsync(_timeout))
                    {
                        // The profile reply is copied into ResultData from the handler's shared
                        // DataGetProfile field.
                        result.ResultData = RRU4DotNetEventHandler.DataGetProfile;
                    }
                    else
                    {
                        // Timeout here follows an accepted command, unlike the lock timeout
                        // further down, so ReaderErrorCode is NOERROR in this case.
                        result.Timeout = true;
                    }
                }

                } finally { _getProfileLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual ETSI Port Channel List for one port
        /// </summary>
        /// <param name="port">Port to get channellist from</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetETSIPortChannelList>> GetETSIPortChannelListTask(byte port)
        {
            ResultClass<RRU4DotNetEventHandler.StructGetETSIPortChannelList> result = new ResultClass<RRU4DotNetEventHandler.StructGetETSIPortChannelList>();

            if (await _getETSIPortChannelListLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetETSIPortChannelList);

                // port is captured by the lambda and passed on unchanged. This method does no
                // range check, so any byte from 0 to 255 reaches the reader.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetETSIPortChannelList(port); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetETSIPortChannelList.WaitAsync(_timeout))
                    {
                        // data starts as the value read from the shared field, and its ChannelList
                        // is then overwritten below.
                        RRU4DotNetEventHandler.StructGetETSIPortChannelList data = RRU4DotNetEventHandler.DataGetETSIPortChannelList;

                        // ChannelList is set from CopyArray applied to the handler's array rather
                        // than keeping the reference read straight from the shared field.
                        // ResultData therefore carries what CopyArray returns.
                        data.ChannelList = CopyArray(RRU4DotNetEventHandler.DataGetETSIPortChannelList.ChannelList);

                        // ResultData is assigned only after the array field has been replaced, so
                        // callers see the result of CopyArray.
                        result.ResultData = data;
                    }
                    else
                    {
                        // On this timeout no CopyArray call happens and ResultData keeps its
                        // default value.
                        result.Timeout = true;
                    }
                }

                } finally { _getETSIPortChannelListLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual ETSI Carrier Wave Follow Up Time
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetCarrierFollowUpTime>> GetCarrierFollowUpTimeTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructGetCarrierFollowUpTime> result = new ResultClass<RRU4DotNetEventHandler.StructGetCarrierFollowUpTime>();

            if (await _getCarrierFollowUpTimeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetCarrierFollowUpTime);

                // GetCarrierFollowUpTime takes no arguments. A non-NOERROR return ends the method
                // without waiting for EventGetCarrierFollowUpTime.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetCarrierFollowUpTime(); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetCarrierFollowUpTime.WaitAsync(_timeout))
                    {
                        // The follow-up time reply comes from the handler's shared
                        // DataGetCarrierFollowUpTime field.
                        result.ResultData = RRU4DotNetEventHandler.DataGetCarrierFollowUpTime;
                    }
                    else
                    {
                        // The command was accepted but the reply event did not fire within
                        // _timeout.
                        result.Timeout = true;
                    }
                }

                } finally { _getCarrierFollowUpTimeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual ETSI Initial Q
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetInitialQ>> GetInitialQTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructGetInitialQ> result = new ResultClass<RRU4DotNetEventHandler.StructGetInitialQ>();

            if (await _getInitialQLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetInitialQ);

                // The Initial Q request is sent off the caller's thread, and only its error code
                // is returned here.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetInitialQ(); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetInitialQ.WaitAsync(_timeout))
                    {
                        // The Initial Q value itself comes from the handler's shared
                        // DataGetInitialQ field after EventGetInitialQ has been signalled.
                        result.ResultData = RRU4DotNetEventHandler.DataGetInitialQ;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getInitialQLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get the actual ETSI _ Sel Session And Target
        /// </summary>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetSelSessionAndTarget>> GetSelSessionAndTargetTask()
        {
            ResultClass<RRU4DotNetEventHandler.StructGetSelSessionAndTarget> result = new ResultClass<RRU4DotNetEventHandler.StructGetSelSessionAndTarget>();

            if (await _getSelSessionAndTargetLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetSelSessionAndTarget);

                // The combined sel, session and target request takes no arguments. Its error code
                // decides whether the reply is awaited.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetSelSessionAndTarget(); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetSelSessionAndTarget.WaitAsync(_timeout))
                    {
                        // All three values arrive together in one struct read from the handler's
                        // shared field.
                        result.ResultData = RRU4DotNetEventHandler.DataGetSelSessionAndTarget;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getSelSessionAndTargetLock.Release(); }
            }
            else
            {
                // The lock for this command was still held by another call when _timeout ran out,
                // so no request was sent.
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the Cable loss and antenna gain for one port
        /// </summary>
        /// <param name="port">Port to set the values for</param>
        /// <param name="cableLoss">Cableloss to set for this port</param>
        /// <param name="antennaGain">Antenna gain to set for this port</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetCableLossAndAntennaGain>> SetCableLossAndAntennaGainTask(byte port, byte cableLoss, sbyte antennaGain)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetCableLossAndAntennaGain> result = new ResultClass<RRU4DotNetEventHandler.StructSetCableLossAndAntennaGain>();

            if (await _setCableLossAndAntennaGainLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetCableLossAndAntennaGain);

                // cableLoss is a byte (0 to 255) and antennaGain is an sbyte (-128 to 127). Both
                // go to the reader unchanged, with no range check here.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetCableLossAndAntennaGain(port, cableLoss, antennaGain); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetCableLossAndAntennaGain.WaitAsync(_timeout))
                    {
                        // ResultData comes from the handler's DataSetCableLossAndAntennaGain
                        // field, not from the arguments passed in.
                        result.ResultData = RRU4DotNetEventHandler.DataSetCableLossAndAntennaGain;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setCableLossAndAntennaGainLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the Portmultiplex and global Exposure Time
        /// </summary>
        /// <param name="portMultiplexAndExposureTimeList">Array to set Portmultiplex and Exposure Time</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetPortMultiplexSequenceAndExposureTime>> SetPortMultiplexSequenceAndExposureTimeTask(tPortMultiplexAndExposureTimeListEntry[] portMultiplexAndExposureTimeList)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetPortMultiplexSequenceAndExposureTime> result = new ResultClass<RRU4DotNetEventHandler.StructSetPortMultiplexSequenceAndExposureTime>();

            if (await _setPortMultiplexSequenceAndExposureTimeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetPortMultiplexSequenceAndExposureTime);

                // The array is handed to the reader as the caller passed it. A null or empty array
                // is not checked here and goes to the reader unchanged.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetPortMultiplexSequenceAndExposureTime(portMultiplexAndExposureTimeList); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetPortMultiplexSequenceAndExposureTime.WaitAsync(_timeout))
                    {
                        // The setter's reply is read from the handler's shared field once
                        // EventSetPortMultiplexSequenceAndExposureTime has fired.
                        result.ResultData = RRU4DotNetEventHandler.DataSetPortMultiplexSequenceAndExposureTime;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setPortMultiplexSequenceAndExposureTimeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the Communication Standard
        /// </summary>
        /// <param name="communicationStandard">Communication standard to set</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetCommunicationStandard>> SetCommunicationStandardTask(tCommunicationStandard communicationStandard)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetCommunicationStandard> result = new ResultClass<RRU4DotNetEventHandler.StructSetCommunicationStandard>();

            if (await _setCommunicationStandardLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetCommunicationStandard);

                // The communication standard enum value is forwarded unchanged, and the reader's
                // return code alone decides whether the reply is awaited.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetCommunicationStandard(communicationStandard); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetCommunicationStandard.WaitAsync(_timeout))
                    {
                        // The setter's reply struct is read from the handler's shared
                        // DataSetCommunicationStandard field.
                        result.ResultData = RRU4DotNetEventHandler.DataSetCommunicationStandard;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setCommunicationStandardLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the ETSI Port Channel List for a port
        /// </summary>
        /// <param name="port">Port to set the Channellist for</param>
        /// <param name="channelList">Channellist to set</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetETSIPortChannelList>> SetETSIPortChannelListTask(byte port, byte[] channelList)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetETSIPortChannelList> result = new ResultClass<RRU4DotNetEventHandler.StructSetETSIPortChannelList>();

            if (await _setETSIPortChannelListLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetETSIPortChannelList);

                // Both port and the channelList array reference are passed to the reader as given.
                // Unlike the getter above, no CopyArray call is made here.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetETSIPortChannelList(port, channelList); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetETSIPortChannelList.WaitAsync(_timeout))
                    {
                        // The reply for this setter is read directly from the shared field without
                        // any CopyArray step.
                        result.ResultData = RRU4DotNetEventHandler.DataSetETSIPortChannelList;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setETSIPortChannelListLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the ETSI Carrier Wave Follow Up Time
        /// </summary>
        /// <param name="carrierFollowUpTime">Carrier wave follow up time to set</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetCarrierFollowUpTime>> SetCarrierFollowUpTimeTask(ushort carrierFollowUpTime)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetCarrierFollowUpTime> result = new ResultClass<RRU4DotNetEventHandler.StructSetCarrierFollowUpTime>();

            if (await _setCarrierFollowUpTimeLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetCarrierFollowUpTime);

                // carrierFollowUpTime is a ushort, so any value from 0 to 65535 reaches the reader
                // unchecked.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetCarrierFollowUpTime(carrierFollowUpTime); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetCarrierFollowUpTime.WaitAsync(_timeout))
                    {
                        // The setter's reply struct comes from the handler's shared
                        // DataSetCarrierFollowUpTime field.
                        result.ResultData = RRU4DotNetEventHandler.DataSetCarrierFollowUpTime;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setCarrierFollowUpTimeLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the ETSI Initial Q
        /// </summary>
        /// <param name="initialQ">Initial q to set</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetInitialQ>> SetInitialQTask(byte initialQ)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetInitialQ> result = new ResultClass<RRU4DotNetEventHandler.StructSetInitialQ>();

            if (await _setInitialQLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetInitialQ);

                // initialQ is a byte passed on unchanged. Any limit on its value is left to the
                // reader, which reports it through the returned error code.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetInitialQ(initialQ); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetInitialQ.WaitAsync(_timeout))
                    {
                        // The setter's reply struct comes from the handler's shared
                        // DataSetInitialQ field.
                        result.ResultData = RRU4DotNetEventHandler.DataSetInitialQ;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setInitialQLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set the ETSI _ Sel Session And Target
        /// </summary>
        /// <param name="sel">sel to set</param>
        /// <param name="session">session to set</param>
        /// <param name="target">target to set</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetSelSessionAndTarget>> SetSelSessionAndTargetTask(byte sel, byte session, byte target)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetSelSessionAndTarget> result = new ResultClass<RRU4DotNetEventHandler.StructSetSelSessionAndTarget>();

            if (await _setSelSessionAndTargetLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetSelSessionAndTarget);

                // sel, session and target are passed in this order, matching the parameter order
                // of the reader call.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetSelSessionAndTarget(sel, session, target); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetSelSessionAndTarget.WaitAsync(_timeout))
                    {
                        // The setter's reply struct comes from the handler's shared
                        // DataSetSelSessionAndTarget field.
                        result.ResultData = RRU4DotNetEventHandler.DataSetSelSessionAndTarget;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setSelSessionAndTargetLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get a parameter from the secure memory by using the according Config ID
        /// </summary>
        /// <param name="configID">Parameter to get</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetParameterByConfigID>> GetParameterByConfigIDTask(tConfigId configID)
        {
            ResultClass<RRU4DotNetEventHandler.StructGetParameterByConfigID> result = new ResultClass<RRU4DotNetEventHandler.StructGetParameterByConfigID>();

            if (await _getParameterByConfigIDLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetParameterByConfigID);

                // The reader method is named GetParameterByConfigId, which differs in case from
                // this wrapper's name. configID is forwarded unchanged.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetParameterByConfigId(configID); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetParameterByConfigID.WaitAsync(_timeout))
                    {
                        // The parameter value arrives in the handler's shared
                        // DataGetParameterByConfigID struct, which is assigned whole, with no
                        // array copy step.
                        result.ResultData = RRU4DotNetEventHandler.DataGetParameterByConfigID;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getParameterByConfigIDLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to get Select Filter data
        /// </summary>
        /// <param name="selectFilter">Select filter to get the data for</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetSelectFilterData>> GetSelectFilterDataTask(byte selectFilter)
        {
            ResultClass<RRU4DotNetEventHandler.StructGetSelectFilterData> result = new ResultClass<RRU4DotNetEventHandler.StructGetSelectFilterData>();

            if (await _getSelectFilterDataLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventGetSelectFilterData);

                // selectFilter picks which filter's data the reader reports. This method does no
                // range check on it.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.GetSelectFilterData(selectFilter); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventGetSelectFilterData.WaitAsync(_timeout))
                    {
                        // data starts as the value read from the shared field, and its MaskData is
                        // replaced next.
                        RRU4DotNetEventHandler.StructGetSelectFilterData data = RRU4DotNetEventHandler.DataGetSelectFilterData;

                        // As in GetETSIPortChannelListTask, MaskData is set from CopyArray applied
                        // to the handler's array instead of keeping the reference read from the
                        // shared field.
                        data.MaskData = CopyArray(RRU4DotNetEventHandler.DataGetSelectFilterData.MaskData);

                        // ResultData is assigned only after MaskData has been replaced.
                        result.ResultData = data;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _getSelectFilterDataLock.Release(); }
            }
            else
            {
                result.Timeout = true;
            }

            return result;
        }

        /// <summary>
        /// Can be used to set Select filter data
        /// </summary>
        /// <param name="selectFilter">Select filter to set</param>
        /// <param name="onOffFlag">flag to enable or disable</param>
        /// <param name="target">target to set</param>
        /// <param name="action">action</param>
        /// <param name="memoryBank">memory bank</param>
        /// <param name="bitPointer">pointer</param>
        /// <param name="maskBitLength">length of bitfield</param>
        /// <param name="maskData">value mask</param>
        /// <returns>Returns a ResultClass</returns>
        internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetSelectFilterData>> SetSelectFilterDataTask(byte selectFilter, tOnOffFlag onOffFlag, byte target, byte action, tTagMemoryBank memoryBank, uint bitPointer, byte maskBitLength, byte[] maskData)
        {
            ResultClass<RRU4DotNetEventHandler.StructSetSelectFilterData> result = new ResultClass<RRU4DotNetEventHandler.StructSetSelectFilterData>();

            if (await _setSelectFilterDataLock.WaitAsync(_timeout))
            {
                try { Reset(RRU4DotNetEventHandler.EventSetSelectFilterData);

                // All eight arguments are forwarded in their declared order. maskBitLength is a
                // byte, so at most 255 bits, and this method does not check maskData's length
                // against it.
                result.ReaderErrorCode = await Task.Run(() => { return _reader.SetSelectFilterData(selectFilter, onOffFlag, target, action, memoryBank, bitPointer, maskBitLength, maskData); });

                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (await RRU4DotNetEventHandler.EventSetSelectFilterData.WaitAsync(_timeout))
                    {
                        // The setter's reply struct comes from the handler's shared
                        // DataSetSelectFilterData field.
                        result.ResultData = RRU4DotNetEventHandler.DataSetSelectFilterData;
                    }
                    else
                    {
                        result.Timeout = true;
                    }
                }

                } finally { _setSelectFilterDataLock.Release(); }
            }
            else
            {
                // No filter data was sent, because the lock for this command was not free within
                // _timeout.
                result.Timeout = true;
            }

            return result;
        }
    }
}
