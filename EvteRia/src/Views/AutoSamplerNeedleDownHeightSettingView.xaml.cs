/*
 * Shows four autosampler needle-down positions kept as static values on BaseViewModel, lets the
 * user edit them as whole numbers, and writes them back only after a confirmation prompt.
 * ShowAndSetNeedleDownHeight applies the theme, refills the text boxes from the statics and blocks
 * in ShowDialog. OkClicked parses the boxes in a fixed order, stops at the first invalid one, and
 * on Yes assigns all four statics together before closing. Closing is turned into Hide unless the
 * application is exiting, so one instance is reused across calls.
 */
using System.Windows;
using EvteRia.ViewModel;

namespace EvteRia.Views;
/// <summary>
/// Interaction logic for AutoSamplerNeedleDownHeightSettingView.xaml
/// </summary>
public partial class AutoSamplerNeedleDownHeightSettingView : BaseView
{
    /// <summary>
    /// The label defaults are display text only; the boxes are filled from the BaseViewModel
    /// statics, not from these numbers.
    /// </summary>
    public static string MainLabel1 => "It is NOT recommended to change default settings of needle down position.";
    public static string MainLabel2 => "Wrong settings may damage sampling needle. Please proceed with caution!";
    public static string RegularNeedleDownHeightLabel_BuiltInAS => $"2621M Autpsampler Needle Down Position for 3X7/3X8 racks (default {150} mm):";
    public static string IrregularNeedleDownHeightLabel_BuiltInAS => $"2621M Autpsampler Needle Down Position for 3X5/4X6 rack (default {142} mm):";
    public static string RegularNeedleDownHeightLabel_3X8_ExternalAS => $"External Autosampler Needle Down Position for 3X8 racks (default {142} mm):";
    public static string RegularNeedleDownHeightLabel_4X6_ExternalAS => $"External Autosampler Needle Down Position for 4X6 racks (default {134} mm):";
    public static string XY_ShiftFromWashStationTo4X6RackForAIM3300_Label => $"The X,Y shift from Wash Station to 4X6 Rack A1 for 2621M (default {22.41:F2} mm, {10.98:F2} mm):";
    public static string XY_ShiftFromFarSide4X6RackForAIM3300_Label => $"The X,Y shift at 4 X 6 Rack position A24 for 2621M (default {362.64:F2} mm, {214.97:F2} mm):";

    public AutoSamplerNeedleDownHeightSettingView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// SwitchTheme runs here only for an already loaded window whose theme changed, because
    /// OnLoaded applies the theme on first display; CurrentTheme must not be null, since Equals is
    /// called on it.
    /// </summary>
    public void ShowAndSetNeedleDownHeight(string currentTheme)
    {
        bool themeChanged = !CurrentTheme.Equals(currentTheme);
        CurrentTheme = currentTheme;
        if (IsLoaded && themeChanged) SwitchTheme(CurrentTheme);

        // The boxes are refilled on every call, so edits left from an earlier cancelled showing of
        // this hidden window are discarded.
        textBoxRegularDownHeight_BuiltInAS.Text = BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static.ToString();
        textBoxIrregularDownHeight_BuiltInAS.Text = BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static.ToString();
        textBoxRegularDownHeight_3X8_ExternalAS.Text = BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static.ToString();
        textBoxRegularDownHeight_4X6_ExternalAS.Text = BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static.ToString();
        ShowDialog();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SwitchTheme(CurrentTheme);
    }

    private void OkClicked(object sender, RoutedEventArgs e)
    {
        // int.TryParse rejects empty text and decimals such as "150.5"; the first invalid box gets
        // an error and focus, and nothing is saved.
        if (!int.TryParse(textBoxRegularDownHeight_BuiltInAS.Text, out int regularDownHeight))
        {
            MessageBox.Show(this, "Needle Down Position must be a number.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
            textBoxRegularDownHeight_BuiltInAS.Focus();
            return;
        }
        if (!int.TryParse(textBoxIrregularDownHeight_BuiltInAS.Text, out int irregularDownHeight))
        {
            MessageBox.Show(this, "Needle Down Position must be a number.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
            textBoxIrregularDownHeight_BuiltInAS.Focus();
            return;
        }
        if (!int.TryParse(textBoxRegularDownHeight_3X8_ExternalAS.Text, out int regularDownHeightExternalAS_3X8))
        {
            MessageBox.Show(this, "Needle Down Position must be a number.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
            textBoxRegularDownHeight_3X8_ExternalAS.Focus();
            return;
        }
        if (!int.TryParse(textBoxRegularDownHeight_4X6_ExternalAS.Text, out int regularDownHeightExternalAS_4X6))
        {
            MessageBox.Show(this, "Needle Down Position must be a number.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
            textBoxRegularDownHeight_4X6_ExternalAS.Focus();
            return;
        }

        // The prompt defaults to No, and on No the dialog stays open with the edited values.
        if (MessageBox.Show(this, $"The current setting of Needle Down Positions:" + $"\n\n" +
            $"({regularDownHeight} mm., {irregularDownHeight} mm., {regularDownHeightExternalAS_3X8} mm. and {regularDownHeightExternalAS_4X6} mm.)" + $"\n\n" +
            $" will be affected immediately." +
            "\n\nDo you want to proceed?",
            "Confirm to Change", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
        {
            // Assignment happens only after all four boxes parsed, so either every position
            // changes or none does.
            BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X7_3X8_RegularRacks_Static = regularDownHeight;
            BaseViewModel.CurrentNeedleDownPosition_BuiltInAS_For_3X5_4X6_IrregularRacks_Static = irregularDownHeight;
            BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_3X8_RegularRacks_Static = regularDownHeightExternalAS_3X8;
            BaseViewModel.CurrentNeedleDownPosition_ExternalAS_For_4X6_RegularRacks_Static = regularDownHeightExternalAS_4X6;
            // Close goes through OnClosing, which hides the window instead, letting ShowDialog
            // return.
            Close();
        }
    }

    private void CancelClicked(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Cancelling the close and hiding keeps this instance and its controls alive for the next
    /// ShowAndSetNeedleDownHeight call; only an application exit really closes it.
    /// </summary>
    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!IsExitAppClosing)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
