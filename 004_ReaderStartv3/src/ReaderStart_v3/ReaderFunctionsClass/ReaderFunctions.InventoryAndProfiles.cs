/*
 * Turns reader commands whose answers arrive through events into awaitable calls that each return
 * a ResultClass. Every method follows one path: wait on its own lock for _timeout, reset the
 * matching event in RRU4DotNetEventHandler, run the _reader call on the thread pool, and, only
 * when that call returns NOERROR, wait for the event and copy the handler's static Data field into
 * ResultData. Timeout is set when either wait fails, and the lock is released in a finally block.
 * Each command has a separate lock, so callers of the same command are serialized but different
 * commands can overlap.
 */
using System;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Threading;
using RRU4DotNetEventHandlerClass;
using RRU4DotNet;

namespace ReaderFunctionsClass
{
	public static partial class ReaderFunctions
	{
		/// <summary>
		/// Passes txBitCount, txData, rxBitCount and flagRegister straight to the reader without
		/// checking them here; the result carries the handler's response, with its RN array taken
		/// through CopyArray.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructTxGen2CommandCustomCommand>> TxGen2CommandCustomCommandTask(Byte txBitCount, Byte[] txData, Byte rxBitCount, Byte flagRegister)
		{
			ResultClass<RRU4DotNetEventHandler.StructTxGen2CommandCustomCommand> operation = new ResultClass<RRU4DotNetEventHandler.StructTxGen2CommandCustomCommand>();

			// The lock wait is bounded by _timeout; if it runs out, no command is sent and the
			// method returns with Timeout set and ReaderErrorCode left as constructed.
			if (await _txGen2CommandCustomCommandLock.WaitAsync(_timeout))
			{
				// Reset comes before the command is sent so the wait below only counts a signal
				// raised for this call; resetting after sending could discard a response that had
				// already arrived.
				try { Reset(RRU4DotNetEventHandler.EventTxGen2CommandCustomCommand);
				// Task.Run keeps the blocking reader call off the caller's thread; if the call
				// throws, the finally still releases the lock and the exception surfaces from the
				// returned task.
				operation.ReaderErrorCode = await Task.Run(() => _reader.TxGen2CommandCustomCommand(txBitCount, txData, rxBitCount, flagRegister));
				// A code other than NOERROR means no response is awaited: ResultData is left as
				// constructed and Timeout stays unset, so callers must check ReaderErrorCode
				// before reading Timeout or ResultData.
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					// This event wait is a second, separate _timeout, so a caller can wait up to
					// twice _timeout plus the reader call itself; with a _timeout of 1000 ms that
					// is about 2000 ms beyond the call.
					if (await RRU4DotNetEventHandler.EventTxGen2CommandCustomCommand.WaitAsync(_timeout))
					{
						// The handler field is read after the await resumes, so it holds whatever
						// the handler last wrote at that moment.
						RRU4DotNetEventHandler.StructTxGen2CommandCustomCommand data = RRU4DotNetEventHandler.DataTxGen2CommandCustomCommand;
						// RN is taken through CopyArray instead of keeping the handler's own array
						// reference, since the next response for this command writes to the same
						// static field.
						data.RN = CopyArray(RRU4DotNetEventHandler.DataTxGen2CommandCustomCommand.RN);
						operation.ResultData = data;
					}
					else
					{
						// Timeout here means the reader accepted the command but no response event
						// came within _timeout; ReaderErrorCode is still NOERROR in this case.
						operation.Timeout = true;
					}
				}
				} finally { _txGen2CommandCustomCommandLock.Release(); }
			}
			else
			{
				// Lock timeout and response timeout set the same flag, so callers cannot tell from
				// the result alone whether the command was ever sent.
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Reads the power for one port; port is forwarded unchecked and the response struct is
		/// assigned as it stands, with no array copied.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetPortPower>> GetPortPowerTask(Byte port)
		{
			ResultClass<RRU4DotNetEventHandler.StructGetPortPower> operation = new ResultClass<RRU4DotNetEventHandler.StructGetPortPower>();

			if (await _getPortPowerLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventGetPortPower);
				operation.ReaderErrorCode = await Task.Run(() => _reader.GetPortPower(port));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventGetPortPower.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataGetPortPower;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _getPortPowerLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Uses its own lock, separate from GetPortPowerTask's, so a get and a set can be in flight
		/// together and this class does not fix their order on the reader.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetPortPower>> SetPortPowerTask(Byte port, Byte power)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetPortPower> operation = new ResultClass<RRU4DotNetEventHandler.StructSetPortPower>();

			if (await _setPortPowerLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetPortPower);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetPortPower(port, power));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetPortPower.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetPortPower;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setPortPowerLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Sends ioCardConfigData for the card numbered ioCard; both are forwarded unchanged, and
		/// only the reader's error code or the response event decides the outcome.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetIOCardHwConfig>> SetIOCardHwConfigTask(Byte ioCard, tIOCardConfigData ioCardConfigData)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetIOCardHwConfig> operation = new ResultClass<RRU4DotNetEventHandler.StructSetIOCardHwConfig>();

			if (await _setIOCardHwConfigLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetIOCardHwConfig);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetIOCardHwConfig(ioCard, ioCardConfigData));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetIOCardHwConfig.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetIOCardHwConfig;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setIOCardHwConfigLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Takes no arguments; the version data comes back only through EventGetHwVersion and
		/// DataGetHwVersion.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetHwVersion>> GetHwVersionTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructGetHwVersion> operation = new ResultClass<RRU4DotNetEventHandler.StructGetHwVersion>();

