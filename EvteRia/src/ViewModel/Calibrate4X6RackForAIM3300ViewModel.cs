/*
 * Runs a four-corner calibration of a 4 X 6 rack on an autosampler. The user moves the needle to
 * the A1, A4, A21 and A24 wells, jogs it in small steps, and saves the position read back from the
 * device. Commands generated by RelayCommand run device calls through the WPF dispatcher or on a
 * thread-pool task. Each jog reads the live needle position, offsets it and sends an XY move. Each
 * Save reads the position, rejects it if either axis is more than XY_shiftLimitFromDefaultPosition
 * from that corner's default, asks for confirmation, then writes it to the corner DataPoint, the
 * base-class CurrentX/Y_Position_*_For4X6_AIM properties and a saved flag.
 */
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using System.Windows;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices;
using WelmeTia.Devices.AS;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Logging;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace EvteRia.ViewModel;
public partial class Calibrate4X6RackForAIM3300ViewModel : BaseViewModel
{
    /// <summary>
    /// Picks the jog distance MoveNeedleStep uses: 0.5, 1.0 or 5.0 mm. Only Step_5_mm also lifts
    /// the needle before the move.
    /// </summary>
    public enum MoveStep
    {
        Step_0_5_mm,
        Step_1_mm,
        Step_5_mm
    }
    /// <summary>
    /// The defaults are the autosampler's Default_X/Y_Position_AIM_4X6_* values, also used by the
    /// reset assignments and each Save range check. The reset dialog repeats them as literals, so
    /// a changed default must be changed there too.
    /// </summary>
    public DataPoint A1Position { get; set; } = new DataPoint(AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A1, AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A1);
    /// <summary>
    /// Each corner keeps one DataPoint instance for the view model's lifetime. Save and Reset
    /// change its X and Y in place and never replace the object.
    /// </summary>
    public DataPoint A4Position { get; set; } = new DataPoint(AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A4, AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A4);
    public DataPoint A21Position { get; set; } = new DataPoint(AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A21, AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A21);
    public DataPoint A24Position { get; set; } = new DataPoint(AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A24, AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A24);

    // limit the positions within a reasonable range to avoid user moving the positions to dramatically wrong places, which could cause the rack calibration failure and affect the subsequent measurement if the user did not reset them properly.
    private double XY_shiftLimitFromDefaultPosition = 30;

    /// <summary>
    /// Height passed as the second argument to SetNeedleDownHeight while NeedleDownAsync lowers the
    /// needle. The Min/Max properties below only feed NeedleDownPositionTips, and nothing in this
    /// class checks this value against them.
    /// </summary>
    public int NeedleDownPositionForCalibration { get; set; } = 10;
    public int MaxNeedleDownPositionForCalibration { get; set; } = 20;
    public int MinNeedleDownPositionForCalibration { get; set; } = 5;
    /// <summary>
    /// With the defaults this reads "Needle Down (5 - 20) mm".
    /// </summary>
    public string NeedleDownPositionTips => $"Needle Down ({MinNeedleDownPositionForCalibration} - {MaxNeedleDownPositionForCalibration}) mm";
    /// <summary>
    /// Starts at 1 mm. Only the IsMoveStep_* setters change it, and those setters raise its change
    /// notification because this auto-property raises none itself.
    /// </summary>
    public MoveStep CurrentMoveStepType { get; set; } = MoveStep.Step_1_mm;
    /// <summary>
    /// Axis and sign of one jog. Plus adds the step distance to that coordinate and Minus subtracts
    /// it.
    /// </summary>
    public enum MoveDirection
    {
        X_Plus,
        X_Minus,
        Y_Plus,
        Y_Minus
    }
    /// <summary>
    /// Holds no state of its own beyond the fields above. Device access goes through the base
    /// class's CurrentDevice and CurrentAutoSampler.
    /// </summary>
    public Calibrate4X6RackForAIM3300ViewModel(IDataContextEvteRia dataContextEvteRia, WelmeTiaLogger logger, Device26002700 device26002700) : base(dataContextEvteRia, logger, device26002700)
    { }
    /// <summary>
    /// Verbatim interpolated string: its blank lines and any indentation inside the quotes become
    /// part of the displayed text.
    /// </summary>
    public string Description => @$"Using 4 X 6 rack on 2621M autosampler requires a calibration when connect to a different or newly calibrated 2621M autosampler.

If the mat or rack is loose, please tighten it before proceeding. Loose mat or rack can cause significant shift at the edge sample positions.

Please place the 4 X 6 rack and put four 250ml bottles at the positions of A1 (top left), A4 (top right), A21 (bottom left) and A24 (bottom right), and follow the steps below to calibrate.";
    public string ResetDescription => "If the positions of A1, A4, A21 and A24 are incorrect, you can reset them.";
    private bool isA1PositionSaved;
    /// <summary>
    /// Set to true only by SaveA1PositionAsync; nothing in this class sets it back to false. The
    /// setter also notifies A1SavedPositionInfo, because that computed text has no setter to raise
    /// its own change.
    /// </summary>
    public bool IsA1PositionSaved

