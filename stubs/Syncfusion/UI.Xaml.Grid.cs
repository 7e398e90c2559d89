// Stand-in for Syncfusion's WPF data grid (no registry serves it): a WPF DataGrid with only the members this project uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;

namespace Syncfusion.UI.Xaml.Grid;

/// <summary>
/// A DataGrid whose columns are GridColumns named by MappingName. Row and column indexes in its event
/// arguments count one leading header row and one leading row-header column: record r in column c is
/// RowColumnIndex(r + 1, c + 1).
/// </summary>
public class SfDataGrid : DataGrid, IDisposable
{
    public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(SfDataGrid),
        new PropertyMetadata(false, (d, e) => ((SfDataGrid)d).IsReadOnly = !(bool)e.NewValue));

    public static readonly DependencyProperty AllowDeletingProperty = DependencyProperty.Register(nameof(AllowDeleting), typeof(bool), typeof(SfDataGrid), new PropertyMetadata(false));

    public static readonly DependencyProperty AllowResizingColumnsProperty = DependencyProperty.Register(nameof(AllowResizingColumns), typeof(bool), typeof(SfDataGrid),
        new PropertyMetadata(false, (d, e) => ((SfDataGrid)d).CanUserResizeColumns = (bool)e.NewValue));

    /// <summary>
    /// Every value but Star gives Auto widths here, None included; Syncfusion's grid keeps default
    /// widths for None and offers further sizing modes that this enum lacks.
    /// </summary>
    public static readonly DependencyProperty ColumnSizerProperty = DependencyProperty.Register(nameof(ColumnSizer), typeof(GridLengthUnitType), typeof(SfDataGrid),
        new PropertyMetadata(GridLengthUnitType.Auto, (d, e) => ((SfDataGrid)d).ColumnWidth = (GridLengthUnitType)e.NewValue == GridLengthUnitType.Star ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto));

    public static readonly DependencyProperty RecordContextMenuProperty = DependencyProperty.Register(nameof(RecordContextMenu), typeof(ContextMenu), typeof(SfDataGrid), new PropertyMetadata(null));

    public static readonly DependencyProperty HeaderContextMenuProperty = DependencyProperty.Register(nameof(HeaderContextMenu), typeof(ContextMenu), typeof(SfDataGrid), new PropertyMetadata(null));

    private bool syncingColumns;
    private CollectionViewAdv view;

    public SfDataGrid()
    {
        IsReadOnly = true;
        CanUserDeleteRows = false;
        CanUserAddRows = false;
        Columns.CollectionChanged += OnGridColumnsChanged;
        base.Columns.CollectionChanged += OnBaseColumnsChanged;
        SelectionController = new GridSelectionController(this);
        GridColumnSizer = new GridColumnSizer(this);
    }

    public event EventHandler<GridItemsSourceChangedEventArgs> ItemsSourceChanged;
    public new event EventHandler<AutoGeneratingColumnArgs> AutoGeneratingColumn;
    public event EventHandler<RecordDeletingEventArgs> RecordDeleting;
    public event EventHandler<RecordDeletedEventArgs> RecordDeleted;
    public event EventHandler<ResizingColumnsEventArgs> ResizingColumns;
    public event EventHandler<AddNewRowInitiatingEventArgs> AddNewRowInitiating;
    public event EventHandler<CurrentCellBeginEditEventArgs> CurrentCellBeginEdit;
    public event EventHandler<CurrentCellEndEditEventArgs> CurrentCellEndEdit;
    public event EventHandler<CurrentCellActivatedEventArgs> CurrentCellActivated;
    public event EventHandler<GridCopyPasteEventArgs> GridCopyContent;
    public event EventHandler<QueryRowHeightEventArgs> QueryRowHeight;
    public event EventHandler<RowValidatedEventArgs> RowValidated;

    public new Columns Columns { get; } = new Columns();

    /// <summary>The selected records, kept in step with the grid's selection.</summary>
    public new ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

    public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
    public bool AllowDeleting { get => (bool)GetValue(AllowDeletingProperty); set => SetValue(AllowDeletingProperty, value); }
    public bool AllowResizingColumns { get => (bool)GetValue(AllowResizingColumnsProperty); set => SetValue(AllowResizingColumnsProperty, value); }
    public GridLengthUnitType ColumnSizer { get => (GridLengthUnitType)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
    public ContextMenu RecordContextMenu { get => (ContextMenu)GetValue(RecordContextMenuProperty); set => SetValue(RecordContextMenuProperty, value); }
    /// <summary>
    /// HeaderContextMenu is stored but never attached to anything in this stub, whereas
    /// Syncfusion's grid opens it on a right-click of a column header.
    /// </summary>
    public ContextMenu HeaderContextMenu { get => (ContextMenu)GetValue(HeaderContextMenuProperty); set => SetValue(HeaderContextMenuProperty, value); }

    public GridSelectionController SelectionController { get; set; }
    public GridColumnSizer GridColumnSizer { get; }
    public PrintSettings PrintSettings { get; set; } = new PrintSettings();

    /// <summary>The records in the order shown; null while there is no ItemsSource.</summary>
    public CollectionViewAdv View => ItemsSource is null ? null : view ??= new CollectionViewAdv(Items);

    /// <summary>Height of the column header row: the one set, else the one laid out.</summary>
    public double HeaderRowHeight => double.IsNaN(ColumnHeaderHeight) && GetTemplateChild("PART_ColumnHeadersPresenter") is FrameworkElement header ? header.ActualHeight : ColumnHeaderHeight;

    internal bool IsEditingCell { get; private set; }

    public int ResolveToRecordIndex(int rowIndex) => rowIndex - 1;

    public void ScrollInView(RowColumnIndex rowColumnIndex)
    {
        int record = ResolveToRecordIndex(rowColumnIndex.RowIndex), column = rowColumnIndex.ColumnIndex - 1;
        if (record >= 0 && record < Items.Count)
        {
            ScrollIntoView(Items[record], column >= 0 && column < Columns.Count ? Columns[column] : null);
        }
    }

    public void ShowPrintPreview()
    {
        var manager = PrintSettings.PrintManagerBase ?? new GridPrintManager(this);
        var viewer = new DocumentViewer { Document = manager.CreateDocument(PrintSettings) };
        new Window { Title = "Print Preview", Content = viewer, Owner = Application.Current?.MainWindow, WindowState = WindowState.Maximized }.ShowDialog();
    }

    public void Dispose()
    {
        ItemsSource = null;
        Columns.Clear();
        SelectedItems.Clear();
    }

    internal RowColumnIndex GetRowColumnIndex(object item, DataGridColumn column) => new RowColumnIndex(Items.IndexOf(item) + 1, base.Columns.IndexOf(column) + 1);

    internal bool DeleteSelectedRecords()
    {
        if (!AllowDeleting || IsEditingCell || SelectedItems.Count == 0 || ItemsSource is not IList list)
        {
            return false;
        }

        var args = new RecordDeletingEventArgs(SelectedItems.ToList());
        RecordDeleting?.Invoke(this, args);
        if (!args.Cancel)
        {
            foreach (var item in args.Items)
            {
                list.Remove(item);
            }

            RecordDeleted?.Invoke(this, new RecordDeletedEventArgs());
        }

        return true;
    }

    /// <summary>
    /// Columns are outside the element tree: each binding set on a column without a Source runs on an
    /// element held by the grid (its logical child, with its DataContext), which the column follows.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        foreach (var column in Columns)
        {
            var values = column.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                if (BindingOperations.GetBinding(column, values.Current.Property) is { Source: null } binding)
                {
                    var host = new FrameworkElement();
                    AddLogicalChild(host);
                    host.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
                    host.SetBinding(TagProperty, binding);
                    BindingOperations.SetBinding(column, values.Current.Property, new Binding(nameof(Tag)) { Source = host, Mode = binding.Mode });
                }
            }
        }
    }

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);
        view = null;
        ItemsSourceChanged?.Invoke(this, new GridItemsSourceChangedEventArgs());
    }

    protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
    {
        var args = new AutoGeneratingColumnArgs(new GridTextColumn { MappingName = e.PropertyName, HeaderText = e.PropertyName, AllowEditing = !e.Column.IsReadOnly });
        AutoGeneratingColumn?.Invoke(this, args);
        e.Cancel = args.Cancel;
        e.Column = args.Column;
        base.OnAutoGeneratingColumn(e);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        foreach (var item in e.RemovedItems)
        {
            SelectedItems.Remove(item);
        }

        foreach (var item in e.AddedItems)
        {
            SelectedItems.Add(item);
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        SelectionController?.ProcessKeyDown(e);
        if (!e.Handled)
        {
            base.OnKeyDown(e);
        }
    }

    protected override void OnLoadingRow(DataGridRowEventArgs e)
    {
        base.OnLoadingRow(e);
        e.Row.ContextMenu = RecordContextMenu;
        // Only data rows are queried here, each as it loads. Syncfusion's grid also raises
        // QueryRowHeight for the header row, so a handler that sizes the header changes nothing in
        // this stub.
        var args = new QueryRowHeightEventArgs(e.Row.GetIndex() + 1);
        QueryRowHeight?.Invoke(this, args);
        if (args.Handled)
        {
            e.Row.Height = args.Height;
        }
    }

    protected override void OnAddingNewItem(AddingNewItemEventArgs e)
    {
        base.OnAddingNewItem(e);
        var itemType = ItemsSource?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
        var args = new AddNewRowInitiatingEventArgs { NewObject = e.NewItem ?? (itemType?.GetConstructor(Type.EmptyTypes) is null ? null : Activator.CreateInstance(itemType)) };
        AddNewRowInitiating?.Invoke(this, args);
        e.NewItem = args.NewObject;
    }

    protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
    {
        var args = new CurrentCellBeginEditEventArgs(GetRowColumnIndex(e.Row.Item, e.Column), e.Column as GridColumn);
        CurrentCellBeginEdit?.Invoke(this, args);
        e.Cancel = args.Cancel;
        base.OnBeginningEdit(e);
        IsEditingCell = !e.Cancel;
    }

    protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
    {
        base.OnCellEditEnding(e);
        IsEditingCell = false;
        if (!e.Cancel && e.EditAction == DataGridEditAction.Commit)
        {
            // Raised once the edited value has reached the record.
            var index = GetRowColumnIndex(e.Row.Item, e.Column);
            Dispatcher.BeginInvoke(() => CurrentCellEndEdit?.Invoke(this, new CurrentCellEndEditEventArgs(index)));
        }
    }

    protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
    {
        base.OnRowEditEnding(e);
        if (!e.Cancel && e.EditAction == DataGridEditAction.Commit)
        {
            var item = e.Row.Item;
            Dispatcher.BeginInvoke(() => RowValidated?.Invoke(this, new RowValidatedEventArgs(item)));
        }
    }

    protected override void OnCurrentCellChanged(EventArgs e)
    {
        base.OnCurrentCellChanged(e);
        if (CurrentCell.IsValid)
        {
            CurrentCellActivated?.Invoke(this, new CurrentCellActivatedEventArgs(GetRowColumnIndex(CurrentCell.Item, CurrentCell.Column)));
        }
    }

    protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
    {
        var copy = new GridCopyPasteEventArgs();
        GridCopyContent?.Invoke(this, copy);
        if (!copy.Cancel && !copy.Handled)
        {
            base.OnExecutedCopy(args);
        }
    }

    private void OnGridColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (syncingColumns)
        {
            return;
        }

        syncingColumns = true;
        base.Columns.Clear();
        foreach (var column in Columns)
        {
            base.Columns.Add(column);
        }

        syncingColumns = false;
    }

    private void OnBaseColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems is not null)
        {
            foreach (DataGridColumn column in e.NewItems)
            {
                DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn)).AddValueChanged(column, OnColumnWidthChanged);
            }
        }

        if (syncingColumns)
        {
            return;
        }

        // Auto-generated columns reach the grid through the base collection.
        syncingColumns = true;
        Columns.Clear();
        foreach (var column in base.Columns.OfType<GridColumn>())
        {
            Columns.Add(column);
        }

        syncingColumns = false;
    }

    /// <summary>
    /// Raised with empty arguments on any change to a column's width, whatever caused it.
    /// Syncfusion's ResizingColumns fires while the user drags a column edge, and its arguments
    /// carry the column index, the width and a Cancel flag.
    /// </summary>
    private void OnColumnWidthChanged(object sender, EventArgs e) => ResizingColumns?.Invoke(this, new ResizingColumnsEventArgs());
}

