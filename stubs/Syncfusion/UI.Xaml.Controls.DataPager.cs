// Stand-in for Syncfusion's WPF data pager (no registry serves it): only the members this project uses.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Controls.DataPager;

/// <summary>Splits Source into pages of PageSize items; PagedSource holds the items of page PageIndex, and the buttons move between pages.</summary>
public class SfDataPager : ContentControl
{
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(IEnumerable), typeof(SfDataPager),
        new PropertyMetadata(null, (d, _) => ((SfDataPager)d).ShowPage()));

    public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(SfDataPager),
        new PropertyMetadata(1, (d, _) => ((SfDataPager)d).ShowPage()));

    public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(nameof(PageIndex), typeof(int), typeof(SfDataPager),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPageIndexChanged));

    private static readonly DependencyPropertyKey PagedSourcePropertyKey = DependencyProperty.RegisterReadOnly(nameof(PagedSource), typeof(IEnumerable), typeof(SfDataPager), new PropertyMetadata(null));

    public static readonly DependencyProperty PagedSourceProperty = PagedSourcePropertyKey.DependencyProperty;

    private readonly TextBlock pageText = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };

    public SfDataPager()
    {
        var previous = new Button { Content = "<", MinWidth = 24 };
        var next = new Button { Content = ">", MinWidth = 24 };
        previous.Click += (_, _) => PageIndex = Math.Max(PageIndex - 1, 0);
        next.Click += (_, _) => PageIndex = Math.Min(PageIndex + 1, Math.Max(PageCount - 1, 0));
        Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { previous, pageText, next } };
    }

    public event EventHandler<PageIndexChangedEventArgs> PageIndexChanged;

    public IEnumerable Source { get => (IEnumerable)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }
    public int PageIndex { get => (int)GetValue(PageIndexProperty); set => SetValue(PageIndexProperty, value); }
    public IEnumerable PagedSource => (IEnumerable)GetValue(PagedSourceProperty);
    /// <summary>
    /// NumericButtonCount is stored but never read, and the pager builds only previous and next
    /// buttons with a page counter; Syncfusion's pager also shows first, last and numeric page
    /// buttons, with NumericButtonCount setting how many numeric ones appear.
    /// </summary>
    public int NumericButtonCount { get; set; }

    private int PageCount => Source is null ? 0 : (Source.Cast<object>().Count() + Math.Max(PageSize, 1) - 1) / Math.Max(PageSize, 1);

    private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var pager = (SfDataPager)d;
        pager.ShowPage();
        pager.PageIndexChanged?.Invoke(pager, new PageIndexChangedEventArgs((int)e.NewValue));
    }

    private void ShowPage()
    {
        int size = Math.Max(PageSize, 1);
        SetValue(PagedSourcePropertyKey, Source?.Cast<object>().Skip(PageIndex * size).Take(size).ToList());
        pageText.Text = $"{(PageCount == 0 ? 0 : PageIndex + 1)} / {PageCount}";
    }
}

public class PageIndexChangedEventArgs : EventArgs
{
    public PageIndexChangedEventArgs(int newPageIndex) => NewPageIndex = newPageIndex;

    public int NewPageIndex { get; }
}
