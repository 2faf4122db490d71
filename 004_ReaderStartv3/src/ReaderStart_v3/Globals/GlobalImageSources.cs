/*
 * Builds each application picture from a pack URI into the "ReaderStart v3" assembly's Images
 * folder and returns that same BitmapImage on every get. All eight properties load
 * Images/Blank.png.
 */
using System;
using System.Windows.Media.Imaging;

namespace ReaderStartV3.Globals
{
    /// <summary>
    /// Pictures of the reader applications. The art is missing: each is the blank placeholder Images/Blank.png.
    /// </summary>
    internal static class GlobalImageSources
    {
        private static BitmapImage Image(string name) => new BitmapImage(new Uri($"pack://application:,,,/ReaderStart v3;component/Images/{name}.png"));

        /// <summary>
        /// These initializers run together with the static class, so the first use of any one
        /// property builds all eight images.
        /// </summary>
        public static BitmapImage ConveyorGT2 { get; } = Image("Blank");
        public static BitmapImage ConveyorLE2 { get; } = Image("Blank");
        public static BitmapImage Gate { get; } = Image("Blank");
        public static BitmapImage VehicleBarrierIdentification { get; } = Image("Blank");
        public static BitmapImage VehicleIdentification { get; } = Image("Blank");
        public static BitmapImage ShelfApplication { get; } = Image("Blank");
        public static BitmapImage PlaceMonitoring { get; } = Image("Blank");
        public static BitmapImage PeopleIdentification { get; } = Image("Blank");
    }
}
