/*
 * Holds one shared set of WPF colours and brushes for the views, built once in the static
 * constructor and frozen. Seven tag-read levels run from green at 6 to red at 0. Further brushes
 * cover group rows, status messages, reader reachability, app liveness and error levels. Since
 * every property is get-only, callers share these instances and cannot swap them.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ReaderStartV3.Globals
{
    static class GlobalBrushes
    {
        /// <summary>
        /// The runtime runs this once, before the first access to any member, so every property is
        /// set by the time a view reads it.
        /// </summary>
        static GlobalBrushes()
        {
            // Ramp from 6 to 0: red rises 0, 159, 255 while green stays high, then green falls
            // 255, 211, 170, 116, 0 with red at 255. This gives green, then yellow, then orange,
            // then red.
            BasicReadingViewTagRead6Color = System.Windows.Media.Color.FromRgb(0, 204, 0);
            BasicReadingViewTagRead5Color = System.Windows.Media.Color.FromRgb(159, 238, 0);
            BasicReadingViewTagRead4Color = System.Windows.Media.Color.FromRgb(255, 255, 0);
            BasicReadingViewTagRead3Color = System.Windows.Media.Color.FromRgb(255, 211, 0);
            BasicReadingViewTagRead2Color = System.Windows.Media.Color.FromRgb(255, 170, 0);
            BasicReadingViewTagRead1Color = System.Windows.Media.Color.FromRgb(255, 116, 0);
            BasicReadingViewTagRead0Color = System.Windows.Media.Color.FromRgb(255, 0, 0);

            // Each level's brush is built from its Color property, so the brush and the Color stay
            // the same shade.
            BasicReadingViewTagRead6Brush = new SolidColorBrush(BasicReadingViewTagRead6Color);
            BasicReadingViewTagRead5Brush = new SolidColorBrush(BasicReadingViewTagRead5Color);
            BasicReadingViewTagRead4Brush = new SolidColorBrush(BasicReadingViewTagRead4Color);
            BasicReadingViewTagRead3Brush = new SolidColorBrush(BasicReadingViewTagRead3Color);
            BasicReadingViewTagRead2Brush = new SolidColorBrush(BasicReadingViewTagRead2Color);
            BasicReadingViewTagRead1Brush = new SolidColorBrush(BasicReadingViewTagRead1Color);
            BasicReadingViewTagRead0Brush = new SolidColorBrush(BasicReadingViewTagRead0Color);

            BasicReadingViewGroupBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 153, 153));

            StatusViewErrorBrush = new SolidColorBrush(Colors.Red);
            StatusViewGoingBrush = new SolidColorBrush(Colors.Lime);
            StatusViewWarningBrush = new SolidColorBrush(Colors.Orange);
            StatusViewDebugBrush = new SolidColorBrush(Colors.DeepPink);
            // A gradient angle of 0 runs horizontally, from red on the left to deep pink on the
            // right, mixing the error and debug colours.
            StatusViewDebugErrorBrush = new LinearGradientBrush(Colors.Red, Colors.DeepPink, 0);

            SearchForReaderIPConnectableYesBrush = new SolidColorBrush(Colors.Lime);
            SearchForReaderIPConnectableNoBrush = new SolidColorBrush(Colors.Red);

            AppIsAliveBrush = new SolidColorBrush(Colors.Lime);
            AppIsDeadBrush = new SolidColorBrush(Colors.Red);

            ErrorLevelNoErrorBrush = new SolidColorBrush(Colors.Lime);
            ErrorLevelWarningBrush = new SolidColorBrush(Colors.Orange);
            ErrorLevelErrorBrush = new SolidColorBrush(Colors.Red);


            // Freezing makes each brush read-only. A frozen WPF Freezable may be used from threads
            // other than the one that made it, and any later change to it throws.
            BasicReadingViewGroupBrush.Freeze();


            BasicReadingViewTagRead6Brush.Freeze();
            BasicReadingViewTagRead5Brush.Freeze();
            BasicReadingViewTagRead4Brush.Freeze();
            BasicReadingViewTagRead3Brush.Freeze();
            BasicReadingViewTagRead2Brush.Freeze();
            BasicReadingViewTagRead1Brush.Freeze();
            BasicReadingViewTagRead0Brush.Freeze();


            StatusViewErrorBrush.Freeze();
            StatusViewWarningBrush.Freeze();
            StatusViewDebugBrush.Freeze();
            // The gradient brush is frozen like the solid ones, so its gradient stops cannot be
            // edited after this point either.
            StatusViewDebugErrorBrush.Freeze();
            StatusViewGoingBrush.Freeze();


            SearchForReaderIPConnectableYesBrush.Freeze();
            SearchForReaderIPConnectableNoBrush.Freeze();


            AppIsAliveBrush.Freeze();
            AppIsDeadBrush.Freeze();


            ErrorLevelNoErrorBrush.Freeze();
            ErrorLevelWarningBrush.Freeze();
            ErrorLevelErrorBrush.Freeze();
        }

        /// <summary>
        /// Raw Color values are exposed next to the brushes for code that needs a Color rather than
        /// a Brush.
        /// </summary>
        public static System.Windows.Media.Color BasicReadingViewTagRead6Color { get;}
        public static System.Windows.Media.Color BasicReadingViewTagRead5Color { get; }
        public static System.Windows.Media.Color BasicReadingViewTagRead4Color { get; }
        public static System.Windows.Media.Color BasicReadingViewTagRead3Color { get; }
        public static System.Windows.Media.Color BasicReadingViewTagRead2Color { get; }
        public static System.Windows.Media.Color BasicReadingViewTagRead1Color { get; }
        public static System.Windows.Media.Color BasicReadingViewTagRead0Color { get; }

        /// <summary>
        /// Brush-typed properties, set only in the static constructor and holding frozen instances.
        /// </summary>
        public static System.Windows.Media.Brush BasicReadingViewTagRead6Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead5Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead4Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead3Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead2Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead1Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewTagRead0Brush { get; }
        public static System.Windows.Media.Brush BasicReadingViewGroupBrush { get; }

        public static System.Windows.Media.Brush StatusViewErrorBrush { get; }
        public static System.Windows.Media.Brush StatusViewGoingBrush { get; }
        public static System.Windows.Media.Brush StatusViewWarningBrush { get; }
        public static System.Windows.Media.Brush StatusViewDebugBrush { get; }
        /// <summary>
        /// Unlike the others, this is a LinearGradientBrush, though callers only see the Brush
        /// type.
        /// </summary>
        public static System.Windows.Media.Brush StatusViewDebugErrorBrush { get; }


        public static System.Windows.Media.Brush SearchForReaderIPConnectableYesBrush { get; }
        public static System.Windows.Media.Brush SearchForReaderIPConnectableNoBrush { get; }


        public static System.Windows.Media.Brush AppIsAliveBrush { get; }
        public static System.Windows.Media.Brush AppIsDeadBrush { get; }


        /// <summary>
        /// Lime, orange and red map to no error, warning and error, the same colours the status
        /// brushes use.
        /// </summary>
        public static System.Windows.Media.Brush ErrorLevelNoErrorBrush { get; }
        public static System.Windows.Media.Brush ErrorLevelWarningBrush { get; }
        public static System.Windows.Media.Brush ErrorLevelErrorBrush { get; }
    }
}
