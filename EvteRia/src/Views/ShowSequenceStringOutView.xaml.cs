/*
 * Shows a trimmed string in a modal, topmost window for a limited number of seconds, then hides
 * it. ShowSequenceStringOut applies any theme change, publishes the text, starts a one-second
 * countdown and blocks in ShowDialog. Each tick lowers the counter until it drops below one, then
 * the timer stops and Close is called. OnClosing turns that close into Hide unless
 * IsExitAppClosing is set, so the same window can be shown again.
 */
using System;
using System.Windows.Threading;

namespace EvteRia.Views {
    /// <summary>
    /// ShowSequenceStringOutView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowSequenceStringOutView : BaseView {

        public const int DefaultStayFrontTimeSeconds = 5;
        public const int MaxStayFrontTimeSeconds = 15;

        public int CurrentFontSize { get; } = 50; // 大屏字体最大50

        public string StringOnScreen { get; set; } = string.Empty;

        public ShowSequenceStringOutView() {
            InitializeComponent();
        }
        private DispatcherTimer? showingStringOutTimer { get; set; } = null;
        private void InitRunningChartTimer() {
            // The timer is created only once, so the Tick handler is never attached twice across
            // repeated shows.
            if (showingStringOutTimer is null) {
                showingStringOutTimer = new DispatcherTimer();
                showingStringOutTimer.Tick += ShowingStringOutTimer_Tick;
                showingStringOutTimer.Interval = TimeSpan.FromSeconds(1);
            }
        }
        private void ShowingStringOutTimer_Tick(object? sender, EventArgs e) {
            // A counter of 5 is decremented on ticks one to five and closes the window on tick
            // six, about six seconds after start.
            if (CounterForShowingStringOut < 1) {
                EndTimer();
                Close();
            } else {
                CounterForShowingStringOut--;
            }
        }
        private int CounterForShowingStringOut { get; set; }
        private void StartTimer(int stayFrontTimeSeconds) {
            InitRunningChartTimer();
            // Out-of-range requests fall back to the default, so 0 or 20 gives 5 seconds, while 15
            // is kept.
            if(stayFrontTimeSeconds < 1 || stayFrontTimeSeconds > MaxStayFrontTimeSeconds) {
                stayFrontTimeSeconds = DefaultStayFrontTimeSeconds;
            }
            CounterForShowingStringOut = stayFrontTimeSeconds;
            showingStringOutTimer?.Start();
        }
        private void EndTimer() {
            showingStringOutTimer?.Stop();
        }
        public void ShowSequenceStringOut(string currentTheme, string sequenceStringOut, int stayFrontTimeSeconds = DefaultStayFrontTimeSeconds) {

            var themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;
            // Before the window is loaded, OnLoaded applies the stored theme instead.
            if (IsLoaded & themeChanged) { //IsLoad = true; 表示IsMe已实例化，此时切换主题才有意义
                SwitchTheme(CurrentTheme);
            }
            // Blank or whitespace text shows nothing and starts no timer.
            if (!string.IsNullOrWhiteSpace(sequenceStringOut)) {
                StringOnScreen = sequenceStringOut.Trim();
                OnPropertyChanged(nameof(StringOnScreen));
                OnPropertyChanged(nameof(CurrentFontSize));
                StartTimer(stayFrontTimeSeconds);
                // ShowDialog cannot be called on a window that is already visible, so it is hidden
                // first.
                Hide();
                Topmost = true;
                // Blocks until the timer's Close, turned into Hide by OnClosing, ends the dialog.
                ShowDialog();
                Topmost = false;
            }
        }
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            SwitchTheme(CurrentTheme);
        }
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!IsExitAppClosing) {
                e.Cancel = true;
                Hide();
            }
            // 正常关闭就行，无须特殊处理
        }
    }
}
