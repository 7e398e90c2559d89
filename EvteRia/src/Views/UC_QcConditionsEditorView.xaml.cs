/*
 * Presents the built-in QC conditions as read-only groups: one worksheet group and one group per
 * sample type. Each group has a show flag, a Visibility string and a condition list, and all of
 * them are computed afresh from CurrentBuiltInQcConditions on every read. Nothing is cached. When
 * either conditions dependency property receives a non-null set, its change callback goes through
 * SafeRefreshQcConditionsEditor. That refresh collapses every task bar item, then raises
 * PropertyChanged for the height, the edit flag, the flags, the Visibility strings and the lists,
 * in that order, so bindings read the new set. The column widths and row height are fixed numbers
 * for the XAML layout.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Syncfusion.Windows.Tools.Controls;
using WelmeTia.Devices.EvteRia.QC;
using static WelmeTia.Devices.Types;
using WelmeTia.WinFormsUI;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// UC_QcConditionsEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class UC_QcConditionsEditorView : BaseUserControl
    {
        /// <summary>
        /// InitializeComponent creates the named task bar items that WarpAllOpenedTaskBars writes
        /// to, so the refresh path relies on it having run.
        /// </summary>
        public UC_QcConditionsEditorView()
        {
            InitializeComponent();
        }

        #region 依赖属性

        /// <summary>
        /// This is a nullable height with a null default and no change callback. A new value
        /// reaches bindings through the dependency property itself, and the refresh also announces
        /// its name through OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentContentHeightProperty = DependencyProperty.Register("CurrentContentHeight", typeof(double?), typeof(UC_QcConditionsEditorView), new FrameworkPropertyMetadata(default(double?), FrameworkPropertyMetadataOptions.AffectsRender));
        public double? CurrentContentHeight
        {
            // The direct cast to double? works for both values the property can hold: a boxed
            // double or null.
            get { return (double?)this.GetValue(UC_QcConditionsEditorView.CurrentContentHeightProperty); }
            set { this.SetValue(UC_QcConditionsEditorView.CurrentContentHeightProperty, value); }
        }

        /// <summary>
        /// WPF calls the change callback only when the new value differs from the old one.
        /// Assigning the same instance again, even after its contents changed, therefore triggers
        /// no refresh, and a caller must then call SafeRefreshQcConditionsEditor itself.
        /// </summary>
        public static readonly DependencyProperty CurrentBuiltInQcConditionsProperty = DependencyProperty.Register("CurrentBuiltInQcConditions", typeof(IQcConditions), typeof(UC_QcConditionsEditorView), new FrameworkPropertyMetadata(default(IQcConditions?), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnCurrentBuiltInQcConditionsPropertyChanged)));

        public IQcConditions? CurrentBuiltInQcConditions
        {
            // The `as` cast turns any stored value that is not an IQcConditions into null. Every
            // getter below treats null as having no conditions, so it shows empty lists and
            // collapsed groups.
            get => this.GetValue(UC_QcConditionsEditorView.CurrentBuiltInQcConditionsProperty) as IQcConditions;
            set => this.SetValue(UC_QcConditionsEditorView.CurrentBuiltInQcConditionsProperty, value);
        }

        /// <summary>
        /// Called when the built-in conditions change. A null new value leaves the groups as they
        /// were: only a non-null set collapses them and re-raises the bindings.
        /// </summary>
        static void OnCurrentBuiltInQcConditionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // If d is some other type, control is null, and the null-conditional call below skips
            // the refresh instead of throwing.
            var control = d as UC_QcConditionsEditorView;
            if (e.NewValue is IQcConditions src)
            {
                // A dependency property can only be set on the control's own thread. The
                // Dispatcher.Invoke inside this call therefore runs the refresh synchronously
                // before the property setter returns.
                control?.SafeRefreshQcConditionsEditor();
            }
        }

        public static readonly DependencyProperty CurrentCustomizedQcConditionsProperty = DependencyProperty.Register("CurrentCustomizedQcConditions", typeof(IQcConditions), typeof(UC_QcConditionsEditorView), new FrameworkPropertyMetadata(default(IQcConditions?), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnCurrentCustomizedQcConditionsPropertyChanged)));

        public IQcConditions? CurrentCustomizedQcConditions
        {
            get => this.GetValue(UC_QcConditionsEditorView.CurrentCustomizedQcConditionsProperty) as IQcConditions;
            set => this.SetValue(UC_QcConditionsEditorView.CurrentCustomizedQcConditionsProperty, value);
        }

        /// <summary>
        /// A non-null new value triggers the same full refresh as a change to the built-in set. No
        /// getter in this view reads the customized set, so the refresh still shows the built-in
        /// conditions.
        /// </summary>
        static void OnCurrentCustomizedQcConditionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as UC_QcConditionsEditorView;
            if (e.NewValue is IQcConditions src)
            {
                control?.SafeRefreshQcConditionsEditor();
            }
        }

        /// <summary>
        /// This defaults to false, so it reads false until a caller sets it. It has no change
        /// callback, so changing it alone neither collapses the groups nor re-raises the condition
        /// lists.
        /// </summary>
        public static readonly DependencyProperty CanBeEditedProperty = DependencyProperty.Register("CanBeEdited", typeof(bool), typeof(UC_QcConditionsEditorView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool CanBeEdited
        {
            get { return (bool)this.GetValue(UC_QcConditionsEditorView.CanBeEditedProperty); }
            set { this.SetValue(UC_QcConditionsEditorView.CanBeEditedProperty, value); }
        }

        #endregion

        #region View属性

        /// <summary>
        /// These widths and the row height are constants with no change notification. Bindings read
        /// them once, so a new number here only takes effect when the view is loaded again.
        /// </summary>
        public double WidthOfQcConditionDescription { get { return 450; } }
        public double WidthOfQcConditionParameter { get { return 170; } }
        public double WidthOfQcConditionActions { get { return 250; } }
        public double WidthOfQcConditionActionsList { get { return 220; } }
        public double HeightOfQcConditionActionsList { get { return 25; } }
        public double WidthOfQcConditionStatus { get { return 50; } }

        #region 属性 - ObservableCollection<IQcCondition> QcConditionsForWorksheet

        /// <summary>
        /// Each read builds a new collection, so a bound list shows a fresh copy after every
        /// refresh, and edits to the returned collection never reach the source. With no built-in
        /// set, it returns an empty collection instead of null.
        /// </summary>
        public ObservableCollection<IQcCondition> QcConditionsForWorksheet
        {
            get
            {
                // A fresh collection per read means no two reads share an instance. Raising
                // QcConditionsForWorksheet in the refresh is what makes the binding fetch a new
                // one.
                var conditions = new ObservableCollection<IQcCondition>();
                // The false argument is passed in the same way by every group getter below. Keep
                // the calls consistent if one of them changes.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForWorksheet(false);
                // A null set and a null result from GetQcConditionsForWorksheet both fall through
                // to the empty list, so the loop never dereferences null and simply adds nothing.
                foreach (var item in boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>())
                {
                    conditions.Add(item);
                }

                return conditions;
            }
        }

        #endregion

        #region 属性 - IEnumerable<IQcCondition> QcConditionsFor...

        public IEnumerable<IQcCondition> QcConditionsForClean
        {
            get
            {
                // Unlike the worksheet group, the sample-type groups return an array snapshot, not
                // an ObservableCollection. Their bound lists therefore change only when a property
                // change is raised for that group.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.Clean, false);
                // With no built-in set or no conditions, this returns an empty array. A group
                // binding therefore never receives null.
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForCalibrationBlank
        {
            get
            {
                // The calibration blank group reads Blank_Calibration, the prepared blank group reads
                // Blank_Prepared, and the standard group reads Standard. The matching ShowQCSettings_
                // getter must use the same sample type, or a group can show as visible while its
                // list is empty.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.Blank_Calibration, false);
                // ToArray copies the sequence. Later changes to the underlying Conditions stay
                // invisible here until the next refresh raises this property again.
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForPreparedBlank
        {
            get
            {
                // The prepared blank list must stay paired with ShowQCSettings_PreparedBlank,
                // which tests the same Blank_Prepared type.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.Blank_Prepared, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForStandard
        {
            get
            {
                // Each call queries the set independently. One full refresh therefore calls into
                // IQcConditions once per bound list, plus once per flag and once per Visibility
                // string.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.Standard, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForIPR
        {
            get
            {
                // IPR and OPR are separate sample types with separate groups. One can hold
                // conditions while the other stays empty and collapsed.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.IPR, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForOPR
        {
            get
            {
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.OPR, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForMatrixDuplicates
        {
            get
            {
                // The three matrix groups are not merged. A condition appears in a group only if
                // the set returns it for that exact sample type.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.MatrixDuplicates, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForMatrixSpike
        {
            get
            {
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.MatrixSpike, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForMatrixSpikeDuplicates
        {
            get
            {
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.MatrixSpikeDuplicates, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForCRM_LCS
        {
            get
            {
                // The CRM_LCS suffix is shared by this list, its flag and its Visibility string,
                // and each of them is raised by nameof in the refresh.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.CRM_LCS, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        public IEnumerable<IQcCondition> QcConditionsForRegularSample
        {
            get
            {
                // A group getter added after this one also needs a nameof entry in
                // NotifyPropertiesChanged_ForQCSettingsDisplay. Without it, its binding keeps the
                // list it read when the view loaded.
                var boxedConditions = CurrentBuiltInQcConditions?.GetQcConditionsForSampleType(SampleTypeOf26002700.RegularSample, false);
                return (boxedConditions?.Conditions ?? new System.Collections.Generic.List<IQcCondition>()).ToArray();
            }
        }

        #endregion

        /// <summary>
        /// This can be called from any thread. Invoke blocks the caller until the refresh has run
        /// on the UI thread, and RefreshQcConditionsEditor needs that thread because it sets
        /// properties on the task bar items and raises binding notifications.
        /// </summary>
        public void SafeRefreshQcConditionsEditor()
        {
            // Dispatcher.Invoke waits for the refresh to finish, so any exception thrown there
            // comes back to the caller of this method.
            this.Dispatcher.Invoke(() => { this.RefreshQcConditionsEditor(); });
        }

        /// <summary>
        /// The groups are collapsed before the notifications go out. A group left open for the old
        /// condition set therefore does not stay expanded when its content or visibility changes.
        /// </summary>
        void RefreshQcConditionsEditor()
        {
            // When the refresh is reached from a property change callback, both steps finish
            // before the new property value is visible to the caller that set it.
            this.WarpAllOpenedTaskBars(); 
            this.NotifyPropertiesChanged_ForQCSettingsDisplay();
        }

        /// <summary>
        /// Each item must have a matching entry here. A group added to the task bar but not listed
        /// here stays open across refreshes.
        /// </summary>
        private void WarpAllOpenedTaskBars()
        {
            // Collapsing is unconditional. Groups that were already closed are written too, and
            // groups about to be hidden are closed as well, so each group starts closed after the
            // refresh.
            taskbarItemWorksheetQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemCleanQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemCalibrationBlankQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemPreparedBlankQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemStandardQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemIPRQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemOPRQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemMatrixDuplicatesQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemMatrixSpikeQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemMatrixSpikeDuplicatesQC.SetValue(TaskBar.IsOpenedProperty, false);
            taskbarItemCRM_LCSQC.SetValue(TaskBar.IsOpenedProperty, false);
            // This is the last of twelve items, matching the twelve flags, twelve Visibility
            // strings and twelve lists raised in the refresh.
            taskbarItemRegularSampleQC.SetValue(TaskBar.IsOpenedProperty, false);
        }

        /// <summary>
        /// 刷新显示QC设置.
        /// </summary>
        /// <remarks>必须在UI线程上执行.</remarks>
        public void NotifyPropertiesChanged_ForQCSettingsDisplay()
        {
            // The height and the edit flag are dependency properties, but they are announced here
            // as well, so listeners on this view's PropertyChanged re-read them with everything
            // else.
            this.OnPropertyChanged(nameof(CurrentContentHeight));
            this.OnPropertyChanged(nameof(CanBeEdited));

            // Flags come before their Visibility strings. Each string getter calls its flag again,
            // so both read the same current set.
            this.OnPropertyChanged(nameof(ShowQCSettings_Worksheet));
            this.OnPropertyChanged(nameof(ShowQCSettings_Clean));
            this.OnPropertyChanged(nameof(ShowQCSettings_CalibrationBlank));
            this.OnPropertyChanged(nameof(ShowQCSettings_PreparedBlank));
            this.OnPropertyChanged(nameof(ShowQCSettings_Standard));
            this.OnPropertyChanged(nameof(ShowQCSettings_IPR));
            this.OnPropertyChanged(nameof(ShowQCSettings_OPR));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixDuplicates));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixSpike));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixSpikeDuplicates));
            this.OnPropertyChanged(nameof(ShowQCSettings_CRM_LCS));
            this.OnPropertyChanged(nameof(ShowQCSettings_RegularSample));

            // For example, with a set that holds only worksheet and Clean conditions, these raises
            // yield "Visible" for Worksheet and Clean and "Collapsed" for the other ten groups.
            this.OnPropertyChanged(nameof(ShowQCSettings_Worksheet_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_Clean_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_CalibrationBlank_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_PreparedBlank_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_Standard_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_IPR_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_OPR_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixDuplicates_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixSpike_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_MatrixSpikeDuplicates_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_CRM_LCS_Visibility));
            this.OnPropertyChanged(nameof(ShowQCSettings_RegularSample_Visibility));

            // The lists are raised last. Each raise makes its binding run the getter, which builds
            // a new collection or array from the current set.
            this.OnPropertyChanged(nameof(QcConditionsForWorksheet));
            this.OnPropertyChanged(nameof(QcConditionsForClean));
            this.OnPropertyChanged(nameof(QcConditionsForCalibrationBlank));
            this.OnPropertyChanged(nameof(QcConditionsForPreparedBlank));
            this.OnPropertyChanged(nameof(QcConditionsForStandard));
            this.OnPropertyChanged(nameof(QcConditionsForIPR));
            this.OnPropertyChanged(nameof(QcConditionsForOPR));
            this.OnPropertyChanged(nameof(QcConditionsForMatrixDuplicates));
            this.OnPropertyChanged(nameof(QcConditionsForMatrixSpike));
            this.OnPropertyChanged(nameof(QcConditionsForMatrixSpikeDuplicates));
            this.OnPropertyChanged(nameof(QcConditionsForCRM_LCS));
            this.OnPropertyChanged(nameof(QcConditionsForRegularSample));

        }

        /// <summary>
        /// The worksheet flag uses HasConditionsForWorksheet instead of a sample type, matching the
        /// separate GetQcConditionsForWorksheet call in its list getter.
        /// </summary>
        public bool ShowQCSettings_Worksheet
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForWorksheet() ?? false; }
        }
        /// <summary>
        /// This returns the Visibility names as strings so that XAML can convert them. The value is
        /// "Collapsed" whenever the group has no conditions or no built-in set is loaded, which is
        /// how empty groups are hidden.
        /// </summary>
        public string ShowQCSettings_Worksheet_Visibility
        {
            get { return this.ShowQCSettings_Worksheet ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_Clean
        {
            // If CurrentBuiltInQcConditions is null, the null-conditional call yields null, the
            // `?? false` turns it into false, and ShowQCSettings_Clean_Visibility then returns
            // "Collapsed".
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.Clean) ?? false; }
        }
        public string ShowQCSettings_Clean_Visibility
        {
            get { return this.ShowQCSettings_Clean ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_CalibrationBlank
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.Blank_Calibration) ?? false; }
        }
        public string ShowQCSettings_CalibrationBlank_Visibility
        {
            get { return this.ShowQCSettings_CalibrationBlank ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_PreparedBlank
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.Blank_Prepared) ?? false; }
        }
        public string ShowQCSettings_PreparedBlank_Visibility
        {
            get { return this.ShowQCSettings_PreparedBlank ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_Standard
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.Standard) ?? false; }
        }
        public string ShowQCSettings_Standard_Visibility
        {
            get { return this.ShowQCSettings_Standard ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_IPR
        {
            // A group's flag and its list call two different IQcConditions methods. Visibility
            // depends only on HasConditionsForSampleType, not on how many items the list getter
            // returns.
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.IPR) ?? false; }
        }
        public string ShowQCSettings_IPR_Visibility
        {
            get { return this.ShowQCSettings_IPR ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_OPR
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.OPR) ?? false; }
        }
        public string ShowQCSettings_OPR_Visibility
        {
            get { return this.ShowQCSettings_OPR ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_MatrixDuplicates
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixDuplicates) ?? false; }
        }
        public string ShowQCSettings_MatrixDuplicates_Visibility
        {
            get { return this.ShowQCSettings_MatrixDuplicates ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_MatrixSpike
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixSpike) ?? false; }
        }
        public string ShowQCSettings_MatrixSpike_Visibility
        {
            get { return this.ShowQCSettings_MatrixSpike ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_MatrixSpikeDuplicates
        {
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.MatrixSpikeDuplicates) ?? false; }
        }
        public string ShowQCSettings_MatrixSpikeDuplicates_Visibility
        {
            get { return this.ShowQCSettings_MatrixSpikeDuplicates ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_CRM_LCS
        {
            // This follows the same pattern as the other groups: a null set or a missing type
            // gives false, and the Visibility string below maps that to "Collapsed".
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.CRM_LCS) ?? false; }
        }
        public string ShowQCSettings_CRM_LCS_Visibility
        {
            get { return this.ShowQCSettings_CRM_LCS ? "Visible" : "Collapsed"; }
        }

        public bool ShowQCSettings_RegularSample
        {
            // This is the last of the twelve flags. Each flag getter asks the set again on every
            // read, so its result follows the set at the moment the binding reads it.
            get { return this.CurrentBuiltInQcConditions?.HasConditionsForSampleType(SampleTypeOf26002700.RegularSample) ?? false; }
        }
        public string ShowQCSettings_RegularSample_Visibility
        {
            get { return this.ShowQCSettings_RegularSample ? "Visible" : "Collapsed"; }
        }

        #endregion
    }
}
