/*
 * Runs a dialog that resets a reader, chosen by its MAC address, to factory defaults and then
 * watches it reboot. Start asks for confirmation and awaits Do, which runs every step while
 * DoIsBusy locks the Start and Close guards. Do calls the CRRU4 API and waits on three semaphores,
 * which the result handlers registered in OnActivateAsync release when a found reader or broadcast
 * reply matches the stored MAC. Each step adds a timed line to Status and sets StartGlowState to
 * Hint on success or Error on failure. OnDeactivateAsync cancels a running sequence, waits for it
 * to end and unregisters the handlers.
 */
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using ReaderStartV3.ViewModels.Apps.Unknown;
using RRU4DotNet;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ReaderStartV3.ViewModels
{
    /// <summary>
    /// MEF gives each import its own instance, so the semaphores and flags belong to one dialog.
    /// </summary>
    [Export(typeof(WindowSetReaderToFactoryDefaultsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class WindowSetReaderToFactoryDefaultsViewModel : DialogViewModel
    {
#pragma warning disable IDE0052 // Nicht gelesene private Member entfernen
        private readonly IDialogManager _dialogManager;

        private byte[]? _macAddress = null;

        private byte[]? _scrambledMACAddress = null;

        private bool _isIndeterminate = false;

        private GlowBehavior.GlowState _startGlowState;

        private bool _doIsBusy = false;

        private bool _doCancel = false;

        /// <summary>
        /// Set in the broadcast result handler before it releases
        /// _eventSendFactoryDefaultBroadcast, and read in Do only after that wait succeeds; 0
        /// counts as success.
        /// </summary>
        private volatile byte _result = 0;

        private volatile string? _info;
#pragma warning restore IDE0052 // Nicht gelesene private Member entfernen

        /// <summary>
        /// Adds the MAC as colon-separated hex pairs only when it has exactly six bytes, e.g.
        /// {0x0A,0x1B,0x2C,0x3D,0x4E,0x5F} gives "0A:1B:2C:3D:4E:5F". Otherwise null is
        /// interpolated, leaving just the resource text and a space.
        /// </summary>
        public string Title => $"{Resources.LoadFactoryDefaultsOnReaderWithMACAddress} {(_macAddress?.Length == 6 ? string.Join(":", _macAddress.Select(v => { return v.ToString("X2"); })) : null)}";

        /// <summary>
        /// Changing this flag also re-raises CanStart and CanClose, so the buttons lock while Do
        /// runs.
        /// </summary>
        public bool DoIsBusy
        {
            get => _doIsBusy;
            set
            {
                if (_doIsBusy != value)
                {
                    _doIsBusy = value;
                    NotifyOfPropertyChange(nameof(DoIsBusy));
                    NotifyOfPropertyChange(() => CanStart);
                    NotifyOfPropertyChange(() => CanClose);
                }
            }
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set
            {
                if (_isIndeterminate != value)
                {
                    _isIndeterminate = value;
                    NotifyOfPropertyChange(nameof(IsIndeterminate));
                }
            }
        }

        public byte[]? MACAddress
        {
            get => _macAddress;
            set
            {
                if (_macAddress != value)
                {
                    _macAddress = value;
                    NotifyOfPropertyChange(nameof(MACAddress));
                    NotifyOfPropertyChange(() => CanStart);
                }
            }
        }

        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged.
        /// </summary>
        public GlowBehavior.GlowState StartGlowState
        {
            get => _startGlowState;
            set
            {
                _startGlowState = value;
                NotifyOfPropertyChange(nameof(StartGlowState));
            }
        }

        public BindableCollection<string> Status { get; } = [];

        /// <summary>
        /// Null MAC gives null &gt; 5, which is false, so Start stays disabled until at least six
        /// bytes are present and no run is busy.
        /// </summary>
        public bool CanStart
        {
            get
            {
                if (_doIsBusy)
                {
                    return false;
                }
                else
                {
                    return _macAddress?.Length > 5;
                }
            }
        }

        public bool CanClose
        {
            get
            {
                return !_doIsBusy;
            }
        }

        /// <summary>
        /// All three start at zero and serve as signals: released by the CRRU4 result handlers or
        /// by Do, awaited with timeouts in Do.
        /// </summary>
        private readonly SemaphoreSlim _eventFoundReaderIP = new(initialCount: 0);

        private readonly SemaphoreSlim _eventSendFactoryDefaultBroadcast = new(initialCount: 0);

        private readonly SemaphoreSlim _eventSendFactoryDefaultBroadcastDone = new(initialCount: 0);

        /// <summary>
        /// Private, but MEF can still build the view model through it and inject the dialog
        /// manager.
        /// </summary>
        [ImportingConstructor]
        private WindowSetReaderToFactoryDefaultsViewModel(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// async void because the view invokes it as an action. DoIsBusy stays true across the
        /// whole of Do, and OnDeactivateAsync polls that flag to learn when the sequence has ended.
        /// </summary>
        public async void Start()
        {
            WindowMessageBoxViewModel vm = new(Resources.LoadFactoryDefaultsBroadcast2, null, MessageBoxImage.Question, MessageBoxButton.YesNo, showSaveToFile: false);

            if (await _dialogManager.ShowDialogAsync(vm, showMaximizeButton: true) == MessageBoxResult.Yes)
            {
                DoIsBusy = true;
                _doCancel = false;

                await Do();

                DoIsBusy = false;
            }
        }

        public void Close()
        {
            TryClose();
        }

        /// <summary>
        /// Writes the field directly, so unlike the MACAddress setter it raises no CanStart or
        /// MACAddress notification.
        /// </summary>
        public void SetMACAddress(byte[] macAddress)
        {
            _macAddress = macAddress;
        }

        private async Task Do()
        {
            IsIndeterminate = true;

            Status.Clear();

            AddStatus(Resources.LookingForReader);

            // Drains releases left over from an earlier run so the wait below only reacts to a
            // fresh sighting.
            if (_eventFoundReaderIP.CurrentCount > 0)
            {
                while (_eventFoundReaderIP.Wait(0)) { }
            }

            // The found-reader handler releases the semaphore only for a reader whose MAC equals
            // _macAddress; no match within 10 seconds ends in NoReaderFound.
            await Task.Run(CRRU4.StartSearchReaderIP);

            if (await _eventFoundReaderIP.WaitAsync(TimeSpan.FromSeconds(10)))
            {
                CRRU4.StopSearchReaderIP();

                AddStatus(Resources.ReaderFoundSendingCommand);

                // Cloned so the by-ref call below works on a copy and _macAddress stays unchanged.
                // Whatever the call leaves in this field is what the broadcast result handler
                // compares replies against.
                _scrambledMACAddress = (byte[])_macAddress!.Clone();

                if (_eventSendFactoryDefaultBroadcast.CurrentCount > 0)
                {
                    while (_eventSendFactoryDefaultBroadcast.Wait(0)) { }
                }

                if (_eventSendFactoryDefaultBroadcastDone.CurrentCount > 0)
                {
                    while (_eventSendFactoryDefaultBroadcastDone.Wait(0)) { }
                }

                // The Done semaphore is released only after this call returns, so the result
                // handler never compares against the field before the call has set it.
                CRRU4.SendFactoryDefaultBroadcast(ref _scrambledMACAddress);

                _ = _eventSendFactoryDefaultBroadcastDone.Release();

                // Times out with ReaderDoesntRecognizeCommand if no reply with a matching
                // scrambled MAC arrives within 10 seconds.
                if (await _eventSendFactoryDefaultBroadcast.WaitAsync(TimeSpan.FromSeconds(10)))
                {
                    if (_result == 0)
                    {
                        Stopwatch stopwatch = new();

                        // Wait for reader "loses" ip => means it has reboot
                        int counter = 0;
                        bool readerAway = false;

                        AddStatus(Resources.WaitingForReaderToReboot);

                        stopwatch.Start();
                        // Polls for up to 30 seconds, restarting the search each round and waiting
                        // 1 second for a sighting. Misses are counted without reset, so found,
                        // miss, found, miss still reaches 2 and marks the reader away. After a
                        // sighting it waits one more second.
                        while (!_doCancel && stopwatch.ElapsedMilliseconds <= 30000 && !readerAway && counter < 2)
                        {
                            if (_eventFoundReaderIP.CurrentCount > 0)
                            {
                                while (_eventFoundReaderIP.Wait(0)) { }
                            }

                            _ = CRRU4.StartSearchReaderIP();

                            if (!await _eventFoundReaderIP.WaitAsync(TimeSpan.FromSeconds(1)))
                            {
                                counter++;
                                if (counter == 2)
                                {
                                    readerAway = true;
                                }
                            }
                            else
                            {
                                await Task.Delay(1000);
                            }
                        }
                        CRRU4.StopSearchReaderIP();

                        stopwatch.Stop();

                        // A cancel, or fewer than two misses within 30 seconds, ends here in the
                        // ReaderIsntRebooting error.
                        if (!_doCancel && readerAway)
                        {
                            AddStatus(Resources.ReaderIsRebooting);

                            // Read until reader has start again
                            counter = 0;

                            AddStatus(Resources.WaitingForReaderToStart);

                            stopwatch.Reset();
                            stopwatch.Start();
                            // Waits up to 100 seconds for two sightings, which need not be
                            // consecutive. A miss loops again at once. A first hit waits 1 second,
                            // and the second hit clears readerAway and ends the loop.
                            while (!_doCancel && stopwatch.ElapsedMilliseconds <= 100000 && readerAway && counter < 2)
                            {
                                if (_eventFoundReaderIP.CurrentCount > 0)
                                {
                                    while (_eventFoundReaderIP.Wait(0)) { }
                                }

                                _ = CRRU4.StartSearchReaderIP();

                                if (await _eventFoundReaderIP.WaitAsync(TimeSpan.FromSeconds(1)))
                                {
                                    counter++;
                                    if (counter == 2)
                                    {
                                        readerAway = false;
                                    }
                                    else
                                    {
                                        await Task.Delay(1000);
                                    }
                                }
                            }
                            CRRU4.StopSearchReaderIP();

                            stopwatch.Stop();

                            // A cancel or timeout leaves readerAway true, so those cases report
                            // that the reader isn't starting.
                            if (!readerAway)
                            {
                                AddStatus(Resources.ReaderDefaultsShouldBeSet);

                                StartGlowState = GlowBehavior.GlowState.Hint;
                            }
                            else
                            {
                                AddStatus(Resources.SomethingWentWrongReaderIsntStarting);

                                StartGlowState = GlowBehavior.GlowState.Error;
                            }
                        }
                        else
                        {
                            AddStatus(Resources.ReaderIsntRebooting);

                            StartGlowState = GlowBehavior.GlowState.Error;
                        }
                    }
                    else
                    {
                        AddStatus($"{Resources.ReaderCommandAnswer}: {_result}: {_info}");

                        StartGlowState = GlowBehavior.GlowState.Error;
                    }
                }
                else
                {
                    AddStatus(Resources.ReaderDoesntRecognizeCommand);

                    StartGlowState = GlowBehavior.GlowState.Error;
                }
            }
            else
            {
                AddStatus(Resources.NoReaderFound);

                StartGlowState = GlowBehavior.GlowState.Error;
            }

            IsIndeterminate = false;
        }

        private void AddStatus(string status)
        {
            // Prefixes each line with the current time in the long time pattern ("T") of
            // Resources.Culture.
            Status.Add($"{DateTime.Now.ToString("T", Resources.Culture)}: {status}");
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The handler first waits up to 10 seconds for Do to signal that the send call has
            // returned, and only then compares the reply. It stores the result and info before
            // releasing Do, so Do reads both after its wait. Replies that don't match are ignored.
            CRRU4.SetResultHandlerSendFactoryDefaultBroadcast(async (resultFlag, scrambledMAC, info) =>
            {
                if (await _eventSendFactoryDefaultBroadcastDone.WaitAsync(TimeSpan.FromSeconds(10)))
                {
                    if (scrambledMAC.SequenceEqual(_scrambledMACAddress ?? []))
                    {
                        _result = resultFlag;
                        _info = info;

                        _ = _eventSendFactoryDefaultBroadcast.Release();
                    }
                }
            });

            CRRU4.SetResultHandlerFoundReaderIP((reader) =>
            {
                // A null MAC is compared with an empty array, so only a reader with a matching
                // address signals.
                if (reader.rgubMACAddress.SequenceEqual(_macAddress ?? []))
                {
                    _ = _eventFoundReaderIP.Release();
                }
            });

            return Task.CompletedTask;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Do checks _doCancel only in its reboot loops, not during its 10-second waits, so
            // this 100 ms poll can last until one of those waits times out.
            if (_doIsBusy)
            {
                _doCancel = true;

                while (_doIsBusy)
                {
                    await Task.Delay(100);
                }
            }

            // Passing null unregisters both handlers after Do has finished, so no late callback
            // touches this closed dialog.
            CRRU4.SetResultHandlerSendFactoryDefaultBroadcast(null);
            CRRU4.SetResultHandlerFoundReaderIP(null);

            _ = CRRU4.StopSearchReaderIP();
        }
    }
}