			if (await _getHwVersionLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventGetHwVersion);
				operation.ReaderErrorCode = await Task.Run(() => _reader.GetHwVersion());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventGetHwVersion.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataGetHwVersion;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _getHwVersionLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Like TxGen2CommandCustomCommandTask, it copies the handler's struct into a local and
		/// replaces ProfileList with the CopyArray result before storing it, rather than keeping
		/// the handler's own array reference.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetProfileList>> GetProfileListTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructGetProfileList> operation = new ResultClass<RRU4DotNetEventHandler.StructGetProfileList>();

			if (await _getProfileListLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventGetProfileList);
				operation.ReaderErrorCode = await Task.Run(() => _reader.GetProfileList());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventGetProfileList.WaitAsync(_timeout))
					{
						RRU4DotNetEventHandler.StructGetProfileList data = RRU4DotNetEventHandler.DataGetProfileList;
						data.ProfileList= CopyArray(RRU4DotNetEventHandler.DataGetProfileList.ProfileList);
						operation.ResultData = data;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _getProfileListLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// allParameterSets and parameterSet are both forwarded as given; this method does not
		/// check or combine them.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructLoadFactoryDefaults>> LoadFactoryDefaultsTask(Boolean allParameterSets, Byte parameterSet)
		{
			ResultClass<RRU4DotNetEventHandler.StructLoadFactoryDefaults> operation = new ResultClass<RRU4DotNetEventHandler.StructLoadFactoryDefaults>();

			if (await _loadFactoryDefaultsLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventLoadFactoryDefaults);
				operation.ReaderErrorCode = await Task.Run(() => _reader.LoadFactoryDefaults(allParameterSets, parameterSet));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventLoadFactoryDefaults.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataLoadFactoryDefaults;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _loadFactoryDefaultsLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// profile is forwarded unchecked; a value the reader refuses shows up as a non-NOERROR
		/// ReaderErrorCode, in which case no event wait happens.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetProfile>> SetProfileTask(Byte profile)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetProfile> operation = new ResultClass<RRU4DotNetEventHandler.StructSetProfile>();

			if (await _setProfileLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetProfile);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetProfile(profile));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetProfile.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetProfile;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setProfileLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// The reader method is spelled SetParameterByConfigId while the lock, event and data
		/// fields use ConfigID; value is passed as a UInt32 whatever configID is.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetParameterByConfigID>> SetParameterByConfigIDTask(tConfigId configID, UInt32 value)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetParameterByConfigID> operation = new ResultClass<RRU4DotNetEventHandler.StructSetParameterByConfigID>();

			if (await _setParameterByConfigIDLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetParameterByConfigID);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetParameterByConfigId(configID, value));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetParameterByConfigID.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetParameterByConfigID;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setParameterByConfigIDLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// parameterSet is forwarded unchanged; the response comes from DataSetDefaultParameterSet.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetDefaultParameterSet>> SetDefaultParameterSetTask(Byte parameterSet)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetDefaultParameterSet> operation = new ResultClass<RRU4DotNetEventHandler.StructSetDefaultParameterSet>();

