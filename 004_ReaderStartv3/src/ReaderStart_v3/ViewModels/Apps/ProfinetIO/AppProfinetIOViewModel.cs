/*
 * Manages the license on a reader's Profinet IO function: reading the hardware key and license
 * key, writing a new license key and requesting a release key, each through
 * ReaderFunctions.ProfinetIOTask. Each private ...Task method checks the response in the same
 * order: reader error code, then timeout, then result flag, then (for the get calls) data length.
 * It sets the matching glow state to OK or Warning and publishes a status message. The get methods
 * then assign properties such as HardwareKey, using null or defaults on any failure. The public
 * overrides set IsBusy around these calls and chain follow-up reads. Activation and release open
 * dialogs that are handed this view model.
 */
using Caliburn.Micro;
using Effects;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels.Apps.LicenseManagement;
using ReaderStartV3LicenseManagement;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace ReaderStartV3.ViewModels.Apps.ProfinetIO
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import.
    /// </summary>
    [Export(typeof(AppProfinetIOViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class AppProfinetIOViewModel : AppLicenseManagementClass
    {
        /// <summary>
        /// Receives every status message, as StatusDataClass with Info on success or Error on
        /// failure.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;

        #region GetHardwareKey
        public override async Task GetHardwareKey()
        {
            IsBusy = true;
            await GetHardwareKeyTask();
            IsBusy = false;
        }
        #endregion

        #region GetLicenseKey
        public override async Task GetLicenseKey()
        {
            IsBusy = true;
            await GetLicenseKeyTask();
            IsBusy = false;
        }
        #endregion

        #region SetLicenseKey
        /// <summary>
        /// Re-reads the license key after writing, even if the write failed, so the shown license
        /// fields match what the reader now reports.
        /// </summary>
        public override async Task SetLicenseKey()
        {
            IsBusy = true;
            await SetLicenseKeyTask();
            await GetLicenseKeyTask();
            IsBusy = false;
        }
        #endregion

        #region GetReleaseKey
        public override async Task GetReleaseKey()
        {
            IsBusy = true;
            await GetReleaseKeyTask();
            IsBusy = false;
        }
        #endregion

        #region ActivateLicense
        /// <summary>
        /// The dialog is given this instance through LicenseManagementViewModel, so it can act on
        /// this view model.
        /// </summary>
        public override async Task ActivateLicense()
        {
            var viewModel = IoC.Get<WindowLicenseManagementActivateViewModel>();
            viewModel.LicenseManagementViewModel = this;
            await _dialogManager.ShowDialogAsync(viewModel);
        }
        #endregion

        #region ReleaseLicense
        public override async Task ReleaseLicense()
        {
            // Asks for Yes/No confirmation first. Only Yes opens the release dialog; any other
            // answer returns without doing anything.
            var viewModelWindowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.ReleaseLicense, Resources.AreYouSureToReleaseLicense + Environment.NewLine + Environment.NewLine + Resources.Continue + "?", MessageBoxImage.Exclamation, MessageBoxButton.YesNo, false);
            var result = await _dialogManager.ShowDialogAsync(viewModelWindowMessageBoxViewModel);
            if (result == MessageBoxResult.Yes)
            {
                var viewModelWindowLicenseManagementReleaseViewModel = IoC.Get<WindowLicenseManagementReleaseViewModel>();
                viewModelWindowLicenseManagementReleaseViewModel.LicenseManagementViewModel = this;
                await _dialogManager.ShowDialogAsync(viewModelWindowLicenseManagementReleaseViewModel);
                return;
            }
            return;
        }
        #endregion

        /// <summary>
        /// MEF supplies both services when it creates the instance.
        /// </summary>
        [ImportingConstructor]
        public AppProfinetIOViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager)
        {
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
        }

        #region DoAfterStart
        /// <summary>
        /// On start, reads the hardware key and then the license key, one after the other.
        /// </summary>
        public override async Task DoAfterStart()
        {
            IsBusy = true;
            await GetHardwareKeyTask();
            await GetLicenseKeyTask();
            IsBusy = false;
        }
        #endregion

        #region DoOnActivate
        /// <summary>
        /// Refreshes only when IsAlive is true. A null or false IsAlive skips the refresh entirely,
        /// and IsBusy is not touched.
        /// </summary>
        public override async Task DoOnActivate()
        {
            if (IsAlive.HasValue && IsAlive.Value)
            {
                IsBusy = true;
                await GetHardwareKeyTask();
                await GetLicenseKeyTask();
                IsBusy = false;
            }
        }
        #endregion

        private async Task GetHardwareKeyTask()
        {
            // Stays null unless every check passes, so any failure clears HardwareKey at the end.
            string hardwareKey = null;
            var result = await ReaderFunctions.ProfinetIOTask(ReaderFunctions.EnumProfinetIO.GetHardwareKey);
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        if (result.ResultData?.Length > 0)
                        {
                            // The data is decoded as ASCII and trailing NUL bytes are trimmed. For
                            // example, bytes "AB\0\0" give "AB".
                            hardwareKey = System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                            GetHardwareKeyGlowState = GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.Successful, Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.NoData, Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                        // When the result flag reports a failure, the reader's own data is shown
                        // as text if any was returned; otherwise the translated result flag is
                        // shown.
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + (result.ResultData?.Length > 0 ? System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0') : TranslateResultFlag.Translate(result.ResultFlag)), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetHardwareKey: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
            // Assigned on every path, after the status message has been published.
            HardwareKey = hardwareKey;
        }

        private async Task GetLicenseKeyTask()
        {
            // These defaults (null, None, 0, NoLicense) are what the properties receive when the
            // read fails or a field does not fit.
            string licenseKey = null;
            LicenseKeyType licenseKeyType = LicenseKeyType.None;
            uint licenseDataDemo = 0;
            uint licenseData = 0;
            LicenseType licenseType = LicenseType.NoLicense;

            var result = await ReaderFunctions.ProfinetIOTask(ReaderFunctions.EnumProfinetIO.GetLicenseKey);
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        // Needs at least 6 bytes. The layout is: a NUL-terminated ASCII key, one
                        // byte of key type, a 4-byte little-endian license data value, a 4-byte
                        // demo data value, then one byte of license type. Any field without enough
                        // remaining bytes keeps its default, and so do all fields after it.
                        if (result.ResultData?.Length > 5)
                        {
                            var resultDataLength = result.ResultData.Length;
                            var startIndex = 0;
                            // If no terminator is found, the remaining length is set to 0. The key
                            // then stays null and no later field is parsed.
                            var findIndex = Array.IndexOf(result.ResultData, (byte)0, startIndex);
                            if (findIndex != -1)
                            {
                                // Turns the NUL's position into the key's length including the
                                // NUL, counted from startIndex. For key "ABC" with the NUL at
                                // index 3, 4 bytes are taken, trimmed to "ABC", and startIndex
                                // moves to 4.
                                findIndex++;
                                findIndex -= startIndex;
                                licenseKey = System.Text.Encoding.ASCII.GetString(result.ResultData, startIndex, findIndex).TrimEnd('\0');
                                resultDataLength -= findIndex;
                                startIndex += findIndex;
                            }
                            else
                            {
                                resultDataLength = 0;
                            }

                            if (resultDataLength >= 1)
                            {
                                licenseKeyType = (LicenseKeyType)result.ResultData[startIndex];
                                resultDataLength--;
                                startIndex++;
                            }
                            else
                            {
                                // Zeroing here makes every later length check fail, so parsing
                                // stops at the first field that does not fit.
                                resultDataLength = 0;
                            }

                            if (resultDataLength >= 4)
                            {
                                // Little-endian: the bytes 01 02 00 00 give 0x0201, which is 513.
                                licenseData = result.ResultData[startIndex] + ((uint)result.ResultData[startIndex + 1] << 8) + ((uint)result.ResultData[startIndex + 2] << 16) + ((uint)result.ResultData[startIndex + 3] << 24);
                                resultDataLength -= 4;
                                startIndex += 4;
                            }
                            else
                            {
                                resultDataLength = 0;
                            }

                            if (resultDataLength >= 4)
                            {
                                // Demo data uses the same 4-byte encoding and directly follows the
                                // license data.
                                licenseDataDemo = result.ResultData[startIndex] + ((uint)result.ResultData[startIndex + 1] << 8) + ((uint)result.ResultData[startIndex + 2] << 16) + ((uint)result.ResultData[startIndex + 3] << 24);
                                resultDataLength -= 4;
                                startIndex += 4;
                            }
                            else
                            {
                                resultDataLength = 0;
                            }

                            if (resultDataLength >= 1)
                            {
                                // The last field, so the length and index are not advanced.
                                licenseType = (LicenseType)result.ResultData[startIndex];
                            }

                            // Reports success whenever more than 5 bytes arrived, even if later
                            // fields fell back to defaults.
                            GetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.Successful, Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.NoData, Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + (result.ResultData?.Length > 0 ? System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0') : TranslateResultFlag.Translate(result.ResultFlag)), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetLicenseKey: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }

            // All five properties are assigned together after the outcome is known, so no
            // half-parsed state is exposed during the awaits above.
            LicenseKey = licenseKey;
            LicenseKeyType = licenseKeyType;
            LicenseDataDemo = licenseDataDemo;
            LicenseData = licenseData;
            LicenseType = licenseType;
        }

        private async Task SetLicenseKeyTask()
        {
            // Sends the key as ASCII bytes followed by a NUL terminator. Encoding.ASCII replaces
            // non-ASCII characters with '?'.
            var result = await ReaderFunctions.ProfinetIOTask(ReaderFunctions.EnumProfinetIO.SetLicenseKey, System.Text.Encoding.ASCII.GetBytes($"{LicenseKey}{'\0'}"));
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        // SetLicenseKeyTask assigns no properties; the caller's following
                        // GetLicenseKeyTask updates them.
                        SetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Resources.Successful, Classes.EnumMessageType.Info));
                    }
                    else
                    {
                        SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + (result.ResultData?.Length > 0 ? System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0') : TranslateResultFlag.Translate(result.ResultFlag)), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": SetLicenseKey: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
        }

        private async Task GetReleaseKeyTask()
        {
            string releaseKey = null;
            // Asks the reader to release the license. On success the reader returns the release
            // key as text.
            var result = await ReaderFunctions.ProfinetIOTask(ReaderFunctions.EnumProfinetIO.ReleaseLicenseKey);
            if (result.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
            {
                if (result.Timeout == false)
                {
                    if (result.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        if (result.ResultData?.Length > 0)
                        {
                            releaseKey = System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.OK;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.Successful, Classes.EnumMessageType.Info));
                            // Only after a successful release, re-reads the hardware key and then
                            // the license key so the shown data reflects the released state.
                            await GetHardwareKeyTask();
                            await GetLicenseKeyTask();
                        }
                        else
                        {
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.NoData, Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + (result.ResultData?.Length > 0 ? System.Text.Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0') : TranslateResultFlag.Translate(result.ResultFlag)), Classes.EnumMessageType.Error));
                    }
                }
                else
                {
                    GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + Resources.Timeout, Classes.EnumMessageType.Error));
                }
            }
            else
            {
                GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(Name + ": GetReleaseKey: " + TranslateReaderErrorCode.Translate(result.ReaderErrorCode), Classes.EnumMessageType.Error));
            }
            // Assigned after the refresh reads, and set to null on any failure.
            ReleaseKey = releaseKey;
        }
    }
}
