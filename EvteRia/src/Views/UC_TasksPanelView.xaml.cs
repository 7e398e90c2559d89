/*
 * Sets the view model from App.GetService as DataContext before the XAML loads, then sizes four
 * taskbar menu icons to 19 by 19 and starts the carrier gas and hardware task items closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    /// <summary>
    /// UC_TasksPanelView.xaml 的互動邏輯
    /// </summary>
    public partial class UC_TasksPanelView : BaseUserControl
    {
        public UC_TasksPanelView()
        {
            DataContext = App.GetService<UC_TasksPanelViewModel>();
            #region InitializeComponent Section  ==============================================================

            InitializeComponent();
            // Must follow InitializeComponent, since the named menus and task items only exist
            // once the XAML has loaded.
            InitAfterInitializeComponent();
            #endregion ========= InitializeComponent Section  ==============================================================
        }
        private void InitAfterInitializeComponent()
        {
            #region 任務列按鈕圖示大小設定 ===========
            BaseView.ChangeControlAndIconSize(menuOperations, 19, 19);
            BaseView.ChangeControlAndIconSize(menuAutoSampler, 19, 19);
            BaseView.ChangeControlAndIconSize(menuCarrierGas,    19, 19);        //載氣
            BaseView.ChangeControlAndIconSize(menuHardware,      19, 19);        //硬體
            #endregion
            //預設未開啟
            Syncfusion.Windows.Tools.Controls.TaskBar.SetIsOpened(taskbarItemCarrierGas, false);         //關閉載氣任務列
            Syncfusion.Windows.Tools.Controls.TaskBar.SetIsOpened(taskbarItemHardware, false);          //關閉硬體任務列
        }
    }
}
