/*
 * Hosts a Syncfusion data grid for editing the timed commands of a run sequence. The sequence
 * arrives through an inheritable dependency property and sets the device type, which picks the
 * command-name list and the default type of new rows. Grid events and context-menu actions
 * (insert, delete, shift start time) change the List<Command> item source directly and then call
 * RefreshDataGrid. That method refreshes the grid view and recomputes the time-span column header
 * from the sequence's total end time. Column widths are derived from the grid's actual width and
 * are re-announced on each size change.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Tasks = System.Threading.Tasks;
using WelmeTia.Devices.Sequence;
using static WelmeTia.Devices.Types;
using EvteRia.ViewModel;

namespace EvteRia.Views;

/// <summary>
/// Interaction logic for UC_ETF_ETFX_Commands_EditorView.xaml
/// </summary>
public partial class UC_ETF_ETFX_Commands_EditorView : BaseUserControl
{
    #region Dependency Property

    /// <summary>
    /// Registered with Inherits, so a value set on an ancestor element flows down to this control
    /// and its children.
    /// </summary>
    public static readonly DependencyProperty CurrentRunSequenceProperty =
    DependencyProperty.Register(nameof(CurrentRunSequence), typeof(RunSequence), typeof(UC_ETF_ETFX_Commands_EditorView),
                                                                  new FrameworkPropertyMetadata((UC_ETF_ETFX_Commands_EditorView)null,
                                                                  FrameworkPropertyMetadataOptions.Inherits));

    public static readonly DependencyProperty CurrentThemeProperty =
    DependencyProperty.Register(nameof(CurrentTheme), typeof(string), typeof(UC_ETF_ETFX_Commands_EditorView),
                                                                  new FrameworkPropertyMetadata((UC_ETF_ETFX_Commands_EditorView)null,
                                                                  FrameworkPropertyMetadataOptions.Inherits));

    #endregion Dependency Property

    #region Constructor

    public UC_ETF_ETFX_Commands_EditorView()
    {
        InitializeComponent();
    }

    #endregion Constructor

    #region Property

    public string CurrentTheme
    {
        // Yields an empty string when no theme value is set.
        get => GetValue(CurrentThemeProperty) as string ?? string.Empty;
        set => SetValue(CurrentThemeProperty, value);
    }

    /// <summary>
    /// With no sequence the end time defaults to 1. With a SequenceTotalEndTime of 120, the header
    /// reads the localized label, then "0 - 120", then the seconds unit text.
    /// </summary>
    public string HeaderTextForColumnTimeSpan
    {
        get
        {
            double endTime = 1;

            if (CurrentRunSequence is RunSequence runSequence)
                endTime = runSequence.SequenceTotalEndTime;

            return $"{EvteRia.Localization.lang.ETF_ETFX_EditorView_SequenceColumnCommandTimeSpan} 0 - {endTime} {EvteRia.Localization.lang.Constant_Second}";
        }
    }

    public RunSequence CurrentRunSequence
    {
        get => GetValue(CurrentRunSequenceProperty) as RunSequence ?? null;
        set => SetValue(CurrentRunSequenceProperty, value);
    }

    /// <summary>
    /// Builds a fresh collection on every read from the name list for the current device type; a
    /// null list yields an empty collection.
    /// </summary>
    public ObservableCollection<string> CommandTypeList
    {
        get
        {
            ObservableCollection<string> result = new();
            var commandList = WelmeTia.Devices.Types.GetSequenceOf2600_2700FriendlyCommandNameList(CurrentDeviceTypeIdentity);
            if (commandList is not null)
            {
                foreach (var item in commandList)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Without a sequence, the first device type (the legacy 2600) is assumed.
    /// </summary>
    private DeviceTypeIdentity CurrentDeviceTypeIdentity
    {
        // When no sequence is set, BeginFlag is used as the device type.
        get => CurrentRunSequence == null ? DeviceTypeIdentity.BeginFlag : CurrentRunSequence.CurrentDeviceTypeIdentity;
    }

    public double DataGridWith => sfDataGrid.ActualWidth;

    /// <summary>
    /// The seven weights (180, 100, 50, 130, 130, 336 and 300) add up to 1226, so the columns share
    /// the grid's full width in those proportions. A grid 613 pixels wide gives the type column 90
    /// pixels.
    /// </summary>
    public double CmdTypeColWidth => DataGridWith * 180 / 1226;
    public double CmdValueColWidth => DataGridWith * 100 / 1226;
    public double CmdUnitColWidth => DataGridWith * 50 / 1226;
    public double CmdStartColWidth => DataGridWith * 130 / 1226;
    public double CmdDurationColWidth => DataGridWith * 130 / 1226;
    public double CmdNoteColWidth => DataGridWith * 336 / 1226;
    public double CmdTimeSpanBarColWidth => DataGridWith * 300 / 1226;

    #endregion Property

    #region DataGridView events

    /// <summary>
    /// Re-announces the command-name list and refreshes the grid whenever the item source is
    /// replaced.
    /// </summary>
    private void SfDataGrid_ItemsSourceChanged(object? sender, GridItemsSourceChangedEventArgs e)
    {
        OnPropertyChanged(nameof(CommandTypeList));
        RefreshDataGrid();
    }

    private void SfDataGrid_AutoGeneratingColumn(object? sender, Syncfusion.UI.Xaml.Grid.AutoGeneratingColumnArgs e)
    {
        e.Cancel = true;
    }

    /// <summary>
    /// Sends the grid's own delete through the same confirmation as the menu; declining cancels the
    /// deletion.
    /// </summary>
    private void SfDataGrid_RecordDeleting(object? sender, RecordDeletingEventArgs e)
    {
        DeleteCommands(e);
    }

    private void SfDataGrid_RecordDeleted(object? sender, RecordDeletedEventArgs e)
    {
        RefreshDataGrid();
    }

    /// <summary>
    /// An edit can change start times or durations, so the grid and the time-span header are
    /// refreshed after each cell edit.
    /// </summary>
    private void SfDataGrid_CurrentCellEndEdit(object? sender, CurrentCellEndEditEventArgs e)
    {
        RefreshDataGrid();
    }

    private void SfDataGrid_ResizingColumns(object? sender, ResizingColumnsEventArgs e)
    {
        RefreshDataGrid();
    }

    #endregion DataGridView events

    #region Context Manu

    private void ShiftStartTimeMenuItem_Click(object sender, RoutedEventArgs e)
    {
        // Only selected rows that are Command objects are shifted. If none are selected, no dialog
        // opens.
        var selectedCmdRows = sfDataGrid.SelectedItems.Where(a => a is Command);

        if (selectedCmdRows.Any())
        {
            var editView = App.GetService<ETF_ETFX_ShiftTimeEditingView>();
            if (editView is not null)
            {
                // Copies the shared view-model theme so that the shift-time dialog opens in the
                // current theme.
                CurrentTheme = BaseViewModel.StaticCurrentTheme;

                // The shift, in seconds, is added to each selected command's start time only when
                // the dialog is confirmed. A shift of -5 moves a command that starts at 20 to 15.
                if (editView.ShowAndEdit_ShiftTime(CurrentTheme, out int shiftTimeInSecond))
                {
                    foreach (Command cmd in selectedCmdRows.Cast<Command>())
                    {
                        cmd.CommandStartTime += shiftTimeInSecond;
                    }
                    RefreshDataGrid();
                }
            }
        }
    }

    #endregion Context Manu

    #region Insert new command row

    /// <summary>
    /// Fills in the device type and the default command type for a row that the grid adds itself.
    /// </summary>
    private void sfDataGrid_AddNewRowInitiating(object sender, AddNewRowInitiatingEventArgs e)
    {
        if (e.NewObject is Command cmd)
        {
            cmd.DeviceTypeIdentity = CurrentDeviceTypeIdentity;
            // 2600 devices default new rows to the 2600 Insert Command, every other device type
            // to the 2700 one.
            cmd.SequenceCommandType = (CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600HMI || CurrentDeviceTypeIdentity == DeviceTypeIdentity.Instrument2600Legacy) ? (int)Sequence2600CommandType.InsertCommand : (int)Sequence2700CommandType.InsertCommand;
        }
    }

    private void InsertNewCommandMenuItem_Click(object sender, RoutedEventArgs e)
    {
        var currentRowIndex = sfDataGrid.SelectedIndex;
        if (sfDataGrid.ItemsSource is List<Command> cmdList)
        {
            // Inserts after the selected row, or appends when nothing is selected. With 4 commands
            // and row 1 selected, the new command lands at index 2; with no selection (index -1)
            // it lands at index 4. Nothing happens unless the item source is a List<Command>.
            var newIndex = currentRowIndex < 0 ? cmdList.Count : currentRowIndex + 1;
            cmdList.Insert(newIndex, Command.Create(CurrentDeviceTypeIdentity));
            RefreshDataGrid();
        }
    }

    #endregion Insert new command row

    #region Delete click
    private void DeleteCommandsMenuItem_Click(object sender, RoutedEventArgs e)
    {
        DeleteCommands(null);
    }

    /// <summary>
    /// Shared by the menu (e is null) and the grid's delete event (e is set). On Yes from the menu,
    /// the selected commands are removed from the source list here. On Yes from the grid, the grid
    /// removes the rows itself and RecordDeleted refreshes. On No, the grid's deletion is cancelled
    /// and the menu path does nothing.
    /// </summary>
    private void DeleteCommands(RecordDeletingEventArgs? e)
    {
        var ret = MessageBox.Show("Are you sure to delete the current selected row(s)?",
                                  "Delete current row(s)",
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Question,
                                  MessageBoxResult.No);
        if (ret == MessageBoxResult.Yes)
        {
            if (e is null)
            {
                var cmdList = sfDataGrid.SelectedItems.Cast<Command>();
                if (sfDataGrid.ItemsSource is List<Command> source)
                {
                    foreach (var cmd in cmdList)
                    {
                        source.Remove(cmd);
                    }
                }

                Refresh();
            }
        }
        else if (e is not null)
        {
            e.Cancel = true;
        }
    }
    #endregion Delete click

    #region Refresh
    public void Refresh()
    {
        RefreshDataGrid();
    }

    /// <summary>
    /// Refresh DataGrid
    /// </summary>
    protected void RefreshDataGrid()
    {
        // Refreshing the view makes the grid show changes made directly to the source list. The
        // header is reassigned because the total end time may have changed, and it is left alone
        // when no column is keyed "TimeSpan".
        sfDataGrid.View.Refresh();

        var column = sfDataGrid.Columns["TimeSpan"];
        if (column is not null)
        {
            column.HeaderText = HeaderTextForColumnTimeSpan;
        }
    }

    #endregion Refresh

    #region size changed

    /// <summary>
    /// The width properties are computed from ActualWidth and raise no change notice of their own,
    /// so each size change announces all seven for the bindings to re-read.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        OnPropertyChanged(nameof(CmdTypeColWidth));
        OnPropertyChanged(nameof(CmdValueColWidth));
        OnPropertyChanged(nameof(CmdUnitColWidth));
        OnPropertyChanged(nameof(CmdStartColWidth));
        OnPropertyChanged(nameof(CmdDurationColWidth));
        OnPropertyChanged(nameof(CmdNoteColWidth));
        OnPropertyChanged(nameof(CmdTimeSpanBarColWidth));
    }
    #endregion size changed
}