/// <summary>The grid's columns, reachable by position or by MappingName.</summary>
public class Columns : ObservableCollection<GridColumn>
{
    public GridColumn this[string mappingName] => this.FirstOrDefault(c => c.MappingName == mappingName);
}

/// <summary>A column bound to the record property named by MappingName, shown as text.</summary>
public class GridColumn : DataGridBoundColumn
{
    public static readonly DependencyProperty MappingNameProperty = DependencyProperty.Register(nameof(MappingName), typeof(string), typeof(GridColumn),
        new PropertyMetadata(null, (d, e) => ((GridColumn)d).Binding = e.NewValue is string path ? new Binding(path) : null));

    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(GridColumn),
        new PropertyMetadata(null, (d, e) => ((GridColumn)d).Header = e.NewValue));

    public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(GridColumn),
        new PropertyMetadata(true, (d, e) => ((GridColumn)d).IsReadOnly = !(bool)e.NewValue));

    public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(nameof(IsHidden), typeof(bool), typeof(GridColumn),
        new PropertyMetadata(false, (d, e) => ((GridColumn)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));

    public string MappingName { get => (string)GetValue(MappingNameProperty); set => SetValue(MappingNameProperty, value); }
    public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
    public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }
    public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }
    public BindingBase ValueBinding { get => Binding; set => Binding = value; }
    public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;
    /// <summary>
    /// HorizontalHeaderContentAlignment is never applied to the header here, unlike Syncfusion,
    /// which aligns the header content with it.
    /// </summary>
    public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; } = HorizontalAlignment.Left;

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
    {
        var text = new TextBlock { VerticalAlignment = VerticalAlignment, Margin = new Thickness(2, 0, 2, 0) };
        if (Binding is not null)
        {
            BindingOperations.SetBinding(text, TextBlock.TextProperty, Binding);
        }

        return text;
    }

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
    {
        var box = new TextBox { VerticalAlignment = VerticalAlignment };
        if (Binding is not null)
        {
            BindingOperations.SetBinding(box, TextBox.TextProperty, Binding);
        }

        return box;
    }

    protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
    {
        (editingElement as TextBox)?.SelectAll();
        return (editingElement as TextBox)?.Text;
    }
}

