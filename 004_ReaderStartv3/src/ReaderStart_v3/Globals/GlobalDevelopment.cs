/*
 * Supplies two fixed flags: DevelopmentTrue always returns false, and DevelopmentFalse, as its
 * negation, always returns true.
 */
namespace ReaderStartV3.Globals
{
    public static class GlobalDevelopment
    {
        public static bool DevelopmentTrue
        {
            get
            {
                return false;
            }
        }

        public static bool DevelopmentFalse
        {
            get
            {
                return !DevelopmentTrue;
            }
        }
    }
}
