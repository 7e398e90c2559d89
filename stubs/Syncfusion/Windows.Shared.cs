// Stand-in for Syncfusion's WPF shared controls (no registry serves them): only the members this project uses.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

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
