// Stand-in for Syncfusion's WPF input controls (no registry serves them): only the members this project uses.
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Syncfusion.Windows.Controls.Input;

public enum AutoCompleteMode
{
    None,
    Suggest
}

/// <summary>The list of suggestions an SfTextBoxExt opens below its text.</summary>
public class SuggestionBox : ListBox
{
}

/// <summary>
/// A text box that, in Suggest mode, lists the AutoCompleteSource entries whose SearchItemPath value
/// starts with the typed text in a popup (template parts PART_Popup and PART_SuggestionBox), and shows
/// Watermark while empty.
/// </summary>
public class SfTextBoxExt : TextBox
{
    public static readonly DependencyProperty AutoCompleteSourceProperty = DependencyProperty.Register(nameof(AutoCompleteSource), typeof(IEnumerable), typeof(SfTextBoxExt), new PropertyMetadata(null));
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(SfTextBoxExt), new PropertyMetadata(null));

    private Popup popup;
    private SuggestionBox suggestions;
    private bool committing;

    public SfTextBoxExt() => Template = CreateTemplate();

    public IEnumerable AutoCompleteSource { get => (IEnumerable)GetValue(AutoCompleteSourceProperty); set => SetValue(AutoCompleteSourceProperty, value); }
    public object Watermark { get => GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
    public AutoCompleteMode AutoCompleteMode { get; set; }
    public string SearchItemPath { get; set; }

    private static ControlTemplate CreateTemplate()
    {
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
        border.AppendChild(new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost"));
        var watermark = new FrameworkElementFactory(typeof(ContentPresenter), "PART_Watermark");
        watermark.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(WatermarkProperty));
        watermark.SetValue(IsHitTestVisibleProperty, false);
        watermark.SetValue(OpacityProperty, 0.5);
        watermark.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
        watermark.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        watermark.SetValue(VisibilityProperty, Visibility.Collapsed);
        var popup = new FrameworkElementFactory(typeof(Popup), "PART_Popup");
        popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
        popup.SetValue(Popup.StaysOpenProperty, false);
        popup.AppendChild(new FrameworkElementFactory(typeof(SuggestionBox), "PART_SuggestionBox"));
        var root = new FrameworkElementFactory(typeof(Grid));
        root.AppendChild(border);
        root.AppendChild(watermark);
        root.AppendChild(popup);
        var template = new ControlTemplate(typeof(SfTextBoxExt)) { VisualTree = root };
        template.Triggers.Add(new Trigger { Property = TextProperty, Value = string.Empty, Setters = { new Setter(VisibilityProperty, Visibility.Visible, "PART_Watermark") } });
        return template;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        popup = GetTemplateChild("PART_Popup") as Popup;
        suggestions = GetTemplateChild("PART_SuggestionBox") as SuggestionBox;
        if (popup is not null && suggestions is not null)
        {
            popup.PlacementTarget = this;
            suggestions.PreviewMouseLeftButtonUp += (_, _) => Commit();
        }
    }

    private string GetSearchText(object item) =>
        (string.IsNullOrEmpty(SearchItemPath) ? item : TypeDescriptor.GetProperties(item)[SearchItemPath]?.GetValue(item))?.ToString() ?? string.Empty;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (committing || popup is null || suggestions is null || AutoCompleteMode == AutoCompleteMode.None || AutoCompleteSource is null)
        {
            return;
        }

        var matches = string.IsNullOrEmpty(Text) ? new List<object>() :
            AutoCompleteSource.Cast<object>().Where(i => i is not null && GetSearchText(i).StartsWith(Text, StringComparison.CurrentCultureIgnoreCase)).ToList();
        suggestions.DisplayMemberPath = SearchItemPath;
        suggestions.ItemsSource = matches;
        popup.IsOpen = matches.Count > 0 && IsKeyboardFocusWithin;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        if (e.Handled || popup?.IsOpen != true)
        {
            return;
        }

        switch (e.Key)
        {
            case Key.Down:
            case Key.Up:
                suggestions.SelectedIndex = Math.Clamp(suggestions.SelectedIndex + (e.Key == Key.Down ? 1 : -1), 0, suggestions.Items.Count - 1);
                suggestions.ScrollIntoView(suggestions.SelectedItem);
                e.Handled = true;
                break;
            case Key.Enter:
                Commit();
                e.Handled = true;
                break;
            case Key.Escape:
                popup.IsOpen = false;
                e.Handled = true;
                break;
        }
    }

    private void Commit()
    {
        if (suggestions.SelectedItem is { } item)
        {
            committing = true;
            Text = GetSearchText(item);
            CaretIndex = Text.Length;
            committing = false;
        }

        popup.IsOpen = false;
    }
}

