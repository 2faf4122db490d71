/*
 * Decides once, then caches, whether there is no current Application or only the base Application
 * type, and treats that as design mode.
 */
using System.Windows;

namespace ReaderStartV3.Helper
{
    public static class IsInDesignModeCheck
    {
        private static bool? _isInDesignMode;

        public static bool IsInDesignModeStatic
        {
            get
            {
                if (_isInDesignMode == null)
                {
                    _isInDesignMode = ((Application.Current == null) || (Application.Current.GetType() == typeof(Application)));
                }
                return _isInDesignMode.Value;
            }
        }
    }
}
