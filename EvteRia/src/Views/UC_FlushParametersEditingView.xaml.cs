/*
 * Hosts the editing view for a flush settings object and exposes three dependency properties that
 * bind two-way by default. Assigning a new settings object fires a change callback, which calls
 * SafeRefresh. SafeRefresh runs RefreshUI synchronously on the control's dispatcher thread.
 * RefreshUI then passes each of the three property names to OnPropertyChanged, but only while the
 * settings are not null.
 */
using System.Windows;

using Syncfusion.UI.Xaml.Grid;

using WelmeTia.Devices.EvteRia;


namespace EvteRia.Views;

/// <summary>
/// Interaction logic for UC_FlushParametrsEditingView.xaml
/// </summary>
public partial class UC_FlushParametersEditingView : BaseUserControl
{
    public UC_FlushParametersEditingView()
    {
        InitializeComponent();
    }

    #region Dependency Properties
    public OldQC_SystemFlushSettings CurrentFlushParameters
    {
        get { return (OldQC_SystemFlushSettings)GetValue(CurrentFlushParametersProperty); }
        set { SetValue(CurrentFlushParametersProperty, value); }
    }
    public static readonly DependencyProperty CurrentContentHeightProperty =
        DependencyProperty.Register("CurrentContentHeight", typeof(double?), typeof(UC_FlushParametersEditingView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Registering the change callback here is what ties assignment of new settings to a UI
    /// refresh.
    /// </summary>
    public static readonly DependencyProperty CurrentFlushParametersProperty =
        DependencyProperty.Register("CurrentFlushParameters", typeof(OldQC_SystemFlushSettings), typeof(UC_FlushParametersEditingView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentCurrentFlushParametersPropertyChanged));

    /// <summary>
    /// Defaults to false, so editing stays off until a binding or caller sets it.
    /// </summary>
    public static readonly DependencyProperty CanBeEditedProperty =
        DependencyProperty.Register("CanBeEdited", typeof(bool), typeof(UC_FlushParametersEditingView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public bool CanBeEdited
    {
        get { return (bool)GetValue(CanBeEditedProperty); }
        set { SetValue(CanBeEditedProperty, value); }
    }

    public double? CurrentContentHeight
    {
        get { return (double?)GetValue(CurrentContentHeightProperty); }
        set { SetValue(CurrentContentHeightProperty, value); }
    }
    #endregion

    #region Dependency Props Events
    /// <summary>
    /// The callback is static, so the control is recovered from d. Assigning null fails the type
    /// test, so no refresh runs and the old bindings keep their last values.
    /// </summary>
    private static void OnCurrentCurrentFlushParametersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is UC_FlushParametersEditingView view && e.NewValue is OldQC_SystemFlushSettings)
        {
            view?.SafeRefresh();
        }
    }
    #endregion

    #region Public Methods
    // 논리적인 일관성을 유지하기 위해서 SafeRefresh 처럼 Public으로 만듭니다. 
    public void SafeRefresh() => Dispatcher.Invoke(() => RefreshUI());
    #endregion

    #region Private Methods
    /// <summary>
    /// Invoked through Dispatcher.Invoke, so it is safe to trigger from a non-UI thread. A null
    /// settings object makes it a no-op.
    /// </summary>
    private void RefreshUI()
    {
        if (CurrentFlushParameters is not null)
        {
            NotifyAllPropertesChanged();
        }
    }
    /// <summary>
    /// Notifies all three properties together, so bindings on height and editability re-read
    /// alongside the settings.
    /// </summary>
    private void NotifyAllPropertesChanged()
    {
        OnPropertyChanged(nameof(CurrentFlushParameters));
        OnPropertyChanged(nameof(CanBeEdited));
        OnPropertyChanged(nameof(CurrentContentHeight));
    }

    #endregion
}
