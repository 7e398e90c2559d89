/*
 * Shows and edits the per-sample-type ETF/ETFX file settings of an EPA method. The method, an
 * editable flag and a content height arrive through inheritable dependency properties. A change of
 * method triggers SafeRefresh, which runs on the dispatcher thread and raises change notices for
 * the bound properties. The settings and file-list properties are read through the current method,
 * so they stay null or empty until a method is set.
 */
using System.Collections.ObjectModel;
using System.Windows;
using WelmeTia.Devices.EvteRia;
using EvteRia.ViewModel;

namespace EvteRia.Views;

/// <summary>
/// Interaction logic for UC_ETF_ETFX_Settings_EditorView.xaml.cs
/// </summary>
public partial class UC_ETF_ETFX_Settings_EditorView : BaseUserControl
{
    public UC_ETF_ETFX_Settings_EditorView()
    {
        InitializeComponent();
    }
    #region Dependency Property

    /// <summary>
    /// With Inherits, an ancestor element can supply the height; the value is null until it is set.
    /// </summary>
    public static readonly DependencyProperty CurrentContentHeightProperty =
        DependencyProperty.Register(nameof(CurrentContentHeight), typeof(double?), typeof(UC_ETF_ETFX_Settings_EditorView),
                                    new FrameworkPropertyMetadata(null,
                                    FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// A change of this value calls OnCurrentEPA_MethodPropertyChanged, which refreshes the derived
    /// properties.
    /// </summary>
    public static readonly DependencyProperty CurrentEPA_MethodProperty =
        DependencyProperty.Register(nameof(CurrentEPA_Method), typeof(EPA_Method), typeof(UC_ETF_ETFX_Settings_EditorView),
                                    new FrameworkPropertyMetadata(null,
                                    FrameworkPropertyMetadataOptions.Inherits,
                                    OnCurrentEPA_MethodPropertyChanged));

    /// <summary>
    /// A setting that to decide whether the ETF/ETFX of samples and flush can be edited.
    /// </summary>
    public static readonly DependencyProperty CanBeEditedProperty =
        DependencyProperty.Register(nameof(CanBeEdited), typeof(bool), typeof(UC_ETF_ETFX_Settings_EditorView),
                                    new FrameworkPropertyMetadata(false,
                                    FrameworkPropertyMetadataOptions.Inherits));

    #endregion Dependency Property

    #region Property

    public bool CanBeEdited
    {
        get => (bool)GetValue(CanBeEditedProperty);
        set => SetValue(CanBeEditedProperty, value);
    }

    public EPA_Method? CurrentEPA_Method
    {
        get => (EPA_Method)GetValue(CurrentEPA_MethodProperty);
        set => SetValue(CurrentEPA_MethodProperty, value);
    }
    /// <summary>
    /// Refreshes only when the new value is an EPA_Method; setting the property to null raises no
    /// notifications.
    /// </summary>
    private static void OnCurrentEPA_MethodPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UC_ETF_ETFX_Settings_EditorView editor)
            return;

        if (e.NewValue is EPA_Method)
        {
            editor?.SafeRefresh();
        }
    }

    /// <summary>
    /// Reads and writes the settings held by the current method. A write is ignored when no method
    /// is set; otherwise the settings are replaced and the bound properties are refreshed.
    /// </summary>
    public SampleType_ETF_ETFX_Settings? CurrentSampleType_ETF_ETFX_Settings
    {
        get
        {
            return CurrentEPA_Method?.ETF_ETFX_File_Settings_ForSampleTypes;
        }
        set
        {
            if (CurrentEPA_Method is not null)
            {
                CurrentEPA_Method.ETF_ETFX_File_Settings_ForSampleTypes = value;
                SafeRefresh();
            }
        }
    }

    /// <summary>
    /// Returns a new copy of the file names on every read. It returns an empty collection when
    /// there are no settings or no file list.
    /// </summary>
    public ObservableCollection<string>? CurrentETF_ETFX_Filename_List
    {
        get
        {
            if (CurrentSampleType_ETF_ETFX_Settings is not null &&
                CurrentSampleType_ETF_ETFX_Settings.ETF_ETFX_FileList is not null)
            {
                ObservableCollection<string> fileList = new();
                foreach (var file in CurrentSampleType_ETF_ETFX_Settings.ETF_ETFX_FileList)
                {
                    fileList.Add(file);
                }
                return fileList;
            }

            return new();
        }
    }

    public double? CurrentContentHeight
    {
        get => (double?)GetValue(CurrentContentHeightProperty);
        set => SetValue(CurrentContentHeightProperty, value);
    }

    /// <summary>
    /// Fixed width and height for the ETF/ETFX list, in WPF device-independent units.
    /// </summary>
    public double WidthOfETF_ETFX_List => 220;

    public double HeightOfETF_ETFX_List => 25;

    #endregion Property

    #region Methods

    /// <summary>
    /// Refresh the UI on the dispatcher thread.
    /// </summary>
    public void SafeRefresh()
    {
        // Invoke runs RefreshUI synchronously on the UI thread, so a caller on another thread
        // waits until the notifications have been raised.
        Dispatcher.Invoke(() =>
        {
            RefreshUI();
        });
    }

    /// <summary>
    /// Does nothing when no method is set, so the bound controls keep their previous values.
    /// </summary>
    private void RefreshUI()
    {
        if (CurrentEPA_Method is not null)
        {
            NotifyAllPropertesChanged();
        }
    }

    /// <summary>
    /// Raises change notices for the bound properties, including the derived settings and the file
    /// list, which have no setters that notify.
    /// </summary>
    private void NotifyAllPropertesChanged()
    {
        OnPropertyChanged(nameof(CurrentEPA_Method));
        OnPropertyChanged(nameof(CanBeEdited));
        OnPropertyChanged(nameof(CurrentSampleType_ETF_ETFX_Settings));
        OnPropertyChanged(nameof(CurrentETF_ETFX_Filename_List));
        OnPropertyChanged(nameof(CurrentContentHeight));
    }
    #endregion Methods
}
