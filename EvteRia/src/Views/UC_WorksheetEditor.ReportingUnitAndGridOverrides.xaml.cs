/*
 * Registers three dependency properties for the worksheet editor, saves the current reporting unit
 * settings through the EvteRia data context, refreshes the worksheet items grid view, and defines
 * two Syncfusion grid customizations. GridSelectionControllerExt makes the Delete key set the
 * current cell's bound value to null, and passes every other key to the base controller.
 * CustomPrintManager sizes the printed header row from the tallest wrapped header text plus
 * padding, and restyles each header TextBlock for print. Both classes work only through the grid
 * passed to their constructors.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Tools.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelmeTia;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using WelmeTia.Utilities;
using System.Printing;


namespace EvteRia.Views
{
    /// <summary>
    /// UC_WorksheetEditor.xaml 的互動邏輯
    /// </summary>
    public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
    {
        #region properties


        /// <summary>
        /// CurrentWorksheet and CurrentMethod route every new value through change and coerce
        /// callbacks, and AffectsRender makes each change request a re-render.
        /// </summary>
        public static readonly DependencyProperty CurrentWorksheetProperty = DependencyProperty.Register("CurrentWorksheet", typeof(SyrelorWorksheet), typeof(UC_WorksheetEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnCurrentWorksheetChanged, OnCurrentWorksheetCoerced));
        public static readonly DependencyProperty CurrentMethodProperty = DependencyProperty.Register("CurrentMethod", typeof(EPA_Method), typeof(UC_WorksheetEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnCurrentMethodChanged, OnCurrentMethodCoerced));
        /// <summary>
        /// No callbacks are registered here, so setting CurrentAutoComplete only stores the value
        /// and requests a render.
        /// </summary>
        public static readonly DependencyProperty CurrentAutoCompleteProperty = DependencyProperty.Register("CurrentAutoComplete", typeof(AutoComplete), typeof(UC_WorksheetEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null, null));


        #endregion

        #region update reporting unit settings

        /// <summary>
        /// The update's exceptions are caught and logged here, so an awaiting caller never sees a
        /// failure and cannot tell whether the save took effect.
        /// </summary>
        private async Task SaveCurrentReportingUnitSettingsAsync()
        {
            // Nothing is saved when there is no EvteRia data context.
            if (DataContextEvteRia is not null)
            {
                try
                {
                    await DataContextEvteRia.UpdateReportingUnitSettingsAsync(CurrentReportingUnitSettings, 3_600_000);//一小時
                }
                catch (Exception ex)
                {
                    // Both Logger and the logger it returns are null-checked, so without a logger
                    // the error is dropped silently.
                    Logger?.GetLogger(typeof(UC_WorksheetEditor))?.ERROR($"Error in UpdateReportingUnitSettingsAsync: {ex.Message}");
                }
            }
        }

        #endregion

        private void RefreshWorksheetItemsView()
        {
            // Does nothing until the grid and its view exist.
            sfDataGridWorksheetItems?.View?.Refresh();
        }

        #region custom class overridding
        public class GridSelectionControllerExt : GridSelectionController
        {
            public GridSelectionControllerExt(SfDataGrid grid)
                : base(grid)
            {
            }

            protected override void ProcessKeyDown(KeyEventArgs args)
            {
                try
                {
                    //Empty the Current CellValue when Delete key is pressed.
                    if (args.Key == Key.Delete)
                    {
                        // The record comes from the selected row index, and the column comes from
                        // the current cell's column index used directly as an index into Columns.
                        var item = base.DataGrid.View.Records[base.DataGrid.SelectedIndex].Data;
                        // Only a non-null value is overwritten with null, so Delete on an empty
                        // cell changes nothing; Delete never reaches the base handler.
                        if (base.DataGrid.View.GetPropertyAccessProvider().GetValue(item, base.DataGrid.Columns[base.CurrentCellManager.CurrentCell.ColumnIndex].MappingName) != null)
                        {
                            string mappingName = base.DataGrid.Columns[base.CurrentCellManager.CurrentCell.ColumnIndex].MappingName;
                                base.DataGrid.View.GetItemProperties().SetValue(item, null, mappingName);
                        }
                    }
                    else
                    {
                        //process key presses as normal
                        base.ProcessKeyDown(args);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during key handling goes to DebugTools instead of propagating
                    // into the grid.
                    DebugTools.HandleException(ex);
                }
            }
        }

        public class CustomPrintManager : GridPrintManager
        {
            public CustomPrintManager(SfDataGrid grid) : base(grid)
            { }

            /// <summary>
            /// Only header rows are sized here; for example, headers measuring 16 and 32 units high
            /// give 32 + 2 × 5 = 42.
            /// </summary>
            protected override double GetRowHeight(object record, int rowindex, RowType rowtype)
            {
                if (rowtype == RowType.HeaderRow)
                {
                    double headerHeight = 0;
                    double cellPadding;
                    foreach (string mappingName in dataGrid.Columns.Select(a => a.MappingName))
                    {
                        // This calls the override below, so wrapping is already on when the header
                        // is measured at its column width with unbounded height; headers that are
                        // not TextBlocks are skipped, leaving a height of 10 if none are.
                        var textBlock = GetColumnHeaderElement(mappingName) as TextBlock;
                        if (textBlock != null)
                        {
                            textBlock.Measure(new Size(GetColumnWidth(mappingName), double.PositiveInfinity));
                            if (headerHeight < textBlock.DesiredSize.Height)
                                headerHeight = textBlock.DesiredSize.Height;
                        }
                    }
                    cellPadding = 5;
                    return headerHeight + 2 * cellPadding;
                }
                return base.GetRowHeight(record, rowindex, rowtype);
            }

            protected override UIElement GetColumnHeaderElement(string mappingName)
            {
                var headerTextBlock = base.GetColumnHeaderElement(mappingName) as TextBlock;
                if (headerTextBlock != null)
                {
                    // A transparent background, column alignments and wrap-with-ellipsis give
                    // printed headers the same layout the measurement above assumed.
                    headerTextBlock.Background = new SolidColorBrush(Colors.Transparent);
                    headerTextBlock.VerticalAlignment = dataGrid.Columns[mappingName].VerticalAlignment;
                    headerTextBlock.HorizontalAlignment = dataGrid.Columns[mappingName].HorizontalHeaderContentAlignment;
                    headerTextBlock.TextWrapping = TextWrapping.Wrap;
                    headerTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;

                    return headerTextBlock;
                }

                // When the base element is not a TextBlock, the base method is called a second
                // time and that result is returned unchanged.
                return base.GetColumnHeaderElement(mappingName);
            }
        }


        #endregion

    }
}