    {
        get => isA1PositionSaved;
        set
        {
            isA1PositionSaved = value;
            OnPropertyChanged(nameof(IsA1PositionSaved));
            OnPropertyChanged(nameof(A1SavedPositionInfo));
        }
    }
    /// <summary>
    /// Status text bound next to A1: "Saved" once the position has been confirmed, otherwise "Not
    /// Saved".
    /// </summary>
    public string A1SavedPositionInfo => IsA1PositionSaved ? "Saved" : "Not Saved";

    private bool isA4PositionSaved;
    /// <summary>
    /// Same pattern as A1: set to true only by SaveA4PositionAsync, and A4SavedPositionInfo is
    /// notified along with it.
    /// </summary>
    public bool IsA4PositionSaved
    {
        get => isA4PositionSaved;
        set
        {
            isA4PositionSaved = value;
            OnPropertyChanged(nameof(IsA4PositionSaved));
            OnPropertyChanged(nameof(A4SavedPositionInfo));
        }
    }
    public string A4SavedPositionInfo => IsA4PositionSaved ? "Saved" : "Not Saved";

    private bool isA21PositionSaved;
    /// <summary>
    /// Same pattern: set to true only by SaveA21PositionAsync, and A21SavedPositionInfo is
    /// refreshed with it.
    /// </summary>
    public bool IsA21PositionSaved
    {
        get => isA21PositionSaved;
        set
        {
            isA21PositionSaved = value;
            OnPropertyChanged(nameof(IsA21PositionSaved));
            OnPropertyChanged(nameof(A21SavedPositionInfo));
        }
    }
    public string A21SavedPositionInfo => IsA21PositionSaved ? "Saved" : "Not Saved";

    private bool isA24PositionSaved;
    /// <summary>
    /// Same pattern: set to true only by SaveA24PositionAsync, and A24SavedPositionInfo is
    /// refreshed with it.
    /// </summary>
    public bool IsA24PositionSaved
    {
        get => isA24PositionSaved;
        set
        {
            isA24PositionSaved = value;
            OnPropertyChanged(nameof(IsA24PositionSaved));
            OnPropertyChanged(nameof(A24SavedPositionInfo));
        }
    }
    public string A24SavedPositionInfo => IsA24PositionSaved ? "Saved" : "Not Saved";

    /// <summary>
    /// Radio-button style flag. Writing false does nothing, so only the newly checked option
    /// changes CurrentMoveStepType. All three flags are then re-notified so the other two read
    /// false.
    /// </summary>
    public bool IsMoveStep_0_5_mm
    {
        get => CurrentMoveStepType == MoveStep.Step_0_5_mm;
        set
        {
            if (value)
            {
                CurrentMoveStepType = MoveStep.Step_0_5_mm;
                OnPropertyChanged(nameof(CurrentMoveStepType));
                OnPropertyChanged(nameof(IsMoveStep_0_5_mm));
                OnPropertyChanged(nameof(IsMoveStep_1_mm));
                OnPropertyChanged(nameof(IsMoveStep_5_mm));
            }
        }
    }

    /// <summary>
    /// Same radio pattern as IsMoveStep_0_5_mm, selecting the 1 mm step.
    /// </summary>
    public bool IsMoveStep_1_mm
    {
        get => CurrentMoveStepType == MoveStep.Step_1_mm;
        set
        {
            if (value)
            {
                CurrentMoveStepType = MoveStep.Step_1_mm;
                OnPropertyChanged(nameof(CurrentMoveStepType));
                OnPropertyChanged(nameof(IsMoveStep_0_5_mm));
                OnPropertyChanged(nameof(IsMoveStep_1_mm));
                OnPropertyChanged(nameof(IsMoveStep_5_mm));
            }
        }
    }

