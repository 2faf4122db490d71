/*
 * Lists the sixteen Q values as keyed items for selection, each paired with its number as display
 * text.
 */
using System.Collections.Generic;
using System.Linq;

namespace ReaderStartV3.Classes
{
    /// <summary>Q with which the reader starts an inventory round (the round has 2^Q slots).</summary>
    public enum EnumInitialQ : byte
    {
        InitialQ0, InitialQ1, InitialQ2, InitialQ3, InitialQ4, InitialQ5, InitialQ6, InitialQ7,
        InitialQ8, InitialQ9, InitialQ10, InitialQ11, InitialQ12, InitialQ13, InitialQ14, InitialQ15
    }

    public class InitialQClass
    {
        public string Key { get; }
        public EnumInitialQ Value { get; }

        public InitialQClass(EnumInitialQ value, string key)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Casting 0 to 15 relies on the enum running from InitialQ0 without gaps, so InitialQ5
        /// gets the key 5.
        /// </summary>
        public static List<InitialQClass> InitialQs { get; } = Enumerable.Range(0, 16).Select(c => new InitialQClass((EnumInitialQ)c, c.ToString())).ToList();
    }
}
