/*
 * Shows a worksheet's standard curve and its calibration and QC sample rows in a dialog, and
 * prints them. ShowStandardCurve clones the worksheet, applies the reporting units and checks that
 * calibration data exist. It then selects the calibration type's radio button, refreshes and shows
 * the dialog. All computed properties read only CurrentWorksheetClone and are rebuilt on every
 * read. RefreshView raises change notifications for them and also pushes axis ranges, series
 * sources, colours and dash arrays straight into the named chart controls. Radio buttons and the
 * invalidate menu change the clone, call ReCalculateAll and then RefreshView again. Printing
 * renders the chart to a bitmap and builds a FlowDocument with the chart, the calibration text and
 * a row table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.UI.Xaml.Grid;
using EvteRia.Model;
using EvteRia.Utilities;
using EvteRia.ViewModel;
using WelmeTia.Data.DataProcess;
using WelmeTia.Devices;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.QC;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using Point = System.Windows.Point;
using TextAlignment = System.Windows.TextAlignment;

namespace EvteRia.Views
{
    public partial class ShowStandardCurveView : BaseView
    {
        /// <summary>
        /// Static series label; RefreshView assigns it to the calibration factor line, and it is
        /// raised in change notifications for bindings.
        /// </summary>
        public static string CalibrationFactorLabel
        {
            get
            {
                return "Calibration Factor";
            }
        }

        /// <summary>
        /// Static series label that RefreshView assigns to the regression (slope) line series.
        /// </summary>
        public static string LinearRegressionLabel
        {
            get
            {
                return "Linear Regression";
            }
        }

        /// <summary>
        /// this value become one more decimal place on the standard curve x-axis label... as of SfChart ver18.X, there is no method to change it. 
        /// </summary>
        public static double Coef_For_XAXis_MinScaleBug
        {
            // Worked example: a standard labeled 0.05 is plotted at x = 0.05 × 1E4 = 500, and the
            // axis maximum and both calibration line end points use the same scale.
            get
            {
                return 1E4;
            }
        }

        /// <summary>
        /// Constructor of the dialog.
        /// </summary>
        public ShowStandardCurveView()
        {
            // Both get-only values are set before InitializeComponent so that XAML bindings
            // already see them; neither property raises change notifications.
            this.HyperLinkTextSize = BaseViewModel.HyperLinkTextSize;
            // WPF dash pattern of two stroke-widths on, one off; GetDashArrayForStandardsLine uses
            // it for the line of the calibration type that is not selected.
            this.NonSelectedCalibrationLineStrokeDashArray = new DoubleCollection([2, 1]);
            this.InitializeComponent();
        }

        public string CalibrationInfo
        {
            get
            {
                // Returns empty text until ShowStandardCurve has stored a clone that has a primary
                // species calibration result.
                if (this.CurrentWorksheetClone is null || this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult is null)
                {
                    return string.Empty;
                }

                // The imported-calibration flag is passed so the result can format its text for
                // that case.
                return this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult.ToStringForStandardChartView(this.CurrentWorksheetClone.IsUsingImportedCalibration);
            }
        }

        public string CalibrationInfoForPrint
        {
            get
            {
                // Same guard as CalibrationInfo, but the printable text goes into the FlowDocument
                // built by GenerateFlowDocument.
                if (this.CurrentWorksheetClone is null || this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult is null)
                {
                    return string.Empty;
                }

                return this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult.ToStringForStandardChartViewPrint(this.CurrentWorksheetClone.IsUsingImportedCalibration);
            }
        }

        public bool IsAqueousMethod
        {
            get
            {
                // False when no worksheet is loaded, so HiddenAqueousColumn and
                // HiddenGaseousColumn are then both true.
                return this.CurrentWorksheetClone is not null && this.CurrentWorksheetClone.IsAqueousMethod;
            }
        }

        public bool HiddenAqueousColumn
        {
            get
            {
                // Inverse flag for column bindings: true hides the aqueous-only grid columns.
                return !this.IsAqueousMethod;
            }
        }

        public bool IsGaseousMethod
        {
            get
            {
                return this.CurrentWorksheetClone is not null && this.CurrentWorksheetClone.IsGaseousMethod;
            }
        }

        public bool HiddenGaseousColumn
        {
            get
            {
                // Inverse flag for column bindings: true hides the gaseous-only grid columns.
                return !this.IsGaseousMethod;
            }
        }

        private static string CurrentTitleBase
        {
            get
            {
                return "Standard Curve for ";
            }
        }

        public string CurrentTitle
        {
            get
            {
                // With no worksheet loaded the name is empty, so the title is just the base text.
                return CurrentTitleBase + this.CurrentWorksheetName;
            }
        }

        public string CurrentWorksheetName
        {
            get
            {
                if (this.CurrentWorksheetClone is null)
                {
                    return string.Empty;
                }
                return this.CurrentWorksheetClone.SyrelorWorksheetName;
            }
        }

        /// <summary>
        /// Copy of the worksheet passed to ShowStandardCurve; every property and handler in this
        /// view reads and edits this copy, never the passed object.
        /// </summary>
        public SyrelorWorksheet? CurrentWorksheetClone { get; set; }

        /// <summary>
        /// Rows for the main grid and the printed table: finished rows except Clean, built as a new
        /// collection on each read.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetItem> CurrentAll_Calibration_QC_Items_ForDataGrid
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    ObservableCollection<SyrelorWorksheetItem> result = [];

                    // Deferred LINQ query over the clone's items; it is evaluated only when the
                    // foreach below runs.
                    var items = this.CurrentWorksheetClone.Items.Where(a => a.IsFinished && a.SampleType is not SampleTypeOf26002700.Clean);

                    // With an imported calibration, the worksheet's own standards and calibration
                    // blanks are replaced by the imported calibration rows.
                    if (this.CurrentWorksheetClone.IsUsingImportedCalibration)
                    {
                        items = items
                            .Where(a =>
                                a.SampleType is not SampleTypeOf26002700.Blank_Calibration
                                && a.SampleType is not SampleTypeOf26002700.Standard
                                );

                        // Imported rows are placed first and the remaining worksheet rows after
                        // them, so they lead the grid and the print table.
                        var itemList = this.CurrentWorksheetClone.ImportedCalibrationSampleRows.ToList();
                        itemList.AddRange(items);
                        items = itemList;
                    }

                    foreach (var item in items)
                    {
                        result.Add(item);
                    }
                    return result;
                }
                return [];
            }
        }

        /// <summary>
        /// Finished rows that are neither Clean, a blank nor a standard, that is, the other QC and
        /// sample rows.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetItem> CurrentAllOther_QC_Items_ForDataGrid
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    ObservableCollection<SyrelorWorksheetItem> result = [];
                    var itemsCollection = this.CurrentWorksheetClone.Items.Where(a =>
                            a.IsFinished &&
                            a.SampleType is not SampleTypeOf26002700.Clean &&
                            a.SampleType is not SampleTypeOf26002700.Blank_Calibration &&
                            a.SampleType is not SampleTypeOf26002700.Blank_Prepared &&
                            a.SampleType is not SampleTypeOf26002700.Standard);

                    foreach (var item in itemsCollection)
                    {
                        result.Add(item);
                    }
                    return result;
                }
                return [];
            }
        }

        /// <summary>
        /// Finished blanks and standards; prepared blanks are kept even when an imported
        /// calibration is used.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetItem> CurrentAll_Blanks_Standards_Items_ForDataGrid
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    ObservableCollection<SyrelorWorksheetItem> result = [];

                    var items = this.CurrentWorksheetClone.Items.Where(a =>
                            a.IsFinished &&
                            (
                                a.SampleType is SampleTypeOf26002700.Blank_Calibration
                                || a.SampleType is SampleTypeOf26002700.Blank_Prepared
                                || a.SampleType is SampleTypeOf26002700.Standard
                            )
                        );

                    // Imported calibration: worksheet standards and calibration blanks are dropped
                    // and the imported rows are put in front.
                    if (this.CurrentWorksheetClone.IsUsingImportedCalibration)
                    {
                        items = items
                            .Where(a =>
                                a.SampleType is not SampleTypeOf26002700.Standard
                                && a.SampleType is not SampleTypeOf26002700.Blank_Calibration
                                );

                        var itemList = this.CurrentWorksheetClone.ImportedCalibrationSampleRows.ToList();

                        itemList.AddRange(items);
                        items = itemList;
                    }

                    foreach (var item in items)
                    {
                        result.Add(item);
                    }
                    return result;
                }
                return [];
            }
        }

        /// <summary>
        /// Standards shown in the grid; only IsFinished is checked, so invalidated standards still
        /// count.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetItem> CurrentAll_Standards_Items_ForDataGrid
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    ObservableCollection<SyrelorWorksheetItem> result = [];

                    IEnumerable<SyrelorWorksheetItem>? items;

                    // Standards come from either the worksheet's items or the imported calibration
                    // rows, never both.
                    if (!this.CurrentWorksheetClone.IsUsingImportedCalibration)
                    {
                        items = this.CurrentWorksheetClone.Items.Where(a =>
                            a.IsFinished && a.SampleType is SampleTypeOf26002700.Standard);
                    }
                    else
                    {
                        items = this.CurrentWorksheetClone.ImportedCalibrationSampleRows.Where(a =>
                            a.IsFinished && a.SampleType is SampleTypeOf26002700.Standard);
                    }

                    foreach (var item in items)
                    {
                        result.Add(item);
                    }
                    return result;
                }
                return [];
            }
        }

        /// <summary>
        /// Standards used for the curve: IsFinishedAndValid excludes invalidated ones, so toggling
        /// a row's validity changes the chart points and the X-axis range.
        /// </summary>
        public ObservableCollection<SyrelorWorksheetItem> CurrentAll_Standards_Items_ForCalculating
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    ObservableCollection<SyrelorWorksheetItem> result = [];

                    IEnumerable<SyrelorWorksheetItem>? items;

                    if (!this.CurrentWorksheetClone.IsUsingImportedCalibration)
                    {
                        items = this.CurrentWorksheetClone.Items.Where(a =>

                            a.IsFinishedAndValid && a.SampleType is SampleTypeOf26002700.Standard);
                    }
                    else
                    {
                        items = this.CurrentWorksheetClone.ImportedCalibrationSampleRows.Where(a =>

                            a.IsFinishedAndValid && a.SampleType is SampleTypeOf26002700.Standard);
                    }



                    foreach (var item in items)
                    {
                        result.Add(item);
                    }
                    return result;
                }
                return [];
            }
        }

        /// <summary>
        /// Chart points from the valid standards: peak area is converted from V to mV, and the
        /// labeled value is multiplied by Coef_For_XAXis_MinScaleBug to match the scaled X axis.
        /// </summary>
        public ObservableCollection<StandardChartPoint> StandardChartPoints_ForChartShow
        {
            get
            {
                var result = new ObservableCollection<StandardChartPoint>();

                var items = this.CurrentAll_Standards_Items_ForCalculating;

                // An empty standards set yields an empty collection, so the chart shows no points.
                if (items.Any())
                {
                    foreach (var item in items)
                    {
                        result.Add(new StandardChartPoint()
                        {
                            PointName = item.SampleName,
                            PeakArea = item.PeakAreaForPrimarySpeciesVolt * Calculations.AreaUnit_V_to_MV_ConvertingCoef,
                            LabeledValue = item.LabeledValue * Coef_For_XAXis_MinScaleBug
                        });
                    }
                }
                return result;
            }
        }

        public double XAxisMax_ForChartShow
        {
            get
            {
                // Chart-scale maximum, e.g. 11 × 1E4 = 110000 when XAxisMax_ForCalc is 11.
                return this.XAxisMax_ForCalc * Coef_For_XAXis_MinScaleBug;
            }
        }

        public double XAxisMax_ForCalc
        {
            get
            {
                // Largest valid labeled value plus 10% headroom, e.g. standards 2, 5 and 10 give
                // 11. With no valid standards, DefaultIfEmpty yields 0, so the maximum is 0.
                return this.CurrentAll_Standards_Items_ForCalculating.Select(a => a.LabeledValue).DefaultIfEmpty().Max() * 1.1;
            }
        }

        public double XAxisMin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Two-point line from the origin to the chart-scaled X maximum, with its height taken from
        /// the mean calibration factor.
        /// </summary>
        public List<DataPoint> Line_CalibrationFactor
        {
            get
            {
                return [
                    new DataPoint(0, 0),
                new DataPoint(this.XAxisMax_ForChartShow,
                    this.YAxisMax_CalibrationFactor)];
            }
        }

        /// <summary>
        /// Same line shape as Line_CalibrationFactor, but its height comes from the regression
        /// slope.
        /// </summary>
        public List<DataPoint> Line_Slope
        {
            get
            {
                return [
                    new DataPoint(0,0),
                new DataPoint(this.XAxisMax_ForChartShow,
                    this.YAxisMax_Slope)];
            }
        }

        /// <summary>
        /// Returns 1.0 when no worksheet or calibration result exists, matching the fallback in
        /// CalcYAxisMax.
        /// </summary>
        public double YAxisMax_CalibrationFactor
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    var calibrationResult = this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult;
                    if (calibrationResult is not null)
                    {
                        return this.CalcYAxisMax(calibrationResult.MeanCalibrationFactor);
                    }
                }
                return 1.0;
            }
        }

        public double YAxisMax_Slope
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    var calibrationResult = this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult;
                    if (calibrationResult is not null)
                    {
                        return this.CalcYAxisMax(calibrationResult.CalibrationSlope);
                    }
                }
                return 1.0;
            }
        }

        /// <summary>
        /// Y-axis top for the chart, based on whichever factor or slope the calibration settings
        /// select.
        /// </summary>
        public double YAxisMax
        {
            get
            {
                return CalcYAxisMax(this.Cal_Or_Slope);
            }
        }

        /// <summary>
        /// Predicts the peak area at the unscaled X maximum: X max × factor or slope, plus the mean
        /// system blank peaks, multiplied by a unit coefficient for gaseous methods, then truncated
        /// to an integer.
        /// </summary>
        public double CalcYAxisMax(double cal_or_slope)
        {
            if (this.CurrentWorksheetClone is not null)
            {
                var calibrationResult = this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult;

                if (calibrationResult is not null)
                {
                    if (this.CurrentWorksheetClone.IsAqueousMethod)
                    {
                        // Aqueous example: XAxisMax_ForCalc 11, slope 2 and blank peaks 3 give
                        // (int)(11 × 2 + 3) = 25; fractions are dropped, not rounded.
                        return (int)(this.XAxisMax_ForCalc * cal_or_slope + calibrationResult.MeanSystemBlankPeaks);
                    }
                    else if (this.CurrentWorksheetClone.IsGaseousMethod)
                    {
                        // Gaseous: the extra coefficient converts from labeled units into final
                        // units before the blank peaks are added.
                        return (int)(this.XAxisMax_ForCalc * cal_or_slope * Calculations.Coefficient_LabeledUnit_To_FinalUnit_Gaseous + calibrationResult.MeanSystemBlankPeaks);
                    }
                    else
                    {
                        // A worksheet that is neither aqueous nor gaseous is not handled and
                        // throws here, which also affects YAxisMax and both line end points.
                        throw new NotImplementedException();
                    }
                }
            }
            // Fallback axis top of 1 when there is no worksheet or calibration result.
            return 1.0;
        }

        public double YAxisMin
        {
            get
            {
                return 0;
            }
        }

        public int HyperLinkTextSize { get; }

        /// <summary>
        /// Mean calibration factor or regression slope, depending on the calibration type in the
        /// clone's settings; 1.0 when either is missing.
        /// </summary>
        public double Cal_Or_Slope
        {
            get
            {
                if (this.CurrentWorksheetClone is not null)
                {
                    var calibrationResult = this.CurrentWorksheetClone.PrimarySpeciesCalibrationResult;
                    if (calibrationResult is not null)
                    {
                        var calSettings = this.CurrentWorksheetClone.CalibrationSettings;
                        if (calSettings is not null)
                        {
                            if (calSettings.CalibrationType is CalibrationType.Calibration_Factor)
                            {
                                return calibrationResult.MeanCalibrationFactor;
                            }
                            else if (calSettings.CalibrationType is CalibrationType.LinearLeastSquare_Without_YIntercept)
                            {
                                return calibrationResult.CalibrationSlope;
                            }
                            else
                            {
                                // Any other calibration type throws, so YAxisMax cannot be
                                // computed for it.
                                throw new NotImplementedException();
                            }
                        }
                    }
                }
                return 1.0;
            }
        }

        public bool IsLightTheme
        {
            get
            {
                // Derived from the inherited CurrentTheme, which ShowStandardCurve sets before
                // refreshing.
                return BaseViewModel.CheckIfThemeIsLight(this.CurrentTheme);
            }
        }

        /// <summary>
        /// Lighter blue on dark themes and dark blue on light themes, so the line stays visible
        /// against the chart background.
        /// </summary>
        public SolidColorBrush CalFactor_LineColor
        {
            get
            {
                if (!this.IsLightTheme)
                {
                    return new SolidColorBrush(Colors.CadetBlue);
                }
                else
                {
                    return new SolidColorBrush(Colors.DarkBlue);
                }
            }
        }

        /// <summary>
        /// Green line on dark themes and dark green on light themes for the regression line.
        /// </summary>
        public SolidColorBrush Slope_LineColor
        {
            get
            {
                if (!this.IsLightTheme)
                {
                    return new SolidColorBrush(Colors.Green);
                }
                else
                {
                    return new SolidColorBrush(Colors.DarkGreen);
                }
            }
        }

        /// <summary>
        /// Dash pattern for the calibration factor line: solid style when it is the selected type,
        /// dashed otherwise.
        /// </summary>
        public DoubleCollection CalFactor_LineDashArray
        {
            get
            {
                return this.GetDashArrayForStandardsLine(CalibrationType.Calibration_Factor);
            }
        }

        public DoubleCollection Slope_LineDashArray
        {
            get
            {
                return this.GetDashArrayForStandardsLine(CalibrationType.LinearLeastSquare_Without_YIntercept);
            }
        }

        /// <summary>
        /// Falls back to Calibration_Factor with no worksheet; passed to the chart image export so
        /// the printed legend matches the on-screen dash styles.
        /// </summary>
        public CalibrationType CurrentCalibrationType
        {
            get
            {
                // Reads the worksheet's own CalibrationType property, not
                // CalibrationSettings.CalibrationType used elsewhere in this view.
                if (this.CurrentWorksheetClone is null) return CalibrationType.Calibration_Factor;

                return this.CurrentWorksheetClone.CalibrationType;
            }
        }

        /// <summary>
        /// Compares the requested line's type with the type in the clone's settings, e.g. settings
        /// on Calibration_Factor gives the selected style for that line and the 2-1 dash for the
        /// slope line.
        /// </summary>
        public DoubleCollection GetDashArrayForStandardsLine(CalibrationType calibrationType)
        {
            bool isSelected = false;
            if (this.CurrentWorksheetClone is not null)
            {
                var calSettings = this.CurrentWorksheetClone.CalibrationSettings;

                if (calSettings is not null)
                {
                    if (calSettings.CalibrationType is CalibrationType.Calibration_Factor)
                    {
                        if (calibrationType is CalibrationType.Calibration_Factor)
                        {
                            isSelected = true;
                        }
                        else
                        {
                            isSelected = false;
                        }
                    }
                    else if (calSettings.CalibrationType is CalibrationType.LinearLeastSquare_Without_YIntercept)
                    {
                        if (calibrationType is CalibrationType.LinearLeastSquare_Without_YIntercept)
                        {
                            isSelected = true;
                        }
                        else
                        {
                            isSelected = false;
                        }
                    }
                    else
                    {
                        // An unhandled calibration type in the settings throws instead of picking
                        // a style.
                        throw new NotImplementedException();
                    }

                    if (!isSelected)
                    {
                        return this.NonSelectedCalibrationLineStrokeDashArray;
                    }
                }
            }
            // Also returned when there is no worksheet or no settings, so both lines then use the
            // selected style.
            return this.SelectedCalibrationLineStrokeDashArray;
        }

        /// <summary>
        /// Dash arrays for unselected and selected calibration lines; both are also given to the
        /// chart image export for printing.
        /// </summary>
        private DoubleCollection NonSelectedCalibrationLineStrokeDashArray { get; }
        private DoubleCollection SelectedCalibrationLineStrokeDashArray { get; }
        /// <summary>
        /// Reporting units passed to ShowStandardCurve; used for column headers and applied to each
        /// cloned item.
        /// </summary>
        private ReportingUnitSettings? AssignedReportingUnitSettings { get; set; }
        public string GaseousRawResultHeader
        {
            get
            {
                // A null string concatenates as empty, so without reporting settings the header
                // reads "Raw Result ()".
                return "Raw Result (" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.RawResultGaseousReportingUnit)) + ")";
            }
        }

        public string GaseousGrossConcentrationHeader
        {
            get
            {
                // Header for the gaseous gross concentration column; empty unit parentheses when
                // no reporting settings are assigned.
                return "Gross Concentration (" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.GrossConcentrationGaseousReportingUnit)) + ")";
            }
        }

        public string AqueousFinalResultHeader
        {
            get
            {
                // Header for the aqueous final result column, using the aqueous final result
                // reporting unit.
                return "Final Result (" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.FinalResultAqueousReportingUnit)) + ")";
            }
        }

        public string StandCurveTitleHeader
        {
            get
            {
                // The suffix is added only when a loaded worksheet uses an imported calibration.
                if (this.CurrentWorksheetClone is null || !this.CurrentWorksheetClone.IsUsingImportedCalibration)
                {
                    return "Standard Curve for " + this.CurrentWorksheetName;
                }
                return "Standard Curve for " + this.CurrentWorksheetName + " (Using Imported Calibration)";
            }
        }

        /// <summary>
        /// Entry point: loads a worksheet into the dialog and shows it modally, or returns early
        /// without showing anything when the worksheet, its settings or its calibration data are
        /// missing.
        /// </summary>
        public void ShowStandardCurve(string currentTheme, SyrelorWorksheet syrelorWorksheet, ReportingUnitSettings? assignedReportingUnitSettings)
        {
            // Compared before CurrentTheme is overwritten; otherwise the change could never be
            // detected.
            bool themeChanged = !this.CurrentTheme.Equals(currentTheme);

            this.CurrentTheme = currentTheme;

            // Before the window has loaded, OnLoaded applies the theme instead.
            if (this.IsLoaded && themeChanged)
            {
                this.SwitchTheme(this.CurrentTheme);
            }

            if (syrelorWorksheet is not null)
            {
                if (syrelorWorksheet.CalibrationSettings is not null)
                {
                    this.AssignedReportingUnitSettings = assignedReportingUnitSettings;
                    // The copy is taken before anything else reads it, because every bound
                    // property and handler works on CurrentWorksheetClone.
                    this.CurrentWorksheetClone = (SyrelorWorksheet)syrelorWorksheet.Clone();
                    //还原一次报告单位， 避免影响当前界面
                    foreach (var item in this.CurrentWorksheetClone.Items)
                    {
                        // Each cloned item gets the same reporting settings, so its result strings
                        // use the units named in the column headers.
                        item.SetReportingUnitSettings(this.AssignedReportingUnitSettings);
                    }

                    //Check If calibration samples exist
                    if (!this.CurrentWorksheetClone.IsUsingImportedCalibration && this.CurrentAll_Standards_Items_ForDataGrid.Count < 1) { return; }
                    // An imported-calibration worksheet without imported data, or a normal
                    // worksheet without finished standards, leaves the dialog hidden.
                    if (this.CurrentWorksheetClone.IsUsingImportedCalibration && !this.CurrentWorksheetClone.HasImportedCalibration) { return; }

                    // Selecting the radio button raises its Checked handler if it was not already
                    // checked, which runs SwitchCalibrationType and recalculates the clone before
                    // the refresh below.
                    if (syrelorWorksheet.CalibrationSettings.CalibrationType is CalibrationType.Calibration_Factor)
                    {
                        this.radioBtnCalibrationFactor.IsChecked = true;
                    }
                    else if (syrelorWorksheet.CalibrationSettings.CalibrationType is CalibrationType.LinearLeastSquare_Without_YIntercept)
                    {
                        this.radioBtnLinearRegression.IsChecked = true;
                    }

                    // Refresh runs before ShowDialog, which blocks until the window is hidden or
                    // closed.
                    this.RefreshView();

                    this.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Re-evaluates everything the view shows: raises change notifications, then sets chart
        /// axes, series sources, colours, dash arrays and labels directly on the named controls.
        /// </summary>
        private void RefreshView()
        {
            // Every listed getter rebuilds its value on each read, so these notifications give
            // bindings fresh collections and numbers.
            this.OnPropertyChanged("CurrentWorksheetClone");
            this.OnPropertyChanged("CurrentWorksheetName");
            this.OnPropertyChanged("CurrentTitle");
            this.OnPropertyChanged("HiddenGaseousColumn");
            this.OnPropertyChanged("HiddenAqueousColumn");
            this.OnPropertyChanged("CalibrationInfo");
            this.OnPropertyChanged("CurrentAll_Calibration_QC_Items_ForDataGrid");
            this.OnPropertyChanged("CurrentAllOther_QC_Items_ForDataGrid");
            this.OnPropertyChanged("CurrentAll_Blanks_Standards_Items_ForDataGrid");
            this.OnPropertyChanged("CurrentAll_Standards_Items_ForCalculating");
            this.OnPropertyChanged("GaseousRawResultHeader");
            this.OnPropertyChanged("GaseousGrossConcentrationHeader");
            this.OnPropertyChanged("AqueousFinalResultHeader");


            //StandardCurve
            this.OnPropertyChanged("YAxisMax");
            this.OnPropertyChanged("XAxisMax_ForCalc");
            this.OnPropertyChanged("XAxisMax_ForChartShow");
            this.OnPropertyChanged("YAxisMin");
            this.OnPropertyChanged("XAxisMin");
            this.OnPropertyChanged("StandardChartPoints_ForChartShow");
            this.OnPropertyChanged("Line_CalibrationFactor");
            this.OnPropertyChanged("Line_Slope");
            this.OnPropertyChanged("CalFactor_LineColor");
            this.OnPropertyChanged("Slope_LineColor");
            this.OnPropertyChanged("CalFactor_LineDashArray");
            this.OnPropertyChanged("Slope_LineDashArray");
            this.OnPropertyChanged("CalibrationFactorLabel");
            this.OnPropertyChanged("LinearRegressionLabel");
            this.OnPropertyChanged("StandCurveTitleHeader");

            // The header text block is set directly as well as being notified, so it updates
            // without depending on a binding.
            this.textBlockStandardCurveHeader.Text = this.StandCurveTitleHeader;

            // Axis ranges are pushed directly so the chart rescales even though the getters raise
            // no notifications of their own.
            this.numericalAxisForXAxis.Maximum = this.XAxisMax_ForChartShow;
            this.numericalAxisForXAxis.Minimum = this.XAxisMin;

            this.numericalAxisForYAxis.Maximum = this.YAxisMax;
            this.numericalAxisForYAxis.Minimum = this.YAxisMin;


            // Each read of StandardChartPoints_ForChartShow builds a new collection, so the axis
            // labels and the scatter series get separate but equal point lists.
            this.numericalAxisForXAxis.LabelsSource = this.StandardChartPoints_ForChartShow;

            this.scatterSeriesForCurveChart.ItemsSource = this.StandardChartPoints_ForChartShow;

            // The line sources are rebuilt each time, so a changed calibration type or axis range
            // moves the line end points.
            this.lineSeriesForCalibrationFactor.ItemsSource = this.Line_CalibrationFactor;
            this.lineSeriesForSlope.ItemsSource = this.Line_Slope;

            this.lineSeriesForCalibrationFactor.Interior = this.CalFactor_LineColor;
            this.lineSeriesForSlope.Interior = this.Slope_LineColor;

            this.lineSeriesForCalibrationFactor.StrokeDashArray = this.CalFactor_LineDashArray;
            this.lineSeriesForSlope.StrokeDashArray = this.Slope_LineDashArray;

            this.lineSeriesForCalibrationFactor.Label = CalibrationFactorLabel;
            this.lineSeriesForSlope.Label = LinearRegressionLabel;

            // The chart border uses the print button's foreground brush, so it follows the current
            // theme's text colour.
            this.sfChartStandardsCurve.BorderThickness = new Thickness(0.2);
            this.sfChartStandardsCurve.BorderBrush = this.buttonAdvPrint.Foreground;

            // Runs synchronously on the UI dispatcher; null-conditionals skip the refresh when the
            // grid or its view does not exist yet.
            Application.Current.Dispatcher.Invoke(
            () =>
            {
                this.sfDataGridCal_QC_SampleRows?.View?.Refresh();
            });
        }

        /// <summary>
        /// Applies the theme stored by ShowStandardCurve once the window exists, then fills the
        /// chart and grids.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SwitchTheme(this.CurrentTheme);
            this.RefreshView();
        }

        /// <summary>
        /// Closing the window only hides it unless the application is exiting, so the same instance
        /// can be shown again by ShowStandardCurve.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void sfDataGridCal_QC_SampleRows_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles validity of the selected grid rows, recalculates the clone, and restores
        /// selection and scroll position after the grid gets new collections.
        /// </summary>
        private void InvalidateRevalidateRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because RefreshView replaces the grid's items and its
            // selection.
            List<object> selectedItems = [];
            selectedItems.AddRange(this.sfDataGridCal_QC_SampleRows.SelectedItems);
            this.InvalidateRevalidateRows(selectedItems);

            // Selection is restored by index, which assumes the refresh keeps the same row order.
            var currentRowIndex = this.sfDataGridCal_QC_SampleRows.SelectedIndex;
            // Recalculation must come after the toggling so the curve and results reflect the new
            // validity.
            this.CurrentWorksheetClone?.ReCalculateAll(out IQcActions qcActions, out IQcConditions qcConditions, out bool isConditionsChanged);

            this.RefreshView();

            this.sfDataGridCal_QC_SampleRows.SelectedIndex = currentRowIndex;

            var cuItem = this.sfDataGridCal_QC_SampleRows.SelectedItem;

            // The grid's row index counts the header row, so the item index is shifted by one for
            // scrolling.
            var columnIndex = new Syncfusion.UI.Xaml.ScrollAxis.RowColumnIndex(currentRowIndex + 1, 1);
            this.sfDataGridCal_QC_SampleRows.ScrollInView(columnIndex);

            // Also moves the collection view's current item to the reselected row so keyboard
            // focus follows it.
            this.sfDataGridCal_QC_SampleRows.View.MoveCurrentTo(cuItem);
        }

        /// <summary>
        /// event from the xaml
        /// </summary>
        private void OnCalibrationFactorRadioChecked(object sender, RoutedEventArgs e)
        {
            // Switches the clone to the calibration factor model and redraws.
            this.SwitchCalibrationType(CalibrationType.Calibration_Factor);
        }

        /// <summary>
        /// event from the xaml
        /// </summary>
        private void OnLinearRegressionRadioChecked(object sender, RoutedEventArgs e)
        {
            // Switches the clone to the regression line through the origin and redraws.
            this.SwitchCalibrationType(CalibrationType.LinearLeastSquare_Without_YIntercept);
        }

        /// <summary>
        /// Prints the chart and rows: exports the chart to an 880 × 480 bitmap, builds a
        /// FlowDocument and prints it on an 8.5 × 11 inch page.
        /// </summary>
        private void buttonAdvPrint_Click(object sender, RoutedEventArgs e)
        {
            int bitmapWidth = 880;
            int bitmapHeight = 480;

            var bmpStream = PrintTools.ExportStandardChartToImage(
                this.sfChartStandardsCurve,
                bitmapWidth,
                bitmapHeight,
                this.CurrentCalibrationType,
                this.NonSelectedCalibrationLineStrokeDashArray,
                this.SelectedCalibrationLineStrokeDashArray,
                this.Resources["itemTemplateChartLegend"] as DataTemplate);

            var doc = this.GenerateFlowDocument(bmpStream);

            // An error box appears only when a document was built and printing failed; if
            // GenerateFlowDocument returned null, nothing is printed or reported.
            if (doc is not null
                && !PrintTools.PrintFlowDocument(
                    doc,
                    out _,
                    out _,
                    out var errorMsg,
                    pageWidthInches: 8.5,
                    pageHeightInches: 11,
                    padding: 25.0,
                    description: string.Empty))
            {
                MessageBox.Show("Failed to print standard chart.\n\n" + errorMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Both are released after printing whether or not it succeeded.
            doc?.DisposeIfDisposable();
            bmpStream?.DisposeIfDisposable();
        }

        /// <summary>
        /// Flips the invalidated flag of each finished worksheet row, e.g. a valid standard becomes
        /// invalidated and an invalidated one becomes valid again.
        /// </summary>
        protected void InvalidateRevalidateRows(List<object> invalidateRevalidateItemList)
        {
            foreach (var row in invalidateRevalidateItemList)
            {
                // Unfinished rows and objects that are not worksheet items are skipped.
                if (row is SyrelorWorksheetItem syrelorWorksheetItem && syrelorWorksheetItem.IsFinished)
                {
                    syrelorWorksheetItem.SetInvalidatedStatus(!syrelorWorksheetItem.IsInvalidated);
                }
            }
        }

        /// <summary>
        /// Legend check box: its Tag carries the legend item, whose series becomes visible again.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox check)
            {
                if (check.Tag is LegendItem legend)
                {
                    legend.Series.Visibility = Visibility.Visible;
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox check)
            {
                if (check.Tag is LegendItem legend)
                {
                    // Hidden rather than Collapsed, so the series keeps its place in the chart
                    // layout.
                    legend.Series.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Writes the chosen type into the clone's settings, recalculates and redraws; the passed
        /// worksheet is not touched.
        /// </summary>
        private void SwitchCalibrationType(CalibrationType calibrationType)
        {
            if (this.CurrentWorksheetClone is not null && this.CurrentWorksheetClone.CalibrationSettings is not null)
            {
                this.CurrentWorksheetClone.CalibrationSettings.CalibrationType = calibrationType;

                // Imported calibration rows carry their own calibration type and QC result, so
                // each is updated and recalculated here before the full recalculation.
                if (this.CurrentWorksheetClone.IsUsingImportedCalibration)
                {
                    foreach (var item in this.CurrentWorksheetClone.ImportedCalibrationSampleRows)
                    {
                        item.SetCalibrationType(calibrationType);
                        this.CurrentWorksheetClone.CalculateAndSet_OldQCResultToItem(item, true);
                    }
                }
            }

            // Runs even without settings, so RefreshView still redraws from the clone's current
            // state.
            this.CurrentWorksheetClone?.ReCalculateAll(out IQcActions qcActions, out IQcConditions qcConditions, out bool isConditionsChanged);
            this.RefreshView();
        }

        /// <summary>
        /// Builds the print document: a one-cell table with the chart image, then the printable
        /// calibration text, then a seven-column table of the calibration and QC rows. Returns null
        /// when there is no image or any step throws.
        /// </summary>
        private FlowDocument? GenerateFlowDocument(MemoryStream? chartBmpStream)
        {
            double fontSize = 12.0;
            FontFamily fontFamily = new FontFamily("Segoe UI");
            Brush borderBrush = Brushes.Gray;
            Thickness cellBorderThickness = new Thickness(1.0);
            Thickness cellMargin = new Thickness(5.0);

            try
            {
                if (chartBmpStream is not null)
                {
                    if (this.CurrentAll_Calibration_QC_Items_ForDataGrid is not null)
                    {
                        FlowDocument result = new FlowDocument();

                        Table chartTable = new Table()
                        {
                            Margin = cellMargin
                        };

                        TableRowGroup chartRowGroup = new TableRowGroup();

                        // Rewinds the stream, because the export may leave its position at the end
                        // and decoding would then read nothing.
                        chartBmpStream.Position = 0;

                        BitmapImage? bi = new BitmapImage();

                        bi.BeginInit();
                        bi.StreamSource = chartBmpStream;
                        // OnLoad decodes the whole stream during EndInit, so the image no longer
                        // needs the stream, which the caller disposes after printing. Freeze makes
                        // the image read-only.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.EndInit();
                        bi.Freeze();

                        if (bi is not null)
                        {
                            Image image = new Image
                            {
                                Source = bi,
                            };

                            BlockUIContainer blockUIContainer = new BlockUIContainer(image);

                            TableRow tableRow = new TableRow();
                            TableCell cell = new TableCell(blockUIContainer);
                            tableRow.Cells.Add(cell);
                            chartRowGroup.Rows.Add(tableRow);
                        }

                        chartTable.RowGroups.Add(chartRowGroup);

                        result.Blocks.Add(chartTable);


                        Paragraph paragraphForCalibrationInfo = new Paragraph(new Run(CalibrationInfoForPrint))
                        {
                            FontFamily = fontFamily,
                            FontSize = fontSize,
                            Margin = cellMargin
                        };

                        result.Blocks.Add(paragraphForCalibrationInfo);

                        //=================
                        Table table = new Table()
                        {
                            BorderBrush = borderBrush,
                            BorderThickness = new Thickness(cellBorderThickness.Left, cellBorderThickness.Top / 2, cellBorderThickness.Right, cellBorderThickness.Bottom / 2),
                            CellSpacing = 0,
                            Margin = cellMargin
                        };
                        // Single row group that holds the header row and one row per item.
                        TableRowGroup trg = new TableRowGroup();

                        // Define columns
                        table.Columns.Add(new TableColumn());
                        // Seven columns, matching the seven cells added to each row below.
                        table.Columns.Add(new TableColumn());
                        table.Columns.Add(new TableColumn());
                        table.Columns.Add(new TableColumn());
                        table.Columns.Add(new TableColumn());
                        table.Columns.Add(new TableColumn());
                        table.Columns.Add(new TableColumn());

                        // Create header row for the items table
                        TableRow row = new TableRow();

                        // Cells have no left border and the last cell no right border; the table's
                        // own left and right border closes the grid.
                        Thickness commonBorderThickness = new Thickness(0.0, cellBorderThickness.Top / 2, cellBorderThickness.Right, cellBorderThickness.Bottom / 2);
                        Thickness lastBorderThickness = new Thickness(0.0, cellBorderThickness.Top / 2, 0.0, cellBorderThickness.Bottom / 2);

                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Sample Name", fontSize, fontFamily, borderBrush, commonBorderThickness));
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Sample Type", fontSize, fontFamily, borderBrush, commonBorderThickness));
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Peak Area", fontSize, fontFamily, borderBrush, commonBorderThickness));
                        // Aqueous uses a fixed ng/L header; gaseous uses its reporting unit, which
                        // is empty without reporting settings.
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(this.IsAqueousMethod ? "Raw Result\n(ng/L)" : "Raw Result\n" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.RawResultGaseousReportingUnit)), fontSize, fontFamily, borderBrush, commonBorderThickness));
                        // Aqueous methods show the final result column, gaseous ones gross
                        // concentration, matching the content cells written for each row.
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell(this.IsAqueousMethod ? "Final Result\n" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.FinalResultAqueousReportingUnit)) : "Gross Concentration\n" + (this.AssignedReportingUnitSettings is null ? null : Types.GetFriendlyName(this.AssignedReportingUnitSettings.GrossConcentrationGaseousReportingUnit)), fontSize, fontFamily, borderBrush, commonBorderThickness));
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("Recovery\n(%)", fontSize, fontFamily, borderBrush, commonBorderThickness));
                        row.Cells.Add(PrintTools.GenerateItemsTableHeaderCell("RPD\n(%)", fontSize, fontFamily, borderBrush, lastBorderThickness));

                        trg.Rows.Add(row);

                        //----------------------------------------------------------------

                        foreach (var item in this.CurrentAll_Calibration_QC_Items_ForDataGrid)
                        {
                            // Each row reuses the row variable; the same rows and order as the
                            // main grid, imported calibration rows first when used.
                            row = new TableRow();
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.SampleName, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.SampleTypeString, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.PeakAreaForPrimarySpeciesMiniVoltString, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.RawResultString, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            // Picks the same result field as the header chose for this column.
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(this.IsAqueousMethod ? item.FinalResult_AqueousString : item.GrossConcentrationString, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.RecoveryString, fontSize, fontFamily, borderBrush, commonBorderThickness, TextAlignment.Center));
                            // The last cell uses the border without a right edge, like the header
                            // row.
                            row.Cells.Add(PrintTools.GenerateItemsTableContentCell(item.RPDString, fontSize, fontFamily, borderBrush, lastBorderThickness, TextAlignment.Center));

                            trg.Rows.Add(row);
                        }

                        table.RowGroups.Add(trg);

                        result.Blocks.Add(table);

                        return result;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Any exception above is swallowed and ends up here, so the print handler receives
            // null and prints nothing.
            return null;
        }
    }
}
