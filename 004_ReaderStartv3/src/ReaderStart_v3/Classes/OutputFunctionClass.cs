/*
 * Wraps each output function as a shared instance pairing an EnumOutputFunction value with a
 * display label, and OutputFunctions lists all eleven in enum order. The private constructor reads
 * the label from the resources, while a public constructor accepts any label, so further instances
 * can exist. Equality and hashing ignore Key, so such an instance matches the static one with the
 * same Value. The class is marked serializable and shows its Value in the debugger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[Serializable]
	[DebuggerDisplay("{" + nameof(Value) + "}")]
	public class OutputFunctionClass
	{
		public string Key { get; }
		public EnumOutputFunction Value { get; }

		private OutputFunctionClass(EnumOutputFunction value)
		{
			// No fallback: when the resources hold no string under the member name, Key stays
			// null.
			Key = Resources.ResourceManager.GetString(value.ToString(), Resources.Culture);
			Value = value;
		}

		/// <summary>
		/// Example: new OutputFunctionClass("Blink", EnumOutputFunction.OutputFunctionFrequency2Hz)
		/// == OutputFunctionFrequency2Hz is true, because only Value is compared.
		/// </summary>
		public OutputFunctionClass(string key, EnumOutputFunction value)
		{
			Key = key;
			Value = value;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static OutputFunctionClass OutputFunctionOff { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionOff);
		public static OutputFunctionClass OutputFunctionOn { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionOn);
		public static OutputFunctionClass OutputFunctionFrequency1Hz { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionFrequency1Hz);
		public static OutputFunctionClass OutputFunctionFrequency2Hz { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionFrequency2Hz);
		public static OutputFunctionClass OutputFunctionFrequency4Hz { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionFrequency4Hz);
		public static OutputFunctionClass OutputFunctionFrequency8Hz { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionFrequency8Hz);
		public static OutputFunctionClass OutputFunctionRFOn { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionRFOn);
		public static OutputFunctionClass OutputFunctionAntennaError { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionAntennaError);
		public static OutputFunctionClass OutputFunctionTagFound { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionTagFound);
		public static OutputFunctionClass OutputFunctionTagOperationSuccess { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionTagOperationSuccess);
		public static OutputFunctionClass OutputFunctionProtocolAccess { get; } = new OutputFunctionClass(EnumOutputFunction.OutputFunctionProtocolAccess);
		/// <summary>
		/// Kept below the eleven properties, since static initializers run in order and an earlier
		/// list would contain nulls.
		/// </summary>
		public static List<OutputFunctionClass> OutputFunctions { get; } = new List<OutputFunctionClass>
		{
			OutputFunctionOff,
			OutputFunctionOn,
			OutputFunctionFrequency1Hz,
			OutputFunctionFrequency2Hz,
			OutputFunctionFrequency4Hz,
			OutputFunctionFrequency8Hz,
			OutputFunctionRFOn,
			OutputFunctionAntennaError,
			OutputFunctionTagFound,
			OutputFunctionTagOperationSuccess,
			OutputFunctionProtocolAccess
		};

		#region Operators

		private bool Equals(OutputFunctionClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// An exact type match is required, so an instance of a derived type never equals one
			// of this type.
			return obj.GetType() == GetType() && Equals((OutputFunctionClass)obj);
		}

		public override int GetHashCode()
		{
			// Values 0 to 10 hash to themselves, matching Equals.
			return (int)Value;
		}

		public static bool operator ==(OutputFunctionClass left, OutputFunctionClass right)
		{
			// Delegates to object.Equals, which returns true for two nulls and false when only one
			// side is null.
			return Equals(left, right);
		}

		public static bool operator !=(OutputFunctionClass left, OutputFunctionClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators


		public enum EnumOutputFunction : byte
		{
			/// <summary>
			/// Zero, so a default EnumOutputFunction is OutputFunctionOff.
			/// </summary>
			OutputFunctionOff = 0,
			OutputFunctionOn = 1,
			OutputFunctionFrequency1Hz = 2,
			OutputFunctionFrequency2Hz = 3,
			OutputFunctionFrequency4Hz = 4,
			OutputFunctionFrequency8Hz = 5,
			OutputFunctionRFOn = 6,
			OutputFunctionAntennaError = 7,
			OutputFunctionTagFound = 8,
			OutputFunctionTagOperationSuccess = 9,
			OutputFunctionProtocolAccess = 10
		}
	}
}
