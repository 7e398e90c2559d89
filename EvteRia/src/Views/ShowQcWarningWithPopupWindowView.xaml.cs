/*
 * Shows a numbered list of QC warning messages in a window and, when a sequence must be suspended,
 * offers the choice of suspending or forcibly resuming it. ShowQcWarningWithPopupWindow resets the
 * choice, stores the messages and title, applies the theme, builds the flow document through
 * InitQcWanringList and then opens the window modally, centred over the main window, or modelessly
 * near its corner. The two buttons set CanceledSuspendRunningSequence and close, which only hides
 * the window, so the instance is reused. The choice is copied to the out parameter after the
 * window call returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static EvteRia.ViewModel.BaseViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// ShowQcWarningWithPopupWindowView.xaml 的互動邏輯
    /// </summary>
    public partial class ShowQcWarningWithPopupWindowView : BaseView
    {

        public double CurrentTitleFontSize { get; } = 35;
        public double CurrentMessageFontSize { get; } = 20;
        public string QcWarningWithPopupWindowTitle { get; set; } = string.Empty;
        public string QcWarningSuspendRunningSequence { get; set; } = string.Empty;
        public string QcWarningMargin { get; } = "5, 5, 5, 5";

        public const string DefaultQcWarningSuspendRunningSequence = "The sequence is suspended due to the QC failure.";

        private List<string> qcWarningMessageList = [];

        public ShowQcWarningWithPopupWindowView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Two points larger than the shared trace-information size, with the same font family and
        /// paragraph margin.
        /// </summary>
        public int QcWarningFontSize => TraceInformationFontSize + 2;
        public string QcWarningFontFamily => TraceInformationFontFamily;
        public int QcWarningParagraphMargin => TraceInformationParagraphMargin;

        /// <summary>
        /// True only after the forcibly-resume button is pressed; the suspend button and each new
        /// call set it back to false.
        /// </summary>
        private bool CanceledSuspendRunningSequence { get; set; } = false;
        public bool IsRequiredToSuspendRunningSequence { get; private set; }
        /// <summary>
        /// Both choice buttons are shown only when the caller asks for the sequence to be
        /// suspended.
        /// </summary>
        public Visibility ForceResumeSuspenedeSequenceButtonsVisibility => IsRequiredToSuspendRunningSequence ? Visibility.Visible : Visibility.Collapsed;


        public void ShowQcWarningWithPopupWindow(string currentTheme, //Light or Deep color theme
            string qcWarningWithPopupWindow,
            IEnumerable<string> warningMessageList,
            bool isRequiredToSuspendRunningSequence,
            bool showModalDialog,
            out bool canceledSuspendRunningSequence) //collectorSetter will fill in at close
        {
            // The out parameter is set first so the early return on a blank theme still hands back
            // false.
            canceledSuspendRunningSequence = false;
            CanceledSuspendRunningSequence = canceledSuspendRunningSequence;
            IsRequiredToSuspendRunningSequence = isRequiredToSuspendRunningSequence;

            // The suspend button gets focus, so pressing Enter takes the suspend path rather than
            // the forced resume.
            FocusManager.SetFocusedElement(this, buttonSuspendAndExit); //default to suspend, instead of forcibly resume

            OnPropertyChanged(nameof(CanceledSuspendRunningSequence));
            OnPropertyChanged(nameof(IsRequiredToSuspendRunningSequence));
            OnPropertyChanged(nameof(ForceResumeSuspenedeSequenceButtonsVisibility));
            // On a blank theme the window is neither filled nor shown, but the flag and
            // button-visibility updates above have already been raised.
            if (string.IsNullOrWhiteSpace(currentTheme))
            {
                //included a input validation for theme
                return;
            }
            qcWarningMessageList.Clear();
            if (warningMessageList is not null)
                qcWarningMessageList.AddRange(warningMessageList);

            // A blank title becomes "QC Warning" before it is trimmed into
            // QcWarningWithPopupWindowTitle.
            if (string.IsNullOrWhiteSpace(qcWarningWithPopupWindow))
                qcWarningWithPopupWindow = "QC Warning";
            bool themeChanged = !CurrentTheme.Equals(currentTheme);
            CurrentTheme = currentTheme;

            // Before the first load the theme is only stored, and OnLoaded applies it.
            if (IsLoaded && themeChanged)
                SwitchTheme(CurrentTheme);

            QcWarningWithPopupWindowTitle = (qcWarningWithPopupWindow.Trim() ?? "");
            // The suspend notice text block is shown or collapsed directly, together with its
            // bound text.
            if (isRequiredToSuspendRunningSequence)
            {
                QcWarningSuspendRunningSequence = DefaultQcWarningSuspendRunningSequence;
                textBlockQcWarningSuspendRunningSequence.Visibility = Visibility.Visible;
            }
            else
            {
                QcWarningSuspendRunningSequence = string.Empty;
                textBlockQcWarningSuspendRunningSequence.Visibility = Visibility.Collapsed;
            }

            OnPropertyChanged(nameof(QcWarningWithPopupWindowTitle));
            OnPropertyChanged(nameof(QcWarningSuspendRunningSequence));
            OnPropertyChanged(nameof(CurrentTitleFontSize));

            InitQcWanringList();

            WindowStartupLocation = WindowStartupLocation.Manual;
            var mainWindow = App.GetService<MainWindow>();
            // Modal placement centres on the main window: with main Left 100 and Width 1200 and
            // this window 600 wide, Left is 100 + 600 - 300 = 400.
            if (showModalDialog)
            {
                Left = mainWindow.Left + mainWindow.Width / 2 - Width / 2;
                Top = mainWindow.Top + mainWindow.Height / 2 - Height / 2;
                ShowDialog();
            }
            else
            {
                // The modeless window sits 50 units in from the main window's top-left corner and
                // Show returns at once.
                Left = mainWindow.Left + 50;
                Top = mainWindow.Top + 50;
                Show();
            }
            // After ShowDialog this holds the button choice; after the modeless Show it still
            // holds the false set at the start.
            canceledSuspendRunningSequence = CanceledSuspendRunningSequence;
        }

        private void InitQcWanringList()
        {
            flowDocChangelog.Blocks.Clear();

            for (int i = 0; i < qcWarningMessageList.Count; ++i)
            {
                // Numbering starts at 1, so the messages "A" and "B" become "1. A" and "2. B",
                // each a bold paragraph at CurrentMessageFontSize.
                string changelogMessage = $"{i + 1}. {qcWarningMessageList[i]}";
                if (changelogMessage is not null)
                {
                    var paragraph = new Paragraph(new Run(changelogMessage))
                    {
                        FontSize = CurrentMessageFontSize,
                        FontWeight = FontWeights.Bold,
                        FontFamily = new FontFamily(QcWarningFontFamily),
                        Margin = new Thickness(QcWarningParagraphMargin)
                    };
                    flowDocChangelog.Blocks.Add(paragraph);
                }
            }
        }

        #region event handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(CurrentTheme);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and hiding keeps the instance for the next warning; it only really closes
            // when the application is exiting.
            if (!IsExitAppClosing)
            {
                //not closing the view, we simply hide it
                e.Cancel = true;
                Hide();
            }
        }

        private void ButtonOnForciblyResume_Click(object sender, RoutedEventArgs e)
        {
            // Records the forced resume before Close, whose cancelled close hides the window and
            // ends the call.
            CanceledSuspendRunningSequence = true;
            Close();
        }

        private void ButtonOnSuspendAndExit_Click(object sender, RoutedEventArgs e)
        {
            // Records the suspend choice before Close hides the window.
            CanceledSuspendRunningSequence = false;
            Close();
        }
        #endregion

    }
}