public class GridTextColumn : GridColumn
{
}

/// <summary>
/// A plain text column in this stub, with no numeric editor or number formatting, unlike
/// Syncfusion's GridNumericColumn, which edits through a numeric box and formats the value.
/// </summary>
public class GridNumericColumn : GridColumn
{
}

/// <summary>A column that shows each record through CellTemplate.</summary>
public class GridTemplateColumn : GridColumn
{
    public DataTemplate CellTemplate { get; set; }
    public DataTemplate EditTemplate { get; set; }

    protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem) => new ContentPresenter { Content = dataItem, ContentTemplate = CellTemplate };

    protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) => new ContentPresenter { Content = dataItem, ContentTemplate = EditTemplate ?? CellTemplate };
}

/// <summary>Handles the grid's keys: Delete removes the selected records when the grid allows it.</summary>
public class GridSelectionController
{
    public GridSelectionController(SfDataGrid grid)
    {
        DataGrid = grid;
        CurrentCellManager = new CurrentCellManager(grid);
    }

    protected SfDataGrid DataGrid { get; }

    public CurrentCellManager CurrentCellManager { get; }

    protected internal virtual void ProcessKeyDown(KeyEventArgs args)
    {
        if (args.Key == Key.Delete)
        {
            args.Handled = DataGrid.DeleteSelectedRecords();
        }
    }
}

