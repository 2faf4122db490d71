/*
 * Gives each EPC memory bank lock setting a single shared instance holding the enum value, a
 * display label read from the resources and, for every setting but NoChange, a tooltip. Callers
 * cannot construct more instances, so the five statics make up the whole set, and
 * LockEPCMemoryBanks keeps them in a fixed order. Two instances count as equal exactly when their
 * Value matches.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class LockEPCMemoryBankClass
	{
		public string Key { get; }
		public EnumLockEPCMemoryBank Value { get; }
		public string ToolTip { get; }

		private LockEPCMemoryBankClass(EnumLockEPCMemoryBank lockEPCMemoryBank, string toolTip = null)
		{
			// A missing resource entry makes GetString return null, so the label falls back to the
			// enum name, for example "WriteablePassword".
			Key = Resources.ResourceManager.GetString(lockEPCMemoryBank.ToString(), Resources.Culture) ?? lockEPCMemoryBank.ToString();
			Value = lockEPCMemoryBank;
			ToolTip = toolTip;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static LockEPCMemoryBankClass NoChange { get; } = new LockEPCMemoryBankClass(EnumLockEPCMemoryBank.NoChange);
		public static LockEPCMemoryBankClass Writeable { get; } = new LockEPCMemoryBankClass(EnumLockEPCMemoryBank.Writeable, "Associated memory bank is writeable from either the open or secured states.");
		public static LockEPCMemoryBankClass WriteablePermalock { get; } = new LockEPCMemoryBankClass(EnumLockEPCMemoryBank.WriteablePermalock, "Associated memory bank is permanently writeable from either the open or secured states and may never be locked.");
		public static LockEPCMemoryBankClass WriteablePassword { get; } = new LockEPCMemoryBankClass(EnumLockEPCMemoryBank.WriteablePassword, "Associated memory bank is writeable from the secured state but not from the open state.");
		public static LockEPCMemoryBankClass NotWriteablePermalock { get; } = new LockEPCMemoryBankClass(EnumLockEPCMemoryBank.NotWriteablePermalock, "Associated memory bank is not writeable from any state.");
		/// <summary>
		/// Kept after the properties it lists, because static initializers run top to bottom.
		/// </summary>
		public static List<LockEPCMemoryBankClass> LockEPCMemoryBanks { get; } = new List<LockEPCMemoryBankClass>
		{
			NoChange, Writeable, WriteablePermalock, WriteablePassword, NotWriteablePermalock
		};

		#region Operators

		private bool Equals(LockEPCMemoryBankClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// Requires the exact runtime type, not just an assignable one, before comparing
			// values.
			return obj.GetType() == GetType() && Equals((LockEPCMemoryBankClass)obj);
		}

		public override int GetHashCode()
		{
			// For Writeable this is (int)0xC000 = 49152.
			return (int)Value;
		}

		public static bool operator ==(LockEPCMemoryBankClass left, LockEPCMemoryBankClass right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(LockEPCMemoryBankClass left, LockEPCMemoryBankClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators

		#region Enums

		public enum EnumLockEPCMemoryBank : uint
		{
			/// <summary>
			/// As the enum's zero value, NoChange is also what a default-initialized field of this
			/// type holds.
			/// </summary>
			NoChange = 0,
			Writeable = 0xC000,
			WriteablePermalock = 0xC010,
			WriteablePassword = 0xC020,
			NotWriteablePermalock = 0xC030
		}

		#endregion Enums
	}
}
