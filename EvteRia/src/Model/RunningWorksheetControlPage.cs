/*
 * Drives the running of a worksheet's sample rows on one instrument and feeds the results back
 * into the worksheet, the database and the UI. Start() picks the next runnable row, loads its
 * sequence text into the RunSequence and starts it under a fresh CancellationTokenSource. When the
 * sequence reports its end, the end handler saves the row, may run a flush and QC checks, and
 * calls Start() again for the next row, so rows chain one after another. Sequence and device
 * events are posted to the WPF dispatcher, where the *Process methods read and write the shared
 * state: the running row, the token source and the stop flags. Log entries from several classes
 * are copied into the running worksheet, and flush runs go through FlushProcessView using the
 * cloned settings held in the flush properties.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Syncfusion.Windows.Tools.Controls;

using EvteRia.CustomEventArgs;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using EvteRia.Views;

using WelmeTia.Data.DataProcess;
using WelmeTia.Data.DataProcess.Peak;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.DataFrame;
using WelmeTia.Devices.Sequence;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using static WelmeTia.IO.Ports.SerialPort;
using WelmeTia.Logging;
using WelmeTia.Utilities;

namespace EvteRia.Model
{
    /// <summary>
    /// 这个类包含了用来处理 RunningWorksheet 页面的必要的功能控制（事件处理）和属性。
    /// 在对 RunningWorksheet 页面的说明中我经常将这个页面称为 "Running Page"
    /// </summary>
    public class RunningWorksheetControlPage
    {
        #region Events

        #region 事件 OnSequenceCounting

        /// <summary>
        /// 它的事件处理者（执行程序）应该 Show Progress Information in the Running Page.
        /// </summary>
        public event EventHandler<SequenceCountingEventArgs> OnSequenceCounting;

        #endregion 事件 OnSequenceCounting

        #region 事件 OnSendingNotification

        /// <summary>
        /// Sending notification when a new notification event occurs.
        /// </summary>
        public event EventHandler<SendingNotificationEventArgs> OnSendingNotification;

        #endregion 事件 OnSendingNotification

        #region 事件 OnSequenceStringOut

        /// <summary>
        /// Sending SequenceStringOut to the event handlers. The string out information
        /// is from the commands of '@*?v'
        /// </summary>
        public event EventHandler<SequenceStringOutEventArgs> OnSequenceStringOut;

        #endregion 事件 OnSequenceStringOut

        #region 事件 OnRefreshingWorksheetEditorAndMainUI

        /// <summary>
        /// Refreshing WorksheetEditor and MainUI
        /// </summary>
        public event EventHandler OnRefreshingWorksheetEditorAndMainUI;

        #endregion 事件 OnRefreshingWorksheetEditorAndMainUI

        #region 事件 OnSequenceStarted

        /// <summary>
        /// The case that The sequence has been started.
        /// </summary>
        /// <remarks>
        /// 此事件适用于 非FLUSH 序列
        /// </remarks>
        public event EventHandler OnSequenceStarted;

        #endregion 事件 OnSequenceStarted

        #endregion Events

        #region 序列 RunningSequence 及相关方法

        #region 属性 RunningSequence

        /// <summary>
        /// It should be set once any time.
        /// </summary>
        private RunSequence _RunningSequence { get; set; }

        /// <summary>
        /// Running Sequence. It provides the necessary operations to control the device.
        /// It should be set once any time.
        /// </summary>
        public RunSequence RunningSequence
        {
            // Returns the backing property directly; the private setter below is reached only
            // through SetRunningSequence.
            get => _RunningSequence;
            // A null sequence, or one without a device, is ignored. The first accepted value is
            // stored, and both its sequence handlers and its device handlers are hooked. A later
            // value is never stored itself: if its device differs, the stored sequence only
            // switches to that device, and the device handlers move from the old device to the new
            // one.
            private set
            {
                //
                // 如果要设置的序列实例 value 有效
                //
                if (value != null && value.Current26002700Device != null)
                {
                    //
                    // 如果是首次设置 RunningSequence
                    //
                    if (_RunningSequence == null)
                    {
                        _RunningSequence = value;
                        // Registration happens only here, on the first set, so each RunSequence
                        // event reaches this page once; setting a sequence again does not
                        // subscribe a second time.
                        RegisteringOrUnregisteringEventHandlersOfRunSequence(_RunningSequence, true);
                        RegisteringOrUnregisteringEventHandlersOfDevice(_RunningSequence.Current26002700Device, true);
                    }
                    //
                    // 如果再次设置时，value 的设备实例发生了变化，那么更换设备实例并重新注册设备事件
                    //
                    if (_RunningSequence.Current26002700Device != value.Current26002700Device)
                    {
                        // Reached only when the stored sequence's device differs from the device
                        // of value. Right after the first set the stored sequence is value itself,
                        // so both devices are the same object and this block is skipped.
                        if (_RunningSequence.Current26002700Device != null && value.Current26002700Device != null)
                        {
                            // The old device is unregistered before the swap, so its AD24 data,
                            // status and alarms stop reaching this page. Registering again
                            // afterwards on the new device keeps a single subscription per event.
                            RegisteringOrUnregisteringEventHandlersOfDevice(_RunningSequence.Current26002700Device, false);
                            _RunningSequence.Change26002700Device(value.Current26002700Device);
                            RegisteringOrUnregisteringEventHandlersOfDevice(_RunningSequence.Current26002700Device, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置 RunningSequence，仅在尚未设置时生效
        /// </summary>
        public void SetRunningSequence(RunSequence runningSequence)
        {
            // Only the first non-null sequence is taken. Calls made while a sequence is already
            // set leave it unchanged, including its device.
            if (runningSequence != null && this.RunningSequence == null)
            {
                RunningSequence = runningSequence;
            }
        }

        #endregion 属性 RunningSequence

        #region RunningSequence 事件处理

        /// <summary>
        /// Registering Or Unregistering EventHandlers of a RunSequence
        /// </summary>
        /// <param name="runSequence"></param>
        /// <param name="isRegistering"></param>
        private void RegisteringOrUnregisteringEventHandlersOfRunSequence(RunSequence runSequence, bool isRegistering)
        {
            // Adds or removes all eight sequence handlers as a group; a null sequence does
            // nothing. A true call must be paired with a false call on the same instance to detach
            // it, because subscribing twice with += would deliver each event twice.
            if (runSequence != null)
            {
                if (isRegistering)
                {
                    // Event OnSequenceCounting
                    runSequence.OnSequenceCounting += _RunningSequence_OnSequenceCounting;
                    // Event OnSequenceStarted
                    runSequence.OnSequenceStarted += _RunningSequence_OnSequenceStarted;
                    // Event OnSequenceEnded
                    runSequence.OnSequenceEnded += _RunningSequence_OnSequenceEnded;
                    // Event OnSequenceInformation
                    runSequence.OnSequenceInformation += _RunningSequence_OnSequenceInformation;
                    // Event OnSequenceCommandProcessError
                    runSequence.OnSequenceCommandProcessError += _RunningSequence_OnSequenceCommandProcessError;
                    // Event OnNewStatusReturnComing
                    runSequence.OnNewStatusReturnComing += _RunningSequence_OnNewStatusReturnComing;
                    // Event OnNewAD12StatusReturnComing
                    runSequence.OnNewAD12StatusReturnComing += _RunningSequence_OnNewAD12StatusReturnComing;
                    // Event OnSequenceStringOut
                    runSequence.OnSequenceStringOut += _RunningSequence_OnSequenceStringOut;
                }
                else
                {
                    // Event OnSequenceCounting
                    runSequence.OnSequenceCounting -= _RunningSequence_OnSequenceCounting;
                    // Event OnSequenceStarted
                    runSequence.OnSequenceStarted -= _RunningSequence_OnSequenceStarted;
                    // Event OnSequenceEnded
                    runSequence.OnSequenceEnded -= _RunningSequence_OnSequenceEnded;
                    // Event OnSequenceInformation
                    runSequence.OnSequenceInformation -= _RunningSequence_OnSequenceInformation;
                    // Event OnSequenceCommandProcessError
                    runSequence.OnSequenceCommandProcessError -= _RunningSequence_OnSequenceCommandProcessError;
                    // Event OnNewStatusReturnComing
                    runSequence.OnNewStatusReturnComing -= _RunningSequence_OnNewStatusReturnComing;
                    // Event OnNewAD12StatusReturnComing
                    runSequence.OnNewAD12StatusReturnComing -= _RunningSequence_OnNewAD12StatusReturnComing;
                    // Event OnSequenceStringOut
                    runSequence.OnSequenceStringOut -= _RunningSequence_OnSequenceStringOut;
                }
            }
        }

        /// <summary>
        /// Registering Or Unregistering EventHandlers of a Device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="isRegistering"></param>
        private void RegisteringOrUnregisteringEventHandlersOfDevice(Device26002700 device, bool isRegistering)
        {
            // Adds or removes all six device handlers as a group; a null device does nothing. The
            // RunningSequence setter uses a false call on the old device followed by a true call
            // on the new one to move them.
            if (device != null)
            {
                if (isRegistering)
                {
                    // Event OnReceivedAD24Data
                    device.OnReceivedAD24Data += Device_OnReceivedAD24Data;
                    // Event OnReceivedStatus
                    device.OnReceivedStatus += Device_OnReceivedStatus;
                    // Event OnInformationEvent
                    device.OnInformationEvent += Device_OnInformationEvent;
                    // Event OnError
                    device.OnError += Device_OnError;
                    // Event OnCOMPortGeneralError
                    device.OnCOMPortGeneralError += Device_OnCOMPortGeneralError;
                    // Event OnWaterDetectedAlarm
                    device.OnWaterDetectedAlarm += Device_OnWaterDetectedAlarm;
                }
                else
                {
                    // Event OnReceivedAD24Data
                    device.OnReceivedAD24Data -= Device_OnReceivedAD24Data;
                    // Event OnReceivedStatus
                    device.OnReceivedStatus -= Device_OnReceivedStatus;
                    // Event OnInformationEvent
                    device.OnInformationEvent -= Device_OnInformationEvent;
                    // Event OnError
                    device.OnError -= Device_OnError;
                    // Event OnCOMPortGeneralError
                    device.OnCOMPortGeneralError -= Device_OnCOMPortGeneralError;
                    // Event OnWaterDetectedAlarm
                    device.OnWaterDetectedAlarm -= Device_OnWaterDetectedAlarm;
                }
            }
        }

        #endregion RunningSequence 事件处理

        #endregion 序列 RunningSequence 及相关方法

        #region 序列 Sequence 取消令牌源

        /// <summary>
        /// The running result status of the current running segment.
        /// This token source is providing a mechanism to stop running the current segment manually at any time.
        /// </summary>
        public CancellationTokenSource SequenceCancellationTokenSource { get; private set; }

        /// <summary>
        /// 由手动点击工具栏上的按钮而进行设置的标识属性。
        /// 设置为 True 时，当前样品行执行完毕后不再继续运行下一行。
        /// </summary>
        private bool StopSequenceUntilCurrentRowFinished { get; set; } = false;

        #endregion 序列 Sequence 取消令牌源

        #region ViewModel

        /// <summary>
        /// 主视图的 ViewModel
        /// </summary>
        private BaseViewModel CurrentViewModel { get; set; }

        /// <summary>
        /// 当前使用的设备实例
        /// </summary>
        private Device26002700 CurrentDevice { get; set; }

        /// <summary>
        /// 访问数据库的数据上下文
        /// </summary>
        private IDataContextEvteRia DataContextEvteRia { get; set; }

        #endregion ViewModel

        #region TabItem

        /// <summary>
        /// 它所在页面的头部文本之后会附加的文本
        /// </summary>
        private static string RunningMarkerOfHeader => " - Running";

        #endregion TabItem

        #region Running Properties

        /// <summary>
        /// 当前运行序列使用的 MethodType，在 Start() 中设置。
        /// </summary>
        private MethodType CurrentMethodTypeOfSequence { get; set; }

        /// <summary>
        /// Direct reference to Application.Current.MainWindow.
        /// </summary>
        private Window CurrentMainWindow => Application.Current.MainWindow;

        /// <summary>
        /// 在类构造函数中执行了初始化
        /// </summary>
        private ILogger<WelmeTiaLogger> Logger { get; init; }

        /// <summary>
        /// 运行 Worksheet 时传入的必要参数
        /// </summary>
        public StartRunWorksheetParameters StartRunParameters { get; set; } = null;

        /// <summary>
        /// 当前 Worksheet 占用的 RunningWorksheetTabPage
        /// </summary>
        public TabItemExt RunningWorksheetTabPage { get; private set; }

        /// <summary>
        /// 设置 RunningWorksheetTabPage 属性。
        /// </summary>
        /// <param name="tabItem"></param>
        public void SetRunningWorksheetTabPage(TabItemExt tabItem)
        {
            // Replaces the tab reference with no checks. The worksheet, its method, its file path
            // and the header properties below are all read through this tab, so they follow it.
            RunningWorksheetTabPage = tabItem;
        }

        /// <summary>
        /// RunningWorksheetTabPage 的原始头部文本，即 RunningWorksheetTabPage.Tag（文件路径）
        /// 不含扩展名的文件名，不包含附加的文本。
        /// </summary>
        public string OriginalRunningWorksheetTabPageHeader
        {
            get
            {
                // Tag holds the worksheet file path, so a Tag such as 'Run01.xml' gives 'Run01'. A
                // missing tab or a non-string Tag gives an empty string. The start handler appends
                // ' - Running' to this value and the end handler restores it, so the base text is
                // taken from Tag rather than from the current header.
                if (RunningWorksheetTabPage?.Tag is string tag)
                {
                    return Path.GetFileNameWithoutExtension(tag);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 在 RunFromTheSelectedRow 模式下开始运行的 Worksheet 行的索引号（从 0 开始）。
        /// </summary>
        public int SelectedWorksheetItemZeroBasedIndex { get; set; } = 0;

        /// <summary>
        /// Running SyrelorWorksheet 当前采用的方法。
        /// </summary>
        public WelmeTia.Devices.EvteRia.EPA_Method MethodOfRunningWorksheet
        {
            get
            {
                // Read fresh from the tab's editor on each access. It is null when no tab is set
                // or the tab's content is not a UC_WorksheetEditor. StartFlushProcess needs it to
                // find the flush .etf resources.
                return RunningWorksheetTabPage?.Content is Views.UC_WorksheetEditor editor ? editor.CurrentMethod : null;
            }
        }

        /// <summary>
        /// Running SyrelorWorksheet
        /// </summary>
        public SyrelorWorksheet RunningWorksheet
        {
            get
            {
                // Same lookup as MethodOfRunningWorksheet. Many properties and handlers below go
                // through it and treat null as nothing to do.
                return RunningWorksheetTabPage?.Content is Views.UC_WorksheetEditor editor ? editor.CurrentWorksheet : null;
            }
        }

        /// <summary>
        /// RunningWorksheetTabPage.Tag 是对应的 xml 文件的完整路径。
        /// </summary>
        public string FilePathOfRunningWorksheet => RunningWorksheetTabPage?.Tag is string tag ? tag : string.Empty;

        /// <summary>
        /// Running SyrelorWorksheetItem
        /// </summary>
        public SyrelorWorksheetItem RunningWorksheetItem => this.RunningWorksheet?.RunningItem;

        /// <summary>
        /// Running SyrelorWorksheetItem ZeroBasedIndex
        /// </summary>
        public int RunningWorksheetItemZeroBasedIndex => RunningWorksheet is not null ? RunningWorksheet.RunningItemZeroBasedIndex : 0;

        /// <summary>
        /// Next Run SyrelorWorksheetItem.
        /// </summary>
        public SyrelorWorksheetItem NextRunWorksheetItem
        {
            get
            {
                // Both the worksheet and StartRunParameters are needed; without either there is no
                // run range and the result is null.
                if (this.RunningWorksheet is not null && this.StartRunParameters is not null)
                {
                    int lowerIndex = 0;
                    int upperIndex = 0;

                    // Chooses the inclusive index range to scan from the run behavior. With 10
                    // rows, both 'first not started' modes scan rows 0 to 9. RunFromTheSelectedRow
                    // with SelectedWorksheetItemZeroBasedIndex 3 scans rows 3 to 9.
                    // RunRowsInSelectedRange with low 2 and high 5 scans rows 2 to 5.
                    switch (this.StartRunParameters.RunBehavior)
                    {
                        case SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRow:
                        case SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue:
                            lowerIndex = 0;
                            upperIndex = this.RunningWorksheet.CountOfWorksheetItem - 1;
                            break;

                        case SequenceRunModelTypes.RunBehavior.RunFromTheSelectedRow:
                            lowerIndex = this.SelectedWorksheetItemZeroBasedIndex;
                            upperIndex = this.RunningWorksheet.CountOfWorksheetItem - 1;
                            break;

                        case SequenceRunModelTypes.RunBehavior.RunRowsInSelectedRange:
                            lowerIndex = this.StartRunParameters.SelectedRangeLow;
                            upperIndex = this.StartRunParameters.SelectedRangeHigh;
                            break;

                        // Any other behavior leaves both bounds at 0, so only row 0 is checked.
                        default:
                            break;
                    }

                    // Returns the first row in the range whose CanBeRun is true, skipping null
                    // rows. If lowerIndex is above upperIndex the loop does not run and the result
                    // is null. Each call restarts at lowerIndex, so moving forward through the
                    // range depends on finished rows no longer reporting CanBeRun.
                    for (int i = lowerIndex; i <= upperIndex; i++)
                    {
                        SyrelorWorksheetItem item = this.RunningWorksheet.GetWorksheetItemByZeroBasedIndex(i);
                        if (item is not null)
                        {
                            if (item.CanBeRun)
                            {
                                return item;
                            }
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 是否已经处理完成所有要求处理的 Worksheet
        /// </summary>
        public bool IsFinished
        {
            get
            {
                // True only when no row is running and no runnable row is left in the current
                // range. Both parts are computed again from the worksheet on each read.
                return this.RunningWorksheetItem is null && this.NextRunWorksheetItem is null;
            }
        }

        /// <summary>
        /// Decided by the worksheet's MethodType, and false when there is no worksheet. The AD12
        /// handler uses this property and Is2700Worksheet to choose which AD12 result to keep.
        /// </summary>
        public bool Is2600Worksheet => RunningWorksheet is not null ? WelmeTia.Devices.Types.Is2600Method(RunningWorksheet.MethodType) : false;

        public bool Is2700Worksheet => RunningWorksheet is not null ? WelmeTia.Devices.Types.Is2700Method(RunningWorksheet.MethodType) : false;

        /// <summary>
        /// 当前 Running Worksheet 是否正在保存
        /// </summary>
        public bool IsRunningWorksheetSaving
        {
            get
            {
                // Dispatcher.Invoke runs the check on the UI thread and blocks the caller until it
                // is done, so the property can be read from any thread. When it is read on the UI
                // thread, the check runs inline.
                return Application.Current.Dispatcher.Invoke(() =>
                {
                    if (RunningWorksheet != null)
                    {
                        return RunningWorksheet.IsSaving;
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// 表示目前是否还在运行中（是否还有样品未跑完）
        /// </summary>
        public bool IsRunning
        {
            get
            {
                // A sequence that is still running, or a worksheet still being saved after its
                // sequence ended, both count as running, but only while the instrument is
                // connected. A disconnected instrument gives false.
                if (RunningSequence is not null && (RunningSequence.IsSequenceRunning || IsRunningWorksheetSaving))
                {
                    return RunningSequence.Current26002700Device.IsInstrumentConnected();
                }
                return false;
            }
        }

        #endregion Running Properties

        #region Flushing 相关参数

        /// <summary>
        /// 执行 Flush 流程时所采用的 ParametersForDetectPeak
        /// </summary>
        public ParametersForDetectPeak PeakDetectParametersForFlush { get; private set; }

        /// <summary>
        /// 执行 Flush 流程时所使用的 OldQC_SystemFlushSettings
        /// </summary>
        public OldQC_SystemFlushSettings FlushSettingsForFlush { get; private set; }

        /// <summary>
        /// 执行 Flush 流程时所使用的 CalibrationSettings
        /// </summary>
        public CalibrationSettings FlushCalibrationSettingsForFlush { get; private set; }

        /// <summary>
        /// 执行 Flush 流程时使用的 MethodType
        /// </summary>
        public MethodType MethodTypeForFlush { get; private set; }

        /// <summary>
        /// Flush 相关参数，用来提供 Flush 过程。
        /// </summary>
        public string FlushETF_ETFX_Text { get; private set; }

        /// <summary>
        /// 存储在执行 Flush 过程时接收到的 AD24 数据。
        /// </summary>
        public DataPoints FlushComingAD24Data { get; } = new();

        #endregion Flushing 相关参数

        #region Methods

        #region about SequenceRunForOutOfGracePeriod which refers from BaseViewModel

        /// <summary>
        /// The maximum number of sample rows to be run out of grace period.
        /// It comes from the current view model.
        /// </summary>
        private int MaxSampleRowsToBeRunForOutOfGracePeriod
        {
            get
            {
                if (CurrentViewModel is not null)
                {
                    return CurrentViewModel.MaxSampleRowsToBeRunForOutOfGracePeriod;
                }
                // Fallback cap of 40 rows, used only when no view model is set.
                return 40;
            }
        }

        /// <summary>
        /// 用来接收并记录 Start() 传入的参数值。
        /// 为 True 时，运行前需要检查授权状态。
        /// </summary>
        private bool IsOutOfGracePeriodWhenStartingRun { get; set; } = false;

        private LicenseStatusInformation GetGeneralLicenseStatus()
        {
            // Null when there is no view model; Start treats a null status the same as having no
            // license.
            return CurrentViewModel?.GetGeneralOfflineLicenseStatus();
        }

        #endregion about SequenceRunForOutOfGracePeriod which refers from BaseViewModel

        #region Setting for running parameters when run worksheet: SetIgnoreAutoSamplerForCurrentRun

        /// <summary>
        /// Override the global ignore auto sampler setting for the current worksheet run.
        /// </summary>
        public void SetIgnoreAutoSamplerForCurrentRun(bool ignoreAutoSampler)
        {
            // Only changes the flag. It takes effect at the next Start, including the automatic
            // start of the following row, because the end handler passes
            // IgnoreAutoSamplerForCurrentRun back into Start. The water alarm handler also reads
            // it.
            IgnoreAutoSamplerForCurrentRun = ignoreAutoSampler;
        }

        /// <summary>
        /// Read by sequence processes for the current worksheet run.
        /// It is set by Start() and SetIgnoreAutoSamplerForCurrentRun().
        /// </summary>
        public bool IgnoreAutoSamplerForCurrentRun { get; private set; } = false;

        #endregion Setting for running parameters when run worksheet: SetIgnoreAutoSamplerForCurrentRun

        #region 序列运行相关方法

        /// <summary>
        /// 启动样品行的方法运行任务（需要进行 Worksheet 读取 Sample Row）。
        /// </summary>
        /// <param name="isOutOfGracePeriodWhenStartingRun">为 True 时需要在运行前检查授权状态</param>
        /// <param name="ignoreAutoSampler">是否忽略 AutoSampler</param>
        /// <param name="methodTypeOfSequence">运行序列所使用的 MethodType</param>
        /// <param name="errorInfo">失败信息</param>
        /// <returns></returns>
        public bool Start(bool isOutOfGracePeriodWhenStartingRun, bool ignoreAutoSampler, MethodType methodTypeOfSequence, out string errorInfo)
        {
            // These three values are stored so that the end handler can start the next row with
            // the same settings, without the original caller being involved.
            IsOutOfGracePeriodWhenStartingRun = isOutOfGracePeriodWhenStartingRun;
            IgnoreAutoSamplerForCurrentRun = ignoreAutoSampler;
            CurrentMethodTypeOfSequence = methodTypeOfSequence;
            // The license check runs on every Start, including each automatic start of a following
            // row, so a limit can halt a worksheet part way through.
            if (IsOutOfGracePeriodWhenStartingRun)
            {
                LicenseStatusInformation licStatus = GetGeneralLicenseStatus();
                // A missing license status is treated like having no license, and the run is
                // refused with a message.
                if (licStatus is null || licStatus.NoLicenseOfConnectedInstrument)
                {
                    errorInfo = $"No license for the connected instrument. Running sequence has been suspended.";
                    return false;
                }

                if (licStatus.ExpiredAndOutOfGracePeriodOfConnectedInstrument)
                {
                    // Once past the grace period, a worksheet may keep running only while its
                    // count of finished rows is below the cap. With the cap at 40, 39 finished
                    // rows lets one more row start, and 40 refuses it. With no worksheet the run
                    // is refused as well.
                    if (RunningWorksheet is null || RunningWorksheet.FinishedItems.Count >= MaxSampleRowsToBeRunForOutOfGracePeriod)
                    {
                        errorInfo = $"The license for the connected instrument is out of grace period. " + $"The maximum number of rows that can be processed for each worksheet is {MaxSampleRowsToBeRunForOutOfGracePeriod}.";
                        return false;
                    }
                }
            }

            // Clears the running marks left on rows before the next row is chosen and started.
            RunningWorksheet?.ClearAllIsRunningRowsBeforeNewRun();

            return _RunWorksheetItemTaskProcess(ignoreAutoSampler, out errorInfo, methodTypeOfSequence);
        }

        /// <summary>
        /// 任务处理
        /// </summary>
        /// <param name="ignoreAutoSampler"></param>
        /// <param name="errorInfo"></param>
        /// <param name="methodTypeOfSequence"></param>
        /// <returns></returns>
        private bool _RunWorksheetItemTaskProcess(bool ignoreAutoSampler, out string errorInfo, MethodType methodTypeOfSequence)
        {
            // errorInfo stays empty for every refusal below except an active water alarm and a
            // failed StartSequence. A false result with an empty message therefore means that the
            // worksheet, sequence, next row or device was missing, or that the sequence could not
            // be loaded.
            errorInfo = string.Empty;

            if (RunningWorksheet is not null && RunningSequence is not null)
            {
                // The row is computed once here and used for all the steps below. Reading
                // NextRunWorksheetItem again could give another row once this one is marked as
                // running.
                SyrelorWorksheetItem workSheetItem = this.NextRunWorksheetItem;
                if (workSheetItem is not null)
                {
                    var device26002700 = this.RunningSequence.Current26002700Device;
                    if (device26002700 is not null)
                    {
                        // An active water alarm blocks a new row. The alarm handler also cancels a
                        // row that is already running.
                        if (device26002700.IsWaterSensorAlarmActivated)
                        {
                            errorInfo = "Cannot start running the worksheet because the water detected alarm is activated. Please resolve the water detected alarm first.";
                            return false;
                        }

                        // The three matrix checks only warn. A failing row gets an invalid prefix
                        // on its sample name and a Warning notification, but it still runs.
                        if (workSheetItem.SampleType == SampleTypeOf26002700.MatrixDuplicates)
                        {
                            if (!RunningWorksheet.ValidateMatrixDuplicates(workSheetItem, true, out string notificationMessageOfMatrixDup))
                            {
                                //
                                // 执行到此表明当前的 MatrixDup 有问题，应提供警告；
                                // 并且应该在当前 MatrixDup 的 SampleName 前面添加上标记
                                //

                                workSheetItem.AddInvalidPrefixToSampleName();
                                SendNotification(notificationMessageOfMatrixDup, "Warning");
                            }
                        }

                        if (workSheetItem.SampleType == SampleTypeOf26002700.MatrixSpike)
                        {
                            string notificationMessageOfMatrixSpike = null;
                            if (!RunningWorksheet.ValidateMatrixSpike(workSheetItem, true, out notificationMessageOfMatrixSpike))
                            {
                                //
                                // 执行到此表明当前的 MatrixSpike 有问题，应提供警告；
                                // 并且应该在当前 MatrixSpike 的 SampleName 前面添加上标记
                                //

                                workSheetItem.AddInvalidPrefixToSampleName();
                                SendNotification(notificationMessageOfMatrixSpike, "Warning");
                            }
                        }

                        if (workSheetItem.SampleType == SampleTypeOf26002700.MatrixSpikeDuplicates)
                        {
                            string notificationMessageOfMatrixSpikeDup = null;
                            if (!RunningWorksheet.ValidateMatrixSpikeDuplicates(workSheetItem, true, out notificationMessageOfMatrixSpikeDup))
                            {
                                //
                                // 执行到此表明当前的 MatrixSpikeDup 有问题，应提供警告；
                                // 并且应该在当前 MatrixSpikeDup 的 SampleName 前面添加上标记
                                //

                                workSheetItem.AddInvalidPrefixToSampleName();
                                SendNotification(notificationMessageOfMatrixSpikeDup, "Warning");
                            }
                        }

                        // Loads this row's .etf/.etfx text and its sample position into the
                        // sequence. If loading fails, nothing is reset and the method returns
                        // false with no message.
                        if (this.RunningSequence.ClearAndLoadSequence(workSheetItem.GetCurrent_ETF_ETFX_Text_Of_Sequence(), workSheetItem.SamplePosition))
                        {
                            //
                            // Warning：
                            // 此处是仅有的进行 ClearAD12Results() 方法执行的地方。
                            //
                            workSheetItem.ClearAD12Results();
                            workSheetItem.ClearOriginalReadings();

                            // AD12 results and original readings are cleared only after a
                            // successful load, so a failed load keeps the row's earlier results.
                            // Empty retention peak areas are then filled from the method's preset
                            // positions, looked up by the worksheet's method name. If the method
                            // or its parameters are missing, the areas stay empty.
                            if (workSheetItem.OriginalReadings.RetentionPeakAreas.Count < 1)
                            {
                                var parametersDetectPeak = DataContextEvteRia?.GetMethodByMethodName(RunningWorksheet.MethodName)?.ParametersDetectPeak;
                                if (parametersDetectPeak is not null)
                                {
                                    workSheetItem.OriginalReadings.SetRetentionPeakAreas(parametersDetectPeak.PresetPeakAreaPositions);
                                }
                            }

                            // The processed readings copy the original areas only when they have
                            // none of their own, so areas already set on the processed side are
                            // kept.
                            if (workSheetItem.ProcessedReadings.RetentionPeakAreas.Count < 1)
                            {
                                workSheetItem.ProcessedReadings.SetRetentionPeakAreas(workSheetItem.OriginalReadings.RetentionPeakAreas);
                            }

                            // 进行取消令牌 Token 的设置
                            this.StopSequenceUntilCurrentRowFinished = false;
                            // Each row gets a new token source, and the stop-after-row flag is
                            // reset, so a stop aimed at the previous row does not carry into this
                            // one. StopImmediately and the end handler both work on this instance.
                            this.SequenceCancellationTokenSource = new CancellationTokenSource();

                            // Set mat
                            AutoSampler as1000Device = device26002700.AutoSamplerDevice;
                            if (as1000Device is not null)
                            {
                                // When ignoreAutoSampler is true, the || short-circuits: SetMat is
                                // not called and nothing is logged. A failed SetMat is only
                                // logged, and the sequence still starts.
                                if ((ignoreAutoSampler || as1000Device.SetMat(as1000Device.CurrentMat)) == false)
                                {
                                    Logger?.ERROR("Failed to set Mat and Racks for Autosampler.");
                                }
                            }
                            //
                            // 运行序列
                            //

                            bool result = this.RunningSequence.StartSequence(out errorInfo, isIgnoredDoneCommand: false, ignoreAutoSampler: ignoreAutoSampler, methodTypeOfSequence: methodTypeOfSequence, cancellationToken: this.SequenceCancellationTokenSource.Token);
                            // On failure the row is marked as not running, and the token source
                            // just created is cancelled.
                            if (result == false)
                            {
                                Logger?.ERROR(errorInfo);
                                // 设置为非运行状态
                                workSheetItem.SetRunningStatus(running: false);
                                // 发送停止序列运行请求
                                StopImmediately();
                            }
                            else
                            {
                                // 设置为运行状态
                                workSheetItem.SetRunningStatus(running: true);
                                // The row number is logged one-based, so zero-based index 4 is
                                // logged as row 5.
                                string runningInfoForLog = $"Start running sample Row '{RunningWorksheetTabPage?.Header} - " + $"{RunningWorksheetItemZeroBasedIndex + 1}: {RunningWorksheetItem?.SampleName}' ....";
                                Logger?.INFO(runningInfoForLog);
                            }

                            return result;
                        }
                    }
                }
            }
            return false;
        }

        #endregion 序列运行相关方法

        #region 事件处理程序 及 事件触发程序

        private void SendingSequenceStringOut(SequenceStringOutEventArgs e)
        {
            OnSequenceStringOut?.Invoke(this, e);
        }

        private void SendNotification(string message, string messageHeader, bool isNormalMessage = false)
        {
            // Wraps the text in SendingNotificationEventArgs. isNormalMessage defaults to false;
            // only the 'finished' and 'stopped' messages of the end handler pass true.
            OnSendingNotification?.Invoke(this, new SendingNotificationEventArgs() { Message = message, MessageHeader = messageHeader, IsNormalMessage = isNormalMessage });
        }

        /// <summary>
        /// 执行计数文本更新的操作
        /// </summary>
        /// <param name="e"></param>
        private void SequenceCounting(SequenceCountingEventArgs e)
        {
            //
            // Worksheet 的 Running Page 应该是动态变化的
            //
            if (e.IsFlushSequence == false)
            {
                //
                // SequenceCounting 将用来面向 Worksheet 窗体界面的 Running Page 更新数据。
                //
                this.OnSequenceCounting?.Invoke(this, e);
            }
            else
            {
                //
                // 此处为 执行 Flush 序列时的计数反馈 In Flushing Window.
                //
                var flushProcessView = App.GetService<FlushProcessView>();
                // Flush counting goes to the FlushProcessView taken from the app's service
                // container instead of to OnSequenceCounting, so the running page is not updated
                // during a flush.
                flushProcessView.Counting(e);
            }
        }

        /// <summary>
        /// Refreshing WorksheetEditor and MainUI
        /// </summary>
        private void RefreshWorksheetEditorAndMainUI()
        {
            // Subscribers refresh the editor and the main UI. It is raised when a row starts, when
            // it ends and before each flush, so a finished row's results are shown before the
            // flush window opens.
            OnRefreshingWorksheetEditorAndMainUI?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// 立即停止序列运行。
        /// </summary>
        public void StopImmediately()
        {
            if (this.SequenceCancellationTokenSource != null)
            {
                // Cancels only once. A second call, or a call before any Start or flush has
                // created a token source, does nothing.
                if (SequenceCancellationTokenSource.IsCancellationRequested == false)
                {
                    this.SequenceCancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Stop Until Current Row Finished
        /// </summary>
        public void StopUntilCurrentRowFinished()
        {
            // Only sets the flag. The running row carries on, and the end handler then skips
            // starting the next row. The next Start clears the flag again.
            this.StopSequenceUntilCurrentRowFinished = true;
        }

        #region Flush Process

        /// <summary>
        /// 执行 Flushing 过程
        /// </summary>
        /// <param name="isResumingSequenceAfterFlush">序列成功执行 Flushing 之后是否恢复运行序列。</param>
        /// <param name="shouldContinueToRun">返回 true 表示序列可以继续运行；反之为 false</param>
        /// <param name="relatedSampleName"></param>
        /// <param name="relatedPeakAreaString"></param>
        private void StartFlushProcess(bool isResumingSequenceAfterFlush, out bool shouldContinueToRun, string relatedSampleName, string relatedPeakAreaString)
        {
            // shouldContinueToRun stays true unless the flush view reports that the flush failed
            // or was cancelled. If any worksheet setting, the method, its resources or its file
            // settings is missing, no flush runs and the value is still true. On every path the
            // method ends with StopImmediately, which cancels the current token source: the
            // flush's own source when a flush ran, otherwise the row's source. The end handler has
            // already read its stop state, and the next Start creates a new source.
            shouldContinueToRun = true;

            var peakDetectParameters = this.RunningWorksheet?.ParametersDetectPeak;
            if (peakDetectParameters != null)
            {
                var systemFlushSettings = this.RunningWorksheet?.SystemFlushSettings;
                if (systemFlushSettings != null)
                {
                    var calibrationSettings = this.RunningWorksheet?.CalibrationSettings;
                    if (calibrationSettings != null)
                    {
                        var run_EPA_Method = this.MethodOfRunningWorksheet;
                        if (run_EPA_Method != null)
                        {
                            var eTF_ETFX_Resources = run_EPA_Method.ETF_ETFX_Resources;
                            if (eTF_ETFX_Resources != null)
                            {
                                var eTF_ETXFX_FS_ForSampleTypes = run_EPA_Method.ETF_ETFX_File_Settings_ForSampleTypes;
                                if (eTF_ETXFX_FS_ForSampleTypes != null)
                                {
                                    // The flush properties take the Clone() results instead of the
                                    // worksheet's own objects. The flush view reaches them through
                                    // controlPage: this.
                                    this.PeakDetectParametersForFlush = (ParametersForDetectPeak)peakDetectParameters.Clone();
                                    this.FlushSettingsForFlush = (OldQC_SystemFlushSettings)systemFlushSettings.Clone();
                                    this.FlushCalibrationSettingsForFlush = (CalibrationSettings)calibrationSettings.Clone();
                                    this.MethodTypeForFlush = run_EPA_Method.MethodType;

                                    // The AD24 buffer is emptied before each flush, so the x
                                    // values in Device_OnReceivedAD24DataProcess restart at
                                    // XValue_Base. Its peak areas come from the preset positions.
                                    this.FlushComingAD24Data.Clear();
                                    this.FlushComingAD24Data.SetRetentionPeakAreas(peakDetectParameters.PresetPeakAreaPositions);

                                    //
                                    // 使用动态的 .etf 文本执行 Flush 操作
                                    //
                                    this.FlushETF_ETFX_Text = eTF_ETFX_Resources.GetTextOf_ETF_ETFX_File(this.MethodTypeForFlush, run_EPA_Method.UniqueName, eTF_ETXFX_FS_ForSampleTypes.Flush_Filename);

                                    //
                                    // 进行取消令牌 Token 的重新设置
                                    //
                                    this.SequenceCancellationTokenSource = new CancellationTokenSource();

                                    string runningInfoForLog = $"Start Flush process for sample Row " +
                                                               $"'{RunningWorksheetTabPage?.Header} - " +
                                                               $"{RunningWorksheetItemZeroBasedIndex + 1}: " +
                                                               $"{relatedSampleName}' " +
                                                               $"due to the peak area of {relatedPeakAreaString}\n" +
                                                               $"Flush Parameters:\n" +
                                                               $"{this.FlushSettingsForFlush.ToStringWithDetails()}\n" +
                                                               $"Start Flush process...";

                                    //
                                    // 显示窗体并执行 Flush 过程
                                    //
                                    if (App.GetService<FlushProcessView>().ShowAndStartFlushProcess(currentTheme: BaseViewModel.StaticCurrentTheme,
                                                                                                   controlPage: this,
                                                                                                   isResumingSequenceAfterFlush: isResumingSequenceAfterFlush,
                                                                                                   relatedSampleName: relatedSampleName,
                                                                                                   relatedPeakAreaString: relatedPeakAreaString,
                                                                                                   methodTypeOfSequence: this.CurrentMethodTypeOfSequence,
                                                                                                   message: out string extraInfo,
                                                                                                   cancellationToken: this.SequenceCancellationTokenSource.Token) == true)
                                    {
                                        // A true return means the flush finished. Any extra text
                                        // from the view is appended to the log entry.
                                        if (string.IsNullOrWhiteSpace(extraInfo))
                                        {
                                            runningInfoForLog = $"Finished Flush process.";
                                        }
                                        else
                                        {
                                            runningInfoForLog = $"Finished Flush process.\n\nAdditional Information: {extraInfo}";
                                        }
                                        Logger?.INFO(runningInfoForLog);
                                    }
                                    else
                                    {
                                        //
                                        // 序列被取消执行时
                                        //
                                        shouldContinueToRun = false;

                                        // A false return ends the run after this flush:
                                        // shouldContinueToRun becomes false, the reason is logged
                                        // as an error, and a message box owned by the main window
                                        // is shown.
                                        runningInfoForLog = $"Sequence stopped after flush process.\n\nAdditional Information: {extraInfo}";
                                        Logger?.ERROR(runningInfoForLog);
                                        MessageBox.Show(this.CurrentMainWindow,
                                                        runningInfoForLog,
                                                        "Stopped",
                                                        MessageBoxButton.OK,
                                                        MessageBoxImage.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 流程到达此处时说明不需要进一步运行序列
            this.StopImmediately();
        }

        /// <summary>
        /// 停止 Flush 过程
        /// </summary>
        /// <param name="extraInfo">额外信息</param>
        /// <param name="stopByError">由错误引发的停止执行 Flush 过程</param>
        private void StopFlushProcess(string extraInfo, bool stopByError)
        {
            // Hands the stop to the flush view. The sequence and device error handlers use this
            // during a flush instead of cancelling the token themselves.
            var flushProcessView = App.GetService<FlushProcessView>();
            flushProcessView.StopFlushProcess(extraInfo, stopByError);
        }

        /// <summary>
        /// Flush 序列结束时的处理
        /// </summary>
        /// <param name="e"></param>
        private void FlushSequenceEnded(SequenceEndedEventArgs e)
        {
            // The end of a flush sequence goes only to the flush view; the worksheet save, QC and
            // next-row logic do not run for it.
            var flushProcessView = App.GetService<FlushProcessView>();
            flushProcessView.SequenceEndedEventHandler(e);
        }

        #endregion Flush Process

        /// <summary>
        /// 此方法实现每次收到日志时保存到当前所运行的工作表的功能。
        /// 这是必要的，以保证所生成的 Worksheet 内部保存着软件运行时所发生的所有事件信息（日志）。
        /// </summary>
        /// <param name="loggingEvent"></param>
        private void SaveRunningLogsIntoRunningWorksheet(LoggingEvent<WelmeTiaLogger> loggingEvent)
        {
            // Posted with BeginInvoke, so a logger can raise entries from any thread without
            // waiting. RunningWorksheet is read when the callback runs, so the entry goes to the
            // worksheet open in the tab at that moment, and it is dropped if there is none.
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                if (RunningWorksheet is not null)
                {
                    if (loggingEvent is not null)
                    {
                        RunningWorksheet.AddARunningLog(loggingEvent.LogTime, $"{loggingEvent}");
                    }
                }
            });
        }

        #endregion 事件处理程序 及 事件触发程序

        #region Constructors

        /// <summary>
        /// Private parameterless constructor; instances are made through the public constructor
        /// below.
        /// </summary>
        private RunningWorksheetControlPage()
        {
        }

        /// <summary>
        /// viewModel or device26002700 may be null. Logging is still wired, but no RunningSequence
        /// is created and IgnoreAutoSamplerForCurrentRun stays false.
        /// </summary>
        public RunningWorksheetControlPage(BaseViewModel viewModel, IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700)
        {
            CurrentViewModel = viewModel;
            CurrentDevice = device26002700;

            DataContextEvteRia = dataContextEvteRia;

            // Logger is init-only, so it can only be set here. With a null logger it stays null,
            // and every Logger?. call below is skipped.
            Logger ??= logger?.GetLogger(typeof(RunningWorksheetControlPage));
            //
            // Get 'Logger' of different classes
            // Register an event for Logger of the each class GetLogger(Type typeOfClass)
            //
            #region Config Logger for event OnNewLogComing

            var typeList = new List<Type>()
                                {
                                    typeof(RunningWorksheetControlPage),
                                    typeof(MainWindowViewModel),
                                    typeof(BaseViewModel),
                                    typeof(UC_WorksheetEditor),
                                };

            // The logger of each listed class forwards its new entries to
            // SaveRunningLogsIntoRunningWorksheet; a logger that comes back null is skipped. Each
            // instance adds its own handlers, and none are removed here.
            foreach (var typeOfClass in typeList)
            {
                var typeLogger = logger?.GetLogger(typeOfClass);
                if (typeLogger is null)
                {
                    continue;
                }

                typeLogger.OnNewLogComing += (s, e) =>
                {
                    SaveRunningLogsIntoRunningWorksheet(e.LoggingEvent);
                };
            }

            #endregion Config Logger for event OnNewLogComing

            //
            // 只有当 viewModel、device26002700 为 non-null 时才设置 RunningSequence。
            //
            if (CurrentViewModel is not null && CurrentDevice is not null)
            {
                // The sequence is created with no sample or wash-station position. Each row's
                // position is supplied later through ClearAndLoadSequence in
                // _RunWorksheetItemTaskProcess.
                this.SetRunningSequence(RunSequence.Create(device: CurrentDevice,
                                                           deviceTypeIdentity: CurrentViewModel.CurrentDeviceTypeIdentity,
                                                           ignoreAutoSampler: CurrentViewModel.IgnoreAutoSampler,
                                                           autoSampler: CurrentDevice.AutoSamplerDevice,
                                                           samplePosition: null,
                                                           washStationPosition: null
                                                           ));

                // Initialize IgnoreAutoSamplerForCurrentRun
                IgnoreAutoSamplerForCurrentRun = CurrentViewModel.IgnoreAutoSampler;
            }
        }

        #endregion Constructors

        #region Events [处理序列的相关事件]

        /// <summary>
        /// Constant true, so the MessageBox.Show calls guarded by it in the sequence and device
        /// error handlers never run, and those errors are only logged there.
        /// </summary>
        private bool _DisableMessageBoxInSequenceAndInstrumentEventHandlersExceptSequenceEnd => true;

        /// <summary>
        /// Receives general status returns from the sequence and does nothing with them.
        /// </summary>
        private void _RunningSequence_OnNewStatusReturnComing(object sender, ReceivedStatusReturnFromSequenceEventArgs e)
        {
        }

        private void _RunningSequence_OnSequenceCounting(object sender, SequenceCountingEventArgs e)
        {
            // Every sequence and device handler below posts its work to the UI dispatcher with
            // BeginInvoke and returns at once. The *Process methods therefore run one at a time on
            // the UI thread, in the order they were posted when the priority is the same, and they
            // may touch UI objects.
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                SequenceCounting(e);
            });
        }

        /// <summary>
        /// 在这里进行下列工作：
        /// 1. Information 过程异常（错误）的处理。如果当前不是 Flush 过程，那么就采用常规处理异常的方式。
        ///    如果是 Flush 过程，那么应调用 StopFlushProcess(string extraInfo, bool stopByError) 方法直接进行处理。
        /// 2. Information 过程的正常处理：记录信息。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _RunningSequence_OnSequenceInformation(object sender, SequenceInformationEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                _RunningSequence_OnSequenceInformationProcess(e);
            });
        }
        private void _RunningSequence_OnSequenceInformationProcess(SequenceInformationEventArgs e)
        {
            // An error message stops the current run: a worksheet row is cancelled through its
            // token, and a flush is passed to StopFlushProcess with the same text.
            if (e.IsErrorMessage)
            {
                string message = $"A sequence error occurs, the current sequence has been stopped.\n\nInformation: {e.Information}";
                Logger?.ERROR(message);

                if (e.IsFlushSequence == false)
                {
                    StopImmediately();
                    if (_DisableMessageBoxInSequenceAndInstrumentEventHandlersExceptSequenceEnd == false)
                    {
                        MessageBox.Show(this.CurrentMainWindow,
                                        message,
                                        "Sequence Error",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
                else
                {
                    StopFlushProcess(extraInfo: message, stopByError: true);
                }
            }
            else
            {
                if (e.Information is not null)
                {
                    Logger?.INFO(e.Information);
                }
            }
        }

        private void _RunningSequence_OnSequenceEnded(object sender, SequenceEndedEventArgs e)
        {
            // BeginInvoke receives an async lambda. The end processing starts on the UI thread and
            // continues there after the database await, and this handler does not wait for it to
            // finish.
            Application.Current?.Dispatcher?.BeginInvoke(() => _RunningSequence_OnSequenceEndedProcess(e));
        }
        /// <summary>
        /// Runs once for each finished sequence. For a worksheet row it restores the tab header.
        /// When the sequence ended as expected, it either reports an operator stop or saves the
        /// row, may flush, runs QC and decides whether Start() runs the next row; other endings
        /// show an error box. Finally the ended row is marked as neither running nor paused, and
        /// the UI is refreshed. Flush sequences only go to the flush view.
        /// </summary>
        private async Task _RunningSequence_OnSequenceEndedProcess(SequenceEndedEventArgs e)
        {
            //
            // 序列结束时是否已经请求了停止（取消令牌已被取消）
            //
            bool isStopRequested = this.SequenceCancellationTokenSource is not null && this.SequenceCancellationTokenSource.IsCancellationRequested;

            //
            // Flushing 的过程需要予以忽略
            //
            if (e.IsFlushSequence == false)
            {
                // isStopRequested, taken at entry from the token state, can only turn true further
                // down: on a failed save, a refused flush or an uncancelled QC suspend. Together
                // with the stop-after-row flag, it decides whether the next row starts.
                Window mainWindow = this.CurrentMainWindow;

                // 访问数据库的操作
                IDataContextEvteRia dataContextEvteRia = this.DataContextEvteRia;

                // The running row is captured before anything else runs, so the closing steps
                // still work on the row that just ended after Start() has begun another row.
                SyrelorWorksheetItem runningWorksheetItem = this.RunningWorksheetItem;

                // 序列结束时将页面头部文本恢复为原始值
                if (this.RunningWorksheetTabPage is not null)
                {
                    // Removes the ' - Running' marker that was added when the sequence started.
                    this.RunningWorksheetTabPage.Header = OriginalRunningWorksheetTabPageHeader;
                }

                // All of these must be present for the normal path. If any is missing, or the
                // ending was not as expected, the else branch only reports sequence or device
                // errors, and nothing is saved.
                if (e.IsEndedAsExpected &&
                    this.RunningWorksheetItem is not null &&
                    runningWorksheetItem is not null &&
                    this.RunningWorksheet is not null &&
                    this.RunningWorksheetTabPage is not null &&
                    dataContextEvteRia is not null)
                {
                    //
                    // 执行到这里表明是能够正确处理更新任务的；
                    // 在正常结束序列运行时，重新更新 Worksheet 包含的内容；
                    //
                    switch (e.EndedReason)
                    {
                        // An operator stop with an expected ending shows an information box; the
                        // row is not saved and no next row starts.
                        case SequenceEndedReason.EndedByOperator:
                            string message = $"Worksheet '{this.RunningWorksheetTabPage.Header}' has been stopped by operator or instrument error.";
                            Logger?.INFO(message);
                            MessageBox.Show(mainWindow, message, $"Worksheet Stopped", MessageBoxButton.OK, MessageBoxImage.Information);
                            break;

                        // With an expected ending these reasons do nothing here; their message
                        // boxes exist only in the else branch.
                        case SequenceEndedReason.EndedBySequenceError:
                        case SequenceEndedReason.EndedByDeviceError:
                            break;

                        // Any other reason means the row finished: it is calculated, saved,
                        // checked for flush and QC, and then the run either continues or stops.
                        default:
                            Logger?.INFO($"Saving sample Row '{this.RunningWorksheetTabPage.Header} - {RunningWorksheetItemZeroBasedIndex + 1}: {this.RunningWorksheetItem.SampleName}' ....");

                            // The finished row is calculated with the default peak detection
                            // before the save below, so the saved worksheet includes its results.
                            this.RunningWorksheet.ProcessFinishingAWorksheetItemWithDefaultPeakDetectingMethod(runningWorksheetItem);

                            //
                            // 保存 Worksheet 到数据库中
                            //
                            try
                            {
                                // Awaited on the UI thread with the database timeout from
                                // BaseViewModel. FilePathOfRunningWorksheet is the tab's Tag path,
                                // or empty when there is none.
                                var operationResult_dataContext_SaveRunningWorksheet = await dataContextEvteRia.UpdateWorksheetAsync(dbUriPath: this.FilePathOfRunningWorksheet,
                                                                                                                                   worksheet: this.RunningWorksheet,
                                                                                                                                   timeoutMilliseconds: BaseViewModel.DatabaseAccessTimeout);

                                if (operationResult_dataContext_SaveRunningWorksheet.IsSuccess)
                                {
                                    string savedMessage = $"Succeeded to save worksheet '{RunningWorksheetTabPage?.Header}' to database.";
                                    Logger?.INFO(savedMessage);
                                }
                                else
                                {
                                    // A result that did not succeed is turned into an exception,
                                    // so it takes the same catch path as a thrown error. An empty
                                    // or blank error message is replaced by a generic one.
                                    throw new UnknownErrorOfSavingDataToDatabaseException(!string.IsNullOrWhiteSpace(operationResult_dataContext_SaveRunningWorksheet.ErrorMessage)
                                                                                              ? operationResult_dataContext_SaveRunningWorksheet.ErrorMessage
                                                                                              : $"Unknown error of saving worksheet into database.");
                                }
                            }
                            catch (Exception exp)
                            {
                                string saveFailedMessage = $"Failed to save worksheet '{RunningWorksheetTabPage?.Header}' to database." +
                                                    $"\n\nInformation: {exp.Message}";
                                Logger?.ERROR(saveFailedMessage);
                                // On any save failure every row loses its running and paused
                                // marks, the token is cancelled and isStopRequested becomes true,
                                // so no next row starts. The flush and QC steps below still run
                                // for this row.
                                ClearRunningAndPausedStatusForAllWorksheetItems();
                                StopImmediately();
                                isStopRequested = true;
                                MessageBox.Show(mainWindow, $"{saveFailedMessage}" + $"\n\n" + $"Please" + $"\n - 1. Restart the current computer" +
                                                                        $"\n - 2. Restart {AppTools.AppNameForDisplay}" +
                                                                        $"\n - 3. Reopen the worksheet",
                                                                        $"Fatal Error: Failed to Save Worksheet", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            // A flush triggered by the row's own result. Its outcome can only turn
                            // isStopRequested from false to true, never back.
                            if (this.RunningWorksheet.CheckIfNeedsToFlush(runningWorksheetItem))
                            {
                                //
                                // Refreshing WorksheetEditor and MainUI
                                // 在执行 Flush 之前刷新界面，确保当前行的结果呈现到界面上。
                                //
                                this.RefreshWorksheetEditorAndMainUI();

                                this.StartFlushProcess(isResumingSequenceAfterFlush: true,
                                                       shouldContinueToRun: out bool shouldContinueToRun,
                                                       relatedSampleName: runningWorksheetItem.SampleName,
                                                       relatedPeakAreaString: runningWorksheetItem.PeakAreaForPrimarySpeciesMiniVoltString);
                                if (!isStopRequested && shouldContinueToRun == false)
                                {
                                    isStopRequested = true;
                                }
                            }

                            //
                            // (2) QC 流程检查
                            //
                            var method = dataContextEvteRia.GetMethodByMethodName(this.RunningWorksheet.MethodName);
                            // QC uses the method looked up again by name. Without the method or
                            // its QC conditions this whole block is skipped, and no QC action is
                            // applied to the row.
                            var qcConditions = method?.QcConditions;
                            if (method is not null && qcConditions is not null)
                            {
                                IQcActions qcActions = null;
                                IQcConditions qcResults = null;
                                // Only the Row and Worksheet targets are checked, and only at the
                                // AfterRun checkpoint, for this row's sample type. qcActions and
                                // qcResults are filled through the out arguments.
                                bool isPassedQcConditions = qcConditions.CheckIfPassedQcConditions([QC_Target_Type.SingleSampleRow, QC_Target_Type.MultipleSampleRowsOrTheWholeWorksheet],
                                                                                                   [QC_Checkpoint_Type.CheckWhenFinishedAndCalculatedASampleRow],
                                                                                                   new List<SampleTypeOf26002700>(1) { runningWorksheetItem.SampleType },
                                                                                                   this.RunningWorksheet,
                                                                                                   runningWorksheetItem,
                                                                                                   out qcActions,
                                                                                                   out qcResults);

                                //
                                // Attach action results to the QC (sub-)results.
                                //
                                runningWorksheetItem.ApplyQcActions(qcActions: qcActions, changeInvalidateStatus: true);

                                // The actions were applied to the row above whether or not the
                                // conditions passed. The suspend request is read here but acted on
                                // only in the failed branch.
                                bool needsSuspendRunDueToQCResult = qcActions.NeedsToSuspendRun;

                                //
                                // Popup window for user interaction
                                //
                                if (isPassedQcConditions is false)
                                {
                                    // Each distinct failure description is logged as a numbered
                                    // warning; with two descriptions the log shows ' 1. …'
                                    // followed by ' 2. …'.
                                    var descriptions = qcResults.GetDescriptions(distinct: true);

                                    Logger?.WARN($"QC Check Failed:");

                                    int indexOfFailedMessages = 1;
                                    foreach (var description in descriptions)
                                    {
                                        Logger?.WARN($" {indexOfFailedMessages++}. {description}");
                                    }

                                    //
                                    // Add suspend condition for QC fail
                                    //
                                    if (needsSuspendRunDueToQCResult)
                                    {
                                        // A suspend request is logged and sent as a notification
                                        // before the popup, so it is recorded even if the operator
                                        // then cancels the suspension.
                                        string qcSuspendMessage = $"Worksheet '{RunningWorksheetTabPage?.Header}' has been suspended by failing to pass quality control.";
                                        Logger?.ERROR(qcSuspendMessage);
                                        SendNotification(qcSuspendMessage, "QC Error - Suspend Sequence");
                                    }

                                    bool isSuspendCanceledByOperator = false;
                                    // The popup is modal and is shown for a plain warning or for a
                                    // suspend request. In the suspend case the operator can cancel
                                    // the suspension, and the choice comes back through the out
                                    // argument.
                                    if (qcActions.NeedsToShowWarningInPopupWindow || needsSuspendRunDueToQCResult)
                                    {
                                        App.GetService<EvteRia.Views.ShowQcWarningWithPopupWindowView>()
                                           .ShowQcWarningWithPopupWindow(currentTheme: BaseViewModel.StaticCurrentTheme,
                                                                         qcWarningWithPopupWindow: "",
                                                                         warningMessageList: qcResults.GetDescriptions(distinct: true),
                                                                         isRequiredToSuspendRunningSequence: needsSuspendRunDueToQCResult,
                                                                         showModalDialog: true,
                                                                         canceledSuspendRunningSequence: out isSuspendCanceledByOperator);
                                    }

                                    // Only a suspension the operator did not cancel stops the run;
                                    // a cancelled one lets the next row start as usual.
                                    if (needsSuspendRunDueToQCResult && !isSuspendCanceledByOperator)
                                    {
                                        isStopRequested = true;
                                    }

                                    // QC can request its own flush, so one row can be flushed
                                    // twice: once from CheckIfNeedsToFlush and once here. This
                                    // path is reached only when QC failed.
                                    if (qcActions.NeedsToFlush)
                                    {
                                        // Refreshing WorksheetEditor and MainUI
                                        RefreshWorksheetEditorAndMainUI();
                                        this.StartFlushProcess(isResumingSequenceAfterFlush: true,
                                                               shouldContinueToRun: out bool shouldContinueToRun,
                                                               relatedSampleName: runningWorksheetItem.SampleName,
                                                               relatedPeakAreaString: runningWorksheetItem.PeakAreaForPrimarySpeciesMiniVoltString);

                                        if (!isStopRequested && shouldContinueToRun == false)
                                        {
                                            isStopRequested = true;
                                        }
                                    }
                                }
                            }

                            //
                            // (3) 是否需要继续运行。
                            //
                            if (!this.StopSequenceUntilCurrentRowFinished && !isStopRequested)
                            {
                                // Defaults to true. Only the confirm-each-row behavior asks the
                                // operator, with Yes as the default button.
                                bool isRunNextLogicCheckedByOperator = true;
                                if (this.StartRunParameters is not null &&
                                    this.StartRunParameters.RunBehavior == SequenceRunModelTypes.RunBehavior.RunFromTheFirstNotStartedRowAndWaitForConfirmationToContinue)
                                {
                                    var dialogResult = MessageBox.Show(mainWindow, $"Are you going to continue to run the next 'No Started' sample row?", $"Confirm to Continue", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

                                    isRunNextLogicCheckedByOperator = dialogResult == MessageBoxResult.Yes;
                                }

                                // The next row is looked up again here. If none is left, or the
                                // operator answered No, the worksheet is reported as finished.
                                if (this.NextRunWorksheetItem is not null && isRunNextLogicCheckedByOperator)
                                {
                                    // Start() receives the values stored by the first Start, so
                                    // the license check, the autosampler choice and the method
                                    // type stay the same for every row of the run. A refused start
                                    // is logged and shown in a box, and the row that just ended
                                    // stays saved.
                                    if (!this.Start(isOutOfGracePeriodWhenStartingRun: this.IsOutOfGracePeriodWhenStartingRun,
                                                    //
                                                    // 当前 Worksheet 的执行中将采用外部传入的 bool 值，避免令牌被取消之后执行的流程不符合传入的意图
                                                    //
                                                    ignoreAutoSampler: this.IgnoreAutoSamplerForCurrentRun,
                                                    methodTypeOfSequence: this.CurrentMethodTypeOfSequence,
                                                    out string runPromptingMessage))
                                    {
                                        string startFailedMessage = $"Failed to start running Worksheet '{RunningWorksheetTabPage?.Header}'." + $"\n\n" + $"{runPromptingMessage}";
                                        Logger?.ERROR(startFailedMessage);
                                        MessageBox.Show(mainWindow, $"{startFailedMessage}", $"Failed to Start", MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    // Also reached when the operator declines to continue, so
                                    // 'finished correctly' covers that case as well.
                                    string finishedMessage = $"Worksheet '{RunningWorksheetTabPage?.Header}' has been finished correctly.";
                                    Logger?.INFO(finishedMessage);
                                    SendNotification(finishedMessage, "Information", isNormalMessage: true);
                                }
                            }
                            else
                            {
                                // Reached when a stop was requested before or during this end
                                // processing, or when the stop-after-row flag is set.
                                string stoppedMessage = $"Worksheet '{RunningWorksheetTabPage?.Header}' has been stopped.";
                                Logger?.INFO(stoppedMessage);
                                SendNotification(stoppedMessage, "Information", isNormalMessage: true);
                            }
                            break;
                    }
                }
                else
                {
                    // Only errors are reported here. An operator stop that did not end as
                    // expected, or a missing worksheet, tab, row or data context, ends without any
                    // message.
                    switch (e.EndedReason)
                    {
                        // 由序列错误引发的序列异常终止
                        case SequenceEndedReason.EndedBySequenceError:
                            string message = $"Worksheet '{this.RunningWorksheetTabPage?.Header}' " +
                                             $"running has been interrupted by Sequence error. " +
                                             $"Please check running logs to get more details.";
                            Logger?.ERROR(message);
                            MessageBox.Show(mainWindow, message, $"Sequence Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        // 由仪器错误引发的序列异常终止
                        case SequenceEndedReason.EndedByDeviceError:
                            message = $"Worksheet '{this.RunningWorksheetTabPage?.Header}' " +
                                      $"running has been interrupted by instrument error. " +
                                      $"Please check running logs to get more details.";
                            Logger?.ERROR(message);
                            MessageBox.Show(mainWindow, message, $"Instrument Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;

                        default:
                            break;
                    }
                }

                // Runs for every worksheet ending, normal or not, and uses the captured row; the
                // refresh that follows shows its final state.
                if (runningWorksheetItem is not null)
                {
                    runningWorksheetItem.SetRunningStatus(running: false);
                    runningWorksheetItem.SetPausedStatus(paused: false);
                }
                RefreshWorksheetEditorAndMainUI();
            }
            else
            {
                //
                // 对 flushing 进行处理
                //
                FlushSequenceEnded(e);
            }
        }

        /// <summary>
        /// 清空 正在运行状态 和 Paused（暂时冻结）状态 For ALL WorksheetItems
        /// </summary>
        private void ClearRunningAndPausedStatusForAllWorksheetItems()
        {
            // Used after a failed save so that no row stays marked as running or paused. Does
            // nothing when there is no worksheet.
            if (RunningWorksheet is not null)
            {
                foreach (var wkItem in RunningWorksheet.Items)
                {
                    wkItem.SetRunningStatus(running: false);
                    wkItem.SetPausedStatus(paused: false);
                }

            }
        }

        private void _RunningSequence_OnSequenceStarted(object sender, SequenceStartedEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                _RunningSequence_OnSequenceStartedProcess(e);
            });
        }
        private void _RunningSequence_OnSequenceStartedProcess(SequenceStartedEventArgs e)
        {
            // Flush starts are ignored here. For a worksheet row the start time is stored on the
            // row, ' - Running' is appended to the tab header, and OnSequenceStarted is raised
            // after the UI refresh.
            if (e.IsFlushSequence == false)
            {
                RunningWorksheetItem?.SetStartRunDateTime(e.StartTime);

                if (RunningWorksheetTabPage is not null)
                {
                    RunningWorksheetTabPage.Header = OriginalRunningWorksheetTabPageHeader + RunningMarkerOfHeader;
                }

                RefreshWorksheetEditorAndMainUI();
                OnSequenceStarted?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// 处理序列指令执行时反馈的错误。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _RunningSequence_OnSequenceCommandProcessError(object sender, SequenceCommandErrorEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                _RunningSequence_OnSequenceCommandProcessErrorProcess(e);
            });
        }
        private void _RunningSequence_OnSequenceCommandProcessErrorProcess(SequenceCommandErrorEventArgs e)
        {
            string message = $"A sequence command error occurs, the current sequence has been stopped.\n\nInformation: {e.Message}";
            Logger?.ERROR(message);
            // A command error during a flush is passed to the flush view; during a worksheet row
            // it cancels the row's token.
            if (e.IsFlushSequence)
            {
                this.StopFlushProcess(message, stopByError: true);
            }
            else
            {
                this.StopImmediately();
                if (_DisableMessageBoxInSequenceAndInstrumentEventHandlersExceptSequenceEnd == false)
                {
                    MessageBox.Show(this.CurrentMainWindow,
                                    message,
                                    "Sequence Command Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
        }

        private void _RunningSequence_OnNewAD12StatusReturnComing(object sender, ReceivedStatusReturnFromSequenceEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                _RunningSequence_OnNewAD12StatusReturnComingProcess(e);
            });
        }

        /// <summary>
        /// AD12 results are kept only for worksheet rows; results that arrive during a flush are
        /// dropped.
        /// </summary>
        private void _RunningSequence_OnNewAD12StatusReturnComingProcess(ReceivedStatusReturnFromSequenceEventArgs e)
        {
            //
            // AD12 是 Sequence 期间才会发送过来的参数
            //
            if (e.IsFlushSequence == false)
            {
                AD12ScanResultForWorkSheet status12 = null;
                // The worksheet's method type chooses which result is used, with the 2600 check
                // first. If the matching result is null, nothing is stored.
                if (Is2600Worksheet && e.AD12_Result_2600 is not null)
                {
                    status12 = new AD12ScanResultForWorkSheet(e.StartTime, e.AD12_Result_2600);
                }
                else if (Is2700Worksheet && e.AD12_Result_2700 is not null)
                {
                    status12 = new AD12ScanResultForWorkSheet(e.StartTime, e.AD12_Result_2700);
                }

                if (status12 is not null)
                {
                    //
                    // 当前所运行的 Worksheet Item 可能为空
                    //
                    RunningWorksheetItem?.AddAD12ScanResult(status12);
                }
            }
        }

        /// <summary>
        /// Forwarded unchanged to the OnSequenceStringOut subscribers on the UI thread.
        /// </summary>
        private void _RunningSequence_OnSequenceStringOut(object sender, SequenceStringOutEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                SendingSequenceStringOut(e);
            });
        }

        #region Device Events

        private void Device_OnCOMPortGeneralError(object sender, ComPortGeneralErrorEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnCOMPortGeneralErrorProcess(e);
            });
        }
        private void Device_OnCOMPortGeneralErrorProcess(ComPortGeneralErrorEventArgs e)
        {
            string message = $"A COM port error occurs, the current sequence has been stopped.\n\nInformation: {e.Information}";
            Logger?.ERROR(message);

            // Device events carry no flush flag, so the flush state is read from the running
            // sequence. During a flush only e.Information is passed to the flush view, not the
            // composed message.
            if (this.RunningSequence is not null && this.RunningSequence.IsFlushSequence)
            {
                this.StopFlushProcess(e.Information, stopByError: true);
            }
            else
            {
                StopImmediately();
                if (_DisableMessageBoxInSequenceAndInstrumentEventHandlersExceptSequenceEnd == false)
                {
                    MessageBox.Show(this.CurrentMainWindow,
                                    message,
                                    "Device COM Port Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
        }

        private void Device_OnError(object sender, ErrorInformationEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnErrorProcess(e);
            });
        }
        private void Device_OnErrorProcess(ErrorInformationEventArgs e)
        {
            string message;
            // Outside a flush, an instrument error stops a row only when IsRunning is true. While
            // the instrument is disconnected IsRunning is false, so the error is only logged, with
            // the event's own timestamp.
            if (this.RunningSequence is not null && this.RunningSequence.IsFlushSequence == true)
            {
                this.StopFlushProcess(e.ErrorInformation, stopByError: true);
            }
            else
            {
                //
                // 序列没有正在运行时，只需要记录错误信息
                //
                if (this.IsRunning == false)
                {
                    message = $"An instrument error occurs.\n\nInformation: {e.ErrorInformation}";
                    Logger?.ERROR(message, e.EventTimeStamp);
                }
                else
                {
                    message = $"An instrument error occurs, the current running sequence will be terminated.\n\nInformation: {e.ErrorInformation}";
                    Logger?.ERROR(message, e.EventTimeStamp);

                    this.StopImmediately();
                    if (_DisableMessageBoxInSequenceAndInstrumentEventHandlersExceptSequenceEnd == false)
                    {
                        MessageBox.Show(this.CurrentMainWindow,
                                        message,
                                        "Instrument Error",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
            }
        }

        private void Device_OnWaterDetectedAlarm(object sender, WelmeTia.Devices.EventArgs.WaterDetectedAlarmEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnOnWaterDetectedAlarmEventProcess(e);
            });
        }
        /// <summary>
        /// Tick count of the last water alarm that was logged and shown. It changes only when the
        /// rate limit below lets an alarm through.
        /// </summary>
        long _previousTickCountWhenProcessWaterAlarm = -305_000L;
        private void Device_OnOnWaterDetectedAlarmEventProcess(WelmeTia.Devices.EventArgs.WaterDetectedAlarmEventArgs e)
        {
            // During a flush the alarm text goes to the flush view; otherwise a running row is
            // cancelled.
            if (this.RunningSequence is not null && this.RunningSequence.IsFlushSequence)
            {
                this.StopFlushProcess(e.Message, true);
            }
            else
            {
                //
                // 序列正在运行时需要停止序列
                //
                if (this.IsRunning)
                {
                    this.StopImmediately();
                }
            }

            // Stopping the run is done on every alarm. Logging, the device response and the popup
            // are limited to once every 305,000 ms, which is about 5 minutes; the first alarm is
            // handled at any time after start-up.
            if (SystemTools.IsEnvironmentTickCountTimeout(_previousTickCountWhenProcessWaterAlarm, 305_000L) == false)
            {
                return;
            }

            _previousTickCountWhenProcessWaterAlarm = SystemTools.GetEnvironmentTickCount64();
            string message = $"Water detected in the system, the system has halted!";
            Logger?.ERROR(message);

            // The device is asked to react only when a view model is set and the instrument is
            // connected. The argument is true when the autosampler is not ignored for this run.
            if (CurrentViewModel is not null &&
                CurrentDevice is not null &&
                CurrentDevice.IsInstrumentConnected())
            {
                CurrentDevice?.ProceedWhenWaterAlarmReceived(!this.IgnoreAutoSamplerForCurrentRun);
            }

            //
            // 注意弹框提示是不需要 Modal 特征的
            //
            App.GetService<ShowWaterAlarmView>().ShowWaterAlarm(CurrentViewModel?.CurrentTheme, message);
        }

        private void Device_OnReceivedStatus(object sender, ReceivedStatusReturnEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnReceivedStatusEventProcess(e);
            });
        }
        private void Device_OnReceivedStatusEventProcess(ReceivedStatusReturnEventArgs e)
        {
            //
            // 无论是否序列执行，在这个流程里进行 Water alarm 状态值的更新
            //
            if (e.ParameterNumber == 20 || e.ParameterNumber == 24)
            {
                // Only parameter numbers 20 and 24 trigger the view model's water alarm refresh.
                // Other status returns are ignored here, whether or not a run is in progress.
                CurrentViewModel?.UpdateWaterAlarmStatusProperties();
            }
        }

        private void Device_OnInformationEvent(object sender, InformationEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnInformationEventProcess(e);
            });
        }
        private void Device_OnInformationEventProcess(InformationEventArgs e)
        {
            // Warnings are always logged with the event's timestamp, and error messages are left
            // out here. Other information is logged only when the view model allows extra logging,
            // the event is recommended to be recorded, and the text is not blank.
            if (e.IsWarningMessage)
            {
                //
                // Warning
                //
                string message = $"An instrument warning occurs. Information: {e.Information}";
                Logger?.WARN(message, e.EventTimeStamp);
            }
            else if (e.IsErrorMessage)
            {
                //
                // Error: 不在此处处理
                //
            }
            else
            {
                //
                // Normal information events
                //
                if (CurrentViewModel is not null &&
                    CurrentViewModel.AllowLogExtraInformation &&
                    e.RecommendedToBeRecorded &&
                    !string.IsNullOrWhiteSpace(e.Information))
                {
                    Logger?.INFO(e.Information, e.EventTimeStamp);
                }
            }
        }

        private void Device_OnReceivedAD24Data(object sender, ReceivedAD24DataEventArgs e)
        {
            Application.Current?.Dispatcher?.BeginInvoke(() =>
            {
                Device_OnReceivedAD24DataProcess(e.Data);
            });
        }
        /// <summary>
        /// Null or empty arrays are ignored. During a flush every value goes into
        /// FlushComingAD24Data; otherwise the array goes to the running row, or is dropped when no
        /// row is running.
        /// </summary>
        private void Device_OnReceivedAD24DataProcess(double[] data)
        {
            if (data != null && data.Length > 0)
            {
                if (this.RunningSequence is not null && this.RunningSequence.IsFlushSequence)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        // x grows by one step for each stored point. With Count 0 the first value
                        // gets XValue_Base, and the fourth value gets XValue_Base + 3 ×
                        // XValue_Step_For100Milliseconds.
                        FlushComingAD24Data.AddXY(SyrelorWorksheetItem.XValue_Base + SyrelorWorksheetItem.XValue_Step_For100Milliseconds * FlushComingAD24Data.Count, data[i]);
                    }
                }
                else
                {
                    var runningWorksheetItem = RunningWorksheetItem;
                    if (runningWorksheetItem is not null)
                    {
                        runningWorksheetItem.AddReadingDataArray(data);
                    }
                }
            }
        }
        #endregion Device Events

        #endregion Events [处理序列的相关事件]

        #region Events

        #region 订阅 SaveRunningLogsIntoRunningWorksheet

        /// <summary>
        /// 将收到的日志保存到当前所运行的工作表中
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void Logger_OnNewLogComing(object s, LoggingEventArgs<WelmeTiaLogger> e)
        {
            // Forwards a log entry to SaveRunningLogsIntoRunningWorksheet, the same target as the
            // handlers the constructor attaches to each logger.
            SaveRunningLogsIntoRunningWorksheet(e.LoggingEvent);
        }

        #endregion 订阅 SaveRunningLogsIntoRunningWorksheet

        #endregion Events

        #endregion Methods
    }
}
