// Stand-in for Syncfusion's WPF PropertyGrid (no registry serves it): only the members this project uses.
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Syncfusion.Windows.PropertyGrid;

/// <summary>A custom editor for one property: Create builds the control, Attach binds it to the property, Detach lets it go.</summary>
public interface ITypeEditor
{
    void Attach(PropertyViewItem property, PropertyItem info);
    object Create(PropertyInfo PropertyInfo);
    void Detach(PropertyViewItem property);
    /// <summary>
    /// This stub grid never calls ShouldPropertyGridTryToHandleKeyDown, so an editor's answer
    /// changes nothing here; Syncfusion's grid asks it before handling a key itself.
    /// </summary>
    bool ShouldPropertyGridTryToHandleKeyDown(Key key);
}

/// <summary>One property of the selected object; Value reads and writes that object's property.</summary>
public class PropertyItem : INotifyPropertyChanged
{
    public PropertyItem(object selectedObject, PropertyDescriptor propertyDescriptor)
    {
        SelectedObject = selectedObject;
        PropertyDescriptor = propertyDescriptor;
        DisplayName = propertyDescriptor.DisplayName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public object SelectedObject { get; }
    public PropertyDescriptor PropertyDescriptor { get; }
    public string DisplayName { get; set; }
    public Type PropertyType => PropertyDescriptor.PropertyType;
    public bool CanWrite => !PropertyDescriptor.IsReadOnly;

    public object Value
    {
        get => PropertyDescriptor.GetValue(SelectedObject);
        set
        {
            PropertyDescriptor.SetValue(SelectedObject, value);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}

/// <summary>The row of the grid that shows the editor of one property.</summary>
public class PropertyViewItem : ContentControl
{
}

/// <summary>
/// Lists the browsable properties of SelectedObject, one row each: its display name and an editor. The
/// editor is the ITypeEditor an EditorAttribute of the object's class names for the property (by
/// property name or property type), else a check box, enum list or text box bound to the value.
/// </summary>
public class PropertyGrid : ItemsControl
{
    public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGrid),
        new PropertyMetadata(null, (d, _) => ((PropertyGrid)d).Populate()));

    private readonly List<(ITypeEditor Editor, PropertyViewItem Row)> attached = new();

    public event EventHandler<AutoGeneratingPropertyGridItemEventArgs> AutoGeneratingPropertyGridItem;

    public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }

    private void Populate()
    {
        foreach (var (editor, row) in attached)
        {
            editor.Detach(row);
        }

        attached.Clear();
        Items.Clear();
        if (SelectedObject is not { } selected)
        {
            return;
        }

        var editors = TypeDescriptor.GetAttributes(selected).OfType<EditorAttribute>().ToList();
        // Rows come out as one flat list in the order TypeDescriptor gives, with no category
        // groups, unlike Syncfusion's PropertyGrid, which groups properties by category.
        foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(selected))
        {
            if (!descriptor.IsBrowsable)
            {
                continue;
            }

            var item = new PropertyItem(selected, descriptor);
            var args = new AutoGeneratingPropertyGridItemEventArgs(item);
            AutoGeneratingPropertyGridItem?.Invoke(this, args);
            if (args.Cancel)
            {
                continue;
            }

            var row = new PropertyViewItem();
            var editorType = editors.Where(a => a.EditorTypeName == descriptor.Name || a.EditorTypeName == descriptor.PropertyType.AssemblyQualifiedName)
                .Select(a => Type.GetType(a.EditorBaseTypeName)).FirstOrDefault(t => typeof(ITypeEditor).IsAssignableFrom(t));
            UIElement editorElement;
            if (editorType is not null && Activator.CreateInstance(editorType) is ITypeEditor editor)
            {
                editorElement = editor.Create(selected.GetType().GetProperty(descriptor.Name)) as UIElement;
                editor.Attach(row, item);
                attached.Add((editor, row));
            }
            else
            {
                editorElement = CreateDefaultEditor(item);
            }

            var panel = new DockPanel { Margin = new Thickness(2) };
            var label = new TextBlock { Text = item.DisplayName, Width = 200, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(label, Dock.Left);
            panel.Children.Add(label);
            if (editorElement is not null)
            {
                panel.Children.Add(editorElement);
            }

            row.Content = panel;
            Items.Add(row);
        }
    }

    private static UIElement CreateDefaultEditor(PropertyItem item)
    {
        var binding = new Binding(nameof(PropertyItem.Value)) { Source = item, Mode = item.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay, ValidatesOnExceptions = true };
        var type = Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType;
        Control editor;
        if (type == typeof(bool))
        {
            editor = new CheckBox();
            editor.SetBinding(ToggleButton.IsCheckedProperty, binding);
        }
        else if (type.IsEnum)
        {
            editor = new ComboBox { ItemsSource = Enum.GetValues(type) };
            editor.SetBinding(Selector.SelectedItemProperty, binding);
        }
        else
        {
            // Every type besides bool and enums, numbers and dates included, gets a plain text box
            // in this stub, whereas Syncfusion's grid has its own numeric and date editors.
            editor = new TextBox { IsReadOnly = !item.CanWrite };
            editor.SetBinding(TextBox.TextProperty, binding);
        }

        editor.IsEnabled = item.CanWrite || editor is TextBox;
        return editor;
    }
}

public class AutoGeneratingPropertyGridItemEventArgs : CancelEventArgs
{
    private readonly PropertyItem item;

    public AutoGeneratingPropertyGridItemEventArgs(PropertyItem item) => this.item = item;

    public object OriginalSource => item;

    public string DisplayName
    {
        get => item.DisplayName;
        set => item.DisplayName = value;
    }
}
