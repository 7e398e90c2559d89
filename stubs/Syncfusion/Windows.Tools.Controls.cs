// Stand-in for Syncfusion's WPF tools controls (no registry serves them): WPF controls with only the members this project uses.
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls;

public enum SizeMode
{
    Normal,
    Small,
    Large
}

/// <summary>A button showing Label (after SmallIcon when there is one); when IsCheckable, a click toggles IsChecked.</summary>
public class ButtonAdv : Button
{
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(ButtonAdv),
        new PropertyMetadata(null, (d, _) => ((ButtonAdv)d).ShowLabel()));

    public static readonly DependencyProperty SmallIconProperty = DependencyProperty.Register(nameof(SmallIcon), typeof(ImageSource), typeof(ButtonAdv),
        new PropertyMetadata(null, (d, _) => ((ButtonAdv)d).ShowLabel()));

    public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(ButtonAdv),
        new PropertyMetadata(16.0, (d, _) => ((ButtonAdv)d).ShowLabel()));

    public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(ButtonAdv),
        new PropertyMetadata(16.0, (d, _) => ((ButtonAdv)d).ShowLabel()));

    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(ButtonAdv),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty SizeModeProperty = DependencyProperty.Register(nameof(SizeMode), typeof(SizeMode), typeof(ButtonAdv), new PropertyMetadata(SizeMode.Normal));

    public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    public ImageSource SmallIcon { get => (ImageSource)GetValue(SmallIconProperty); set => SetValue(SmallIconProperty, value); }
    public double IconWidth { get => (double)GetValue(IconWidthProperty); set => SetValue(IconWidthProperty, value); }
    public double IconHeight { get => (double)GetValue(IconHeightProperty); set => SetValue(IconHeightProperty, value); }
    public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    public bool IsCheckable { get; set; }
    /// <summary>
    /// SizeMode and CornerRadius change nothing on screen in this stub; Syncfusion's ButtonAdv puts
    /// the large icon above the label in Large mode and rounds its corners by CornerRadius.
    /// </summary>
    public SizeMode SizeMode { get => (SizeMode)GetValue(SizeModeProperty); set => SetValue(SizeModeProperty, value); }
    public CornerRadius CornerRadius { get; set; }

    private void ShowLabel()
    {
        if (SmallIcon is null || IconWidth <= 0 || IconHeight <= 0)
        {
            Content = Label;
            return;
        }

        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(new Image { Source = SmallIcon, Width = IconWidth, Height = IconHeight });
        panel.Children.Add(new TextBlock { Text = Label, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
        Content = panel;
    }

    protected override void OnClick()
    {
        if (IsCheckable)
        {
            IsChecked = !IsChecked;
        }

        base.OnClick();
    }
}

public class ComboBoxAdv : ComboBox
{
}

public class ComboBoxItemAdv : ComboBoxItem
{
}

/// <summary>A button showing Label that opens its content (a DropDownMenuGroup) below it.</summary>
public class DropDownButtonAdv : ToggleButton
{
    private readonly Popup popup;

    public DropDownButtonAdv()
    {
        popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
        popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsChecked)) { Source = this, Mode = BindingMode.TwoWay });
    }

    public string Label { get; set; }
    public SizeMode SizeMode { get; set; }
    public double IconWidth { get; set; } = 16;
    public double IconHeight { get; set; } = 16;

    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        if (newContent is DropDownMenuGroup group)
        {
            Content = Label;
            popup.Child = new Border { Background = SystemColors.MenuBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1), Child = group };
        }
    }
}

public class DropDownMenuGroup : ItemsControl
{
}

public class MenuAdv : Menu
{
}

public class MenuItemAdv : MenuItem
{
}

public class ToolBarAdv : ToolBar
{
}

public enum DockState
{
    Dock,
    AutoHidden,
    Document
}

public enum DockSide
{
    Left,
    Top,
    Right,
    Bottom
}

