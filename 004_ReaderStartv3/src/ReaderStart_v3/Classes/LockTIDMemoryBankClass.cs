/*
 * Holds the lock settings for the TID memory bank as five shared instances. Each carries its enum
 * value, a display label taken from the resources and a tooltip, which NoChange does not have. No
 * other instances can be made, and LockTIDMemoryBanks presents the five in a fixed order.
 * Comparison uses Value only, so any two references to the same setting are equal.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class LockTIDMemoryBankClass
	{
		public string Key { get; }
		public EnumLockTIDMemoryBank Value { get; }
		public string ToolTip { get; }

		private LockTIDMemoryBankClass(EnumLockTIDMemoryBank lockTIDMemoryBank, string toolTip = null)
		{
			// If Resources has no string under the member name, GetString gives null and the name,
			// such as "NotWriteablePermalock", becomes the label.
			Key = Resources.ResourceManager.GetString(lockTIDMemoryBank.ToString(), Resources.Culture) ?? lockTIDMemoryBank.ToString();
			Value = lockTIDMemoryBank;
			ToolTip = toolTip;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static LockTIDMemoryBankClass NoChange { get; } = new LockTIDMemoryBankClass(EnumLockTIDMemoryBank.NoChange);
		public static LockTIDMemoryBankClass Writeable { get; } = new LockTIDMemoryBankClass(EnumLockTIDMemoryBank.Writeable, "Associated memory bank is writeable from either the open or secured states.");
		public static LockTIDMemoryBankClass WriteablePermalock { get; } = new LockTIDMemoryBankClass(EnumLockTIDMemoryBank.WriteablePermalock, "Associated memory bank is permanently writeable from either the open or secured states and may never be locked.");
		public static LockTIDMemoryBankClass WriteablePassword { get; } = new LockTIDMemoryBankClass(EnumLockTIDMemoryBank.WriteablePassword, "Associated memory bank is writeable from the secured state but not from the open state.");
		public static LockTIDMemoryBankClass NotWriteablePermalock { get; } = new LockTIDMemoryBankClass(EnumLockTIDMemoryBank.NotWriteablePermalock, "Associated memory bank is not writeable from any state.");
		/// <summary>
		/// Declared last because static initializers run in textual order; moved higher, it would
		/// collect nulls.
		/// </summary>
		public static List<LockTIDMemoryBankClass> LockTIDMemoryBanks { get; } = new List<LockTIDMemoryBankClass>
		{
			NoChange, Writeable, WriteablePermalock, WriteablePassword, NotWriteablePermalock
		};

		#region Operators

		private bool Equals(LockTIDMemoryBankClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// Checks the exact runtime type before casting, so the cast cannot fail.
			return obj.GetType() == GetType() && Equals((LockTIDMemoryBankClass)obj);
		}

		public override int GetHashCode()
		{
			// Example: WriteablePermalock hashes to (int)0x3004 = 12292.
			return (int)Value;
		}

		public static bool operator ==(LockTIDMemoryBankClass left, LockTIDMemoryBankClass right)
		{
			// Goes through object.Equals, which handles null on either side before calling the
			// override.
			return Equals(left, right);
		}

		public static bool operator !=(LockTIDMemoryBankClass left, LockTIDMemoryBankClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators

		#region Enums

		public enum EnumLockTIDMemoryBank : uint
		{
			NoChange = 0,
			Writeable = 0x3000,
			WriteablePermalock = 0x3004,
			WriteablePassword = 0x3008,
			NotWriteablePermalock = 0x300C
		}

		#endregion Enums
	}
}
