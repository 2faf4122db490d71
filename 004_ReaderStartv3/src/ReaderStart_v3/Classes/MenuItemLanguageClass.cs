/*
 * Describes one language entry of a menu: the label and LCID come from the wrapped CultureInfo,
 * and IsChecked raises a change notification through Caliburn.Micro's PropertyChangedBase.
 */
using System.Globalization;
using Caliburn.Micro;

namespace ReaderStartV3.Classes
{
	public class MenuItemLanguageClass : PropertyChangedBase
	{
		#region Properties
		public int LCID => _culture.LCID;
		/// <summary>
		/// A specific culture shows its parent's native name, so de-DE and de both read "Deutsch".
		/// </summary>
		public string Header => _culture.IsNeutralCulture ? _culture.NativeName : _culture.Parent.NativeName;
		public bool IsChecked
		{
			get => _isChecked;
			set
			{
				// Returning early on an unchanged value means listeners are notified only on real
				// changes.
				if (_isChecked == value)
					return;

				_isChecked = value;
				NotifyOfPropertyChange(nameof(IsChecked));
			}
		}
		#endregion Properties

		private readonly CultureInfo _culture;
		private bool _isChecked;

		public MenuItemLanguageClass(CultureInfo culture)
		{
			_culture = culture;
		}

		#region Operators

		private bool Equals(MenuItemLanguageClass other)
		{
			// Two items are equal when their cultures are equal per CultureInfo.Equals, whatever
			// IsChecked says.
			return Equals(_culture, other._culture);
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			return obj.GetType() == GetType() && Equals((MenuItemLanguageClass)obj);
		}

		public override int GetHashCode()
		{
			return _culture.GetHashCode();
		}

		public static bool operator ==(MenuItemLanguageClass left, MenuItemLanguageClass right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MenuItemLanguageClass left, MenuItemLanguageClass right)
		{
			return !Equals(left, right);
		}

		#endregion Operators
	}
}