public class CurrentCellManager
{
    private readonly SfDataGrid grid;

    internal CurrentCellManager(SfDataGrid grid) => this.grid = grid;

    /// <summary>The current cell, or null when the grid has none.</summary>
    public GridCurrentCell CurrentCell => grid.CurrentCell.IsValid ? new GridCurrentCell(grid.Columns.IndexOf(grid.CurrentCell.Column as GridColumn), grid.IsEditingCell) : null;

    public bool BeginEdit() => grid.BeginEdit();
}

/// <summary>ColumnIndex is the cell's position in the grid's Columns.</summary>
public class GridCurrentCell
{
    internal GridCurrentCell(int columnIndex, bool isEditing)
    {
        ColumnIndex = columnIndex;
        IsEditing = isEditing;
    }

    public int ColumnIndex { get; }
    public bool IsEditing { get; }
}

public class GridColumnSizer
{
    private readonly SfDataGrid grid;

    internal GridColumnSizer(SfDataGrid grid) => this.grid = grid;

    /// <summary>Measures the row at rowIndex (header row counted) with unlimited height; false when that row is not generated.</summary>
    public bool GetAutoRowHeight(int rowIndex, GridRowSizingOptions options, out double autoHeight, bool excludeHiddenColumns)
    {
        autoHeight = 0;
        if (grid.ItemContainerGenerator.ContainerFromIndex(grid.ResolveToRecordIndex(rowIndex)) is not DataGridRow row)
        {
            return false;
        }

        // The options and excludeHiddenColumns arguments are ignored, and the row is measured as
        // it is laid out; Syncfusion's column sizer applies them when it computes the height.
        row.Measure(new Size(grid.ActualWidth, double.PositiveInfinity));
        autoHeight = row.DesiredSize.Height;
        return true;
    }
}

