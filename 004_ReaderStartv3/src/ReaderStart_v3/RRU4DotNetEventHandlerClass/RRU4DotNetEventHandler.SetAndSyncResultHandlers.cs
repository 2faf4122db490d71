/*
 * Receives the results of reader commands, with one handler per command, and passes each result to
 * whatever waits on that command. Every handler follows the same path: it writes the reader object
 * and the values it was given into that command's holder, named Data plus the command name, and
 * then calls Release on the matching Event member as its last step. The holders are members of a
 * static class, so there is one holder per command for the whole program, and a later result for
 * the same command overwrites an earlier one. Array arguments are either passed through the Copy
 * helper or duplicated into new arrays with Array.Copy before the release.
 */
using RRU4DotNet;

namespace RRU4DotNetEventHandlerClass
{
    internal static partial class RRU4DotNetEventHandler
    {
        #region SetCommunicationStandard

        //--------------------------------------------------------------
        //  处理SetCommunicationStandard命令
        private static void ResultHandlerSetCommunicationStandard(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Both values are written before EventSetCommunicationStandard is released. A waiter
            // that resumes on that release therefore finds the reader and flag of this result. If
            // Release were moved above these assignments, the holder could still show the values
            // from an earlier call when the waiter reads it.
            DataSetCommunicationStandard.RRU4 = rru4;
            DataSetCommunicationStandard.ResultFlag = resultFlag;
            EventSetCommunicationStandard.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetDefaultParameterSet

        //--------------------------------------------------------------
        //  处理SetDefaultParameterSet命令
        private static void ResultHandlerSetDefaultParameterSet(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Only the reader and the result flag arrive for this command. No parameter data is
            // stored, so DataSetDefaultParameterSet tells a reader of the holder whether the
            // command succeeded and which reader answered, nothing more.
            DataSetDefaultParameterSet.RRU4 = rru4;
            DataSetDefaultParameterSet.ResultFlag = resultFlag;
            EventSetDefaultParameterSet.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetETSIPortChannelList

        //--------------------------------------------------------------
        //  处理SetETSIPortChannelList命令
        private static void ResultHandlerSetETSIPortChannelList(CRRU4 rru4, tResultFlag resultFlag, byte port)
        {
            // The port byte is kept beside the flag so the result can be tied to a port. Suppose
            // results for port 1 and then port 2 arrive before anyone reads the holder. After the
            // second call, Port is 2 and the flag is the one that belongs to port 2. The first
            // result is gone.
            DataSetETSIPortChannelList.RRU4 = rru4;
            DataSetETSIPortChannelList.ResultFlag = resultFlag;
            DataSetETSIPortChannelList.Port = port;
            EventSetETSIPortChannelList.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetETSIPortChannelSwitchingMode

        //--------------------------------------------------------------
        //  处理SetETSIPortChannelSwitchingMode命令
        private static void ResultHandlerSetETSIPortChannelSwitchingMode(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The same two-field pattern as the other Set handlers applies here: reader, then
            // flag, then Release. The switching mode itself is not part of this callback, so the
            // holder cannot confirm which mode was applied.
            DataSetETSIPortChannelSwitchingMode.RRU4 = rru4;
            DataSetETSIPortChannelSwitchingMode.ResultFlag = resultFlag;
            EventSetETSIPortChannelSwitchingMode.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetExtendedResultFlag

        //--------------------------------------------------------------
        //  处理SetExtendedResultFlag命令
        private static void ResultHandlerSetExtendedResultFlag(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Only the outcome of setting the extended result flag is recorded here. The extended
            // flag masks stored by the Sync handlers further down come in as parameters with each
            // Sync result. They are not read from this holder.
            DataSetExtendedResultFlag.RRU4 = rru4;
            DataSetExtendedResultFlag.ResultFlag = resultFlag;
            EventSetExtendedResultFlag.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetInitialQ

        //--------------------------------------------------------------
        //  处理SetInitialQ命令
        private static void ResultHandlerSetInitialQ(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The reader reference is stored along with the flag. Where several readers are in
            // use, the code that reads DataSetInitialQ can check which reader produced this flag.
            DataSetInitialQ.RRU4 = rru4;
            DataSetInitialQ.ResultFlag = resultFlag;
            EventSetInitialQ.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetIOCardHwConfig

        //--------------------------------------------------------------
        //  处理SetIOCardHwConfig命令
        private static void ResultHandlerSetIOCardHwConfig(CRRU4 rru4, tResultFlag resultFlag, byte ioCard)
        {
            // The ioCard byte is stored next to the flag so the result can be matched to the IO
            // card it configured. The byte is kept exactly as received, with no range check, so
            // any value from 0 to 255 passes through unchanged.
            DataSetIOCardHwConfig.RRU4 = rru4;
            DataSetIOCardHwConfig.ResultFlag = resultFlag;
            DataSetIOCardHwConfig.IOCard = ioCard;
            EventSetIOCardHwConfig.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetIOCardProtocolConfig

        //--------------------------------------------------------------
        //  处理SetIOCardProtocolConfig命令
        private static void ResultHandlerSetIOCardProtocolConfig(CRRU4 rru4, tResultFlag resultFlag, byte ioCard)
        {
            // This mirrors the hardware-config handler above but fills its own holder,
            // DataSetIOCardProtocolConfig. Because the holders are separate, a protocol-config
            // result never overwrites a hardware-config result for the same card.
            DataSetIOCardProtocolConfig.RRU4 = rru4;
            DataSetIOCardProtocolConfig.ResultFlag = resultFlag;
            DataSetIOCardProtocolConfig.IOCard = ioCard;
            
            // Release follows all three assignments. Releasing before IOCard is written could let
            // the waiter see the card number left over from a previous call, paired with the new
            // flag.
            EventSetIOCardProtocolConfig.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetLicenseKey

        //--------------------------------------------------------------
        //  处理SetLicenseKey命令
        private static void ResultHandlerSetLicenseKey(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Only the outcome flag is stored. The key sent with the command is not a parameter of
            // this callback, so nothing about the key itself is kept in DataSetLicenseKey.
            DataSetLicenseKey.RRU4 = rru4;
            DataSetLicenseKey.ResultFlag = resultFlag;
            EventSetLicenseKey.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetMaxAirCommErrorCount

        //--------------------------------------------------------------
        //  处理SetMaxAirCommErrorCount命令
        private static void ResultHandlerSetMaxAirCommErrorCount(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The flag is the only result. The count that was requested does not come back through
            // this callback and so cannot be read from the holder.
            DataSetMaxAirCommErrorCount.RRU4 = rru4;
            DataSetMaxAirCommErrorCount.ResultFlag = resultFlag;
            EventSetMaxAirCommErrorCount.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetMode

        //--------------------------------------------------------------
        //  处理SetMode命令
        private static void ResultHandlerSetMode(CRRU4 rru4, tResultFlag resultFlag)
        {
            // This writes into DataSetMode and releases EventSetMode. Each handler touches only
            // its own holder and event, so results of different commands never mix, even when they
            // arrive back to back.
            DataSetMode.RRU4 = rru4;
            DataSetMode.ResultFlag = resultFlag;
            EventSetMode.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetModulationType

        //--------------------------------------------------------------
        //  处理SetModulationType命令
        private static void ResultHandlerSetModulationType(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The order is the same as in every handler in this class: all values first, Release
            // last. Any new field added to DataSetModulationType must be assigned above the
            // Release call to be visible to the waiter.
            DataSetModulationType.RRU4 = rru4;
            DataSetModulationType.ResultFlag = resultFlag;
            EventSetModulationType.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetParameterByConfigID

        //--------------------------------------------------------------
        //  处理SetParameterByConfigID命令
        private static void ResultHandlerSetParameterByConfigID(CRRU4 rru4,
                                                                tResultFlag resultFlag,
                                                                tConfigId configID)
        {
            // The tConfigId passed back is stored alongside the flag, so the result names the
            // configuration item it belongs to. If two of these results arrive before the holder
            // is read, only the second ID and flag remain.
            DataSetParameterByConfigID.RRU4 = rru4;
            DataSetParameterByConfigID.ResultFlag = resultFlag;
            DataSetParameterByConfigID.ConfigID = configID;
            EventSetParameterByConfigID.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetPortMultiplexSequenceAndExposureTime

        //--------------------------------------------------------------
        //  处理SetPortMultiplexSequenceAndExposureTime命令
        private static void ResultHandlerSetPortMultiplexSequenceAndExposureTime(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Neither the multiplex sequence nor the exposure time is returned by this callback.
            // The holder gets only the reader and the flag.
            DataSetPortMultiplexSequenceAndExposureTime.RRU4 = rru4;
            DataSetPortMultiplexSequenceAndExposureTime.ResultFlag = resultFlag;
            EventSetPortMultiplexSequenceAndExposureTime.Release();
        }
        //--------------------------------------------------------------
        #endregion

        #region SetPortPower
        //--------------------------------------------------------------
        //  处理SetPortPower命令
        private static void ResultHandlerSetPortPower(CRRU4 rru4, tResultFlag resultFlag, byte port)
        {
            // As in the ETSI channel-list handler, Port is stored with the flag, so a power result
            // can be tied to the port it was set on. The byte is not validated here.
            DataSetPortPower.RRU4 = rru4;
            DataSetPortPower.ResultFlag = resultFlag;
            DataSetPortPower.Port = port;
            EventSetPortPower.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetProfile
        //--------------------------------------------------------------
        //  处理SetProfile命令
        private static void ResultHandlerSetProfile(CRRU4 rru4, tResultFlag resultFlag)
        {
            // This stores the reader and the flag for SetProfile, then releases EventSetProfile.
            // The profile that was chosen is not echoed back.
            DataSetProfile.RRU4 = rru4;
            DataSetProfile.ResultFlag = resultFlag;
            EventSetProfile.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetSelectFilterData
        //--------------------------------------------------------------
        //  处理SetSelectFilterData命令
        private static void ResultHandlerSetSelectFilterData(CRRU4 rru4, tResultFlag resultFlag, byte filter)
        {
            // The filter byte identifies which select filter this result concerns. It is assigned
            // before Release so that the filter and the flag seen by the waiter come from the same
            // call.
            DataSetSelectFilterData.RRU4 = rru4;
            DataSetSelectFilterData.ResultFlag = resultFlag;
            DataSetSelectFilterData.Filter = filter;
            EventSetSelectFilterData.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetSelectFilterOnOff
        //--------------------------------------------------------------
        //  处理SetSelectFilterOnOff命令
        private static void ResultHandlerSetSelectFilterOnOff(CRRU4 rru4, tResultFlag resultFlag, byte filter)
        {
            // This handler has its own holder and event, separate from SetSelectFilterData, even
            // though both carry a filter byte. Switching a filter on or off and loading its data
            // therefore report through different events and cannot overwrite each other.
            DataSetSelectFilterOnOff.RRU4 = rru4;
            DataSetSelectFilterOnOff.ResultFlag = resultFlag;
            DataSetSelectFilterOnOff.Filter = filter;
            EventSetSelectFilterOnOff.Release();
        }
        //--------------------------------------------------------------
        #endregion

        #region SetSelSessionAndTarget
        //--------------------------------------------------------------
        //  处理SetSelSessionAndTarget命令
        private static void ResultHandlerSetSelSessionAndTarget(CRRU4 rru4, tResultFlag resultFlag)
        {
            // This stores only the reader and the flag. The session and target values that were
            // sent are not part of the result.
            DataSetSelSessionAndTarget.RRU4 = rru4;
            DataSetSelSessionAndTarget.ResultFlag = resultFlag;
            EventSetSelSessionAndTarget.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetTime

        //--------------------------------------------------------------
        //  处理SetTime命令
        private static void ResultHandlerSetTime(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Only the acceptance flag comes back for SetTime. No time value is stored in
            // DataSetTime.
            DataSetTime.RRU4 = rru4;
            DataSetTime.ResultFlag = resultFlag;
            EventSetTime.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncBlockEraseAny
        //--------------------------------------------------------------
        //  处理SyncBlockEraseAny命令
        private static void ResultHandlerSyncBlockEraseAny(CRRU4 rru4,
                                                           tResultFlag resultFlag,
                                                           tExtendedResultFlagMask extendedResultFlag,
                                                           tEPCListEntry[] epcList)
        {
            // Sync results carry two flags, the plain result flag and an extended flag mask, plus
            // a tag list. Both flags are stored as given. The list is passed through the Copy
            // helper, and its result is kept in EPCList instead of the epcList argument.
            DataSyncBlockEraseAny.RRU4 = rru4;
            DataSyncBlockEraseAny.ResultFlag = resultFlag;
            DataSyncBlockEraseAny.ExtendedResultFlag = extendedResultFlag;
            // Copy runs before Release, so EPCList is already filled when the event is released.
            // If Copy throws, Release is never reached and EventSyncBlockEraseAny stays unreleased
            // for this result.
            DataSyncBlockEraseAny.EPCList = Copy(epcList);
            EventSyncBlockEraseAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncBlockEraseSpecific
        //--------------------------------------------------------------
        //  处理SyncBlockEraseSpecific命令
        private static void ResultHandlerSyncBlockEraseSpecific(CRRU4 rru4,
                                                                tResultFlag resultFlag,
                                                                tExtendedResultFlagMask extendedResultFlag,
                                                                tEPCListEntry[] epcList)
        {
            // This is identical in shape to the Any variant but writes its own holder and event.
            // Erasing any tag and erasing a specific tag can therefore be awaited independently,
            // without one result replacing the other.
            DataSyncBlockEraseSpecific.RRU4 = rru4;
            DataSyncBlockEraseSpecific.ResultFlag = resultFlag;
            DataSyncBlockEraseSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncBlockEraseSpecific.EPCList = Copy(epcList);
            EventSyncBlockEraseSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncGetEPCs
        //--------------------------------------------------------------
        //  处理SyncGetEPCs命令
        public static void ResultHandlerSyncGetEPCs(CRRU4 rru4,
                                                    tResultFlag resultFlag,
                                                    tExtendedResultFlagMask extendedResultFlag,
                                                    tEPCListEntry[] epcList)
        {
            // This handler is public, but the enclosing class is internal, so it is still
            // reachable only from within this assembly. The inventory result is stored the same
            // way as the other Sync results: flags, then the list via Copy, then Release.
            DataSyncGetEPCs.RRU4 = rru4;
            DataSyncGetEPCs.ResultFlag = resultFlag;
            DataSyncGetEPCs.ExtendedResultFlag = extendedResultFlag;
            DataSyncGetEPCs.EPCList = Copy(epcList);
            EventSyncGetEPCs.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncRSSILEDBarSpecific
        //--------------------------------------------------------------
        //  处理SyncRSSILEDBarSpecific命令
        public static void ResultHandlerSyncRSSILEDBarSpecific(CRRU4 rru4,
                                                   tResultFlag resultFlag,
                                                   tExtendedResultFlagMask extendedResultFlag,
                                                   tEPCListEntry[] epcList)
        {
            // This follows the four-value Sync pattern: reader, result flag, extended flag mask
            // and the list via Copy. EventSyncRSSILEDBarSpecific is released only after all four
            // are set.
            DataSyncRSSILEDBarSpecific.RRU4 = rru4;
            DataSyncRSSILEDBarSpecific.ResultFlag = resultFlag;
            DataSyncRSSILEDBarSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncRSSILEDBarSpecific.EPCList = Copy(epcList);
            EventSyncRSSILEDBarSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncKillAny
        //--------------------------------------------------------------
        //  处理SyncKillAny命令
        private static void ResultHandlerSyncKillAny(CRRU4 rru4,
                                                     tResultFlag resultFlag,
                                                     tExtendedResultFlagMask extendedResultFlag,
                                                     tEPCListEntry[] epcList)
        {
            // This kill result is stored in DataSyncKillAny and reported through EventSyncKillAny.
            // These are separate from the Specific kill pair below.
            DataSyncKillAny.RRU4 = rru4;
            DataSyncKillAny.ResultFlag = resultFlag;
            DataSyncKillAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncKillAny.EPCList = Copy(epcList);
            EventSyncKillAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncKillSpecific
        //--------------------------------------------------------------
        //  处理SyncKillSpecific命令
        private static void ResultHandlerSyncKillSpecific(CRRU4 rru4,
                                                          tResultFlag resultFlag,
                                                          tExtendedResultFlagMask extendedResultFlag,
                                                          tEPCListEntry[] epcList)
        {
            // This has the same steps as SyncKillAny, but the values land in DataSyncKillSpecific.
            // A waiter on one kill event never sees the other's list.
            DataSyncKillSpecific.RRU4 = rru4;
            DataSyncKillSpecific.ResultFlag = resultFlag;
            DataSyncKillSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncKillSpecific.EPCList = Copy(epcList);
            EventSyncKillSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncLockAny
        //--------------------------------------------------------------
        //  处理SyncLockAny命令
        private static void ResultHandlerSyncLockAny(CRRU4 rru4,
                                                     tResultFlag resultFlag,
                                                     tExtendedResultFlagMask extendedResultFlag,
                                                     tEPCListEntry[] epcList)
        {
            // The lock results for any tag go to DataSyncLockAny. The extended mask is stored as
            // received, without any bits being tested or changed here.
            DataSyncLockAny.RRU4 = rru4;
            DataSyncLockAny.ResultFlag = resultFlag;
            DataSyncLockAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncLockAny.EPCList = Copy(epcList);
            EventSyncLockAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncLockSpecific
        //--------------------------------------------------------------
        //  处理SyncLockSpecific命令
        private static void ResultHandlerSyncLockSpecific(CRRU4 rru4,
                                                          tResultFlag resultFlag,
                                                          tExtendedResultFlagMask extendedResultFlag,
                                                          tEPCListEntry[] epcList)
        {
            // This is the Specific counterpart of the lock handler above. It stores the same four
            // values into its own holder before releasing EventSyncLockSpecific.
            DataSyncLockSpecific.RRU4 = rru4;
            DataSyncLockSpecific.ResultFlag = resultFlag;
            DataSyncLockSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncLockSpecific.EPCList = Copy(epcList);
            EventSyncLockSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadDataAny
        //--------------------------------------------------------------
        //  处理SyncReadDataAny命令
        public static void ResultHandlerSyncReadDataAny(CRRU4 rru4,
                                                        tResultFlag resultFlag,
                                                        tExtendedResultFlagMask extendedResultFlag,
                                                        tEPCListEntry[] epcList)
        {
            // No separate data argument is passed to this read handler. The two flags and the list
            // stored in EPCList are all it keeps for the waiter.
            DataSyncReadDataAny.RRU4 = rru4;
            DataSyncReadDataAny.ResultFlag = resultFlag;
            DataSyncReadDataAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadDataAny.EPCList = Copy(epcList);
            EventSyncReadDataAny.Release();
        }

        #endregion

        #region SyncReadAfterWriteAny

        //--------------------------------------------------------------
        //  处理SyncReadAfterWriteAny命令
        public static void ResultHandlerSyncReadAfterWriteAny(CRRU4 rru4,
                                                              tResultFlag resultFlag,
                                                              tExtendedResultFlagMask extendedResultFlag,
                                                              tEPCListEntry[] epcList)
        {
            // The read-after-write result is stored with the same four assignments as the plain
            // read. EventSyncReadAfterWriteAny is released last.
            DataSyncReadAfterWriteAny.RRU4 = rru4;
            DataSyncReadAfterWriteAny.ResultFlag = resultFlag;
            DataSyncReadAfterWriteAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadAfterWriteAny.EPCList = Copy(epcList);
            EventSyncReadAfterWriteAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadDataUntilEndOfBankAny

        //--------------------------------------------------------------
        //  处理SyncReadDataUntilEndOfBankAny命令
        public static void ResultHandlerSyncReadDataUntilEndOfBankAny(CRRU4 rru4,
                                                                      tResultFlag resultFlag,
                                                                      tExtendedResultFlagMask extendedResultFlag,
                                                                      tEPCListEntry[] epcList)
        {
            // For reads up to the end of a bank, the result shape is the same as other reads. The
            // reader, flags and copied list are written into DataSyncReadDataUntilEndOfBankAny
            // before the release.
            DataSyncReadDataUntilEndOfBankAny.RRU4 = rru4;
            DataSyncReadDataUntilEndOfBankAny.ResultFlag = resultFlag;
            DataSyncReadDataUntilEndOfBankAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadDataUntilEndOfBankAny.EPCList = Copy(epcList);
            EventSyncReadDataUntilEndOfBankAny.Release();
        }
        //--------------------------------------------------------------


        #endregion

        #region SyncMultiReadDataAny

        //--------------------------------------------------------------
        //  处理SyncMultiReadDataAny命令
        public static void ResultHandlerSyncMultiReadDataAny(CRRU4 rru4,
                                                             tResultFlag resultFlag,
                                                             tExtendedResultFlagMask extendedResultFlag,
                                                             tEPCListEntry[] epcList)
        {
            // The multi-read result is kept in its own holder. A single-read result arriving in
            // between cannot overwrite it, because that goes to DataSyncReadDataAny.
            DataSyncMultiReadDataAny.RRU4 = rru4;
            DataSyncMultiReadDataAny.ResultFlag = resultFlag;
            DataSyncMultiReadDataAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncMultiReadDataAny.EPCList = Copy(epcList);
            EventSyncMultiReadDataAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadAndAuthenticateAny

        //--------------------------------------------------------------
        //  处理SyncReadAndAuthenticateAny命令
        public static void ResultHandlerSyncReadAndAuthenticateAny(CRRU4 rru4,
                                                                   tResultFlag resultFlag,
                                                                   tExtendedResultFlagMask extendedResultFlag,
                                                                   tEPCListEntry[] epcList)
        {
            // The read-and-authenticate result carries no extra parameter beyond the Sync pattern.
            // Any authentication outcome can only appear through the flags or the list stored
            // here.
            DataSyncReadAndAuthenticateAny.RRU4 = rru4;
            DataSyncReadAndAuthenticateAny.ResultFlag = resultFlag;
            DataSyncReadAndAuthenticateAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadAndAuthenticateAny.EPCList = Copy(epcList);
            EventSyncReadAndAuthenticateAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadDataSpecific
        //--------------------------------------------------------------
        //  处理SyncReadDataSpecific命令
        internal static void ResultHandlerSyncReadDataSpecific(CRRU4 rru4,
                                                               tResultFlag resultFlag,
                                                               tExtendedResultFlagMask extendedResultFlag,
                                                               tEPCListEntry[] epcList)
        {
            // This is marked internal rather than private, which is the only difference from its
            // private neighbours. The stored values and the order of steps are the same.
            DataSyncReadDataSpecific.RRU4 = rru4;
            DataSyncReadDataSpecific.ResultFlag = resultFlag;
            DataSyncReadDataSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadDataSpecific.EPCList = Copy(epcList);
            EventSyncReadDataSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadAfterWriteSpecific

        //--------------------------------------------------------------
        //  处理SyncReadAfterWriteSpecific命令
        internal static void ResultHandlerSyncReadAfterWriteSpecific(CRRU4 rru4,
                                                                     tResultFlag resultFlag,
                                                                     tExtendedResultFlagMask extendedResultFlag,
                                                                     tEPCListEntry[] epcList)
        {
            // This is the Specific counterpart of read-after-write. It uses its own holder, so
            // results for the Any and Specific forms stay apart.
            DataSyncReadAfterWriteSpecific.RRU4 = rru4;
            DataSyncReadAfterWriteSpecific.ResultFlag = resultFlag;
            DataSyncReadAfterWriteSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadAfterWriteSpecific.EPCList = Copy(epcList);
            EventSyncReadAfterWriteSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadDataUntilEndOfBankSpecific

        //--------------------------------------------------------------
        //  处理SyncReadDataUntilEndOfBankSpecific命令
        private static void ResultHandlerSyncReadDataUntilEndOfBankSpecific(CRRU4 rru4,
                                                                            tResultFlag resultFlag,
                                                                            tExtendedResultFlagMask extendedResultFlag,
                                                                            tEPCListEntry[] epcList)
        {
            // This fills DataSyncReadDataUntilEndOfBankSpecific with the reader, both flags and
            // the copied list, and then releases the matching event.
            DataSyncReadDataUntilEndOfBankSpecific.RRU4 = rru4;
            DataSyncReadDataUntilEndOfBankSpecific.ResultFlag = resultFlag;
            DataSyncReadDataUntilEndOfBankSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadDataUntilEndOfBankSpecific.EPCList = Copy(epcList);
            EventSyncReadDataUntilEndOfBankSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncMultiReadDataSpecific

        //--------------------------------------------------------------
        //  处理SyncMultiReadDataSpecific命令
        private static void ResultHandlerSyncMultiReadDataSpecific(CRRU4 rru4,
                                                                   tResultFlag resultFlag,
                                                                   tExtendedResultFlagMask extendedResultFlag,
                                                                   tEPCListEntry[] epcList)
        {
            // Multi-read on a specific tag stores its result the same way as the Any form, in a
            // separate holder and with a separate event.
            DataSyncMultiReadDataSpecific.RRU4 = rru4;
            DataSyncMultiReadDataSpecific.ResultFlag = resultFlag;
            DataSyncMultiReadDataSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncMultiReadDataSpecific.EPCList = Copy(epcList);
            EventSyncMultiReadDataSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncReadAndAuthenticateSpecific

        //--------------------------------------------------------------
        //  处理SyncReadAndAuthenticateSpecific命令
        private static void ResultHandlerSyncReadAndAuthenticateSpecific(CRRU4 rru4,
                                                                         tResultFlag resultFlag,
                                                                         tExtendedResultFlagMask extendedResultFlag,
                                                                         tEPCListEntry[] epcList)
        {
            // The reader and flags are stored first, then the list through Copy.
            // EventSyncReadAndAuthenticateSpecific is released only once EPCList is set.
            DataSyncReadAndAuthenticateSpecific.RRU4 = rru4;
            DataSyncReadAndAuthenticateSpecific.ResultFlag = resultFlag;
            DataSyncReadAndAuthenticateSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncReadAndAuthenticateSpecific.EPCList = Copy(epcList);
            EventSyncReadAndAuthenticateSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncWriteDataAny

        //--------------------------------------------------------------
        //  处理SyncWriteDataAny命令
        private static void ResultHandlerSyncWriteDataAny(CRRU4 rru4,
                                                          tResultFlag resultFlag,
                                                          tExtendedResultFlagMask extendedResultFlag,
                                                          tEPCListEntry[] epcList)
        {
            // A write to any tag reports through the same four values as the reads. The waiter
            // finds the outcome in the flags and in EPCList.
            DataSyncWriteDataAny.RRU4 = rru4;
            DataSyncWriteDataAny.ResultFlag = resultFlag;
            DataSyncWriteDataAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteDataAny.EPCList = Copy(epcList);
            EventSyncWriteDataAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncWriteDataSpecific

        //--------------------------------------------------------------
        //  处理SyncWriteDataSpecific命令
        private static void ResultHandlerSyncWriteDataSpecific(CRRU4 rru4,
                                                               tResultFlag resultFlag,
                                                               tExtendedResultFlagMask extendedResultFlag,
                                                               tEPCListEntry[] epcList)
        {
            // This is the specific-tag write. It has the same assignments as SyncWriteDataAny but
            // a different holder and event.
            DataSyncWriteDataSpecific.RRU4 = rru4;
            DataSyncWriteDataSpecific.ResultFlag = resultFlag;
            DataSyncWriteDataSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteDataSpecific.EPCList = Copy(epcList);
            EventSyncWriteDataSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncWriteEPCToSingleTag

        //--------------------------------------------------------------
        //  处理SyncWriteEPCToSingleTag命令
        private static void ResultHandlerSyncWriteEPCToSingleTag(CRRU4 rru4,
                                                                 tResultFlag resultFlag,
                                                                 tExtendedResultFlagMask extendedResultFlag,
                                                                 tEPCListEntry[] epcList)
        {
            // Even though this write targets a single tag, the result still arrives as an array.
            // The array goes through Copy like every other Sync list.
            DataSyncWriteEPCToSingleTag.RRU4 = rru4;
            DataSyncWriteEPCToSingleTag.ResultFlag = resultFlag;
            DataSyncWriteEPCToSingleTag.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteEPCToSingleTag.EPCList = Copy(epcList);
            EventSyncWriteEPCToSingleTag.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncWriteMaskedDataAny

        //--------------------------------------------------------------
        //  处理SyncWriteMaskedDataAny命令
        private static void ResultHandlerSyncWriteMaskedDataAny(CRRU4 rru4,
                                                                tResultFlag resultFlag,
                                                                tExtendedResultFlagMask extendedResultFlag,
                                                                tEPCListEntry[] epcList)
        {
            // The masked write on any tag stores reader, result flag, extended mask and the copied
            // list, then releases EventSyncWriteMaskedDataAny.
            DataSyncWriteMaskedDataAny.RRU4 = rru4;
            DataSyncWriteMaskedDataAny.ResultFlag = resultFlag;
            DataSyncWriteMaskedDataAny.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteMaskedDataAny.EPCList = Copy(epcList);
            EventSyncWriteMaskedDataAny.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SyncWriteMaskedDataSpecific

        //--------------------------------------------------------------
        //  处理SyncWriteMaskedDataSpecific命令
        private static void ResultHandlerSyncWriteMaskedDataSpecific(CRRU4 rru4,
                                                                     tResultFlag resultFlag,
                                                                     tExtendedResultFlagMask extendedResultFlag,
                                                                     tEPCListEntry[] epcList)
        {
            // This is the specific form of the masked write. Its holder is separate from the Any
            // form, so the two results do not overwrite each other.
            DataSyncWriteMaskedDataSpecific.RRU4 = rru4;
            DataSyncWriteMaskedDataSpecific.ResultFlag = resultFlag;
            DataSyncWriteMaskedDataSpecific.ExtendedResultFlag = extendedResultFlag;
            DataSyncWriteMaskedDataSpecific.EPCList = Copy(epcList);
            EventSyncWriteMaskedDataSpecific.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region GetAntennaList

        //--------------------------------------------------------------
        //  处理GetAntennaList命令
        private static void ResultHandlerGetAntennaList(CRRU4 rru4, byte antennaPortMask)
        {
            // This result has no result flag: the reader reports only a byte of antenna ports. The
            // byte is stored as received, without being split into bits, so any interpretation of
            // AntennaPortMask is left to the code that reads it.
            DataGetAntennaList.RRU4 = rru4;
            DataGetAntennaList.AntennaPortMask = antennaPortMask;
            EventGetAntennaList.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetAntenna

        //--------------------------------------------------------------
        //  处理SetAntenna命令
        private static void ResultHandlerSetAntenna(CRRU4 rru4, tResultFlag resultFlag)
        {
            // SetAntenna returns only the flag. The antenna that was selected is not repeated in
            // the holder.
            DataSetAntenna.RRU4 = rru4;
            DataSetAntenna.ResultFlag = resultFlag;
            EventSetAntenna.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region SetFrequency

        //--------------------------------------------------------------
        //  处理SetFrequency命令
        private static void ResultHandlerSetFrequency(CRRU4 rru4, tResultFlag resultFlag)
        {
            // SetFrequency also returns only the flag. The frequency value sent with the command
            // is not stored here.
            DataSetFrequency.RRU4 = rru4;
            DataSetFrequency.ResultFlag = resultFlag;
            EventSetFrequency.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region GetNoiseValue

        //--------------------------------------------------------------
        //  处理GetNoiseValue命令
        private static void ResultHandlerGetNoiseValue(CRRU4 rru4,
                                                       tResultFlag resultFlag,
                                                       byte noiseValue,
                                                       short noiseLevel)
        {
            // Two measurements come back. noiseValue is a byte, holding 0 to 255, and noiseLevel
            // is a signed short, so it can hold negative values from -32768 to 32767. Both are
            // stored with the flag before the release.
            DataGetNoiseValue.RRU4 = rru4;
            DataGetNoiseValue.ResultFlag = resultFlag;
            DataGetNoiseValue.NoiseValue = noiseValue;
            DataGetNoiseValue.NoiseLevel = noiseLevel;
            EventGetNoiseValue.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region GetETSILBTReferenceNoiseValue

        //--------------------------------------------------------------
        //  处理GetETSILBTReferenceNoiseValue命令
        private static void ResultHandlerGetETSILBTReferenceNoiseValue(CRRU4 rru4, byte noiseValue)
        {
            // There is no flag for this command. The byte parameter named noiseValue is stored
            // under ETSILBTReferenceNoiseValue, not under a NoiseValue field as in GetNoiseValue
            // above.
            DataGetETSILBTReferenceNoiseValue.RRU4 = rru4;
            DataGetETSILBTReferenceNoiseValue.ETSILBTReferenceNoiseValue = noiseValue;
            EventGetETSILBTReferenceNoiseValue.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region EN302208TestmodulationOnOff

        //--------------------------------------------------------------
        //  处理EN302208TestmodulationOnOff命令
        private static void ResultHandlerEN302208TestmodulationOnOff(CRRU4 rru4, tResultFlag resultFlag)
        {
            // Only the flag is returned for switching this test modulation. The on or off state
            // itself is not stored in the holder.
            DataEN302208TestmodulationOnOff.RRU4 = rru4;
            DataEN302208TestmodulationOnOff.ResultFlag = resultFlag;
            EventEN302208TestmodulationOnOff.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region CarrierOnOff

        //--------------------------------------------------------------
        //  处理CarrierOnOff命令
        private static void ResultHandlerCarrierOnOff(CRRU4 rru4, tResultFlag resultFlag)
        {
            // CarrierOnOff stores the reader and flag and releases EventCarrierOnOff. The
            // requested carrier state is not echoed back.
            DataCarrierOnOff.RRU4 = rru4;
            DataCarrierOnOff.ResultFlag = resultFlag;
            EventCarrierOnOff.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region CustomCommand

        //--------------------------------------------------------------
        //  处理CustomCommand命令
        private static void ResultHandlerReaderCustomCommand(CRRU4 rru4,
                                                             ushort resultCommandId,
                                                             byte[] data)
        {
            // The holder is DataReaderCustomCommand, but the event released is EventCustomCommand,
            // not EventReaderCustomCommand. Any renaming must keep this pair matched. The result
            // command ID is stored as the 16-bit value received.
            DataReaderCustomCommand.RRU4 = rru4;
            DataReaderCustomCommand.ResultCommandId = resultCommandId;
            // A new array of the same length is made and filled with Array.Copy, so the holder
            // does not keep the caller's array. A 6-byte reply copies indices 0 to 5, and a
            // zero-length reply gives an empty array. A null data throws at data.Length before
            // Release runs.
            DataReaderCustomCommand.Data = new byte[data.Length];
            System.Array.Copy(data, DataReaderCustomCommand.Data, data.Length);
            EventCustomCommand.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region RandomModulationOnOff

        //--------------------------------------------------------------
        //  处理RandomModulationOnOff命令
        private static void ResultHandlerRandomModulationOnOff(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The random modulation switch reports only its flag, stored in
            // DataRandomModulationOnOff before the release.
            DataRandomModulationOnOff.RRU4 = rru4;
            DataRandomModulationOnOff.ResultFlag = resultFlag;
            EventRandomModulationOnOff.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region MeasureTxPower

        //--------------------------------------------------------------
        //  处理MeasureTxPower命令
        private static void ResultHandlerMeasureTxPower(CRRU4 rru4, float udwValue)
        {
            // No result flag exists for this measurement. The float passed in as udwValue is
            // stored as Value, and that is the whole result.
            DataMeasureTxPower.RRU4 = rru4;
            DataMeasureTxPower.Value = udwValue;
            EventMeasureTxPower.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region MeasureRxPower

        //--------------------------------------------------------------
        //  处理MeasureRxPower命令
        private static void ResultHandlerMeasureRxPower(CRRU4 rru4, float udwValue)
        {
            // The receive-power measurement follows the same steps as the transmit one, but into
            // DataMeasureRxPower and EventMeasureRxPower.
            DataMeasureRxPower.RRU4 = rru4;
            DataMeasureRxPower.Value = udwValue;
            EventMeasureRxPower.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region MeasureVSWR

        //--------------------------------------------------------------
        //  处理MeasureVSWR命令
        private static void ResultHandlerMeasureVSWR(CRRU4 rru4, float udwValue)
        {
            // The VSWR reading is stored as a float in Value. As with the other measurements,
            // there is no flag.
            DataMeasureVSWR.RRU4 = rru4;
            DataMeasureVSWR.Value = udwValue;
            EventMeasureVSWR.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region StartInventory

        //--------------------------------------------------------------
        //  处理StartInventory命令
        private static void ResultHandlerStartInventory(CRRU4 rru4, tResultFlag resultFlag)
        {
            // This handler receives no tag list. It stores only the flag that answers the start
            // request.
            DataStartInventory.RRU4 = rru4;
            DataStartInventory.ResultFlag = resultFlag;
            EventStartInventory.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region OpenNoninventoriedTag

        //--------------------------------------------------------------
        //  处理OpenNoninventoriedTag命令
        private static void ResultHandlerOpenNoninventoriedTag(CRRU4 rru4,
                                                               tResultFlag resultFlag,
                                                               tExtendedResultFlagMask extendedResultFlag,
                                                               tEPCListEntry[] epcList)
        {
            // Opening a tag that has not been inventoried returns a full Sync-style result. Both
            // flags and the copied list are stored before EventOpenNoninventoriedTag is released.
            DataOpenNoninventoriedTag.RRU4 = rru4;
            DataOpenNoninventoriedTag.ResultFlag = resultFlag;
            DataOpenNoninventoriedTag.ExtendedResultFlag = extendedResultFlag;
            DataOpenNoninventoriedTag.EPCList = Copy(epcList);
            EventOpenNoninventoriedTag.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region OpenSpecificTag

        //--------------------------------------------------------------
        //  处理OpenSpecificTag命令
        private static void ResultHandlerOpenSpecificTag(CRRU4 rru4,
                                                         tResultFlag resultFlag,
                                                         tExtendedResultFlagMask extendedResultFlag,
                                                         tEPCListEntry[] epcList)
        {
            // This uses the same four assignments as the non-inventoried open, but into
            // DataOpenSpecificTag, so the two open commands report separately.
            DataOpenSpecificTag.RRU4 = rru4;
            DataOpenSpecificTag.ResultFlag = resultFlag;
            DataOpenSpecificTag.ExtendedResultFlag = extendedResultFlag;
            DataOpenSpecificTag.EPCList = Copy(epcList);
            EventOpenSpecificTag.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandSelect

        //--------------------------------------------------------------
        //  处理TxGen2CommandSelect命令
        private static void ResultHandlerTxGen2CommandSelect(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The Select command yields only a flag. Select itself produces no tag data, so
            // nothing else is stored.
            DataTxGen2CommandSelect.RRU4 = rru4;
            DataTxGen2CommandSelect.ResultFlag = resultFlag;
            EventTxGen2CommandSelect.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandACK

        //--------------------------------------------------------------
        //  处理TxGen2CommandACK命令
        private static void ResultHandlerTxGen2CommandACK(CRRU4 rru4,
                                                          tResultFlag resultFlag,
                                                          ushort[] pc,
                                                          CEPC epc)
        {
            // The ACK result carries the tag's PC words and an EPC object, in addition to the
            // flag. All three are placed in DataTxGen2CommandACK before the release.
            DataTxGen2CommandACK.RRU4 = rru4;
            DataTxGen2CommandACK.ResultFlag = resultFlag;
            // A new CEPC is built from the value epc.GetEPC() returns, instead of storing the epc
            // argument. A null epc throws here, before Release.
            DataTxGen2CommandACK.EPC = new CEPC(epc.GetEPC());
            // pc is duplicated into a fresh array of equal length. For a pc of two words, both
            // words are copied into PC. A null pc throws before EventTxGen2CommandACK is released.
            DataTxGen2CommandACK.PC = new ushort[pc.Length];
            System.Array.Copy(pc, DataTxGen2CommandACK.PC, pc.Length);
            EventTxGen2CommandACK.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandNAK

        //--------------------------------------------------------------
        //  处理TxGen2CommandNAK命令
        private static void ResultHandlerTxGen2CommandNAK(CRRU4 rru4, tResultFlag resultFlag)
        {
            // The NAK reply carries no data, only the flag.
            DataTxGen2CommandNAK.RRU4 = rru4;
            DataTxGen2CommandNAK.ResultFlag = resultFlag;
            EventTxGen2CommandNAK.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandReqRN

        //--------------------------------------------------------------
        //  处理TxGen2CommandReqRN命令
        private static void ResultHandlerTxGen2CommandReqRN(CRRU4 rru4, tResultFlag resultFlag, ushort rn)
        {
            // The 16-bit rn from the reply is kept in RN next to the flag. It is assigned before
            // the release so the waiter sees the value that belongs to this reply.
            DataTxGen2CommandReqRN.RRU4 = rru4;
            DataTxGen2CommandReqRN.ResultFlag = resultFlag;
            DataTxGen2CommandReqRN.RN = rn;
            EventTxGen2CommandReqRN.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandAccess

        //--------------------------------------------------------------
        //  处理TxGen2CommandAccess命令
        private static void ResultHandlerTxGen2CommandAccess(CRRU4 rru4, tResultFlag resultFlag, ushort handle)
        {
            // The handle returned for the Access command is stored in Handle. A later Access
            // result replaces it, because there is only one holder.
            DataTxGen2CommandAccess.RRU4 = rru4;
            DataTxGen2CommandAccess.ResultFlag = resultFlag;
            DataTxGen2CommandAccess.Handle = handle;
            EventTxGen2CommandAccess.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandRead

        //--------------------------------------------------------------
        //  处理TxGen2CommandRead命令
        private static void ResultHandlerTxGen2CommandRead(CRRU4 rru4,
                                                           tResultFlag resultFlag,
                                                           tTagErrorCode tagErrorCode,
                                                           ushort handle, ushort[] data
            )
        {
            // A read reply carries a tag error code and a handle as well as the flag. All are
            // stored before the data array is duplicated and the event is released.
            DataTxGen2CommandRead.RRU4 = rru4;
            DataTxGen2CommandRead.ResultFlag = resultFlag;
            DataTxGen2CommandRead.TagErrorCode = tagErrorCode;
            DataTxGen2CommandRead.Handle = handle;
            // Data is copied into a new ushort array. Three words read become a three-element
            // array with the same values, an empty read gives a zero-length array, and a null data
            // throws before Release.
            DataTxGen2CommandRead.Data = new ushort[data.Length];
            System.Array.Copy(data, DataTxGen2CommandRead.Data, data.Length);
            EventTxGen2CommandRead.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandWrite

        //--------------------------------------------------------------
        //  处理TxGen2CommandWrite命令
        private static void ResultHandlerTxGen2CommandWrite(CRRU4 rru4,
                                                            tResultFlag resultFlag,
                                                            tTagErrorCode tagErrorCode,
                                                            ushort handle
            )
        {
            // A write reply returns no data, only the flag, the tag error code and the handle.
            // These are stored in DataTxGen2CommandWrite.
            DataTxGen2CommandWrite.RRU4 = rru4;
            DataTxGen2CommandWrite.ResultFlag = resultFlag;
            DataTxGen2CommandWrite.TagErrorCode = tagErrorCode;
            DataTxGen2CommandWrite.Handle = handle;
            EventTxGen2CommandWrite.Release();
        }
        //--------------------------------------------------------------

        #endregion

        #region TxGen2CommandKill

        //--------------------------------------------------------------
        //  处理TxGen2CommandKill命令
        private static void ResultHandlerTxGen2CommandKill(CRRU4 rru4,
                                                           tResultFlag resultFlag,
                                                           tTagErrorCode tagErrorCode,
                                                           ushort handle
            )
        {
            // This is the kill reply, with the same three values as the write reply. It is stored
            // in its own holder and released through EventTxGen2CommandKill.
            DataTxGen2CommandKill.RRU4 = rru4;
            DataTxGen2CommandKill.ResultFlag = resultFlag;
            DataTxGen2CommandKill.TagErrorCode = tagErrorCode;
            DataTxGen2CommandKill.Handle = handle;
            EventTxGen2CommandKill.Release();
        }
        //--------------------------------------------------------------

        #endregion
    }
}
