/*
 * Represents each lock setting for the access password location as one of five fixed instances.
 * Each instance pairs the enum value with a display label from the resources and, except for
 * NoChange, a tooltip. The private constructor keeps these static instances the only ones, and
 * LockAccessPasswords gathers them in a fixed order. Equality and hashing depend on Value alone.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using ReaderStartV3.Properties;

namespace ReaderStartV3.Classes
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class LockAccessPasswordClass
	{
		public string Key { get; }
		public EnumLockAccessPassword Value { get; }
		public string ToolTip { get; }

		private LockAccessPasswordClass(EnumLockAccessPassword lockAccessPassword, string toolTip = null)
		{
			// Looks the label up by the member name in Resources.Culture; GetString returns null
			// when no entry exists, and the name itself, such as "AccessiblePermalock", is then
			// used.
			Key = Resources.ResourceManager.GetString(lockAccessPassword.ToString(), Resources.Culture) ?? lockAccessPassword.ToString();
			Value = lockAccessPassword;
			ToolTip = toolTip;
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
		public static LockAccessPasswordClass NoChange { get; } = new LockAccessPasswordClass(EnumLockAccessPassword.NoChange);
		public static LockAccessPasswordClass Accessible { get; } = new LockAccessPasswordClass(EnumLockAccessPassword.Accessible, "Associated password location is readable and writeable from either the open or secured states.");
		public static LockAccessPasswordClass AccessiblePermalock { get; } = new LockAccessPasswordClass(EnumLockAccessPassword.AccessiblePermalock, "Associated password location is permanently readable and writeable from either the open or secured states and may never be locked.");
		public static LockAccessPasswordClass AccessiblePassword { get; } = new LockAccessPasswordClass(EnumLockAccessPassword.AccessiblePassword, "Associated password location is readable and writeable from the secured state but not from the open state.");
		public static LockAccessPasswordClass NotAccessiblePermalock { get; } = new LockAccessPasswordClass(EnumLockAccessPassword.NotAccessiblePermalock, "Associated password location is not readable or writeable from any state.");
		/// <summary>
		/// Static initializers run in source order, so this list must stay below the five
		/// properties or it would hold nulls.
		/// </summary>
		public static List<LockAccessPasswordClass> LockAccessPasswords { get; } = new List<LockAccessPasswordClass>
		{
			NoChange, Accessible, AccessiblePermalock, AccessiblePassword, NotAccessiblePermalock
		};

		#region Operators

		private bool Equals(LockAccessPasswordClass other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			return obj.GetType() == GetType() && Equals((LockAccessPasswordClass)obj);
		}

		public override int GetHashCode()
		{
			// Consistent with Equals, since equal values hash alike; Accessible, for example,
			// gives (int)0x30000 = 196608.
			return (int)Value;
		}

		public static bool operator ==(LockAccessPasswordClass left, LockAccessPasswordClass right)
		{
			// The static object.Equals yields true for two nulls, false if only one side is null,
			// and otherwise calls the override above.
			return Equals(left, right);
		}

		public static bool operator !=(LockAccessPasswordClass left, LockAccessPasswordClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators

		#region Enums

		public enum EnumLockAccessPassword : uint
		{
			NoChange = 0,
			Accessible = 0x30000,
			AccessiblePermalock = 0x30040,
			AccessiblePassword = 0x30080,
			NotAccessiblePermalock = 0x300C0
		}

		#endregion Enums
	}
}
