// Stands in for MahApps.Metro.IconPacks.PackIconMaterial and PackIconMaterialKind (MahApps.Metro.IconPacks, not served here):
// an icon control drawing the kinds the program uses, each as simple strokes on a 24x24 grid filled with the Foreground.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        None,
        Alert,
        Check,
        CheckBold,
        DownloadOff,
        Error,
        HelpCircle,
        Information,
        WindowClose
    }

    public class PackIconMaterial : Control
    {
        private const string Circle = "M12,2 A10,10 0 1 1 12,22 A10,10 0 1 1 12,2 Z ";

        /// <summary>Stroke path and stroke thickness of each kind.</summary>
        private static readonly Dictionary<PackIconMaterialKind, (string Path, double Thickness)> Strokes = new Dictionary<PackIconMaterialKind, (string, double)>
        {
            [PackIconMaterialKind.Alert]       = ("M12,3 L22,20.5 L2,20.5 Z M12,9.5 L12,14 M12,17 L12,17.2", 2),
            [PackIconMaterialKind.Check]       = ("M4,12.5 L9.5,18 L20,6.5", 2),
            [PackIconMaterialKind.CheckBold]   = ("M4,12.5 L9.5,18 L20,6.5", 3.5),
            [PackIconMaterialKind.DownloadOff] = ("M12,4 L12,15 M7.5,10.5 L12,15 L16.5,10.5 M5,19.5 L19,19.5 M3,3 L21,21", 2),
            [PackIconMaterialKind.Error]       = (Circle + "M12,7 L12,13 M12,16.5 L12,16.7", 2),
            [PackIconMaterialKind.HelpCircle]  = (Circle + "M9.2,9.2 A2.8,2.8 0 1 1 12,12 L12,13.8 M12,17 L12,17.2", 2),
            [PackIconMaterialKind.Information] = (Circle + "M12,11 L12,17 M12,7.5 L12,7.7", 2),
            [PackIconMaterialKind.WindowClose] = ("M6,6 L18,18 M18,6 L6,18", 2)
        };

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconMaterialKind), typeof(PackIconMaterial),
            new PropertyMetadata(PackIconMaterialKind.None, (d, e) => ((PackIconMaterial)d).UpdateData()));

        private static readonly DependencyPropertyKey DataPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Data), typeof(Geometry), typeof(PackIconMaterial), new PropertyMetadata(null));

        public static readonly DependencyProperty DataProperty = DataPropertyKey.DependencyProperty;

        static PackIconMaterial()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIconMaterial), new FrameworkPropertyMetadata(typeof(PackIconMaterial)));
        }

        public PackIconMaterialKind Kind
        {
            get => (PackIconMaterialKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        /// <summary>The outline of the kind's strokes, to be filled.</summary>
        public Geometry Data => (Geometry)GetValue(DataProperty);

        private void UpdateData()
        {
            if (!Strokes.TryGetValue(Kind, out var stroke))
            {
                SetValue(DataPropertyKey, null);
                return;
            }

            var pen = new Pen(Brushes.Black, stroke.Thickness)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap   = PenLineCap.Round,
                LineJoin     = PenLineJoin.Round
            };
            SetValue(DataPropertyKey, Geometry.Parse(stroke.Path).GetWidenedPathGeometry(pen));
        }
    }
}
