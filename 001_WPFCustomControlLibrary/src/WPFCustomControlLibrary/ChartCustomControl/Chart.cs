/*
 * Hosts a set of polyline series in a templated chart by placing each series' own visual pieces
 * into named panels of the control template: the plot canvas, horizontal lines, Y axis, X axis,
 * current-value text and legend label. A series is attached either when the Series list changes
 * or, for series added before the template existed, when the template is applied; both paths
 * detach each piece from any previous parent before adding it. For each series the chart listens
 * to its delete request and to changes in its data points, and when AutoAdjustMaximumY is on,
 * every data change recomputes one shared MaximumY for all series. Series without a brush get one
 * from a rotating palette, and the chart's DataContext is pushed down to every series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WPFCustomControlLibrary
{
    /// <summary>
    /// The listed parts are looked up by name; any part missing from the template is simply not
    /// filled, and the matching pieces of each series stay unhosted.
    /// </summary>
    [TemplatePart(Name = "PART_GridLeft", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridRight", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridBottom", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridDraw", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridHorizontalLines", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_LabelPanel", Type = typeof(StackPanel))]
    public class Chart : Control
    {
        /// <summary>
        /// Null until OnApplyTemplate runs, and still null if the template lacks the part or it has
        /// another type, because of the as-casts; every use below is null-guarded.
        /// </summary>
        private Grid? _gridLeft;
        private Grid? _gridRight;
        private Grid? _gridBottom;
        private Grid? _gridDraw;
        private Grid? _gridHorizontalLines;
        private StackPanel? _labelPanel;
        /// <summary>
        /// Position of the next palette entry handed out by ResourceBrush, shared by all series of
        /// this chart instance.
        /// </summary>
        private int _brushListIndex = 0;

        public static readonly Brush[] ResourceBrushList = { Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.Chocolate, Brushes.DarkViolet, Brushes.LawnGreen, Brushes.DeepPink, Brushes.DeepSkyBlue, Brushes.Plum };
        /// <summary>
        /// Reading this property has a side effect: it returns the current palette brush and
        /// advances the index, wrapping after the last entry. With nine brushes, at index 8 the
        /// increment gives 9, which is not below 9, so the index resets to 0 and brush 8 is still
        /// returned; the tenth series without a brush therefore gets Red again.
        /// </summary>
        public Brush ResourceBrush
        {
            get
            {
                var brush = ResourceBrushList[_brushListIndex];
                if (++_brushListIndex < ResourceBrushList.Length)
                {
                    return brush;
                }
                _brushListIndex = 0;
                return brush;
            }
        }

        /// <summary>
        /// Points the control at its default style keyed by its own type, which is where the PART_
        /// panels come from.
        /// </summary>
        static Chart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Chart), new FrameworkPropertyMetadata(typeof(Chart)));
        }

        /// <summary>
        /// Series added before the template existed found null panels in SeriesCollectionChanged
        /// and were not placed, so this pass re-hosts every series currently in the list.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _gridLeft = GetTemplateChild("PART_GridLeft") as Grid;
            _gridRight = GetTemplateChild("PART_GridRight") as Grid;
            _gridBottom = GetTemplateChild("PART_GridBottom") as Grid;
            _gridDraw = GetTemplateChild("PART_GridDraw") as Grid;
            _gridHorizontalLines = GetTemplateChild("PART_GridHorizontalLines") as Grid;
            _labelPanel = GetTemplateChild("PART_LabelPanel") as StackPanel;

            foreach (var series in Series.OfType<PolylineSeries>())
            {
                // Unsubscribing first keeps the handler from being attached twice when
                // SeriesCollectionChanged already wired this series or the template is applied
                // again.
                series.DeletePolylineSeries -= OnDeletePolylineSeries;
                series.DeletePolylineSeries += OnDeletePolylineSeries;

                if (series.DataPoints != null)
                {
                    series.DataPoints.CollectionChanged -= DataPointsCollectionChanged;
                    series.DataPoints.CollectionChanged += DataPointsCollectionChanged;
                }

                if (_gridDraw != null)
                {
                    series.ParentGridDraw = _gridDraw;
                    // An element can have only one logical parent, and Add throws while another
                    // panel still holds it, e.g. a panel from an earlier template instance.
                    if (LogicalTreeHelper.GetParent(series.PolylineCanvas) is Grid oldGridDraw)
                    {
                        oldGridDraw.Children.Remove(series.PolylineCanvas);
                    }
                    _gridDraw.Children.Add(series.PolylineCanvas);
                }

                if (_gridHorizontalLines != null)
                {
                    series.ParentGridHorizontalLines = _gridHorizontalLines;
                    if (LogicalTreeHelper.GetParent(series.HorizontalLinesGrid) is Grid oldGridHorizontalLines)
                    {
                        oldGridHorizontalLines.Children.Remove(series.HorizontalLinesGrid);
                    }
                    _gridHorizontalLines.Children.Add(series.HorizontalLinesGrid);
                }

                if (_gridLeft != null)
                {
                    series.ParentGridLeft = _gridLeft;
                    if (LogicalTreeHelper.GetParent(series.YAxisGrid) is Grid oldGridLeft)
                    {
                        oldGridLeft.Children.Remove(series.YAxisGrid);
                    }
                    _gridLeft.Children.Add(series.YAxisGrid);
                }

                if (_gridBottom != null)
                {
                    series.ParentGridBottom = _gridBottom;
                    if (LogicalTreeHelper.GetParent(series.XAxisGrid) is Grid oldGridBottom)
                    {
                        oldGridBottom.Children.Remove(series.XAxisGrid);
                    }
                    _gridBottom.Children.Add(series.XAxisGrid);
                }

                if (_gridRight != null)
                {
                    series.ParentGridRight = _gridRight;
                    if (LogicalTreeHelper.GetParent(series.CurrentValueTextBlock) is Grid oldGridRight)
                    {
                        oldGridRight.Children.Remove(series.CurrentValueTextBlock);
                    }
                    _gridRight.Children.Add(series.CurrentValueTextBlock);
                }

                if (_labelPanel != null)
                {
                    // Legend labels take their background from the chart's Background through a
                    // binding, so later changes to the chart follow automatically.
                    series.LabelBorder.SetBinding(Border.BackgroundProperty,
                        new Binding("Background") { Source = this });
                    if (LogicalTreeHelper.GetParent(series.LabelBorder) is StackPanel oldLabelPanel)
                    {
                        oldLabelPanel.Children.Remove(series.LabelBorder);
                    }
                    _labelPanel.Children.Add(series.LabelBorder);
                }
            }
        }

        #region AutoAdjustMaximumY
        /// <summary>
        /// Defaults to false. Turning it on recomputes the maximum at once; turning it off does
        /// nothing, and the series keep whatever MaximumY they last got.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustMaximumYProperty =
            DependencyProperty.Register(
                nameof(AutoAdjustMaximumY),
                typeof(bool),
                typeof(Chart),
                new PropertyMetadata(false, AutoAdjustMaximumYChanged));

        public bool AutoAdjustMaximumY
        {
            get => (bool)GetValue(AutoAdjustMaximumYProperty);
            set => SetValue(AutoAdjustMaximumYProperty, value);
        }

        private static void AutoAdjustMaximumYChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is Chart chart)
            {
                if (dependencyPropertyChangedEventArgs.NewValue is bool isAutoAdjust && isAutoAdjust)
                {
                    chart.SetMaximumY();
                }
            }
        }

        /// <summary>
        /// Takes the largest Y over all series that have data points, rounds it up and adds 3 as
        /// headroom, then raises every series' MaximumY to that only if it exceeds the largest
        /// current MaximumY; it never lowers the axis. Example: highest point 7.2 gives ceiling 8
        /// plus 3 = 11; if the series' MaximumY values top out at 10, all become 11, and if one is
        /// already 12, nothing changes. With no points dataMax becomes 3.
        /// </summary>
        private void SetMaximumY()
        {
            double dataMax = 0;
            double lowestMax = 0;
            if (Series.OfType<PolylineSeries>().Any())
            {
                if (Series.OfType<PolylineSeries>().Any(c => c.DataPoints?.Count > 0))
                {
                    // Series with null or empty DataPoints are filtered out first, because Max
                    // over an empty sequence throws.
                    dataMax = Series.OfType<PolylineSeries>().Where(c => c.DataPoints?.Count > 0).Max(c => c.DataPoints.Max(d => d.Y));
                }
                lowestMax = Series.OfType<PolylineSeries>().Max(c => c.MaximumY);
            }
            dataMax = Math.Ceiling(dataMax) + 3;

            if (dataMax > lowestMax)
            {
                foreach (var series in Series.OfType<PolylineSeries>())
                {
                    series.MaximumY = dataMax;
                }
            }
        }
        #endregion

        #region Series
        /// <summary>
        /// A default collection in the metadata would be one instance shared by every Chart, so the
        /// constructor replaces it with a fresh collection per control.
        /// </summary>
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(
                nameof(Series),
                typeof(IList),
                typeof(Chart),
                new PropertyMetadata(new ObservableCollection<PolylineSeries>(), SeriesPropertyChanged));

        /// <summary>
        /// Typed as IList so any list can be assigned; only the PolylineSeries items in it are
        /// handled, and other items are ignored.
        /// </summary>
        public IList Series
        {
            get => (IList)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        /// <summary>
        /// When the whole list is swapped, all old items are detached through a synthetic Remove
        /// and all new ones attached through a synthetic Add, so they go through the same path as
        /// items added or removed later.
        /// </summary>
        private static void SeriesPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is Chart chart)
            {
                if (dependencyPropertyChangedEventArgs.OldValue is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= chart.SeriesCollectionChanged;
                }

                if (dependencyPropertyChangedEventArgs.OldValue is IList oldList)
                {
                    chart.SeriesCollectionChanged(chart, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldList));
                }

                if (dependencyPropertyChangedEventArgs.NewValue is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += chart.SeriesCollectionChanged;
                }

                if (dependencyPropertyChangedEventArgs.NewValue is IList newList)
                {
                    chart.SeriesCollectionChanged(chart, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newList));
                }
            }
        }

        /// <summary>
        /// Removed items are processed before added ones, so a Replace or Move that lists the same
        /// series in both is first detached and then attached again.
        /// </summary>
        private void SeriesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var series in e.OldItems.OfType<PolylineSeries>())
                {
                    series.DataContext = null;
                    series.DeletePolylineSeries -= OnDeletePolylineSeries;
                    if (series.DataPoints != null)
                    {
                        series.DataPoints.CollectionChanged -= DataPointsCollectionChanged;
                    }
                    // Remove on a panel that does not hold the element has no effect, and the
                    // null-conditionals skip panels that were never found.
                    _gridDraw?.Children.Remove(series.PolylineCanvas);
                    _gridHorizontalLines?.Children.Remove(series.HorizontalLinesGrid);
                    _gridLeft?.Children.Remove(series.YAxisGrid);
                    _gridBottom?.Children.Remove(series.XAxisGrid);
                    _gridRight?.Children.Remove(series.CurrentValueTextBlock);
                    _labelPanel?.Children.Remove(series.LabelBorder);
                }
            }

            if (e.NewItems != null)
            {
                foreach (var series in e.NewItems.OfType<PolylineSeries>())
                {
                    // Only unset brushes are filled: the series takes the next palette brush, and
                    // each axis defaults to the series brush, so each new series without a brush
                    // consumes one palette entry.
                    series.Brush ??= ResourceBrush;
                    series.XAxisBrush ??= series.Brush;
                    series.YAxisBrush ??= series.Brush;
                    
                    // The series starts with the chart's current DataContext; later changes are
                    // pushed by the handler set up in the constructor.
                    series.DataContext = DataContext;
                    if (series.DataPoints != null)
                    {
                        series.DataPoints.CollectionChanged += DataPointsCollectionChanged;
                    }
                    series.DeletePolylineSeries += OnDeletePolylineSeries;

                    if (_gridDraw != null)
                    {
                        series.ParentGridDraw = _gridDraw;
                        if (LogicalTreeHelper.GetParent(series.PolylineCanvas) is Grid oldGridDraw)
                        {
                            oldGridDraw.Children.Remove(series.PolylineCanvas);
                        }
                        _gridDraw.Children.Add(series.PolylineCanvas);
                    }

                    if (_gridHorizontalLines != null)
                    {
                        series.ParentGridHorizontalLines = _gridHorizontalLines;
                        if (LogicalTreeHelper.GetParent(series.HorizontalLinesGrid) is Grid oldGridHorizontalLines)
                        {
                            oldGridHorizontalLines.Children.Remove(series.HorizontalLinesGrid);
                        }
                        _gridHorizontalLines.Children.Add(series.HorizontalLinesGrid);
                    }

                    if (_gridLeft != null)
                    {
                        series.ParentGridLeft = _gridLeft;
                        if (LogicalTreeHelper.GetParent(series.YAxisGrid) is Grid oldGridLeft)
                        {
                            oldGridLeft.Children.Remove(series.YAxisGrid);
                        }
                        _gridLeft.Children.Add(series.YAxisGrid);
                    }

                    if (_gridBottom != null)
                    {
                        series.ParentGridBottom = _gridBottom;
                        if (LogicalTreeHelper.GetParent(series.XAxisGrid) is Grid oldGridBottom)
                        {
                            oldGridBottom.Children.Remove(series.XAxisGrid);
                        }
                        _gridBottom.Children.Add(series.XAxisGrid);
                    }

                    if (_gridRight != null)
                    {
                        series.ParentGridRight = _gridRight;
                        if (LogicalTreeHelper.GetParent(series.CurrentValueTextBlock) is Grid oldGridRight)
                        {
                            oldGridRight.Children.Remove(series.CurrentValueTextBlock);
                        }
                        _gridRight.Children.Add(series.CurrentValueTextBlock);
                    }

                    if (_labelPanel != null)
                    {
                        series.LabelBorder.SetBinding(Border.BackgroundProperty,
                            new Binding("Background") { Source = this });
                        if (LogicalTreeHelper.GetParent(series.LabelBorder) is StackPanel oldLabelPanel)
                        {
                            oldLabelPanel.Children.Remove(series.LabelBorder);
                        }
                        _labelPanel.Children.Add(series.LabelBorder);
                    }
                }
            }

            // A Reset, such as clearing an ObservableCollection, carries no OldItems, so instead
            // of detaching per series every hosting panel is emptied wholesale.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _gridBottom?.Children.Clear();
                _gridLeft?.Children.Clear();
                _gridDraw?.Children.Clear();
                _gridHorizontalLines?.Children.Clear();
                _gridRight?.Children.Clear();
                _labelPanel?.Children.Clear();
            }
        }

        /// <summary>
        /// Any change to any attached series' data points re-runs the maximum calculation while
        /// auto-adjust is on.
        /// </summary>
        private void DataPointsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (AutoAdjustMaximumY)
            {
                SetMaximumY();
            }
        }

        /// <summary>
        /// A series raises this to ask for its own removal; removing it from Series raises
        /// CollectionChanged, which detaches its pieces and handlers.
        /// </summary>
        private void OnDeletePolylineSeries(object? sender, PolylineSeries polylineSeries)
        {
            Series.Remove(polylineSeries);
        }
        #endregion

        /// <summary>
        /// Assigning a new collection fires SeriesPropertyChanged, which subscribes to it before
        /// any series is added. The handler keeps every series' DataContext equal to the chart's
        /// whenever the chart's changes.
        /// </summary>
        public Chart()
        {
            Series = new ObservableCollection<PolylineSeries>();
            DataContextChanged += (_, _) =>
            {
                foreach (var series in Series.OfType<PolylineSeries>())
                {
                    series.DataContext = DataContext;
                }
            };
        }
    }
}
