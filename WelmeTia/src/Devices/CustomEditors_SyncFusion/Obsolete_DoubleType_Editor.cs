using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Input;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;

namespace WelmeTia.Devices.CustomEditors_SyncFusion;

public class Obsolete_DoubleType_Editor : ITypeEditor
{
    #region 成员变量
    /// <summary>
    /// One editor instance is held per editor object; each Create replaces it and Detach clears it,
    /// so Attach binds only the control from the latest Create.
    /// </summary>
    private DoubleTextBox? _doubleEditor;
    /// <summary>
    /// 小数点最大位数为7
    /// </summary>
    public const int DecimalDigits = 7;
    #endregion

    #region 接口单个成员实现
    public void Attach(PropertyViewItem property, PropertyItem info)
    {
        // Read-only properties get a one-way binding and a read-only textbox, so the control only
        // shows the property's value; a null editor (Attach before Create or after Detach) is skipped.
        if (_doubleEditor != null)
        {
            _doubleEditor.IsReadOnly = !info.CanWrite;
            // Binding to PropertyItem.Value (two-way when writable), with exceptions and IDataErrorInfo errors
            // surfaced as validation errors in the textbox.
            Binding binding = new Binding("Value")
                        {
                            Mode = info.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay,
                            Source = info,
                            ValidatesOnExceptions = true,
                            ValidatesOnDataErrors = true,
                        };
            _ = BindingOperations.SetBinding(_doubleEditor, DoubleTextBox.ValueProperty, binding);

        }
    }

    public object Create(PropertyInfo PropertyInfo)
    {
        _doubleEditor = new DoubleTextBox()
        {
            NumberDecimalDigits = DecimalDigits,
        };

        return _doubleEditor;
    }

    public object Create(PropertyDescriptor PropertyDescriptor)
    {
        _doubleEditor = new DoubleTextBox()
        {
            NumberDecimalDigits = DecimalDigits,
        };

        return _doubleEditor;
    }

    public void Detach(PropertyViewItem property)
    {
        _doubleEditor = null;
    }

    /// <summary>
    /// Returning false keeps all key presses with the textbox instead of letting the grid handle
    /// them.
    /// </summary>
    public bool ShouldPropertyGridTryToHandleKeyDown(Key key) => false;
    #endregion
}
