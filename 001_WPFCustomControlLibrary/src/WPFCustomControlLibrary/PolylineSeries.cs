/*
 * Draws one data series as a WPF polyline, together with optional point markers, axis ticks,
 * horizontal grid lines, a current-value readout and a legend entry. The legend entry holds
 * min/max/delta text, an editable comment and a context menu. The constructor builds every visual
 * piece once and exposes the canvas, the axis grids, CurrentValueTextBlock and LabelBorder so a
 * host can place them. The host must also assign the ParentGrid fields, because Update sizes its
 * drawing from their ActualWidth and ActualHeight. Property callbacks, collection and point
 * notifications, DataContext changes and canvas resizes all call Update, which clears every
 * generated child and rebuilds it from a snapshot of DataPoints.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using ConverterLibrary;

namespace WPFCustomControlLibrary;

public class PolylineSeries : Control
{
    /// <summary>
    /// Shared by every bool-to-Visibility binding the constructor creates, so visibility follows
    /// the Show* properties without any code in Update.
    /// </summary>
    private readonly IValueConverter BooleanToVisibilityConverter = new BooleanToVisibilityConverter();
    private readonly IMultiValueConverter _multiBindingAndConverter = new MultiBindingAndConverter();
    private readonly TextBlock _labelMax;
    private readonly TextBlock _labelMin;
    private readonly TextBlock _labelDelta;
    /// <summary>
    /// Fallback element for the DefaultIfEmpty calls in Update, so Min, Max, Aggregate and Last
    /// always have at least one element to work on.
    /// </summary>
    private readonly InternalChartDataPoint _defaultChartDataPoint = new(0, 0);
    /// <summary>
    /// Public so a host can insert it into its own layout; Update empties its Children on every
    /// run, so anything the host adds here is lost on the next redraw.
    /// </summary>
    public readonly Canvas PolylineCanvas;
    public readonly Grid YAxisGrid;
    public readonly Grid XAxisGrid;
    public readonly Grid HorizontalLinesGrid;
    /// <summary>
    /// Most appearance properties use StaticUpdate as their change callback, so setting any of them
    /// redraws the whole series at once.
    /// </summary>
    public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(PolylineSeries), new PropertyMetadata(null, StaticUpdate));
    /// <summary>
    /// Has no change callback: toggling it changes the readout's visibility through the
    /// constructor's MultiBinding, but its text is refreshed only on the next Update.
    /// </summary>
    public static readonly DependencyProperty ShowCurrentProperty = DependencyProperty.Register("ShowCurrent", typeof(bool), typeof(PolylineSeries));
    /// <summary>
    /// NaN is the default and means "derive this bound from the data"; any other value fixes the
    /// axis bound even if points fall outside it.
    /// </summary>
    public static readonly DependencyProperty MinimumXProperty = DependencyProperty.Register("MinimumX", typeof(double), typeof(PolylineSeries), new PropertyMetadata(double.NaN, StaticUpdate));
    public static readonly DependencyProperty MaximumXProperty = DependencyProperty.Register("MaximumX", typeof(double), typeof(PolylineSeries), new PropertyMetadata(double.NaN, StaticUpdate));
    public static readonly DependencyProperty MinimumYProperty = DependencyProperty.Register("MinimumY", typeof(double), typeof(PolylineSeries), new PropertyMetadata(double.NaN, StaticUpdate));
    public static readonly DependencyProperty MaximumYProperty = DependencyProperty.Register("MaximumY", typeof(double), typeof(PolylineSeries), new PropertyMetadata(double.NaN, StaticUpdate));
    public static readonly DependencyProperty XStringFormatProperty = DependencyProperty.Register("XStringFormat", typeof(string), typeof(PolylineSeries), new PropertyMetadata(null, StaticUpdate));
    public static readonly DependencyProperty YStringFormatProperty = DependencyProperty.Register("YStringFormat", typeof(string), typeof(PolylineSeries), new PropertyMetadata(null, StaticUpdate));
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(PolylineSeries), new PropertyMetadata("Label"));
    /// <summary>
    /// Its callback moves the collection and per-point subscriptions from the old collection to the
    /// new one before redrawing.
    /// </summary>
    public static readonly DependencyProperty DataPointsProperty = DependencyProperty.Register("DataPoints", typeof(ObservableCollection<ChartDataPoint>), typeof(PolylineSeries), new PropertyMetadata(null, DataPointsPropertyChanged));
    public static readonly DependencyProperty ShowDataPointsProperty = DependencyProperty.Register("ShowDataPoints", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    public static readonly DependencyProperty ShowDataPointLabelXProperty = DependencyProperty.Register("ShowDataPointLabelX", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    public static readonly DependencyProperty ShowDataPointLabelYProperty = DependencyProperty.Register("ShowDataPointLabelY", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    /// <summary>
    /// Has no change callback; the min/max/delta text is only written when Update runs while this
    /// is true, and visibility comes from a binding.
    /// </summary>
    public static readonly DependencyProperty ShowMinMaxDeltaProperty = DependencyProperty.Register("ShowMinMaxDelta", typeof(bool), typeof(PolylineSeries));
    public static readonly DependencyProperty ShowContextMenuProperty = DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, ShowContextMenuPropertyChanged));
    public static readonly DependencyProperty ShowDrawingProperty = DependencyProperty.Register("ShowDrawing", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(true));
    public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(true));
    public static readonly DependencyProperty ShowXAxisProperty = DependencyProperty.Register("ShowXAxis", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    public static readonly DependencyProperty ShowYAxisProperty = DependencyProperty.Register("ShowYAxis", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    public static readonly DependencyProperty ShowHorizontalLinesProperty = DependencyProperty.Register("ShowHorizontalLines", typeof(bool), typeof(PolylineSeries), new PropertyMetadata(false, StaticUpdate));
    public static readonly DependencyProperty XAxisBrushProperty = DependencyProperty.Register("XAxisBrush", typeof(Brush), typeof(PolylineSeries));
    public static readonly DependencyProperty YAxisBrushProperty = DependencyProperty.Register("YAxisBrush", typeof(Brush), typeof(PolylineSeries));
    public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(PolylineSeries), new PropertyMetadata((PropertyChangedCallback)null));
    public static readonly DependencyProperty ShowCommentProperty = DependencyProperty.Register("ShowComment", typeof(bool), typeof(PolylineSeries));
    /// <summary>
    /// Layout containers owned by the host. Update reads ParentGridLeft and
    /// ParentGridHorizontalLines without a null check when ShowYAxis is true, so those must be set
    /// before that path runs; ParentGridDraw may be null, giving offsets of 0.
    /// </summary>
    public Grid ParentGridLeft;
    public Grid ParentGridRight;
    public Grid ParentGridBottom;
    public Grid ParentGridDraw;
    public Grid ParentGridHorizontalLines;
    /// <summary>
    /// Legend entry built in the constructor; the context menu is attached to it only while
    /// ShowContextMenu is true.
    /// </summary>
    public Border LabelBorder { get; private set; }
    public readonly TextBlock CurrentValueTextBlock;

    private readonly ContextMenu _contextMenu;
    private readonly MenuItem _changeColorMenuItem;

    /// <summary>
    /// Triangle in a 2x2 box pointing down; Polygon with Stretch.Fill scales it to the 10x10 marker
    /// used for the series minimum.
    /// </summary>
    private static readonly PointCollection _downArrow = new()
    {
        new Point(0, 0),
        new Point(2, 0),
        new Point(1, 2)
    };

    /// <summary>
    /// Only spans y from 1 to 2, but Stretch.Fill scales the points' bounding box to the full
    /// marker, so it renders as an upward triangle for the maximum.
    /// </summary>
    private static readonly PointCollection _upArrow = new()
    {
        new Point(0, 2),
        new Point(2, 2),
        new Point(1, 1)
    };

    /// <summary>
    /// While true, DataPointPropertyChanged ignores point notifications; Update sets it around the
    /// steps where it writes flags and offsets onto points.
    /// </summary>
    private bool _disableDataPointPropertyChanged;

    public Brush Brush
    {
        get => (Brush)GetValue(BrushProperty);
        set => SetValue(BrushProperty, value);
    }

    public bool ShowCurrent
    {
        get => (bool)GetValue(ShowCurrentProperty);
        set => SetValue(ShowCurrentProperty, value);
    }

    public double MinimumX
    {
        get => (double)GetValue(MinimumXProperty);
        set => SetValue(MinimumXProperty, value);
    }

    public double MaximumX
    {
        get => (double)GetValue(MaximumXProperty);
        set => SetValue(MaximumXProperty, value);
    }

    public double MinimumY
    {
        get => (double)GetValue(MinimumYProperty);
        set => SetValue(MinimumYProperty, value);
    }

    public double MaximumY
    {
        get => (double)GetValue(MaximumYProperty);
        set => SetValue(MaximumYProperty, value);
    }

    public string XStringFormat
    {
        get => (string)GetValue(XStringFormatProperty);
        set => SetValue(XStringFormatProperty, value);
    }

    public string YStringFormat
    {
        get => (string)GetValue(YStringFormatProperty);
        set => SetValue(YStringFormatProperty, value);
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public ObservableCollection<ChartDataPoint> DataPoints
    {
        get => (ObservableCollection<ChartDataPoint>)GetValue(DataPointsProperty);
        set => SetValue(DataPointsProperty, value);
    }

    /// <summary>
    /// Detaching from the old collection stops a replaced collection from continuing to trigger
    /// redraws of this series. Only points present at assignment are subscribed here;
    /// DataPointsCollectionChanged redraws but does not subscribe newly added points.
    /// </summary>
    private static void DataPointsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is PolylineSeries polylineSerie)
        {
            if (dependencyPropertyChangedEventArgs.OldValue is ObservableCollection<ChartDataPoint> oldCollection)
            {
                oldCollection.CollectionChanged -= polylineSerie.DataPointsCollectionChanged;
                foreach (var chartDataPoint in oldCollection)
                {
                    chartDataPoint.PropertyChanged -= polylineSerie.DataPointPropertyChanged;
                }
            }

            if (dependencyPropertyChangedEventArgs.NewValue is ObservableCollection<ChartDataPoint> newCollection)
            {
                newCollection.CollectionChanged += polylineSerie.DataPointsCollectionChanged;
                foreach (var chartDataPoint in newCollection)
                {
                    chartDataPoint.PropertyChanged += polylineSerie.DataPointPropertyChanged;
                }
            }

            // Redraws even when the new value is null; Update then just clears the generated
            // children.
            polylineSerie.Update();
        }
    }

    public bool ShowDataPoints
    {
        get => (bool)GetValue(ShowDataPointsProperty);
        set => SetValue(ShowDataPointsProperty, value);
    }

    public bool ShowDataPointLabelX
    {
        get => (bool)GetValue(ShowDataPointLabelXProperty);
        set => SetValue(ShowDataPointLabelXProperty, value);
    }

    public bool ShowDataPointLabelY
    {
        get => (bool)GetValue(ShowDataPointLabelYProperty);
        set => SetValue(ShowDataPointLabelYProperty, value);
    }

    public bool ShowMinMaxDelta
    {
        get => (bool)GetValue(ShowMinMaxDeltaProperty);
        set => SetValue(ShowMinMaxDeltaProperty, value);
    }

    public bool ShowContextMenu
    {
        get => (bool)GetValue(ShowContextMenuProperty);
        set => SetValue(ShowContextMenuProperty, value);
    }

    /// <summary>
    /// Uses the already constructed _contextMenu, so toggling the property repeatedly reuses the
    /// same menu and its handlers.
    /// </summary>
    private static void ShowContextMenuPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is PolylineSeries polylineSerie)
        {
            polylineSerie.LabelBorder.ContextMenu = polylineSerie.ShowContextMenu ? polylineSerie._contextMenu : null;
        }
    }

    public bool ShowDrawing
    {
        get => (bool)GetValue(ShowDrawingProperty);
        set => SetValue(ShowDrawingProperty, value);
    }

    public bool IsSelectable
    {
        get => (bool)GetValue(IsSelectableProperty);
        set => SetValue(IsSelectableProperty, value);
    }

    public bool ShowXAxis
    {
        get => (bool)GetValue(ShowXAxisProperty);
        set => SetValue(ShowXAxisProperty, value);
    }

    public bool ShowYAxis
    {
        get => (bool)GetValue(ShowYAxisProperty);
        set => SetValue(ShowYAxisProperty, value);
    }

    public bool ShowHorizontalLines
    {
        get => (bool)GetValue(ShowHorizontalLinesProperty);
        set => SetValue(ShowHorizontalLinesProperty, value);
    }

    public Brush XAxisBrush
    {
        get => (Brush)GetValue(XAxisBrushProperty);
        set => SetValue(XAxisBrushProperty, value);
    }

    public Brush YAxisBrush
    {
        get => (Brush)GetValue(YAxisBrushProperty);
        set => SetValue(YAxisBrushProperty, value);
    }

    public string Comment
    {
        get => (string)GetValue(CommentProperty);
        set => SetValue(CommentProperty, value);
    }

    public bool ShowComment
    {
        get => (bool)GetValue(ShowCommentProperty);
        set => SetValue(ShowCommentProperty, value);
    }

    public event EventHandler<PolylineSeries> DeletePolylineSeries;
    
    /// <summary>
    /// The event is raised with a null sender and the series as the argument, so subscribers must
    /// take the series from the event argument.
    /// </summary>
    private void DeletePolylineSeriesOnClick(object sender, RoutedEventArgs routedEventArgs)
    {
        DeletePolylineSeries?.Invoke(null, this);
    }

    /// <summary>
    /// The Tag of each color item holds its brush from the constructor. Setting Brush triggers
    /// StaticUpdate, whose Update re-checks only the item matching the new brush.
    /// </summary>
    private void ChangeColorOnClick(object sender, RoutedEventArgs routedEventArgs)
    {
        Brush = (Brush)((MenuItem)sender).Tag;
    }

    /// <summary>
    /// Points the default style lookup at this type, so a theme style keyed on PolylineSeries
    /// applies to it.
    /// </summary>
    static PolylineSeries()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PolylineSeries), new FrameworkPropertyMetadata(typeof(PolylineSeries)));
    }

    public PolylineSeries()
    {
        // Every binding uses Source = this, so the parts follow this control's own properties
        // regardless of their DataContext; the Binding objects are reused for several targets.
        var brushBinding = new Binding("Brush") { Source = this };
        var labelBinding = new Binding("Label") { Source = this };
        var showMinMaxBinding = new Binding("ShowMinMaxDelta") { Source = this, Converter = BooleanToVisibilityConverter };
        var showCommentBinding = new Binding("ShowComment") { Source = this, Converter = BooleanToVisibilityConverter };
        var commentBinding = new Binding("Comment") { Source = this };

        PolylineCanvas = new Canvas();
        // Hiding the canvas through ShowDrawing hides line and markers together without requiring
        // a redraw.
        PolylineCanvas.SetBinding(VisibilityProperty, new Binding("ShowDrawing") { Source = this, Converter = BooleanToVisibilityConverter });
        PolylineCanvas.SizeChanged += PolylineCanvasOnSizeChanged;
        XAxisGrid = new Grid();
        YAxisGrid = new Grid();
        HorizontalLinesGrid = new Grid();
        HorizontalLinesGrid.SetBinding(VisibilityProperty, new Binding("ShowHorizontalLines") { Source = this, Converter = BooleanToVisibilityConverter });
        CurrentValueTextBlock = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top
        };
        CurrentValueTextBlock.SetBinding(TextBlock.ForegroundProperty, brushBinding);
        // Combines ShowCurrent and ShowDrawing through _multiBindingAndConverter to decide the
        // readout's visibility.
        CurrentValueTextBlock.SetBinding(VisibilityProperty, new MultiBinding
        {
            Bindings = { new Binding("ShowCurrent") { Source = this }, new Binding("ShowDrawing") { Source = this } },
            Converter = _multiBindingAndConverter
        });
        LabelBorder = new Border
        {
            Padding = new Thickness(5),
            Margin = new Thickness(0, 0, 5, 0),
            ContextMenu = ShowContextMenu ? _contextMenu : null
        };
        var stackPanel = new StackPanel();
        LabelBorder.Child = stackPanel;
        var checkBoxLabel = new CheckBox
        {
            IsChecked = true
        };

        // Built after LabelBorder, so the border starts without a menu until
        // ShowContextMenuPropertyChanged assigns one.
        _contextMenu = new ContextMenu();
        var deleteMenuItem = new MenuItem
        {
            BorderThickness = new Thickness(1),
            HeaderStringFormat = "Delete {0}"
        };
        deleteMenuItem.SetBinding(HeaderedItemsControl.HeaderProperty, labelBinding);
        deleteMenuItem.SetBinding(Control.ForegroundProperty, brushBinding);
        deleteMenuItem.Click += DeletePolylineSeriesOnClick;
        _contextMenu.Items.Add(deleteMenuItem);
        _changeColorMenuItem = new MenuItem
        {
            BorderThickness = new Thickness(1),
            Header = "Change color"
        };
        _changeColorMenuItem.SetBinding(Control.ForegroundProperty, brushBinding);
        _contextMenu.Items.Add(_changeColorMenuItem);
        // Each brush in Chart.ResourceBrushList becomes one checkable submenu item, showing a
        // 100x20 swatch and keeping the brush in Tag for ChangeColorOnClick.
        foreach (var colorMenuItem in Chart.ResourceBrushList.Select(brush => new MenuItem
                 {
                     BorderThickness = new Thickness(1),
                     IsCheckable = true,
                     Tag = brush,
                     Header = new Border
                     {
                         Background = brush,
                         Height = 20,
                         Width = 100
                     }
                 }))
        {
            colorMenuItem.Click += ChangeColorOnClick;
            _changeColorMenuItem.Items.Add(colorMenuItem);
        }

        checkBoxLabel.SetBinding(ContentControl.ContentProperty, labelBinding);
        checkBoxLabel.SetBinding(Control.ForegroundProperty, brushBinding);
        checkBoxLabel.SetBinding(Control.BorderBrushProperty, brushBinding);
        // IsChecked binds two-way by default, so clicking the legend check box writes ShowDrawing
        // back and hides or shows the drawing.
        checkBoxLabel.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ShowDrawing") { Source = this });
        _labelMin = new TextBlock();
        _labelMin.SetBinding(TextBlock.ForegroundProperty, brushBinding);
        _labelMin.SetBinding(VisibilityProperty, showMinMaxBinding);
        _labelMax = new TextBlock();
        _labelMax.SetBinding(TextBlock.ForegroundProperty, brushBinding);
        _labelMax.SetBinding(VisibilityProperty, showMinMaxBinding);
        _labelDelta = new TextBlock();
        _labelDelta.SetBinding(TextBlock.ForegroundProperty, brushBinding);
        _labelDelta.SetBinding(VisibilityProperty, showMinMaxBinding);
        // Replaces the TextBox template with a bare ScrollViewer named PART_ContentHost, the part
        // a TextBox uses to host its text, so the comment box has no border or other chrome.
        var controlTemplate = new ControlTemplate(typeof(TextBox));
        var contentHostElement = new FrameworkElementFactory(typeof(ScrollViewer))
        {
            Name = "PART_ContentHost"
        };
        controlTemplate.VisualTree = contentHostElement;
        var textBoxComment = new TextBox
        {
            Padding = new Thickness(-2, 0, -2, 0),
            Template = controlTemplate
        };
        textBoxComment.SetBinding(TextBlock.ForegroundProperty, brushBinding);
        // TextBox.Text binds two-way by default, so user edits are written back to Comment.
        textBoxComment.SetBinding(TextBox.TextProperty, commentBinding);
        textBoxComment.SetBinding(VisibilityProperty, showCommentBinding);
        stackPanel.Children.Add(checkBoxLabel);
        stackPanel.Children.Add(_labelMin);
        stackPanel.Children.Add(_labelMax);
        stackPanel.Children.Add(_labelDelta);
        // The legend shows, top to bottom: check box with label, min, max, delta and comment.
        stackPanel.Children.Add(textBoxComment);

        // Assigning here runs DataPointsPropertyChanged, which subscribes to the empty collection
        // and calls Update; Update only refreshes the color checks because there are no points
        // yet.
        DataPoints = new ObservableCollection<ChartDataPoint>();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        Update();
    }

    /// <summary>
    /// Point offsets depend on the host grids' current sizes, so a canvas resize recomputes every
    /// position.
    /// </summary>
    private void PolylineCanvasOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
    {
        Update();
    }

    /// <summary>
    /// Detaches the handlers the constructor attached: the delete item, every color item, the
    /// canvas resize handler and DataContextChanged.
    /// </summary>
    ~PolylineSeries()
    {
        ((MenuItem)_contextMenu.Items[0]).Click -= DeletePolylineSeriesOnClick;
        foreach (var menuItem in _changeColorMenuItem.Items.OfType<MenuItem>())
            menuItem.Click -= ChangeColorOnClick;
        PolylineCanvas.SizeChanged -= PolylineCanvasOnSizeChanged;
        DataContextChanged -= OnDataContextChanged;
    }

    /// <summary>
    /// Any property change on a subscribed point redraws the whole series unless Update has
    /// suppressed notifications.
    /// </summary>
    private void DataPointPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!_disableDataPointPropertyChanged)
        {
            Update();
        }
    }

    private void DataPointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        Update();
    }

    private static void StaticUpdate(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
        if (dependencyObject is PolylineSeries polylineSerie)
        {
            polylineSerie.Update();
        }
    }

    /// <summary>
    /// Rounds a value to what its format would display by formatting and parsing it back, both in
    /// the current culture. For example, 3.14159 with "F2" gives "3.14", which parses to 3.14. If
    /// the text cannot be parsed, the unrounded value is returned.
    /// </summary>
    private static double ParseFormatted(double value, string format)
    {
        return double.TryParse(value.ToString(format), out var parsed) ? parsed : value;
    }

    /// <summary>
    /// Rebuilds all generated visuals from scratch, so it can be called any number of times. With
    /// no points it only clears them and leaves the min/max/delta texts as they were.
    /// </summary>
    public void Update()
    {
        // Every item under the color menu is a MenuItem, so the cast holds. Clicking a checkable
        // item toggles it, and this loop resets the checks so only the current Brush is marked.
        foreach (var menuItem in _changeColorMenuItem.Items.Cast<MenuItem>()) 
            menuItem.IsChecked = Equals(menuItem.Tag, Brush);

        PolylineCanvas.Children.Clear();
        XAxisGrid.Children.Clear();
        YAxisGrid.Children.Clear();
        HorizontalLinesGrid.Children.Clear();
        if (DataPoints is { Count: > 0 })
        {
            // Works on InternalChartDataPoint copies of a snapshot, so the flags and offsets
            // written below go to the copies, not to the bound ChartDataPoint objects.
            var dataPoints = DataPoints.ToList().Select(chartDataPoint => new InternalChartDataPoint(chartDataPoint.X, chartDataPoint.Y)).ToList();

            // Each bound left as NaN is taken from the data; an explicit MinimumX..MaximumY value
            // is used unchanged.
            var minimumX = double.IsNaN(MinimumX) ? dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Min(c => c.X) : MinimumX;
            var maximumX = double.IsNaN(MaximumX) ? dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Max(c => c.X) : MaximumX;
            var minimumY = double.IsNaN(MinimumY) ? dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Min(c => c.Y) : MinimumY;
            var maximumY = double.IsNaN(MaximumY) ? dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Max(c => c.Y) : MaximumY;
            // A zero-width range would divide by zero in the offset formulas, so it is widened by
            // 2 on each side. If every Y is 5, the range becomes 3..7 and YOffset = H - H*(5-3)/4
            // = H/2, so a flat series plots at mid-height.
            if (minimumX == maximumX)
            {
                minimumX -= 2;
                maximumX += 2;
            }

            if (minimumY == maximumY)
            {
                minimumY -= 2;
                maximumY += 2;
            }

            _disableDataPointPropertyChanged = true;
            // The lambda keeps the accumulator only when it is strictly smaller, so on ties the
            // later point wins: for Y values 1, 4, 1 the third point is flagged as the minimum.
            // The maximum below follows the same rule.
            var minYChartDataPoint = dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Aggregate((current, min) => current.Y < min.Y ? current : min);
            minYChartDataPoint.IsMinYOfSeries = true;
            var maxYChartDataPoint = dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Aggregate((current, max) => current.Y > max.Y ? current : max);
            // With a single point, the same copy is flagged both minimum and maximum, and the
            // marker code then draws it as a down arrow.
            maxYChartDataPoint.IsMaxYOfSeries = true;
            _disableDataPointPropertyChanged = false;

            if (ShowMinMaxDelta)
            {
                // Y is formatted with YStringFormat, but the X in parentheses uses default
                // formatting.
                _labelMin.Text = $"Min: {minYChartDataPoint.Y.ToString(YStringFormat)} ({minYChartDataPoint.X})";
                _labelMax.Text = $"Max: {maxYChartDataPoint.Y.ToString(YStringFormat)} ({maxYChartDataPoint.X})";
                // The difference is taken from rounded values so it agrees with the displayed min
                // and max. With "F2", min 1.004 and max 2.006 give 2.01 - 1.00 = 1.01 instead of
                // 1.002 shown as "1.00".
                _labelDelta.Text = "∆: " + (ParseFormatted(maxYChartDataPoint.Y, YStringFormat) - ParseFormatted(minYChartDataPoint.Y, YStringFormat)).ToString(YStringFormat);
            }

            var points = new PointCollection();
            // Clone gives a modifiable copy, so setting 25% opacity for grid lines leaves
            // YAxisBrush itself unchanged. YAxisBrush must be non-null whenever there are points,
            // because this runs even with ShowYAxis off.
            var gridColorBrush = YAxisBrush.Clone();
            gridColorBrush.Opacity = 0.25;
            if (ShowYAxis)
            {
                // Draws 11 evenly spaced ticks at tenths of the range, from minimumY at the bottom
                // (i = 0) to maximumY at the top (i = 10). For the range 0..50 the labels are 0,
                // 5, 10, up to 50.
                for (var i = 0; i < 11; i++)
                {
                    var stackPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };
                    var textBlock = new TextBlock
                    {
                        Foreground = YAxisBrush,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Margin = new Thickness(0, 0, 2, 0),
                        Text = (minimumY + (maximumY - minimumY) * i / 10).ToString(YStringFormat),
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    // Measuring first makes DesiredSize available, so the label can be shifted up
                    // by half its height to center it on its tick.
                    textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    textBlock.RenderTransform = new TranslateTransform(0, ParentGridLeft.ActualHeight - ParentGridLeft.ActualHeight * i / 10 - textBlock.DesiredSize.Height / 2);
                    stackPanel.Children.Add(textBlock);
                    stackPanel.Children.Add(new Rectangle
                    {
                        Fill = YAxisBrush,
                        Height = 2,
                        RenderTransform = new TranslateTransform(0, ParentGridLeft.ActualHeight - ParentGridLeft.ActualHeight * i / 10 - 1),
                        VerticalAlignment = VerticalAlignment.Top,
                        Width = 6
                    });
                    YAxisGrid.Children.Add(stackPanel);

                    // Horizontal lines are only drawn together with the Y axis, since they share
                    // its loop and positions; Stretch.Fill with X2 = 1 stretches each line across
                    // the grid's width.
                    if (ShowHorizontalLines)
                        HorizontalLinesGrid.Children.Add(new Line
                        {
                            RenderTransform = new TranslateTransform(0, ParentGridHorizontalLines.ActualHeight - ParentGridHorizontalLines.ActualHeight * i / 10 - 1),
                            Stretch = Stretch.Fill,
                            Stroke = gridColorBrush,
                            StrokeThickness = 2,
                            VerticalAlignment = VerticalAlignment.Top,
                            X2 = 1
                        });
                }
            }
            // Points are connected in collection order, not sorted by X, so an unsorted collection
            // draws a line that doubles back.
            foreach (var dataPoint in dataPoints)
            {
                // Positions use the values rounded to their display format, so markers sit where
                // their labels say.
                var valueX = ParseFormatted(dataPoint.X, XStringFormat);
                var valueY = ParseFormatted(dataPoint.Y, YStringFormat);
                _disableDataPointPropertyChanged = true;
                // Maps X linearly onto the drawing grid's width: with width 200, range 0..10 and X
                // = 2.5, XOffset = 200 * 2.5 / 10 = 50.
                dataPoint.XOffset = (ParentGridDraw?.ActualWidth ?? 0) * (valueX - minimumX) / (maximumX - minimumX);
                // Canvas Y grows downward, so the value is subtracted from the height: with height
                // 100, range 0..10 and Y = 2.5, YOffset = 100 - 25 = 75.
                dataPoint.YOffset = (ParentGridDraw?.ActualHeight ?? 0) - (ParentGridDraw?.ActualHeight ?? 0) * (valueY - minimumY) / (maximumY - minimumY);

                // X-axis ticks are placed at each data point's X rather than at even intervals, so
                // they follow the actual sample positions.
                if (ShowXAxis)
                {
                    var stackPanel = new StackPanel();
                    var rectangle = new Rectangle
                    {
                        Fill = XAxisBrush,
                        Height = 6,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        RenderTransform = new TranslateTransform(dataPoint.XOffset - 1, 0),
                        Width = 2
                    };
                    stackPanel.Children.Add(rectangle);
                    var textBlock = new TextBlock
                    {
                        Foreground = XAxisBrush,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        LayoutTransform = new RotateTransform(-90),
                        Margin = new Thickness(0, 2, 0, 0),
                        Text = dataPoint.X.ToString(XStringFormat),
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    textBlock.RenderTransform = new TranslateTransform(dataPoint.XOffset - textBlock.DesiredSize.Width / 2, 0);
                    stackPanel.Children.Add(textBlock);
                    XAxisGrid.Children.Add(stackPanel);
                }

                _disableDataPointPropertyChanged = false;
                points.Add(new Point(dataPoint.XOffset, dataPoint.YOffset));

                if (ShowDataPoints)
                {
                    // Minimum and maximum points get arrow markers while all other points get
                    // small dots; IsMinYOfSeries is checked first, so a point flagged as both
                    // shows a down arrow.
                    Shape shape;

                    if (dataPoint.IsMinYOfSeries || dataPoint.IsMaxYOfSeries)
                    {
                        shape = new Polygon
                        {
                            Fill = Brushes.White,
                            Stroke = Brush,
                            StrokeThickness = 2,
                            Points = dataPoint.IsMinYOfSeries ? _downArrow : _upArrow,
                            Stretch = Stretch.Fill,
                            Width = 10,
                            Height = 10
                        };
                    }
                    else
                    {
                        shape = new Ellipse
                        {
                            Fill = Brush,
                            Width = 6,
                            Height = 6
                        };
                    }

                    // Width and Height are set explicitly on both shape kinds, so halving them
                    // centers the marker on the point.
                    Canvas.SetLeft(shape, dataPoint.XOffset - shape.Width / 2);
                    Canvas.SetTop(shape, dataPoint.YOffset - shape.Height / 2);
                    // The polyline is added after the markers with the default z-index, so this
                    // keeps the markers drawn above the line.
                    Panel.SetZIndex(shape, 1);
                    PolylineCanvas.Children.Add(shape);

                    if (ShowDataPointLabelX || ShowDataPointLabelY)
                    {
                        // The point labels are not placed on the canvas; they become the marker's
                        // tooltip content.
                        var toolTipStackPanel = new StackPanel();

                        if (ShowDataPointLabelX)
                        {
                            var textBlock = new TextBlock
                            {
                                Foreground = Brush,
                                Text = dataPoint.X.ToString(XStringFormat)
                            };
                            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            Canvas.SetLeft(textBlock, dataPoint.XOffset - textBlock.DesiredSize.Height / 2);
                            Canvas.SetTop(textBlock, dataPoint.YOffset + textBlock.DesiredSize.Width + 5 + (dataPoint.IsMinYOfSeries || dataPoint.IsMaxYOfSeries ? 2 : 0));
                            toolTipStackPanel.Children.Add(textBlock);
                        }

                        if (ShowDataPointLabelY)
                        {
                            var textBlock = new TextBlock
                            {
                                Foreground = Brush,
                                Text = dataPoint.Y.ToString(YStringFormat)
                            };
                            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            Canvas.SetLeft(textBlock, dataPoint.XOffset - textBlock.DesiredSize.Width / 2);
                            Canvas.SetTop(textBlock, dataPoint.YOffset - textBlock.DesiredSize.Height - 3 - (dataPoint.IsMinYOfSeries || dataPoint.IsMaxYOfSeries ? 2 : 0));
                            // Inserting at index 0 puts the Y label above the X label when both
                            // are shown.
                            toolTipStackPanel.Children.Insert(0, textBlock);
                        }

                        // A zero delay makes the tooltip appear as soon as the pointer reaches the
                        // marker.
                        ToolTipService.SetInitialShowDelay(shape, 0);
                        shape.ToolTip = toolTipStackPanel;
                    }
                }
            }

            // One polyline joins all computed points and is drawn with the series Brush.
            PolylineCanvas.Children.Add(new Polyline
            {
                Points = points,
                Stroke = Brush,
                StrokeThickness = 2
            });

            if (ShowCurrent)
            {
                // The readout uses the last point in collection order; its YOffset was set in the
                // loop above, so the text aligns with the end of the line, centered by half its
                // measured height.
                var lastChartDataPoint = dataPoints.DefaultIfEmpty(_defaultChartDataPoint).Last();
                CurrentValueTextBlock.Text = lastChartDataPoint.Y.ToString(YStringFormat);
                CurrentValueTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                CurrentValueTextBlock.RenderTransform = new TranslateTransform(0, lastChartDataPoint.YOffset - CurrentValueTextBlock.DesiredSize.Height / 2);
            }
        }
    }
}