public enum SliderSnapsTo
{
    Ticks,
    StepValues
}

public enum TickPlacement
{
    None = 0,
    BottomRight = 2
}

public enum ValuePlacement
{
    TopLeft,
    BottomRight
}

/// <summary>
/// A slider moving in StepFrequency steps. With ShowRange it edits the range RangeStart..RangeEnd
/// instead: moving the thumb moves the nearer end, and RangeChanged reports the new range.
/// </summary>
public class SfRangeSlider : Slider
{
    public event EventHandler<RangeChangedEventArgs> RangeChanged;

    public double StepFrequency { get; set; }
    public SliderSnapsTo SnapsTo { get; set; }
    /// <summary>
    /// ValuePlacement is only stored in this stub and changes nothing on screen, unlike Syncfusion,
    /// which places the value labels by it.
    /// </summary>
    public ValuePlacement ValuePlacement { get; set; }

    public bool ShowValueLabels
    {
        get => AutoToolTipPlacement != AutoToolTipPlacement.None;
        set => AutoToolTipPlacement = value ? AutoToolTipPlacement.BottomRight : AutoToolTipPlacement.None;
    }

    public new TickPlacement TickPlacement
    {
        get => (TickPlacement)(int)base.TickPlacement;
        set => base.TickPlacement = (System.Windows.Controls.Primitives.TickPlacement)(int)value;
    }

    public bool ShowRange
    {
        get => IsSelectionRangeEnabled;
        set => IsSelectionRangeEnabled = value;
    }

    public double RangeStart
    {
        get => SelectionStart;
        set => SelectionStart = value;
    }

    public double RangeEnd
    {
        get => SelectionEnd;
        set => SelectionEnd = value;
    }

    protected override void OnValueChanged(double oldValue, double newValue)
    {
        // Only StepValues snaps here; with SnapsTo set to Ticks the value stays unsnapped, whereas
        // Syncfusion's SfRangeSlider snaps it to the nearest tick.
        if (SnapsTo == SliderSnapsTo.StepValues && StepFrequency > 0)
        {
            double snapped = Minimum + Math.Round((newValue - Minimum) / StepFrequency) * StepFrequency;
            if (snapped != newValue)
            {
                Value = snapped;
                return;
            }
        }

        base.OnValueChanged(oldValue, newValue);
        // This stub has a single thumb and moves whichever range end is nearer, with a tie moving
        // RangeStart; Syncfusion's SfRangeSlider draws two thumbs, one for each end.
        if (ShowRange)
        {
            if (Math.Abs(newValue - RangeStart) <= Math.Abs(newValue - RangeEnd))
            {
                RangeStart = newValue;
            }
            else
            {
                RangeEnd = newValue;
            }

            RangeChanged?.Invoke(this, new RangeChangedEventArgs(RangeStart, RangeEnd));
        }
    }
}

/// <summary>A custom tick label of a range slider: the text shown at a value.</summary>
public class Items
{
    public string label { get; set; }

    public double value { get; set; }
}

public class RangeChangedEventArgs : EventArgs
{
    public RangeChangedEventArgs(object newStartValue, object newEndValue)
    {
        NewStartValue = newStartValue;
        NewEndValue = newEndValue;
    }

    public object NewStartValue { get; }
    public object NewEndValue { get; }
}
