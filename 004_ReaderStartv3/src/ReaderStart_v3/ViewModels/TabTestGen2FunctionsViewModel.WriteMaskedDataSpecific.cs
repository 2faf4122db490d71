/*
 * Performs a masked write on one tag through the reader library, using the view model's current
 * password, write memory bank, write address, data and data mask, and reports the outcome as
 * status messages on the event aggregator. Failures are checked in a fixed order: reader error
 * code, then timeout, then result flag. Success is reported only when all three pass, followed by
 * one message per tag in the result's EPC list. The glow state ends as OK only on that success
 * path and as Warning otherwise.
 */
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Contracts.ViewModel;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using RRU4DotNet;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ReaderStartV3.Properties;

namespace ReaderStartV3.ViewModels
{
    #region Interface
    #endregion
    internal sealed partial class TabTestGen2FunctionsViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
	{
		#region Service functions
		/// <summary>
		/// Writes masked data
		/// </summary>
		public async Task SyncWriteMaskedDataSpecificTask(CEPC epc)
		{
			var successful = false;
			// The data and mask collections are turned into arrays at call time, so the write uses
			// whatever the view model holds at that moment.
			var result = await ReaderFunctions.SyncWriteMaskedDataSpecificTask(epc, _password, (tTagMemoryBank)_memoryBankWrite.Value, _memoryAddressWrite, _data.ToArray(), _dataMask.ToArray());
			// Checks stop at the first failure, so a timeout or result flag is never reported when
			// the reader itself returned an error.
			if (result.ReaderErrorCode != tReaderErrorCode.NOERROR)
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {TranslateReaderErrorCode.Translate(result.ReaderErrorCode)}", Classes.EnumMessageType.Error));
			else if (result.Timeout)
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {Resources.Timeout}", Classes.EnumMessageType.Error));
			else if (result.ResultData.ResultFlag != tResultFlag.NOERROR)
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {TranslateResultFlag.Translate(result.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
			else
			{
				await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SyncWriteMaskedDataSpecific: {Resources.Successful}", Classes.EnumMessageType.Info));
				// Success refers to the command as a whole: tags listed below with their own error
				// codes do not change the glow state.
				successful = true;

				foreach (var entry in result.ResultData.EPCList)
				{
					// The message text is the same in both branches; only the message type
					// differs, Info for tags without error and Error otherwise.
					if (entry.enTagErrorCode == tTagErrorCode.NOERROR)
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(entry.pEPC, " ")}: {TranslateTagErrorCode.Translate(entry.enTagErrorCode)}", Classes.EnumMessageType.Info));
					else
						await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"{Resources.Tag}: {EPCToString.FormatNullEPC(entry.pEPC, " ")}: {TranslateTagErrorCode.Translate(entry.enTagErrorCode)}", Classes.EnumMessageType.Error));
				}
			}

			// Any of the three failure branches leaves successful false, which gives Warning.
			WriteMaskedDataSpecificGlowState = successful ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Warning;
		}
		#endregion
	}
}
