/*
 * Shows the commands of a running sequence in a grid, each with a time span bar that follows the
 * run's counter. ChangeRunningSequence clones the sequence and rebuilds the rows, and Counting
 * pushes the current time into every row's time span when the whole-second counter changes.
 * Refresh re-raises the column widths and the title and refreshes the grid, but only after
 * OnLoaded and while the window is visible. Column widths are fixed shares of the grid's actual
 * width, so resizing refreshes them. Closing hides the window unless the application is exiting.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WelmeTia.Devices;
using WelmeTia.Devices.Sequence;

namespace EvteRia.Views
{
    public partial class SequenceRunningDetailsView : BaseView
    {
        /// <summary>
        /// One grid row per sequence command; TimeSpan drives the progress bar column.
        /// </summary>
        public class RunningSequenceDetails
        {
            public string SequenceCommandTypeName { get; set; } = string.Empty;
            public string CommandETFValueEditText { get; set; } = string.Empty;
            public string CommandValueUnit { get; set; } = string.Empty;
            public double CommandStartTime { get; set; }
            public double CommandDuration { get; set; }
            public string CommandNote { get; set; } = string.Empty;
            public CommandTimeSpan? TimeSpan { get; set; }
        }

        /// <summary>
        /// Set in OnLoaded; Refresh does nothing before that.
        /// </summary>
        private bool IsUIReady = false;

        protected string CurrentSampleName { get; set; } = string.Empty;

        public ObservableCollection<RunningSequenceDetails> CurrentRunningDetails { get; } = new ObservableCollection<RunningSequenceDetails>();

        public SequenceRunningDetailsView()
        {
            InitializeComponent();
        }

        public string CurrentTitle
        {
            // The row index is shown 1-based, so index 0 appears as "Sample Row: 1".
            get => $"Sample Row: {CurrentSampleZeroBasedIndex + 1} - {CurrentSampleName}  at  {CurrentCountingInteger} / {CurrentSequenceDoneStartTime} seconds";
        }

        protected RunSequence? CurrentRunSequence { get; private set; } = null;

        protected int CurrentCountingInteger { get; private set; }

        protected int CurrentSequenceDoneStartTime { get; private set; }

        protected int CurrentSampleZeroBasedIndex { get; set; }

        public double DataGridWith
        {
            get => sfDataGrid.ActualWidth;
        }

        /// <summary>
        /// The seven shares 180, 100, 50, 80, 80, 300 and 436 add up to 1226, so the columns fill
        /// the grid width exactly; at 613 pixels wide this column gets 90.
        /// </summary>
        public double CmdTypeColWidth
        {
            get => (DataGridWith * 180.0) / 1226.0;
        }

        public double CmdValueColWidth
        {
            get => (DataGridWith * 100.0) / 1226.0;
        }

        public double CmdUnitColWidth
        {
            get => (DataGridWith * 50.0) / 1226.0;
        }

        public double CmdStartColWidth
        {
            get => (DataGridWith * 80.0) / 1226.0;
        }

        public double CmdDurationColWidth
        {
            get => (DataGridWith * 80.0) / 1226.0;
        }

        public double CmdNoteColWidth
        {
            get => (DataGridWith * 300.0) / 1226.0;
        }

        public double CmdTimeSpanBarColWidth
        {
            get => (DataGridWith * 436.0) / 1226.0;
        }

        /// <summary>
        /// ShowDialog is modal and blocks the caller until the window is closed or hidden.
        /// </summary>
        public void ShowSequenceRunningDetails(string currentTheme)
        {
            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            if (IsLoaded && themeChanged)
            {
                SwitchTheme(CurrentTheme);
            }
            
            Refresh();
            this.ShowDialog();
        }

        private void Refresh()
        {
            if (IsUIReady && IsUIVisible)
            {
                OnPropertyChanged(nameof(CmdTypeColWidth));
                OnPropertyChanged(nameof(CmdValueColWidth));
                OnPropertyChanged(nameof(CmdUnitColWidth));
                OnPropertyChanged(nameof(CmdStartColWidth));
                OnPropertyChanged(nameof(CmdDurationColWidth));
                OnPropertyChanged(nameof(CmdNoteColWidth));
                OnPropertyChanged(nameof(CmdTimeSpanBarColWidth));
                OnPropertyChanged(nameof(CurrentTitle));
                sfDataGrid?.View?.Refresh();
            }
        }

        /// <summary>
        /// Rows and the view update only when the integer counter changes, so several events within
        /// one second cause one refresh; the rows still get the full-precision CounterOfTime.
        /// </summary>
        public void Counting(SequenceCountingEventArgs e)
        {
            if (e.CounterOfTimeInteger != CurrentCountingInteger)
            {
                CurrentCountingInteger = e.CounterOfTimeInteger;
                foreach (var sequenceDetails in CurrentRunningDetails)
                {
                    if (sequenceDetails.TimeSpan != null)
                    {
                        sequenceDetails.TimeSpan.CurrentCountingTime = e.CounterOfTime;
                    }
                }
                Refresh();
            }
        }

        /// <summary>
        /// A null sequence updates only the name and index and keeps the previous rows.
        /// </summary>
        public void ChangeRunningSequence(string sampleName, int sampleZeroBasedIndex, RunSequence? newSequence)
        {
            CurrentSampleName = sampleName;
            CurrentSampleZeroBasedIndex = sampleZeroBasedIndex;
            if (newSequence != null)
            {
                CurrentRunSequence = (RunSequence)newSequence.Clone();
                // The cast truncates, so 125.9 seconds shows as 125.
                CurrentSequenceDoneStartTime = (int)CurrentRunSequence.SequenceDoneStartTime;
                CurrentRunningDetails.Clear();
                for (int i = 0; i < CurrentRunSequence.CommandList.Count; i++)
                {
                    RunningSequenceDetails newDetails = new RunningSequenceDetails()
                    {
                        SequenceCommandTypeName = CurrentRunSequence.CommandList[i].SequenceCommandTypeName,
                        CommandETFValueEditText = CurrentRunSequence.CommandList[i].CommandETFValueEditText,
                        CommandValueUnit = CurrentRunSequence.CommandList[i].CommandValueUnit,
                        CommandStartTime = CurrentRunSequence.CommandList[i].CommandStartTime,
                        CommandDuration = CurrentRunSequence.CommandList[i].CommandDuration,
                        CommandNote = CurrentRunSequence.CommandList[i].CommandNote,
                        TimeSpan = (CommandTimeSpan)CurrentRunSequence.CommandList[i].TimeSpan.Clone()
                    };
                    // Each cloned time span starts from zero counting time, so bars begin empty
                    // until Counting updates them.
                    newDetails.TimeSpan.CurrentCountingTime = 0.0;
                    CurrentRunningDetails.Add(newDetails);
                }
            }
            Refresh();
        }

        private bool IsUIVisible
        {
            get => Visibility == System.Windows.Visibility.Visible;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
            IsUIReady = true;
        }

        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Minimizing is undone at once, so the window stays in the normal state.
        /// </summary>
        private void OnStateChanged(object sender, System.EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Column widths depend on the grid's ActualWidth, so every resize recalculates them.
        /// </summary>
        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Refresh();
        }
    }
}
