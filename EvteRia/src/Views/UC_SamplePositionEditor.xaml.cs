/*
 * A WPF user control that shows one sample position as read-only text and lets the user replace it
 * through a rack picker dialog. Setting Position runs its coerce callback, which copies the value
 * into PositionForLocal. That setter raises change notifications for the local property and for
 * the display text, so bindings refresh. Clicking edit seeds the picker with the current rack and
 * sample indices, then writes the picked position back into both the local copy and the Position
 * dependency property. AllowEditing is copied into AllowEditingLocal in the same way.
 */
using System.Windows;
using WelmeTia.Devices.AS;
using WelmeTia.WinFormsUI;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// UC_SamplePositionEditor.xaml 的交互逻辑
    /// </summary>
    public partial class UC_SamplePositionEditor : BaseUserControl
    {
        public UC_SamplePositionEditor()
        {
            InitializeComponent();
        }

        #region DP

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(SamplePosition), typeof(UC_SamplePositionEditor), new FrameworkPropertyMetadata(default(SamplePosition), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnCurrentPositionChanged), new CoerceValueCallback(OnCurrentPositionCoerced)));
        /// <summary>
        /// Coercion runs on every set of Position, so PositionForLocal stays in step with it. The
        /// value is returned unchanged, so nothing is actually coerced. Null or any
        /// non-SamplePosition value clears the local copy.
        /// </summary>
        private static object OnCurrentPositionCoerced(DependencyObject d, object value)
        {
            var c = (UC_SamplePositionEditor)d;
            if (value is SamplePosition samplePosition)
            {
                c.PositionForLocal = samplePosition;
            }
            else
            {
                c.PositionForLocal = null;
            }

            return value;
        }
        private static void OnCurrentPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register("AllowEditing", typeof(bool), typeof(UC_SamplePositionEditor), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender , new PropertyChangedCallback(OnAllowEditingChanged), new CoerceValueCallback(OnAllowEditingCoerced)));
        /// <summary>
        /// Copies AllowEditing into AllowEditingLocal and returns the value unchanged. A value that
        /// is not a bool falls back to true, the same as the registered default.
        /// </summary>
        private static object OnAllowEditingCoerced(DependencyObject d, object value)
        {
            var c = (UC_SamplePositionEditor)d;
            if (value is bool allow)
            {
                c.AllowEditingLocal = allow;
            }
            else
            {
                c.AllowEditingLocal = true;
            }

            return value;
        }
        private static void OnAllowEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region u_Readonly

        /// <summary>
        /// 指示当前是否可允许编辑.
        /// </summary>
        public bool AllowEditing { get => (bool)this.GetValue(AllowEditingProperty); set => this.SetValue(AllowEditingProperty, value); }

        /// <summary>
        /// Returns "N/A" when no position is set, otherwise the position's ToString. Bindings see
        /// new text because the PositionForLocal setter raises a notification for this property.
        /// </summary>
        public string CurrentPositionTextReadOnly
        {
            get
            {
                if (this.PositionForLocal is null)
                {
                    return "N/A";
                }
                else
                {
                    return this.PositionForLocal.ToString();
                }
            }
        }
        #endregion

        #region 可变属性

        public SamplePosition? Position { get => (SamplePosition?)this.GetValue(PositionProperty); set => this.SetValue(PositionProperty, value); }

        /// <summary>
        /// Starts at true to match the default of AllowEditingProperty before any coercion has run.
        /// </summary>
        private bool _AllowEditingLocal = true;
        public bool AllowEditingLocal
        {
            get { return this._AllowEditingLocal; }
            set
            {
                this._AllowEditingLocal = value;
                this.OnPropertyChanged(nameof(AllowEditingLocal));
            }
        }

        SamplePosition? _PositionForLocal { get; set; }
        /// <summary>
        /// Setting this only raises PropertyChanged and does not touch the Position dependency
        /// property. Code that must update bindings to Position has to set it as well, as
        /// PositionEdit_Click does.
        /// </summary>
        protected SamplePosition? PositionForLocal
        {
            set
            {
                this._PositionForLocal = value;
                this.OnPropertyChanged(nameof(PositionForLocal));
                this.OnPropertyChanged(nameof(CurrentPositionTextReadOnly));
            }
            get => this._PositionForLocal;
        }

        /// <summary>
        /// Exposes the static limit as an instance property so XAML can bind to it.
        /// </summary>
        public int MaxLengthOfSamplePositionName
        {
            get
            {
                return SamplePosition.MaxLengthOfSamplePositionName;
            }
        }

        #endregion

        #region 属性 RackIndex, SampleIndex

        /// <summary>
        /// Falls back to 0 when no position is set, and SampleIndex does the same.
        /// </summary>
        protected int RackIndex
        { 
            get => this.PositionForLocal is null? 0 : this.PositionForLocal.RackIndex;
        }

        protected int SampleIndex
        {
            get => this.PositionForLocal is null ? 0 : this.PositionForLocal.SampleIndex;
        }

        #endregion

        /// <summary>
        /// 按钮点击时, 弹出位置编辑器.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PositionEdit_Click(object sender, RoutedEventArgs e)
        {
            // The picker gets a preselected slot only when a position already exists; otherwise
            // null is passed and nothing is preselected.
            AutoSamplerSelectedStatus? initialStatus = null;
            if (this.PositionForLocal is not null)
            {
                initialStatus = AutoSamplerSelectedStatus.Create(this.RackIndex, this.SampleIndex, true);
            }

            // A false return means the dialog produced no selection, so the current position is
            // kept.
            if (!App.GetService<AutoSamplerRackPickerWPFView>().ShowAndPickSamplePosition(BaseViewModel.StaticCurrentTheme, false, out var SelectedPositionNames, out _, out _, out _, initialStatus, false))
            {
                return;
            }

            if (SelectedPositionNames is not null && SelectedPositionNames.Count >= 1)
            {  // 按逻辑, 至多只会有一个元素.
                // Only the first picked name is used, and a null or empty list leaves the position
                // unchanged. The new value is then pushed into PositionProperty so that anything
                // bound to Position sees the choice.
                this.PositionForLocal = SamplePosition.GetSamplePositionByPositionName(SelectedPositionNames[0]);

                // 更新数据上下文.
                this.SetValue(UC_SamplePositionEditor.PositionProperty, this.PositionForLocal);
            }
        }
    }
}
