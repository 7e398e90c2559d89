// Stand-in for Syncfusion's WPF PropertyGrid (no registry serves it): only the members this project uses.
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.PropertyGrid;

/// <summary>A custom editor for one property: Create builds the control, Attach binds it to the property, Detach lets it go.</summary>
public interface ITypeEditor
{
    void Attach(PropertyViewItem property, PropertyItem info);
    object Create(PropertyInfo PropertyInfo);
    void Detach(PropertyViewItem property);
    bool ShouldPropertyGridTryToHandleKeyDown(Key key);
}

/// <summary>One property of the selected object; Value reads and writes that object's property.</summary>
public class PropertyItem : INotifyPropertyChanged
{
    public PropertyItem(object selectedObject, PropertyDescriptor propertyDescriptor)
    {
        SelectedObject = selectedObject;
        PropertyDescriptor = propertyDescriptor;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public object SelectedObject { get; }
    public PropertyDescriptor PropertyDescriptor { get; }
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
