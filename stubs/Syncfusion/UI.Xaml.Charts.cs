// Stand-in for Syncfusion's WPF charts (no registry serves them): the chart, its axes, series, legend
// and annotations hold what is set on them (they draw no plot, only the legend), with only the members
// this project uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Syncfusion.UI.Xaml.Charts;

/// <summary>
/// Holds its header, axes, series, legend and annotations as logical children, so that bindings set
/// on them in XAML see the chart's data context. Series written as its content join Series. It shows
/// its legend, which lists one LegendItem per series.
/// </summary>
[ContentProperty(nameof(Series))]
public class SfChart : Control, ICloneable
{
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(SfChart), new PropertyMetadata(null, OnPartChanged));
    public static readonly DependencyProperty PrimaryAxisProperty = DependencyProperty.Register(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null, OnPartChanged));
    public static readonly DependencyProperty SecondaryAxisProperty = DependencyProperty.Register(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null, OnPartChanged));
    public static readonly DependencyProperty LegendProperty = DependencyProperty.Register(nameof(Legend), typeof(object), typeof(SfChart), new PropertyMetadata(null, OnPartChanged));

    public SfChart()
    {
        Series.CollectionChanged += OnPartsChanged;
        Annotations.CollectionChanged += OnPartsChanged;
        // The template holds only a presenter for Legend, so axes, series, strip lines and
        // annotations are kept but never drawn, unlike Syncfusion's chart, which plots them.
        var legend = new FrameworkElementFactory(typeof(ContentPresenter));
        legend.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(LegendProperty));
        Template = new ControlTemplate(typeof(SfChart)) { VisualTree = legend };
    }

    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
    public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
    public object Legend { get => GetValue(LegendProperty); set => SetValue(LegendProperty, value); }
    public ObservableCollection<ChartSeries> Series { get; } = new();
    public ObservableCollection<LineAnnotation> Annotations { get; } = new();

    /// <summary>The plot area; with nothing drawn around it, the whole chart.</summary>
    public Rect SeriesClipRect => new(0, 0, ActualWidth, ActualHeight);

    protected override IEnumerator LogicalChildren =>
        new object[] { Header, PrimaryAxis, SecondaryAxis, Legend }.OfType<FrameworkElement>().Concat<object>(Series).Concat(Annotations).GetEnumerator();

    private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var chart = (SfChart)d;
        if (e.OldValue is FrameworkElement oldPart)
        {
            chart.RemoveLogicalChild(oldPart);
        }

        if (e.NewValue is FrameworkElement newPart && newPart.Parent is null)
        {
            chart.AddLogicalChild(newPart);
        }

        if (e.Property == LegendProperty)
        {
            chart.UpdateLegend();
        }
    }

    private void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var part in e.OldItems?.OfType<FrameworkElement>() ?? Enumerable.Empty<FrameworkElement>())
        {
            RemoveLogicalChild(part);
        }

        foreach (var part in e.NewItems?.OfType<FrameworkElement>() ?? Enumerable.Empty<FrameworkElement>())
        {
            AddLogicalChild(part);
        }

        if (sender == Series)
        {
            UpdateLegend();
        }
    }

    private void UpdateLegend()
    {
        if (Legend is ChartLegend legend)
        {
            legend.ItemsSource = Series.Select(s => new LegendItem(s)).ToList();
        }
    }

    /// <summary>
    /// The axis value at a point of the plot area: across the axis's Minimum..Maximum, or across the
    /// series values when those are not set. NaN when the axis has no range.
    /// </summary>
    public double PointToValue(ChartAxis axis, Point point)
    {
        bool horizontal = axis == PrimaryAxis;
        var (min, max) = axis.GetRange(Series.Where(s => s.IsSeriesVisible).SelectMany(s => s.GetValues(horizontal)));
        double length = horizontal ? SeriesClipRect.Width : SeriesClipRect.Height;
        if (double.IsNaN(min) || length <= 0)
        {
            return double.NaN;
        }

        double ratio = horizontal ? point.X / length : 1 - point.Y / length;
        return min + ratio * (max - min);
    }

    /// <summary>Writes the chart as an image, the format taken from the file extension (BMP when unknown).</summary>
    public void Save(string fileName)
    {
        BitmapEncoder encoder = Path.GetExtension(fileName).ToLowerInvariant() switch
        {
            ".png" => new PngBitmapEncoder(),
            ".jpg" or ".jpeg" => new JpegBitmapEncoder(),
            ".gif" => new GifBitmapEncoder(),
            ".tif" or ".tiff" => new TiffBitmapEncoder(),
            _ => new BmpBitmapEncoder()
        };
        using var file = File.Create(fileName);
        Save(file, encoder);
    }

    public void Save(Stream stream, BitmapEncoder encoder)
    {
        double width = ActualWidth > 0 ? ActualWidth : Width, height = ActualHeight > 0 ? ActualHeight : Height;
        var bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);
        // The bitmap shows only what this chart draws, which is at most its legend, not the
        // plotted series a saved Syncfusion chart contains.
        bitmap.Render(this);
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        encoder.Save(stream);
    }

    /// <summary>A new chart holding copies of this one's settings, axes, series, legend and annotations.</summary>
    public object Clone()
    {
        var clone = ChartCloning.CopyValues(this, new SfChart(), HeaderProperty, PrimaryAxisProperty, SecondaryAxisProperty, LegendProperty);
        clone.Header = Header is ICloneable header ? header.Clone() : Header is FrameworkElement ? null : Header;
        clone.PrimaryAxis = (ChartAxis)PrimaryAxis?.Clone();
        clone.SecondaryAxis = (ChartAxis)SecondaryAxis?.Clone();
        clone.Legend = Legend is ICloneable legend ? legend.Clone() : null;
        foreach (var series in Series)
        {
            clone.Series.Add((ChartSeries)series.Clone());
        }

        foreach (var annotation in Annotations)
        {
            clone.Annotations.Add((LineAnnotation)annotation.Clone());
        }

        return clone;
    }
}

