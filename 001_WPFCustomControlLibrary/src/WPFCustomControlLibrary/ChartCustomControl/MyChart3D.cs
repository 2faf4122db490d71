/*
 * Draws a list of 3D points as a uniform surface inside a Viewport3D, coloured by height from lime
 * at ZMin to red at ZMax, and lets the user rotate and zoom it with the mouse. PlotData rebuilds
 * the whole chart when the template is applied, when ItemsSource changes and when ZMin or ZMax
 * change: it lays a grid over the X/Y extent, copies Z values in, widens the Z range, colours the
 * nodes, adds axes and stores the model in the viewport, remembering its child index. Mouse events
 * on the overlay canvas update _transformMatrix, and TransformChart writes its TotalMatrix onto
 * that model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using WPFCustomControlLibrary.Chart3D;
using Viewport3D = System.Windows.Controls.Viewport3D;

namespace WPFCustomControlLibrary
{
    [TemplatePart(Name = ElementViewport3D, Type = typeof(Viewport3D))]
    [TemplatePart(Name = ElementCanvas, Type = typeof(Canvas))]
    public class MyChart3D : Control
    {
        #region Element
        private const string ElementViewport3D = "PART_Viewport3D";
        private const string ElementCanvas = "PART_Canvas";

        /// <summary>
        /// Replaced by a new UniformSurfaceChart3D on every PlotData call.
        /// </summary>
        private Chart3D.Chart3D _3dChart;
        /// <summary>
        /// Holds the view rotation and zoom across replots, so a new data set keeps the current
        /// viewing angle.
        /// </summary>
        private readonly TransformMatrix _transformMatrix = new TransformMatrix();

        private Viewport3D? _viewport3D;
        private Canvas? _canvas;

        /// <summary>
        /// Index of the chart model among the viewport's children; -1 until the first plot, and
        /// TransformChart does nothing while it is -1. It is passed back to UpdateModel, whose
        /// return value is stored here.
        /// </summary>
        private int _nChartModelIndex = -1;
        #endregion

        #region Dependency Property

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IReadOnlyList<Point3D>),
            typeof(MyChart3D),
            new PropertyMetadata(null, ItemsSourcePropertyChangedCallback));
        /// <summary>
        /// The X and Y range properties have no change callback, so setting them does not trigger a
        /// replot.
        /// </summary>
        public static readonly DependencyProperty XMinProperty = DependencyProperty.Register(
            "XMin",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty XMaxProperty = DependencyProperty.Register(
            "XMax",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty YMinProperty = DependencyProperty.Register(
            "YMin",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty YMaxProperty = DependencyProperty.Register(
            "YMax",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// ZMin and ZMax replot on change. PlotData may itself widen them, which re-enters PlotData
        /// through this callback.
        /// </summary>
        public static readonly DependencyProperty ZMinProperty = DependencyProperty.Register(
            "ZMin",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                ZPropertyChangedCallback));

        public static readonly DependencyProperty ZMaxProperty = DependencyProperty.Register(
            "ZMax",
            typeof(double),
            typeof(MyChart3D),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                ZPropertyChangedCallback));
        #endregion

        static MyChart3D()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyChart3D), new FrameworkPropertyMetadata(typeof(MyChart3D)));
        }

        /// <summary>
        /// Plotting the current ItemsSource here covers data that was set before the template parts
        /// could be found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _viewport3D = GetTemplateChild(ElementViewport3D) as Viewport3D;
            _canvas = GetTemplateChild(ElementCanvas) as Canvas;
            if (_canvas is not null)
            {
                _canvas.MouseWheel += CanvasOnMouseWheel;
                _canvas.MouseMove += CanvasOnMouseMove;
                _canvas.MouseDown += CanvasMouseDown;
                _canvas.MouseUp += CanvasOnMouseUp;
            }
            PlotData(ItemsSource);

            base.OnApplyTemplate();
        }

        #region Mouse Event

        /// <summary>
        /// Marking the event handled stops the wheel from also scrolling an enclosing control.
        /// </summary>
        private void CanvasOnMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
        {
            _transformMatrix.OnMouseWheel(mouseWheelEventArgs);
            TransformChart();
            mouseWheelEventArgs.Handled = true;
        }

        /// <summary>
        /// Positions are measured against the viewport rather than the canvas, and only drags with
        /// the left button held change the view.
        /// </summary>
        private void CanvasOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            Point point = mouseEventArgs.GetPosition(_viewport3D);
            if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                _transformMatrix.OnMouseMove(point, _viewport3D);
                TransformChart();
            }
        }

        /// <summary>
        /// Left press records the drag start point; middle press restores the default view and
        /// applies it immediately.
        /// </summary>
        private void CanvasMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Point point = mouseButtonEventArgs.GetPosition(_viewport3D);
            switch (mouseButtonEventArgs.ChangedButton)
            {
                case MouseButton.Left:
                    _transformMatrix.OnLeftButtonDown(point);
                    break;
                case MouseButton.Middle:
                    _transformMatrix.ResetView();
                    TransformChart();
                    _canvas.InvalidateVisual();
                    break;
            }
        }

        private void CanvasOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (mouseButtonEventArgs.ChangedButton == MouseButton.Left)
            {
                _transformMatrix.OnLeftButtonUp();
            }
        }
        #endregion

        #region ItemsSource

        public IReadOnlyList<Point3D> ItemsSource
        {
            get => (IReadOnlyList<Point3D>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void ItemsSourcePropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((MyChart3D)dependencyObject).PlotData((IReadOnlyList<Point3D>)dependencyPropertyChangedEventArgs.NewValue);
        }
        #endregion

        #region XRange
        public double XMin
        {
            get => (double)GetValue(XMinProperty);
            set => SetValue(XMinProperty, value);
        }

        public double XMax
        {
            get => (double)GetValue(XMaxProperty);
            set => SetValue(XMaxProperty, value);
        }
        #endregion

        #region YRange
        public double YMin
        {
            get => (double)GetValue(YMinProperty);
            set => SetValue(YMinProperty, value);
        }

        public double YMax
        {
            get => (double)GetValue(YMaxProperty);
            set => SetValue(YMaxProperty, value);
        }
        #endregion

        #region ZRange
        public double ZMin
        {
            get => (double)GetValue(ZMinProperty);
            set => SetValue(ZMinProperty, value);
        }

        public double ZMax
        {
            get => (double)GetValue(ZMaxProperty);
            set => SetValue(ZMaxProperty, value);
        }
        #endregion

        private static void ZPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((MyChart3D)dependencyObject).PlotData(((MyChart3D)dependencyObject).ItemsSource);
        }

        /// <summary>
        /// Colour scale shared by all instances: offset 0.0 is lime and 1.0 is red.
        /// </summary>
        private static readonly GradientStopCollection _gradientStopCollection = new GradientStopCollection() { new GradientStop(Colors.Lime, 0.0), new GradientStop(Colors.Red, 1.0) };

        /// <summary>
        /// Null or empty input returns at once and leaves any previously plotted model in place.
        /// </summary>
        private void PlotData(IReadOnlyList<Point3D> points)
        {
            if (points == null || points.Count == 0)
            {
                return;
            }

            _3dChart = new UniformSurfaceChart3D();
            var xMin = points.Min(c => c.X);
            var xMax = points.Max(c => c.X);
            var yMin = points.Min(c => c.Y);
            var yMax = points.Max(c => c.Y);
            // The grid is square, with side floor(sqrt(count)): 10 points give a 3 by 3 grid
            // spanning the points' X and Y extent.
            var rows = (int)Math.Floor(Math.Sqrt(points.Count));
            var columns = (int)Math.Floor(Math.Sqrt(points.Count));
            ((UniformSurfaceChart3D)_3dChart).SetGrid(rows, columns, xMin, xMax, yMin, yMax);
            var dataCnt = _3dChart.GetDataNo();
            // Z values are copied by index, so point i supplies the height of grid node i; the
            // points' X and Y serve only to set the extent.
            for (int dataIndex = 0; dataIndex < dataCnt; dataIndex++)
            {
                _3dChart[dataIndex].Z = points[dataIndex].Z;
            }
            _3dChart.GetDataRange();
            // The Z range only widens: a NaN or narrower bound is replaced by the data bound, but
            // a wider bound already set is kept. On a first plot with both bounds NaN, setting
            // ZMin re-enters PlotData, which sets ZMax and re-enters once more, so three nested
            // plots run before this one continues and finds both bounds already equal.
            if (double.IsNaN(ZMin) || _3dChart.ZMin < ZMin)
            {
                ZMin = _3dChart.ZMin;
            }
            if (double.IsNaN(ZMax) || _3dChart.ZMax > ZMax)
            {
                ZMax = _3dChart.ZMax;
            }
            for (int no = 0; no < dataCnt; no++)
            {
                var points3D = _3dChart[no];
                // Height normalized against the Z range: with ZMin 0 and ZMax 10, Z = 2.5 gives
                // 0.25, which selects the colour a quarter of the way along the gradient stops.
                double d = (points3D.Z - ZMin) / (ZMax - ZMin);
                var color = GetColorFromGradientStopCollection.GetRelativeColor(_gradientStopCollection, d);
                points3D.Color = color;
            }
            // Surface meshes come first and axis meshes are appended to the same list, so one
            // light-gray model in the viewport holds both.
            var meshes = ((UniformSurfaceChart3D)_3dChart).GetMeshes();
            _3dChart.SetAxes();
            _3dChart.AddAxesMeshes(meshes);
            var model3D = new Chart3D.Model3D();
            var material = new DiffuseMaterial(new SolidColorBrush(Colors.LightGray));
            _nChartModelIndex = model3D.UpdateModel(meshes, material, _nChartModelIndex, _viewport3D);

            // X bounds are re-read from the chart after meshing, while the Y bounds still come
            // from the raw points.
            xMin = _3dChart.XMin;
            xMax = _3dChart.XMax;
            _transformMatrix.CalculateProjectionMatrix(xMin, xMax, yMin, yMax, ZMin, ZMax, 0.4);
            TransformChart();
        }

        /// <summary>
        /// The group's children are cleared before the new matrix is added, so each call replaces
        /// the transform instead of stacking onto earlier ones.
        /// </summary>
        private void TransformChart()
        {
            if (_nChartModelIndex == -1)
            {
                return;
            }
            ModelVisual3D modelVisual = (ModelVisual3D)_viewport3D.Children[_nChartModelIndex];
            if (modelVisual?.Content?.Transform is Transform3DGroup transform3DGroup)
            {
                transform3DGroup.Children.Clear();
                transform3DGroup.Children.Add(new MatrixTransform3D(_transformMatrix.TotalMatrix));
            }
        }
    }
}
