/*
 * Reads and writes a reader's expert antenna and air-interface settings for one tab: per-port
 * power, cable loss, antenna gain and limits, an eight-slot port multiplex sequence with exposure
 * times, communication standard and profile, ETSI channels, initial Q, and Sel/Session/Target.
 * GetConfigurationTask queries the reader step by step through ReaderFunctions, publishes a
 * StatusDataClass after each step and fills the bindable properties. SetConfigurationTask writes
 * the same settings back and saves the active parameter set, and SetConfiguration follows it with
 * a fresh read. The nested port row class converts between UI values and quarter-unit internal
 * values and recomputes port power and range flags on every change, which reaches
 * CanSetConfiguration through PortPropertyChanged, while IsBusy and the Can guards disable both
 * actions during a read or write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using ReaderStartV3.Caliburn;
using Caliburn.Micro;
using System.Runtime.CompilerServices;
using ReaderFunctionsClass;
using RRU4DotNet;
using RRU4DotNetEventHandlerClass;
using ReaderStartV3.Classes;
using Effects;
using ReaderStartV3.Globals;
using ReaderStartV3.Helper;
using ReaderStartV3.OEM;
using EnumMessageType = ReaderStartV3.Classes.EnumMessageType;

namespace ReaderStartV3.ViewModels
{
    [Export(typeof(TabViewModelClass))]
    public partial class TabExpertSettings1ViewModel : TabViewModelClass, IHandle<CaliburnMessageClass>

    {
        /// <summary>
        /// Event aggregator used in both directions: it delivers CaliburnMessageClass messages to
        /// HandleAsync and carries the StatusDataClass entry that every reader command publishes.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        private string _displayName = Properties.Resources.ExpertSettings + @" 1";
        /// <summary>
        /// Backing field for IsBusy; CanGetConfiguration and CanSetConfiguration read it directly.
        /// </summary>
        private bool _isBusy;
        private string _abbreviation = Properties.Resources.AbbreviationExpertSettings1;
        /// <summary>
        /// Port rows shown in the tab; GetConfigurationTask pads the list with null up to four
        /// entries, so every loop over it filters the nulls out first.
        /// </summary>
        private BindableCollection<TabExpertSettings1PortClass> _ports;
        /// <summary>
        /// When true, an ERP change on one selected row is copied to every other selected row by
        /// PortPropertyChanged.
        /// </summary>
        private bool _allAntennasSamePower;

        /// <summary>
        /// Unit for every power string and hint in the port rows; W values are derived from dBm as
        /// 10^(dBm/10) * 0.001, so 30 dBm is shown as 1.00 W.
        /// </summary>
        public enum EnumPowerUnit
        {
            dBm,
            W
        }

        private EnumPowerUnit _powerUnit;
        /// <summary>
        /// Chooses whether ERP strings and ERP limit hints are shown as stored or raised by 2.25 (9
        /// quarter units) for EIRP.
        /// </summary>
        public enum EnumRadiationUnit
        {
            ERP,
            EIRP
        }
        private EnumRadiationUnit _radiationUnit;

        /// <summary>
        /// Parameter set selected in the tab. The public setter switches the reader to it, while
        /// GetConfigurationTask writes this field directly so that a plain read never triggers a
        /// switch.
        /// </summary>
        private ParameterSetClass _currentParameterSet;
        /// <summary>
        /// Eight multiplex slots in sequence order. Setting a slot to AntennaPortOff cascades Off
        /// to every later slot, and SetConfigurationTask sends only the run of slots before the
        /// first Off.
        /// </summary>
        private AntennaPortClass _portMultiplex0;
        private AntennaPortClass _portMultiplex1;
        private AntennaPortClass _portMultiplex2;
        private AntennaPortClass _portMultiplex3;
        private AntennaPortClass _portMultiplex4;
        private AntennaPortClass _portMultiplex5;
        private AntennaPortClass _portMultiplex6;
        private AntennaPortClass _portMultiplex7;
        /// <summary>
        /// Exposure time per multiplex slot, parallel to the slot fields; stored as plain ushort so
        /// an empty entry from the view reads back as 0.
        /// </summary>
        private ushort _portMultiplexExposureTime0;
        private ushort _portMultiplexExposureTime1;
        private ushort _portMultiplexExposureTime2;
        private ushort _portMultiplexExposureTime3;
        private ushort _portMultiplexExposureTime4;
        private ushort _portMultiplexExposureTime5;
        private ushort _portMultiplexExposureTime6;
        private ushort _portMultiplexExposureTime7;
        /// <summary>
        /// Option lists and selections for communication standard and profile; a value reported by
        /// the reader that the list lacks is appended as an Unknown entry.
        /// </summary>
        private BindableCollection<CommunicationStandardClass> _communicationStandards;
        private CommunicationStandardClass _communicationStandard;
        private BindableCollection<CommunicationProfileClass> _communicationProfiles;
        private CommunicationProfileClass _communicationProfile;
        /// <summary>
        /// ETSI channel flags; they stay null when the channel read fails, and SetConfigurationTask
        /// sets a bit only for true.
        /// </summary>
        private bool? _channel4Selected;
        private bool? _channel7Selected;
        private bool? _channel10Selected;
        private bool? _channel13Selected;
        /// <summary>
        /// Option lists and selections for initial Q and Sel/Session/Target, rebuilt from static
        /// lists on every read; each selection must be non-null for CanSetConfiguration.
        /// </summary>
        private BindableCollection<InitialQClass> _initialQs;
        private InitialQClass _initialQ;
        private BindableCollection<SelectClass> _sels;
        private SelectClass _sel;
        private BindableCollection<SessionClass> _sessions;
        private SessionClass _session;
        private BindableCollection<TargetClass> _targets;
        private TargetClass _target;
        /// <summary>
        /// Derived from CommunicationStandard; it also decides whether SetConfigurationTask writes
        /// the channel mask at all.
        /// </summary>
        private bool _showETSIChannels;
        /// <summary>
        /// Glow feedback for the parameter set switch, the last read and the last write; their
        /// setters raise a notification even when the state is unchanged.
        /// </summary>
        private GlowBehavior.GlowState _currentParameterSetGlowState;
        private GlowBehavior.GlowState _getConfigurationGlowState;
        private GlowBehavior.GlowState _setConfigurationGlowState;

        /// <summary>
        /// Created by MEF through the Export attribute; subscribing on the UI thread makes
        /// HandleAsync run there.
        /// </summary>
        [ImportingConstructor]
        public TabExpertSettings1ViewModel(IEventAggregator eventAggregator, IGlobalReader globalReader, OEMSettings oemSettings)
        {
            _eventAggregator = eventAggregator;
            // Subscription must happen before any message can arrive, so it is done first in the
            // constructor.
            _eventAggregator.SubscribeOnUIThread(this);
            GlobalReader = globalReader;
            OEMSettings = oemSettings;
        }

        /// <summary>
        /// Shared reader object that supplies the connection state, the antenna port count and the
        /// supported communication standards.
        /// </summary>
        public IGlobalReader GlobalReader { get; }

        public OEMSettings OEMSettings { get; }

        public override string DisplayName
        {
            get { return _displayName; }
            set
            {
                // Notifies only on a real change, like most setters of this class.
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyOfPropertyChange(() => DisplayName);
                }
            }
        }


        /// <summary>
        /// Also re-notifies CanGetConfiguration and CanSetConfiguration, since Caliburn Micro uses
        /// these Can properties to enable the GetConfiguration and SetConfiguration actions and
        /// both depend on _isBusy.
        /// </summary>
        public override bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    NotifyOfPropertyChange(() => IsBusy);
                    NotifyOfPropertyChange(() => CanGetConfiguration);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }


        public override string Abbreviation
        {
            get { return _abbreviation; }
            set
            {
                if (_abbreviation != value)
                {
                    _abbreviation = value;
                    NotifyOfPropertyChange(() => Abbreviation);
                }
            }
        }

        /// <summary>
        /// Assigning a different non-null set switches the reader to it in the background;
        /// assigning null only clears the selection and disables both actions.
        /// </summary>
        public ParameterSetClass CurrentParameterSet
        {
            get { return _currentParameterSet; }
            set
            {
                if (_currentParameterSet != value)
                {
                    _currentParameterSet = value;
                    if (_currentParameterSet != null)
                    {
                        // The switch runs on a thread-pool task, so the setter returns before the
                        // reader answers; IsBusy stays true until ChangeActiveParameterSet,
                        // including its reload, has finished.
                        Task.Run(async () =>
                        {
                            IsBusy = true;
                            await ChangeActiveParameterSet();
                            IsBusy = false;
                        });
                    }

                    NotifyOfPropertyChange(() => CurrentParameterSet);
                    NotifyOfPropertyChange(() => CanGetConfiguration);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }


        /// <summary>
        /// Replacing the collection moves the PortPropertyChanged subscription from the old rows to
        /// the new ones, so rows dropped by a reload or by a disconnect no longer update this view
        /// model.
        /// </summary>
        public BindableCollection<TabExpertSettings1PortClass> Ports
        {
            get { return _ports; }
            set
            {
                if (_ports != null)
                {
                    // Null rows from the padding are skipped on both sides.
                    foreach (var port in _ports.Where(c => c != null))
                    {
                        port.PropertyChanged -= PortPropertyChanged;
                    }
                }

                _ports = value;

                if (_ports != null)
                {
                    foreach (var port in _ports.Where(c => c != null))
                    {
                        // Removing before adding keeps exactly one subscription even if a row is
                        // already subscribed.
                        port.PropertyChanged -= PortPropertyChanged;
                        port.PropertyChanged += PortPropertyChanged;
                    }
                }

                // A new row set can change whether all selected rows are in range, so the write
                // guard is re-evaluated.
                NotifyOfPropertyChange(() => Ports);
                NotifyOfPropertyChange(() => CanSetConfiguration);
            }
        }

        /// <summary>
        /// Row changes drive two things: selection and range changes re-evaluate
        /// CanSetConfiguration, and ERP changes are mirrored to other rows when
        /// AllAntennasSamePower is on.
        /// </summary>
        private void PortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PortSelected":
                case "PortPowerInRange":
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                    break;

                case "ERPPowerUI":
                    // Copies the new ERP only to other selected rows whose value differs. Each
                    // copy raises ERPPowerUI on that row again, but then the values already match,
                    // so the filter stops the propagation. Example: rows at 20.0, 24.0 and 26.0,
                    // row 1 set to 25.0, sets rows 2 and 3 to 25.0 and their own events find
                    // nothing left to change.
                    if (_allAntennasSamePower && sender is TabExpertSettings1PortClass changedPort)
                    {
                        _ports?.Where(c => c != null && c != changedPort && c.PortSelected && c.ERPPowerUI != changedPort.ERPPowerUI)
                            .Apply(c => c.ERPPowerUI = changedPort.ERPPowerUI);
                    }
                    break;
            }
        }

        /// <summary>
        /// Turning it on aligns the selected rows to the highest ERP among all rows, selected or
        /// not; turning it off leaves the rows unchanged.
        /// </summary>
        public bool AllAntennasSamePower
        {
            get { return _allAntennasSamePower; }
            set
            {
                if (_allAntennasSamePower != value)
                {
                    _allAntennasSamePower = value;
                    if (_allAntennasSamePower)
                    {
                        // Example: rows at 20.0 (unselected), 24.0 and 26.0 give 26.0, which is
                        // then applied to the two selected rows; with a null collection the ?.
                        // operators give a null maximum and nothing is applied.
                        var max = _ports?.Where(c => c != null).Max(c => c.ERPPowerUI);

                        if (max != null)
                        {
                            _ports?.Where(c => c != null && c.PortSelected)
                                .Apply(c => c.ERPPowerUI = max.Value);
                        }
                    }

                    NotifyOfPropertyChange(() => AllAntennasSamePower);
                }
            }
        }

        /// <summary>
        /// Re-notified at the start of each GetConfigurationTask so the view sees the current port
        /// count.
        /// </summary>
        public bool MoreThanOneAntenna => GlobalReader.NumberOfAntennaPorts > 1;


        public ICollectionView AntennaTypesView
        {
            get
            {
                // A new CollectionViewSource is built on every get, grouping
                // AntennaTypeClass.AntennaTypes by their AntennaTypeRange property.
                var cvs = new CollectionViewSource
                {
                    Source = AntennaTypeClass.AntennaTypes
                };

                cvs.GroupDescriptions.Add(new PropertyGroupDescription("AntennaTypeRange"));

                return cvs.View;
            }
        }

        /// <summary>
        /// First multiplex slot. A null value clears its exposure time; Off forces slot 1 Off,
        /// whose setter forces slot 2 Off, and so on, so turning slot 0 off empties the whole
        /// sequence.
        /// </summary>
        public AntennaPortClass PortMultiplex0
        {
            get { return _portMultiplex0; }
            set
            {
                if (_portMultiplex0 != value)
                {
                    _portMultiplex0 = value;
                    if (_portMultiplex0 == null)
                    {
                        PortMultiplexExposureTime0 = 0;
                    }
                    else if (_portMultiplex0.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex1 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex0);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled0);
                    // Slot 1 is editable only while slot 0 holds a port, so its enabled state
                    // changes with this value.
                    NotifyOfPropertyChange(() => PortMultiplexEnabled1);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Same pattern for the second slot: Off here forces slot 2 Off and the cascade continues
        /// from there.
        /// </summary>
        public AntennaPortClass PortMultiplex1
        {
            get { return _portMultiplex1; }
            set
            {
                if (_portMultiplex1 != value)
                {
                    _portMultiplex1 = value;
                    if (_portMultiplex1 == null)
                    {
                        PortMultiplexExposureTime1 = 0;
                    }
                    else if (_portMultiplex1.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex2 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex1);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled1);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled1);
                    // Slot 2's enabled state depends on this slot.
                    NotifyOfPropertyChange(() => PortMultiplexEnabled2);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Third slot; Off forces slot 3 Off.
        /// </summary>
        public AntennaPortClass PortMultiplex2
        {
            get { return _portMultiplex2; }
            set
            {
                if (_portMultiplex2 != value)
                {
                    _portMultiplex2 = value;
                    if (_portMultiplex2 == null)
                    {
                        PortMultiplexExposureTime2 = 0;
                    }
                    else if (_portMultiplex2.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex3 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex2);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled2);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled2);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled3);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Fourth slot; Off forces slot 4 Off.
        /// </summary>
        public AntennaPortClass PortMultiplex3
        {
            get { return _portMultiplex3; }
            set
            {
                if (_portMultiplex3 != value)
                {
                    _portMultiplex3 = value;
                    if (_portMultiplex3 == null)
                    {
                        PortMultiplexExposureTime3 = 0;
                    }
                    else if (_portMultiplex3.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex4 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex3);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled3);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled3);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled4);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Fifth slot; Off forces slot 5 Off.
        /// </summary>
        public AntennaPortClass PortMultiplex4
        {
            get { return _portMultiplex4; }
            set
            {
                if (_portMultiplex4 != value)
                {
                    _portMultiplex4 = value;
                    if (_portMultiplex4 == null)
                    {
                        PortMultiplexExposureTime4 = 0;
                    }
                    else if (_portMultiplex4.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex5 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex4);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled4);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled4);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled5);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Sixth slot; Off forces slot 6 Off.
        /// </summary>
        public AntennaPortClass PortMultiplex5
        {
            get { return _portMultiplex5; }
            set
            {
                if (_portMultiplex5 != value)
                {
                    _portMultiplex5 = value;
                    if (_portMultiplex5 == null)
                    {
                        PortMultiplexExposureTime5 = 0;
                    }
                    else if (_portMultiplex5.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex6 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex5);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled5);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled5);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled6);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Seventh slot; Off forces slot 7 Off.
        /// </summary>
        public AntennaPortClass PortMultiplex6
        {
            get { return _portMultiplex6; }
            set
            {
                if (_portMultiplex6 != value)
                {
                    _portMultiplex6 = value;
                    if (_portMultiplex6 == null)
                    {
                        PortMultiplexExposureTime6 = 0;
                    }
                    else if (_portMultiplex6.Value == AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                    {
                        PortMultiplex7 = AntennaPortClass.AntennaPortOff;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex6);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled6);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled6);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled7);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Last slot: a null value clears its exposure time, and there is no later slot to cascade
        /// Off into.
        /// </summary>
        public AntennaPortClass PortMultiplex7
        {
            get { return _portMultiplex7; }
            set
            {
                if (_portMultiplex7 != value)
                {
                    _portMultiplex7 = value;
                    if (_portMultiplex7 == null)
                    {
                        PortMultiplexExposureTime7 = 0;
                    }

                    NotifyOfPropertyChange(() => PortMultiplex7);
                    NotifyOfPropertyChange(() => PortMultiplexExposureTimeEnabled7);
                    NotifyOfPropertyChange(() => PortMultiplexEnabled7);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        /// <summary>
        /// Slot N (1 to 7) is enabled only when slot N-1 holds a port other than AntennaPortOff; a
        /// null previous slot counts as disabled.
        /// </summary>
        public bool PortMultiplexEnabled1 => _portMultiplex0 != null && _portMultiplex0.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled2 => _portMultiplex1 != null && _portMultiplex1.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled3 => _portMultiplex2 != null && _portMultiplex2.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled4 => _portMultiplex3 != null && _portMultiplex3.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled5 => _portMultiplex4 != null && _portMultiplex4.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled6 => _portMultiplex5 != null && _portMultiplex5.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexEnabled7 => _portMultiplex6 != null && _portMultiplex6.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        /// <summary>
        /// An exposure time is editable only for a slot that holds a real port.
        /// </summary>
        public bool PortMultiplexExposureTimeEnabled0 => _portMultiplex0 != null && _portMultiplex0.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled1 => _portMultiplex1 != null && _portMultiplex1.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled2 => _portMultiplex2 != null && _portMultiplex2.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled3 => _portMultiplex3 != null && _portMultiplex3.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled4 => _portMultiplex4 != null && _portMultiplex4.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled5 => _portMultiplex5 != null && _portMultiplex5.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled6 => _portMultiplex6 != null && _portMultiplex6.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        public bool PortMultiplexExposureTimeEnabled7 => _portMultiplex7 != null && _portMultiplex7.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff;

        /// <summary>
        /// Accepts null from the view and stores it as 0; a notification fires only when the stored
        /// value changes, so null over an existing 0 raises nothing.
        /// </summary>
        public ushort? PortMultiplexExposureTime0
        {
            get { return _portMultiplexExposureTime0; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime0 != exposureTime)
                {
                    _portMultiplexExposureTime0 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime0);
                }
            }
        }

        public ushort? PortMultiplexExposureTime1
        {
            get { return _portMultiplexExposureTime1; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime1 != exposureTime)
                {
                    _portMultiplexExposureTime1 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime1);
                }
            }
        }

        public ushort? PortMultiplexExposureTime2
        {
            get { return _portMultiplexExposureTime2; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime2 != exposureTime)
                {
                    _portMultiplexExposureTime2 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime2);
                }
            }
        }

        public ushort? PortMultiplexExposureTime3
        {
            get { return _portMultiplexExposureTime3; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime3 != exposureTime)
                {
                    _portMultiplexExposureTime3 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime3);
                }
            }
        }

        public ushort? PortMultiplexExposureTime4
        {
            get { return _portMultiplexExposureTime4; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime4 != exposureTime)
                {
                    _portMultiplexExposureTime4 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime4);
                }
            }
        }

        public ushort? PortMultiplexExposureTime5
        {
            get { return _portMultiplexExposureTime5; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime5 != exposureTime)
                {
                    _portMultiplexExposureTime5 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime5);
                }
            }
        }

        public ushort? PortMultiplexExposureTime6
        {
            get { return _portMultiplexExposureTime6; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime6 != exposureTime)
                {
                    _portMultiplexExposureTime6 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime6);
                }
            }
        }

        public ushort? PortMultiplexExposureTime7
        {
            get { return _portMultiplexExposureTime7; }
            set
            {
                var exposureTime = value.GetValueOrDefault();
                if (_portMultiplexExposureTime7 != exposureTime)
                {
                    _portMultiplexExposureTime7 = exposureTime;
                    NotifyOfPropertyChange(() => PortMultiplexExposureTime7);
                }
            }
        }

        /// <summary>
        /// Reads the whole configuration in a fixed order: active parameter set, per-port data,
        /// multiplex sequence, communication standard, profile list and profile, ETSI channels,
        /// initial Q, and Sel/Session/Target. A failing step publishes an error and clears ok but
        /// never stops later steps; its selection stays null, which keeps CanSetConfiguration false
        /// until a later read succeeds.
        /// </summary>
        private async Task GetConfigurationTask()
        {
            var ok = true;

            // Raised before any reader call so the port count is current for the rest of the read.
            NotifyOfPropertyChange(() => MoreThanOneAntenna);

            // Locals start as null so that a failed step leaves the matching selection empty
            // rather than showing the previous value.
            ParameterSetClass currentParameterSet = null;

            CommunicationStandardClass communicationStandard = null;

            CommunicationProfileClass communicationProfile = null;

            // new bool?() is null, the value each channel keeps when the channel read fails.
            var channel4Selected = new bool?();
            var channel7Selected = new bool?();
            var channel10Selected = new bool?();
            var channel13Selected = new bool?();

            InitialQClass initialQ = null;

            SelectClass sel = null;
            SessionClass session = null;
            TargetClass target = null;

            ReaderFunctions.ResultClass<RRU4DotNetEventHandler.StructGetActiveParameterSet> taskResultGetActiveParameterSet = 
                await ReaderFunctions.GetActiveParameterSetTask();

            // A step counts as successful when the reader error code is NOERROR and no timeout
            // occurred.
            if (taskResultGetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetActiveParameterSet.Timeout)
            {
                // Takes the ParameterSets0To7 entry whose Value matches the reported set; an
                // unmatched number yields null.
                currentParameterSet = ParameterSetClass.ParameterSets0To7.FirstOrDefault(c => c.Value == taskResultGetActiveParameterSet.ResultData.ParameterSet);

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass($@"GetActiveParameterSet: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;
                // Failed steps publish the translated reader error code, or the timeout text when
                // the code itself was NOERROR.
                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetActiveParameterSet: {(taskResultGetActiveParameterSet.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetActiveParameterSet.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            // Writes the field instead of the property so the read does not start a
            // SetActiveParameterSet switch; the notifications are raised by hand.
            _currentParameterSet = currentParameterSet;
            NotifyOfPropertyChange(() => CurrentParameterSet);
            NotifyOfPropertyChange(() => CanGetConfiguration);
            NotifyOfPropertyChange(() => CanSetConfiguration);

            // Raw values as reported by the reader, in quarter units; they are divided by 4.0 when
            // copied to each row.
            var portPower = 0;
            var antennaGain = 0;
            var cableLoss = 0;

            List<TabExpertSettings1PortClass> tmpPorts = new List<TabExpertSettings1PortClass>();

            // Jumper cable attenuation config ids indexed by PortNumber - 1, so port 1 uses index
            // 0.
            var tConfigIds = new[]
            {
                tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION0, tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION1,
                tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION2, tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION3,
            };

            // Builds one row per reader port, numbered from 1.
            for (int i = 0; i < GlobalReader.NumberOfAntennaPorts; i++)
            {
                // Units are copied in from the view model before any value is set, so every string
                // computed on the way already uses the current units.
                var port = new TabExpertSettings1PortClass((byte)(i + 1))
                {
                    PowerUnit = _powerUnit,
                    RadiationUnit = _radiationUnit
                };

                var taskResultEVSANEXGetPortInfo = await ReaderFunctions.EVSANEXGetPortInfoTask(port.PortNumber);

                // Port info also needs a NOERROR result flag; on failure nothing is published, ok
                // is untouched and the row simply has no EVSANEX antenna.
                if (taskResultEVSANEXGetPortInfo.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultEVSANEXGetPortInfo.Timeout && taskResultEVSANEXGetPortInfo.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"EVSANEXGetPortInfo({port.PortNumber}): {Properties.Resources.Successful}",
                        EnumMessageType.Info));

                    // Setting EVSANEXAntenna may set AntennaGainUI from the antenna's own gain and
                    // switches the EVSANEX and non-EVSANEX visibilities.
                    port.EVSANEXAntenna = new EVSANEXAntennaClass(taskResultEVSANEXGetPortInfo.ResultData.AntennaId,
                        taskResultEVSANEXGetPortInfo.ResultData.AntennaCount);

                    // The jumper cable attenuation is read only for antennas that report an
                    // internal attenuation and are cascadable, the same condition
                    // SetConfigurationTask uses when writing it back.
                    if (port.EVSANEXAntenna.AttenuationInternal != null && port.EVSANEXAntenna.Cascadable)
                    {
                        // The config id comes from the table above by the row's 1-based port
                        // number.
                        var taskResultGetParameterByConfigIDJumperCableAttenuation =
                            await ReaderFunctions.GetParameterByConfigIDTask(tConfigIds[port.PortNumber - 1]);

                        if (taskResultGetParameterByConfigIDJumperCableAttenuation.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetParameterByConfigIDJumperCableAttenuation.Timeout)
                        {
                            if (taskResultGetParameterByConfigIDJumperCableAttenuation.ResultData.ResultFlag == tResultFlag.NOERROR)
                            {
                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                    $@"GetParameterByConfigId({tConfigIds[port.PortNumber - 1]}): {Properties.Resources.Successful}",
                                    EnumMessageType.Info));
                                // Stored in the row, where it only feeds the cascade warning and
                                // the later write.
                                port.EVSANEXJumperCableAttenuationInternal = taskResultGetParameterByConfigIDJumperCableAttenuation.ResultData.Value;
                            }
                            else
                            {
                                ok = false;

                                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                    $@"GetParameterByConfigId({tConfigIds[port.PortNumber - 1]}): {Helper.TranslateResultFlag.Translate(taskResultGetParameterByConfigIDJumperCableAttenuation.ResultData.ResultFlag)}",
                                    EnumMessageType.Error));
                            }
                        }
                        else
                        {
                            ok = false;

                            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                                $@"GetParameterByConfigId({tConfigIds[port.PortNumber - 1]}): {(taskResultGetParameterByConfigIDJumperCableAttenuation.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetParameterByConfigIDJumperCableAttenuation.ReaderErrorCode) : Properties.Resources.Timeout)}",
                                EnumMessageType.Error));
                        }
                    }
                }

                // A port power of 0 marks the port as unselected; any other value selects it.
                var taskResultGetPortPower = await ReaderFunctions.GetPortPowerTask(port.PortNumber);

                if (taskResultGetPortPower.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetPortPower.Timeout)
                {
                    if (taskResultGetPortPower.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        portPower = taskResultGetPortPower.ResultData.PortPower;
                        port.PortSelected = taskResultGetPortPower.ResultData.PortPower != 0;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"GetPortPower({port.PortNumber}): {Properties.Resources.Successful}",
                            EnumMessageType.Info));
                    }
                    else
                    {
                        ok = false;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"GetPortPower({port.PortNumber}): {Helper.TranslateResultFlag.Translate(taskResultGetPortPower.ResultData.ResultFlag)}",
                            EnumMessageType.Error));
                    }
                }
                else
                {
                    ok = false;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetPortPower({port.PortNumber}): {(taskResultGetPortPower.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetPortPower.ReaderErrorCode) : Properties.Resources.Timeout)}",
                        EnumMessageType.Error));
                }

                // Cable loss and antenna gain come back in quarter units; the gain read here later
                // replaces any gain taken from an EVSANEX antenna.
                var taskResultGetCableLossAndAntennaGain =
                    await ReaderFunctions.GetCableLossAndAntennaGainTask(port.PortNumber);

                if (taskResultGetCableLossAndAntennaGain.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetCableLossAndAntennaGain.Timeout)
                {
                    if (taskResultGetCableLossAndAntennaGain.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        cableLoss = taskResultGetCableLossAndAntennaGain.ResultData.CableLoss;
                        antennaGain = taskResultGetCableLossAndAntennaGain.ResultData.AntennaGain;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"GetCableLossAndAntennaGain({port.PortNumber}): {Properties.Resources.Successful}",
                            EnumMessageType.Info));
                    }
                    else
                    {
                        ok = false;

                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"GetCableLossAndAntennaGain({port.PortNumber}): {Helper.TranslateResultFlag.Translate(taskResultGetCableLossAndAntennaGain.ResultData.ResultFlag)}",
                            EnumMessageType.Error));
                    }
                }
                else
                {
                    ok = false;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetCableLossAndAntennaGain({port.PortNumber}): {(taskResultGetCableLossAndAntennaGain.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetCableLossAndAntennaGain.ReaderErrorCode) : Properties.Resources.Timeout)}",
                        EnumMessageType.Error));
                }

                // Custom command 49 returns the row's limits in bytes 2, 3 and 4 of its data. The
                // data must hold at least five bytes, otherwise the limits stay null; this step
                // publishes nothing and does not clear ok.
                var taskResultReaderCustomCommand =
                    await ReaderFunctions.ReaderCustomCommandTask((ushort)49, port.PortNumber);

                if (taskResultReaderCustomCommand.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultReaderCustomCommand.Timeout && taskResultReaderCustomCommand.ResultData.Data.Length > 4)
                {
                    port.MaxERPPowerInternal = (int)taskResultReaderCustomCommand.ResultData.Data[2];
                    port.MaxEndOfCablePowerInternal = (int)taskResultReaderCustomCommand.ResultData.Data[3];
                    port.MaxPortPowerInternal = (int)taskResultReaderCustomCommand.ResultData.Data[4];

                    // 255 in a limit byte becomes null, meaning no limit: the range checks skip it
                    // and its hint stays hidden.
                    if (port.MaxERPPowerInternal == 255)
                    {
                        port.MaxERPPowerInternal = null;
                    }

                    if (port.MaxEndOfCablePowerInternal == 255)
                    {
                        port.MaxEndOfCablePowerInternal = null;
                    }

                    if (port.MaxPortPowerInternal == 255)
                    {
                        port.MaxPortPowerInternal = null;
                    }
                }

                // Keeps the reader's end-of-cable limit so that an antenna type with MaxInput can
                // lower it and a type without MaxInput can restore it.
                port.MaxEndOfCablePowerInternalBackUp = port.MaxEndOfCablePowerInternal;

                // Converts quarter units to UI values, e.g. 120 becomes 30.0. The reader's port
                // power is shown as the ERP value, and values below 24 are clamped by the
                // ERPPowerUI setter, so an unselected port read as 0 shows 6.0.
                port.ERPPowerUI = portPower / 4.0;
                port.AntennaGainUI = antennaGain / 4.0;
                port.CableLossUI = cableLoss / 4.0;

                // Only after all values are set is the row added, so no half-filled row reaches
                // the view.
                tmpPorts.Add(port);

            }

            // Pads the list to four entries; every consumer of Ports skips the null rows.
            while (tmpPorts.Count < 4)
            {
                tmpPorts.Add(null);
            }

            // Assigning through the property subscribes PortPropertyChanged on every new row and
            // drops the old rows' subscriptions.
            Ports = new BindableCollection<TabExpertSettings1PortClass>(tmpPorts);

            var taskResultGetPortMultiplexSequenceAndExposureTime =
                await ReaderFunctions.GetPortMultiplexSequenceAndExposureTimeTask();

            (ushort exposureTime, AntennaPortClass portMultiplex)[] tmpportMultiplexExposureTimes = new (ushort exposureTime, AntennaPortClass portMultiplex)[]
            {
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff),
                (0, AntennaPortClass.AntennaPortOff)
            };

            // Starts from eight Off slots with exposure 0. Reader entries fill slots in order,
            // entries beyond eight are ignored, and a port number not found in AntennaPorts1To4Off
            // becomes Off. Example: a list of (port 2, 100) and (port 1, 50) fills slots 0 and 1
            // and leaves slots 2 to 7 Off with 0.
            if (taskResultGetPortMultiplexSequenceAndExposureTime.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetPortMultiplexSequenceAndExposureTime.Timeout)
            {
                for (var i = 0; i < tmpportMultiplexExposureTimes.Length; i++)
                {
                    if (taskResultGetPortMultiplexSequenceAndExposureTime.ResultData.PortMultiplexAndExposureTimeList.Length > i)
                    {
                        tmpportMultiplexExposureTimes[i] = (
                            taskResultGetPortMultiplexSequenceAndExposureTime.ResultData.PortMultiplexAndExposureTimeList[i].uwExposureTime,
                            AntennaPortClass.AntennaPorts1To4Off.FirstOrDefault(c => c?.Port == taskResultGetPortMultiplexSequenceAndExposureTime.ResultData.PortMultiplexAndExposureTimeList[i].ubPort) ?? AntennaPortClass.AntennaPortOff);
                    }
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetPortMultiplexSequenceAndExposureTime: {Properties.Resources.Successful}",
                        EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetPortMultiplexSequenceAndExposureTime: {(taskResultGetPortMultiplexSequenceAndExposureTime.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetPortMultiplexSequenceAndExposureTime.ReaderErrorCode) : Properties.Resources.Timeout)}",
                        EnumMessageType.Error));
            }

            // Exposure times are assigned before the ports. None of the assigned ports is null, so
            // the slot setters never reset these times; an Off slot cascades Off forward, and each
            // later assignment then sets the following slot to its own read value.
            PortMultiplexExposureTime0 = tmpportMultiplexExposureTimes[0].exposureTime;
            PortMultiplexExposureTime1 = tmpportMultiplexExposureTimes[1].exposureTime;
            PortMultiplexExposureTime2 = tmpportMultiplexExposureTimes[2].exposureTime;
            PortMultiplexExposureTime3 = tmpportMultiplexExposureTimes[3].exposureTime;
            PortMultiplexExposureTime4 = tmpportMultiplexExposureTimes[4].exposureTime;
            PortMultiplexExposureTime5 = tmpportMultiplexExposureTimes[5].exposureTime;
            PortMultiplexExposureTime6 = tmpportMultiplexExposureTimes[6].exposureTime;
            PortMultiplexExposureTime7 = tmpportMultiplexExposureTimes[7].exposureTime;
            PortMultiplex0 = tmpportMultiplexExposureTimes[0].portMultiplex;
            PortMultiplex1 = tmpportMultiplexExposureTimes[1].portMultiplex;
            PortMultiplex2 = tmpportMultiplexExposureTimes[2].portMultiplex;
            PortMultiplex3 = tmpportMultiplexExposureTimes[3].portMultiplex;
            PortMultiplex4 = tmpportMultiplexExposureTimes[4].portMultiplex;
            PortMultiplex5 = tmpportMultiplexExposureTimes[5].portMultiplex;
            PortMultiplex6 = tmpportMultiplexExposureTimes[6].portMultiplex;
            PortMultiplex7 = tmpportMultiplexExposureTimes[7].portMultiplex;

            // Empty when the reader is not connected; otherwise CommunicationStandardNone comes
            // first, followed by the reader's supported standards if it lists any.
            var tmpcommunicationStandards = new List<CommunicationStandardClass>();

            if (GlobalReader.IsConnected)
            {
                tmpcommunicationStandards.Add(CommunicationStandardClass.CommunicationStandardNone);
                if (GlobalReader.CommunicationStandards != null)
                    tmpcommunicationStandards.AddRange(GlobalReader.CommunicationStandards);
            }

            // Replacing the collection before the lookup lets the lookup and any Unknown entry
            // work on the list the view shows.
            CommunicationStandards = new BindableCollection<CommunicationStandardClass>(tmpcommunicationStandards);

            var taskResultGetCommunicationStandard = await ReaderFunctions.GetCommunicationStandardTask();

            if (taskResultGetCommunicationStandard.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetCommunicationStandard.Timeout)
            {
                // Both enums are compared by their byte values.
                communicationStandard = CommunicationStandards.FirstOrDefault(c =>
                    (byte)c.Value == (byte)taskResultGetCommunicationStandard.ResultData.CommunicationStandard);

                // A standard missing from the list is appended as an Unknown entry carrying its
                // number, so the selection can still show it.
                if (communicationStandard == null)
                {
                    communicationStandard = new CommunicationStandardClass((CommunicationStandardClass.EnumCommunicationStandard)taskResultGetCommunicationStandard.ResultData.CommunicationStandard,
                        $@"{Properties.Resources.Unknown} ({(byte)taskResultGetCommunicationStandard.ResultData.CommunicationStandard})", null, null);

                    CommunicationStandards.Add(communicationStandard);
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetCommunicationStandard: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetCommunicationStandard: {(taskResultGetCommunicationStandard.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetCommunicationStandard.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            // Assigning through the property also updates ShowETSIChannels; the null left by a
            // failed read hides the channel section.
            CommunicationStandard = communicationStandard;

            var tmpcommunicationProfiles = new List<CommunicationProfileClass>();

            var taskResultGetProfileList = await ReaderFunctions.GetProfileListTask();

            if (taskResultGetProfileList.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetProfileList.Timeout)
            {
                // Profiles from the reader are created with true as the third argument, while an
                // unlisted active profile further down gets false.
                tmpcommunicationProfiles.AddRange(taskResultGetProfileList.ResultData.ProfileList.Select(profile =>
                    new CommunicationProfileClass(profile.ubProfile, profile.sDescription, true)));

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetProfileList: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetProfileList: {(taskResultGetProfileList.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetProfileList.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            CommunicationProfiles = new BindableCollection<CommunicationProfileClass>(tmpcommunicationProfiles);

            // The active profile is looked up by number in the list just built; an unlisted number
            // is appended as Unknown.
            var taskResultGetProfile = await ReaderFunctions.GetProfileTask();

            if (taskResultGetProfile.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetProfile.Timeout)
            {
                communicationProfile = CommunicationProfiles.FirstOrDefault(c =>
                    c.Value == taskResultGetProfile.ResultData.ProfileNumber);

                if (communicationProfile == null)
                {
                    communicationProfile = new CommunicationProfileClass(taskResultGetProfile.ResultData.ProfileNumber,
                        $@"{Properties.Resources.Unknown} ({taskResultGetProfile.ResultData.ProfileNumber})", false);

                    CommunicationProfiles.Add(communicationProfile);
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetProfile: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetProfile: {(taskResultGetProfile.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetProfile.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            CommunicationProfile = communicationProfile;

            // The ETSI channel mask is read on every pass, whether or not the current standard is
            // an ETSI one.
            var taskResultGetParameterByConfigIDChannels = await ReaderFunctions.GetParameterByConfigIDTask(tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS);

            if (taskResultGetParameterByConfigIDChannels.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetParameterByConfigIDChannels.Timeout)
            {
                if (taskResultGetParameterByConfigIDChannels.ResultData.ResultFlag == tResultFlag.NOERROR)
                {
                    // Masks 8, 64, 512 and 4096 are bits 3, 6, 9 and 12; a value of 72 (64 + 8)
                    // selects channels 4 and 7 and clears 10 and 13.
                    channel4Selected = (taskResultGetParameterByConfigIDChannels.ResultData.Value &
                                        8u) != 0;
                    channel7Selected = (taskResultGetParameterByConfigIDChannels.ResultData.Value &
                                        64u) != 0;
                    channel10Selected = (taskResultGetParameterByConfigIDChannels.ResultData.Value &
                                         512u) != 0;
                    channel13Selected = (taskResultGetParameterByConfigIDChannels.ResultData.Value &
                                         4096u) != 0;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetParameterByConfigId({tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS}): {Properties.Resources.Successful}",
                        EnumMessageType.Info));
                }
                else
                {
                    ok = false;

                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"GetParameterByConfigId({tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS}): {Helper.TranslateResultFlag.Translate(taskResultGetParameterByConfigIDChannels.ResultData.ResultFlag)}",
                        EnumMessageType.Error));
                }
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetParameterByConfigId({tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS}): {(taskResultGetParameterByConfigIDChannels.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetParameterByConfigIDChannels.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            Channel4Selected = channel4Selected;
            Channel7Selected = channel7Selected;
            Channel10Selected = channel10Selected;
            Channel13Selected = channel13Selected;

            // The option list is copied from the static InitialQs on every read, so an Unknown
            // entry appended by an earlier read does not carry over.
            InitialQs = new BindableCollection<InitialQClass>(InitialQClass.InitialQs);

            var taskResultGetInitialQ = await ReaderFunctions.GetInitialQTask();

            if (taskResultGetInitialQ.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetInitialQ.Timeout)
            {
                // The reader byte is cast to EnumInitialQ before comparing.
                initialQ = InitialQs?.FirstOrDefault(c =>
                    c.Value == (EnumInitialQ)taskResultGetInitialQ.ResultData.InitialQ);

                if (initialQ == null)
                {
                    initialQ = new InitialQClass((EnumInitialQ)taskResultGetInitialQ.ResultData.InitialQ, $@"{Properties.Resources.Unknown} ({taskResultGetInitialQ.ResultData.InitialQ})");
                    InitialQs?.Add(initialQ);
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetInitialQ: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetInitialQ: {(taskResultGetInitialQ.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetInitialQ.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            InitialQ = initialQ;

            // Same rebuild-and-append-Unknown pattern for Sel, Session and Target, all three taken
            // from one reader response.
            Sels = new BindableCollection<SelectClass>(SelectClass.Selects);
            Sessions = new BindableCollection<SessionClass>(SessionClass.Sessions);
            Targets = new BindableCollection<TargetClass>(TargetClass.Targets);

            var taskResultGetSelSessionAndTarget = await ReaderFunctions.GetSelSessionAndTargetTask();

            if (taskResultGetSelSessionAndTarget.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetSelSessionAndTarget.Timeout)
            {
                // Enum values are compared as bytes with the reported numbers.
                sel = Sels.FirstOrDefault(c => (byte)c.Value == taskResultGetSelSessionAndTarget.ResultData.Sel);

                if (sel == null)
                {
                    sel = new SelectClass((SelectClass.EnumSelect)taskResultGetSelSessionAndTarget.ResultData.Sel,
                        $@"{Properties.Resources.Unknown} ({taskResultGetSelSessionAndTarget.ResultData.Sel})");
                    Sels.Add(sel);
                }

                session = Sessions.FirstOrDefault(c =>
                    (byte)c.Value == taskResultGetSelSessionAndTarget.ResultData.Session);

                if (session == null)
                {
                    session = new SessionClass((SessionClass.EnumSession)taskResultGetSelSessionAndTarget.ResultData.Session,
                        $@"{Properties.Resources.Unknown} ({taskResultGetSelSessionAndTarget.ResultData.Session})");
                    Sessions.Add(session);
                }

                target = Targets.FirstOrDefault(c =>
                    (byte)c.Value == taskResultGetSelSessionAndTarget.ResultData.Target);

                if (target == null)
                {
                    target = new TargetClass((TargetClass.EnumTarget)taskResultGetSelSessionAndTarget.ResultData.Target,
                        $@"{Properties.Resources.Unknown} ({taskResultGetSelSessionAndTarget.ResultData.Target})");
                    Targets.Add(target);
                }

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetSelSessionAndTarget: {Properties.Resources.Successful}",
                    EnumMessageType.Info));
            }
            else
            {
                ok = false;

                await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                    $@"GetSelSessionAndTarget: {(taskResultGetSelSessionAndTarget.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultGetSelSessionAndTarget.ReaderErrorCode) : Properties.Resources.Timeout)}",
                    EnumMessageType.Error));
            }

            // A failed read leaves all three null, which disables SetConfiguration.
            Sel = sel;
            Session = session;
            Target = target;

            // OK only when no step cleared ok; the port info and limit reads never affect it.
            GetConfigurationGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Writes every setting back in a fixed order and ends by saving the active parameter set.
        /// Each outcome goes through PublishSetResultTask, and a failure is recorded in ok without
        /// stopping the remaining writes. It dereferences the multiplex slots and the selected
        /// standard, profile, initial Q, Sel, Session and Target, which CanSetConfiguration
        /// requires to be non-null.
        /// </summary>
        private async Task SetConfigurationTask()
        {
            var ok = true;

            var tConfigIds = new[]
            {
                tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION0, tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION1,
                tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION2, tConfigId.CID_PORT_CONFIG_ANTENNA_JUMPER_CABLE_ATTENUATION3,
            };

            // A null Ports collection writes no per-port settings. Per row: cable loss and gain,
            // then power, then jumper attenuation for cascadable EVSANEX antennas.
            foreach (var port in _ports?.Where(c => c != null) ?? Enumerable.Empty<TabExpertSettings1PortClass>())
            {
                var portOk = true;

                // UI values are scaled back to quarter units; gain is sent as sbyte so it can be
                // negative, e.g. -1.5 becomes -6, while cable loss 2.0 becomes 8.
                var taskResultSetCableLossAndAntennaGain = await ReaderFunctions.SetCableLossAndAntennaGainTask(port.PortNumber,
                    (byte)((port.CableLossUI ?? 0) * 4), (sbyte)((port.AntennaGainUI ?? 0) * 4));
                // portOk collects the row's own results so one failure marks only that row red.
                portOk &= await PublishSetResultTask($@"SetCableLossAndAntennaGain({port.PortNumber})", taskResultSetCableLossAndAntennaGain.ReaderErrorCode,
                    taskResultSetCableLossAndAntennaGain.Timeout, taskResultSetCableLossAndAntennaGain.ResultData.ResultFlag);

                // An unselected port is written with power 0, which GetConfigurationTask reads
                // back as unselected; a selected port sends its ERP value, e.g. 30.0 becomes 120.
                var taskResultSetPortPower = await ReaderFunctions.SetPortPowerTask(port.PortNumber, port.PortSelected ? (byte)(port.ERPPowerUI * 4) : (byte)0);
                portOk &= await PublishSetResultTask($@"SetPortPower({port.PortNumber})", taskResultSetPortPower.ReaderErrorCode,
                    taskResultSetPortPower.Timeout, taskResultSetPortPower.ResultData.ResultFlag);

                // Same condition as the read: only cascadable antennas with an internal
                // attenuation get their jumper attenuation written.
                if (port.EVSANEXAntenna?.AttenuationInternal != null && port.EVSANEXAntenna.Cascadable)
                {
                    var taskResultSetParameterByConfigID = await ReaderFunctions.SetParameterByConfigIDTask(tConfigIds[port.PortNumber - 1], port.EVSANEXJumperCableAttenuationInternal);
                    portOk &= await PublishSetResultTask($@"SetParameterByConfigId({tConfigIds[port.PortNumber - 1]})", taskResultSetParameterByConfigID.ReaderErrorCode,
                        taskResultSetParameterByConfigID.Timeout, taskResultSetParameterByConfigID.ResultData.ResultFlag);
                }

                // The row glow reflects its own writes; the overall ok also collects it.
                port.PortGlowState = portOk ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
                ok &= portOk;
            }

            // Builds the sequence from the slots up to the first Off one. Example: slots [port 1,
            // port 3, Off, ...] send two entries with their exposure times, and slot 0 Off sends
            // an empty list.
            var portMultiplexSequenceAndExposureTimeList = new[]
                {
                    (_portMultiplex0, _portMultiplexExposureTime0), (_portMultiplex1, _portMultiplexExposureTime1),
                    (_portMultiplex2, _portMultiplexExposureTime2), (_portMultiplex3, _portMultiplexExposureTime3),
                    (_portMultiplex4, _portMultiplexExposureTime4), (_portMultiplex5, _portMultiplexExposureTime5),
                    (_portMultiplex6, _portMultiplexExposureTime6), (_portMultiplex7, _portMultiplexExposureTime7)
                }
                .TakeWhile(c => c.Item1.Value != AntennaPortClass.EnumAntennaPort.AntennaPortOff)
                .Select(c => new tPortMultiplexAndExposureTimeListEntry { ubPort = (byte)c.Item1.Port, uwExposureTime = c.Item2 })
                .ToArray();

            var taskResultSetPortMultiplexSequenceAndExposureTime = await ReaderFunctions.SetPortMultiplexSequenceAndExposureTimeTask(portMultiplexSequenceAndExposureTimeList);
            ok &= await PublishSetResultTask(@"SetPortMultiplexSequenceAndExposureTime", taskResultSetPortMultiplexSequenceAndExposureTime.ReaderErrorCode,
                taskResultSetPortMultiplexSequenceAndExposureTime.Timeout, taskResultSetPortMultiplexSequenceAndExposureTime.ResultData.ResultFlag);

            // The selected standard's enum value is cast to the library's tCommunicationStandard.
            var taskResultSetCommunicationStandard = await ReaderFunctions.SetCommunicationStandardTask((tCommunicationStandard)_communicationStandard.Value);
            ok &= await PublishSetResultTask(@"SetCommunicationStandard", taskResultSetCommunicationStandard.ReaderErrorCode,
                taskResultSetCommunicationStandard.Timeout, taskResultSetCommunicationStandard.ResultData.ResultFlag);

            var taskResultSetProfile = await ReaderFunctions.SetProfileTask(_communicationProfile.Value);
            ok &= await PublishSetResultTask(@"SetProfile", taskResultSetProfile.ReaderErrorCode,
                taskResultSetProfile.Timeout, taskResultSetProfile.ResultData.ResultFlag);

            // The channel mask is written only while an ETSI standard is selected; a null flag
            // counts as not selected, so channels 4 and 10 give 8 | 512 = 520.
            if (_showETSIChannels)
            {
                var channels = (_channel4Selected == true ? 8u : 0u) | (_channel7Selected == true ? 64u : 0u) |
                               (_channel10Selected == true ? 512u : 0u) | (_channel13Selected == true ? 4096u : 0u);

                var taskResultSetParameterByConfigIDChannels = await ReaderFunctions.SetParameterByConfigIDTask(tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS, channels);
                ok &= await PublishSetResultTask($@"SetParameterByConfigId({tConfigId.CID_PORT_CONFIG_ETSI_CHANNELS})", taskResultSetParameterByConfigIDChannels.ReaderErrorCode,
                    taskResultSetParameterByConfigIDChannels.Timeout, taskResultSetParameterByConfigIDChannels.ResultData.ResultFlag);
            }

            // Initial Q and Sel/Session/Target are sent as the byte values of their enums.
            var taskResultSetInitialQ = await ReaderFunctions.SetInitialQTask((byte)_initialQ.Value);
            ok &= await PublishSetResultTask(@"SetInitialQ", taskResultSetInitialQ.ReaderErrorCode,
                taskResultSetInitialQ.Timeout, taskResultSetInitialQ.ResultData.ResultFlag);

            var taskResultSetSelSessionAndTarget = await ReaderFunctions.SetSelSessionAndTargetTask((byte)_sel.Value, (byte)_session.Value, (byte)_target.Value);
            ok &= await PublishSetResultTask(@"SetSelSessionAndTarget", taskResultSetSelSessionAndTarget.ReaderErrorCode,
                taskResultSetSelSessionAndTarget.Timeout, taskResultSetSelSessionAndTarget.ResultData.ResultFlag);

            // Runs last, after every other write, whatever their outcome.
            var taskResultSaveActiveParameterSet = await ReaderFunctions.SaveActiveParameterSetTask();
            ok &= await PublishSetResultTask(@"SaveActiveParameterSet", taskResultSaveActiveParameterSet.ReaderErrorCode,
                taskResultSaveActiveParameterSet.Timeout, taskResultSaveActiveParameterSet.ResultData.ResultFlag);

            // OK only when every row and every command succeeded.
            SetConfigurationGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
        }

        /// <summary>
        /// Folds the three outcome fields of a reader command into one flag and publishes one
        /// status line. The text reports the first problem in the order reader error, timeout,
        /// result flag, otherwise the success text; the message type is Info only when all three
        /// are clean.
        /// </summary>
        private async Task<bool> PublishSetResultTask(string command, tReaderErrorCode readerErrorCode, bool timeout, tResultFlag resultFlag)
        {
            var ok = readerErrorCode == tReaderErrorCode.NOERROR && !timeout && resultFlag == tResultFlag.NOERROR;

            await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                $@"{command}: {(readerErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(readerErrorCode) : timeout ? Properties.Resources.Timeout : resultFlag != tResultFlag.NOERROR ? Helper.TranslateResultFlag.Translate(resultFlag) : Properties.Resources.Successful)}",
                ok ? EnumMessageType.Info : EnumMessageType.Error));

            return ok;
        }

        /// <summary>
        /// Loads the configuration each time the tab is activated, but only while a reader is
        /// connected.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // The base activation completes before the busy read starts.
            await base.OnActivateAsync(cancellationToken);

            if (GlobalReader.IsConnected)
            {
                IsBusy = true;

                await GetConfigurationTask();

                IsBusy = false;


            }
        }

        /// <summary>
        /// Handles application messages on the UI thread: a disconnect drops the port rows, and a
        /// license key change or a factory-default load re-reads the configuration if this tab is
        /// currently active.
        /// </summary>
        public async Task HandleAsync(CaliburnMessageClass caliburnMessage, CancellationToken cancellationToken)
        {
            switch (caliburnMessage.MessageType)
            {
                case Caliburn.EnumMessageType.ReaderDisconnected:
                    // Clearing through the property also unsubscribes from every old row.
                    Ports = null;
                    break;

                case Caliburn.EnumMessageType.LicenseKeyChanged:
                case Caliburn.EnumMessageType.LoadFactoryDefaults:
                    // An inactive tab is not refreshed here; it reloads in OnActivateAsync when
                    // shown again.
                    if (IsActive)
                    {
                        IsBusy = true;

                        await GetConfigurationTask();

                        IsBusy = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// One row of the port table. It keeps UI values (double, whole units) next to internal int
        /// values in quarter units, e.g. 30.0 and 120, and recomputes the port power string, the
        /// range flag and the cascade warning whenever an input changes. The parent view model
        /// listens for PortSelected, PortPowerInRange and ERPPowerUI through PropertyChanged.
        /// </summary>
        public sealed class TabExpertSettings1PortClass : PropertyChangedBase
        {
            private bool _portSelected;
            /// <summary>
            /// Starts true so a fresh row never blocks CanSetConfiguration before its first
            /// calculation.
            /// </summary>
            private bool _portPowerInRange = true;
            /// <summary>
            /// Computed by CalculatePortPower; only meaningful while the port is selected.
            /// </summary>
            private int _portPowerInternal;
            private int _erpPowerInternal;
            private double _erpPowerUI;
            private GlowBehavior.GlowState _portGlowState;
            private EVSANEXAntennaClass _evsanexAntenna;
            /// <summary>
            /// Jumper cable attenuation read from and written to the reader for cascadable EVSANEX
            /// antennas; used only in the cascade warning.
            /// </summary>
            private uint _evsanexJumperCableAttenuationInternal;
            /// <summary>
            /// New rows start with the custom antenna type.
            /// </summary>
            private AntennaTypeClass _antennaType = AntennaTypeClass.AntennaTypeCustomAntenna;
            private int _antennaGainInternal;
            private double _antennaGainUI;
            private int _cableLossInternal;
            private double _cableLossUI;
            private int? _maxPortPowerInternal;
            private int? _maxERPPowerInternal;
            private int? _maxEndOfCablePowerInternal;
            /// <summary>
            /// Reader-reported end-of-cable limit, kept apart from the effective limit that an
            /// antenna type can lower.
            /// </summary>
            private int? _maxEndOfCablePowerInternalBackUp;
            private byte _portNumber;
            private EnumPowerUnit _powerUnit;
            private EnumRadiationUnit _radiationUnit;
            private string _portPowerAsString;
            private Visibility _evsanexCascadableWarningVisibility;

            /// <summary>
            /// The minimum ERP is 24 quarter units, 6.0 in UI units, the same as the minimum port
            /// power.
            /// </summary>
            public TabExpertSettings1PortClass(byte portNumber)
            {
                PortNumber = portNumber;
                MinERPPowerInternal = 24;
            }

            /// <summary>
            /// Changing the selection recomputes the port power, since an unselected port has no
            /// power string and never fails the range check.
            /// </summary>
            public bool PortSelected
            {
                get { return _portSelected; }
                set
                {
                    if (_portSelected != value)
                    {
                        _portSelected = value;
                        CalculatePortPower();
                        NotifyOfPropertyChange(() => PortSelected);
                        NotifyOfPropertyChange(() => ERPPowerAsString);
                    }
                }
            }

            /// <summary>
            /// Stores and notifies on every set, even an equal value, then clamps to the ERP range
            /// and recomputes the port power. Example: 5.0 gives 20, below 24, so it becomes 6.0;
            /// with MaxERPPowerInternal 120, 31.0 gives 124 and becomes 30.0; 6.1 gives a truncated
            /// 24 internally while the UI keeps 6.1; a null maximum means no upper clamp.
            /// </summary>
            public double ERPPowerUI
            {
                get { return _erpPowerUI; }
                set
                {
                    _erpPowerUI = value;
                    _erpPowerInternal = (int)(_erpPowerUI * 4);

                    if (_erpPowerInternal < MinERPPowerInternal)
                    {
                        _erpPowerUI = MinERPPowerInternal / 4.0;
                        _erpPowerInternal = MinERPPowerInternal;
                    }
                    else if (MaxERPPowerInternal != null && _erpPowerInternal > MaxERPPowerInternal)
                    {
                        _erpPowerUI = MaxERPPowerInternal.Value / 4.0;
                        _erpPowerInternal = MaxERPPowerInternal.Value;
                    }

                    CalculatePortPower();
                    NotifyOfPropertyChange(() => ERPPowerUI);
                    NotifyOfPropertyChange(() => ERPPowerAsString);
                }
            }

            public GlowBehavior.GlowState PortGlowState
            {
                get { return _portGlowState; }
                set
                {
                    if (_portGlowState != value)
                    {
                        _portGlowState = value;
                        NotifyOfPropertyChange(() => PortGlowState);
                    }
                }
            }

            /// <summary>
            /// An antenna that reports its own gain sets AntennaGainUI; the port power is
            /// recomputed either way because CalculatePortPower skips antennas without a gain.
            /// </summary>
            public EVSANEXAntennaClass EVSANEXAntenna
            {
                get { return _evsanexAntenna; }
                set
                {
                    if (_evsanexAntenna != value)
                    {
                        _evsanexAntenna = value;
                        if (_evsanexAntenna?.AntennaGainInternal != null)
                            AntennaGainUI = _evsanexAntenna.AntennaGainInternal / 4.0;
                        CalculatePortPower();

                        NotifyOfPropertyChange(() => EVSANEXAntenna);
                        NotifyOfPropertyChange(() => EVSANEXVisibility);
                        NotifyOfPropertyChange(() => NonEVSANEXVisibility);
                    }
                }
            }

            /// <summary>
            /// A change only moves the cascade warning, through CalculatePortPower.
            /// </summary>
            public uint EVSANEXJumperCableAttenuationInternal
            {
                get { return _evsanexJumperCableAttenuationInternal; }
                set
                {
                    if (_evsanexJumperCableAttenuationInternal != value)
                    {
                        _evsanexJumperCableAttenuationInternal = value;
                        CalculatePortPower();
                        NotifyOfPropertyChange(() => EVSANEXJumperCableAttenuationInternal);
                    }
                }
            }

            /// <summary>
            /// Choosing a custom antenna copies the previous type's gain into it, so the gain shown
            /// stays the same. A type with MaxInput sets the end-of-cable limit to 4 * MaxInput,
            /// capped by the reader's backup limit when one exists; a type without MaxInput
            /// restores the backup. Example: MaxInput 27 with a backup of 120 gives min(108, 120) =
            /// 108.
            /// </summary>
            public AntennaTypeClass AntennaType
            {
                get { return _antennaType; }
                set
                {
                    if (_antennaType != value)
                    {
                        if (value.IsCustomAntenna)
                        {
                            value.Gain = _antennaType.Gain;
                        }

                        if (value.MaxInput != null)
                        {
                            if (_maxEndOfCablePowerInternalBackUp != null)
                            {
                                _maxEndOfCablePowerInternal = Math.Min((int)Math.Round(4 * value.MaxInput.Value), (int)_maxEndOfCablePowerInternalBackUp);
                            }
                            else
                            {
                                _maxEndOfCablePowerInternal = (int)(4 * value.MaxInput);
                            }
                        }
                        else
                        {
                            _maxEndOfCablePowerInternal = _maxEndOfCablePowerInternalBackUp;
                        }

                        _antennaType = value;
                        // Set after the new limit is in place, so the port power recalculated by
                        // AntennaGainUI already checks against it.
                        AntennaGainUI = value.Gain;
                        NotifyOfPropertyChange(() => AntennaType);
                    }
                }
            }

            /// <summary>
            /// Null from the view becomes 0; there is no equality check, so every set recomputes
            /// the port power. 6.0 becomes 24 internally.
            /// </summary>
            public double? AntennaGainUI
            {
                get { return _antennaGainUI; }
                set
                {
                    _antennaGainUI = value ?? 0;
                    _antennaGainInternal = (int)(_antennaGainUI * 4);
                    CalculatePortPower();
                    NotifyOfPropertyChange(() => AntennaGainUI);
                }
            }

            public bool PortPowerInRange
            {
                get { return _portPowerInRange; }
                set
                {
                    if (_portPowerInRange != value)
                    {
                        _portPowerInRange = value;
                        NotifyOfPropertyChange(() => PortPowerInRange);
                    }
                }
            }

            /// <summary>
            /// Same handling as AntennaGainUI: null is 0 and the internal value is the truncated
            /// quarter-unit count, e.g. 1.3 gives 5.
            /// </summary>
            public double? CableLossUI
            {
                get { return _cableLossUI; }
                set
                {
                    _cableLossUI = value ?? 0;
                    _cableLossInternal = (int)(_cableLossUI * 4);
                    CalculatePortPower();
                    NotifyOfPropertyChange(() => CableLossUI);
                }
            }

            /// <summary>
            /// 24 quarter units, 6.00 dBm, is the lowest allowed port power.
            /// </summary>
            public int MinPortPowerInternal => 24;

            /// <summary>
            /// Null means no upper port power limit; comparisons of an int with a null int? are
            /// false, so CalculatePortPower then skips that check.
            /// </summary>
            public int? MaxPortPowerInternal
            {
                get { return _maxPortPowerInternal; }
                set
                {
                    if (_maxPortPowerInternal != value)
                    {
                        _maxPortPowerInternal = value;
                        CalculatePortPower();
                        NotifyOfPropertyChange(() => MaxPortPowerInternal);
                        NotifyOfPropertyChange(() => PowerLimitsVisibility);
                        NotifyOfPropertyChange(() => MaxPortPowerHintVisibility);
                    }
                }
            }

            public int MinERPPowerInternal { get; }

            /// <summary>
            /// Upper bound used by the ERPPowerUI clamp; changing it does not re-clamp the current
            /// ERP.
            /// </summary>
            public int? MaxERPPowerInternal
            {
                get { return _maxERPPowerInternal; }
                set
                {
                    if (_maxERPPowerInternal != value)
                    {
                        _maxERPPowerInternal = value;
                        NotifyOfPropertyChange(() => MaxERPPowerInternal);
                        NotifyOfPropertyChange(() => MaxERPPowerHintVisibility);
                        NotifyOfPropertyChange(() => PowerLimitsVisibility);
                    }
                }
            }

            /// <summary>
            /// Effective end-of-cable limit, compared with port power minus cable loss.
            /// </summary>
            public int? MaxEndOfCablePowerInternal
            {
                get { return _maxEndOfCablePowerInternal; }
                set
                {
                    if (_maxEndOfCablePowerInternal != value)
                    {
                        _maxEndOfCablePowerInternal = value;
                        NotifyOfPropertyChange(() => MaxEndOfCablePowerInternal);
                        NotifyOfPropertyChange(() => MaxEndOfCablePowerHintVisibility);
                        NotifyOfPropertyChange(() => PowerLimitsVisibility);
                    }
                }
            }

            public int? MaxEndOfCablePowerInternalBackUp
            {
                get { return _maxEndOfCablePowerInternalBackUp; }
                set
                {
                    if (_maxEndOfCablePowerInternalBackUp != value)
                    {
                        _maxEndOfCablePowerInternalBackUp = value;
                        NotifyOfPropertyChange(() => MaxEndOfCablePowerInternalBackUp);
                    }
                }
            }


            public byte PortNumber
            {
                get { return _portNumber; }
                private set
                {
                    if (_portNumber != value)
                    {
                        _portNumber = value;
                        NotifyOfPropertyChange(() => PortNumber);
                    }
                }
            }

            /// <summary>
            /// Hidden only when none of the three maximum limits is known.
            /// </summary>
            public Visibility PowerLimitsVisibility => _maxERPPowerInternal == null &&
                                                       _maxEndOfCablePowerInternal == null &&
                                                       _maxPortPowerInternal == null 
                ? Visibility.Collapsed : Visibility.Visible;

            /// <summary>
            /// Set by CalculatePortPower; null while the port is unselected or its EVSANEX antenna
            /// has no gain.
            /// </summary>
            public string PortPowerAsString
            {
                get { return _portPowerAsString; }
                set
                {
                    if (_portPowerAsString != value)
                    {
                        _portPowerAsString = value;
                        NotifyOfPropertyChange(() => PortPowerAsString);
                    }
                }
            }

            // Min Port Power

            public string MinPortPowerHint
            {
                get
                {
                    // Always 6.00 dBm; in W this is 10^0.6 * 0.001, about 0.004, which the
                    // two-decimal format shows as 0.00 W.
                    var val = MinPortPowerInternal / 4.0;

                    if (_powerUnit == EnumPowerUnit.W)
                    {
                        val = Math.Pow(10, val / 10) * 0.001;
                    }

                    return $@"{val:0.00} {_powerUnit}";
                }
            }


            public string MaxPortPowerHint
            {
                get
                {
                    string strRet = null;
                    if (_maxPortPowerInternal != null)
                    {
                        // Example: 120 gives 30.00 dBm, or 1.00 W.
                        double? val = _maxPortPowerInternal / 4.0;

                        if (_powerUnit == EnumPowerUnit.W)
                        {
                            val = Math.Pow(10, (double)val / 10) * 0.001;
                        }

                        strRet = $@"{val:0.00} {_powerUnit}";
                    }

                    return strRet;
                }
            }

            public Visibility MaxPortPowerHintVisibility => _maxPortPowerInternal == null ? Visibility.Collapsed : Visibility.Visible;

            // Max Port Power end of Cable 

            public string MaxEndOfCablePowerHint
            {
                get
                {
                    string strRet = null;
                    if (_maxEndOfCablePowerInternal != null)
                    {
                        // Example: a limit of 108 gives 27.00 dBm, or 10^2.7 * 0.001 = 0.50 W.
                        double val = _maxEndOfCablePowerInternal.Value / 4.0;

                        if (_powerUnit == EnumPowerUnit.W)
                        {
                            val = Math.Pow(10, val / 10) * 0.001;
                        }

                        strRet = $@"{val:0.00} {_powerUnit}";
                    }

                    return strRet;
                }
            }

            public Visibility MaxEndOfCablePowerHintVisibility => _maxEndOfCablePowerInternal == null ? Visibility.Collapsed : Visibility.Visible;


            public string ERPPowerAsString
            {
                get
                {
                    string strRet = null;
                    // Null while the port is unselected. For EIRP 2.25 is added before any W
                    // conversion, e.g. 30.0 ERP shows 32.25 dBm or 1.68 W.
                    if (_portSelected)
                    {
                        var val = _erpPowerUI;

                        if (_radiationUnit == EnumRadiationUnit.EIRP)
                        {
                            val = _erpPowerUI + 2.25;
                        }

                        if (_powerUnit == EnumPowerUnit.W)
                        {
                            val = Math.Pow(10, val / 10) * 0.001;
                        }

                        strRet = $@"{val:0.00} {_powerUnit}";
                    }

                    return strRet;
                }
            }

            // Min ERP/EIRP  

            public string MinERPPowerHint
            {
                get
                {
                    // For EIRP adds 9 quarter units, the same 2.25 used in ERPPowerAsString: 24
                    // gives 6.00 dBm ERP or 8.25 dBm EIRP.
                    var val = (MinERPPowerInternal + (_radiationUnit == EnumRadiationUnit.ERP ? 0 : 9)) / 4.0;

                    if (_powerUnit == EnumPowerUnit.W)
                    {
                        val = Math.Pow(10, val / 10) * 0.001;
                    }

                    return $@"{val:0.00} {_powerUnit}";
                }
            }

            public string MaxERPPowerHint
            {
                get
                {
                    string strRet = null;
                    if (_maxERPPowerInternal != null)
                    {
                        // Example: a maximum of 120 shows 30.00 for ERP or 32.25 for EIRP.
                        var val = (_maxERPPowerInternal.Value + (_radiationUnit == EnumRadiationUnit.ERP ? 0 : 9)) / 4.0;

                        if (_powerUnit == EnumPowerUnit.W)
                        {
                            val = Math.Pow(10, val / 10) * 0.001;
                        }

                        strRet = $@"{val:0.00} {_powerUnit}";
                    }

                    return strRet;
                }
            }

            public Visibility MaxERPPowerHintVisibility => _maxERPPowerInternal == null ? Visibility.Collapsed : Visibility.Visible;

            /// <summary>
            /// Changing the unit recomputes the port power string and re-notifies every hint that
            /// prints a value.
            /// </summary>
            public EnumPowerUnit PowerUnit
            {
                get { return _powerUnit; }
                set
                {
                    if (_powerUnit != value)
                    {
                        _powerUnit = value;
                        CalculatePortPower();

                        NotifyOfPropertyChange(() => PowerUnit);
                        NotifyOfPropertyChange(() => MinPortPowerHint);
                        NotifyOfPropertyChange(() => MaxPortPowerHint);
                        NotifyOfPropertyChange(() => MaxEndOfCablePowerHint);
                        NotifyOfPropertyChange(() => MaxERPPowerHint);
                        NotifyOfPropertyChange(() => MinERPPowerHint);
                        NotifyOfPropertyChange(() => ERPPowerAsString);
                    }
                }
            }

            /// <summary>
            /// No recalculation here, because the port power string does not depend on the
            /// radiation unit; only ERP strings and hints do.
            /// </summary>
            public EnumRadiationUnit RadiationUnit
            {
                get { return _radiationUnit; }
                set
                {
                    if (_radiationUnit != value)
                    {
                        _radiationUnit = value;

                        NotifyOfPropertyChange(() => RadiationUnit);
                        NotifyOfPropertyChange(() => MaxERPPowerHint);
                        NotifyOfPropertyChange(() => MinERPPowerHint);
                        NotifyOfPropertyChange(() => ERPPowerAsString);
                    }
                }
            }

            public Visibility EVSANEXCascadableWarningVisibility
            {
                get { return _evsanexCascadableWarningVisibility; }
                set
                {
                    if (_evsanexCascadableWarningVisibility != value)
                    {
                        _evsanexCascadableWarningVisibility = value;
                        NotifyOfPropertyChange(() => EVSANEXCascadableWarningVisibility);
                    }
                }
            }


            /// <summary>
            /// Exactly one of the two visibilities is visible, depending on whether an EVSANEX
            /// antenna is set.
            /// </summary>
            public Visibility NonEVSANEXVisibility => _evsanexAntenna == null ? Visibility.Visible : Visibility.Collapsed;


            public Visibility EVSANEXVisibility => _evsanexAntenna == null ? Visibility.Collapsed : Visibility.Visible;


            /// <summary>
            /// Recomputes the port power in quarter units from ERP, cable loss and antenna gain,
            /// checks it against the limits, formats it and sets the cascade warning. For an
            /// unselected port, or an EVSANEX antenna without a gain, it publishes a null string,
            /// in range and no warning.
            /// </summary>
            private void CalculatePortPower()
            {
                string strRet = null;
                var inRange = true;
                var evsanexCascadableWarningVisibility = Visibility.Collapsed;

                if (_portSelected && (_evsanexAntenna == null || _evsanexAntenna.AntennaGainInternal != null))
                {
                    // Example: ERP 30.0 (120), cable loss 1.0 (4) and gain 6.0 (24) give 120 + 21
                    // + 4 - 24 = 121, shown as 30.25 dBm.
                    _portPowerInternal = _erpPowerInternal + 21 + _cableLossInternal - _antennaGainInternal;

                    // The checks are exclusive; the first failing one sets inRange to false.
                    if (_portPowerInternal < MinPortPowerInternal)
                    {
                        inRange = false;
                    }
                    else if (_portPowerInternal > MaxPortPowerInternal)
                    {
                        inRange = false;
                    }
                    else if (MaxEndOfCablePowerInternal != null && _portPowerInternal - _cableLossInternal > MaxEndOfCablePowerInternal)
                    {
                        // End-of-cable power is port power minus cable loss; with the example
                        // above and a limit of 108, 121 - 4 = 117 is out of range.
                        inRange = false;
                    }

                    double val = _portPowerInternal / 4.0;

                    if (_powerUnit == EnumPowerUnit.W)
                    {
                        val = Math.Pow(10, val / 10) * 0.001;
                    }

                    strRet = $@"{val:0.00} {_powerUnit}";

                    if (_evsanexAntenna?.AttenuationInternal != null && _evsanexAntenna.Cascadable)
                    {
                        // Adds the antenna and jumper attenuation once per additional cascaded
                        // antenna. Example: 121 + (8 + 4) * (3 - 1) = 145 exceeds a maximum of 120
                        // and shows the warning; a null maximum never shows it.
                        var val1 = _portPowerInternal + (_evsanexAntenna.AttenuationInternal + _evsanexJumperCableAttenuationInternal) * (_evsanexAntenna.AntennaCount - 1);

                        evsanexCascadableWarningVisibility = val1 > MaxPortPowerInternal ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        evsanexCascadableWarningVisibility = Visibility.Collapsed;
                    }
                }

                // Assigned through the properties so that PortPowerInRange reaches the parent's
                // PortPropertyChanged and re-evaluates CanSetConfiguration.
                PortPowerAsString = strRet;
                PortPowerInRange = inRange;
                EVSANEXCascadableWarningVisibility = evsanexCascadableWarningVisibility;
            }
        }


        /// <summary>
        /// No equality check, so every set recomputes ShowETSIChannels and CanSetConfiguration. The
        /// ETSI test compares references with the two static ETSI instances, so an Unknown entry
        /// built from a reader value never shows the channels.
        /// </summary>
        public CommunicationStandardClass CommunicationStandard
        {
            get { return _communicationStandard; }
            set
            {
                _communicationStandard = value;
                ShowETSIChannels = _communicationStandard == CommunicationStandardClass.CommunicationStandardETSI ||
                                   _communicationStandard == CommunicationStandardClass.CommunicationStandardETSIUB;
                NotifyOfPropertyChange(() => CommunicationStandard);
                NotifyOfPropertyChange(() => CanSetConfiguration);
            }
        }

        /// <summary>
        /// Setting null, as a failed read does, disables SetConfiguration.
        /// </summary>
        public CommunicationProfileClass CommunicationProfile
        {
            get { return _communicationProfile; }
            set
            {
                _communicationProfile = value;
                NotifyOfPropertyChange(() => CommunicationProfile);
                NotifyOfPropertyChange(() => CanSetConfiguration);
            }
        }


        public BindableCollection<CommunicationStandardClass> CommunicationStandards
        {
            get { return _communicationStandards; }
            set
            {
                _communicationStandards = value;
                NotifyOfPropertyChange(() => CommunicationStandards);
            }
        }

        public BindableCollection<CommunicationProfileClass> CommunicationProfiles
        {
            get { return _communicationProfiles; }
            set
            {
                _communicationProfiles = value;
                NotifyOfPropertyChange(() => CommunicationProfiles);
            }
        }


        public bool? Channel4Selected
        {
            get { return _channel4Selected; }
            set
            {
                if (_channel4Selected != value)
                {
                    _channel4Selected = value;
                    NotifyOfPropertyChange(() => Channel4Selected);
                }
            }
        }

        public bool? Channel7Selected
        {
            get { return _channel7Selected; }
            set
            {
                if (_channel7Selected != value)
                {
                    _channel7Selected = value;
                    NotifyOfPropertyChange(() => Channel7Selected);
                }
            }
        }

        public bool? Channel10Selected
        {
            get { return _channel10Selected; }
            set
            {
                if (_channel10Selected != value)
                {
                    _channel10Selected = value;
                    NotifyOfPropertyChange(() => Channel10Selected);
                }
            }
        }

        public bool? Channel13Selected
        {
            get { return _channel13Selected; }
            set
            {
                if (_channel13Selected != value)
                {
                    _channel13Selected = value;
                    NotifyOfPropertyChange(() => Channel13Selected);
                }
            }
        }


        public BindableCollection<InitialQClass> InitialQs
        {
            get { return _initialQs; }
            set { _initialQs = value; NotifyOfPropertyChange(() => InitialQs); }
        }

        public InitialQClass InitialQ
        {
            get { return _initialQ; }
            set
            {
                if (_initialQ != value)
                {
                    _initialQ = value;
                    NotifyOfPropertyChange(() => InitialQ);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        public BindableCollection<SelectClass> Sels
        {
            get { return _sels; }
            set { _sels = value; NotifyOfPropertyChange(() => Sels); }
        }

        public SelectClass Sel
        {
            get { return _sel; }
            set
            {
                if (_sel != value)
                {
                    _sel = value;
                    NotifyOfPropertyChange(() => Sel);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        public BindableCollection<SessionClass> Sessions
        {
            get { return _sessions; }
            set { _sessions = value; NotifyOfPropertyChange(() => Sessions); }
        }

        public SessionClass Session
        {
            get { return _session; }
            set
            {
                if (_session != value)
                {
                    _session = value;
                    NotifyOfPropertyChange(() => Session);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        public BindableCollection<TargetClass> Targets
        {
            get { return _targets; }
            set { _targets = value; NotifyOfPropertyChange(() => Targets); }
        }

        public TargetClass Target
        {
            get { return _target; }
            set
            {
                if (_target != value)
                {
                    _target = value;
                    NotifyOfPropertyChange(() => Target);
                    NotifyOfPropertyChange(() => CanSetConfiguration);
                }
            }
        }

        public bool ShowETSIChannels
        {
            get { return _showETSIChannels; }
            set
            {
                if (_showETSIChannels != value)
                {
                    _showETSIChannels = value;
                    NotifyOfPropertyChange(() => ShowETSIChannels);
                }
            }
        }

        public GlowBehavior.GlowState CurrentParameterSetGlowState
        {
            get { return _currentParameterSetGlowState; }
            set { _currentParameterSetGlowState = value; NotifyOfPropertyChange(() => CurrentParameterSetGlowState); }
        }


        public GlowBehavior.GlowState GetConfigurationGlowState
        {
            get { return _getConfigurationGlowState; }
            set { _getConfigurationGlowState = value; NotifyOfPropertyChange(() => GetConfigurationGlowState); }
        }

        public GlowBehavior.GlowState SetConfigurationGlowState
        {
            get { return _setConfigurationGlowState; }
            set { _setConfigurationGlowState = value; NotifyOfPropertyChange(() => SetConfigurationGlowState); }
        }

        /// <summary>
        /// GetConfiguration stays disabled until an active parameter set is known and while any
        /// read or write runs.
        /// </summary>
        public bool CanGetConfiguration => _currentParameterSet != null && !_isBusy;

        /// <summary>
        /// Keeps the view model busy for the whole read, which disables both actions through their
        /// guards.
        /// </summary>
        public async void GetConfiguration()
        {
            IsBusy = true;

            await GetConfigurationTask();

            IsBusy = false;
        }

        /// <summary>
        /// Enabled only when a parameter set is active, nothing is running, every selected row is
        /// within range, all eight multiplex slots are non-null, and a standard, profile, initial
        /// Q, Sel, Session and Target are selected. Null rows and a null Ports collection do not
        /// block it.
        /// </summary>
        public bool CanSetConfiguration
        {
            get
            {
                return _currentParameterSet != null &&
                       !_isBusy &&
                       (_ports?.Where(c => c != null).All(c => !c.PortSelected || c.PortPowerInRange) ?? true) &&
                       _portMultiplex0 != null &&
                       _portMultiplex1 != null &&
                       _portMultiplex2 != null &&
                       _portMultiplex3 != null &&
                       _portMultiplex4 != null &&
                       _portMultiplex5 != null &&
                       _portMultiplex6 != null &&
                       _portMultiplex7 != null &&
                       _communicationStandard != null &&
                       _communicationProfile != null &&
                       _initialQ != null &&
                       _sel != null &&
                       _session != null &&
                       _target != null;

            }
        }

        /// <summary>
        /// Writes and then reads back, so the tab shows what the reader holds after the write,
        /// including any setting whose write failed.
        /// </summary>
        public async void SetConfiguration()
        {
            IsBusy = true;

            await SetConfigurationTask();
            await GetConfigurationTask();

            IsBusy = false;
        }

        /// <summary>
        /// Pushes the unit to every existing row; rows created later get it from
        /// GetConfigurationTask.
        /// </summary>
        public EnumPowerUnit PowerUnit
        {
            get { return _powerUnit; }
            set
            {
                if (_powerUnit != value)
                {
                    _powerUnit = value;

                    _ports?.Where(c => c != null).Apply(c => c.PowerUnit = _powerUnit);

                    NotifyOfPropertyChange(() => PowerUnit);

                }
            }
        }

        /// <summary>
        /// Pushes the radiation unit to every existing row, which re-notifies their ERP strings and
        /// hints.
        /// </summary>
        public EnumRadiationUnit RadiationUnit
        {
            get { return _radiationUnit; }
            set
            {
                if (_radiationUnit != value)
                {
                    _radiationUnit = value;

                    _ports?.Where(c => c != null).Apply(c => c.RadiationUnit = _radiationUnit);

                    NotifyOfPropertyChange(() => RadiationUnit);
                }
            }
        }

        /// <summary>
        /// All values of the unit enums, exposed for binding the unit choices.
        /// </summary>
        public static Array PowerUnits => Enum.GetValues(typeof(EnumPowerUnit));

        public static Array RadiationUnits => Enum.GetValues(typeof(EnumRadiationUnit));


        /// <summary>
        /// Switches the reader to _currentParameterSet. On success it marks the glow OK and reloads
        /// the whole configuration for the new set; on any failure it marks the glow as an error,
        /// publishes it and reads the active set back.
        /// </summary>
        private async Task ChangeActiveParameterSet()
        {
            var ok = true;

            if (_currentParameterSet != null)
            {
                var taskResultSetActiveParameterSet =
                   await ReaderFunctions.SetActiveParameterSetTask(_currentParameterSet.Value);

                if (taskResultSetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultSetActiveParameterSet.Timeout)
                {
                    if (taskResultSetActiveParameterSet.ResultData.ResultFlag == tResultFlag.NOERROR)
                    {
                        CurrentParameterSetGlowState = GlowBehavior.GlowState.OK;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"SetActiveParameterSet({_currentParameterSet.Value}): {Properties.Resources.Successful}",
                            EnumMessageType.Info));

                        // Runs inside the setter's busy task, so IsBusy stays true across the
                        // reload.
                        await GetConfigurationTask();
                    }
                    else
                    {
                        ok = false;

                        CurrentParameterSetGlowState = GlowBehavior.GlowState.Error;
                        await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                            $@"SetActiveParameterSet({_currentParameterSet.Value}): {Helper.TranslateResultFlag.Translate(taskResultSetActiveParameterSet.ResultData.ResultFlag)}",
                            EnumMessageType.Error));
                    }
                }
                else
                {
                    ok = false;

                    CurrentParameterSetGlowState = GlowBehavior.GlowState.Error;
                    await _eventAggregator.PublishOnCurrentThreadAsync(new StatusDataClass(
                        $@"SetActiveParameterSet({_currentParameterSet.Value}): {(taskResultSetActiveParameterSet.ReaderErrorCode != tReaderErrorCode.NOERROR ? Helper.TranslateReaderErrorCode.Translate(taskResultSetActiveParameterSet.ReaderErrorCode) : Properties.Resources.Timeout)}",
                        EnumMessageType.Error));
                }
            }

            if (!ok)
            {
                // Assigning through the property restores the selection to the reader's actual
                // set; when that differs from the current value, the setter starts another switch
                // to it. A failed read-back leaves the selection unchanged.
                var taskResultGetActiveParameterSet =
                    await ReaderFunctions.GetActiveParameterSetTask();

                if (taskResultGetActiveParameterSet.ReaderErrorCode == tReaderErrorCode.NOERROR && !taskResultGetActiveParameterSet.Timeout)
                {
                    CurrentParameterSet = ParameterSetClass.ParameterSets0To7.FirstOrDefault(c => c.Value == taskResultGetActiveParameterSet.ResultData.ParameterSet);
                }
            }
        }
    }
}
