/*
 * Provides eight shared parameter-set items, numbered 0 to 7, each with a localized caption and an
 * IsActive flag that notifies bound views through Caliburn.Micro. The static instances are created
 * once and gathered in ParameterSets0To7. IsActive is state on those shared objects, so setting it
 * through any reference shows in every binding to that instance. Equality and hashing use only the
 * byte Value, so a separately built set with the same number matches the shared one.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
    public class ParameterSetClass : PropertyChangedBase
    {
        public static ParameterSetClass ParameterSet0 { get; } = new ParameterSetClass(0);
        public static ParameterSetClass ParameterSet1 { get; } = new ParameterSetClass(1);
        public static ParameterSetClass ParameterSet2 { get; } = new ParameterSetClass(2);
        public static ParameterSetClass ParameterSet3 { get; } = new ParameterSetClass(3);
        public static ParameterSetClass ParameterSet4 { get; } = new ParameterSetClass(4);
        public static ParameterSetClass ParameterSet5 { get; } = new ParameterSetClass(5);
        public static ParameterSetClass ParameterSet6 { get; } = new ParameterSetClass(6);
        public static ParameterSetClass ParameterSet7 { get; } = new ParameterSetClass(7);
        /// <summary>
        /// Static property initializers run in textual order, so this list has to stay below the
        /// eight instances; placed above them, it would be filled with nulls.
        /// </summary>
        public static List<ParameterSetClass> ParameterSets0To7 { get; } = new List<ParameterSetClass>
                                                                                {
                                                                                    ParameterSet0,
                                                                                    ParameterSet1,
                                                                                    ParameterSet2,
                                                                                    ParameterSet3,
                                                                                    ParameterSet4,
                                                                                    ParameterSet5,
                                                                                    ParameterSet6,
                                                                                    ParameterSet7
                                                                                };

        /// <summary>
        /// This constructor is internal, so other code in the assembly can create more sets. The
        /// byte argument is not range-checked, so numbers above 7 are accepted.
        /// </summary>
        internal ParameterSetClass(byte parameterSet)
        {
            // The caption is the ParameterSet resource text, a space and the number; for set 3 it
            // is that text followed by " 3".
            Key = string.Format("{0} {1}", Properties.Resources.ParameterSet, parameterSet);
            Value = parameterSet;
        }

        public string Key { get; }

        public byte Value { get; }

        private bool _isActive;
        public bool IsActive
        {
            get => _isActive;

            set
            {
                // Notifies only on a real change, so assigning the same value again does not
                // refresh bindings.
                if (_isActive != value)
                {
                    _isActive = value;
                    NotifyOfPropertyChange(nameof(IsActive));
                }
            }
        }

        private bool Equals(ParameterSetClass other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // A derived type never compares equal, because the exact runtime types must match
            // before the values are compared.
            return obj.GetType() == GetType() && Equals((ParameterSetClass)obj);
        }

        public override int GetHashCode()
        {
            // The byte widens to int, so each Value from 0 to 255 gets its own hash code,
            // consistent with Equals.
            return Value;
        }

        public static bool operator ==(ParameterSetClass left, ParameterSetClass right)
        {
            // The static object.Equals handles nulls: it returns true when both sides are null and
            // false when only one is.
            return Equals(left, right);
        }

        public static bool operator !=(ParameterSetClass left, ParameterSetClass right)
        {
            return !Equals(left, right);
        }
    }
}
