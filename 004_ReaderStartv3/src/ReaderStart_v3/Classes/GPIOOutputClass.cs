/*
 * Holds one reader output's editable settings and the configuration IDs under which each setting
 * is stored. Each selection pairs a list property with a chosen item: Functions with Function,
 * FirstAntennaPorts with FirstAntennaPort, and LastAntennaPorts with LastAntennaPort. The nested
 * Default class hands out new list copies built from shared static lists, so one output's list can
 * grow without changing other outputs or the shared source.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using RRU4DotNet;

namespace ReaderStartV3.Classes
{
    /// <summary>A digital output of the reader (numbered from 0) with the configuration IDs of its settings.</summary>
    public class GPIOOutputClass : PropertyChangedBase
    {
        /// <summary>
        /// The parameter order differs from the property order below. All the parameters are
        /// tConfigId, so callers must keep this sequence, because a swapped argument would still
        /// compile.
        /// </summary>
        public GPIOOutputClass(int number, tConfigId configIdLogicalOutputInvert, tConfigId configIdFirstAntennaPort, tConfigId configIdFunction,
            tConfigId configIdTimeToSwitchOff, tConfigId configIdLastAntennaPort)
        {
            Number = number;
            ConfigIdLogicalOutputInvert = configIdLogicalOutputInvert;
            ConfigIdFirstAntennaPort = configIdFirstAntennaPort;
            ConfigIdFunction = configIdFunction;
            ConfigIdTimeToSwitchOff = configIdTimeToSwitchOff;
            ConfigIdLastAntennaPort = configIdLastAntennaPort;
        }

        /// <summary>Fresh selection lists for an output; values the reader reports beyond them are added to the output's own list.</summary>
        public static class Default
        {
            /// <summary>
            /// This is a getter, not a stored list: each read builds a new List that copies
            /// OutputFunctions, so adding to the result leaves the static source untouched.
            /// </summary>
            public static List<OutputFunctionClass> Functions => new List<OutputFunctionClass>(OutputFunctionClass.OutputFunctions);
            public static List<AntennaPortClass> FirstAntennaPorts => new List<AntennaPortClass>(AntennaPortClass.AntennaPorts1To4);
            /// <summary>
            /// The first and last ports copy the same four-port source, yet they stay separate
            /// lists.
            /// </summary>
            public static List<AntennaPortClass> LastAntennaPorts => new List<AntennaPortClass>(AntennaPortClass.AntennaPorts1To4);
        }

        public int Number { get; }
        public tConfigId? ConfigIdFunction { get; }
        public tConfigId? ConfigIdFirstAntennaPort { get; }
        public tConfigId? ConfigIdLastAntennaPort { get; }
        public tConfigId? ConfigIdLogicalOutputInvert { get; }
        public tConfigId? ConfigIdTimeToSwitchOff { get; }

        private List<OutputFunctionClass> _functions;
        /// <summary>
        /// Starts null. Caliburn's Set notifies bound views only when the new value differs from
        /// the current one.
        /// </summary>
        public List<OutputFunctionClass> Functions { get => _functions; set => Set(ref _functions, value); }

        private OutputFunctionClass _function;
        public OutputFunctionClass Function { get => _function; set => Set(ref _function, value); }

        private List<AntennaPortClass> _firstAntennaPorts;
        public List<AntennaPortClass> FirstAntennaPorts { get => _firstAntennaPorts; set => Set(ref _firstAntennaPorts, value); }

        private AntennaPortClass _firstAntennaPort;
        public AntennaPortClass FirstAntennaPort { get => _firstAntennaPort; set => Set(ref _firstAntennaPort, value); }

        private List<AntennaPortClass> _lastAntennaPorts;
        public List<AntennaPortClass> LastAntennaPorts { get => _lastAntennaPorts; set => Set(ref _lastAntennaPorts, value); }

        private AntennaPortClass _lastAntennaPort;
        public AntennaPortClass LastAntennaPort { get => _lastAntennaPort; set => Set(ref _lastAntennaPort, value); }

        private bool _logicalOutputInvert;
        public bool LogicalOutputInvert { get => _logicalOutputInvert; set => Set(ref _logicalOutputInvert, value); }

        private ushort? _timeToSwitchOff;
        public ushort? TimeToSwitchOff { get => _timeToSwitchOff; set => Set(ref _timeToSwitchOff, value); }
    }
}