internal static class ChartCloning
{
    /// <summary>
    /// Copies the plain settings (properties of this assembly that are not dependency properties) and the
    /// locally set values and bindings of source onto target, except the given properties.
    /// </summary>
    internal static T CopyValues<T>(T source, T target, params DependencyProperty[] skip) where T : DependencyObject
    {
        foreach (var plain in source.GetType().GetProperties().Where(p => p.DeclaringType.Assembly == typeof(SfChart).Assembly && p.CanWrite && p.CanRead
            && p.DeclaringType.GetField(p.Name + "Property") is null))
        {
            plain.SetValue(target, plain.GetValue(source));
        }

        var values = source.GetLocalValueEnumerator();
        while (values.MoveNext())
        {
            var property = values.Current.Property;
            if (property.ReadOnly || skip.Contains(property) || property == FrameworkElement.NameProperty)
            {
                continue;
            }

            if (BindingOperations.GetBindingBase(source, property) is { } binding)
            {
                BindingOperations.SetBinding(target, property, binding);
            }
            else
            {
                target.SetValue(property, values.Current.Value);
            }
        }

        return target;
    }

    internal static IEnumerable<double> ToDoubles(IEnumerable values) => values.Cast<object>().Select(v => v switch
    {
        DateTime time => time.ToOADate(),
        DateTimeOffset time => time.DateTime.ToOADate(),
        IConvertible number => Convert.ToDouble(number),
        _ => double.NaN
    }).Where(v => !double.IsNaN(v));
}

