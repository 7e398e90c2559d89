// Stand-in for Syncfusion's WPF busy indicator (no registry serves it): only the members this project uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.Windows.Controls.Notification;

public enum AnimationTypes
{
    DotMovingDown,
    Up,
    AntiClockWise,
    Gear
}

/// <summary>Shows a running progress bar (while IsBusy) of ViewboxWidth above its Header.</summary>
public class SfBusyIndicator : ContentControl
{
    public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), new PropertyMetadata(false));
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(SfBusyIndicator), new PropertyMetadata(null));
    public static readonly DependencyProperty ViewboxWidthProperty = DependencyProperty.Register(nameof(ViewboxWidth), typeof(double), typeof(SfBusyIndicator), new PropertyMetadata(100.0));

    public SfBusyIndicator()
    {
        var bar = new ProgressBar { Height = 12, Margin = new Thickness(4) };
        bar.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding(nameof(IsBusy)) { Source = this });
        bar.SetBinding(WidthProperty, new Binding(nameof(ViewboxWidth)) { Source = this });
        var header = new ContentPresenter { HorizontalAlignment = HorizontalAlignment.Center };
        header.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Header)) { Source = this });
        Content = new StackPanel { Children = { bar, header } };
    }

    public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public double ViewboxWidth { get => (double)GetValue(ViewboxWidthProperty); set => SetValue(ViewboxWidthProperty, value); }
    public double ViewboxHeight { get; set; }
    /// <summary>
    /// AnimationType and ViewboxHeight are only stored, so the bar looks the same for each, while
    /// Syncfusion draws the chosen animation in a ViewboxWidth by ViewboxHeight box.
    /// </summary>
    public AnimationTypes AnimationType { get; set; }
}
