/*
 * Holds one GPIO card's description, number, input and output lists and a faulty flag as read-only
 * values that are set once by a constructor.
 */
using System.Collections.Generic;
using ReaderStartV3.Interfaces;

namespace ReaderStartV3.Classes
{
    public class AccessManagerGPIOCardClass
    {
        public string Description { get; }
        public int CardNumber { get; }
        public List<IKeyValue> Inputs { get; }
        public List<IKeyValue> Outputs { get; }
        public bool Faulty { get; }

        public AccessManagerGPIOCardClass(string description, int cardNumber, List<IKeyValue> inputs, List<IKeyValue> outputs, bool faulty = false)
        {
            Description = description;
            CardNumber = cardNumber;
            Inputs = inputs;
            Outputs = outputs;
            Faulty = faulty;
        }

        /// <summary>
        /// Builds a card without an outputs list, so Outputs is left null and Faulty is false.
        /// </summary>
        public AccessManagerGPIOCardClass(string description, int cardNumber, List<IKeyValue> inputs) : this(description, cardNumber, inputs, null)
        { }
    }
}
