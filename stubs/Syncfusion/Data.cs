// Stand-in for Syncfusion's data layer (no registry serves it): only the members this project uses.
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;

namespace Syncfusion.Data;

/// <summary>A grid's records in the order the grid shows them.</summary>
public class CollectionViewAdv
{
    private readonly ItemCollection items;

    internal CollectionViewAdv(ItemCollection items)
    {
        this.items = items;
        Records = new RecordsList(items);
    }

    public RecordsList Records { get; }

    public void Refresh() => items.Refresh();

    public bool MoveCurrentTo(object item) => items.MoveCurrentTo(item);

    public PropertyAccessProvider GetPropertyAccessProvider() => PropertyAccessProvider.Instance;

    public PropertyAccessProvider GetItemProperties() => PropertyAccessProvider.Instance;
}

public class RecordsList : IEnumerable<RecordEntry>
{
    private readonly ItemCollection items;

    internal RecordsList(ItemCollection items) => this.items = items;

    public RecordEntry this[int index] => new RecordEntry(items[index]);

    public object GetItemAt(int index) => items.GetItemAt(index);

    public IEnumerator<RecordEntry> GetEnumerator() => items.Cast<object>().Select(i => new RecordEntry(i)).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class RecordEntry
{
    internal RecordEntry(object data) => Data = data;

    public object Data { get; }
}

/// <summary>Reads and writes a record's property by name, through its type descriptor.</summary>
public class PropertyAccessProvider
{
    internal static readonly PropertyAccessProvider Instance = new();

    /// <summary>
    /// The name is looked up as one property on the record's own type descriptor, so a dotted path
    /// such as A.B gives null here, whereas Syncfusion's property access provider follows nested
    /// properties.
    /// </summary>
    public object GetValue(object record, string propertyName) => record is null ? null : TypeDescriptor.GetProperties(record)[propertyName]?.GetValue(record);

    public bool SetValue(object record, object value, string propertyName)
    {
        var property = record is null ? null : TypeDescriptor.GetProperties(record)[propertyName];
        if (property is null || property.IsReadOnly)
        {
            return false;
        }

        property.SetValue(record, value);
        return true;
    }
}
