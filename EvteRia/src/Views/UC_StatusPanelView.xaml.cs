/*
 * Builds and runs the right-click settings menus of a status panel that has three device variants:
 * a legacy 2600 menu, a 2600H menu and a 2700 menu. On load, InitContextMenus reads the
 * UC_StatusPanelViewModel from DataContext and fills each menu with the same layout. Each menu
 * gets an auto-scale check item, three range sliders (Y-axis range, showing range in minutes and
 * polling interval in seconds), Show All and Hide All buttons, and one check item per item name;
 * the 2700 menu also gets a valves submenu. Slider and auto-scale changes go to the view model at
 * once and are mirrored onto the matching controls of the other two menus, so all three stay in
 * step. Hide/show check marks are only written to the view model's HideShowSettings when a menu
 * closes, followed by a change notification.
 */
using Syncfusion.Windows.Controls.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EvteRia.Model;
using EvteRia.ViewModel;

namespace EvteRia.Views
{
    public partial class UC_StatusPanelView : BaseUserControl
    {
        public UC_StatusPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Menu building waits until load because InitContextMenus needs the view model from
        /// DataContext. If DataContext is not a UC_StatusPanelViewModel yet, InitContextMenus
        /// returns without setting HasInitializedContextMenus, so a later Loaded gets another try.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitContextMenus();
        }

        /// <summary>
        /// Header text of the auto-scale check items. HideShowAllItems also uses it to keep Show
        /// All and Hide All from toggling those items. It is an instance property because it reads
        /// the view-model label; when DataContext is not the view model it falls back to the fixed
        /// text "Auto Scale".
        /// </summary>
        private string AutoScaleItemsString
        {
            get
            {
                if (DataContext is UC_StatusPanelViewModel m)
                {
                    return m.YAxisScaleAutoScalingLabel;
                }
                return "Auto Scale";
            }
        }

        /// <summary>
        /// Header of the Hide All button. The bulk toggles and their filters compare menu headers
        /// against this exact text.
        /// </summary>
        private static string HideAllItemsString
        {
            get
            {
                return "Hide All";
            }
        }

        /// <summary>
        /// Header of the Show All button. The same text is used to exclude the button from the bulk
        /// toggle filters.
        /// </summary>
        private static string ShowAllItemsString
        {
            get
            {
                return "Show All";
            }
        }

        /// <summary>
        /// Text that is only compared against in the bulk-toggle filters; the menu-building code
        /// adds no item with this header.
        /// </summary>
        private static string CloseHideShowItemsString
        {
            get
            {
                return "Close";
            }
        }

        /// <summary>
        /// Set once InitContextMenus has found the view model, so that later Loaded events do not
        /// rebuild the menus or attach duplicate handlers.
        /// </summary>
        private bool HasInitializedContextMenus { get; set; } = false;

        /// <summary>
        /// Controls of the legacy 2600 menu. They are kept in fields so the shared change handlers
        /// can tell which menu raised an event and push the new value into the other menus' copies.
        /// </summary>
        private SfRangeSlider? sfRangeSliderShowingRangeMinutes_Legacy2600 { get; set; } = null;
        private SfRangeSlider? sfRangeSliderPollingInterval_Legacy2600 { get; set; } = null;
        private SfRangeSlider? sfRangeSliderYAxisScaleRange_Legacy2600 { get; set; } = null;
        private MenuItem? menuItemYAutoScale_ForLegacy2600 { get; set; } = null;

        /// <summary>
        /// Controls of the 2600H menu; they take part in the same cross-menu mirroring as the
        /// legacy 2600 and 2700 fields.
        /// </summary>
        private SfRangeSlider? sfRangeSliderShowingRangeMinutes_2600H { get; set; } = null;
        private SfRangeSlider? sfRangeSliderPollingInterval_2600H { get; set; } = null;
        private SfRangeSlider? sfRangeSliderYAxisScaleRange_2600H { get; set; } = null;
        private MenuItem? menuItemYAutoScale_For2600H { get; set; } = null;

        /// <summary>
        /// Controls of the 2700 menu. Only this variant also has a valves submenu, held in
        /// subContextMenuFor2700ValvesHideShow.
        /// </summary>
        private SfRangeSlider? sfRangeSliderShowingRangeMinutes_2700 { get; set; } = null;
        private SfRangeSlider? sfRangeSliderPollingInterval_2700 { get; set; } = null;
        private SfRangeSlider? sfRangeSliderYAxisScaleRange_2700 { get; set; } = null;
        /// <summary>
        /// Parent item of the 2700 valve check items. It is not checkable itself, so the top-level
        /// bulk toggle and save loops skip it; HideShowValves and SaveHideShowValvesItemsSettings
        /// walk its children instead.
        /// </summary>
        private MenuItem? subContextMenuFor2700ValvesHideShow { get; set; } = null;
        private MenuItem? menuItemYAutoScale_For2700 { get; set; } = null;

        #region 初始化上下文菜单

