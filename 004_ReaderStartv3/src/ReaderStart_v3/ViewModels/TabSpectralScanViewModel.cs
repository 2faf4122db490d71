/*
 * Drives a tab that measures reader noise across the frequencies of a communication standard on
 * one antenna port, and exposes the readings as bindable chart points. On activation it asks the
 * connected reader for its antenna port mask and current standard, fills the port list, builds the
 * point list and seeds the chart's Y range. Start switches the reader to direct mode and runs
 * SpectralScanTask. That method sets the antenna, then sweeps the frequencies repeatedly, writing
 * a noise value into each point, until stopped or until a reader error; Start then restores normal
 * mode. The shared _spectralScanCancel flag is the one stop signal: Stop, deactivation, disconnect
 * messages and reader errors all set it, and deactivation and disconnect then poll
 * SpectralScanIsBusy until Start has finished. Every reader call result is checked in the same
 * order (error code, then timeout, then result flag), and the outcome is published as a status
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using static Effects.GlowBehavior;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.Properties;
using ReaderFunctionsClass;
using WPFCustomControlLibrary.BarChart;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// Exported under the base type TabViewModelClass, so MEF imports of that type receive this
    /// view model; its dependencies come through the constructor marked ImportingConstructor.
    /// </summary>
    [Export(typeof(TabViewModelClass))]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class TabSpectralScanViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>
    {
        #region Min- and Maxima

        /// <summary>
        /// Default chart Y range, applied on activation only while MinY or MaxY is still NaN;
        /// ResetMaxima also returns MaxY to Gen3MaxY.
        /// </summary>
        private const double Gen3MinY = -130;
        private const double Gen3MaxY = -50;

        #endregion

        #region Private Fields

        // General
        private readonly IEventAggregator _eventAggregator;
        private readonly ApplicationSettings _applicationSettings;
        private bool _isBusy;
        private bool _showTab;

        // Spectral Scan
        private bool _spectralScanIsBusy;
        /// <summary>
        /// Read by the sweep loops before each point; the reader error branches in SpectralScanTask
        /// write the field directly, which ends the sweep after the current point.
        /// </summary>
        private bool _spectralScanCancel;
        private CommunicationStandardClass _communicationStandard;
        private List<AntennaPortClass> _antennaPorts;
        private AntennaPortClass _antennaPort;
        private BindableCollection<DataPoint> _values;
        private GlowState _startGlowState;
        private GlowState _stopGlowState;
        private GlowState _resetMaximaGlowState;
        /// <summary>
        /// NaN marks the range as unset: OnActivateAsync fills in the defaults only while NaN, and
        /// a disconnect puts NaN back so the next activation applies them again.
        /// </summary>
        private double _minY = double.NaN;
        private double _maxY = double.NaN;

        #endregion

        #region Public Properties

        public IGlobalReader GlobalReader { get; set; }

        public override string DisplayName
        {
            // Fixed name; the setter discards any value assigned to it.
            get => "SpectralScan";
            set { }
        }
        
        public override string Abbreviation { get; set; } = Resources.AbbreviationSpectralScan;

        public override bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                NotifyOfPropertyChange();
            }
        }

        public override bool ShowTab
        {
            get => _showTab;
            set
            {
                if (_showTab == value) return;
                _showTab = value;
                NotifyOfPropertyChange();
            }
        }

        public List<AntennaPortClass> AntennaPorts
        {
            get => _antennaPorts;
            set
            {
                _antennaPorts = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<DataPoint> Values
        {
            get => _values;
            set
            {
                _values = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// A change is stored and notified only if it differs from the current value by at least
        /// 0.1, or if either value is NaN (the difference is then NaN). For example, going from
        /// -130 to -129.95 is ignored, while -130 to NaN is stored.
        /// </summary>
        public double MinY
        {
            get => _minY;
            set
            {
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (double.IsNaN(Math.Abs(_minY - value)) || Math.Abs(_minY - value) >= 0.1)
                {
                    _minY = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Same 0.1 threshold and NaN rule as MinY; ResetMaxima and disconnect handling rely on it
        /// to push Gen3MaxY or NaN through.
        /// </summary>
        public double MaxY
        {
            get => _maxY;
            set
            {
                // ReSharper disable once CompareOfFloatsByEqualityOperator
                if (double.IsNaN(Math.Abs(_maxY - value)) || Math.Abs(_maxY - value) >= 0.1)
                {
                    _maxY = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        #region Spectral Scan

        /// <summary>
        /// Assigning a standard rebuilds Values with one point per frequency (X is the frequency, Y
        /// formatted to two decimals). A null standard or null frequency list gives an empty
        /// collection instead. CanStart is re-notified because it depends on the frequency list.
        /// </summary>
        public CommunicationStandardClass CommunicationStandard
        {
            get => _communicationStandard;
            set
            {
                var values = new BindableCollection<DataPoint>();

                _communicationStandard = value;
                if (_communicationStandard?.Frequencies != null)
                    values.AddRange(_communicationStandard.Frequencies.Select(c => new DataPoint(c.Frequency) { YStringFormat = "#.00" } ));
                Values = values;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanStart);
            }
        }

        /// <summary>
        /// Set to false while SpectralScanTask is talking to the reader and back to true once it
        /// ends.
        /// </summary>
        private bool _uiEnabled = true;
        
        public bool UIEnabled
        {
            get => _uiEnabled;
            set
            {
                if (_uiEnabled == value) return;
                _uiEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Compared by reference; CanStart is re-notified because a null port disables Start.
        /// </summary>
        public AntennaPortClass AntennaPort
        {
            get => _antennaPort;
            set
            {
                if (_antennaPort == value) return;
                _antennaPort = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanStart);
            }
        }

        public GlowState StartGlowState
        {
            get => _startGlowState;
            set
            {
                _startGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowState StopGlowState
        {
            get => _stopGlowState;
            set
            {
                _stopGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        public GlowState ResetMaximaGlowState
        {
            get => _resetMaximaGlowState;
            set
            {
                _resetMaximaGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// CanStart and CanStop both derive from this flag, so both are re-notified.
        /// OnDeactivateAsync and HandleAsync poll it to know when Start has fully finished.
        /// </summary>
        public bool SpectralScanIsBusy
        {
            get => _spectralScanIsBusy;
            set
            {
                if (_spectralScanIsBusy == value) return;
                _spectralScanIsBusy = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanStart);
                NotifyOfPropertyChange(() => CanStop);
            }
        }

        public bool SpectralScanCancel
        {
            get => _spectralScanCancel;
            set
            {
                if (_spectralScanCancel == value) return;
                _spectralScanCancel = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CanStop);
            }
        }

        /// <summary>
        /// Needs no running scan, a non-null frequency list (it may be empty) and a selected port.
        /// </summary>
        public bool CanStart => !_spectralScanIsBusy && _communicationStandard?.Frequencies != null && _antennaPort != null;

        /// <summary>
        /// Rebuilds Values from the current standard, so fresh points replace any earlier readings.
        /// Only then does it touch the reader: direct mode, the scan, then normal mode.
        /// </summary>
        public async void Start()
        {
            // Guard for calls made while CanStart is false because no port is selected.
            if (_antennaPort == null) return;

            // The cancel flag is cleared before busy is set, so when busy is notified CanStop
            // evaluates to true.
            SpectralScanCancel = false;
            SpectralScanIsBusy = true;
            
            // Update Values
            var values = new BindableCollection<DataPoint>();

            // If Frequencies is null, the null-conditional Count is null and the comparison is
            // false, so no points are added.
            if (_communicationStandard?.Frequencies?.Count > 0)
                values.AddRange(_communicationStandard.Frequencies.Select(c => new DataPoint(c.Frequency) { YStringFormat = "#.00" }));
            Values = values;

            // With no frequencies the reader is never contacted; busy simply goes true and then
            // false.
            if (Values.Any())
            {
                // Set Mode
                var taskResultSetMode = await ReaderFunctions.SetModeTask(RRU4DotNet.tCommandFunctionMode.direct);
                // Failing to enter direct mode only publishes an error status; the scan below runs
                // whatever the outcome.
                if (taskResultSetMode.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                    if (!taskResultSetMode.Timeout)
                        if (taskResultSetMode.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Direct): {Resources.Successful}"));
                        else
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Direct): {TranslateResultFlag.Translate(taskResultSetMode.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Direct): {Resources.Timeout}", Classes.EnumMessageType.Error));
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Direct): {TranslateReaderErrorCode.Translate(taskResultSetMode.ReaderErrorCode)}", Classes.EnumMessageType.Error));

                // Do the Spectral Scan
                await SpectralScanTask((byte)_antennaPort.Port, Values);

                // Reset Mode
                taskResultSetMode = await ReaderFunctions.SetModeTask(RRU4DotNet.tCommandFunctionMode.normal);
                // Normal mode is requested once SpectralScanTask returns, whether the sweep ended
                // through Stop, a reader error or a failed antenna selection.
                if (taskResultSetMode.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                    if (!taskResultSetMode.Timeout)
                        if (taskResultSetMode.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Normal): {Resources.Successful}"));
                        else
                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Normal): {TranslateResultFlag.Translate(taskResultSetMode.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Normal): {Resources.Timeout}", Classes.EnumMessageType.Error));
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetMode(Normal): {TranslateReaderErrorCode.Translate(taskResultSetMode.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            }

            // Cleared last, after normal mode is restored, so the polling loops in
            // OnDeactivateAsync and HandleAsync continue only after the reader has been reset.
            SpectralScanIsBusy = false;
        }

        /// <summary>
        /// True only while a scan runs and no cancel is pending, so a second press of Stop is
        /// disabled.
        /// </summary>
        public bool CanStop => _spectralScanIsBusy && !_spectralScanCancel;

        /// <summary>
        /// Only raises the flag. The reader calls for the current point still complete before the
        /// loops notice it.
        /// </summary>
        public void Stop()
        {
            SpectralScanCancel = true;
            StopGlowState = GlowState.OK;
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes on the UI thread so HandleAsync runs there. ShowTab is computed once here and
        /// recomputed only when unlock or Linux-module messages arrive.
        /// </summary>
        [ImportingConstructor]
        public TabSpectralScanViewModel(IEventAggregator eventAggregator, ApplicationSettings applicationSettings, IGlobalReader globalReader)
        {
            _eventAggregator = eventAggregator;
            _applicationSettings = applicationSettings;
            GlobalReader = globalReader;

            _eventAggregator.SubscribeOnUIThread(this);

            UpdateShowTab();
        }

        #endregion

        #region Private Methods

        private void UpdateShowTab()
        {
            // && binds tighter than ||, so the tab shows in development mode, or when the reader
            // has the Linux module and the unlock password has been entered.
            ShowTab = GlobalDevelopment.DevelopmentTrue || GlobalReader.HasLinuxModule && _applicationSettings.UnlockPasswordEntered;
        }

        /// <summary>
        /// Start calls this only with a non-empty collection. The antenna is set once. If that
        /// fails, an error is published and no frequency is measured; UIEnabled is restored in
        /// either case.
        /// </summary>
        private async Task SpectralScanTask(byte antennaPort, BindableCollection<DataPoint> values)
        {
            UIEnabled = false;
            StartGlowState = GlowState.OK;

            // SetAntenna
            var taskResultSetAntenna = await ReaderFunctions.SetAntennaTask(antennaPort);
            if (taskResultSetAntenna.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                if (!taskResultSetAntenna.Timeout)
                {
                    if (taskResultSetAntenna.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                    {
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetAntenna({antennaPort}): {Resources.Successful}"));

                        // The outer while starts a new sweep over all points each time the
                        // previous sweep completes. TakeWhile reads the flag before each point, so
                        // a cancel stops the sweep part-way instead of at the end.
                        while (!_spectralScanCancel)
                            foreach (var dataPoint in values.TakeWhile(_ => !_spectralScanCancel))
                            {
                                // SetFrequency
                                var taskResultSetFrequency = await ReaderFunctions.SetFrequencyTask((uint)dataPoint.X);
                                // The point's X holds the frequency taken from the standard, cast
                                // back to uint for the reader. If SetFrequency fails, the noise
                                // reading for this point is skipped.
                                if (taskResultSetFrequency.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                                    if (!taskResultSetFrequency.Timeout)
                                    {
                                        if (taskResultSetFrequency.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                                        {
                                            // GetNoiseValue
                                            var taskResultGetNoiseValue = await ReaderFunctions.GetNoiseValueTask();
                                            if (taskResultGetNoiseValue.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                                                if (!taskResultGetNoiseValue.Timeout)
                                                {
                                                    // The raw NoiseLevel is divided by 100. For example,
                                                    // a NoiseLevel of -9550 gives Y = -95.5, shown as
                                                    // -95.50 by the "#.00" format.
                                                    if (taskResultGetNoiseValue.ResultData.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                                                        dataPoint.Y = taskResultGetNoiseValue.ResultData.NoiseLevel / 100.0;
                                                    else
                                                    {
                                                        // Any failed noise reading stops the whole scan
                                                        // instead of skipping the point; the same applies to
                                                        // each failure branch below.
                                                        _spectralScanCancel = true;
                                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetNoiseValue: {TranslateResultFlag.Translate(taskResultGetNoiseValue.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                                                    }
                                                }
                                                else
                                                {
                                                    _spectralScanCancel = true;
                                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetNoiseValue: {Resources.Timeout}", Classes.EnumMessageType.Error));
                                                }
                                            else
                                            {
                                                _spectralScanCancel = true;
                                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetNoiseValue: {TranslateReaderErrorCode.Translate(taskResultGetNoiseValue.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                                            }
                                        }
                                        else
                                        {
                                            // A frequency the reader rejects also ends the scan;
                                            // the error message includes the frequency value.
                                            _spectralScanCancel = true;
                                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetFrequency({(uint)dataPoint.X}): {TranslateResultFlag.Translate(taskResultSetFrequency.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                                        }
                                    }
                                    else
                                    {
                                        _spectralScanCancel = true;
                                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetFrequency({(uint)dataPoint.X}): {Resources.Timeout}", Classes.EnumMessageType.Error));
                                    }
                                else
                                {
                                    _spectralScanCancel = true;
                                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetFrequency({(uint)dataPoint.X}): {TranslateReaderErrorCode.Translate(taskResultSetFrequency.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                                }
                            }
                    }
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetAntenna({antennaPort}): {TranslateResultFlag.Translate(taskResultSetAntenna.ResultData.ResultFlag)}", Classes.EnumMessageType.Error));
                }
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetAntenna({antennaPort}): {Resources.Timeout}", Classes.EnumMessageType.Error));
            else
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"SetAntenna({antennaPort}): {TranslateReaderErrorCode.Translate(taskResultSetAntenna.ReaderErrorCode)}", Classes.EnumMessageType.Error));
            
            // Re-enabled on every path out of this method, including a failed antenna selection.
            UIEnabled = true;
        }

        /// <summary>
        /// Resets the chart's MaxY to the default, and each point's tracked maximum to its latest
        /// reading, so peaks are tracked again from now on. After deactivation Values is null and
        /// the Apply call is skipped.
        /// </summary>
        public void ResetMaxima()
        {
            MaxY = Gen3MaxY;
            Values?.Apply(c => c.MaxY = c.Y);
            ResetMaximaGlowState = GlowState.OK;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// The reader is queried only while connected, with IsBusy raised for the duration; the Y
        /// range defaults at the end apply either way.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            CommunicationStandardClass communicationStandard = null;
            var antennaPorts = new List<AntennaPortClass>();
            if (GlobalReader.IsConnected)
            {
                IsBusy = true;
                var taskResultGetAntennaList = await ReaderFunctions.GetAntennaListTask();
                if (taskResultGetAntennaList.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                    if (!taskResultGetAntennaList.Timeout)
                    {
                        // Mask bits 0x01 to 0x08 map to ports 1 to 4; for example, mask 0x05 adds
                        // ports 1 and 3. If the call fails the list stays empty, AntennaPort
                        // becomes null and Start stays disabled.
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x01) == 0x01) antennaPorts.Add(AntennaPortClass.AntennaPort1);
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x02) == 0x02) antennaPorts.Add(AntennaPortClass.AntennaPort2);
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x04) == 0x04) antennaPorts.Add(AntennaPortClass.AntennaPort3);
                        if ((taskResultGetAntennaList.ResultData.AntennaPortMask & 0x08) == 0x08) antennaPorts.Add(AntennaPortClass.AntennaPort4);
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetAntennaList: {Resources.Successful}"));
                    }
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetAntennaList: {Resources.Timeout}", Classes.EnumMessageType.Error));
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetAntennaList: {TranslateReaderErrorCode.Translate(taskResultGetAntennaList.ReaderErrorCode)}", Classes.EnumMessageType.Error));

                // Get CommunicationStandard
                var taskResultGetCommunicationStandard = await ReaderFunctions.GetCommunicationStandardTask();
                if (taskResultGetCommunicationStandard.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                    if (!taskResultGetCommunicationStandard.Timeout)
                    {
                        // The reader's standard is matched by byte value against the known
                        // standards; the result is null when there is no match or no list.
                        communicationStandard = GlobalReader.CommunicationStandards?.FirstOrDefault(c => (byte)c.Value == (byte)taskResultGetCommunicationStandard.ResultData.CommunicationStandard);
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetCommunicationStandard: {Resources.Successful}"));
                    }
                    else
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetCommunicationStandard: {Resources.Timeout}", Classes.EnumMessageType.Error));
                else
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($"GetCommunicationStandard: {TranslateReaderErrorCode.Translate(taskResultGetCommunicationStandard.ReaderErrorCode)}", Classes.EnumMessageType.Error));
                // Falls back to the first known standard when the query failed or found no match.
                // The setter rebuilds Values, so the chart gets points even when the reader call
                // failed.
                CommunicationStandard = communicationStandard ?? GlobalReader.CommunicationStandards?.FirstOrDefault();
                AntennaPorts = antennaPorts;
                AntennaPort = antennaPorts.FirstOrDefault();

                IsBusy = false;
            }

            // Defaults are applied only to an unset range, so values already set persist when the
            // tab is activated again.
            if (double.IsNaN(_minY)) MinY = Gen3MinY;
            if (double.IsNaN(_maxY)) MaxY = Gen3MaxY;
        }

        /// <summary>
        /// While connected, a running scan is cancelled and polled every 100 ms until Start has
        /// also restored normal mode. Values is then dropped; it is rebuilt only when a later
        /// activation finds the reader connected.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (GlobalReader.IsConnected)
            {
                if (_spectralScanIsBusy)
                {
                    SpectralScanCancel = true;
                    while (_spectralScanIsBusy)
                        await Task.Delay(100);
                }
            }
            Values = null;

            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Dispatches on the message type: disconnect, unlock password entered, or Linux-module
        /// change.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case ReaderStartV3.Caliburn.EnumMessageType.ReaderDisconnected:
                {
                    // Cancels any running scan and waits for Start to finish, the same way
                    // deactivation does.
                    if (_spectralScanIsBusy)
                    {
                        SpectralScanCancel = true;
                        while (_spectralScanIsBusy)
                            await Task.Delay(100);
                    }

                    // NaN gets past the setters' threshold because the difference is NaN, which
                    // marks the range as unset for the next activation.
                    MinY = double.NaN;
                    MaxY = double.NaN;
                    break;
                }
                case ReaderStartV3.Caliburn.EnumMessageType.UnlockPasswordEntered:
                // Both messages can change the inputs that decide whether the tab is shown, so
                // visibility is recomputed.
                case ReaderStartV3.Caliburn.EnumMessageType.LinuxModuleHasChanged:
                    UpdateShowTab();
                    break;
            }
        }

        #endregion
    }
}
