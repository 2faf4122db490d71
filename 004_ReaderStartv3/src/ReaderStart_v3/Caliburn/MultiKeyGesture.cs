using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// A key gesture of one or more key sequences, e.g. "Ctrl+K,Ctrl+C" (see MultiKeyGestureConverter)
    /// </summary>
    public class MultiKeyGesture
    {
        public IList<KeySequence> KeySequences { get; }

        public MultiKeyGesture(IEnumerable<KeySequence> keySequences)
        {
            KeySequences = keySequences.ToList();
        }
    }

    /// <summary>
    /// The keys pressed together with the modifiers in one step of a MultiKeyGesture
    /// </summary>
    public class KeySequence
    {
        public ModifierKeys Modifiers { get; }
        public IList<Key> Keys { get; }

        public KeySequence(ModifierKeys modifiers, IEnumerable<Key> keys)
        {
            Modifiers = modifiers;
            Keys = keys.ToList();
        }
    }
}
