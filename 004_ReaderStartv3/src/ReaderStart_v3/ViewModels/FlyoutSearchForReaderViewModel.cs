/*
 * Runs a flyout that finds readers on the network in two ways: a CRRU4 IP search, whose results
 * are collected in ReadersWithIPAddress, and a DHCPProvider, which reports readers without an
 * address so the user can assign one. Setting IsOpen to true registers the result handler and
 * starts both the search and the DHCP provider; setting it to false stops them. Each search stays
 * busy until a 10-second timer stops it. The search callback, the DHCP events and the user
 * commands share the reader collections under _listLock. Picking an address publishes a
 * SearchForReaderResultClass and closes the flyout; highlights are kept by MAC address in
 * application settings.
 */
using Caliburn.Micro;
using Effects;
using MahApps.Metro.Controls;
using Microsoft.Xaml.Behaviors.Core;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.Properties;
using RRU4DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace ReaderStartV3.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class FlyoutSearchForReaderViewModel : FlyoutBaseViewModel
    {
        public override string Header { get; } = Resources.SearchForReaders;
        /// <summary>
        /// Readers found by the current search round; an entry is unique by MAC address plus
        /// Interface.
        /// </summary>
        public BindableCollection<SearchForReaderClass> ReadersWithIPAddress { get; } = new BindableCollection<SearchForReaderClass>();
        /// <summary>
        /// Snapshot of the previous round's results, taken at the start of each search, used to
        /// flag readers that were not seen before.
        /// </summary>
        public BindableCollection<SearchForReaderClass> BackUpReadersWithIPAddress { get; } = new BindableCollection<SearchForReaderClass>();
        /// <summary>
        /// Readers reported by the DHCP provider, one entry per MAC address; only those passing the
        /// view filter are shown.
        /// </summary>
        private readonly BindableCollection<ReaderWithoutIPAddressClass> _readersWithoutIPAddress = new BindableCollection<ReaderWithoutIPAddressClass>();
        private readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Guards the reader collections while the search callback, DHCP events and user actions
        /// add to them or move entries.
        /// </summary>
        private readonly object _listLock = new object();
        private readonly DHCPProvider _dhcpProvider;
        private readonly IDialogManager _dialogManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ApplicationSettings _applicationSettings;

        #region Constructor ---------------------------------------------------
        /// <summary>
        /// Wires the DHCP provider to the factory-defaults action for readers without an address,
        /// sets up the search timeout and builds the filtered view over the DHCP reader list.
        /// </summary>
        [ImportingConstructor]
        public FlyoutSearchForReaderViewModel(IDialogManager dialogManager, IEventAggregator eventAggregator, ApplicationSettings applicationSettings)
        {
            PropertyChanged += FlyoutSearchForReaderViewModelPropertyChanged;

            _dialogManager = dialogManager;
            _eventAggregator = eventAggregator;
            _applicationSettings = applicationSettings;

            _dhcpProvider = new DHCPProvider(LoadFactoryDefaultsOnReaderWithoutIPAddressTask);

            // A search is stopped 10 seconds after its last start; the tick stops the CRRU4 search
            // and clears IsBusy.
            _dispatcherTimer.Interval = TimeSpan.FromSeconds(10);
            _dispatcherTimer.Tick += delegate { CRRU4.StopSearchReaderIP(); IsBusy = false; };

            _readersWithoutIPAddressCollectionViewSource = new CollectionViewSource() { Source = _readersWithoutIPAddress };
            // An item passes only if it is a ReaderWithoutIPAddressClass whose DiscoverCount
            // exceeds 1, so a reader seen once stays hidden. Each passing item sets
            // ReadersWithoutIPAddressExpanded to true; the |= never sets it back to false.
            ReadersWithoutIPAddressView.Filter = delegate (object c) { bool result = c as ReaderWithoutIPAddressClass is var reader && reader?.DiscoverCount > 1; ReadersWithoutIPAddressExpanded |= result; return result; };
            // Live filtering on DiscoverCount re-runs the filter when that property changes. For
            // example, a reader at count 1 is hidden, and when its count reaches 2 it appears
            // without the view being refreshed by hand.
            if (ReadersWithoutIPAddressView is ICollectionViewLiveShaping liveShaping && liveShaping.CanChangeLiveFiltering)
            {
                liveShaping.LiveFilteringProperties.Add("DiscoverCount");
                liveShaping.IsLiveFiltering = true;
            }
        }

        ~FlyoutSearchForReaderViewModel()
        {
            PropertyChanged -= FlyoutSearchForReaderViewModelPropertyChanged;
        }
        #endregion Constructor

        #region Event callbacks -----------------------------------------------
        /// <summary>
        /// Runs after the DHCP provider acknowledges an address for a reader: drops that reader
        /// from the list, waits 3 seconds on the calling thread and then searches again while
        /// keeping the other DHCP readers.
        /// </summary>
        private void OnDHCPProviderOnACKSent(object sender, ReaderWithoutIPAddressClass readerWithoutIPAddress)
        {
            _readersWithoutIPAddress.Remove(readerWithoutIPAddress);
            Thread.Sleep(3000);
            SearchReaderIP(false);
        }

        /// <summary>
        /// Adds a reporting reader only the first time its MAC address is seen; later reports with
        /// the same MAC add nothing here.
        /// </summary>
        private void OnDHCPProviderOnDiscoverCountChanged(object sender, ReaderWithoutIPAddressClass arg)
        {
            lock (_listLock)
            {
                if (_readersWithoutIPAddress.FirstOrDefault(c => c.MACAddressAsString == arg.MACAddressAsString) == null)
                {
                    _readersWithoutIPAddress.Add(arg);
                }
            }
        }
        #endregion Event callbacks

        #region Properties ----------------------------------------------------
        /// <summary>
        /// The flyout opens from the right edge.
        /// </summary>
        public override Position Position => Position.Right;

        private bool _isBusy;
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

        private SearchForReaderClass _searchForReader;
        /// <summary>
        /// Changing the selected reader refreshes the three CanApply guards, because each one
        /// depends on one of its address strings.
        /// </summary>
        public SearchForReaderClass SearchForReader
        {
            get => _searchForReader;
            set
            {
                if (_searchForReader != value)
                {
                    _searchForReader = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanApplyIPv4Address);
                    NotifyOfPropertyChange(() => CanApplyIPv6Address1);
                    NotifyOfPropertyChange(() => CanApplyIPv6Address2);
                }
            }
        }

        private readonly CollectionViewSource _readersWithoutIPAddressCollectionViewSource;
        public ICollectionView ReadersWithoutIPAddressView => _readersWithoutIPAddressCollectionViewSource.View;

        private ReaderWithoutIPAddressClass _readerWithoutIPAddress;
        /// <summary>
        /// Changing the selected DHCP reader refreshes CanAssignIPToDHCPReader.
        /// </summary>
        public ReaderWithoutIPAddressClass ReaderWithoutIPAddress
        {
            get => _readerWithoutIPAddress;
            set
            {
                if (_readerWithoutIPAddress != value)
                {
                    _readerWithoutIPAddress = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanAssignIPToDHCPReader);
                }
            }
        }

        private bool _readersWithoutIPAddressExpanded;
        public bool ReadersWithoutIPAddressExpanded
        {
            get => _readersWithoutIPAddressExpanded;
            set
            {
                if (_readersWithoutIPAddressExpanded != value)
                {
                    _readersWithoutIPAddressExpanded = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Holds the bytes of the last address text that parsed. Both fields start from the default
        /// IPv4 configuration address.
        /// </summary>
        private byte[] _ipAddressToAssign = LinuxConfigurationIPv4Class.Default.IPAddress.GetAddressBytes();
        private string _ipAddressToAssignAsString = LinuxConfigurationIPv4Class.Default.IPAddress.ToString();
        public string IPAddressToAssignAsString
        {
            get => _ipAddressToAssignAsString;
            // Invalid text sets the error flag and leaves _ipAddressToAssign at the last valid
            // bytes. For example, "192.168.1." fails TryParse, HasError becomes true and
            // CanAssignIPToDHCPReader turns false until the text parses again.
            set
            {
                if (_ipAddressToAssignAsString != value)
                {
                    _ipAddressToAssignAsString = value;
                    IPAddressToAssignAsStringHasError = !IPAddress.TryParse(_ipAddressToAssignAsString, out var ipAddress);
                    if (!_ipAddressToAssignAsStringHasError)
                    {
                        _ipAddressToAssign = ipAddress.GetAddressBytes();
                    }
                    NotifyOfPropertyChange();
                }
            }
        }

        private bool _ipAddressToAssignAsStringHasError;
        public bool IPAddressToAssignAsStringHasError
        {
            get => _ipAddressToAssignAsStringHasError;
            set
            {
                if (_ipAddressToAssignAsStringHasError != value)
                {
                    _ipAddressToAssignAsStringHasError = value;
                    NotifyOfPropertyChange();
                    NotifyOfPropertyChange(() => CanAssignIPToDHCPReader);
                }
            }
        }

        private GlowBehavior.GlowState _searchGlowState;
        /// <summary>
        /// Set without an equality check, so assigning the same state still raises a change
        /// notification.
        /// </summary>
        public GlowBehavior.GlowState SearchGlowState
        {
            get => _searchGlowState;
            set
            {
                _searchGlowState = value;
                NotifyOfPropertyChange();
            }
        }

        private GlowBehavior.GlowState _assignIPGlowState;
        public GlowBehavior.GlowState AssignIPGlowState
        {
            get => _assignIPGlowState;
            set
            {
                _assignIPGlowState = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion Properties

        #region User methods --------------------------------------------------
        /// <summary>
        /// Runs the search on the thread pool and also clears the list of readers without an
        /// address.
        /// </summary>
        public void Search()
        {
            Task.Run(() => SearchReaderIP(true));
        }

        /// <summary>
        /// Tries to copy the selected reader's MAC address, or an empty string when nothing is
        /// selected. It makes up to 10 attempts 10 ms apart, because Clipboard.SetText throws while
        /// another process holds the clipboard. Only if every attempt fails is the last error
        /// message published as an error status.
        /// </summary>
        public void SetClipboardText()
        {
            var success = false;
            string lastException = null;
            var dataToSet = _searchForReader?.MACAddressAsString ?? string.Empty;
            for (var i = 0; i < 10 && !success; i++)
            {
                try
                {
                    Clipboard.SetText(dataToSet);
                    success = true;
                }
                catch (Exception ex)
                {
                    lastException = ex.Message;
                    Thread.Sleep(10);
                }
            }

            if (lastException != null && !success)
            {
                _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(lastException, Classes.EnumMessageType.Error));
            }
        }

        /// <summary>
        /// Also requires that the selected DHCP reader has no address queued yet, so each reader
        /// can receive one assignment.
        /// </summary>
        public bool CanAssignIPToDHCPReader => _readerWithoutIPAddress != null && !_ipAddressToAssignAsStringHasError && _readerWithoutIPAddress.IPAddressToAssign == null;

        /// <summary>
        /// Queues the parsed address bytes on the selected DHCP reader, then resets the input text
        /// to the default address for the next reader.
        /// </summary>
        public void AssignIPToDHCPReader()
        {
            if (_readerWithoutIPAddress != null)
            {
                _readerWithoutIPAddress.IPAddressToAssign = _ipAddressToAssign;
                IPAddressToAssignAsString = LinuxConfigurationIPv4Class.Default.IPAddress.ToString();
            }
        }
        #endregion User methods

        #region Helpers -------------------------------------------------------
        /// <summary>
        /// Asks for confirmation, then stops the search and clears IsBusy before showing the
        /// factory-defaults dialog for the selected reader's MAC. After that dialog closes, the
        /// found-reader handler is registered again; no new search is started.
        /// </summary>
        private async Task LoadFactoryDefaultsOnReaderWithIPAddressTask()
        {
            var windowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.LoadFactoryDefaultsBroadcast1, null, MessageBoxImage.Question, MessageBoxButton.YesNo);
            var dialogResult = await _dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
            if (dialogResult == MessageBoxResult.Yes)
            {
                CRRU4.StopSearchReaderIP();
                IsBusy = false;
                var viewModel = IoC.Get<WindowSetReaderToFactoryDefaultsViewModel>();
                viewModel.SetMACAddress(_searchForReader?.MACAddress);
                await _dialogManager.ShowDialogAsync(viewModel);
                CRRU4.SetResultHandlerFoundReaderIP(ResultHandlerFoundReaderIP);
            }
        }

        /// <summary>
        /// Acts on the currently selected reader, not on the entry whose callback fired. It stores
        /// the MAC address in settings once, marks every entry with that MAC (one per interface)
        /// and moves the selected entry to the top.
        /// </summary>
        private void HighlightRRU()
        {
            if (_searchForReader != null)
            {
                if (!_applicationSettings.HighlightRRUs.Contains(_searchForReader.MACAddressAsString))
                {
                    _applicationSettings.HighlightRRUs.Add(_searchForReader.MACAddressAsString);
                }

                lock (_listLock)
                {
                    ReadersWithIPAddress.Where(c => c.MACAddressAsString == _searchForReader.MACAddressAsString).Apply(c => c.Highlight = true);
                    ReadersWithIPAddress.Move(ReadersWithIPAddress.IndexOf(_searchForReader), 0);
                }
            }
        }

        /// <summary>
        /// Removes the MAC address from settings but clears the flag only on the selected entry.
        /// </summary>
        private void UnhighlightRRU()
        {
            if (_searchForReader != null)
            {
                _applicationSettings.HighlightRRUs.Remove(_searchForReader.MACAddressAsString);
                _searchForReader.Highlight = false;
            }
        }

        /// <summary>
        /// Same flow as the handler for readers with an address, but for the selected DHCP reader.
        /// It does nothing when no DHCP reader is selected.
        /// </summary>
        private async Task LoadFactoryDefaultsOnReaderWithoutIPAddressTask()
        {
            if (_readerWithoutIPAddress != null)
            {
                var windowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.LoadFactoryDefaultsBroadcast1, null, MessageBoxImage.Question, MessageBoxButton.YesNo);
                var dialogResult = await _dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    CRRU4.StopSearchReaderIP();
                    IsBusy = false;
                    var viewModel = IoC.Get<WindowSetReaderToFactoryDefaultsViewModel>();
                    viewModel.SetMACAddress(_readerWithoutIPAddress.MACAddress);
                    await _dialogManager.ShowDialogAsync(viewModel);
                    CRRU4.SetResultHandlerFoundReaderIP(ResultHandlerFoundReaderIP);
                }
            }
        }

        public bool CanApplyIPv4Address => !string.IsNullOrWhiteSpace(_searchForReader?.IPAddrAsString);

        /// <summary>
        /// Each Apply method asks for confirmation first if the chosen address was marked
        /// unreachable, then closes with that address.
        /// </summary>
        public async void ApplyIPv4Address()
        {
            if (_searchForReader != null)
            {
                if (await AskForConnectabilityFailure(_searchForReader.Connectable))
                {
                    CloseViewModel(_searchForReader.IPAddrAsString, _searchForReader.Hostname, false);
                }
            }
        }

        public bool CanApplyIPv6Address1 => !string.IsNullOrWhiteSpace(_searchForReader?.IPv6Addr1AsString);

        public async void ApplyIPv6Address1()
        {
            if (_searchForReader != null)
            {
                if (await AskForConnectabilityFailure(_searchForReader.IPv6Connectable_1))
                {
                    CloseViewModel(_searchForReader.IPv6Addr1AsString, _searchForReader.Hostname, false);
                }
            }
        }

        public bool CanApplyIPv6Address2 => !string.IsNullOrWhiteSpace(_searchForReader?.IPv6Addr2AsString);

        public async void ApplyIPv6Address2()
        {
            if (_searchForReader != null)
            {
                if (await AskForConnectabilityFailure(_searchForReader.IPv6Connectable_2))
                {
                    CloseViewModel(_searchForReader.IPv6Addr2AsString, _searchForReader.Hostname, false);
                }
            }
        }

        /// <summary>
        /// Collects the non-blank addresses among IPv4, IPv6 1 and IPv6 2. With one address it uses
        /// that one directly; with more it lets the user pick, and a cancelled pick does nothing.
        /// </summary>
        public async void ApplyIPAddress()
        {
            if (_searchForReader != null)
            {
                if (!string.IsNullOrWhiteSpace(_searchForReader.IPAddrAsString) || !string.IsNullOrWhiteSpace(_searchForReader.IPv6Addr1AsString) || !string.IsNullOrWhiteSpace(_searchForReader.IPv6Addr2AsString))
                {
                    var ipAddresses = new List<(string ipAddress, tConnectable connectable)>()
                    {
                        (_searchForReader.IPAddrAsString, _searchForReader.Connectable),
                        (_searchForReader.IPv6Addr1AsString, _searchForReader.IPv6Connectable_1),
                        (_searchForReader.IPv6Addr2AsString, _searchForReader.IPv6Connectable_2),
                    };
                    var nonNullIPAddresses = ipAddresses.Where(c => !string.IsNullOrWhiteSpace(c.ipAddress)).ToList();
                    if (nonNullIPAddresses.Count == 1)
                    {
                        if (await AskForConnectabilityFailure(nonNullIPAddresses[0].connectable))
                        {
                            CloseViewModel(nonNullIPAddresses[0].ipAddress, _searchForReader.Hostname, false);
                        }
                    }
                    else
                    {
                        var viewModel = new WindowSelectIPAddressViewModel(nonNullIPAddresses);
                        var selectedIPAddress = await _dialogManager.ShowDialogAsync(viewModel);
                        if (selectedIPAddress.HasValue)
                        {
                            if (await AskForConnectabilityFailure(selectedIPAddress.Value.Item2))
                            {
                                CloseViewModel(selectedIPAddress.Value.Item1, _searchForReader.Hostname, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless the address is CantReach and the user answers No to the warning.
        /// </summary>
        private async Task<bool> AskForConnectabilityFailure(tConnectable connectable)
        {
            var result = false;
            if (connectable == tConnectable.CantReach)
            {
                var windowMessageBoxViewModel = new WindowMessageBoxViewModel(Resources.YouCantConnectToThisIP, $"{Resources.Continue}?", MessageBoxImage.Question, MessageBoxButton.YesNo);
                var dialogResult = await _dialogManager.ShowDialogAsync(windowMessageBoxViewModel);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The snapshot into BackUpReadersWithIPAddress is taken before the clear, so
        /// ResultHandlerFoundReaderIP can compare new results against the previous round.
        /// </summary>
        private void SearchReaderIP(bool clearReadersWithoutIPAddress)
        {
            IsBusy = true;
            lock (_listLock)
            {
                BackUpReadersWithIPAddress.Clear();
                BackUpReadersWithIPAddress.AddRange(ReadersWithIPAddress);
                ReadersWithIPAddress.Clear();
            }
            // Restarting the timer gives each search a fresh 10-second window, even if a previous
            // one was still running.
            _dispatcherTimer.Stop();
            _dispatcherTimer.Start();
            if (clearReadersWithoutIPAddress)
            {
                _readersWithoutIPAddress.Clear();
            }
            // The glow shows Hint when the search starts with NOERROR and Error otherwise.
            SearchGlowState = CRRU4.StartSearchReaderIP() == tReaderErrorCode.NOERROR ? GlowBehavior.GlowState.Hint : GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Every call here passes false for directConnect. Setting IsOpen to false triggers
        /// OnDeactivateAsync through the property-changed handler, which stops searching.
        /// </summary>
        void CloseViewModel(string ipAddress, string name, bool directConnect)
        {
            _eventAggregator.PublishOnCurrentThreadAsync(new SearchForReaderResultClass(ipAddress, name, directConnect));
            IsOpen = false;
        }

        /// <summary>
        /// Registers the result handler before starting the search, so early results reach it. The
        /// DHCP events are subscribed before Start so no report is missed.
        /// </summary>
        private void OnActivateAsync()
        {
            CRRU4.SetResultHandlerFoundReaderIP(ResultHandlerFoundReaderIP);
            SearchReaderIP(true);
            _dhcpProvider.DiscoverCountChanged += OnDHCPProviderOnDiscoverCountChanged;
            _dhcpProvider.ACKSent += OnDHCPProviderOnACKSent;
            _dhcpProvider.Start();
        }

        /// <summary>
        /// Stops the search, timer and DHCP provider before unsubscribing, reversing the activation
        /// order.
        /// </summary>
        private void OnDeactivateAsync()
        {
            CRRU4.StopSearchReaderIP();
            _dispatcherTimer.Stop();
            _dhcpProvider.Stop();
            _dhcpProvider.ACKSent -= OnDHCPProviderOnACKSent;
            _dhcpProvider.DiscoverCountChanged -= OnDHCPProviderOnDiscoverCountChanged;
        }

        /// <summary>
        /// Builds an entry from the CRRU4 result, handing it the highlight, unhighlight and
        /// factory-defaults actions. A MAC and interface pair already in the list is ignored.
        /// </summary>
        private void ResultHandlerFoundReaderIP(tFoundReaderIP foundReaderIP)
        {
            var readerWithIPAddress = new SearchForReaderClass(foundReaderIP, HighlightRRU, UnhighlightRRU, LoadFactoryDefaultsOnReaderWithIPAddressTask);
            lock (_listLock)
            {
                if (ReadersWithIPAddress.FirstOrDefault(c => c.MACAddressAsString == readerWithIPAddress.MACAddressAsString && c.Interface == readerWithIPAddress.Interface) == null)
                {
                    // A reader counts as new only when the previous round found something and did
                    // not contain this MAC and interface; when the snapshot is empty, nothing is
                    // flagged as new.
                    if (BackUpReadersWithIPAddress.Any() && BackUpReadersWithIPAddress.Any(c => c.MACAddressAsString == readerWithIPAddress.MACAddressAsString && c.Interface == readerWithIPAddress.Interface) == false)
                    {
                        readerWithIPAddress.NewReader = true;
                    }

                    // Readers whose MAC is stored as highlighted go to the top of the list; all
                    // others are appended.
                    if (_applicationSettings.HighlightRRUs.Contains(readerWithIPAddress.MACAddressAsString))
                    {
                        readerWithIPAddress.Highlight = true;
                        ReadersWithIPAddress.Insert(0, readerWithIPAddress);
                    }
                    else
                    {
                        readerWithIPAddress.Highlight = false;
                        ReadersWithIPAddress.Add(readerWithIPAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Only changes to IsOpen matter here: opening starts searching and closing stops it.
        /// </summary>
        private void FlyoutSearchForReaderViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOpen")
            {
                if (IsOpen)
                {
                    OnActivateAsync();
                }
                else
                {
                    OnDeactivateAsync();
                }
            }
        }
        #endregion Helpers
    }
}
