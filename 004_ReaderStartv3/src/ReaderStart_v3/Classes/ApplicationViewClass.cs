/*
 * Fixed catalogue of eight application scenarios for selection in the UI, each pairing an
 * EnumApplicationType with a localized description, a localized properties text and an image from
 * GlobalImageSources. The private constructor limits instances to the static ones below, and
 * ApplicationViews collects them in display order. All instance properties are get-only, so
 * although the class derives from PropertyChangedBase, nothing here changes after construction.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using ReaderStartV3.Properties;
using Caliburn.Micro;
using ReaderStartV3.Globals;

namespace ReaderStartV3.Classes
{
    public class ApplicationViewClass : PropertyChangedBase
    {
        #region Private Constructors

        /// <summary>
        /// Private, so only the eight static views exist and callers can compare them by reference
        /// or by ApplicationType.
        /// </summary>
        private ApplicationViewClass(EnumApplicationType applicationType, string description, string properties, BitmapImage image)
        {
            ApplicationType = applicationType;
            Description = description;
            Properties = properties;
            Image = image;
        }

        #endregion Private Constructors

        #region Public Properties

        /// <summary>
        /// Resource strings are written as Resources.X through the using directive; inside this
        /// class the simple name Properties binds to the string member below, so
        /// Properties.Resources.X would not compile.
        /// </summary>
        public static ApplicationViewClass ApplicationViewConveyorGreaterThan2Mps { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationConveyorGreaterThan2Mps,
                                     Resources.ConveyorGt2Mps,
                                     Resources.PropertiesApplicationConveyorGt2Mps,
                                     GlobalImageSources.ConveyorGT2);

        /// <summary>
        /// Same shape as the entry above: enum value, localized description, localized properties
        /// text and shared image.
        /// </summary>
        public static ApplicationViewClass ApplicationViewConveyorLessOrEqual2Mps { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationConveyorLessOrEqual2Mps,
                                     Resources.ConveyorLe2Mps,
                                     Resources.PropertiesApplicationConveyorLe2Mps,
                                     GlobalImageSources.ConveyorLE2);

        /// <summary>
        /// The image comes from GlobalImageSources, whose static members are initialized before
        /// first use, so the BitmapImage exists by the time this view is built.
        /// </summary>
        public static ApplicationViewClass ApplicationViewGate { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationGate,
                                     Resources.Gate,
                                     Resources.PropertiesApplicationGate,
                                     GlobalImageSources.Gate);

        public static ApplicationViewClass ApplicationViewVehicleBarrierIdentification { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationVehicleBarrierIdentification,
                                     Resources.VehicleBarrierIdentification,
                                     Resources.PropertiesApplicationVehicleBarrierIdentification,
                                     GlobalImageSources.VehicleBarrierIdentification);

        public static ApplicationViewClass ApplicationViewVehicleIdentification { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationVehicleIdentification,
                                     Resources.VehicleIdentification,
                                     Resources.PropertiesApplicationVehicleIdentification,
                                     GlobalImageSources.VehicleIdentification);

        /// <summary>
        /// Description and properties texts are read from resources once, when the class
        /// initializes, so later UI language changes do not update these strings.
        /// </summary>
        public static ApplicationViewClass ApplicationViewShelfApplication { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationShelfApplication,
                                     Resources.ShelfApplication,
                                     Resources.PropertiesApplicationShelfApplication,
                                     GlobalImageSources.ShelfApplication);

        public static ApplicationViewClass ApplicationViewPlaceMonitoring { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationPlaceMonitoring,
                                     Resources.PlaceMonitoring,
                                     Resources.PropertiesApplicationPlaceMonitoring,
                                     GlobalImageSources.PlaceMonitoring);

        public static ApplicationViewClass ApplicationViewPeopleIdentification { get; } =
            new ApplicationViewClass(EnumApplicationType.ApplicationPeopleIdentification,
                                     Resources.PeopleIdentification,
                                     Resources.PropertiesApplicationPeopleIdentification,
                                     GlobalImageSources.PeopleIdentification);

        /// <summary>
        /// A Collection whose order fixes the display order; it must stay below the eight views
        /// because static initializers run in textual order.
        /// </summary>
        public static Collection<ApplicationViewClass> ApplicationViews { get; } = new Collection<ApplicationViewClass>
        {
            ApplicationViewConveyorGreaterThan2Mps,
            ApplicationViewConveyorLessOrEqual2Mps,
            ApplicationViewGate,
            ApplicationViewVehicleBarrierIdentification,
            ApplicationViewVehicleIdentification,
            ApplicationViewShelfApplication,
            ApplicationViewPlaceMonitoring,
            ApplicationViewPeopleIdentification
        };

        /// <summary>
        /// Enum value callers can use to map a chosen view back to its application type.
        /// </summary>
        public EnumApplicationType ApplicationType { get; }

        public string Description { get; }

        /// <summary>
        /// Holds the localized properties text and hides the ReaderStartV3.Properties namespace by
        /// simple name inside this class.
        /// </summary>
        public string Properties { get; }

        /// <summary>
        /// The same BitmapImage object is shared by every holder of this view.
        /// </summary>
        public BitmapImage Image { get; }

        #endregion Public Properties
    }
}
