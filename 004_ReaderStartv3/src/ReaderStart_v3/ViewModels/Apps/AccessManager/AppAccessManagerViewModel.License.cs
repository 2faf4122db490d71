/*
 * Holds the licence display state of the AccessManager view model. It also holds the licence
 * figures that the tag user group import checks against, OldLicenseKeyTagCnt above all. Each
 * public property writes through Set, so a bound view is told when the value changes. The private
 * collections hold the parsed licence contents and the raw log lines, and the bindable lists carry
 * what is shown. AddStatistic and AddPerson turn log lines into one count entry per day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ReaderStartV3.Classes;
using static Effects.GlowBehavior;

namespace ReaderStartV3.ViewModels.Apps.AccessManager
{
    /// <summary>
    /// What the AccessManager piece reading the licence shows of the app's licence file (display only: the app enforces its licence)
    /// </summary>
    internal partial class AppAccessManagerViewModel
    {
        /// <summary>
        /// A GPIO input or output the licence file names
        /// </summary>
        internal class LicenseGPIOClass
        {
            /// <summary>
            /// One licence GPIO entry, kept as the strings the licence file gives.
            /// </summary>
            public string Uid { get; set; }
            public string Name { get; set; }
            public string UserGroup { get; set; }
            public string XReaderV2LightGroup { get; set; }
        }

        /// <summary>
        /// Backing fields of the bindable properties below; write them only through those
        /// properties, or bound views are not told of the change.
        /// </summary>
        private string _licenseKeyText;
        private string _licenseKeyTypeDescription;
        private int _licenseKeyReaderCount;
        private bool _licenseKeyStringIsVisible;
        private string _licenseDataCreationDate;
        private string _licenseDataCreationValidUntil;
        /// <summary>
        /// Glow states colour the two valid-until fields; each one is paired with the date string
        /// before it.
        /// </summary>
        private GlowState _licenseDataCreationValidUntilGlowState;
        private string _licenseDataKeyCreationDate;
        private string _licenseDataKeyCreationValidUntil;
        private GlowState _licenseDataKeyCreationValidUntilGlowState;
        private List<string> _refreshLicenseImportTagsUserGroups;
        private List<string> _refreshLicenseImportIPAddresses;
        private List<string> _refreshLicenseGPIOInput;
        private List<string> _refreshLicenseGPIOOutput;

        /// <summary>
        /// Each setter goes through Set, which stores the value and notifies any bound view.
        /// </summary>
        public string LicenseKeyText { get => _licenseKeyText; set => Set(ref _licenseKeyText, value); }
        public string LicenseKeyTypeDescription { get => _licenseKeyTypeDescription; set => Set(ref _licenseKeyTypeDescription, value); }
        public int LicenseKeyReaderCount { get => _licenseKeyReaderCount; set => Set(ref _licenseKeyReaderCount, value); }
        public bool LicenseKeyStringIsVisible { get => _licenseKeyStringIsVisible; set => Set(ref _licenseKeyStringIsVisible, value); }
        public string LicenseDataCreationDate { get => _licenseDataCreationDate; set => Set(ref _licenseDataCreationDate, value); }
        public string LicenseDataCreationValidUntil { get => _licenseDataCreationValidUntil; set => Set(ref _licenseDataCreationValidUntil, value); }
        public GlowState LicenseDataCreationValidUntilGlowState { get => _licenseDataCreationValidUntilGlowState; set => Set(ref _licenseDataCreationValidUntilGlowState, value); }
        public string LicenseDataKeyCreationDate { get => _licenseDataKeyCreationDate; set => Set(ref _licenseDataKeyCreationDate, value); }
        public string LicenseDataKeyCreationValidUntil { get => _licenseDataKeyCreationValidUntil; set => Set(ref _licenseDataKeyCreationValidUntil, value); }
        public GlowState LicenseDataKeyCreationValidUntilGlowState { get => _licenseDataKeyCreationValidUntilGlowState; set => Set(ref _licenseDataKeyCreationValidUntilGlowState, value); }
        /// <summary>
        /// The Refresh… lists are the strings shown for the licence's import and GPIO contents; a
        /// list has to be replaced as a whole to notify the view.
        /// </summary>
        public List<string> RefreshLicenseImportTagsUserGroups { get => _refreshLicenseImportTagsUserGroups; set => Set(ref _refreshLicenseImportTagsUserGroups, value); }
        public List<string> RefreshLicenseImportIPAddresses { get => _refreshLicenseImportIPAddresses; set => Set(ref _refreshLicenseImportIPAddresses, value); }
        public List<string> RefreshLicenseGPIOInput { get => _refreshLicenseGPIOInput; set => Set(ref _refreshLicenseGPIOInput, value); }
        public List<string> RefreshLicenseGPIOOutput { get => _refreshLicenseGPIOOutput; set => Set(ref _refreshLicenseGPIOOutput, value); }

        /// <summary>
        /// Counts read from the licence file once (0 until then)
        /// </summary>
        private uint OldLicenseKeyTagCnt { get; set; }
        /// <summary>
        /// The tag count caps how many tag user groups CheckImportTagUserGroupTask accepts: once
        /// the existing and accepted rows reach it, each further row is flagged.
        /// </summary>
        private uint OldLicenseKeyReaderCnt { get; set; }
        private uint OldLicenseType { get; set; }

        /// <summary>
        /// Parsed licence import entries, replaced as a whole rather than added to.
        /// </summary>
        private IEnumerable<AccessManagerImportTagUserGroupClass> LicenseImportTagsUserGroups { get; set; }
        private IEnumerable<AccessManagerImportIpAddressClass> LicenseImportIPAddresses { get; set; }
        /// <summary>
        /// Get-only and created empty, so the GPIO lists are filled in place and are never
        /// replaced.
        /// </summary>
        private List<LicenseGPIOClass> LicenseGPIOInputs { get; } = new List<LicenseGPIOClass>();
        private List<LicenseGPIOClass> LicenseGPIOOutputs { get; } = new List<LicenseGPIOClass>();

        /// <summary>
        /// Log statistics and persons of the licence data: lines "LogDataStructure.LogStat.Date…" per day, shown for the last 7 days
        /// </summary>
        public bool LogLicenseDataCheckStatistic { get; set; }
        public bool LogLicenseDataCheckPersons { get; set; }
        /// <summary>
        /// Raw log lines kept privately, while the two bindable collections below carry the
        /// formatted entries the view shows.
        /// </summary>
        private List<string> Statistics { get; } = new List<string>();
        private List<string> Persons { get; } = new List<string>();
        public BindableCollection<string> LogStatisticList { get; } = new BindableCollection<string>();
        public BindableCollection<string> LogPersonList { get; } = new BindableCollection<string>();

        /// <summary>
        /// Counts the lines that contain the day in yyyy-MM-dd form and returns the short date, a
        /// colon and that count; a day found in three lines ends in ": 3".
        /// </summary>
        private static string AddStatistic(IEnumerable<string> lines, DateTime day) =>
            $"{day:d}: {lines.Count(c => c.Contains(day.ToString("yyyy-MM-dd")))}";

        /// <summary>
        /// Persons are counted per day just as statistics are.
        /// </summary>
        private static string AddPerson(IEnumerable<string> lines, DateTime day) => AddStatistic(lines, day);
    }
}
