/*
 * Models the lock settings for the kill password location as five immutable shared instances. Each
 * bundles the enum value, a label fetched from the resources and an optional tooltip that NoChange
 * leaves null. Because the constructor is private, LockKillPasswords, listing the instances in a
 * set order, covers every one that exists. Equals, GetHashCode and both operators compare only
 * Value.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class LockKillPasswordClass
	{
		public string Key { get; }
		public EnumLockKillPassword Value { get; }
		public string ToolTip { get; }

		private LockKillPasswordClass(EnumLockKillPassword lockKillPassword, string toolTip = null)
		{
			// Uses the enum member name as resource key for Resources.Culture and, if the lookup
			// gives null, shows that name, such as "NotAccessiblePermalock", directly.
			Key = Resources.ResourceManager.GetString(lockKillPassword.ToString(), Resources.Culture) ?? lockKillPassword.ToString();
			Value = lockKillPassword;
			ToolTip = toolTip;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static LockKillPasswordClass NoChange { get; } = new LockKillPasswordClass(EnumLockKillPassword.NoChange);
		public static LockKillPasswordClass Accessible { get; } = new LockKillPasswordClass(EnumLockKillPassword.Accessible, "Associated password location is readable and writeable from either the open or secured states.");
		public static LockKillPasswordClass AccessiblePermalock { get; } = new LockKillPasswordClass(EnumLockKillPassword.AccessiblePermalock, "Associated password location is permanently readable and writeable from either the open or secured states and may never be locked.");
		public static LockKillPasswordClass AccessiblePassword { get; } = new LockKillPasswordClass(EnumLockKillPassword.AccessiblePassword, "Associated password location is readable and writeable from the secured state but not from the open state.");
		public static LockKillPasswordClass NotAccessiblePermalock { get; } = new LockKillPasswordClass(EnumLockKillPassword.NotAccessiblePermalock, "Associated password location is not readable or writeable from any state.");
		/// <summary>
		/// Must follow the five properties; otherwise static initialization in source order would
		/// put nulls in it.
		/// </summary>
		public static List<LockKillPasswordClass> LockKillPasswords { get; } = new List<LockKillPasswordClass>
		{
			NoChange, Accessible, AccessiblePermalock, AccessiblePassword, NotAccessiblePermalock
		};

		#region Operators

		private bool Equals(LockKillPasswordClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			return obj.GetType() == GetType() && Equals((LockKillPasswordClass)obj);
		}

		public override int GetHashCode()
		{
			// The uint value fits in an int here; AccessiblePermalock hashes to (int)0xC0100 =
			// 786688.
			return (int)Value;
		}

		public static bool operator ==(LockKillPasswordClass left, LockKillPasswordClass right)
		{
			// Null-tolerant through object.Equals: null == null is true, and null against any
			// instance is false.
			return Equals(left, right);
		}

		public static bool operator !=(LockKillPasswordClass left, LockKillPasswordClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators

		#region Enums

		public enum EnumLockKillPassword : uint
		{
			/// <summary>
			/// Zero, so the default value of this enum is NoChange.
			/// </summary>
			NoChange = 0,
			Accessible = 0xC0000,
			AccessiblePermalock = 0xC0100,
			AccessiblePassword = 0xC0200,
			NotAccessiblePermalock = 0xC0300
		}

		#endregion Enums
	}
}
