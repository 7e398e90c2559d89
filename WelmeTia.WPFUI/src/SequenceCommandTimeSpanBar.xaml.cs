/*
 * A WPF user control that draws one command's time window as a bar on the sequence timeline, with
 * a dashed vertical line at the current counting time. Setting the TimeSpan dependency property
 * runs a coerce callback, which copies the value into TimeSpanForLocal. That setter raises
 * PropertyChanged for every computed property so bound views re-read them, and the size-change
 * handler triggers the same refresh. All geometry is recomputed on each read from ActualWidth,
 * ActualHeight and the stored CommandTimeSpan, with zero-sized results when none is stored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelmeTia.Devices.Sequence;

#nullable disable
namespace WelmeTia.WPFUI
{
  public partial class SequenceCommandTimeSpanBar : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// The coerce callback serves as the change hook, because coercion runs on every set. A null
    /// value is not forwarded, so clearing TimeSpan keeps the previous local span.
    /// </summary>
    public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register(nameof (TimeSpan), typeof (CommandTimeSpan), typeof (SequenceCommandTimeSpanBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null, new CoerceValueCallback(SequenceCommandTimeSpanBar.OnTimeSpanCoerced)));

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string nameOfProperty)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(nameOfProperty));
    }

    public SequenceCommandTimeSpanBar()
    {
      // A dash pattern of 2 on and 3 off, measured in multiples of the stroke thickness. It is
      // assigned here because LineStrokeArray has only a getter.
      DoubleCollection doubleCollection = new DoubleCollection();
      doubleCollection.Add(2.0);
      doubleCollection.Add(3.0);
      this.LineStrokeArray = doubleCollection;
      this.InitializeComponent();
    }

    private static object OnTimeSpanCoerced(DependencyObject d, object value)
    {
      if (value is CommandTimeSpan commandTimeSpan)
        ((SequenceCommandTimeSpanBar) d).TimeSpanForLocal = commandTimeSpan;
      return value;
    }

    private CommandTimeSpan _TimeSpanForLocal { get; set; }

    public CommandTimeSpan TimeSpanForLocal
    {
      get => this._TimeSpanForLocal;
      set
      {
        this._TimeSpanForLocal = value;
        this.Refresh();
      }
    }

    public CommandTimeSpan TimeSpan
    {
      get => this.GetValue(SequenceCommandTimeSpanBar.TimeSpanProperty) is CommandTimeSpan commandTimeSpan ? commandTimeSpan : null;
      set => this.SetValue(SequenceCommandTimeSpanBar.TimeSpanProperty, value);
    }

    public Thickness MarginForBar
    {
      get
      {
        // The default right margin equals the full width, which collapses the bar when no span is
        // set.
        Thickness thickness = new Thickness(0.0, 0.0, this.ActualWidth, 0.0);
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        if (timeSpanForLocal != null)
        {
          // For example, with width 200 and SequenceEndTime 10 the scale is 20 px per unit, so a
          // command from 2 to 5 gives Left 40 and Right 200 − 100 = 100.
          double pixelsPerTimeUnit = this.ActualWidth / timeSpanForLocal.SequenceEndTime;
          thickness.Left = timeSpanForLocal.CommandStartTime * pixelsPerTimeUnit;
          thickness.Right = this.ActualWidth - timeSpanForLocal.CommandEndTime * pixelsPerTimeUnit;
          thickness.Top = (this.ActualHeight - this.BarHeight) / 2.0;
          // When the margins leave less than 1 px, the right margin is reduced by 1 so a sliver of
          // the bar stays visible, matching BarWidth's 1 px minimum.
          if (thickness.Left + thickness.Right > this.ActualWidth - 1.0)
            thickness.Right -= 1.0;
        }
        return thickness;
      }
    }

    public int BarMax
    {
      get
      {
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        return timeSpanForLocal != null ? (int) timeSpanForLocal.CommandEndTime : 0;
      }
    }

    public int BarMin
    {
      get
      {
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        return timeSpanForLocal != null ? (int) timeSpanForLocal.CommandStartTime : 0;
      }
    }

    public int BarProgress
    {
      get
      {
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        if (timeSpanForLocal == null)
          return 0;
        // Clamps the counting time into [CommandStartTime, CommandEndTime] and truncates it to
        // int, consistent with BarMin and BarMax.
        if (timeSpanForLocal.CurrentCountingTime > timeSpanForLocal.CommandEndTime)
          return (int) timeSpanForLocal.CommandEndTime;
        return timeSpanForLocal.CurrentCountingTime < timeSpanForLocal.CommandStartTime ? (int) timeSpanForLocal.CommandStartTime : (int) timeSpanForLocal.CurrentCountingTime;
      }
    }

    public double BarWidth
    {
      get
      {
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        if (timeSpanForLocal == null)
          return 0.0;
        // For example, start 2, end 5 and sequence end 10 give a fraction of 0.3, which is 60 px
        // at width 200.
        double widthFraction = (timeSpanForLocal.CommandEndTime - timeSpanForLocal.CommandStartTime) / timeSpanForLocal.SequenceEndTime;
        double barWidth = this.ActualWidth * widthFraction;
        if (barWidth < 1.0)
          barWidth = 1.0;
        return barWidth;
      }
    }

    public double BarHeight => this.ActualHeight * 0.3;

    public double LineX
    {
      get
      {
        CommandTimeSpan timeSpanForLocal = this.TimeSpanForLocal;
        if (timeSpanForLocal == null)
          return 0.0;
        if (timeSpanForLocal.CurrentCountingTime < 0.0)
          return 0.0;
        // Times outside [0, SequenceEndTime] map to x = 0, and LineStrokeThickness treats x = 0 as
        // hidden.
        return timeSpanForLocal.CurrentCountingTime > timeSpanForLocal.SequenceEndTime ? 0.0 : this.ActualWidth / timeSpanForLocal.SequenceEndTime * timeSpanForLocal.CurrentCountingTime;
      }
    }

    public double LineY1 => 0.0;

    public double LineY2 => this.ActualHeight;

    public DoubleCollection LineStrokeArray { get; }

    public Brush LineStroke => this.Foreground;

    public double LineStrokeThickness
    {
      // A zero thickness hides the line whenever LineX falls at 0 or beyond the control's width.
      get => this.LineX > 0.0 && this.LineX <= this.ActualWidth ? 0.8 : 0.0;
    }

    private void Refresh()
    {
      // Every derived name is raised, including the constant ones, because any of them may depend
      // on the size or on the time span.
      this.OnPropertyChanged("TimeSpanForLocal");
      this.OnPropertyChanged("MarginForBar");
      this.OnPropertyChanged("BarMax");
      this.OnPropertyChanged("BarMin");
      this.OnPropertyChanged("BarProgress");
      this.OnPropertyChanged("BarWidth");
      this.OnPropertyChanged("BarHeight");
      this.OnPropertyChanged("LineX");
      this.OnPropertyChanged("LineY1");
      this.OnPropertyChanged("LineY2");
      this.OnPropertyChanged("LineStrokeArray");
      this.OnPropertyChanged("LineStroke");
      this.OnPropertyChanged("LineStrokeThickness");
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e) => this.Refresh();
  }
}