/// <summary>
/// Lays its children out as a dock panel: each docks on its SideInDockedMode, an AutoHidden one is
/// collapsed, and the Document one (the last child) fills the rest.
/// </summary>
public class DockingManager : DockPanel
{
    /// <summary>
    /// Header is only stored, so docked children show no caption, while Syncfusion's DockingManager
    /// shows it in each window's header.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof(object), typeof(DockingManager), new PropertyMetadata(null));

    public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(DockState), typeof(DockingManager),
        new PropertyMetadata(DockState.Dock, (d, e) => (d as UIElement)?.SetCurrentValue(VisibilityProperty, (DockState)e.NewValue == DockState.AutoHidden ? Visibility.Collapsed : Visibility.Visible)));

    public static readonly DependencyProperty SideInDockedModeProperty = DependencyProperty.RegisterAttached("SideInDockedMode", typeof(DockSide), typeof(DockingManager),
        new PropertyMetadata(DockSide.Left, (d, e) => (d as UIElement)?.SetValue(DockProperty, (Dock)(int)(DockSide)e.NewValue)));

    /// <summary>
    /// UseDocumentContainer is only stored; the Document child simply fills the remaining space,
    /// with no tabbed document area as in Syncfusion.
    /// </summary>
    public bool UseDocumentContainer { get; set; }

    public static object GetHeader(DependencyObject element) => element.GetValue(HeaderProperty);
    public static void SetHeader(DependencyObject element, object value) => element.SetValue(HeaderProperty, value);
    public static DockState GetState(DependencyObject element) => (DockState)element.GetValue(StateProperty);
    public static void SetState(DependencyObject element, DockState value) => element.SetValue(StateProperty, value);
    public static DockSide GetSideInDockedMode(DependencyObject element) => (DockSide)element.GetValue(SideInDockedModeProperty);
    public static void SetSideInDockedMode(DependencyObject element, DockSide value) => element.SetValue(SideInDockedModeProperty, value);
}

public enum CloseButtonType
{
    Common,
    Individual,
    Hide
}

/// <summary>
/// A tab control. With IsNewButtonEnabled its first tab is a "+" tab that raises NewButtonClick when clicked (and is
/// never selected); its context menu's Close (and TabControlCommands.CloseCurrentTabItem) raises OnCloseButtonClick for
/// the tab and, unless cancelled, hides it: a closed tab stays in Items, collapsed, until it is shown again.
/// </summary>
public class TabControlExt : TabControl
{
    private readonly TabItemExt newTab = new() { Header = "+" };
    private readonly MenuItem closeItem = new() { Header = "Close" };

    public TabControlExt()
    {
        newTab.PreviewMouseLeftButtonDown += (_, e) =>
        {
            e.Handled = true;
            NewButtonClick?.Invoke(this, EventArgs.Empty);
        };
        closeItem.Click += (_, _) => CloseTab(SelectedItem as TabItem);
        CommandBindings.Add(new CommandBinding(TabControlCommands.CloseCurrentTabItem, (_, e) => CloseTab(e.Parameter as TabItem ?? SelectedItem as TabItem)));
        ContextMenu = new ContextMenu { Items = { closeItem } };
        ContextMenuOpening += (_, e) => e.Handled = CloseButtonType == CloseButtonType.Hide || SelectedItem is not TabItem || SelectedItem == newTab;
    }

    public event EventHandler NewButtonClick;
    public event EventHandler<CloseTabEventArgs> OnCloseButtonClick;
    public event PropertyChangedCallback SelectedIndexChanged;

    /// <summary>
    /// Here CloseButtonType only decides whether the context menu's Close can open (Hide suppresses
    /// it); Syncfusion draws close buttons by it, one on each tab for Individual and a shared one
    /// for Common.
    /// </summary>
    public CloseButtonType CloseButtonType { get; set; }
    public bool EnableLabelEdit { get; set; }

    public bool IsNewButtonEnabled
    {
        get => Items.Contains(newTab);
        set
        {
            if (value && !Items.Contains(newTab))
            {
                // The new button is a real item here at index 0, so each other tab's index is one
                // higher than with Syncfusion, whose new button is not a tab.
                Items.Insert(0, newTab);
            }
            else if (!value)
            {
                Items.Remove(newTab);
            }
        }
    }

