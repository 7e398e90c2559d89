// Stand-in for Syncfusion's WPF shared controls (no registry serves them): only the members this project uses.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared;

/// <summary>A text box editing a double: Value shows as text with NumberDecimalDigits digits, and text typed in becomes Value when focus leaves.</summary>
public class DoubleTextBox : TextBox
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(DoubleTextBox),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((DoubleTextBox)d).ShowValue()));

    public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(nameof(NumberDecimalDigits), typeof(int), typeof(DoubleTextBox),
        new PropertyMetadata(2, (d, _) => ((DoubleTextBox)d).ShowValue()));

    public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    public int NumberDecimalDigits { get => (int)GetValue(NumberDecimalDigitsProperty); set => SetValue(NumberDecimalDigitsProperty, value); }

    private void ShowValue() => Text = Value?.ToString("N" + Math.Max(NumberDecimalDigits, 0), CultureInfo.CurrentCulture) ?? string.Empty;

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        if (string.IsNullOrWhiteSpace(Text))
        {
            Value = null;
        }
        else if (double.TryParse(Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var value))
        {
            Value = Math.Round(value, Math.Clamp(NumberDecimalDigits, 0, 15));
        }

        ShowValue();
    }
}

/// <summary>A text box editing a whole number: text typed in becomes Value as it is typed.</summary>
public class IntegerTextBox : TextBox
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(long?), typeof(IntegerTextBox),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBox)d).Text = e.NewValue?.ToString()));

    public long? Value { get => (long?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        // Text that is not a whole number stays in the box and leaves Value as it was;
        // Syncfusion's IntegerTextBox does not accept such input.
        if (long.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var value))
        {
            SetCurrentValue(ValueProperty, value);
        }
        else if (string.IsNullOrWhiteSpace(Text))
        {
            SetCurrentValue(ValueProperty, null);
        }
    }
}

/// <summary>A text box editing a number that the Up and Down keys step by one.</summary>
public class UpDown : TextBox
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(UpDown),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBox)d).Text = ((double?)e.NewValue)?.ToString(CultureInfo.CurrentCulture)));

    public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value))
        {
            SetCurrentValue(ValueProperty, value);
        }
        else if (string.IsNullOrWhiteSpace(Text))
        {
            SetCurrentValue(ValueProperty, null);
        }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key is Key.Up or Key.Down)
        {
            // Each key press steps by a fixed one and no spin buttons are drawn, whereas
            // Syncfusion's UpDown steps by its Step value and shows spin buttons.
            Value = (Value ?? 0) + (e.Key == Key.Up ? 1 : -1);
            e.Handled = true;
        }

        base.OnPreviewKeyDown(e);
    }
}

/// <summary>
/// A window that draws the system frame (UseNativeChrome) and shows or hides the minimize button: with the button hidden a
/// CanMinimize window becomes NoResize, and shown again it becomes CanMinimize.
/// </summary>
public class ChromelessWindow : Window
{
    public static readonly DependencyProperty UseNativeChromeProperty = DependencyProperty.Register(nameof(UseNativeChrome), typeof(bool), typeof(ChromelessWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty ShowMinimizeButtonProperty = DependencyProperty.Register(nameof(ShowMinimizeButton), typeof(bool), typeof(ChromelessWindow),
        new PropertyMetadata(true, (d, e) => ((ChromelessWindow)d).ShowMinimize((bool)e.NewValue)));

    /// <summary>
    /// UseNativeChrome is only stored, so the window always keeps the standard Windows frame,
    /// whereas Syncfusion's ChromelessWindow draws its own title bar unless this is true.
    /// </summary>
    public bool UseNativeChrome { get => (bool)GetValue(UseNativeChromeProperty); set => SetValue(UseNativeChromeProperty, value); }

    public bool ShowMinimizeButton { get => (bool)GetValue(ShowMinimizeButtonProperty); set => SetValue(ShowMinimizeButtonProperty, value); }

    private void ShowMinimize(bool show)
    {
        // Only a CanMinimize window is changed here, and NoResize also removes the maximize
        // button; Syncfusion hides just the minimize button.
        if (!show && ResizeMode == ResizeMode.CanMinimize)
        {
            ResizeMode = ResizeMode.NoResize;
        }
        else if (show && ResizeMode == ResizeMode.NoResize)
        {
            ResizeMode = ResizeMode.CanMinimize;
        }
    }
}

public enum DateTimePattern
{
    ShortDate,
    LongDate
}

/// <summary>A date picker whose DateTime follows the picked date.</summary>
public class DateTimeEdit : DatePicker
{
    public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(nameof(DateTime), typeof(DateTime?), typeof(DateTimeEdit),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DatePicker)d).SelectedDate = (DateTime?)e.NewValue));

    public DateTime? DateTime { get => (DateTime?)GetValue(DateTimeProperty); set => SetValue(DateTimeProperty, value); }

    public DateTimePattern Pattern
    {
        get => SelectedDateFormat == DatePickerFormat.Long ? DateTimePattern.LongDate : DateTimePattern.ShortDate;
        set => SelectedDateFormat = value == DateTimePattern.LongDate ? DatePickerFormat.Long : DatePickerFormat.Short;
    }

    protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectedDateChanged(e);
        SetCurrentValue(DateTimeProperty, SelectedDate);
    }
}

/// <summary>A command that runs the given action with its parameter.</summary>
public class DelegateCommand<T> : ICommand
{
    private readonly Action<T> execute;

    public DelegateCommand(Action<T> execute) => this.execute = execute;

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => execute(parameter is T value ? value : default);
}
