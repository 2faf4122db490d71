/*
 * Holds reader setting presets: two per EnumApplicationType member, one optimized for reading
 * speed and one for reading reliability. Each preset is a static ApplicationClass instance built
 * once with an object initializer. The Applications list gathers all sixteen in enum order, with
 * the speed preset before the reliability preset. Identity values (type, speed flag, profile list,
 * port power) have private setters, so only this class can fix them. The tag and RF settings have
 * public setters that raise Caliburn.Micro change notifications, so a bound view can edit them and
 * see the changes.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Derives from PropertyChangedBase so its public settings can be data-bound. Each public
    /// setter that has a backing field compares first and notifies only on a real change, so
    /// writing back an equal value raises no PropertyChanged event.
    /// </summary>
    public class ApplicationClass : PropertyChangedBase
    {
        //* Constructors

        //** ApplicationClass()
        public ApplicationClass()
        {

        }


        //* Fields
        private byte _observedListObservedThresholdCount;
        /// <summary>
        /// On a new instance this field starts at its type default (0), as do the other fields
        /// except the select flag. Every preset assigns it through the setter.
        /// </summary>
        private byte _observedListObservedTimeoutCount;
        /// <summary>
        /// A byte, so 0 to 255. The presets use only two values: 0 in every speed preset and 0x0C
        /// in every reliability preset.
        /// </summary>
        private byte _rfInterfaceFlashWriteAdditionalPower;
        /// <summary>
        /// A ushort, so 0 to 65535. Every speed preset uses 100 and every reliability preset uses
        /// 0.
        /// </summary>
        private ushort _rfInterfaceMultiplexingExposureTime;
        /// <summary>
        /// Nullable, so a fresh instance reports null rather than false. Every preset assigns true
        /// or false, so null appears only on instances made with the public constructor.
        /// </summary>
        private bool? _tagCommIntelligentWrite;
        /// <summary>
        /// Nullable byte. Every one of the sixteen presets sets 0, so null is seen only on a
        /// freshly constructed instance.
        /// </summary>
        private byte? _tagCommQueryTarget;
        /// <summary>
        /// A byte, but the presets only ever use 0, 1 or 2.
        /// </summary>
        private byte _tagCommSession;
        /// <summary>
        /// Defaults to false. Only the shelf speed preset turns it on.
        /// </summary>
        private bool _tagCommTransmitGetEPCsPreSelect;
        /// <summary>
        /// This is the only backing field with a non-default initializer. A new ApplicationClass()
        /// starts with this flag true while every other setting starts at its type default. The
        /// presets still set it explicitly, to true for speed and false for reliability.
        /// </summary>
        private bool _tagCommTransmitSelectIfNoFilterIsOn = true;
        private bool? _tagCommVerifyWrite;


        //* Properties
        public byte[] ProfileList { get; private set; }



        /// <summary>
        /// Private setter: the value is fixed by the preset initializers and raises no change
        /// notification. The presets use two values: 0x1B for both conveyor types and people
        /// identification, and 0x21 for gate, both vehicle types, shelf and place monitoring.
        /// </summary>
        public byte PortPower { get; private set; }



        /// <summary>
        /// Bound setting with change notification. The presets use 1 (conveyors, gate, vehicle
        /// identification, people) or 5 (vehicle barrier, shelf, place monitoring), and both
        /// presets of a pair always share the value.
        /// </summary>
        public byte ObservedListObservedThresholdCount
        {
            get => _observedListObservedThresholdCount;
            set
            {
                // Setting 5 when the field already holds 5 skips the assignment and the event, so
                // listeners only hear about real changes.
                if (_observedListObservedThresholdCount != value)
                {
                    _observedListObservedThresholdCount = value;
                    // nameof keeps the notified name tied to the property, so a rename cannot
                    // silently break bindings that listen for it.
                    NotifyOfPropertyChange(nameof(ObservedListObservedThresholdCount));
                }
            }
        }



        /// <summary>
        /// The presets use 5, except gate, vehicle identification and people identification, which
        /// use 50. The speed and reliability presets of a pair never differ here.
        /// </summary>
        public byte ObservedListObservedTimeoutCount
        {
            get => _observedListObservedTimeoutCount;
            set
            {
                // Same change-only guard as the other setters; an equal byte raises nothing.
                if (_observedListObservedTimeoutCount != value)
                {
                    _observedListObservedTimeoutCount = value;
                    NotifyOfPropertyChange(nameof(ObservedListObservedTimeoutCount));
                }
            }
        }



        /// <summary>
        /// The value is the clearest split between the two variants: 0 in every speed preset and
        /// 0x0C in every reliability preset, whatever the application type.
        /// </summary>
        public byte RFInterfaceFlashWriteAdditionalPower
        {
            get => _rfInterfaceFlashWriteAdditionalPower;
            set
            {
                if (_rfInterfaceFlashWriteAdditionalPower != value)
                {
                    _rfInterfaceFlashWriteAdditionalPower = value;
                    NotifyOfPropertyChange(nameof(RFInterfaceFlashWriteAdditionalPower));
                }
            }
        }



        /// <summary>
        /// Mirrors the split above: 100 in every speed preset and 0 in every reliability preset.
        /// </summary>
        public ushort RFInterfaceMultiplexingExposureTime
        {
            get => _rfInterfaceMultiplexingExposureTime;
            set
            {
                if (_rfInterfaceMultiplexingExposureTime != value)
                {
                    _rfInterfaceMultiplexingExposureTime = value;
                    NotifyOfPropertyChange(nameof(RFInterfaceMultiplexingExposureTime));
                }
            }
        }



        /// <summary>
        /// Three states: true, false, or null on an unset instance. Every speed preset sets true
        /// and every reliability preset sets false, the opposite of TagCommVerifyWrite in each
        /// preset.
        /// </summary>
        public bool? TagCommIntelligentWrite
        {
            get => _tagCommIntelligentWrite;
            set
            {
                // The != on bool? is the lifted comparison: null versus false counts as different,
                // so the first assignment of false on a fresh instance still notifies, while null
                // over null does not.
                if (_tagCommIntelligentWrite != value)
                {
                    _tagCommIntelligentWrite = value;
                    NotifyOfPropertyChange(nameof(TagCommIntelligentWrite));
                }
            }
        }



        /// <summary>
        /// All sixteen presets assign 0, so this value never distinguishes one preset from another.
        /// </summary>
        public byte? TagCommQueryTarget
        {
            get => _tagCommQueryTarget;
            set
            {
                // With byte? the guard treats null and 0 as different, so moving from an unset
                // state to 0 raises a notification.
                if (_tagCommQueryTarget != value)
                {
                    _tagCommQueryTarget = value;
                    NotifyOfPropertyChange(nameof(TagCommQueryTarget));
                }
            }
        }



        /// <summary>
        /// The presets use 0, 1 or 2. Speed presets use 1, except shelf and place monitoring, which
        /// use 2. Reliability presets use 0 for the conveyors and vehicle barrier, and 1 elsewhere.
        /// </summary>
        public byte TagCommSession
        {
            get => _tagCommSession;
            set
            {
                if (_tagCommSession != value)
                {
                    _tagCommSession = value;
                    NotifyOfPropertyChange(nameof(TagCommSession));
                }
            }
        }



        /// <summary>
        /// True in exactly one preset, the shelf speed preset. It is false in its reliability
        /// sibling and in every other preset.
        /// </summary>
        public bool TagCommTransmitGetEPCsPreSelect
        {
            get => _tagCommTransmitGetEPCsPreSelect;
            set
            {
                if (_tagCommTransmitGetEPCsPreSelect != value)
                {
                    _tagCommTransmitGetEPCsPreSelect = value;
                    NotifyOfPropertyChange(nameof(TagCommTransmitGetEPCsPreSelect));
                }
            }
        }



        /// <summary>
        /// True in every speed preset and false in every reliability preset. A new instance starts
        /// at true because of the field initializer.
        /// </summary>
        public bool TagCommTransmitSelectIfNoFilterIsOn
        {
            get => _tagCommTransmitSelectIfNoFilterIsOn;
            set
            {
                if (_tagCommTransmitSelectIfNoFilterIsOn != value)
                {
                    _tagCommTransmitSelectIfNoFilterIsOn = value;
                    NotifyOfPropertyChange(nameof(TagCommTransmitSelectIfNoFilterIsOn));
                }
            }
        }



        /// <summary>
        /// Set opposite to TagCommIntelligentWrite in every preset: false for speed and true for
        /// reliability.
        /// </summary>
        public bool? TagCommVerifyWrite
        {
            get => _tagCommVerifyWrite;
            set
            {
                // Lifted bool? comparison as in TagCommIntelligentWrite, so null to false
                // notifies.
                if (_tagCommVerifyWrite != value)
                {
                    _tagCommVerifyWrite = value;
                    NotifyOfPropertyChange(nameof(TagCommVerifyWrite));
                }
            }
        }



        /// <summary>
        /// Private setter, fixed per preset. Together with ApplicationType it identifies a preset
        /// uniquely among the sixteen, because each type has exactly one preset with true and one
        /// with false.
        /// </summary>
        public bool OptimizedForReadingSpeed { get; private set; }



        /// <summary>
        /// Private setter. An instance from the public constructor carries the enum's first member,
        /// since that member has the implicit value 0.
        /// </summary>
        public EnumApplicationType ApplicationType { get; private set; }



        /// <summary>
        /// Static auto-property initializer, evaluated once during type initialization. The
        /// instance is shared, so changing a public setting on it changes it for every reader of
        /// this property and of Applications. Its ProfileList array is its own, but its elements
        /// can still be altered in place.
        /// </summary>
        public static ApplicationClass ApplicationConveyorGreaterThan2MpsOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationConveyorGreaterThan2Mps,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// The speed sibling differs in six settings. Here additional power is 0x0C, exposure time
        /// is 0, intelligent write is false, select-if-no-filter is false, verify write is true,
        /// and session is 0 instead of 1.
        /// </summary>
        public static ApplicationClass ApplicationConveyorGreaterThan2MpsOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationConveyorGreaterThan2Mps,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 0,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// Matches the faster-conveyor speed preset setting for setting, except that ProfileList
        /// omits 9 and holds only 4 and 10.
        /// </summary>
        public static ApplicationClass ApplicationConveyorLessOrEqual2MpsOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationConveyorLessOrEqual2Mps,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x00,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Equal to the faster-conveyor reliability preset apart from the shorter ProfileList,
        /// including its drop of session to 0.
        /// </summary>
        public static ApplicationClass ApplicationConveyorLessOrEqual2MpsOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationConveyorLessOrEqual2Mps,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 0,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// Compared with the conveyor presets, port power rises to 0x21 and the observed timeout
        /// count to 50, and ProfileList again holds 4, 9 and 10.
        /// </summary>
        public static ApplicationClass ApplicationGateOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationGate,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Unlike the conveyor reliability presets, this one keeps session 1. Only the five
        /// speed/reliability-split settings differ from its speed sibling.
        /// </summary>
        public static ApplicationClass ApplicationGateOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationGate,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// Same as the gate speed preset except the observed threshold and timeout counts, which
        /// are both 5 instead of 1 and 50.
        /// </summary>
        public static ApplicationClass ApplicationVehicleBarrierIdentificationOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationVehicleBarrierIdentification,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Besides the usual speed/reliability split, session drops from 1 to 0, as it does for the
        /// conveyors.
        /// </summary>
        public static ApplicationClass ApplicationVehicleBarrierIdentificationOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationVehicleBarrierIdentification,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 0,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };


        /// <summary>
        /// Every setting equals the gate speed preset, so only ApplicationType tells the two apart.
        /// Code that matches a preset by its settings alone cannot distinguish them.
        /// </summary>
        public static ApplicationClass ApplicationVehicleIdentificationOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationVehicleIdentification,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Identical to the gate reliability preset in every setting except ApplicationType.
        /// </summary>
        public static ApplicationClass ApplicationVehicleIdentificationOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationVehicleIdentification,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 9, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// The only preset with TagCommTransmitGetEPCsPreSelect true. Along with place monitoring
        /// speed, it is one of the two presets using session 2, and it uses the shorter profile
        /// list 4 and 10.
        /// </summary>
        public static ApplicationClass ApplicationShelfApplicationOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationShelfApplication,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 2,
            TagCommTransmitGetEPCsPreSelect = true,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Pre-select goes back to false and session to 1, on top of the usual reliability values.
        /// </summary>
        public static ApplicationClass ApplicationShelfApplicationOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationShelfApplication,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// Same as the shelf speed preset except that pre-select stays false.
        /// </summary>
        public static ApplicationClass ApplicationPlaceMonitoringOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationPlaceMonitoring,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 2,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Setting for setting the same as the shelf reliability preset; only ApplicationType
        /// differs.
        /// </summary>
        public static ApplicationClass ApplicationPlaceMonitoringOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationPlaceMonitoring,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x21,
            ObservedListObservedThresholdCount = 5,
            ObservedListObservedTimeoutCount = 5,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// The only preset pairing port power 0x1B with an observed timeout count of 50. The
        /// conveyors use 0x1B with 5, and the gate and vehicle identification presets use 50 with
        /// 0x21.
        /// </summary>
        public static ApplicationClass ApplicationPeopleIdentificationOptimizedForReadingSpeed { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationPeopleIdentification,
            OptimizedForReadingSpeed = true,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0,
            RFInterfaceMultiplexingExposureTime = 100,
            TagCommIntelligentWrite = true,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = true,
            TagCommVerifyWrite = false,
        };



        /// <summary>
        /// Keeps session 1 like its speed sibling. Only the five split settings change.
        /// </summary>
        public static ApplicationClass ApplicationPeopleIdentificationOptimizedForReadingReliability { get; } = new ApplicationClass
        {
            ApplicationType = EnumApplicationType.ApplicationPeopleIdentification,
            OptimizedForReadingSpeed = false,
            ProfileList = new byte[] { 4, 10 },
            PortPower = 0x1B,
            ObservedListObservedThresholdCount = 1,
            ObservedListObservedTimeoutCount = 50,
            RFInterfaceFlashWriteAdditionalPower = 0x0C,
            RFInterfaceMultiplexingExposureTime = 0,
            TagCommIntelligentWrite = false,
            TagCommQueryTarget = 0,
            TagCommSession = 1,
            TagCommTransmitGetEPCsPreSelect = false,
            TagCommTransmitSelectIfNoFilterIsOn = false,
            TagCommVerifyWrite = true,
        };



        /// <summary>
        /// This initializer must stay textually after all sixteen presets. Static initializers run
        /// in declaration order, so an earlier position would fill the list with nulls. Entry 2k is
        /// the speed preset for enum value k and entry 2k+1 the reliability preset; ApplicationGate
        /// (2), for example, sits at indexes 4 and 5. The list is mutable and shared, so Add or
        /// Remove on it affects every caller.
        /// </summary>
        public static List<ApplicationClass> Applications { get; } = new List<ApplicationClass> {
            ApplicationConveyorGreaterThan2MpsOptimizedForReadingSpeed,
            ApplicationConveyorGreaterThan2MpsOptimizedForReadingReliability,
            ApplicationConveyorLessOrEqual2MpsOptimizedForReadingSpeed,
            ApplicationConveyorLessOrEqual2MpsOptimizedForReadingReliability,
            ApplicationGateOptimizedForReadingSpeed,
            ApplicationGateOptimizedForReadingReliability,
            ApplicationVehicleBarrierIdentificationOptimizedForReadingSpeed,
            ApplicationVehicleBarrierIdentificationOptimizedForReadingReliability,
            ApplicationVehicleIdentificationOptimizedForReadingSpeed,
            ApplicationVehicleIdentificationOptimizedForReadingReliability,
            ApplicationShelfApplicationOptimizedForReadingSpeed,
            ApplicationShelfApplicationOptimizedForReadingReliability,
            ApplicationPlaceMonitoringOptimizedForReadingSpeed,
            ApplicationPlaceMonitoringOptimizedForReadingReliability,
            ApplicationPeopleIdentificationOptimizedForReadingSpeed,
            ApplicationPeopleIdentificationOptimizedForReadingReliability };
    }

    /// <summary>
    /// Members take implicit values 0 to 7 in declaration order, matching the order of the
    /// Applications list. Inserting or reordering members shifts the numbers of every member after
    /// the change.
    /// </summary>
    public enum EnumApplicationType
    {
        /// <summary>
        /// Value 0, so it is also the ApplicationType of any ApplicationClass created through the
        /// public constructor.
        /// </summary>
        ApplicationConveyorGreaterThan2Mps,
        ApplicationConveyorLessOrEqual2Mps,
        ApplicationGate,
        ApplicationVehicleBarrierIdentification,
        ApplicationVehicleIdentification,
        ApplicationShelfApplication,
        ApplicationPlaceMonitoring,
        ApplicationPeopleIdentification
    }
}
