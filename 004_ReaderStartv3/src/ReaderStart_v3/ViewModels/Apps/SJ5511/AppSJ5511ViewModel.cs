/*
 * Reads and writes the license data of a reader by sending commands through SJ5511Task: the
 * hardware key, the license key, setting a new license key and requesting a release key. Each
 * public override sets IsBusy around one or more private task methods. Each task method checks the
 * returned AppResultClass in a fixed order: reader error code, then timeout, then result flag,
 * then data length. On every path it publishes a status message, sets the glow state for that
 * operation, and finally copies the decoded values (or their defaults on failure) into the bound
 * properties. The activate and release actions open dialogs that are handed this instance, and the
 * hardware key and license key are read again after start and on activation.
 */
using Caliburn.Micro;
using Effects;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.ViewModels.Apps.LicenseManagement;
using ReaderStartV3LicenseManagement;
using ReaderFunctionsClass;
using RRU4DotNet;
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using static ReaderFunctionsClass.ReaderFunctions;

namespace ReaderStartV3.ViewModels.Apps.SJ5511
{
    /// <summary>
    /// The MEF export with a NonShared creation policy gives every import a new instance instead of
    /// one shared object.
    /// </summary>
    [Export(typeof(AppSJ5511ViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class AppSJ5511ViewModel : AppLicenseManagementClass
    {
        #region Control events or overrides

        /// <summary>
        /// IsBusy is set before the read and cleared only after it has been awaited, so the busy
        /// state covers the whole exchange with the reader.
        /// </summary>
        public override async Task GetHardwareKey()
        {
            IsBusy = true;
            await GetHardwareKeyTask();
            IsBusy = false;
        }

        public override async Task GetLicenseKey()
        {
            IsBusy = true;
            await GetLicenseKeyTask();
            IsBusy = false;
        }

        /// <summary>
        /// The license key is read back right after the write, inside the same busy window, so
        /// LicenseKey, LicenseKeyType and the license data show what the reader now holds. The
        /// read-back runs whatever the outcome of the write.
        /// </summary>
        public override async Task SetLicenseKey()
        {
            IsBusy = true;
            await SetLicenseKeyTask();
            await GetLicenseKeyTask();
            IsBusy = false;
        }

        /// <summary>
        /// Only the release key query runs here. On success, GetReleaseKeyTask itself refreshes the
        /// hardware key and license key.
        /// </summary>
        public override async Task GetReleaseKey()
        {
            IsBusy = true;
            await GetReleaseKeyTask();
            IsBusy = false;
        }

        /// <summary>
        /// Resolves a new activation dialog view model from the IoC container and points its
        /// LicenseManagementViewModel at this instance before showing it.
        /// </summary>
        public override async Task ActivateLicense()
        {
            //get a WindowLicenseManagementActivateViewModel object
            WindowLicenseManagementActivateViewModel vm = IoC.Get<WindowLicenseManagementActivateViewModel>();

            // The dialog reaches the current keys and the license operations through this
            // reference, so it must be set before ShowDialogAsync is called.
            vm.LicenseManagementViewModel = this;

            //open the Dialog
            await _dialogManager.ShowDialogAsync(vm);
        }

        /// <summary>
        /// Asks for confirmation first. The message body is the warning text, a blank line, then
        /// the Continue text followed by "?".
        /// </summary>
        public override async Task ReleaseLicense()
        {
            //create a confirmation message box
            WindowMessageBoxViewModel msgBox = new WindowMessageBoxViewModel(
                Properties.Resources.ReleaseLicense, 
                Properties.Resources.AreYouSureToReleaseLicense + Environment.NewLine 
                    + Environment.NewLine + Properties.Resources.Continue + "?",
                MessageBoxImage.Warning,
                MessageBoxButton.YesNo);

            //open the Dialog
            MessageBoxResult result = await _dialogManager.ShowDialogAsync(msgBox);

            // Only an explicit Yes opens the release dialog. Any other result ends the method with
            // nothing sent to the reader.
            if (result == MessageBoxResult.Yes)
            {
                // The release dialog is set up like the activation dialog: it is resolved from IoC
                // and linked back to this view model.
                WindowLicenseManagementReleaseViewModel vm = IoC.Get<WindowLicenseManagementReleaseViewModel>();

                vm.LicenseManagementViewModel = this;

                //open the Dialog
                await _dialogManager.ShowDialogAsync(vm);
            }
        }

        /// <summary>
        /// Constructor with dependency injection with MEF
        /// </summary>
        /// <param name="eventAggregator"></param>
        [ImportingConstructor]
        public AppSJ5511ViewModel(IEventAggregator eventAggregator,
            IDialogManager dialogManager)
        {
            // Both services are stored only here and are used later for status messages and
            // dialogs.
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
        }

        #endregion

        #region Control methods

        private async Task GetHardwareKeyTask()
        {
            // Starts as null so that every failure path clears HardwareKey at the end instead of
            // leaving an old value shown.
            string hardwareKey = null;

            // GetHardwareKey sends no payload, so null is passed as the data argument.
            AppResultClass result = await SJ5511Task(EnumSJ5511.GetHardwareKey, null);

            // The error code is checked before Timeout and ResultFlag, so a reader error is
            // reported as such even if the other fields are also set.
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        // The null-conditional comparison is false when ResultData is null, so a
                        // missing array and an empty array both take the NoData branch.
                        if (result.ResultData?.Length > 0)
                        {
                            // The reply is ASCII with trailing NUL padding. For example, the bytes
                            // 'A','B',0,0 become "AB".
                            hardwareKey = Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');

                            GetHardwareKeyGlowState = GlowBehavior.GlowState.OK;

                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetHardwareKey) + ": " + Properties.Resources.Successful,
                                Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            // A reply that succeeds but is empty sets a Warning glow, but its
                            // status message is published with the Error type.
                            GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;

                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetHardwareKey) + ": " + Properties.Resources.NoData,
                                Classes.EnumMessageType.Error));
                        }
                    }
                    else
                    {
                        // When the flag reports a failure, any text in the reply is appended after
                        // ": " to the translated flag to give more detail.
                        string debug = null;
                        if (result.ResultData?.Length > 0)
                        {
                            debug = ": " + Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                        }

                        //publish an event
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            Name + ": " + nameof(GetHardwareKey) + ": "
                            + TranslateResultFlag.Translate(result.ResultFlag) + debug,
                            Classes.EnumMessageType.Error));

                        GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                    }
                }
                else
                {
                    //publish an event
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        Name + ": " + nameof(GetHardwareKey) + ": "
                        + Properties.Resources.Timeout,
                        Classes.EnumMessageType.Error));


                    GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
                }
            }
            else
            {
                //publish an event
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    Name + ": " + nameof(GetHardwareKey) + ": "
                    + TranslateReaderErrorCode.Translate(result.ReaderErrorCode),
                    Classes.EnumMessageType.Error));

                GetHardwareKeyGlowState = GlowBehavior.GlowState.Warning;
            }

            // Assigned on every path: the decoded key on success, null on any failure.
            HardwareKey = hardwareKey;
        }

        private async Task GetLicenseKeyTask()
        {
            string licenseKey = null;
            // All five outputs start at their Unknown or zero defaults. Failure paths and fields
            // missing from a short reply keep these values.
            LicenseKeyType licenseKeyType = LicenseKeyType.Unknown;
            uint licenseData = 0;
            uint licenseDataDemo = 0;
            LicenseType licenseType = LicenseType.WirelessUnknown;
            AppResultClass result = await SJ5511Task(EnumSJ5511.GetLicenseKey, null);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        // More than 5 bytes are needed before parsing starts; shorter replies are
                        // reported as NoData. The expected layout is a NUL-terminated ASCII key, 1
                        // key-type byte, 4 bytes of license data, 4 bytes of demo license data and
                        // 1 license-type byte.
                        if (result.ResultData?.Length > 5)
                        {
                            // size holds the bytes not yet consumed and offset the next byte to
                            // read. Each field consumes bytes only when enough remain.
                            int size = result.ResultData.Length;
                            int offset = 0;

                            //find 'end of string' , -1 means not found
                            int end = Array.IndexOf(result.ResultData, (byte)0, offset);

                            // end++ counts the terminator as part of the key field, and
                            // subtracting offset turns the index into a length. For example,
                            // "AB\0..." gives index 2, then length 3, so the key is "AB" and
                            // offset moves to 3.
                            if (end != -1)
                            {
                                end++;
                                end -= offset;

                                licenseKey = Encoding.ASCII.GetString(result.ResultData, offset, end).TrimEnd('\0');

                                size -= end;
                                offset += end;
                            }
                            else
                            {
                                //end of string not found so length must be zero because there is not more space byte for a valid license key
                                size = 0;
                            }

                            // Once any field is too short, size is forced to 0. This stops every
                            // later field from being read, so those fields keep their defaults
                            // rather than being read from the wrong position.
                            if (size >= 1)
                            {
                                // The raw byte is cast straight to LicenseKeyType without any
                                // range check.
                                licenseKeyType = (LicenseKeyType)result.ResultData[offset];

                                size--;
                                offset++;
                            }
                            else
                            {
                                size = 0;
                            }

                            if (size >= 4)
                            {
                                // Little-endian assembly: the bytes 0x01,0x02,0x03,0x04 give
                                // 0x04030201.
                                licenseData = result.ResultData[offset]
                                    | (uint)result.ResultData[offset + 1] << 8
                                    | (uint)result.ResultData[offset + 2] << 16
                                    | (uint)result.ResultData[offset + 3] << 24;

                                size -= 4;
                                offset += 4;
                            }
                            else
                            {
                                size = 0;
                            }

                            if (size >= 4)
                            {
                                // Same little-endian layout as licenseData, read from the next
                                // four bytes.
                                licenseDataDemo = result.ResultData[offset]
                                    | (uint)result.ResultData[offset + 1] << 8
                                    | (uint)result.ResultData[offset + 2] << 16
                                    | (uint)result.ResultData[offset + 3] << 24;

                                size -= 4;
                                offset += 4;
                            }
                            else
                            {
                                size = 0;
                            }

                            // The license type is the last field, so size and offset are not
                            // advanced after it.
                            if (size >= 1)
                            {
                                licenseType = (LicenseType)result.ResultData[offset];
                            }

                            // OK is set even when the trailing fields were too short and stayed at
                            // their defaults; only the length check above decides between OK and
                            // NoData.
                            GetLicenseKeyGlowState = GlowBehavior.GlowState.OK;

                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetLicenseKey) + ": " + Properties.Resources.Successful,
                                Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetLicenseKey) + ": " + Properties.Resources.NoData,
                                Classes.EnumMessageType.Error));
                            // As with the hardware key, an empty or short reply is published with
                            // the Error type but sets only a Warning glow.
                            GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                        }
                    }
                    else
                    {
                        string debug = null;
                        if (result.ResultData?.Length > 0)
                        {
                            debug = ": " + Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                        }

                        //publish an event
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            Name + ": " + nameof(GetLicenseKey) + ": "
                            + TranslateResultFlag.Translate(result.ResultFlag) + debug,
                            Classes.EnumMessageType.Error));

                        GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                    }
                }
                else
                {
                    //publish an event
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        Name + ": " + nameof(GetLicenseKey) + ": "
                        + Properties.Resources.Timeout,
                        Classes.EnumMessageType.Error));

                    GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                }
            }
            else
            {
                //publish an event
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    Name + ": " + nameof(GetLicenseKey) + ": "
                    + TranslateReaderErrorCode.Translate(result.ReaderErrorCode),
                    Classes.EnumMessageType.Error));

                GetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
            }

            // All five properties are written on every path, so a failed read resets them to
            // Unknown, zero and WirelessUnknown.
            LicenseKey = licenseKey;
            LicenseKeyType = licenseKeyType;
            LicenseData = licenseData;
            LicenseDataDemo = licenseDataDemo;
            LicenseType = licenseType;
        }

        private async Task SetLicenseKeyTask()
        {
            // The payload is the current LicenseKey plus one NUL terminator, encoded as ASCII. A
            // null LicenseKey formats as an empty string, which gives a single zero byte, and
            // characters outside ASCII become '?'.
            AppResultClass result = await SJ5511Task(EnumSJ5511.SetLicenseKey, 
                Encoding.ASCII.GetBytes(string.Format("{0}{1}", LicenseKey, '\0')));

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    // Only the result flag matters here. Any data returned on success is ignored,
                    // and no license property is changed; the caller refreshes them by reading the
                    // key again.
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        //publish an event
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            Name + ": " + nameof(SetLicenseKey) + ": " + Properties.Resources.Successful,
                            Classes.EnumMessageType.Info));
                        SetLicenseKeyGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        // Any reply text sent with the failure flag is added to the status
                        // message, as in the read operations.
                        string debug = null;
                        if (result.ResultData?.Length > 0)
                        {
                            debug = ": " + Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                        }

                        //publish an event
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            Name + ": " + nameof(SetLicenseKey) + ": "
                            + TranslateResultFlag.Translate(result.ResultFlag) + debug,
                            Classes.EnumMessageType.Error));

                        SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                    }
                }
                else
                {
                    //publish an event
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        Name + ": " + nameof(SetLicenseKey) + ": "
                        + Properties.Resources.Timeout,
                        Classes.EnumMessageType.Error));

                    SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
                }
            }
            else
            {
                //publish an event
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    Name + ": " + nameof(SetLicenseKey) + ": "
                    + TranslateReaderErrorCode.Translate(result.ReaderErrorCode),
                    Classes.EnumMessageType.Error));

                SetLicenseKeyGlowState = GlowBehavior.GlowState.Warning;
            }
        }

        private async Task GetReleaseKeyTask()
        {
            // Starts as null so that a failed request clears ReleaseKey instead of keeping an
            // earlier key.
            string releaseKey = null;

            // The ReleaseLicenseKey command is sent without a payload. The reply carries the
            // release key as ASCII text.
            AppResultClass result = await SJ5511Task(EnumSJ5511.ReleaseLicenseKey, null);

            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultFlag == tResultFlag.NOERROR)
                    {
                        if (result.ResultData?.Length > 0)
                        {
                            releaseKey = Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');

                            // After a release, the hardware key and the license key are read again
                            // before this method reports success. Their properties and glow states
                            // then show the reader's state after the release, and their own status
                            // messages are published before this one.
                            await GetHardwareKeyTask();
                            await GetLicenseKeyTask();
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.OK;

                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetReleaseKey) + ": " + Properties.Resources.Successful,
                                Classes.EnumMessageType.Info));
                        }
                        else
                        {
                            //publish an event
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                Name + ": " + nameof(GetReleaseKey) + ": " + Properties.Resources.NoData,
                                Classes.EnumMessageType.Error));

                            // A success flag with no data is treated as a failed release, and the
                            // other keys are not refreshed.
                            GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                        }
                    }
                    else
                    {
                        string debug = null;
                        if (result.ResultData?.Length > 0)
                        {
                            debug = ": " + Encoding.ASCII.GetString(result.ResultData).TrimEnd('\0');
                        }

                        //publish an event
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            Name + ": " + nameof(GetReleaseKey) + ": "
                            + TranslateResultFlag.Translate(result.ResultFlag) + debug,
                            Classes.EnumMessageType.Error));

                        // The release glow is set to Warning after the status message has been
                        // published, the same order used in the other failure branches.
                        GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                    }
                }
                else
                {
                    //publish an event
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        Name + ": " + nameof(GetReleaseKey) + ": "
                        + Properties.Resources.Timeout,
                        Classes.EnumMessageType.Error));

                    GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
                }
            }
            else
            {
                //publish an event
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    Name + ": " + nameof(GetReleaseKey) + ": "
                    + TranslateReaderErrorCode.Translate(result.ReaderErrorCode),
                    Classes.EnumMessageType.Error));

                GetReleaseKeyGlowState = GlowBehavior.GlowState.Warning;
            }

            // Assigned on every path: the received release key on success, null otherwise.
            ReleaseKey = releaseKey;
        }

        #endregion

        #region AppBaseClass methods

        /// <summary>
        /// Method definition to execution code after the app has been started.
        /// </summary>
        /// <remarks>
        /// Initialization code that needs to be called after the app has been started.
        /// </remarks>
        /// <returns>Task for async programming</returns>
        public override async Task DoAfterStart()
        {
            // The two reads run one after the other, hardware key first, so only one command is
            // sent to the reader at a time.
            await GetHardwareKeyTask();
            await GetLicenseKeyTask();
        }

        public override async Task DoOnActivate()
        {
            // IsAlive is a nullable bool. Both null and false skip the refresh, so keys are read
            // on activation only when IsAlive is explicitly true.
            if (IsAlive != null)
            {
                if ((bool)IsAlive)
                {
                    await GetHardwareKeyTask();

                    await GetLicenseKeyTask();
                }
            }
        }

        #endregion

        #region Private data

        /// <summary>
        /// Both services are readonly and set only by the importing constructor. They are shared by
        /// every status message and dialog in this view model.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;

        #endregion
    }
}