    private void CloseTab(TabItem tab)
    {
        if (tab is not null && tab != newTab && Items.Contains(tab))
        {
            var args = new CloseTabEventArgs(tab as TabItemExt);
            OnCloseButtonClick?.Invoke(this, args);
            if (!args.Cancel)
            {
                // A closed tab is only collapsed and keeps its place in Items, whereas
                // Syncfusion's TabControlExt removes the closed tab.
                tab.Visibility = Visibility.Collapsed;
                if (SelectedItem == tab)
                {
                    SelectedItem = Items.OfType<TabItem>().LastOrDefault(t => t != newTab && t.Visibility == Visibility.Visible);
                }
            }
        }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        if (SelectedItem == newTab)
        {
            SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            return;
        }

        int oldIndex = e.RemovedItems.Count > 0 ? Items.IndexOf(e.RemovedItems[0]) : -1;
        base.OnSelectionChanged(e);
        SelectedIndexChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(SelectedIndexProperty, oldIndex, SelectedIndex));
    }
}

/// <summary>A tab item; when AllowPin, its context menu pins and unpins it (IsPinned).</summary>
public class TabItemExt : TabItem
{
    private readonly ContextMenu pinMenu;

    public TabItemExt()
    {
        var pin = new MenuItem { Header = "Pin", IsCheckable = true };
        pin.SetBinding(MenuItem.IsCheckedProperty, new Binding(nameof(IsPinned)) { Source = this, Mode = BindingMode.TwoWay });
        pinMenu = new ContextMenu { Items = { pin } };
    }

    public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register(nameof(IsPinned), typeof(bool), typeof(TabItemExt), new PropertyMetadata(false));

    public bool IsPinned { get => (bool)GetValue(IsPinnedProperty); set => SetValue(IsPinnedProperty, value); }
    public bool ShowPin { get; set; }
    public object ItemToolTip { get => ToolTip; set => ToolTip = value; }

    public bool AllowPin
    {
        get => ContextMenu == pinMenu;
        set => ContextMenu = value ? pinMenu : null;
    }
}

/// <summary>Commands a TabControlExt carries out: CloseCurrentTabItem closes the tab given as parameter (else the selected one).</summary>
public static class TabControlCommands
{
    public static RoutedCommand CloseCurrentTabItem { get; } = new RoutedCommand(nameof(CloseCurrentTabItem), typeof(TabControlCommands));
}

/// <summary>Holds the assembly and namespace whose resources localize the tools controls.</summary>
public class ToolsLocalizationResourceAccessor
{
    public static ToolsLocalizationResourceAccessor Instance { get; } = new ToolsLocalizationResourceAccessor();

    private Assembly resourceAssembly;
    private string resourceNamespace;

    /// <summary>
    /// The assembly and namespace are only stored; the Close and Pin menu texts in this stub stay
    /// in English, while Syncfusion reads localized strings from these resources.
    /// </summary>
    public void SetResources(Assembly assembly, string namespaceName)
    {
        resourceAssembly = assembly;
        resourceNamespace = namespaceName;
    }
}

public class CloseTabEventArgs : CancelEventArgs
{
    public CloseTabEventArgs(TabItemExt targetTabItem) => TargetTabItem = targetTabItem;

    public TabItemExt TargetTabItem { get; }
}

/// <summary>A stack of TaskBarItems; the attached IsOpened opens or closes one.</summary>
public class TaskBar : ItemsControl
{
    public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.RegisterAttached("IsOpened", typeof(bool), typeof(TaskBar),
        new PropertyMetadata(true, (d, e) => (d as Expander)?.SetCurrentValue(Expander.IsExpandedProperty, e.NewValue)));

    public static bool GetIsOpened(DependencyObject element) => (bool)element.GetValue(IsOpenedProperty);
    public static void SetIsOpened(DependencyObject element, bool value) => element.SetValue(IsOpenedProperty, value);
}

public class TaskBarItem : Expander
{
    public TaskBarItem() => IsExpanded = true;
}