public class ChartAxis : Control, ICloneable
{
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(ChartAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty LabelFormatProperty = DependencyProperty.Register(nameof(LabelFormat), typeof(string), typeof(ChartAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register(nameof(ShowGridLines), typeof(bool), typeof(ChartAxis), new PropertyMetadata(true));
    public static readonly DependencyProperty AxisLineStyleProperty = DependencyProperty.Register(nameof(AxisLineStyle), typeof(Style), typeof(ChartAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty MajorGridLineStyleProperty = DependencyProperty.Register(nameof(MajorGridLineStyle), typeof(Style), typeof(ChartAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty MajorTickLineStyleProperty = DependencyProperty.Register(nameof(MajorTickLineStyle), typeof(Style), typeof(ChartAxis), new PropertyMetadata(null));

    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public string LabelFormat { get => (string)GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
    public bool ShowGridLines { get => (bool)GetValue(ShowGridLinesProperty); set => SetValue(ShowGridLinesProperty, value); }
    public Style AxisLineStyle { get => (Style)GetValue(AxisLineStyleProperty); set => SetValue(AxisLineStyleProperty, value); }
    public Style MajorGridLineStyle { get => (Style)GetValue(MajorGridLineStyleProperty); set => SetValue(MajorGridLineStyleProperty, value); }
    public Style MajorTickLineStyle { get => (Style)GetValue(MajorTickLineStyleProperty); set => SetValue(MajorTickLineStyleProperty, value); }
    public ObservableCollection<ChartStripLine> StripLines { get; } = new();

    /// <summary>The axis range: the set Minimum and Maximum, else the range of the given series values.</summary>
    internal virtual (double Min, double Max) GetRange(IEnumerable<double> seriesValues)
    {
        var values = seriesValues.ToList();
        return values.Count == 0 ? (double.NaN, double.NaN) : (values.Min(), values.Max());
    }

    public object Clone()
    {
        var clone = ChartCloning.CopyValues(this, (ChartAxis)Activator.CreateInstance(GetType()));
        foreach (var stripLine in StripLines)
        {
            clone.StripLines.Add(stripLine.Clone());
        }

        return clone;
    }
}

public class NumericalAxis : ChartAxis
{
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty LabelsSourceProperty = DependencyProperty.Register(nameof(LabelsSource), typeof(object), typeof(NumericalAxis), new PropertyMetadata(null));

    public double? Minimum { get => (double?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double? Maximum { get => (double?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public object LabelsSource { get => GetValue(LabelsSourceProperty); set => SetValue(LabelsSourceProperty, value); }

    internal override (double Min, double Max) GetRange(IEnumerable<double> seriesValues)
    {
        var (min, max) = Minimum is null || Maximum is null ? base.GetRange(seriesValues) : (double.NaN, double.NaN);
        return (Minimum ?? min, Maximum ?? max);
    }
}

public class DateTimeAxis : ChartAxis
{
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(DateTime?), typeof(DateTimeAxis), new PropertyMetadata(null));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(DateTime?), typeof(DateTimeAxis), new PropertyMetadata(null));

    /// <summary>
    /// GetRange is not overridden here, so PointToValue on a DateTimeAxis always uses the series
    /// values even when Minimum and Maximum are set, unlike Syncfusion's DateTimeAxis, whose range
    /// follows them.
    /// </summary>
    public DateTime? Minimum { get => (DateTime?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public DateTime? Maximum { get => (DateTime?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
}

/// <summary>A band across the axis from Start over Width.</summary>
public class ChartStripLine
{
    public string Name { get; set; } = string.Empty;
    public object Label { get; set; }
    public VerticalAlignment LabelVerticalAlignment { get; set; }
    public Brush Background { get; set; }
    public double Opacity { get; set; } = 1;
    public double Start { get; set; }
    public double Width { get; set; }
    public bool IsPixelWidth { get; set; }

    internal ChartStripLine Clone() => (ChartStripLine)MemberwiseClone();
}

/// <summary>A series of the records in ItemsSource, plotted at their XBindingPath and YBindingPath values.</summary>
public class ChartSeries : Control, ICloneable
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty XBindingPathProperty = DependencyProperty.Register(nameof(XBindingPath), typeof(string), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty YBindingPathProperty = DependencyProperty.Register(nameof(YBindingPath), typeof(string), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty InteriorProperty = DependencyProperty.Register(nameof(Interior), typeof(Brush), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(ChartSeries), new PropertyMetadata(1.0));
    public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(ChartSeries), new PropertyMetadata(null));
    public static readonly DependencyProperty IsSeriesVisibleProperty = DependencyProperty.Register(nameof(IsSeriesVisible), typeof(bool), typeof(ChartSeries), new PropertyMetadata(true));
    public static readonly DependencyProperty VisibilityOnLegendProperty = DependencyProperty.Register(nameof(VisibilityOnLegend), typeof(Visibility), typeof(ChartSeries), new PropertyMetadata(Visibility.Visible));

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
    public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
    public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    public Brush Interior { get => (Brush)GetValue(InteriorProperty); set => SetValue(InteriorProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
    public bool IsSeriesVisible { get => (bool)GetValue(IsSeriesVisibleProperty); set => SetValue(IsSeriesVisibleProperty, value); }
    public Visibility VisibilityOnLegend { get => (Visibility)GetValue(VisibilityOnLegendProperty); set => SetValue(VisibilityOnLegendProperty, value); }

    /// <summary>The records' X (or Y) values, as numbers.</summary>
    internal IEnumerable<double> GetValues(bool x)
    {
        string path = x ? XBindingPath : YBindingPath;
        if (ItemsSource is null || string.IsNullOrEmpty(path))
        {
            return Enumerable.Empty<double>();
        }

        return ChartCloning.ToDoubles(ItemsSource.Cast<object>().Where(r => r is not null).Select(r => TypeDescriptor.GetProperties(r)[path]?.GetValue(r)).Where(v => v is not null));
    }

    public object Clone() => ChartCloning.CopyValues(this, (ChartSeries)Activator.CreateInstance(GetType()));
}

/// <summary>
/// FastLineSeries, FastLineBitmapSeries and LineSeries add nothing to ChartSeries here and differ
/// only by type, whereas Syncfusion renders each of them in its own way.
/// </summary>
public class FastLineSeries : ChartSeries
{
}

public class FastLineBitmapSeries : ChartSeries
{
}

public class LineSeries : ChartSeries
{
}

/// <summary>A series of points; SegmentEnter, DragDelta and DragEnd are its pointer events (this stand-in draws no points to drag).</summary>
public class ScatterSeries : ChartSeries
{
    public double ScatterWidth { get; set; } = 10;
    public double ScatterHeight { get; set; } = 10;
    public bool ShowTooltip { get; set; }
    public bool EnableSegmentDragging { get; set; }
    public bool ListenPropertyChange { get; set; }
    public bool UpdateSource { get; set; }

    /// <summary>
    /// No code in this chart raises SegmentEnter, DragDelta or DragEnd, so handlers attached to
    /// them never run, whereas Syncfusion's ScatterSeries raises them on pointer input.
    /// </summary>
    public event EventHandler<XySegmentEnterEventArgs> SegmentEnter;
    public event EventHandler<DragDelta> DragDelta;
    public event EventHandler<ChartDragEndEventArgs> DragEnd;
}

public class XySegmentEnterEventArgs : EventArgs
{
}

public class DragDelta : CancelEventArgs
{
}

public class XyDeltaDragEventArgs : DragDelta
{
    public object NewXValue { get; set; }
}

public class ChartDragEndEventArgs : EventArgs
{
}

public class ChartXyDragEndEventArgs : ChartDragEndEventArgs
{
    public object NewXValue { get; set; }
}

public enum ChartDock
{
    Left,
    Top,
    Right,
    Bottom
}

/// <summary>Shows the LegendItems of its chart through ItemTemplate, each while its series' VisibilityOnLegend is Visible.</summary>
public class ChartLegend : ItemsControl, ICloneable
{
    /// <summary>
    /// DockPosition is only stored: the legend fills the chart's template whatever its value,
    /// unlike Syncfusion, which places the legend on that side of the plot.
    /// </summary>
    public ChartDock DockPosition { get; set; } = ChartDock.Top;

    public object Clone() => ChartCloning.CopyValues(this, new ChartLegend());

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        BindingOperations.SetBinding(element, VisibilityProperty, new Binding(nameof(ChartSeries.VisibilityOnLegend)) { Source = ((LegendItem)item).Series });
    }
}

/// <summary>What a legend shows for one series: its Interior and Label, kept in step with the series.</summary>
public class LegendItem : DependencyObject
{
    public static readonly DependencyProperty InteriorProperty = DependencyProperty.Register(nameof(Interior), typeof(Brush), typeof(LegendItem), new PropertyMetadata(null));
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(LegendItem), new PropertyMetadata(null));

    public LegendItem(ChartSeries series)
    {
        Series = series;
        BindingOperations.SetBinding(this, InteriorProperty, new Binding(nameof(Interior)) { Source = series });
        BindingOperations.SetBinding(this, LabelProperty, new Binding(nameof(Label)) { Source = series });
    }

    public ChartSeries Series { get; }
    public Brush Interior => (Brush)GetValue(InteriorProperty);
    public string Label => (string)GetValue(LabelProperty);
}

/// <summary>A line across the plot at X1 (vertical) or Y1 (horizontal).</summary>
public class LineAnnotation : FrameworkElement, ICloneable
{
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(LineAnnotation), new PropertyMetadata(null));
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(LineAnnotation), new PropertyMetadata(1.0));
    public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(LineAnnotation), new PropertyMetadata(null));
    public static readonly DependencyProperty X1Property = DependencyProperty.Register(nameof(X1), typeof(object), typeof(LineAnnotation), new PropertyMetadata(null));
    public static readonly DependencyProperty Y1Property = DependencyProperty.Register(nameof(Y1), typeof(object), typeof(LineAnnotation), new PropertyMetadata(null));

    public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
    public object X1 { get => GetValue(X1Property); set => SetValue(X1Property, value); }
    public object Y1 { get => GetValue(Y1Property); set => SetValue(Y1Property, value); }
    public bool ShowAxisLabel { get; set; }

    public object Clone() => ChartCloning.CopyValues(this, (LineAnnotation)Activator.CreateInstance(GetType()));
}

public class HorizontalLineAnnotation : LineAnnotation
{
}

public class VerticalLineAnnotation : LineAnnotation
{
}
