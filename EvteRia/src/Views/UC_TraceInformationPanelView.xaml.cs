/*
 * Shows each entry from an attached logger as a paragraph in a flow document and scrolls it into
 * view. The logger's event is passed to the document's dispatcher, where ProcessComingLog copies
 * the text into the view model's LastTraceInformation, drops the oldest paragraph, styles the new
 * one by level and, for errors, calls into the main window's trace dock. Nothing appears until
 * SetLogger is called, and only while the DataContext is a UC_TraceInformationPanelViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelmeTia.Logging;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// UC_TraceInformationPanelView.xaml 的互動邏輯
    /// </summary>
    public partial class UC_TraceInformationPanelView : BaseUserControl
    {
        public UC_TraceInformationPanelView()
        {
            InitializeComponent();
        }
        public void SetLogger(WelmeTiaLogger logger)
        {
            // Only the first non-null logger is attached; later calls are ignored, so the handler
            // is never subscribed twice.
            if ((logger != null)&&(_logger == null))
            {
                _logger = logger;
                _logger.OnNewLogComing += WelmeTiaLogger_OnNewLogComing;
            }
        }
        
        private WelmeTiaLogger _logger { get; set; }

        private void WelmeTiaLogger_OnNewLogComing(object sender, LoggingEventArgs<WelmeTiaLogger> e)
        {
            // BeginInvoke queues the entry on the document's thread without waiting, so the
            // handler can be raised from any thread.
            flowDocTraceInformation.Dispatcher.BeginInvoke(new Action<LoggingEventArgs<WelmeTiaLogger>>(ProcessComingLog), e);
        }
        private void ProcessComingLog(LoggingEventArgs<WelmeTiaLogger> e)
        {
            var loggingEvent = e.LoggingEvent;
            if (loggingEvent != null)
            {
                // If the DataContext is not this view model, the entry is dropped entirely.
                UC_TraceInformationPanelViewModel? vm = this.DataContext as UC_TraceInformationPanelViewModel;
                if (vm != null)
                {
                    // Both settings are read on every entry, so changes to them apply to the
                    // next line.
                    int paragraphMargin = BaseViewModel.TraceInformationParagraphMargin;
                    int maxRecordLines = BaseViewModel.TraceInformationMaxLines;

                    LogLevel logLevel = (LogLevel)loggingEvent.Level;
                    string fullLog = loggingEvent.ToString();

                    vm.LastTraceInformation = fullLog;
                    vm.GlobalOnPropertyChanged(nameof(vm.LastTraceInformation));

                    // At most one paragraph is removed per entry, so the list settles at
                    // maxRecordLines + 1. For example, with 100 it holds 101 paragraphs.
                    if (flowDocTraceInformation.Blocks.Count > maxRecordLines)
                    {
                        flowDocTraceInformation.Blocks.Remove(flowDocTraceInformation.Blocks.FirstBlock);
                    }
                    
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        SendToToast(logLevel, fullLog);
                    });
                    //依照事件等級，處理強調格式
                    Paragraph para = new Paragraph(new Run(fullLog))
                    {
                        Margin = new Thickness(paragraphMargin),
                    };
                    bool needShowTraceInformationDockPanel = false;

                    // ERROR and FATAL entries are bold italic and open the dock, WARN entries are
                    // italic only, and other levels stay plain.
                    switch (logLevel)
                    {
                        case LogLevel.ERROR:
                        case LogLevel.FATAL:
                            para.FontWeight = FontWeights.Bold;
                            para.FontStyle = FontStyles.Italic;
                            needShowTraceInformationDockPanel = true;
                            break;
                        case LogLevel.WARN:
                            para.FontStyle = FontStyles.Italic;
                            break;
                        default:
                            break;
                    }
                    //---主視窗底部顯示狀態區塊邏輯---|S｜
                    if(needShowTraceInformationDockPanel)
                    {
                        // The dock call is skipped when CurrentMainWindow is not a MainWindow.
                        var mainWin = vm.CurrentMainWindow as MainWindow;
                        if(mainWin != null)
                        {
                            mainWin.SwitchTraceInformationDockStatus(false);
                        }
                    }

                    //---主視窗底部顯示狀態區塊邏輯---|E｜

                    para.Loaded += Paragraph_Loaded;
                    flowDocTraceInformation.Blocks.Add(para);
                }
            }
        }
        void SendToToast(LogLevel logLevel, string info)
        {
        }
        private void Paragraph_Loaded(object sender, RoutedEventArgs e)
        {
            Paragraph para = (Paragraph)sender;
            // Unsubscribing makes the scroll happen only on the first Loaded event, not each time
            // the paragraph reloads.
            para.Loaded -= Paragraph_Loaded;
            para.BringIntoView();
        }
    }
}