    /// <summary>
    /// Same radio pattern, selecting the 5 mm step, the only step that lifts the needle.
    /// </summary>
    public bool IsMoveStep_5_mm
    {
        get => CurrentMoveStepType == MoveStep.Step_5_mm;
        set
        {
            if (value)
            {
                CurrentMoveStepType = MoveStep.Step_5_mm;
                OnPropertyChanged(nameof(CurrentMoveStepType));
                OnPropertyChanged(nameof(IsMoveStep_0_5_mm));
                OnPropertyChanged(nameof(IsMoveStep_1_mm));
                OnPropertyChanged(nameof(IsMoveStep_5_mm));
            }
        }
    }
    
    /// <summary>
    /// Yes overwrites the four in-memory DataPoints with the defaults; No is the default button and
    /// leaves them unchanged. Nothing is sent to the device, and the saved flags and the base-class
    /// CurrentX/Y values stay as they were. The method has no await, so it finishes synchronously.
    /// </summary>
    [RelayCommand]
    private async Task ResetAllFourPointsToDefaultAsync()
    {
        if (MessageBox.Show(CurrentMainWindow, $@"The default positions can be used for moving to A1, A4, A21 and A24 positions for calibration.

The default positions will not be saved until being saved by clicking 'Save Position'.

Do you want to reset the current A1, A4, A21 and A24 positions to the default?

A1 Default: (X = {(22.41)}, Y = {(10.98)})
A4 Default: (X = {(18.44)}, Y = {(213.42)})
A21 Default: (X = {(366.25)}, Y = {(12.35)})
A24 Default: (X = {(362.64)}, Y = {(214.97)})", "Reset A1, A4, A21 and A24 Positions", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
        {
            A1Position.X = AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A1;
            A1Position.Y = AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A1;
            A4Position.X = AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A4;
            A4Position.Y = AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A4;
            A21Position.X = AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A21;
            A21Position.Y = AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A21;
            A24Position.X = AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A24;
            A24Position.Y = AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A24;
        }
    }

    /// <summary>
    /// Moves to whatever A1Position holds at the moment: the default until Reset or SaveA1 changes
    /// it. The default argument lifts the needle first.
    /// </summary>
    [RelayCommand]
    private async Task MoveToA1PositionAsync()
    {
        await MoveToPositionAsync(A1Position);
    }

    /// <summary>
    /// Same as MoveToA1PositionAsync, but targets A4Position.
    /// </summary>
    [RelayCommand]
    private async Task MoveToA4PositionAsync()
    {
        await MoveToPositionAsync(A4Position);
    }

    /// <summary>
    /// Same as MoveToA1PositionAsync, but targets A21Position.
    /// </summary>
    [RelayCommand]
    private async Task MoveToA21PositionAsync()
    {
        await MoveToPositionAsync(A21Position);
    }

    /// <summary>
    /// Same as MoveToA1PositionAsync, but targets A24Position.
    /// </summary>
    [RelayCommand]
    private async Task MoveToA24PositionAsync()
    {
        await MoveToPositionAsync(A24Position);
    }

    /// <summary>
    /// Saves the live needle position as A1 after two gates, a range check and a Yes confirmation.
    /// The range test is strictly greater-than on each axis, so a reading exactly 30 from the
    /// default on X passes and 30.5 is rejected. Either axis out of range alone is enough to
    /// reject.
    /// </summary>
    [RelayCommand]
    private async Task SaveA1PositionAsync()
    {
        DataPoint currentNeedlePosition = await GetCurrentNeedle_XY_PositionAsync();
        // Null means there is no device, the read command failed, or it returned no position. No
        // range check runs in that case.
        if (currentNeedlePosition == null)
        {
            MessageBox.Show(CurrentMainWindow, "Failed to retrieve the current needle position. Please ensure the device is connected and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // limit the shift from the default
        if(Math.Abs(currentNeedlePosition.X - AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A1) > XY_shiftLimitFromDefaultPosition ||
           Math.Abs(currentNeedlePosition.Y - AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A1) > XY_shiftLimitFromDefaultPosition)  
        {
            // A rejection changes nothing: A1Position, the stored base values and
            // IsA1PositionSaved keep their previous contents.
            MessageBox.Show(CurrentMainWindow, "The current needle position is too far from the default A1 position. Please adjust the needle position again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            // The confirmation defaults to No, so dismissing it with Enter does not save.
            if (MessageBox.Show(CurrentMainWindow, $"The current needle Position:" +
                $"\n\n" +
                $"X = {currentNeedlePosition.X}, Y = {currentNeedlePosition.Y}\n\n" +
                $"will be saved as A1 position." +
                $"\n\n" +
                $"Click Yes to confirm.","A1 Position", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                A1Position.X = currentNeedlePosition.X;
                A1Position.Y = currentNeedlePosition.Y;
                // Copies the confirmed values into the base-class properties. This is how the
                // calibration leaves this view model; the DataPoint alone only drives later moves
                // here.
                CurrentX_Position_A1_For4X6_AIM = A1Position.X;
                CurrentY_Position_A1_For4X6_AIM = A1Position.Y;
                IsA1PositionSaved = true;
            }
        }
    }

    /// <summary>
    /// Same flow as SaveA1PositionAsync, checked against the A4 defaults and written to A4Position,
    /// the A4 base properties and IsA4PositionSaved.
    /// </summary>
    [RelayCommand]
    private async Task SaveA4PositionAsync()
    {
        DataPoint currentNeedlePosition = await GetCurrentNeedle_XY_PositionAsync();
        if (currentNeedlePosition == null)
        {
            MessageBox.Show(CurrentMainWindow, "Failed to retrieve the current needle position. Please ensure the device is connected and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // limit the shift from the default
        if (Math.Abs(currentNeedlePosition.X - AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A4) > XY_shiftLimitFromDefaultPosition ||
           Math.Abs(currentNeedlePosition.Y - AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A4) > XY_shiftLimitFromDefaultPosition)
        {
            MessageBox.Show(CurrentMainWindow, "The current needle position is too far from the default A4 position. Please adjust the needle position again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            if (MessageBox.Show(CurrentMainWindow, $"The current needle Position:" +
                $"\n\n" +
                $"X = {currentNeedlePosition.X}, Y = {currentNeedlePosition.Y}\n\n" +
                $"will be saved as A4 position." +
                $"\n\n" +
                $"Click Yes to confirm.","A4 Position", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                A4Position.X = currentNeedlePosition.X;
                A4Position.Y = currentNeedlePosition.Y;
                CurrentX_Position_A4_For4X6_AIM = A4Position.X;
                CurrentY_Position_A4_For4X6_AIM = A4Position.Y;
                IsA4PositionSaved = true;
            }
        }
    }

    /// <summary>
    /// Same flow as SaveA1PositionAsync, using the A21 defaults and A21 targets.
    /// </summary>
    [RelayCommand]
    private async Task SaveA21PositionAsync()
    {
        DataPoint currentNeedlePosition = await GetCurrentNeedle_XY_PositionAsync();
        if (currentNeedlePosition == null)
        {
            MessageBox.Show(CurrentMainWindow, "Failed to retrieve the current needle position. Please ensure the device is connected and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // limit the shift from the default
        if (Math.Abs(currentNeedlePosition.X - AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A21) > XY_shiftLimitFromDefaultPosition ||
           Math.Abs(currentNeedlePosition.Y - AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A21) > XY_shiftLimitFromDefaultPosition)
        {
            MessageBox.Show(CurrentMainWindow, "The current needle position is too far from the default A21 position. Please adjust the needle position again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            if (MessageBox.Show(CurrentMainWindow, $"The current needle Position:" +
                $"\n\n" +
                $"X = {currentNeedlePosition.X}, Y = {currentNeedlePosition.Y}\n\n" +
                $"will be saved as A21 position." +
                $"\n\n" +
                $"Click Yes to confirm.", "A21 Position", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                A21Position.X = currentNeedlePosition.X;
                A21Position.Y = currentNeedlePosition.Y;
                CurrentX_Position_A21_For4X6_AIM = A21Position.X;
                CurrentY_Position_A21_For4X6_AIM = A21Position.Y;
                IsA21PositionSaved = true;
            }
        }
    }

    /// <summary>
    /// Same flow as SaveA1PositionAsync, using the A24 defaults and A24 targets.
    /// </summary>
    [RelayCommand]
    private async Task SaveA24PositionAsync()
    {
        DataPoint currentNeedlePosition = await GetCurrentNeedle_XY_PositionAsync();
        if (currentNeedlePosition == null)
        {
            MessageBox.Show(CurrentMainWindow, "Failed to retrieve the current needle position. Please ensure the device is connected and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // limit the shift from the default
        if (Math.Abs(currentNeedlePosition.X - AS_AIM3000SeriesOrIEHSeries.Default_X_Position_AIM_4X6_A24) > XY_shiftLimitFromDefaultPosition ||
           Math.Abs(currentNeedlePosition.Y - AS_AIM3000SeriesOrIEHSeries.Default_Y_Position_AIM_4X6_A24) > XY_shiftLimitFromDefaultPosition)
        {
            MessageBox.Show(CurrentMainWindow, "The current needle position is too far from the default A24 position. Please adjust the needle position again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
            if (MessageBox.Show(CurrentMainWindow, $"The current needle Position:" +
                $"\n\n" +
                $"X = {currentNeedlePosition.X}, Y = {currentNeedlePosition.Y}\n\n" +
                $"will be saved as A24 position." +
                $"\n\n" +
                $"Click Yes to confirm.", "A24 Position", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                A24Position.X = currentNeedlePosition.X;
                A24Position.Y = currentNeedlePosition.Y;
                CurrentX_Position_A24_For4X6_AIM = A24Position.X;
                CurrentY_Position_A24_For4X6_AIM = A24Position.Y;
                IsA24PositionSaved = true;
            }
        }
    }

    /// <summary>
    /// Sends the up command on the UI dispatcher. It does nothing when there is no device, and it
    /// shows no error message from the command.
    /// </summary>
    [RelayCommand]
    private async Task NeedleUpAsync()
    {
        if (CurrentDevice != null)
        {
            // InvokeAsync queues the call on the dispatcher, and the await makes callers such as
            // MoveToPositionAsync continue only after the command call returns.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                string? errorMessage;
                return CurrentDevice.SendASUpCommand(out errorMessage);
            });
        }
    }

    /// <summary>
    /// The down height must be set before the down command so the needle stops at
    /// NeedleDownPositionForCalibration. It is restored afterwards so later sampling uses the
    /// normal height. The other three heights are passed through with their current static values.
    /// </summary>
    [RelayCommand]
    private async Task NeedleDownAsync()
    {
        // Get the current needle down position
        int NormalNeedleDownPosition = CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static;
        // Set a general height to avoid being down to the bottom when pinpoint A1
        CurrentAutoSampler?.SetNeedleDownHeight(BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static, NeedleDownPositionForCalibration, BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static, BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static);

        // Without a device no down command is sent, but the height is still swapped and restored.
        if (CurrentDevice != null)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                string? errorMessage;
                return CurrentDevice.SendASDownCommand(out errorMessage);
            });
        }
        // Restore the needle down height to the normal setting after AD command
        BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static = NormalNeedleDownPosition;
        // Sends all four heights again, with the restored value in the second slot.
        CurrentAutoSampler?.SetNeedleDownHeight(BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static, BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static, BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static, BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static);
    }

    /// <summary>
    /// Each jog command uses the step currently selected by the IsMoveStep_* flags at the time it
    /// is invoked.
    /// </summary>
    [RelayCommand]
    private async Task MoveNeedle_X_PlusAsync()
    {
        await MoveNeedleStep(MoveDirection.X_Plus, CurrentMoveStepType);
    }

    /// <summary>
    /// Jogs along X by the selected step, subtracting from X.
    /// </summary>
    [RelayCommand]
    private async Task MoveNeedle_X_MinusAsync()
    {
        await MoveNeedleStep(MoveDirection.X_Minus, CurrentMoveStepType);
    }

    /// <summary>
    /// Jogs along Y by the selected step, adding to Y.
    /// </summary>
    [RelayCommand]
    private async Task MoveNeedle_Y_PlusAsync()
    {
        await MoveNeedleStep(MoveDirection.Y_Plus, CurrentMoveStepType);
    }

    /// <summary>
    /// Jogs along Y by the selected step, subtracting from Y.
    /// </summary>
    [RelayCommand]
    private async Task MoveNeedle_Y_MinusAsync()
    {
        await MoveNeedleStep(MoveDirection.Y_Minus, CurrentMoveStepType);
    }

    /// <summary>
    /// Corner moves always lift first through the default argument. MoveNeedleStep passes false for
    /// the 0.5 and 1 mm steps, so the needle keeps its height for fine moves. With no device the
    /// move is skipped, but the lift call still returns harmlessly.
    /// </summary>
    private async Task MoveToPositionAsync(DataPoint position, bool needsToLiftNeedle = true)
    {
        if (needsToLiftNeedle)
        {
            await NeedleUpAsync();
        }
        var needlePosition = new NeedlePosition(position.X, position.Y, 0); 
        // The move is awaited after NeedleUpAsync completes, so the up command is issued before
        // the XY command.
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            string? errorMessage;
            CurrentDevice?.SendASMoveXYCommand(needlePosition, out errorMessage);
        });
    }

    /// <summary>
    /// Runs the blocking read on a thread-pool task, keeping the UI responsive, and copies X and Y
    /// into a new DataPoint. It returns null when there is no device or the read yields nothing.
    /// </summary>
    private async Task<DataPoint> GetCurrentNeedle_XY_PositionAsync()
    {
        DataPoint? currentNeedlePosition = null;
        if (CurrentDevice != null)
        {
            // Get the current needle position before moving
            DataPoint? position = await Task.Run(() => SendASReadPositionCommandWrapper());
            if (position != null)
            {
                currentNeedlePosition = new DataPoint(position.X, position.Y);
            }
        }
        return currentNeedlePosition;
    }
    /// <summary>
    /// Synchronous read. It returns null if there is no device, if the command returns false, or if
    /// it returns true with no position.
    /// </summary>
    private DataPoint SendASReadPositionCommandWrapper()
    {
        DataPoint? currentPosition = null;
        if (CurrentDevice != null)
        {
            string? errorMessage;
            NeedlePosition? currentNeedlePosition;
            if (CurrentDevice.SendASReadPositionCommand(out errorMessage, out currentNeedlePosition) && currentNeedlePosition != null)
            {
                currentPosition = new DataPoint(currentNeedlePosition.X, currentNeedlePosition.Y);
            }
        }
        return currentPosition;
    }

    /// <summary>
    /// Reads the live position rather than a remembered one, so a jog adds to wherever the needle
    /// actually is. For example, 5 mm X_Minus from (100, 50) targets (95, 50) and lifts first,
    /// while 0.5 mm Y_Plus targets (100, 50.5) without lifting. If the read fails nothing moves and
    /// no message appears. Jogs are not range-checked; only Save applies the shift limit.
    /// </summary>
    private async Task MoveNeedleStep(MoveDirection direction, MoveStep moveStep)
    {
        DataPoint currentNeedlePosition = await GetCurrentNeedle_XY_PositionAsync();
        if (currentNeedlePosition != null)
        {
            // An unrecognised step gives 0, which sends a move to the current position.
            double moveDistance = moveStep switch
            {
                MoveStep.Step_0_5_mm => 0.5,
                MoveStep.Step_1_mm => 1.0,
                MoveStep.Step_5_mm => 5.0,
                _ => 0.0
            };

            // An unrecognised step lifts the needle, the same as the 5 mm step.
            bool needsToLiftNeedle = moveStep switch
            {
                MoveStep.Step_0_5_mm => false,
                MoveStep.Step_1_mm => false,
                MoveStep.Step_5_mm => true,
                _ => true
            };

            // An unrecognised direction keeps the current position as the target.
            DataPoint targetPosition = direction switch
            {
                MoveDirection.X_Plus => new DataPoint(currentNeedlePosition.X + moveDistance, currentNeedlePosition.Y),
                MoveDirection.X_Minus => new DataPoint(currentNeedlePosition.X - moveDistance, currentNeedlePosition.Y),
                MoveDirection.Y_Plus => new DataPoint(currentNeedlePosition.X, currentNeedlePosition.Y + moveDistance),
                MoveDirection.Y_Minus => new DataPoint(currentNeedlePosition.X, currentNeedlePosition.Y - moveDistance),
                _ => currentNeedlePosition
            };
            currentNeedlePosition = targetPosition;

            await MoveToPositionAsync(currentNeedlePosition, needsToLiftNeedle);
        }
    }
}
