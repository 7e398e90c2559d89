/*
 * Hosts a dialog that lets the user send single commands from a device test sequence to a 2600 or
 * 2700 device and watch a per-command countdown of seconds in a Syncfusion grid.
 * ShowAndTestHardware builds a new test sequence from the view model's device and sizes one
 * counter per command position. It then starts a one-second DispatcherTimer and blocks in
 * ShowDialog. RunTestAsync finds the command by type, clones it and sends it; for timed commands
 * it loads that command's counter. Each tick lowers the counters and writes them into the command
 * notes shown in the grid. An AD24 start whose counter runs out triggers the AD24 stop command,
 * and the same stop is sent when the dialog returns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Syncfusion.UI.Xaml.Grid;
using EvteRia.Localization;
using EvteRia.ViewModel;
using WelmeTia.Devices;
using WelmeTia.Devices.Sequence;
using static WelmeTia.Devices.Types;
using WelmeTia.Logging;

namespace EvteRia.Views
{
    /// <summary>
    /// HardwareTestingView.xaml 的交互逻辑
    /// </summary>
    public partial class HardwareTestingView : BaseView
    {
        /// <summary>
        /// Seconds left for each command, indexed by the command's position in CurrentRunSequence;
        /// 0 means idle and shows "Not Started". It is refilled with zeros in ShowAndTestHardware,
        /// so indexes stay valid only for the sequence built there.
        /// </summary>
        private List<int> CommandCountingDownCounterList { get; } = [];
        /// <summary>
        /// The timer finds the countdown column by matching this text against the grid headers, so
        /// the XAML column header must equal it exactly.
        /// </summary>
        public string CountingDownColumnHeader { get; } = "Counting Down";

        /// <summary>
        /// Reference width that the column width properties scale against.
        /// </summary>
        public int DefaultWindowWidth { get; } = 800;
        public int DefaultWindowHeight { get; } = 630;
        public int MinWindowWidth { get; } = 600;
        public int MinWindowHeight { get; } = 450;

        public HardwareTestingView(HardwareTestingViewModel viewModel)
        {
            // Set before InitializeComponent so bindings created while the XAML loads already see
            // the view model.
            DataContext = viewModel;

            InitializeComponent();

            // Created disabled; it only runs between StartRealTimeCheck and StopRealTimeCheck.
            _dispatcherTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(TimerIntervalSecond),
                IsEnabled = false
            };
            _dispatcherTimer.Tick += _dispatcherTimer_Tick;

        }

        /// <summary>
        /// Each index property below scans the sequence and returns the first position whose
        /// command type equals the device-specific enum value, or -1 when nothing matches or there
        /// is no sequence or device. On a device that is neither 2600 nor 2700, the search looks
        /// for type 0.
        /// </summary>
        private int CurrentAD24StartCommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2600)
                {
                    oldType = Convert.ToInt32(Sequence2600CommandType.AD24Start);
                }
                else if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.AD24Start);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }
                return -1;
            }
        }
        private int CurrentAD24StopCommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2600)
                {
                    oldType = Convert.ToInt32(Sequence2600CommandType.AD24Stop);
                }
                else if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.AD24Stop);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }
                return -1;
            }
        }
        private int CurrentDoneCommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2600)
                {
                    oldType = Convert.ToInt32(Sequence2600CommandType.Done);
                }
                else if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.Done);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// On a 2700 device the matching type is SystemReset, not Reset.
        /// </summary>
        private int CurrentResetCommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2600)
                {
                    oldType = Convert.ToInt32(Sequence2600CommandType.Reset);
                }
                else if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.SystemReset);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Only a 2700 device sets a type to look for here.
        /// </summary>
        private int CurrentProcessValueScan2700CommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.AD12_ProcessValueScan);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }
                return -1;
            }
        }

        private int CurrentValveStateScan2700CommandIndex
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return -1;

                int oldType = 0;
                if (CurrentDevice.IsDevice2700)
                {
                    oldType = Convert.ToInt32(Sequence2700CommandType.ValveStateScan);
                }

                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (CurrentRunSequence[index].SequenceCommandType == oldType)
                    {
                        return index;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Collects every position, not just the first, whose command type is one of the 2700 valve
        /// types, and returns an empty list when there is no sequence or device.
        /// </summary>
        private List<int> CurrentValves2700CommandIndexList
        {
            get
            {
                if (CurrentRunSequence == null || CurrentDevice == null) return [];

                List<int> result = [];
                for (int index = 0; index < CurrentRunSequence.Count; index++)
                {
                    if (All2700ValvesCommandTypeList.Exists(a => Convert.ToInt32(a) == CurrentRunSequence[index].SequenceCommandType))
                    {
                        result.Add(index);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the same clone it puts in ad24StopCommand, or null with cmdIndex -1 when no AD24
        /// stop is found. The clone means the sequence's own entry is not the object passed by ref
        /// to ParseAndRunCommandItem.
        /// </summary>
        private Command? GetCurrentAD24StopCommandAndIndex(out Command? ad24StopCommand, out int cmdIndex)
        {
            ad24StopCommand = null;
            cmdIndex = -1;

            if (CurrentRunSequence == null || CurrentDevice == null)
                return ad24StopCommand;

            int oldType = 0;
            if (CurrentDevice.IsDevice2600)
            {
                oldType = Convert.ToInt32(Sequence2600CommandType.AD24Stop);
            }
            else if (CurrentDevice.IsDevice2700)
            {
                oldType = Convert.ToInt32(Sequence2700CommandType.AD24Stop);
            }

            for (int i = 0; i < CurrentRunSequence.Count; i++)
            {
                if (CurrentRunSequence[i].SequenceCommandType == oldType)
                {
                    cmdIndex = i;
                    break;
                }
            }

            if (cmdIndex > -1 && cmdIndex < CurrentRunSequence.Count)
                ad24StopCommand = (Command)CurrentRunSequence[cmdIndex].Clone();

            return ad24StopCommand;
        }

        /// <summary>
        /// Sends AD24 stop and cuts a running AD24 start countdown to 1. The next tick then lowers
        /// it to 0 and shows it as ended.
        /// </summary>
        private void RunAD24StopCommand()
        {
            if (CurrentRunSequence == null || CurrentRunSequence.Count < 1) return;

            if (GetCurrentAD24StopCommandAndIndex(out Command? ad24StopCommand, out int cmdIndex) != null)
                if (ad24StopCommand != null && cmdIndex > -1 && cmdIndex < CurrentRunSequence.Count)
                {
                    int ad24StartCommandIndex = CurrentAD24StartCommandIndex;
                    // Only counters above 1 are cut. A counter of 0 stays idle, and a counter of 1
                    // already ends on the next tick.
                    if (ad24StartCommandIndex > -1 && ad24StartCommandIndex < CommandCountingDownCounterList.Count && CommandCountingDownCounterList[ad24StartCommandIndex] > 1)
                    {
                        CommandCountingDownCounterList[ad24StartCommandIndex] = 1;
                    }
                    CurrentRunSequence.ParseAndRunCommandItem(ref ad24StopCommand, currentTimeCounter: 0, out _, out _, cmdZeroBasedIndex: cmdIndex, isSequenceCommandTest: true);
                }
        }

        /// <summary>
        /// The RelayCommand attribute exposes this method to the grid's run buttons as a bindable
        /// command. The argument is a command type, not a row index.
        /// </summary>
        [RelayCommand]
        private async Task RunTestAsync(int commandType)
        {
            if (CurrentRunSequence == null || CurrentDevice == null) return;

            Command? theCommand = null;
            int cmdIndex = -1;
            // Only the first command of the requested type is tested.
            for (int index = 0; index < CurrentRunSequence.Count; index++)
            {
                if (CurrentRunSequence[index].SequenceCommandType == commandType)
                {
                    cmdIndex = index;
                    break;
                }
            }
            if (cmdIndex > -1 && cmdIndex < CurrentRunSequence.Count)
                theCommand = (Command)CurrentRunSequence[cmdIndex].Clone();

            if (theCommand == null) return;

            bool isSuccess = true;
            // The generated description is used in all three log lines of this test.
            string logMessage = CommandTools.GetAutoGeneratedETFCommandDescription(theCommand, out _, out _);

            CurrentLogger?.INFO($"Sending Test Command: {logMessage} ...");

            // The branches are checked in this order, so a position matching an earlier case never
            // reaches the default send. Only the default branch starts a countdown.
            if (cmdIndex == CurrentProcessValueScan2700CommandIndex
                || cmdIndex == CurrentValveStateScan2700CommandIndex)
            {
                isSuccess = CurrentRunSequence.ParseAndRunCommandItem(ref theCommand, currentTimeCounter: 0, out _, out _, cmdZeroBasedIndex: cmdIndex, isSequenceCommandTest: true);
            }
            else if (cmdIndex == CurrentDoneCommandIndex)
            {
                #region Reset Some Commands
                // Done first stops AD24 acquisition and ends running countdowns before the Done
                // command itself is sent.
                RunAD24StopCommand();
                for (int tempCmdIndex = 0; tempCmdIndex < CommandCountingDownCounterList.Count; tempCmdIndex++)
                {
                    if (CommandCountingDownCounterList[tempCmdIndex] > 1)
                    {
                        // Inside this branch the last clause is false. On a 2700 device, valve
                        // countdowns therefore keep running and every other counter above 1 is cut
                        // to 1; on a 2600 device every counter above 1 is cut.
                        if (!CurrentValves2700CommandIndexList.Contains(tempCmdIndex) 
                            || !CurrentDevice.IsDevice2700 //for device 2600
                            || cmdIndex != CurrentDoneCommandIndex
                            )
                        {
                            CommandCountingDownCounterList[tempCmdIndex] = 1;
                        }
                    }
                }
                #endregion
                isSuccess = CurrentRunSequence.ParseAndRunCommandItem(ref theCommand, currentTimeCounter: 0, out _, out _, cmdZeroBasedIndex: cmdIndex, isSequenceCommandTest: true);
            }
            else if (cmdIndex == CurrentResetCommandIndex)
            {
                #region Reset Some Commands
                RunAD24StopCommand();
                // Reset ends every running countdown, valves included.
                for (int tempCmdIndex = 0; tempCmdIndex < CommandCountingDownCounterList.Count; tempCmdIndex++)
                {
                    if (CommandCountingDownCounterList[tempCmdIndex] > 1)
                    {
                        CommandCountingDownCounterList[tempCmdIndex] = 1;
                    }
                }
                #endregion
                isSuccess = CurrentRunSequence.ParseAndRunCommandItem(ref theCommand, currentTimeCounter: 0, out _, out _, cmdZeroBasedIndex: cmdIndex, isSequenceCommandTest: true);
            }
            else if (cmdIndex == CurrentAD24StopCommandIndex)
            {
                // No separate send happens here: RunAD24StopCommand finds and sends the stop
                // command itself. isSuccess stays true whatever that send returns.
                RunAD24StopCommand();
            }
            else if (CurrentRunSequence.ParseAndRunCommandItem(ref theCommand, currentTimeCounter: 0, out _, out _, cmdZeroBasedIndex: cmdIndex, isSequenceCommandTest: true))
            {
                #region Start to Count-Down
                // A successful send loads the command's duration as seconds, cast to int. For
                // example, a duration of 5 shows 4, 3, 2, 1 and 0 on the following ticks and then
                // "Not Started".
                if (cmdIndex < CommandCountingDownCounterList.Count)
                    CommandCountingDownCounterList[cmdIndex] = (int)theCommand.CommandDuration;
                #endregion
            }
            else
            {
                isSuccess = false;
            }

            if (isSuccess)
            {
                CurrentLogger?.INFO($"Succeeded to send Test Command: {logMessage}");
            }
            else
            {
                CurrentLogger?.WARN($"Failed to send Test Command: {logMessage}");
            }
        }

        /// <summary>
        /// Null when the DataContext is not the view model or it has no logger, which is why every
        /// log call uses the null-conditional operator.
        /// </summary>
        private ILogger<WelmeTiaLogger>? CurrentLogger => 
            (DataContext as HardwareTestingViewModel)?.CurrentLogger?.GetLogger(type: typeof(HardwareTestingView));

        #region Properties For UI

        /// <summary>
        /// The column widths scale from the reference width of 800. With the grid 600 wide, the
        /// type column is 600 * 180 / 800 = 135.
        /// </summary>
        public double DataGridWith => sfDataGrid.ActualWidth;

        public double CmdTypeColWidth => DataGridWith * 180.0 / DefaultWindowWidth;
        public double CmdValueColWidth => DataGridWith * 100.0 / DefaultWindowWidth;
        public double CmdUnitColWidth => DataGridWith * 70.0 / DefaultWindowWidth;
        public double CmdDurationColWidth => DataGridWith * 150.0 / DefaultWindowWidth;
        public double CmdCountingDownColWidth => DataGridWith * 150.0 / DefaultWindowWidth;
        public double CmdRunButtonColWidth => DataGridWith * 150.0 / DefaultWindowWidth;
        /// <summary>
        /// Adds the device's friendly name when the view model is present, otherwise shows only the
        /// plain title.
        /// </summary>
        public string CurrentTitle
        {
            get
            {
                var title = "Hardware Testing";
                if (DataContext is HardwareTestingViewModel vm)
                {
                    return $"{title} - {Types.GetFriendlyName(vm.CurrentDeviceTypeIdentity)}";
                }
                return title;
            }
        }

        public RunSequence? CurrentRunSequence { get; set; }
        /// <summary>
        /// 用于刷新表格列的表头 eg [Samples Time [0 - 76.9 Second]]
        /// </summary>
        public string HeaderTextForColumnTimeSpan
        {
            get
            {
                // Falls back to 1 so the header still shows a range before any sequence exists.
                double minTotalTime = 1;

                if (CurrentRunSequence != null)
                {
                    minTotalTime = CurrentRunSequence.SequenceTotalEndTime;
                }
                return $"{lang.ETF_ETFX_EditorView_SequenceColumnCommandTimeSpan} 0 - {minTotalTime} {lang.Constant_Second}";
            }
        }

        /// <summary>
        /// A new collection is built on every read, so the list only updates in the UI when a
        /// property change is raised for it.
        /// </summary>
        public ObservableCollection<string> CommandTypeList
        {
            get
            {
                ObservableCollection<string> result = [];

                var commandList = Types.GetSequenceOf2600_2700FriendlyCommandNameList(CurrentDeviceTypeIdentity);
                if (commandList != null)
                {
                    foreach (var item in commandList)
                    {
                        result.Add(item);
                    }
                }

                return result;
            }
        }

        private Device26002700? CurrentDevice => (DataContext as HardwareTestingViewModel)?.CurrentDevice;
        /// <summary>
        /// BeginFlag stands in when there is no device and is passed on to the command name lookup.
        /// </summary>
        private Types.DeviceTypeIdentity CurrentDeviceTypeIdentity
        {
            get
            {
                if (CurrentDevice != null)
                    return CurrentDevice.CurrentDeviceTypeIdentity;
                else
                    return DeviceTypeIdentity.BeginFlag;
            }
        }

        #endregion

        #region Local Public Methods For Use

        /// <summary>
        /// Does nothing without a device, so the dialog is never shown in that case.
        /// </summary>
        public void ShowAndTestHardware(string currentTheme)
        {
            if (CurrentDevice == null) return;

            // The theme is reapplied here only once the window has loaded; before that, OnLoaded
            // applies it.
            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;

            if (IsLoaded & themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }

            var device = CurrentDevice;

            // force to create a clean new sequence object 
            CurrentRunSequence = RunSequence.CreateACommandTestSequence(CurrentDeviceTypeIdentity, device, true);

            if (CurrentRunSequence == null || CurrentRunSequence.Count < 1) return;

            CommandCountingDownCounterList.Clear();
            // One zero per command gives every row an idle counter aligned with its sequence
            // position.
            CommandCountingDownCounterList.AddRange(Enumerable.Repeat(element: 0, count: CurrentRunSequence.Count));

            #region Run
            // The timer runs only while ShowDialog blocks. It stops once the dialog returns, and
            // AD24 acquisition is then stopped so it does not keep running after the window is
            // gone.
            StartRealTimeCheck();
            RefreshAll();
            _ = ShowDialog();
            StopRealTimeCheck();
            #endregion

            RunAD24StopCommand();
        }
        #endregion

        /// <summary>
        /// Raises change notifications for the title, sequence, command names and every width
        /// property, so a resize recomputes all column widths together.
        /// </summary>
        protected void RefreshAll()
        {
            OnPropertyChanged(nameof(CurrentTitle));
            OnPropertyChanged(nameof(CurrentRunSequence));
            OnPropertyChanged(nameof(CommandTypeList));

            OnPropertyChanged(nameof(DataGridWith));
            OnPropertyChanged(nameof(CmdTypeColWidth));
            OnPropertyChanged(nameof(CmdValueColWidth));
            OnPropertyChanged(nameof(CmdUnitColWidth));
            OnPropertyChanged(nameof(CmdDurationColWidth));
            OnPropertyChanged(nameof(CmdCountingDownColWidth));
            OnPropertyChanged(nameof(CmdRunButtonColWidth));

            RefreshDataGrid();
        }

        protected void RefreshDataGrid()
        {
            // Null checks allow calls before the grid or its view exists.
            sfDataGrid?.View?.Refresh();
        }

        #region Real-Time Check

        // Define a DispatcherTimer object in the class
        private DispatcherTimer _dispatcherTimer { get; init; }

        private static int TimerIntervalSecond => 1;

        /// <summary>
        /// Returns -1 when no column header equals CountingDownColumnHeader.
        /// </summary>
        private int CurrentCountingDownColumnIndex
        {
            get
            {
                int sfDataGridColumnsCount = sfDataGrid.Columns.Count;
                for (int i = 0; i < sfDataGridColumnsCount; i++)
                {
                    if (sfDataGrid.Columns[i].HeaderText == CountingDownColumnHeader)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        public void StartRealTimeCheck()
        {
            SafeInvoke(() =>
            {
                _dispatcherTimer?.Start();
            });
        }
        public void StopRealTimeCheck()
        {
            SafeInvoke(() =>
            {
                _dispatcherTimer?.Stop();
            });
        }

        /// <summary>
        /// Runs on the UI thread every TimerIntervalSecond. Each running counter drops by one
        /// interval and its number is written into the command note that the countdown column
        /// displays.
        /// </summary>
        private void _dispatcherTimer_Tick(object? sender, EventArgs e)
        {
            if (CurrentRunSequence == null) return;

            if (CurrentRunSequence.Count < 1) return;

            for (int i = 0; i < CommandCountingDownCounterList.Count; i++)
            {
                if (CommandCountingDownCounterList[i] > 0)
                {
                    CommandCountingDownCounterList[i] -= TimerIntervalSecond;

                    CurrentRunSequence.CommandList[i].CommandNote = $"{CommandCountingDownCounterList[i]}";

                    // Rebinding the column to CommandNote on each update makes the grid read the
                    // note just written.
                    sfDataGrid.Columns[CurrentCountingDownColumnIndex].ValueBinding = new Binding(nameof(Command.CommandNote));

                    // An AD24 start countdown reaching 0 sends AD24 stop automatically. The stop
                    // call resets the counter only when it is above 1, so here it stays at 0.
                    if (i == CurrentAD24StartCommandIndex && CommandCountingDownCounterList[i] <= 0)
                    {
                        RunAD24StopCommand();
                    }
                }
                else
                {
                    // Idle rows, including ones that have just reached 0, are labeled "Not
                    // Started".
                    CurrentRunSequence.CommandList[i].CommandNote = "Not Started";

                    sfDataGrid.Columns[CurrentCountingDownColumnIndex].ValueBinding = new Binding(nameof(Command.CommandNote));
                }
            }
        }
        #endregion

        #region Window Event

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);

            RefreshAll();
        }

        /// <summary>
        /// Unless the application is exiting, closing only hides the window, so the same instance
        /// can be shown again by ShowAndTestHardware.
        /// </summary>
        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void OnStateChanged(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// A new items source may change the device's command names, so the list and the grid are
        /// refreshed.
        /// </summary>
        private void SfDataGrid_ItemsSourceChanged(object? sender, GridItemsSourceChangedEventArgs e)
        {
            OnPropertyChanged(nameof(CommandTypeList));
            RefreshDataGrid();
        }

        private void SfDataGrid_AutoGeneratingColumn(object? sender, AutoGeneratingColumnArgs e)
        {
            e.Cancel = true;
        }

        private void SfDataGrid_CurrentCellEndEdit(object? sender, CurrentCellEndEditEventArgs e)
        {
            RefreshDataGrid();
        }

        private void SfDataGrid_ResizingColumns(object? sender, ResizingColumnsEventArgs e)
        {
            RefreshDataGrid();
        }

        /// <summary>
        /// A resize changes the grid width, and RefreshAll raises change notifications for every
        /// width property derived from it.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshAll();
        }

        #endregion
    }
}