public class GridRowSizingOptions
{
}

public static class GridIndexResolver
{
    /// <summary>The position in Columns of a grid column index; negative for the row-header column.</summary>
    public static int ResolveToGridVisibleColumnIndex(SfDataGrid grid, int columnIndex) => columnIndex - 1 < grid.Columns.Count ? columnIndex - 1 : -1;
}

public enum GridLengthUnitType
{
    None,
    Auto,
    Star
}

public enum RowType
{
    HeaderRow,
    DefaultRow
}

public enum PrintOrientation
{
    Portrait,
    Landscape
}

public enum PrintScaleOptions
{
    NoScaling,
    FitAllColumnsonOnePage
}

public class PrintSettings
{
    public GridPrintManager PrintManagerBase { get; set; }
    public bool AllowRepeatHeaders { get; set; } = true;
    public PrintOrientation PrintPageOrientation { get; set; }
    public PrintScaleOptions PrintScaleOption { get; set; }
    /// <summary>
    /// CanPrintStackedHeaders is never read by the print manager here, while Syncfusion prints the
    /// grid's stacked header rows when it is set.
    /// </summary>
    public bool CanPrintStackedHeaders { get; set; }
    public double PrintPageHeaderHeight { get; set; }
    public DataTemplate PrintPageHeaderTemplate { get; set; }
    public double PrintPageFooterHeight { get; set; }
    public DataTemplate PrintPageFooterTemplate { get; set; }
}

/// <summary>Lays the grid's visible columns and records out on A4 pages, with the page header and footer templates.</summary>
public class GridPrintManager
{
    private const double PageMargin = 48, CellPadding = 4;
    protected SfDataGrid dataGrid;

    public GridPrintManager(SfDataGrid grid) => dataGrid = grid;

    protected virtual double GetColumnWidth(string mappingName) => dataGrid.Columns[mappingName]?.ActualWidth ?? 0;

    protected virtual UIElement GetColumnHeaderElement(string mappingName) =>
        new TextBlock { Text = dataGrid.Columns[mappingName]?.HeaderText ?? mappingName, FontWeight = FontWeights.Bold, Padding = new Thickness(CellPadding) };

    protected virtual double GetRowHeight(object record, int rowindex, RowType rowtype)
    {
        double height = 0;
        foreach (var column in VisibleColumns)
        {
            var cell = rowtype == RowType.HeaderRow ? GetColumnHeaderElement(column.MappingName) : CreateCell(record, column);
            cell.Measure(new Size(GetColumnWidth(column.MappingName), double.PositiveInfinity));
            height = Math.Max(height, cell.DesiredSize.Height);
        }

        return height;
    }

    private IEnumerable<GridColumn> VisibleColumns => dataGrid.Columns.Where(c => !c.IsHidden && c.MappingName is not null);

    private UIElement CreateCell(object record, GridColumn column) =>
        new TextBlock { Text = dataGrid.View?.GetPropertyAccessProvider().GetValue(record, column.MappingName)?.ToString(), TextWrapping = TextWrapping.Wrap, Padding = new Thickness(CellPadding) };

