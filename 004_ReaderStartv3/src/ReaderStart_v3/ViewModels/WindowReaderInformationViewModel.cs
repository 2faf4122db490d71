/*
 * Backs a dialog that queries the connected reader for its uptime and its Linux module status, and
 * that can save a status report as XML. RefreshDetailsTask runs three queries one after another:
 * firmware uptime, Linux uptime and Linux status. Each writes a display string and a GlowState
 * into its bound properties and returns whether it succeeded, and the combined result sets the
 * refresh indicator. Turning MoreInformation on starts that refresh on a background task.
 * SaveDetails combines GlobalReader data, the uptime strings from the last refresh and fresh Linux
 * replies into a file the user chooses. While the dialog is active it is subscribed to the event
 * aggregator.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using ReaderFunctionsClass;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using Res = ReaderStartV3.Properties.Resources;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(WindowReaderInformationViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WindowReaderInformationViewModel : DialogViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// MEF builds the dialog through this private constructor and supplies the event
        /// aggregator, the dialog manager and the shared reader state.
        /// </summary>
        [ImportingConstructor]
        private WindowReaderInformationViewModel(IEventAggregator eventAggregator, IDialogManager dialogManager, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            _dialogManager = dialogManager;
            GlobalReader = globalReader;
        }

        public IGlobalReader GlobalReader { get; }

        private bool _isBusy;
        /// <summary>
        /// Set around reader round trips. When the refresh comes from MoreInformation, the
        /// assignment happens on a thread-pool thread.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        private bool _moreInformation;
        public bool MoreInformation
        {
            get => _moreInformation;
            set
            {
                if (_moreInformation != value)
                {
                    _moreInformation = value;
                    // Turning it on starts a refresh on the thread pool without awaiting it, so
                    // the setter returns at once. Turning it off only clears Details; both uptime
                    // strings keep their last values.
                    if (_moreInformation)
                        _ = Task.Run(async () =>
                        {
                            IsBusy = true;
                            await RefreshDetailsTask();
                            IsBusy = false;
                        });
                    else
                        Details = null;
                    NotifyOfPropertyChange();
                }
            }
        }

        private string _readerUptime;
        public string ReaderUptime
        {
            get => _readerUptime;
            set
            {
                if (_readerUptime != value)
                {
                    _readerUptime = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        private string _linuxUptime;
        public string LinuxUptime
        {
            get => _linuxUptime;
            set
            {
                if (_linuxUptime != value)
                {
                    _linuxUptime = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        private string _details;
        public string Details
        {
            get => _details;
            set
            {
                if (_details != value)
                {
                    _details = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Unlike the string properties, every glow-state setter raises a change notification on
        /// each assignment, even when the same state is set again by a repeated refresh.
        /// </summary>
        private GlowBehavior.GlowState _readerUptimeGlowState;
        public GlowBehavior.GlowState ReaderUptimeGlowState
        {
            get => _readerUptimeGlowState;
            set
            {
                _readerUptimeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        private GlowBehavior.GlowState _linuxUptimeGlowState;
        public GlowBehavior.GlowState LinuxUptimeGlowState
        {
            get => _linuxUptimeGlowState;
            set
            {
                _linuxUptimeGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        private GlowBehavior.GlowState _linuxStatusGlowState;
        public GlowBehavior.GlowState LinuxStatusGlowState
        {
            get => _linuxStatusGlowState;
            set
            {
                _linuxStatusGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        private GlowBehavior.GlowState _refreshDetailsGlowState;
        public GlowBehavior.GlowState RefreshDetailsGlowState
        {
            get => _refreshDetailsGlowState;
            set
            {
                _refreshDetailsGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        private GlowBehavior.GlowState _saveDetailsGlowState;
        public GlowBehavior.GlowState SaveDetailsGlowState
        {
            get => _saveDetailsGlowState;
            set
            {
                _saveDetailsGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// A public async void entry point for the view. It keeps IsBusy true for the whole
        /// sequential refresh.
        /// </summary>
        public async void RefreshDetails()
        {
            IsBusy = true;
            await RefreshDetailsTask();
            IsBusy = false;
        }

        /// <summary>
        /// The three queries run strictly in order, each awaited before the next starts. Because
        /// &amp;= does not short-circuit, every query runs even after an earlier one has failed.
        /// Any single failure, including a reader without a Linux module, turns the refresh
        /// indicator to Error.
        /// </summary>
        private async Task RefreshDetailsTask()
        {
            var ok = true;
            ok &= await GetFirmwareUptimeTask();
            ok &= await GetLinuxUptimeTask();
            ok &= await GetLinuxInformationTask();
            RefreshDetailsGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        public async void SaveDetails()
        {
            // The interpolation inserts nothing for a blank serial number. Serial "A12" gives
            // "Details_A12", and an empty serial gives "Details". The result then goes through
            // ReplaceInvalidChars with '_'.
            var filename = $"Details{(string.IsNullOrWhiteSpace(GlobalReader.ReaderSerialNumber) ? null : $"_{GlobalReader.ReaderSerialNumber}")}".ReplaceInvalidChars('_');
            var sfd = new SaveFileDialog { FileName = filename, Filter = "XML|*.xml" };
            // ShowDialog returns a nullable bool, hence the is true test. Cancelling the dialog
            // does nothing, not even setting the busy state.
            if (sfd.ShowDialog(Application.Current.MainWindow) is true)
            {
                IsBusy = true;
                try
                {
                    using (var xmlWriter = XmlWriter.Create(sfd.FileName, App.XmlWriterSettingsUser))
                    {
                        // RRU4Status is the root element. The ReaderUptime and LinuxUptime values
                        // come from the last refresh, so they may hold error texts or be empty if
                        // no refresh has run yet.
                        await xmlWriter.WriteStartElementAsync(null, "RRU4Status", null);
                        await xmlWriter.WriteElementStringAsync(null, "FirmwareVersion", null, GlobalReader.FirmwareVersion.AsString);
                        if (GlobalReader.HasLinuxModule)
                            await xmlWriter.WriteElementStringAsync(null, "LinuxFirmwareVersion", null, GlobalReader.LinuxModuleFirmwareVersion.AsString + " (Kernel: " + GlobalReader.LinuxKernelVersion.AsString + ")");
                        await xmlWriter.WriteElementStringAsync(null, "SerialNumber", null, GlobalReader.ReaderSerialNumber);
                        await xmlWriter.WriteElementStringAsync(null, "TypeNumber", null, GlobalReader.ReaderTypeNumber);
                        await xmlWriter.WriteElementStringAsync(null, "ReaderUptime", null, _readerUptime);
                        if (GlobalReader.HasLinuxModule)
                        {
                            await xmlWriter.WriteElementStringAsync(null, "LinuxUptime", null, _linuxUptime);

                            // This GetLinuxStatus call is made again here and is independent of
                            // Details. A reply that passes every check is copied into the file as
                            // an XML node, so it must parse as XML; otherwise the exception lands
                            // in the catch below. Failed or empty replies are left out without
                            // notice.
                            var linuxStatusResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetLinuxStatus);
                            if (linuxStatusResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !linuxStatusResult.Timeout && linuxStatusResult.ResultFlag == tResultFlag.NOERROR && linuxStatusResult.ResultData?.Length > 0)
                            {
                                using var memoryStream = new MemoryStream(linuxStatusResult.ResultData);
                                using var xmlReader = XmlReader.Create(new StreamReader(memoryStream));
                                await xmlWriter.WriteNodeAsync(xmlReader, false);
                            }
                        }

                        // The interface status request is sent only when the Linux firmware passes
                        // GreaterEqualV30002. The request body is a small
                        // RRU4Configuration/Network document: empty eth0, hci0 and gsm0 elements
                        // and a wlan0 element with Status="true". It is serialized with the
                        // reader-side writer settings.
                        if (GlobalReader.HasLinuxModule && GlobalReader.LinuxModuleFirmwareVersion.GreaterEqualV30002)
                        {
                            byte[] setBuffer;
                            using (var memoryStreamGetStatus = new MemoryStream())
                            {
                                using (var xmlWriterGetStatus = XmlWriter.Create(memoryStreamGetStatus, App.XmlWriterSettingsReader))
                                {
                                    await xmlWriterGetStatus.WriteStartElementAsync(null, "RRU4Configuration", null);
                                    await xmlWriterGetStatus.WriteStartElementAsync(null, "Network", null);
                                    await xmlWriterGetStatus.WriteElementStringAsync(null, "eth0", null, null); //as there is no Answer
                                    await xmlWriterGetStatus.WriteStartElementAsync(null, "wlan0", null);
                                    await xmlWriterGetStatus.WriteAttributeStringAsync(null, "Status", null, "true");
                                    await xmlWriterGetStatus.WriteEndElementAsync();
                                    await xmlWriterGetStatus.WriteElementStringAsync(null, "hci0", null, null); //as there is no Answer
                                    await xmlWriterGetStatus.WriteElementStringAsync(null, "gsm0", null, null); //as there is no Answer
                                    await xmlWriterGetStatus.WriteEndElementAsync();
                                    await xmlWriterGetStatus.WriteEndElementAsync();
                                    await xmlWriterGetStatus.WriteEndDocumentAsync();
                                    await xmlWriterGetStatus.FlushAsync();
                                }

                                await memoryStreamGetStatus.FlushAsync();
                                // ToArray runs after the inner writer's using block has ended, so
                                // the writer's buffered output is already in the stream and the
                                // byte array holds the whole request document.
                                setBuffer = memoryStreamGetStatus.ToArray();
                            }

                            var linuxInterfaceStatusResult = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetInterfaceStatus, setBuffer);
                            // The same four checks as for the status reply: no reader error, no
                            // timeout, no result-flag error and a non-empty reply. Only then is
                            // the reply copied into the report.
                            if (linuxInterfaceStatusResult.ReaderErrorCode == tReaderErrorCode.NOERROR && !linuxInterfaceStatusResult.Timeout && linuxInterfaceStatusResult.ResultFlag == tResultFlag.NOERROR && linuxInterfaceStatusResult.ResultData?.Length > 0)
                            {
                                using var memoryStream = new MemoryStream(linuxInterfaceStatusResult.ResultData);
                                using var xmlReader = XmlReader.Create(new StreamReader(memoryStream));
                                await xmlWriter.WriteNodeAsync(xmlReader, false);
                            }
                        }
                        

                        // Closes the RRU4Status root. Everything written before this point is
                        // nested inside it.
                        await xmlWriter.WriteEndElementAsync();
                        await xmlWriter.FlushAsync();
                    }

                    SaveDetailsGlowState = GlowBehavior.GlowState.OK;
                }
                catch (Exception ex)
                {
                    // Any failure, from opening the file to reading malformed reply XML, lands
                    // here. Busy is cleared before the modal error box opens, and the save
                    // indicator turns to Error once the box is closed. A file that was already
                    // created is not removed.
                    IsBusy = false;
                    var windowMessageBoxViewModel = new WindowMessageBoxViewModel(ex);
                    await _dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
                    SaveDetailsGlowState = GlowBehavior.GlowState.Error;
                }

                // Reached after both the success path and the catch, so IsBusy ends false either
                // way.
                IsBusy = false;
            }
        }

        public void CloseDialog()
        {
            TryClose();
        }

        /// <summary>
        /// Tries the uptime in seconds first. Only when that reply's result flag reports an error
        /// does it fall back to the uptime in milliseconds. A reader error code or a timeout on the
        /// first call ends the query without the fallback. The text is formatted as dd.hh:mm:ss;
        /// for example, 93784 seconds gives 01.02:03:04.
        /// </summary>
        private async Task<bool> GetFirmwareUptimeTask()
        {
            var ok = true;

            var result = await ReaderFunctions.GetUptimeInSecondsTask();
            if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
            {
                if (!result.Timeout)
                {
                    if (result.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        ReaderUptime = $"{TimeSpan.FromSeconds(result.ResultData.Seconds):dd'.'hh':'mm':'ss}";
                        ReaderUptimeGlowState = GlowBehavior.GlowState.OK;
                    }
                    else
                    {
                        var result1 = await ReaderFunctions.GetUptimeInMillisecondsTask();
                        if (result1.ReaderErrorCode == tReaderErrorCode.NOERROR)
                        {
                            if (!result1.Timeout)
                            {
                                ReaderUptime = $"{TimeSpan.FromMilliseconds(result1.ResultData.MilliSeconds):dd'.'hh':'mm':'ss}";
                                ReaderUptimeGlowState = GlowBehavior.GlowState.OK;
                            }
                            else
                            {
                                ReaderUptime = Res.Timeout;
                                ReaderUptimeGlowState = GlowBehavior.GlowState.Error;
                                ok = false;
                            }
                        }
                        else
                        {
                            ReaderUptime = TranslateReaderErrorCode.Translate(result1.ReaderErrorCode);
                            ReaderUptimeGlowState = GlowBehavior.GlowState.Error;
                            ok = false;
                        }
                    }
                }
                else
                {
                    ReaderUptime = Res.Timeout;
                    ReaderUptimeGlowState = GlowBehavior.GlowState.Error;
                    ok = false;
                }
            }
            else
            {
                ReaderUptime = TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                ReaderUptimeGlowState = GlowBehavior.GlowState.Error;
                ok = false;
            }

            return ok;
        }

        private async Task<bool> GetLinuxUptimeTask()
        {
            var ok = true;

            // Without a Linux module no request is sent. The line shows the no-module text and
            // counts as a failure, so on such readers the overall refresh indicator always ends as
            // Error.
            if (GlobalReader.HasLinuxModule)
            {
                var result = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetUptime);
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!result.Timeout)
                    {
                        if (result.ResultFlag == tResultFlag.NOERROR)
                        {
                            // The reply needs at least four bytes. A null or shorter reply is
                            // reported as no data.
                            if (result.ResultData?.Length > 3)
                            {
                                // The first four bytes are read as a little-endian 32-bit count of
                                // seconds. For example, bytes 10 0E 00 00 give 0x0E10 = 3600
                                // seconds, shown as 00.01:00:00.
                                LinuxUptime = $"{TimeSpan.FromSeconds(result.ResultData[0] | result.ResultData[1] << 8 | result.ResultData[2] << 16 | result.ResultData[3] << 24):dd'.'hh':'mm':'ss}";
                                LinuxUptimeGlowState = GlowBehavior.GlowState.OK;
                            }
                            else
                            {
                                LinuxUptime = Res.NoData;
                                LinuxUptimeGlowState = GlowBehavior.GlowState.Error;
                                ok = false;
                            }
                        }
                        else
                        {
                            LinuxUptime = TranslateResultFlag.Translate(result.ResultFlag);
                            LinuxUptimeGlowState = GlowBehavior.GlowState.Error;
                            ok = false;
                        }
                    }
                    else
                    {
                        LinuxUptime = Res.Timeout;
                        LinuxUptimeGlowState = GlowBehavior.GlowState.Error;
                        ok = false;
                    }
                }
                else
                {
                    LinuxUptime = TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                    LinuxUptimeGlowState = GlowBehavior.GlowState.Error;
                    ok = false;
                }
            }
            else
            {
                LinuxUptime = Res.NoLinuxModuleFound;
                LinuxUptimeGlowState = GlowBehavior.GlowState.Error;
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Follows the same check ladder as the Linux uptime query: reader error code, timeout,
        /// result flag, then reply length. Each failing step puts its own text into Details and
        /// marks the status indicator as Error.
        /// </summary>
        private async Task<bool> GetLinuxInformationTask()
        {
            var ok = true;

            if (GlobalReader.HasLinuxModule)
            {
                var result = await ReaderFunctions.RRU4ConfiguratorTask(ReaderFunctions.EnumRRU4Configurator.GetLinuxStatus);
                if (result.ReaderErrorCode == tReaderErrorCode.NOERROR)
                {
                    if (!result.Timeout)
                    {
                        if (result.ResultFlag == tResultFlag.NOERROR)
                        {
                            if (result.ResultData?.Length > 0)
                            {
                                try
                                {
                                    // The reply bytes are decoded as UTF-8 text and become Details
                                    // as they stand. A decoding exception is caught, and its
                                    // message is shown in Details instead.
                                    using var memoryStream = new MemoryStream(result.ResultData);
                                    using var streamReader = new StreamReader(memoryStream, Encoding.UTF8);
                                    Details = await streamReader.ReadToEndAsync();
                                    LinuxStatusGlowState = GlowBehavior.GlowState.OK;
                                }
                                catch (Exception ex)
                                {
                                    Details = ex.Message;
                                    LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                                    ok = false;
                                }
                            }
                            else
                            {
                                Details = Res.NoData;
                                LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                                ok = false;
                            }
                        }
                        else
                        {
                            Details = TranslateResultFlag.Translate(result.ResultFlag);
                            LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                            ok = false;
                        }
                    }
                    else
                    {
                        Details = Res.Timeout;
                        LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                        ok = false;
                    }
                }
                else
                {
                    Details = TranslateReaderErrorCode.Translate(result.ReaderErrorCode);
                    LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                    ok = false;
                }
            }
            else
            {
                Details = Res.NoLinuxModuleFound;
                LinuxStatusGlowState = GlowBehavior.GlowState.Error;
                ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Retries Clipboard.SetText up to 10 times, waiting 100 ms after each failure, since
        /// another process may hold the clipboard. For example, three failures followed by a
        /// success take about 300 ms and report nothing. Only when all ten attempts fail is the
        /// last error message published as an error status.
        /// </summary>
        public async Task CopyToClipboard(string text)
        {
            var done = false;
            string error = null;
            // Clipboard.SetText rejects null, so a null text copies an empty string instead.
            if (text == null)
                text = string.Empty;
            for (var i = 0; i < 10 && !done; i++)
                try
                {
                    Clipboard.SetText(text);
                    done = true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    await Task.Delay(100);
                }

            if (error != null && !done)
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(error, Classes.EnumMessageType.Error));
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Registers this instance with the event aggregator for UI-thread delivery only while
            // the dialog is active. The matching Unsubscribe on deactivation releases the
            // registration.
            _eventAggregator.SubscribeOnUIThread(this);

            return Task.CompletedTask;
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _eventAggregator.Unsubscribe(this);

            return Task.CompletedTask;
        }
    }
}