			if (await _setDefaultParameterSetLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetDefaultParameterSet);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetDefaultParameterSet(parameterSet));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetDefaultParameterSet.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetDefaultParameterSet;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setDefaultParameterSetLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Reads the current extended result flags through its own lock and event.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag>> GetExtendedResultFlagTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag> operation = new ResultClass<RRU4DotNetEventHandler.StructGetExtendedResultFlag>();

			if (await _getExtendedResultFlagLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventGetExtendedResultFlag);
				operation.ReaderErrorCode = await Task.Run(() => _reader.GetExtendedResultFlag());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventGetExtendedResultFlag.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataGetExtendedResultFlag;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _getExtendedResultFlagLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Get and set use separate locks, so this class does not order a get against an
		/// overlapping set of the extended result flags.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag>> SetExtendedResultFlagTask(tExtendedResultFlagMask extendedResultFlag)
		{
			ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag> operation = new ResultClass<RRU4DotNetEventHandler.StructSetExtendedResultFlag>();

			if (await _setExtendedResultFlagLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventSetExtendedResultFlag);
				operation.ReaderErrorCode = await Task.Run(() => _reader.SetExtendedResultFlag(extendedResultFlag));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventSetExtendedResultFlag.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataSetExtendedResultFlag;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _setExtendedResultFlagLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// The lock, event and data here carry a Sync suffix the method name lacks; the task
		/// completes on the first signal after the reset and returns what DataASyncGetEPCsSync
		/// holds then.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructASyncGetEPCsSync>> ASyncGetEPCsTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructASyncGetEPCsSync> operation = new ResultClass<RRU4DotNetEventHandler.StructASyncGetEPCsSync>();

			if (await _aSyncGetEPCsSyncLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventASyncGetEPCsSync);
				operation.ReaderErrorCode = await Task.Run(() => _reader.ASyncGetEPCs());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventASyncGetEPCsSync.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataASyncGetEPCsSync;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _aSyncGetEPCsSyncLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Same pattern as ASyncGetEPCsTask but with its own lock and event, so raw and normal EPC
		/// requests can run at the same time.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructASyncGetRawEPCsSync>> ASyncGetRawEPCsTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructASyncGetRawEPCsSync> operation = new ResultClass<RRU4DotNetEventHandler.StructASyncGetRawEPCsSync>();

			if (await _aSyncGetRawEPCsSyncLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventASyncGetRawEPCsSync);
				operation.ReaderErrorCode = await Task.Run(() => _reader.ASyncGetRawEPCs());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventASyncGetRawEPCsSync.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataASyncGetRawEPCsSync;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _aSyncGetRawEPCsSyncLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Completes on the first EventASyncGetTagRate signal after the reset and returns
		/// DataASyncGetTagRate as it stands at that moment.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructASyncGetTagRate>> ASyncGetTagRateTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructASyncGetTagRate> operation = new ResultClass<RRU4DotNetEventHandler.StructASyncGetTagRate>();

			if (await _aSyncGetTagRateLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventASyncGetTagRate);
				operation.ReaderErrorCode = await Task.Run(() => _reader.ASyncGetTagRate());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventASyncGetTagRate.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataASyncGetTagRate;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _aSyncGetTagRateLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Has its own lock, so it is not blocked by an ASyncGetEPCsTask holding
		/// _aSyncGetEPCsSyncLock and can be sent while that task is still waiting for its event.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructASyncStopCommand>> ASyncStopCommandTask()
		{
			ResultClass<RRU4DotNetEventHandler.StructASyncStopCommand> operation = new ResultClass<RRU4DotNetEventHandler.StructASyncStopCommand>();

			if (await _aSyncStopCommandLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventASyncStopCommand);
				operation.ReaderErrorCode = await Task.Run(() => _reader.ASyncStopCommand());
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventASyncStopCommand.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataASyncStopCommand;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _aSyncStopCommandLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
		/// <summary>
		/// Queried per port like GetPortPowerTask but under its own lock; port is forwarded
		/// unchecked and the response struct is assigned as it stands.
		/// </summary>
		internal static async Task<ResultClass<RRU4DotNetEventHandler.StructGetCableLossAndAntennaGain>> GetCableLossAndAntennaGainTask(Byte port)
		{
			ResultClass<RRU4DotNetEventHandler.StructGetCableLossAndAntennaGain> operation = new ResultClass<RRU4DotNetEventHandler.StructGetCableLossAndAntennaGain>();

			if (await _getCableLossAndAntennaGainLock.WaitAsync(_timeout))
			{
				try { Reset(RRU4DotNetEventHandler.EventGetCableLossAndAntennaGain);
				operation.ReaderErrorCode = await Task.Run(() => _reader.GetCableLossAndAntennaGain(port));
				if (operation.ReaderErrorCode == tReaderErrorCode.NOERROR)
				{
					if (await RRU4DotNetEventHandler.EventGetCableLossAndAntennaGain.WaitAsync(_timeout))
					{
						operation.ResultData = RRU4DotNetEventHandler.DataGetCableLossAndAntennaGain;
					}
					else
					{
						operation.Timeout = true;
					}
				}
				} finally { _getCableLossAndAntennaGainLock.Release(); }
			}
			else
			{
				operation.Timeout = true;
			}
			return operation;
		}
	
	}
}
