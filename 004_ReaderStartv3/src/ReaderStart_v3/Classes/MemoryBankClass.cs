/*
 * Represents the four memory banks as shared instances, each pairing an EnumMemoryBank value with
 * a label from the resources. MemoryBanks lists all four in enum order, while
 * MemoryBanksWithoutRFU leaves out MemoryBankRFU. Equality and hashing rest on Value alone.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	public class MemoryBankClass
	{
		public string Key { get; }
		public EnumMemoryBank Value { get; }

		private MemoryBankClass(EnumMemoryBank memoryBank)
		{
			// Unlike the lock classes there is no fallback here: a missing resource entry leaves
			// Key null.
			Key = Resources.ResourceManager.GetString(memoryBank.ToString(), Resources.Culture);
			Value = memoryBank;
		}

		public static MemoryBankClass MemoryBankRFU { get; } = new MemoryBankClass(EnumMemoryBank.MemoryBankRFU);
		public static MemoryBankClass MemoryBankEPC { get; } = new MemoryBankClass(EnumMemoryBank.MemoryBankEPC);
		public static MemoryBankClass MemoryBankTID { get; } = new MemoryBankClass(EnumMemoryBank.MemoryBankTID);
		public static MemoryBankClass MemoryBankUser { get; } = new MemoryBankClass(EnumMemoryBank.MemoryBankUser);
		public static List<MemoryBankClass> MemoryBanks { get; } = new List<MemoryBankClass>
		{
			MemoryBankRFU, MemoryBankEPC, MemoryBankTID, MemoryBankUser
		};
		/// <summary>
		/// Holds the same instances as MemoryBanks, so references and equality agree between the
		/// two lists.
		/// </summary>
		public static List<MemoryBankClass> MemoryBanksWithoutRFU { get; } = new List<MemoryBankClass>
		{
			MemoryBankEPC, MemoryBankTID, MemoryBankUser
		};

		#region Operators

		private bool Equals(MemoryBankClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			return obj.GetType() == GetType() && Equals((MemoryBankClass)obj);
		}

		public override int GetHashCode()
		{
			// The byte values 0 to 3 become hashes 0 to 3.
			return (int)Value;
		}

		public static bool operator ==(MemoryBankClass left, MemoryBankClass right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MemoryBankClass left, MemoryBankClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators
	}

	public enum EnumMemoryBank : byte
	{
		MemoryBankRFU = 0,
		MemoryBankEPC = 1,
		MemoryBankTID = 2,
		MemoryBankUser = 3
	}
}
