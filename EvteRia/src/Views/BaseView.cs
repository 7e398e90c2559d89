using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EvteRia.ViewModel;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using WelmeTia.Logging;


namespace EvteRia.Views
{
    /// <summary>
    /// Base of the main window and the dialogs. The dialogs are reused for the whole run: their
    /// Closing handlers only hide them until ExitAppClose closes them for good.
    /// </summary>
    [INotifyPropertyChanged]
    public abstract partial class BaseView : ChromelessWindow
    {
        /// <summary>
        /// Height of the extra input line of aqueous methods: the aqueous insert dialogs are 280
        /// high against 150 for gaseous methods.
        /// </summary>
        public const double AqueousMethodViewExtraHeight = 130;

        protected BaseView()
        {
        }

        protected BaseView(WelmeTiaLogger logger)
        {
            InitializeLogger(logger);
        }

        public static Window CurrentMainWindow
        {
            get
            {
                return Application.Current.MainWindow;
            }
        }

        private WelmeTiaLogger? _Logger;

        /// <summary>
        /// The logger given to this view; without one, the application's logger is read on each
        /// access.
        /// </summary>
        protected WelmeTiaLogger? Logger
        {
            get
            {
                return _Logger ?? App.GetService<WelmeTiaLogger>();
            }
            private set
            {
                _Logger = value;
            }
        }

        protected void InitializeLogger(WelmeTiaLogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// The theme this view shows; empty until a caller or SwitchTheme sets it.
        /// </summary>
        public string CurrentTheme { get; protected set; } = string.Empty;

        /// <summary>
        /// Set by ExitAppClose: from then on Closing handlers let the window close instead of
        /// hiding it.
        /// </summary>
        public bool IsExitAppClosing { get; private set; }

        public virtual int GeneralFontSize
        {
            get
            {
                return BaseViewModel.GeneralFontSize;
            }
        }

        #region Labels of the aqueous sample inputs

        public string AliquotVolumeLabel => "Aliquot Volume (mL):";

        public string AnalysisVolumeLabel => "Analysis Volume (mL):";

        public string ExternalDilutionFactorLabel => "External Dilution Factor:";

        public string DigestVolumeLabel => "Digest Volume (mL):";

        public string SampleMassLabel => "Sample Mass (g):";

        public string SampleBrClLevelLabel => "BrCl Level (%):";

        #endregion

        /// <summary>
        /// Applies the theme to this window and remembers it as the current theme. A blank name
        /// changes nothing.
        /// </summary>
        protected void SwitchTheme(string themeName)
        {
            if (string.IsNullOrWhiteSpace(themeName))
            {
                return;
            }

            CurrentTheme = themeName;
            SfSkinManager.SetTheme(this, new Theme(themeName));
        }

        /// <summary>
        /// Gives the current theme to every scroll bar in the window, including those inside
        /// control templates that the window-level switch does not reach.
        /// </summary>
        protected void SetScrollBarForSwitchingTheme()
        {
            if (string.IsNullOrWhiteSpace(CurrentTheme))
            {
                return;
            }

            SetThemeOfScrollBars(this, new Theme(CurrentTheme));
        }

        private static void SetThemeOfScrollBars(DependencyObject parent, Theme theme)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollBar scrollBar)
                {
                    SfSkinManager.SetTheme(scrollBar, theme);
                }

                SetThemeOfScrollBars(child, theme);
            }
        }

        /// <summary>
        /// Sets the icon size of every button and menu item in the control and below it, so a
        /// bar or menu shows all its icons at one size.
        /// </summary>
        public static void ChangeControlAndIconSize(DependencyObject control, int iconWidth, int iconHeight)
        {
            if (control == null)
            {
                return;
            }

            switch (control)
            {
                case DropDownButtonAdv dropDownButtonAdv:
                    dropDownButtonAdv.IconWidth = iconWidth;
                    dropDownButtonAdv.IconHeight = iconHeight;
                    break;
                case ButtonAdv buttonAdv:
                    buttonAdv.IconWidth = iconWidth;
                    buttonAdv.IconHeight = iconHeight;
                    break;
                case MenuItem { Icon: FrameworkElement icon }:
                    icon.Width = iconWidth;
                    icon.Height = iconHeight;
                    break;
            }

            foreach (var child in LogicalTreeHelper.GetChildren(control))
            {
                if (child is DependencyObject dependencyObject)
                {
                    ChangeControlAndIconSize(dependencyObject, iconWidth, iconHeight);
                }
            }
        }

        /// <summary>
        /// Closes the window for good when the application exits.
        /// </summary>
        public void ExitAppClose()
        {
            IsExitAppClosing = true;
            Close();
        }

        /// <summary>
        /// Runs the action on the interface thread and waits for it; skipped when there is no
        /// current application or dispatcher.
        /// </summary>
        protected void SafeInvoke(Action action)
        {
            if (Application.Current?.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
