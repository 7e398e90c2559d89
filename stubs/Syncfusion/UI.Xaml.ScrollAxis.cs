// Stand-in for Syncfusion's grid scroll axis types (no registry serves them): only the members this project uses.
namespace Syncfusion.UI.Xaml.ScrollAxis;

public readonly struct RowColumnIndex
{
    public RowColumnIndex(int rowIndex, int columnIndex)
    {
        RowIndex = rowIndex;
        ColumnIndex = columnIndex;
    }

    public int RowIndex { get; }
    public int ColumnIndex { get; }
}
