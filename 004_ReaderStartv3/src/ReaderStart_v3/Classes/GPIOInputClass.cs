/*
 * Holds one reader input's settings for binding, with change notification from Caliburn's
 * PropertyChangedBase, and the configuration IDs under which its debounce time and inversion are
 * stored.
 */
using Caliburn.Micro;
using ReaderStartV3.Properties;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>A digital input of the reader (numbered from 0) with the configuration IDs of its settings.</summary>
    public class GPIOInputClass : PropertyChangedBase
    {
        public GPIOInputClass(int number, tConfigId configIdDebounceTime, tConfigId configIdLogicalInputInvert)
        {
            Number = number;
            // The label counts from 1, so input 0 reads as Input 1. The literal word is the
            // fallback when no resource exists.
            Description = $"{Resources.ResourceManager.GetString("Input", Resources.Culture) ?? "Input"} {number + 1}";
            ConfigIdDebounceTime = configIdDebounceTime;
            ConfigIdLogicalInputInvert = configIdLogicalInputInvert;
        }

        public int Number { get; }
        public string Description { get; }
        /// <summary>
        /// These are nullable, yet the constructor always assigns them and they have no setter, so
        /// they are never null for objects made here.
        /// </summary>
        public tConfigId? ConfigIdDebounceTime { get; }
        public tConfigId? ConfigIdLogicalInputInvert { get; }

        private ushort? _debounceTime;
        public ushort? DebounceTime { get => _debounceTime; set => Set(ref _debounceTime, value); }

        private bool _logicalInputInvert;
        public bool LogicalInputInvert { get => _logicalInputInvert; set => Set(ref _logicalInputInvert, value); }

        private bool? _signalHigh;
        /// <summary>Last read signal level; null when unknown.</summary>
        public bool? SignalHigh { get => _signalHigh; set => Set(ref _signalHigh, value); }
    }
}
