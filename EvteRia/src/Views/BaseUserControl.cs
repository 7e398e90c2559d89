/*
 * Abstract base for WPF user controls that exposes shared display settings and a helper for
 * running code on the UI thread. The font-size and text-box-height getters forward to static
 * values on BaseViewModel, while the decimal-digit properties return fixed counts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using EvteRia.ViewModel;


namespace EvteRia.Views
{
    [INotifyPropertyChanged]
    public abstract partial class BaseUserControl : UserControl
    {
        public const int DefaultNumberOfRowsToInsert = 1;

        public static Window CurrentMainWindow
        {
            get
            {
                return Application.Current.MainWindow;
            }
        }

        /// <summary>
        /// Virtual so a derived control can supply its own size; by default each read returns
        /// BaseViewModel's current static value.
        /// </summary>
        public virtual int GeneralFontSize
        {
            get
            {
                return BaseViewModel.GeneralFontSize;
            }
        }

        public virtual int GeneralChartLabelFontSize
        {
            get
            {
                return BaseViewModel.GeneralChartLabelFontSize;
            }
        }

        public virtual int GeneralChartLegendLabelFontSize
        {
            get
            {
                return BaseViewModel.GeneralChartLegendLabelFontSize;
            }
        }

        public virtual int GeneralTextBoxHeight
        {
            get
            {
                return BaseViewModel.GeneralTextBoxHeight;
            }
        }

        public int NumberDecimalDigitsForPeakDetect
        {
            get { return 7; }
        }

        public int NumberDecimalDigitsForTwoDigits
        {
            get { return 2; }
        }

        protected BaseUserControl()
        {
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action synchronously on the UI thread, blocking the caller
        /// until it finishes. When there is no current application or dispatcher, the action is
        /// skipped without any error.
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
