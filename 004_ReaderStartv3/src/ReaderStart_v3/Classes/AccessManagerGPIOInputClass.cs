/*
 * Holds one GPIO input as a key and a number that cannot change after construction, plus whether
 * it is faulty.
 */
using ReaderStartV3.Interfaces;

namespace ReaderStartV3.Classes
{
    public class AccessManagerGPIOInputClass : IKeyValue
    {
        public string Key { get; }
        public int Value { get; }
        public bool Faulty { get; }

        public AccessManagerGPIOInputClass(string key, int value, bool faulty)
        {
            Key = key;
            Value = value;
            Faulty = faulty;
        }
    }
}