        /// <summary>
        /// Fills the three context menus one after another with the same layout, differing only in
        /// which hide/show name lists and settings getters are used. Each control's start value
        /// comes from the view model: ShowingDataRangeMinutes, PollingIntervalSeconds,
        /// YScaleRangeLow/High, YScaleAutoScaling, and the inverted per-item hide/show flags. Each
        /// slider and auto-scale item is wired to a shared handler, and each menu's Closed event
        /// saves its check marks. Nothing happens if the menus were already built or DataContext is
        /// not the view model.
        /// </summary>
        private void InitContextMenus()
        {
            // Fixed width given to every slider so that all slider rows in the three menus line up
            // the same.
            int itemWidth = 300;
            if (!HasInitializedContextMenus)
            {
                if (DataContext is UC_StatusPanelViewModel viewModel)
                {
                    string valvesMenuItemHeader = viewModel.ValvesMenuHeader;
                    StatusPanelItemsHideShowSettings hideShowSettings = viewModel.HideShowSettings;

                    // The flag is set as soon as the view model is known, before any control is
                    // built, so this whole block runs at most once per control instance.
                    HasInitializedContextMenus = true;

                    #region 旧2600的上下文菜单
                    {
                        #region 新建控件

                        // Created only when the field is still null, so an existing item and its
                        // checked state are reused instead of replaced. Its start state mirrors
                        // YScaleAutoScaling.
                        if (menuItemYAutoScale_ForLegacy2600 is null)
                        {
                            menuItemYAutoScale_ForLegacy2600 = new MenuItem
                            {
                                Header = this.AutoScaleItemsString,
                                IsCheckable = true,
                                IsChecked = viewModel.YScaleAutoScaling,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };
                        }
                        // Both directions go to the shared handlers, which store the flag, mirror
                        // it onto the 2600H and 2700 auto-scale items and rescale the chart.
                        menuItemYAutoScale_ForLegacy2600.Checked += this.MenuItemYAutoScale_Checked;
                        menuItemYAutoScale_ForLegacy2600.Unchecked += this.MenuItemYAutoScale_Unchecked;

                        // With a step of 1 and SnapsTo set to StepValues, the minute and second
                        // sliders only stop on whole numbers, which matches the int casts in their
                        // ValueChanged handlers.
                        double step = 1;
                        double tick = 1;

                        // Bounds come from the static limits on BaseViewModel and the start value
                        // from the view model. The same limits are used for all three variants, so
                        // mirrored values are always inside every copy's range.
                        if (sfRangeSliderShowingRangeMinutes_Legacy2600 is null)
                        {
                            sfRangeSliderShowingRangeMinutes_Legacy2600 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxShowingDataRangeMinutesForSystemStatusPanel,
                                Minimum = BaseViewModel.MinShowingDataRangeMinutesForSystemStatusPanel,

                                Value = viewModel.ShowingDataRangeMinutes,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        // Any change goes to SfRangeSliderShowingRangeMinutes_ValueChanged, which
                        // updates the view model and the other two menus' showing-range sliders.
                        sfRangeSliderShowingRangeMinutes_Legacy2600.ValueChanged += this.SfRangeSliderShowingRangeMinutes_ValueChanged;

                        if (sfRangeSliderPollingInterval_Legacy2600 is null)
                        {
                            sfRangeSliderPollingInterval_Legacy2600 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxPollingIntervalSecondsForSystemStatusPanel,
                                Minimum = BaseViewModel.MinPollingIntervalSecondsForSystemStatusPanel,

                                Value = viewModel.PollingIntervalSeconds,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        // Shares its handler with the 2600H and 2700 polling sliders, so moving
                        // any one of them moves all three.
                        sfRangeSliderPollingInterval_Legacy2600.ValueChanged += this.SfRangeSliderPollingInterval_ValueChanged;

                        if (sfRangeSliderYAxisScaleRange_Legacy2600 is null)
                        {
                            // Ticks are drawn every 200 units on the Y-axis range track, while the
                            // thumbs still snap to steps of 1. For example, a thumb can rest at
                            // 437 between the ticks at 400 and 600.
                            double yScaleRangeTick = 200;

                            // Two-thumb slider: RangeStart and RangeEnd carry the low and high Y
                            // limits, and ShowRange shades the span between them.
                            sfRangeSliderYAxisScaleRange_Legacy2600 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxYScaleRange_High_ForSystemStatusPanel,
                                Minimum = BaseViewModel.MinYScaleRange_Low_ForSystemStatusPanel,

                                RangeStart = viewModel.YScaleRangeLow,
                                RangeEnd = viewModel.YScaleRangeHigh,
                                ShowRange = true,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = yScaleRangeTick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        sfRangeSliderYAxisScaleRange_Legacy2600.RangeChanged += this.SfRangeSliderYAxisScaleRange_RangeChanged;

                        #endregion

                        #region 加到菜单中

                        // Hide/show check marks are saved only when this menu closes, not on each
                        // click, so a user can change several items before the panel updates once.
                        this.contextMenuControlForLegacy2600.Closed += this.ContextMenuControl_Legacy2600_Closed;

                        // Removes whatever the menu held before, so the menu ends up with only the
                        // entries added below, in this order.
                        this.contextMenuControlForLegacy2600.Items.Clear();

                        this.contextMenuControlForLegacy2600.Items.Add(menuItemYAutoScale_ForLegacy2600);
                        this.contextMenuControlForLegacy2600.Items.Add(new Separator());

                        // Plain caption row above the Y-range slider. It is not checkable, so the
                        // bulk toggles and the save loop skip it; StaysOpenOnClick keeps the menu
                        // open if it is clicked.
                        this.contextMenuControlForLegacy2600.Items.Add(new MenuItem()
                        {
                            Header = viewModel.YAxisScaleRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlForLegacy2600.Items.Add(sfRangeSliderYAxisScaleRange_Legacy2600);
                        this.contextMenuControlForLegacy2600.Items.Add(new Separator());

                        this.contextMenuControlForLegacy2600.Items.Add(new MenuItem()
                        {
                            Header = viewModel.ShowingRangeRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlForLegacy2600.Items.Add(sfRangeSliderShowingRangeMinutes_Legacy2600);
                        this.contextMenuControlForLegacy2600.Items.Add(new Separator());

                        this.contextMenuControlForLegacy2600.Items.Add(new MenuItem()
                        {
                            Header = viewModel.PollingIntervalRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlForLegacy2600.Items.Add(sfRangeSliderPollingInterval_Legacy2600);
                        this.contextMenuControlForLegacy2600.Items.Add(new Separator());

                        // Show All and Hide All also keep the menu open when clicked, so the user
                        // can see the bulk change before closing, which is when the change is
                        // saved.
                        MenuItem showAllItemsMenuItem = new MenuItem()
                        {
                            Header = ShowAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        showAllItemsMenuItem.Click += this.ShowAllItemsMenuItem_Legacy2600_Click;
                        this.contextMenuControlForLegacy2600.Items.Add(showAllItemsMenuItem);
                        MenuItem hideAllItemsMenuItem = new MenuItem()
                        {
                            Header = HideAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        hideAllItemsMenuItem.Click += this.HideAllItemsMenuItem_Legacy2600_Click;
                        this.contextMenuControlForLegacy2600.Items.Add(hideAllItemsMenuItem);

                        this.contextMenuControlForLegacy2600.Items.Add(new Separator());

                        // One checkable row per name, added in the order the list returns. The
                        // header text is also the key that SaveHideShowItemsSettings passes back
                        // to the settings setter.
                        List<string> hideShowItemNameList = StatusPanelItemsHideShowSettings.GetHideShowSettingsNameList_Legacy2600();
                        for (int i = 0; i < hideShowItemNameList.Count; i++)
                        {
                            // The stored setting is the inverse of the check mark: Show All sets
                            // IsChecked to true, and saving writes !IsChecked. So a stored value
                            // of false shows up here as a checked row.
                            bool itemIsChecked = !hideShowSettings.GetHideShowSetting_Legacy2600_ByItemName(hideShowItemNameList[i]);
                            MenuItem hideShowMenuItem = new MenuItem()
                            {
                                Header = hideShowItemNameList[i],
                                IsCheckable = true,
                                IsChecked = itemIsChecked,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };

                            this.contextMenuControlForLegacy2600.Items.Add(hideShowMenuItem);
                        }
                        #endregion
                    }
                    #endregion

                    #region 2600H的上下文菜单
                    {
                        #region 新建控件
                        // Same layout and wiring as the legacy 2600 menu, using the 2600H fields,
                        // name list and settings getter.
                        if (menuItemYAutoScale_For2600H is null)
                        {
                            menuItemYAutoScale_For2600H = new MenuItem
                            {
                                Header = this.AutoScaleItemsString,
                                IsCheckable = true,
                                IsChecked = viewModel.YScaleAutoScaling,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };
                        }
                        // These are the same handlers as the other variants, so toggling auto
                        // scale here also updates the legacy 2600 and 2700 items.
                        menuItemYAutoScale_For2600H.Checked += this.MenuItemYAutoScale_Checked;
                        menuItemYAutoScale_For2600H.Unchecked += this.MenuItemYAutoScale_Unchecked;

                        double step = 1;
                        double tick = 1;

                        if (sfRangeSliderShowingRangeMinutes_2600H is null)
                        {
                            sfRangeSliderShowingRangeMinutes_2600H = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxShowingDataRangeMinutesForSystemStatusPanel,
                                Minimum = BaseViewModel.MinShowingDataRangeMinutesForSystemStatusPanel,

                                Value = viewModel.ShowingDataRangeMinutes,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        // Joins the shared showing-range mirroring group, so moving this slider
                        // moves the legacy 2600 and 2700 showing-range sliders too.
                        sfRangeSliderShowingRangeMinutes_2600H.ValueChanged += this.SfRangeSliderShowingRangeMinutes_ValueChanged;

                        if (sfRangeSliderPollingInterval_2600H is null)
                        {
                            sfRangeSliderPollingInterval_2600H = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxPollingIntervalSecondsForSystemStatusPanel,
                                Minimum = BaseViewModel.MinPollingIntervalSecondsForSystemStatusPanel,

                                Value = viewModel.PollingIntervalSeconds,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        sfRangeSliderPollingInterval_2600H.ValueChanged += this.SfRangeSliderPollingInterval_ValueChanged;

                        if (sfRangeSliderYAxisScaleRange_2600H is null)
                        {
                            double yScaleRangeTick = 200;

                            sfRangeSliderYAxisScaleRange_2600H = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxYScaleRange_High_ForSystemStatusPanel,
                                Minimum = BaseViewModel.MinYScaleRange_Low_ForSystemStatusPanel,

                                RangeStart = viewModel.YScaleRangeLow,
                                RangeEnd = viewModel.YScaleRangeHigh,
                                ShowRange = true,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = yScaleRangeTick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        sfRangeSliderYAxisScaleRange_2600H.RangeChanged += this.SfRangeSliderYAxisScaleRange_RangeChanged;
                        #endregion

                        #region 加到菜单中

                        // Closing this menu saves its check marks through the 2600H setter, chosen
                        // in SaveHideShowItemsSettings by comparing menu references.
                        this.contextMenuControlFor2600H.Closed += this.ContextMenuControl_2600H_Closed;

                        // The 2600H menu is rebuilt from scratch, just like the legacy menu, so it
                        // holds only the entries added here.
                        this.contextMenuControlFor2600H.Items.Clear();

                        this.contextMenuControlFor2600H.Items.Add(menuItemYAutoScale_For2600H);
                        this.contextMenuControlFor2600H.Items.Add(new Separator());

                        this.contextMenuControlFor2600H.Items.Add(new MenuItem()
                        {
                            Header = viewModel.YAxisScaleRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2600H.Items.Add(sfRangeSliderYAxisScaleRange_2600H);
                        this.contextMenuControlFor2600H.Items.Add(new Separator());

                        this.contextMenuControlFor2600H.Items.Add(new MenuItem()
                        {
                            Header = viewModel.ShowingRangeRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2600H.Items.Add(sfRangeSliderShowingRangeMinutes_2600H);
                        this.contextMenuControlFor2600H.Items.Add(new Separator());

                        this.contextMenuControlFor2600H.Items.Add(new MenuItem()
                        {
                            Header = viewModel.PollingIntervalRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2600H.Items.Add(sfRangeSliderPollingInterval_2600H);
                        this.contextMenuControlFor2600H.Items.Add(new Separator());

                        MenuItem showAllItemsMenuItem = new MenuItem()
                        {
                            Header = ShowAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        showAllItemsMenuItem.Click += this.ShowAllItemsMenuItem_2600H_Click;
                        this.contextMenuControlFor2600H.Items.Add(showAllItemsMenuItem);
                        MenuItem hideAllItemsMenuItem = new MenuItem()
                        {
                            Header = HideAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        hideAllItemsMenuItem.Click += this.HideAllItemsMenuItem_2600H_Click;
                        this.contextMenuControlFor2600H.Items.Add(hideAllItemsMenuItem);

                        this.contextMenuControlFor2600H.Items.Add(new Separator());

                        // The 2600H name list drives both the rows here and the setter chosen when
                        // the menu is saved.
                        List<string> hideShowItemNameList = StatusPanelItemsHideShowSettings.GetHideShowSettingsNameList_2600H();
                        for (int i = 0; i < hideShowItemNameList.Count; i++)
                        {
                            // As for the legacy menu, checked means shown, so the stored flag is
                            // negated.
                            bool itemIsChecked = !hideShowSettings.GetHideShowSetting_2600H_ByItemName(hideShowItemNameList[i]);
                            MenuItem hideShowMenuItem = new MenuItem()
                            {
                                Header = hideShowItemNameList[i],
                                IsCheckable = true,
                                IsChecked = itemIsChecked,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };

                            this.contextMenuControlFor2600H.Items.Add(hideShowMenuItem);
                        }
                        #endregion
                    }
                    #endregion

                    #region 2700的上下文菜单
                    {
                        #region 新建控件

                        // The header is read directly from the view model here. While DataContext
                        // is the view model this equals AutoScaleItemsString, which keeps this
                        // item out of Show All and Hide All.
                        if (menuItemYAutoScale_For2700 is null)
                        {
                            menuItemYAutoScale_For2700 = new MenuItem
                            {
                                Header = viewModel.YAxisScaleAutoScalingLabel,
                                IsCheckable = true,
                                IsChecked = viewModel.YScaleAutoScaling,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };
                        }
                        menuItemYAutoScale_For2700.Checked += this.MenuItemYAutoScale_Checked;
                        menuItemYAutoScale_For2700.Unchecked += this.MenuItemYAutoScale_Unchecked;

                        double step = 1;
                        double tick = 1;

                        // The 2700 showing-range slider uses the same limits, start value and
                        // handler as the other two variants.
                        if (sfRangeSliderShowingRangeMinutes_2700 is null)
                        {
                            sfRangeSliderShowingRangeMinutes_2700 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxShowingDataRangeMinutesForSystemStatusPanel,
                                Minimum = BaseViewModel.MinShowingDataRangeMinutesForSystemStatusPanel,

                                Value = viewModel.ShowingDataRangeMinutes,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        sfRangeSliderShowingRangeMinutes_2700.ValueChanged += this.SfRangeSliderShowingRangeMinutes_ValueChanged;

                        if (sfRangeSliderPollingInterval_2700 is null)
                        {
                            sfRangeSliderPollingInterval_2700 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxPollingIntervalSecondsForSystemStatusPanel,
                                Minimum = BaseViewModel.MinPollingIntervalSecondsForSystemStatusPanel,

                                Value = viewModel.PollingIntervalSeconds,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = tick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        sfRangeSliderPollingInterval_2700.ValueChanged += this.SfRangeSliderPollingInterval_ValueChanged;

                        if (sfRangeSliderYAxisScaleRange_2700 is null)
                        {
                            double yScaleRangeTick = 200;

                            sfRangeSliderYAxisScaleRange_2700 = new SfRangeSlider
                            {
                                Width = itemWidth,
                                Maximum = BaseViewModel.MaxYScaleRange_High_ForSystemStatusPanel,
                                Minimum = BaseViewModel.MinYScaleRange_Low_ForSystemStatusPanel,

                                RangeStart = viewModel.YScaleRangeLow,
                                RangeEnd = viewModel.YScaleRangeHigh,
                                ShowRange = true,
                                ShowValueLabels = true,
                                StepFrequency = step,
                                TickFrequency = yScaleRangeTick,
                                SnapsTo = SliderSnapsTo.StepValues,
                                TickPlacement = TickPlacement.BottomRight,
                                ValuePlacement = ValuePlacement.BottomRight,
                            };
                        }
                        // Y-range changes from this slider go to the same handler, which also
                        // calls ChangeChartYScalingSettings.
                        sfRangeSliderYAxisScaleRange_2700.RangeChanged += this.SfRangeSliderYAxisScaleRange_RangeChanged;
                        #endregion

                        #region 加到菜单中

                        // Closing the 2700 menu saves both the top-level rows and, through
                        // SaveHideShowItemsSettings, the valves submenu rows.
                        this.contextMenuControlFor2700.Closed += this.ContextMenuControl_2700_Closed;

                        this.contextMenuControlFor2700.Items.Clear();

                        this.contextMenuControlFor2700.Items.Add(menuItemYAutoScale_For2700);
                        this.contextMenuControlFor2700.Items.Add(new Separator());

                        this.contextMenuControlFor2700.Items.Add(new MenuItem()
                        {
                            Header = viewModel.YAxisScaleRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2700.Items.Add(sfRangeSliderYAxisScaleRange_2700);
                        this.contextMenuControlFor2700.Items.Add(new Separator());

                        this.contextMenuControlFor2700.Items.Add(new MenuItem()
                        {
                            Header = viewModel.ShowingRangeRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2700.Items.Add(sfRangeSliderShowingRangeMinutes_2700);
                        this.contextMenuControlFor2700.Items.Add(new Separator());

                        this.contextMenuControlFor2700.Items.Add(new MenuItem()
                        {
                            Header = viewModel.PollingIntervalRangeSliderLabel,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        });
                        this.contextMenuControlFor2700.Items.Add(sfRangeSliderPollingInterval_2700);
                        this.contextMenuControlFor2700.Items.Add(new Separator());

                        MenuItem showAllItemsMenuItem = new MenuItem()
                        {
                            Header = ShowAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        showAllItemsMenuItem.Click += this.ShowAllItemsMenuItem_2700_Click;
                        this.contextMenuControlFor2700.Items.Add(showAllItemsMenuItem);
                        MenuItem hideAllItemsMenuItem = new MenuItem()
                        {
                            Header = HideAllItemsString,
                            IsCheckable = false,
                            IsChecked = false,
                            StaysOpenOnClick = true,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        hideAllItemsMenuItem.Click += this.HideAllItemsMenuItem_2700_Click;
                        this.contextMenuControlFor2700.Items.Add(hideAllItemsMenuItem);

                        this.contextMenuControlFor2700.Items.Add(new Separator());

                        // Only the names that are not valves go on the top level; the valve names
                        // go into the submenu below. Both sets are read and written through the
                        // same 2700 getter and setter.
                        List<string> hideShowItemNameList = StatusPanelItemsHideShowSettings.GetHideShowAllSettingsNameList_2700_WithoutValves();
                        for (int i = 0; i < hideShowItemNameList.Count; i++)
                        {
                            bool itemIsChecked = !hideShowSettings.GetHideShowSetting_2700_ByItemName(hideShowItemNameList[i]);
                            MenuItem hideShowMenuItem = new MenuItem()
                            {
                                Header = hideShowItemNameList[i],
                                IsCheckable = true,
                                IsChecked = itemIsChecked,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };

                            this.contextMenuControlFor2700.Items.Add(hideShowMenuItem);
                        }
                        #endregion

                        #region 气动阀门的子菜单
                        // Built fresh on every pass, with no null check, and stored in the field
                        // so the bulk toggle and save helpers can find it. It has no IsCheckable,
                        // so it is never treated as a hide/show row itself.
                        subContextMenuFor2700ValvesHideShow = new MenuItem()
                        {
                            Header = valvesMenuItemHeader,
                        };
                        this.contextMenuControlFor2700.Items.Add(subContextMenuFor2700ValvesHideShow);

                        // Valve rows use the same inverted flag rule as the top-level rows: a
                        // checked row stores false.
                        List<string> hideShowItemNameList_Valves = StatusPanelItemsHideShowSettings.GetHideShowAllSettingsNameList_2700_OnlyValves();
                        for (int i = 0; i < hideShowItemNameList_Valves.Count; i++)
                        {
                            bool itemIsChecked = !hideShowSettings.GetHideShowSetting_2700_ByItemName(hideShowItemNameList_Valves[i]);
                            MenuItem hideShowMenuItem = new MenuItem()
                            {
                                Header = hideShowItemNameList_Valves[i],
                                IsCheckable = true,
                                IsChecked = itemIsChecked,
                                StaysOpenOnClick = true,
                                Margin = new Thickness(0, 0, 0, 0),
                            };

                            // Children are added to the submenu rather than to the context menu,
                            // so only HideShowValves and SaveHideShowValvesItemsSettings reach
                            // them.
                            subContextMenuFor2700ValvesHideShow.Items.Add(hideShowMenuItem);
                        }
                        #endregion
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Hide All for the legacy 2600 menu clears every hide/show check mark; nothing is saved
        /// until the menu closes.
        /// </summary>
        private void HideAllItemsMenuItem_Legacy2600_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlForLegacy2600, false);
        }

        private void ShowAllItemsMenuItem_Legacy2600_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlForLegacy2600, true);
        }

        /// <summary>
        /// Writes the legacy 2600 menu's current check marks into the view model's settings.
        /// </summary>
        private void ContextMenuControl_Legacy2600_Closed(object? sender, RoutedEventArgs e)
        {
            this.SaveHideShowItemsSettings(contextMenuControlForLegacy2600);
        }

        /// <summary>
        /// Hide All for the 2600H menu, handled the same way as the legacy 2600 version.
        /// </summary>
        private void HideAllItemsMenuItem_2600H_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlFor2600H, false);
        }

        private void ShowAllItemsMenuItem_2600H_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlFor2600H, true);
        }

        /// <summary>
        /// Save on close for the 2600H menu.
        /// </summary>
        private void ContextMenuControl_2600H_Closed(object? sender, RoutedEventArgs e)
        {
            this.SaveHideShowItemsSettings(contextMenuControlFor2600H);
        }

        /// <summary>
        /// For the 2700 menu, HideShowAllItems also clears the valves submenu through
        /// HideShowValves.
        /// </summary>
        private void HideAllItemsMenuItem_2700_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlFor2700, false);
        }

        private void ShowAllItemsMenuItem_2700_Click(object sender, RoutedEventArgs e)
        {
            HideShowAllItems(contextMenuControlFor2700, true);
        }

        /// <summary>
        /// Save on close for the 2700 menu; this path also saves the valves submenu.
        /// </summary>
        private void ContextMenuControl_2700_Closed(object? sender, RoutedEventArgs e)
        {
            this.SaveHideShowItemsSettings(contextMenuControlFor2700);
        }

        /// <summary>
        /// Shared by all three showing-range sliders. It stores the new value, then copies the
        /// stored value onto the two sliders that did not raise the event. If DataContext is not
        /// the view model, nothing changes and the sliders can drift apart.
        /// </summary>
        private void SfRangeSliderShowingRangeMinutes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DataContext is UC_StatusPanelViewModel viewModel)
            {
                // The cast drops any fraction, so a value of 7.9 would be stored as 7; snapping to
                // steps of 1 normally gives whole numbers already.
                viewModel.ShowingDataRangeMinutes = (int)e.NewValue;

                // The sender is skipped so the slider being dragged is not written back. The other
                // sliders get the view model's value rather than e.NewValue, so they match what
                // was actually stored.
                if (!sender.Equals(sfRangeSliderShowingRangeMinutes_Legacy2600))
                {
                    sfRangeSliderShowingRangeMinutes_Legacy2600?.Value = viewModel.ShowingDataRangeMinutes;
                }
                if (!sender.Equals(sfRangeSliderShowingRangeMinutes_2700))
                {
                    sfRangeSliderShowingRangeMinutes_2700?.Value = viewModel.ShowingDataRangeMinutes;
                }
                if (!sender.Equals(sfRangeSliderShowingRangeMinutes_2600H))
                {
                    sfRangeSliderShowingRangeMinutes_2600H?.Value = viewModel.ShowingDataRangeMinutes;
                }
            }
        }

        /// <summary>
        /// Same mirroring pattern as the showing-range handler, applied to PollingIntervalSeconds
        /// and the three polling sliders.
        /// </summary>
        private void SfRangeSliderPollingInterval_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DataContext is UC_StatusPanelViewModel viewModel)
            {
                viewModel.PollingIntervalSeconds = (int)e.NewValue;

                if (!sender.Equals(sfRangeSliderPollingInterval_Legacy2600))
                {
                    sfRangeSliderPollingInterval_Legacy2600?.Value = viewModel.PollingIntervalSeconds;
                }
                if (!sender.Equals(sfRangeSliderPollingInterval_2700))
                {
                    sfRangeSliderPollingInterval_2700?.Value = viewModel.PollingIntervalSeconds;
                }
                if (!sender.Equals(sfRangeSliderPollingInterval_2600H))
                {
                    sfRangeSliderPollingInterval_2600H?.Value = viewModel.PollingIntervalSeconds;
                }
            }
        }

        /// <summary>
        /// Shared by the three Y-range sliders. It stores both ends, mirrors them onto the other
        /// two sliders, then asks the view model to apply the new Y scaling to the chart.
        /// </summary>
        private void SfRangeSliderYAxisScaleRange_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            if (DataContext is UC_StatusPanelViewModel viewModel)
            {
                // Both ends are stored before any mirroring, so the mirrored sliders read a
                // consistent low/high pair from the view model.
                viewModel.YScaleRangeLow = (double)e.NewStartValue;
                viewModel.YScaleRangeHigh = (double)e.NewEndValue;
                if (!sender.Equals(sfRangeSliderYAxisScaleRange_Legacy2600))
                {
                    sfRangeSliderYAxisScaleRange_Legacy2600?.RangeStart = viewModel.YScaleRangeLow;
                    sfRangeSliderYAxisScaleRange_Legacy2600?.RangeEnd = viewModel.YScaleRangeHigh;
                }
                if (!sender.Equals(sfRangeSliderYAxisScaleRange_2700))
                {
                    sfRangeSliderYAxisScaleRange_2700?.RangeStart = viewModel.YScaleRangeLow;
                    sfRangeSliderYAxisScaleRange_2700?.RangeEnd = viewModel.YScaleRangeHigh;
                }
                if (!sender.Equals(sfRangeSliderYAxisScaleRange_2600H))
                {
                    sfRangeSliderYAxisScaleRange_2600H?.RangeStart = viewModel.YScaleRangeLow;
                    sfRangeSliderYAxisScaleRange_2600H?.RangeEnd = viewModel.YScaleRangeHigh;
                }

                // Runs after all sliders are in step, so the chart is rescaled once with the final
                // range from this event.
                viewModel.ChangeChartYScalingSettings();
            }
        }

        /// <summary>
        /// Shared by all three auto-scale items: store the flag, mirror it, then reapply the
        /// chart's Y scaling.
        /// </summary>
        private void MenuItemYAutoScale_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                SavingAutoScalingSetting(sender, false);

                viewModel.ChangeChartYScalingSettings();
            }
        }

        /// <summary>
        /// In WPF, setting IsChecked on a mirrored item raises that item's own Checked event, so
        /// this handler runs again for it. The cascade ends because items that already hold the new
        /// value raise nothing more.
        /// </summary>
        private void MenuItemYAutoScale_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                SavingAutoScalingSetting(sender, true);

                viewModel.ChangeChartYScalingSettings();
            }
        }

        #region 逻辑

        /// <summary>
        /// Sets every hide/show check item of the given menu to showAll, then passes the call on to
        /// HideShowValves. Only the three known menus are touched; any other menu is ignored.
        /// </summary>
        private void HideShowAllItems(ContextMenu? contextMenu, bool showAll)
        {
            // Reference comparison against the three menus guards the loop, so it never runs over
            // an unknown menu.
            if (contextMenu == contextMenuControlForLegacy2600 ||
                contextMenu == contextMenuControlFor2600H ||
                contextMenu == contextMenuControlFor2700)
            {
                foreach (var item in contextMenu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        // filter out all other items
                        string? header = menuItem.Header as string;
                        // Only checkable rows with a string header are toggled. Headers matching
                        // the button texts or the auto-scale text are excluded, so the auto-scale
                        // setting and the action rows stay as they are.
                        if (header is not null &&
                            header != ShowAllItemsString &&
                            header != HideAllItemsString &&
                            header != CloseHideShowItemsString &&
                            header != AutoScaleItemsString &&
                            menuItem.IsCheckable == true)
                        {
                            menuItem.IsChecked = showAll;
                        }
                    }
                }
            }

            // Called for every menu, but HideShowValves only acts when the menu is the 2700 one.
            HideShowValves(contextMenu, subContextMenuFor2700ValvesHideShow, showAll);
        }

        /// <summary>
        /// Applies showAll to each checkable valve row in the 2700 submenu. It does nothing for the
        /// 2600 menus or when the submenu has not been built. The auto-scale header is not checked
        /// here because the submenu holds no such item.
        /// </summary>
        private void HideShowValves(ContextMenu? contextMenu, MenuItem? subMenuValves, bool showAll)
        {
            if (contextMenu == contextMenuControlFor2700 &&
                subMenuValves == subContextMenuFor2700ValvesHideShow && 
                subMenuValves is not null
                )
            {
                foreach (var item in subMenuValves.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        // filter out all other items
                        string? header = menuItem.Header as string;
                        if (header is not null &&
                            header != ShowAllItemsString &&
                            header != HideAllItemsString &&
                            header != CloseHideShowItemsString &&
                            menuItem.IsCheckable == true)
                        {
                            menuItem.IsChecked = showAll;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a menu closes. It writes each checkable row's negated check mark into the view
        /// model's settings through the setter for that menu's variant, then raises the
        /// showing-options notification. For the 2700 menu it goes on to save the valves submenu.
        /// </summary>
        private void SaveHideShowItemsSettings(ContextMenu? contextMenu)
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                StatusPanelItemsHideShowSettings settings = viewModel.HideShowSettings;
                // The menu reference alone decides which variant's setter is used. Exactly one of
                // these three flags is true for a known menu.
                bool isLegacy2600HideShow = contextMenu == contextMenuControlForLegacy2600;
                bool is2600HHideShow = contextMenu == contextMenuControlFor2600H;
                bool is2700HideShow = contextMenu == contextMenuControlFor2700;

                // The null check comes first, so the loop never runs on a null menu. Menus other
                // than the three known ones are skipped entirely.
                if (contextMenu is not null && (isLegacy2600HideShow || is2700HideShow || is2600HHideShow))
                {
                    foreach (var item in contextMenu.Items)
                    {
                        // Rows that are not checkable, such as captions, Show All/Hide All and the
                        // valves parent, are skipped here. So is every non-MenuItem entry, like
                        // the separators and sliders.
                        if (item is MenuItem menuItem && menuItem.IsCheckable)
                        {
                            string? header = menuItem.Header as string;
                            if (header is not null)
                            {
                                if (isLegacy2600HideShow)
                                {
                                    // The header doubles as the column key, and !IsChecked turns
                                    // the visible check mark back into the stored flag. For
                                    // example, an unchecked row stores true.
                                    settings.SetHideShowSetting_Legacy2600_ByColumnName(header, !menuItem.IsChecked);
                                }
                                else if (is2600HHideShow)
                                {
                                    settings.SetHideShowSetting_2600H_ByColumnName(header, !menuItem.IsChecked);
                                }
                                else if (is2700HideShow)
                                {
                                    settings.SetHideShowSetting_2700_ByColumnName(header, !menuItem.IsChecked);
                                }
                            }
                        }

                    }
                    
                    // The settings are written back through the setter, so the view model applies
                    // the change whether its getter hands out the stored object or a copy.
                    viewModel.HideShowSettings = settings;

                    this.ShowingOptionsManualNotify();
                }

                // This sits outside the block above but still runs only for the 2700 menu, after
                // the top-level rows are saved.
                if (is2700HideShow)
                {
                    SaveHideShowValvesItemsSettings(contextMenu);
                }
            }
        }

        /// <summary>
        /// Saves the valve rows of the 2700 submenu with the same negation rule. It then writes the
        /// settings back and notifies a second time, after the notify for the top-level rows.
        /// </summary>
        private void SaveHideShowValvesItemsSettings(ContextMenu? contextMenu)
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                StatusPanelItemsHideShowSettings settings = viewModel.HideShowSettings;

                if (contextMenu is not null && contextMenu == contextMenuControlFor2700 &&
                    subContextMenuFor2700ValvesHideShow is not null
                    )
                {
                    foreach (var item in subContextMenuFor2700ValvesHideShow.Items)
                    {
                        if (item is MenuItem menuItem && menuItem.IsCheckable)
                        {
                            string? header = menuItem.Header as string;
                            if (header is not null)
                            {
                                // Valve rows go through the same 2700 setter as the top-level
                                // rows, so a valve name and a top-level name share one key space.
                                settings.SetHideShowSetting_2700_ByColumnName(header, !menuItem.IsChecked);
                            }
                        }
                    }

                    viewModel.HideShowSettings = settings;

                    this.ShowingOptionsManualNotify();
                }
            }
        }

        /// <summary>
        /// Stores the auto-scale flag on the view model, then copies it onto the auto-scale items
        /// of the other two menus. Mirroring happens only when the sender is one of the three known
        /// items.
        /// </summary>
        private void SavingAutoScalingSetting(object sender, bool isAutoScaling)
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                viewModel.YScaleAutoScaling = isAutoScaling;
                // Any other sender still updates the view model above, but no menu item is
                // mirrored.
                if (sender == menuItemYAutoScale_ForLegacy2600 || 
                    sender == menuItemYAutoScale_For2600H ||
                    sender == menuItemYAutoScale_For2700)
                {
                    // The sender already shows the new state. Setting the other two items raises
                    // their Checked or Unchecked events, which re-enter the handlers until every
                    // item matches.
                    if (sender != menuItemYAutoScale_ForLegacy2600)
                    {
                        menuItemYAutoScale_ForLegacy2600?.IsChecked = viewModel.YScaleAutoScaling;
                    }
                    if (sender != menuItemYAutoScale_For2600H)
                    {
                        menuItemYAutoScale_For2600H?.IsChecked = viewModel.YScaleAutoScaling;
                    }
                    if (sender != menuItemYAutoScale_For2700)
                    {
                        menuItemYAutoScale_For2700?.IsChecked = viewModel.YScaleAutoScaling;
                    }
                }
            }
        }

        /// <summary>
        /// Central place for raising the view model's showing-options change after hide/show
        /// settings are saved. It does nothing when DataContext is not the view model.
        /// </summary>
        private void ShowingOptionsManualNotify()
        {
            if (this.DataContext is UC_StatusPanelViewModel viewModel)
            {
                viewModel.SafeNotifyShowingOptionsChanged();
            }
        }

        #endregion
        #endregion
    }
}
