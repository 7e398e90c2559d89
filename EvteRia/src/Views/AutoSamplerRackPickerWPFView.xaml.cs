/*
 * Shows a modal picker that draws the auto-sampler tray as round checkable buttons and returns the
 * position names the user chose. ShowAndPickSamplePosition copies the device's current mat and
 * calls GenerateUI to rebuild the wash-station, standard and sample-rack buttons in the XAML
 * grids. It then blocks in ShowDialog; OK or Cancel records IsConfirmed, and the window normally
 * hides rather than closes, so one instance is reused. Users pick by clicking a button or by
 * dragging a rectangle that is tested against each button's screen bounds, and every button's Tag
 * holds the position name returned. Button sizes derive from the window height and are reapplied
 * on resize.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia.Devices.AS;
using static WelmeTia.Devices.Types;
using WelmeTia.WinFormsUI;
using Syncfusion.Windows.Tools.Controls;

namespace EvteRia.Views;

public partial class AutoSamplerRackPickerWPFView : BaseView
{
    public Thickness ButtonBorderThickness { get; } = new Thickness(2);

    public Thickness ButtonMargin { get; } = new Thickness(5);
    /// <summary>
    /// The wash-station border leaves its right edge at zero and the regular-sample border its top
    /// edge; the standard border has all four sides.
    /// </summary>
    public Thickness WS_GridBorderThickness { get; } = new Thickness(1, 1, 0, 1);

    public Thickness Std_GridBorderThickness { get; } = new Thickness(1, 1, 1, 1);

    public Thickness RegSample_GridBorderThickness { get; } = new Thickness(1, 0, 1, 1);

    public CornerRadius GridBorderCornerRadius { get; } = new CornerRadius(0);
    /// <summary>
    /// Overwritten from tbColor's foreground on each ShowAndPickSamplePosition call, so the white
    /// default holds only until the first call.
    /// </summary>
    public Brush GridBorderBrush { get; set; } = Brushes.White;

    /// <summary>
    /// Every button GenerateUI made, in creation order: wash station, standards, then sample racks
    /// row by row. Drag selection and result collection both walk this order.
    /// </summary>
    public List<ButtonAdv> Buttons { get; } = new();

    /// <summary>
    /// Replaced on each pick by a cast of tbColor.Foreground, which therefore has to be a
    /// SolidColorBrush.
    /// </summary>
    public SolidColorBrush SelectionRectangleColor { get; set; } = Brushes.Black;


    /// <summary>
    /// The view model set here is read back through DataContext by ShowAndPickSamplePosition and
    /// OnButtonClicked.
    /// </summary>
    public AutoSamplerRackPickerWPFView(AutoSamplerRackPickerWPFViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// The 3x5 oversize button is the base button width scaled by 7/3. With a 720-high window the
    /// base is 40, giving 40 / 3 * 7 ≈ 93.3.
    /// </summary>
    public double Button_3_5_Width
    {
        get => Button_3_7_Width / 3 * 7;
    }

    public double Button_3_5_Height
    {
        get => Button_3_7_Height / 3 * 7;
    }

    /// <summary>
    /// 4x6 oversize buttons scale the base by 6/3, so they are twice the base: 80 when the base is
    /// 40.
    /// </summary>
    public double Button_4_6_Width
    {
        get => Button_3_7_Width / 3 * 6;
    }

    public double Button_4_6_Height
    {
        get => Button_3_7_Height / 3 * 6;
    }

    /// <summary>
    /// Regular 3x8 racks reuse the base size unchanged.
    /// </summary>
    public double Button_3_8_Width
    {
        get => Button_3_7_Width;
    }

    public double Button_3_8_Height
    {
        get => Button_3_7_Height;
    }

    /// <summary>
    /// The base size is the larger of ActualHeight and Height, divided by
    /// Button_ViewHeight_Width_Ratio. ActualHeight is 0 before layout, so Height is used then; a
    /// 720-high window gives 720 / 18 = 40.
    /// </summary>
    public double Button_3_7_Width
    {
        get => (ActualHeight > 0 && ActualHeight > Height ? ActualHeight : Height) / Button_ViewHeight_Width_Ratio;
    }

    /// <summary>
    /// Height equals width, so the buttons render as circles once their corner radius is half the
    /// width.
    /// </summary>
    public double Button_3_7_Height
    {
        get => Button_3_7_Width;
    }

    public static double Button_ViewHeight_Width_Ratio
    {
        get => 18;
    }

    /// <summary>
    /// This is the fraction of a button that counts toward drag selection. At 0.5, CheckIfSelected
    /// reduces to the button's centre lying strictly inside the dragged rectangle.
    /// </summary>
    public static double SelectRangeRatio
    {
        get => 0.5;
    }

    public bool IsUsingIEH_AS { get; private set; }
    /// <summary>
    /// Only OkClicked sets this, and each pick resets it, so closing the window any other way
    /// reports a cancel.
    /// </summary>
    private bool IsConfirmed { get; set; }
    private bool AllowMultipleSelecting { get; set; }

    /// <summary>
    /// This is the picker's own copy of the device mat; outMatSettings receives a separate clone
    /// rather than this object.
    /// </summary>
    private Mat CurrentMatSettings { get; set; }

    /// <summary>
    /// True only when the mat has at least two sample racks and the first has the 3x5 oversize rack
    /// type; with a single rack it is false.
    /// </summary>
    private bool IsUsing_3_X_5_OverSizedRack =>
        CurrentMatSettings is
        {
            SampleRacks: [_, _, ..]
        } && CurrentMatSettings.SampleRacks[0] is
        {
            RackType: Rack.AutoSamplerRackType.Syrelor_3_By_5_OverSize_3X
        };

    private bool IsUsing_4_X_6_OverSizedRack =>
        CurrentMatSettings is
        {
            SampleRacks: [_, _, ..]
        } && CurrentMatSettings.SampleRacks[0] is
        {
            RackType: Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X
        };

    /// <summary>
    /// Set per call; when true, a single-select click also sends a move command for the chosen
    /// position.
    /// </summary>
    private bool IsCalledByASMoveCommand { get; set; }

    private static string NonMovingTitle => "Select Sample Position";
    private static string MovingTitle => "Move Needle to Sample Position";

    /// <summary>
    /// Returns true only when OK was pressed. pickedSamplePositions holds the Tag strings of
    /// checked buttons in Buttons order, and isSelectedAny is false when that list is empty, which
    /// can happen even on OK. Without a current mat on the device it returns false at once and
    /// shows nothing.
    /// </summary>
    public bool ShowAndPickSamplePosition(string currentTheme, bool isCalledByASMoveCommand,
        out List<string> pickedSamplePositions, out string extraInformation,
        out Mat outMatSettings, out bool isSelectedAny,
        AutoSamplerSelectedStatus preSelectedStatus = null, bool allowMultipleSelecting = false)
    {
        IsConfirmed = false;
        pickedSamplePositions = new List<string>();
        extraInformation = string.Empty;
        outMatSettings = null;
        isSelectedAny = true;
        IsCalledByASMoveCommand = isCalledByASMoveCommand;
        Title = isCalledByASMoveCommand ? MovingTitle : NonMovingTitle;

        var viewModel = DataContext as AutoSamplerRackPickerWPFViewModel;

        var currentDevice = viewModel?.CurrentDevice;
        var mat = viewModel?.CurrentDevice?.AutoSamplerDevice?.CurrentMat;
        if (mat is null)
            return false;

        AllowMultipleSelecting = allowMultipleSelecting;
        // The cached settings are replaced only when the device mat no longer equals them, so
        // repeated calls with an unchanged mat keep the same cached object.
        if (!mat.Equals(CurrentMatSettings)) CurrentMatSettings = (Mat)mat.Clone();

        IsUsingIEH_AS = currentDevice?.AutoSamplerDevice?.IsIEH_AutoSampler ?? false;
        CurrentMatSettings ??= Mat.Create(IsUsingIEH_AS);
        outMatSettings = (Mat)CurrentMatSettings.Clone();

        // Buttons must exist before theme colours and sizes are pushed and before ShowDialog runs.
        GenerateUI(preSelectedStatus);

        // The theme is applied here only if the window has loaded; otherwise OnLoaded applies the
        // stored CurrentTheme on first show.
        var themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        if (IsLoaded & themeChanged) SwitchTheme(CurrentTheme);

        // The selection box and the grid borders take the text colour of tbColor, read after any
        // theme switch.
        SelectionRectangleColor = (SolidColorBrush)tbColor.Foreground;
        GridBorderBrush = tbColor.Foreground;

        // Raises change notifications so the bound sizes, colours and thicknesses are re-read for
        // this call.
        RefreshVariables();

        // Blocks until OkClicked, CancelClicked or the window's close button hides the window.
        ShowDialog();

        // On a 4x6 oversize rack the first button adds its combined slash-separated tag as one
        // string.
        if (IsConfirmed)
            foreach (var buttonAdv in Buttons.Where(buttonAdv => buttonAdv.IsChecked))
                if (buttonAdv.Tag is string positionName)
                    pickedSamplePositions.Add(positionName);

        if (pickedSamplePositions.Count == 0) isSelectedAny = false;

        return IsConfirmed;
    }

    private void RefreshVariables()
    {
        OnPropertyChanged(nameof(Button_3_7_Width));
        OnPropertyChanged(nameof(Button_3_7_Height));
        OnPropertyChanged(nameof(Button_3_8_Width));
        OnPropertyChanged(nameof(Button_3_8_Height));
        OnPropertyChanged(nameof(Button_3_5_Width));
        OnPropertyChanged(nameof(Button_3_5_Height));
        OnPropertyChanged(nameof(SelectionRectangleColor));
        OnPropertyChanged(nameof(GridBorderBrush));
        OnPropertyChanged(nameof(WS_GridBorderThickness));
        OnPropertyChanged(nameof(Std_GridBorderThickness));
        OnPropertyChanged(nameof(RegSample_GridBorderThickness));
    }

    /// <summary>
    /// Rebuilds every button from CurrentMatSettings. If any wash-station, standard or sample list
    /// is empty or holds a null, it returns before touching anything, leaving the previous buttons
    /// and their checked states in place.
    /// </summary>
    private void GenerateUI(AutoSamplerSelectedStatus preSelectedStatus)
    {
        if (CurrentMatSettings == null
            || CurrentMatSettings.SampleRacks.Count < 1
            || CurrentMatSettings.SampleRacks.Exists(a => a == null)
            || CurrentMatSettings.WashStations.Count < 1
            || CurrentMatSettings.WashStations.Exists(a => a == null)
            || CurrentMatSettings.StandardRacks.Count < 1
            || CurrentMatSettings.StandardRacks.Exists(a => a == null))
            return;

        // Handlers are detached before disposal so discarded buttons cannot raise OnButtonClicked;
        // Buttons is then emptied so it lists only the new set.
        foreach (var buttonAdv in Buttons)
        {
            buttonAdv.Click -= OnButtonClicked;
            buttonAdv.DisposeIfDisposable();
        }

        Buttons.Clear();
        foreach (var uiElement in gridWS.Children)
            ((UIElement)uiElement).DisposeIfDisposable();
        gridWS.Children.Clear();

        // ws
        if (!IsUsing_4_X_6_OverSizedRack)
        {
            // ws row 1
            {
                // The wash station is position (0, 0). The 4x6 oversize layout gets no separate
                // button, because its first sample button carries this name instead.
                string positionPartNumber_SampleTray = SamplePosition.GeneratePositionString(0, 0);
                var wsButtonAdv = GenerateButtonAdv(
                    Button_3_7_Width,
                    Button_3_7_Height,
                    positionPartNumber_SampleTray,
                    positionPartNumber_SampleTray,
                    false,
                    ButtonMargin);
                gridWS.Children.Add(wsButtonAdv);
                Buttons.Add(wsButtonAdv);
            }
        }

        // standards
        foreach (var uiElement in gridStandards.Children)
            ((UIElement)uiElement).DisposeIfDisposable();

        gridStandards.Children.Clear();
        gridStandards.ColumnDefinitions.Clear();
        // Standards sit in one horizontal row inside this panel, which is attached to the grid
        // only when standards are shown.
        var stackPanelForRack4 = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal
        };
        // No standard buttons are made for IEH auto-samplers or for the 4x6 oversize layout.
        if (!IsUsingIEH_AS && !IsUsing_4_X_6_OverSizedRack)
        {
            gridStandards.Children.Add(stackPanelForRack4);
            {
                var standard = CurrentMatSettings.StandardRacks;
                // Only the first standard rack is drawn. Its positions run from (0, 1) to (0,
                // TotalWays), so a rack with 4 ways gives four buttons.
                if (standard is [{ } std, ..] && standard.Count > 0)
                    for (int j = 0; j < std.TotalWays; j++)
                    {
                        string positionPartNumber_SampleTray = SamplePosition.GeneratePositionString(0, j + 1);
                        var buttonAdv = GenerateButtonAdv(Button_3_7_Width,
                            Button_3_7_Height,
                            positionPartNumber_SampleTray, positionPartNumber_SampleTray, false, ButtonMargin);
                        stackPanelForRack4.Children.Add(buttonAdv);
                        Buttons.Add(buttonAdv);
                    }
            }
        }

        // samples
        foreach (var uiElement in gridSample1.Children)
            ((UIElement)uiElement).DisposeIfDisposable();
        // Each sample grid is emptied, row definitions included, because AddASampleRack appends
        // new rows.
        gridSample1.Children.Clear();
        gridSample1.RowDefinitions.Clear();

        foreach (var uiElement in gridSample2.Children)
            ((UIElement)uiElement).DisposeIfDisposable();
        gridSample2.Children.Clear();
        gridSample2.RowDefinitions.Clear();

        foreach (var uiElement in gridSample3.Children)
            ((UIElement)uiElement).DisposeIfDisposable();
        gridSample3.Children.Clear();
        gridSample3.RowDefinitions.Clear();

        if (IsUsing_3_X_5_OverSizedRack)
        {
            // Oversize layouts give row 1 all 9 stars and collapse rows 2 and 3; only gridSample1
            // is filled.
            gridContainer.RowDefinitions[1].Height = new GridLength(9, GridUnitType.Star);
            gridContainer.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
            gridContainer.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
            // The rack object must also be the matching oversize class; otherwise no sample
            // buttons are made, even though the rows are resized.
            if (CurrentMatSettings.SampleRacks is [{ } sampleRack, ..] && CurrentMatSettings.SampleRacks.Count > 0 &&
                sampleRack is Rack_Syrelor_3_By_5_Oversize_3X rack_syrelor_3_by_5_oversize_3X)
            {
                var targetGrid = gridSample1;

                const int sampleOneBasedRackIndex = 1;

                AddASampleRack(rack_syrelor_3_by_5_oversize_3X.Rows, rack_syrelor_3_by_5_oversize_3X.Columns,
                    sampleOneBasedRackIndex, targetGrid, Button_3_5_Width, Button_3_5_Height, false);
            }
        }
        else if (IsUsing_4_X_6_OverSizedRack)
        {
            gridContainer.RowDefinitions[1].Height = new GridLength(9, GridUnitType.Star);
            gridContainer.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
            gridContainer.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
            if (CurrentMatSettings.SampleRacks is [{ } sampleRack, ..] && CurrentMatSettings.SampleRacks.Count > 0 &&
                sampleRack is Rack_Syrelor_4_By_6_Oversize_3X rack_syrelor_4_by_6_oversize_3X)
            {
                var targetGrid = gridSample1;

                const int sampleOneBasedRackIndex = 1;

                // Only this call passes true, which makes the first button double as the wash
                // station.
                AddASampleRack(rack_syrelor_4_by_6_oversize_3X.Rows, rack_syrelor_4_by_6_oversize_3X.Columns,
                    sampleOneBasedRackIndex, targetGrid, Button_4_6_Width, Button_4_6_Height, true);
            }
        }
        else
        {
            // The regular layout has three equal rows and puts one rack in each sample grid.
            gridContainer.RowDefinitions[1].Height = new GridLength(3, GridUnitType.Star);
            gridContainer.RowDefinitions[2].Height = new GridLength(3, GridUnitType.Star);
            gridContainer.RowDefinitions[3].Height = new GridLength(3, GridUnitType.Star);
            // This needs at least three non-null racks, with the first not of the 3x5 oversize
            // class; otherwise no sample buttons are added.
            if (CurrentMatSettings.SampleRacks is not null && CurrentMatSettings.SampleRacks.Count > 2 &&
                CurrentMatSettings.SampleRacks[0] != null && CurrentMatSettings.SampleRacks[1] != null &&
                CurrentMatSettings.SampleRacks[2] != null
                && CurrentMatSettings.SampleRacks[0] is not Rack_Syrelor_3_By_5_Oversize_3X)
            {
                const int sampleOneBasedRackIndex = 1;
                // 3x7 racks take the 3x7 size and any other rack the 3x8 size. Button_3_8_Width
                // returns Button_3_7_Width, so both choices give the same value.
                var sampleButtonWidth = CurrentMatSettings.SampleRacks[sampleOneBasedRackIndex - 1] is Rack_Original_3_By_7
                    ? Button_3_7_Width
                    : Button_3_8_Width;
                var sampleButtonHeight = CurrentMatSettings.SampleRacks[sampleOneBasedRackIndex - 1] is Rack_Original_3_By_7
                    ? Button_3_7_Height
                    : Button_3_8_Height;
                AddASampleRack(
                    CurrentMatSettings.SampleRacks[sampleOneBasedRackIndex - 1].Rows,
                    CurrentMatSettings.SampleRacks[sampleOneBasedRackIndex - 1].Columns,
                    sampleOneBasedRackIndex, gridSample1, sampleButtonWidth, sampleButtonHeight, false);

                // Racks 2 and 3 follow the same sizing rule and go to gridSample2 and gridSample3.
                const int sampleTwoBasedRackIndex = 2;
                sampleButtonWidth = CurrentMatSettings.SampleRacks[sampleTwoBasedRackIndex - 1] is Rack_Original_3_By_7
                        ? Button_3_7_Width
                        : Button_3_8_Width;
                sampleButtonHeight = CurrentMatSettings.SampleRacks[sampleTwoBasedRackIndex - 1] is Rack_Original_3_By_7
                        ? Button_3_7_Height
                        : Button_3_8_Height;
                AddASampleRack(
                    CurrentMatSettings.SampleRacks[sampleTwoBasedRackIndex - 1].Rows,
                    CurrentMatSettings.SampleRacks[sampleTwoBasedRackIndex - 1].Columns,
                    sampleTwoBasedRackIndex, gridSample2, sampleButtonWidth, sampleButtonHeight, false);

                const int sampleThreeBasedRackIndex = 3;
                sampleButtonWidth = CurrentMatSettings.SampleRacks[sampleThreeBasedRackIndex - 1] is Rack_Original_3_By_7
                    ? Button_3_7_Width
                    : Button_3_8_Width;
                sampleButtonHeight = CurrentMatSettings.SampleRacks[sampleThreeBasedRackIndex - 1] is Rack_Original_3_By_7
                    ? Button_3_7_Height
                    : Button_3_8_Height;
                AddASampleRack(
                    CurrentMatSettings.SampleRacks[sampleThreeBasedRackIndex - 1].Rows,
                    CurrentMatSettings.SampleRacks[sampleThreeBasedRackIndex - 1].Columns,
                    sampleThreeBasedRackIndex, gridSample3, sampleButtonWidth, sampleButtonHeight, false);
            }
        }

        // Only the one position whose tag holds the name is pre-checked; the 4x6 first position
        // matches either of its names. If nothing matches, nothing is checked.
        if (preSelectedStatus != null)
        {
            var preSelectedPositionString = preSelectedStatus.PositionString;
            
            var targetButtonToSelect = Buttons.FirstOrDefault(a => a.Tag is string tag && tag.Split('/').Contains(preSelectedPositionString));
            if (targetButtonToSelect != null)
                targetButtonToSelect.IsChecked = true;
        }
    }

    /// <summary>
    /// Adds maxRows rows to targetGrid, each a centred horizontal panel of maxCols buttons.
    /// Positions are numbered row by row from 1 within the rack: with 6 columns, row 1 column 2
    /// gives 1 * 6 + 2 + 1 = 9.
    /// </summary>
    private void AddASampleRack(int maxRows, int maxCols, int sampleOneBasedRackIndex, Grid targetGrid,
        double buttonWidth, double buttonHeight, bool isOverSized4X6Rack)
    {
        for (int i = 0; i < maxRows; i++)
        {
            targetGrid.RowDefinitions.Add(new RowDefinition());
            StackPanel stackPanelSample = new StackPanel
                                          {
                                              VerticalAlignment = VerticalAlignment.Center,
                                              HorizontalAlignment = HorizontalAlignment.Center,
                                              Orientation = Orientation.Horizontal
                                          };
            Grid.SetRow(stackPanelSample, i);
            targetGrid.Children.Add(stackPanelSample);

            for (int j = 0; j < maxCols; j++)
            {
                string positionName = SamplePosition.GeneratePositionString(sampleOneBasedRackIndex, i * maxCols + j + 1);
                string label = positionName;
                // On the 4x6 oversize rack the first button's tag becomes the sample name, a
                // slash, then the wash-station name, so either name matches. Its label shows the
                // wash-station name.
                if (isOverSized4X6Rack && i == 0 && j == 0)
                {
                    positionName += "/" + SamplePosition.GeneratePositionString(0, 0);
                    label = SamplePosition.GeneratePositionString(0, 0);
                }

                var sampleRackButtonAdv = GenerateButtonAdv(
                    buttonWidth,
                    buttonHeight,
                    label,
                    positionName,
                    false,
                    ButtonMargin);

                stackPanelSample.Children.Add(sampleRackButtonAdv);
                Buttons.Add(sampleRackButtonAdv);
            }
        }
    }

    /// <summary>
    /// Builds a checkable, non-focusable, transparent button. Tag holds the position name that
    /// ShowAndPickSamplePosition returns and Label the text shown; a corner radius of half the
    /// width draws a circle when width and height match.
    /// </summary>
    private ButtonAdv GenerateButtonAdv(
        double width,
        double height,
        string label,
        string tagForPositionName,
        bool selectedStatus,
        Thickness margin)
    {
        ButtonAdv buttonAdv = new ButtonAdv
        {
            Margin = margin,
            Tag = tagForPositionName,
            Width = width,
            Height = height,
            Label = label,
            IconHeight = 0,
            IconWidth = 0,
            FontSize = GeneralFontSize,
            Focusable = false,
            BorderThickness = ButtonBorderThickness,
            IsCheckable = true,
            Background = Brushes.Transparent,
            IsChecked = selectedStatus,
            Visibility = Visibility.Visible,
            CornerRadius = new CornerRadius(width / 2)
        };
        // GenerateUI removes this handler before disposing the button.
        buttonAdv.Click += OnButtonClicked;

        return buttonAdv;
    }

    /// <summary>
    /// Runs after the toggle. In single-select mode, a button that is now checked unchecks all
    /// others, while unchecking a button does nothing more. For a move-command pick, the checked
    /// position is sent to the device on a worker thread so the UI keeps responding, and the loop
    /// stops after the first send. Multiple-select mode leaves the other buttons alone and sends no
    /// move.
    /// </summary>
    private async void OnButtonClicked(object sender, RoutedEventArgs e)
    {
        if (!AllowMultipleSelecting && sender is ButtonAdv { IsChecked: true } selectedButtonAdv)
        {
            foreach (var buttonAdv in Buttons)
                if (selectedButtonAdv != buttonAdv)
                    buttonAdv.IsChecked = false;

            if (IsCalledByASMoveCommand)
                foreach (var buttonAdv in Buttons)
                    if (buttonAdv.IsChecked)
                        if (buttonAdv.Tag is string tag)
                            if (DataContext is AutoSamplerRackPickerWPFViewModel viewModel)
                            {
                                await Task.Run(() =>
                                {
                                    SamplePosition samplePositionByPositionName = SamplePosition.GetSamplePositionByPositionName(tag);
                                    viewModel.InvokeProcessAutoSamplerTestCommand(
                                        CommandTypeOf26002700.AS_MoveCommand, samplePositionByPositionName,
                                        out string _);
                                });

                                break;
                            }
        }
    }


    /// <summary>
    /// IsConfirmed is set before Close, so ShowAndPickSamplePosition reads it when it resumes after
    /// ShowDialog.
    /// </summary>
    private void OkClicked(object sender, RoutedEventArgs e)
    {
        IsConfirmed = true;
        Close();
    }

    private void CancelClicked(object sender, RoutedEventArgs e)
    {
        IsConfirmed = false;
        Close();
    }

    /// <summary>
    /// Unless the application is exiting, closing is cancelled and the window hidden, so the same
    /// instance survives for the next ShowAndPickSamplePosition call.
    /// </summary>
    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }

    /// <summary>
    /// Applies a theme stored before the first show, which ShowAndPickSamplePosition skipped
    /// because the window had not loaded.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e) => SwitchTheme(CurrentTheme);

    /// <summary>
    /// Recomputes every button's size from the new window height. Wash-station and standard buttons
    /// are recognised by their label and keep the base size; the rest take the size of the active
    /// rack layout.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        foreach (var buttonAdv in Buttons)
        {
            if (SamplePosition.IsWashStationPosName(buttonAdv.Label) || SamplePosition.IsStandardPosName(buttonAdv.Label))
            {
                buttonAdv.Width = Button_3_7_Width;
                buttonAdv.Height = Button_3_7_Height;
                buttonAdv.CornerRadius = new CornerRadius(Button_3_7_Width / 2);
            }
            else if (IsUsing_3_X_5_OverSizedRack)
            {
                buttonAdv.Width = Button_3_5_Width;
                buttonAdv.Height = Button_3_5_Height;
                buttonAdv.CornerRadius = new CornerRadius(Button_3_5_Width / 2);
            }
            else if (IsUsing_4_X_6_OverSizedRack)
            {
                buttonAdv.Width = Button_4_6_Width;
                buttonAdv.Height = Button_4_6_Height;
                buttonAdv.CornerRadius = new CornerRadius(Button_4_6_Width / 2);
            }
            else
            {
                buttonAdv.Width = Button_3_7_Width;
                buttonAdv.Height = Button_3_7_Height;
                buttonAdv.CornerRadius = new CornerRadius(Button_3_7_Width / 2);
            }
        }
    }


    /// <summary>
    /// Drag state is set on mouse down and cleared on mouse up; mouseDownPos is in theGrid
    /// coordinates.
    /// </summary>
    private bool mouseDown;
    private Point mouseDownPos;


    /// <summary>
    /// Starts a zero-size drag rectangle at the press point. Capturing the mouse keeps move and up
    /// events coming to theGrid even when the pointer leaves it.
    /// </summary>
    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
        mouseDown = true;
        mouseDownPos = e.GetPosition(theGrid);

        theGrid.CaptureMouse();

        Canvas.SetLeft(selectionBox, mouseDownPos.X);
        Canvas.SetTop(selectionBox, mouseDownPos.Y);
        selectionBox.Width = 0;
        selectionBox.Height = 0;

        // Make the drag rectangle visible.
        selectionBox.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Ends the drag and checks the buttons that fall inside the rectangle. Both corners are
    /// converted to screen coordinates to match CheckIfButtonSelected, then ordered into top-left
    /// and bottom-right whatever the drag direction.
    /// </summary>
    private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
    {
        mouseDown = false;

        // Release the mouse capture and stop tracking it.
        theGrid.ReleaseMouseCapture();

        // Hide the drag selectionBox.
        selectionBox.Visibility = Visibility.Hidden;

        Point p3 = e.GetPosition(theGrid);
        Point p4 = rectCanvas.PointToScreen(p3);
        Point p5 = rectCanvas.PointToScreen(mouseDownPos);
        Point selectRangeTopLeft = new Point(p4.X < p5.X ? p4.X : p5.X, p4.Y < p5.Y ? p4.Y : p5.Y);
        Point selectRangeBottomRight = new Point(p4.X < p5.X ? p5.X : p4.X, p4.Y < p5.Y ? p5.Y : p4.Y);

        // Every button is unchecked first, so a drag replaces earlier picks. In single-select
        // mode, isMet lets only the first hit in Buttons order be checked, and later hits stay
        // unchecked.
        bool isMet = false;
        foreach (ButtonAdv buttonAdv in Buttons)
        {
            buttonAdv.IsChecked = false;
            if (!CheckIfButtonSelected(selectRangeTopLeft, selectRangeBottomRight, buttonAdv)) continue;

            if (!isMet)
                buttonAdv.IsChecked = true;

            if (!AllowMultipleSelecting) isMet = true;
        }
    }

    /// <summary>
    /// Only while dragging, resizes the rectangle from the press point toward the pointer. The left
    /// or top edge moves when the drag goes left or up, so width and height stay non-negative.
    /// </summary>
    private void Grid_MouseMove(object sender, MouseEventArgs e)
    {
        if (!mouseDown) return;
        Point mousePos = e.GetPosition(theGrid);

        if (mouseDownPos.X < mousePos.X)
        {
            Canvas.SetLeft(selectionBox, mouseDownPos.X);
            selectionBox.Width = mousePos.X - mouseDownPos.X;
        }
        else
        {
            Canvas.SetLeft(selectionBox, mousePos.X);
            selectionBox.Width = mouseDownPos.X - mousePos.X;
        }

        if (mouseDownPos.Y < mousePos.Y)
        {
            Canvas.SetTop(selectionBox, mouseDownPos.Y);
            selectionBox.Height = mousePos.Y - mouseDownPos.Y;
        }
        else
        {
            Canvas.SetTop(selectionBox, mousePos.Y);
            selectionBox.Height = mouseDownPos.Y - mousePos.Y;
        }
    }

    /// <summary>
    /// Tests a button by the screen positions of its corners, taken from PointToScreen; a null
    /// button is never selected.
    /// </summary>
    private static bool CheckIfButtonSelected(Point selectRangeTopLeft, Point selectRangeBottomRight,
        ButtonAdv buttonAdv)
    {
        if (buttonAdv == null) return false;

        var controlRangeTopLeft = buttonAdv.PointToScreen(new Point(0, 0));
        var controlRangeBottomRight =
            buttonAdv.PointToScreen(new Point(buttonAdv.ActualWidth, buttonAdv.ActualHeight));
        return CheckIfSelected(selectRangeTopLeft, selectRangeBottomRight, controlRangeTopLeft,
            controlRangeBottomRight, SelectRangeRatio);
    }

    /// <summary>
    /// Shrinks the button's box from each side by (1 - rangeRatio) of its size and requires the
    /// result to lie strictly inside the selection on both axes. At 0.5 the shrunk edges meet at
    /// the centre: a button spanning 0 to 40 is selected by a range of 10 to 30, since 0 + 20 &gt;
    /// 10 and 40 - 20 &lt; 30.
    /// </summary>
    private static bool CheckIfSelected(Point selectRangeTopLeft, Point selectRangeBottomRight,
        Point controlRangeTopLeft, Point controlRangeBottomRight, double rangeRatio)
    {
        double deltaX = controlRangeBottomRight.X - controlRangeTopLeft.X;
        double deltaY = controlRangeBottomRight.Y - controlRangeTopLeft.Y;
        return controlRangeTopLeft.X + (1.0 - rangeRatio) * deltaX > selectRangeTopLeft.X
               && controlRangeTopLeft.Y + (1.0 - rangeRatio) * deltaY > selectRangeTopLeft.Y
               && controlRangeBottomRight.X - (1.0 - rangeRatio) * deltaX < selectRangeBottomRight.X
               && controlRangeBottomRight.Y - (1.0 - rangeRatio) * deltaY < selectRangeBottomRight.Y;
    }
}