    internal FixedDocument CreateDocument(PrintSettings settings)
    {
        bool landscape = settings.PrintPageOrientation == PrintOrientation.Landscape;
        var pageSize = landscape ? new Size(1122.5, 793.7) : new Size(793.7, 1122.5);
        var columns = VisibleColumns.ToList();
        double tableWidth = columns.Sum(c => GetColumnWidth(c.MappingName));
        double scale = settings.PrintScaleOption == PrintScaleOptions.FitAllColumnsonOnePage && tableWidth > pageSize.Width - 2 * PageMargin ? (pageSize.Width - 2 * PageMargin) / tableWidth : 1;
        double bodyHeight = (pageSize.Height - 2 * PageMargin - settings.PrintPageHeaderHeight - settings.PrintPageFooterHeight) / scale;
        var records = dataGrid.View?.Records.Select(r => r.Data).ToList() ?? new List<object>();

        var document = new FixedDocument();
        document.DocumentPaginator.PageSize = pageSize;
        int next = 0;
        do
        {
            var table = new StackPanel();
            if (settings.AllowRepeatHeaders || next == 0)
            {
                table.Children.Add(CreateRow(null, -1, RowType.HeaderRow, columns));
            }

            double used = table.Children.Count > 0 ? GetRowHeight(null, 0, RowType.HeaderRow) : 0;
            for (; next < records.Count; next++)
            {
                double height = GetRowHeight(records[next], next + 1, RowType.DefaultRow);
                if (used + height > bodyHeight && table.Children.Count > 1)
                {
                    break;
                }

                table.Children.Add(CreateRow(records[next], next + 1, RowType.DefaultRow, columns));
                used += height;
            }

            table.LayoutTransform = new ScaleTransform(scale, scale);
            var page = new DockPanel { Width = pageSize.Width, Height = pageSize.Height, Margin = new Thickness(PageMargin), LastChildFill = true };
            AddBand(page, settings.PrintPageHeaderTemplate, settings.PrintPageHeaderHeight, Dock.Top);
            AddBand(page, settings.PrintPageFooterTemplate, settings.PrintPageFooterHeight, Dock.Bottom);
            page.Children.Add(table);
            var fixedPage = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
            fixedPage.Children.Add(page);
            document.Pages.Add(new PageContent { Child = fixedPage });
        }
        while (next < records.Count);

        return document;
    }

    private System.Windows.Controls.Grid CreateRow(object record, int rowIndex, RowType rowType, List<GridColumn> columns)
    {
        var row = new System.Windows.Controls.Grid { Height = GetRowHeight(record, rowIndex, rowType) };
        foreach (var column in columns)
        {
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(GetColumnWidth(column.MappingName)) });
            var content = rowType == RowType.HeaderRow ? GetColumnHeaderElement(column.MappingName) : CreateCell(record, column);
            var cell = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(0.5), Child = content };
            System.Windows.Controls.Grid.SetColumn(cell, row.ColumnDefinitions.Count - 1);
            row.Children.Add(cell);
        }

        return row;
    }

    private void AddBand(DockPanel page, DataTemplate template, double height, Dock dock)
    {
        if (template is not null && height > 0)
        {
            var band = new ContentPresenter { ContentTemplate = template, Content = dataGrid.DataContext, Height = height };
            DockPanel.SetDock(band, dock);
            page.Children.Add(band);
        }
    }
}

public class GridItemsSourceChangedEventArgs : EventArgs
{
}

public class AutoGeneratingColumnArgs : CancelEventArgs
{
    public AutoGeneratingColumnArgs(GridColumn column) => Column = column;

    public GridColumn Column { get; set; }
}

public class RecordDeletingEventArgs : CancelEventArgs
{
    public RecordDeletingEventArgs(List<object> items) => Items = items;

    public List<object> Items { get; }
}

public class RecordDeletedEventArgs : EventArgs
{
}

public class ResizingColumnsEventArgs : EventArgs
{
}

public class AddNewRowInitiatingEventArgs : EventArgs
{
    public object NewObject { get; set; }
}

public class CurrentCellBeginEditEventArgs : CancelEventArgs
{
    public CurrentCellBeginEditEventArgs(RowColumnIndex rowColumnIndex, GridColumn column)
    {
        RowColumnIndex = rowColumnIndex;
        Column = column;
    }

    public RowColumnIndex RowColumnIndex { get; }
    public GridColumn Column { get; }
}

public class CurrentCellEndEditEventArgs : EventArgs
{
    public CurrentCellEndEditEventArgs(RowColumnIndex rowColumnIndex) => RowColumnIndex = rowColumnIndex;

    public RowColumnIndex RowColumnIndex { get; }
}

public class CurrentCellActivatedEventArgs : EventArgs
{
    public CurrentCellActivatedEventArgs(RowColumnIndex currentRowColumnIndex) => CurrentRowColumnIndex = currentRowColumnIndex;

    public RowColumnIndex CurrentRowColumnIndex { get; }
}

public class GridCopyPasteEventArgs : CancelEventArgs
{
    public bool Handled { get; set; }
}

public class QueryRowHeightEventArgs : EventArgs
{
    public QueryRowHeightEventArgs(int rowIndex) => RowIndex = rowIndex;

    public int RowIndex { get; }
    public double Height { get; set; }
    public bool Handled { get; set; }
}

public class RowValidatedEventArgs : EventArgs
{
    public RowValidatedEventArgs(object rowData) => RowData = rowData;

    public object RowData { get; }
}
