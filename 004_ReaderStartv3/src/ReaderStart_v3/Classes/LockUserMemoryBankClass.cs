/*
 * Turns each user memory bank lock setting into one of five fixed, immutable instances. Each
 * combines the enum value, a resource-driven label and a tooltip left null for NoChange. Instances
 * come only from the private constructor, and LockUserMemoryBanks holds all five in a stable
 * order. Equality, hashing and the operators look at Value and ignore Key and ToolTip.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class LockUserMemoryBankClass
	{
		public string Key { get; }
		public EnumLockUserMemoryBank Value { get; }
		public string ToolTip { get; }

		private LockUserMemoryBankClass(EnumLockUserMemoryBank lockUserMemoryBank, string toolTip = null)
		{
			// Resolves the label with the member name as key in Resources.Culture and falls back
			// to that name, for example "Writeable", when the lookup returns null.
			Key = Resources.ResourceManager.GetString(lockUserMemoryBank.ToString(), Resources.Culture) ?? lockUserMemoryBank.ToString();
			Value = lockUserMemoryBank;
			ToolTip = toolTip;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static LockUserMemoryBankClass NoChange { get; } = new LockUserMemoryBankClass(EnumLockUserMemoryBank.NoChange);
		public static LockUserMemoryBankClass Writeable { get; } = new LockUserMemoryBankClass(EnumLockUserMemoryBank.Writeable, "Associated memory bank is writeable from either the open or secured states.");
		public static LockUserMemoryBankClass WriteablePermalock { get; } = new LockUserMemoryBankClass(EnumLockUserMemoryBank.WriteablePermalock, "Associated memory bank is permanently writeable from either the open or secured states and may never be locked.");
		public static LockUserMemoryBankClass WriteablePassword { get; } = new LockUserMemoryBankClass(EnumLockUserMemoryBank.WriteablePassword, "Associated memory bank is writeable from the secured state but not from the open state.");
		public static LockUserMemoryBankClass NotWriteablePermalock { get; } = new LockUserMemoryBankClass(EnumLockUserMemoryBank.NotWriteablePermalock, "Associated memory bank is not writeable from any state.");
		/// <summary>
		/// Static initializers run top to bottom, so this list only sees the instances because it
		/// comes after them.
		/// </summary>
		public static List<LockUserMemoryBankClass> LockUserMemoryBanks { get; } = new List<LockUserMemoryBankClass>
		{
			NoChange, Writeable, WriteablePermalock, WriteablePassword, NotWriteablePermalock
		};

		#region Operators

		private bool Equals(LockUserMemoryBankClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			return obj.GetType() == GetType() && Equals((LockUserMemoryBankClass)obj);
		}

		public override int GetHashCode()
		{
			// Writeable gives (int)0xC00 = 3072; equal values always give equal hashes.
			return (int)Value;
		}

		public static bool operator ==(LockUserMemoryBankClass left, LockUserMemoryBankClass right)
		{
			// object.Equals returns true for two nulls and false for a single null, so neither
			// side needs a null check.
			return Equals(left, right);
		}

		public static bool operator !=(LockUserMemoryBankClass left, LockUserMemoryBankClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators

		#region Enums

		public enum EnumLockUserMemoryBank : uint
		{
			NoChange = 0,
			Writeable = 0xC00,
			WriteablePermalock = 0xC01,
			WriteablePassword = 0xC02,
			NotWriteablePermalock = 0xC03
		}

		#endregion Enums
	}
}
