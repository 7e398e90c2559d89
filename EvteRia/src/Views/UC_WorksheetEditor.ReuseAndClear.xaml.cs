/*
 * Computes which worksheet grid columns are hidden and what the peak-area headers say, and resets,
 * reloads or disposes the editor. Columns for one medium combine a per-column user setting from
 * CurrentWorksheetColumnHeaderHideShowSettings with a medium flag. Shared columns read the aqueous
 * or gaseous setting depending on IsAqueousMethod. All these values are computed properties with
 * no backing field, so NotifyPropertyChangesForColumnHeadersAndHideShowSettings must be called
 * after settings or the worksheet change. The public reuse and clear entry points run on the UI
 * dispatcher, and reuse only loads when no worksheet is held.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;
using System;
using System.Collections.Concurrent;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.IO.Packaging;
using System.Windows.Markup.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Xaml;
using System.Xml.Serialization;
using EvteRia.Model;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Devices.EvteRia.Worksheet;
using static WelmeTia.Devices.Types;
using WelmeTia.Devices;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Markup;

namespace EvteRia.Views;

public partial class UC_WorksheetEditor : BaseUserControl, IDisposable
{
	/// <summary>
	/// An aqueous-only column is hidden when its named user setting hides it or when the method is
	/// not aqueous, so a gaseous method hides Aliquot even if its setting says show.
	/// </summary>
	public bool HideAqueousAliquot => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Aliquot") || HiddenIfNotAqueous;
	public bool HideAnalysisVolume => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Analysis Volume") || HiddenIfNotAqueous;
	public bool HideAqueousDilution => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("External Dilution Factor") || HiddenIfNotAqueous;
	public bool HideAqueousDigest => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Digest") || HiddenIfNotAqueous;
	public bool HideAqueousSampleMass => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Sample Mass") || HiddenIfNotAqueous;
	public bool HideAqueousRawResult => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Raw Result") || HiddenIfNotAqueous;
	public bool HideAqueousGrossResult => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Gross Result") || HiddenIfNotAqueous;
	public bool HideAqueousFinalResult => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Final Result") || HiddenIfNotAqueous;
	public bool HideAqueousSolidConcentration1 => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Solid Concentration 1") || HiddenIfNotAqueous;
	public bool HideAqueousSolidConcentration2 => CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Solid Concentration 2") || HiddenIfNotAqueous;

	/// <summary>
	/// Gaseous-only columns follow the same rule with HiddenIfNotGaseous, so an aqueous method
	/// hides Trap ID whatever its setting says.
	/// </summary>
	public bool HideGaseousTrapID => CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Trap ID") || HiddenIfNotGaseous;
	public bool HideGaseousSampleVolume => CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Sample Volume") || HiddenIfNotGaseous;
	public bool HideGaseousRawResult => CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Raw Result") || HiddenIfNotGaseous;
	public bool HideGaseousGrossConcentration => CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Gross Concentration") || HiddenIfNotGaseous;

	/// <summary>
	/// Shared columns appear in both media, so the setting comes from the gaseous table when
	/// IsAqueousMethod is false and from the aqueous table otherwise, with no medium flag ORed in.
	/// </summary>
	public bool HideSampleType => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Sample Type") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Sample Type"));
	public bool HidePeakArea => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Peak Area") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Peak Area"));
	public bool HideRecovery => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Recovery") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Recovery"));
	public bool HideETF => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("ETF") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("ETF"));
	public bool HideFlags => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Flags") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Flags"));
	public bool HideAudit => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Audit") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Audit"));
	public bool HideStartDT => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Start Date and Time") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Start Date and Time"));
	public bool HideEndDT => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("End Date and Time") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("End Date and Time"));
	public bool HideComment => (!IsAqueousMethod ? CurrentWorksheetColumnHeaderHideShowSettings.GetGaseousHideShowSettingByColumnName("Comment") : CurrentWorksheetColumnHeaderHideShowSettings.GetAqueousHideShowSettingByColumnName("Comment"));

	/// <summary>
	/// The names are plain strings and must match the bound property names exactly, or the grid
	/// keeps showing stale headers and visibility.
	/// </summary>
	private void NotifyPropertyChangesForColumnHeadersAndHideShowSettings()
	{
		OnPropertyChanged("PeakArea1_Title");
		OnPropertyChanged("PeakArea2_Title");
		OnPropertyChanged("PeakArea3_Title");
		OnPropertyChanged("PeakArea4_Title");
		OnPropertyChanged("PeakArea5_Title");
		OnPropertyChanged("PeakArea6_Title");
		OnPropertyChanged("IsPeakArea1_Hidden");
		OnPropertyChanged("IsPeakArea2_Hidden");
		OnPropertyChanged("IsPeakArea3_Hidden");
		OnPropertyChanged("IsPeakArea4_Hidden");
		OnPropertyChanged("IsPeakArea5_Hidden");
		OnPropertyChanged("IsPeakArea6_Hidden");
		OnPropertyChanged("HideAqueousLocation");
		OnPropertyChanged("HideAqueousSampleGroup");
		OnPropertyChanged("HideAqueousBrCl");
		OnPropertyChanged("HideAqueousAliquot");
		OnPropertyChanged("HideAnalysisVolume");
		OnPropertyChanged("HideAqueousDilution");
		OnPropertyChanged("HideAqueousDigest");
		OnPropertyChanged("HideAqueousSampleMass");
		OnPropertyChanged("HideAqueousRawResult");
		OnPropertyChanged("HideAqueousGrossResult");
		OnPropertyChanged("HideAqueousFinalResult");
		OnPropertyChanged("HideAqueousSolidConcentration1");
		OnPropertyChanged("HideAqueousSolidConcentration2");
		OnPropertyChanged("HiddenIfIs2700Method");
		OnPropertyChanged("HideGaseousTrapID");
		OnPropertyChanged("HideGaseousSampleVolume");
		OnPropertyChanged("HideGaseousRawResult");
		OnPropertyChanged("HideGaseousGrossConcentration");
		OnPropertyChanged("HideSampleType");
		OnPropertyChanged("HidePeakArea");
		OnPropertyChanged("HideRecovery");
		OnPropertyChanged("HideETF");
		OnPropertyChanged("HideFlags");
		OnPropertyChanged("HideAudit");
		OnPropertyChanged("HideStartDT");
		OnPropertyChanged("HideEndDT");
		OnPropertyChanged("HideComment");
	}

	/// <summary>
	/// The six fixed header properties map to zero-based indices 0 to 5, so PeakArea1_Title asks
	/// the worksheet for index 0.
	/// </summary>
	public string PeakArea1_Title => GetPeakAreaTitle(0);
	public string PeakArea2_Title => GetPeakAreaTitle(1);
	public string PeakArea3_Title => GetPeakAreaTitle(2);
	public string PeakArea4_Title => GetPeakAreaTitle(3);
	public string PeakArea5_Title => GetPeakAreaTitle(4);
	public string PeakArea6_Title => GetPeakAreaTitle(5);

	/// <summary>
	/// Same 0 to 5 mapping as the titles, so IsPeakArea6_Hidden checks index 5.
	/// </summary>
	public bool IsPeakArea1_Hidden => IsPeakAreaHidden(0);
	public bool IsPeakArea2_Hidden => IsPeakAreaHidden(1);
	public bool IsPeakArea3_Hidden => IsPeakAreaHidden(2);
	public bool IsPeakArea4_Hidden => IsPeakAreaHidden(3);
	public bool IsPeakArea5_Hidden => IsPeakAreaHidden(4);
	public bool IsPeakArea6_Hidden => IsPeakAreaHidden(5);

	/// <summary>
	/// Falls back to 0 when no worksheet is loaded.
	/// </summary>
	public int PeakIndexOfPrimarySpecies => CurrentWorksheetLocal?.PeakIndexOfPrimarySpecie ?? 0;

	private string GetPeakAreaTitle(int zeroBasedIndex)
	{
		// Gives an empty header when no worksheet is loaded.
		return CurrentWorksheetLocal?.GetPeakAreaTitle(zeroBasedIndex) ?? string.Empty;
	}

	private bool IsPeakAreaHidden(int zeroBasedIndex)
	{
		// A peak column is hidden when the shared Peak Area setting hides all of them or when the
		// worksheet has no peak at that index. For example, with HidePeakArea false and peaks only
		// at indices 0 to 2, columns 4 to 6 are hidden.
		return HidePeakArea || !IsPeakAreaExisted(zeroBasedIndex);
	}

	private bool IsPeakAreaExisted(int zeroBasedIndex)
	{
		// With no worksheet loaded every peak counts as absent, so all six peak columns hide.
		return CurrentWorksheetLocal != null && CurrentWorksheetLocal.IsPeakAreaExisted(zeroBasedIndex);
	}

	public void SafeReuseUC_WorksheetEditor(
		EPA_Method method,
		OpenedWorksheetObject openedWorksheetObject,
		IDataContextEvteRia dbContext,
		ReportingUnitSettings? reportingUnitSettings,
		int maxHeight,
		int maxWidth)
	{
		// Invoke blocks the caller until the reuse has finished on the UI thread, where the
		// controls and bound properties it touches must be used.
		Application.Current.Dispatcher.Invoke(() =>
		{
			ReuseUC_WorksheetEditor(method, openedWorksheetObject, dbContext, reportingUnitSettings, maxHeight, maxWidth);
		});
	}

	private void ReuseUC_WorksheetEditor(
		EPA_Method method,
		OpenedWorksheetObject openedWorksheetObject,
		IDataContextEvteRia dbContext,
		ReportingUnitSettings? reportingUnitSettings,
		int maxHeight,
		int maxWidth)
	{
		// If a worksheet is already held, the call does nothing. SafeClearWorksheet must run first
		// before another worksheet can be loaded into this editor.
		if (_CurrentWorksheetLocal == null)
		{
			CurrentMethod = method;
			CurrentWorksheet = openedWorksheetObject.Worksheet;
			CurrentAutoComplete = dbContext.AutoCompleteInstance;
			// A null reportingUnitSettings is replaced by default-constructed settings, so later
			// code always has an instance.
			CurrentReportingUnitSettings = reportingUnitSettings ?? new ReportingUnitSettings();

			this.MaxHeight = maxHeight;
			this.MaxWidth = maxWidth;

			// These steps come after the properties above are assigned, so the header menu and the
			// refresh work on the new method and worksheet.
			InitHeaderContextMenuItems(false);
			UncheckPeakDetectingMethodForReDetectPeaks();
			RefreshEditor();
		}
	}

	private void UncheckPeakDetectingMethodForReDetectPeaks()
	{
		// Both peak-detect choices are cleared, so a choice from the previous worksheet does not
		// carry into the reused editor.
		radioButtonChoosing2600PeakDetectMethod.IsChecked = false;
		radioButtonChoosing2700PeakDetectMethod.IsChecked = false;
	}

	public void SafeClearWorksheet()
	{
		// Both steps run synchronously on the UI thread: the on-screen status is reset, then the
		// worksheet and the operator's ETF/ETFX overrides are dropped.
		Application.Current.Dispatcher.Invoke(() =>
		{
			ClearWorksheetEditorStatus();
			ClearWorksheetAndOverriding_ETF_ETFX_Settings();
		});
	}

	private void ClearWorksheetEditorStatus()
	{
		// The import-calibration panel and its toggle are unchecked and collapsed, so a reused
		// editor starts with them hidden.
		checkBoxShowHideImportCalibration.IsChecked = false;
		gridImportCalibration.Visibility = Visibility.Collapsed;
		checkBoxShowHideImportCalibration.Visibility = Visibility.Collapsed;
	}
	private void ClearWorksheetAndOverriding_ETF_ETFX_Settings()
	{
		//Clear OverriddingByOperator_ETF_ETFX_SettingsInSession
		ClearOverrideCurrentSampleType_ETF_ETFX_Settings();
		//Clear CurrentWorksheetLocal
		_CurrentWorksheetLocal?.Dispose();
		// Nulling the field after disposal is what lets a later ReuseUC_WorksheetEditor pass its
		// null check and load again.
		_CurrentWorksheetLocal = null;
		CurrentWorksheet = null;
	}

	protected virtual void Dispose(bool disposing)
	{
		// The disposedValue guard makes repeated Dispose calls do nothing.
		if (!disposedValue)
		{
			if (disposing)
			{
				// The grid is detached from its rows before it is disposed, and then the same
				// clear path as SafeClearWorksheet runs, here on the calling thread.
				sfDataGridWorksheetItems.ItemsSource = null;
				sfDataGridWorksheetItems.Dispose();

				//Clear
				ClearWorksheetAndOverriding_ETF_ETFX_Settings();
			}
			// Set even when disposing is false, which only skips the managed cleanup.
			disposedValue = true;
		}
	}

	public void Dispose()
	{
		Dispose(true);
		// Cleanup has already run, so the finalizer is told not to run for this object.
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Checks one matrix QC row against the loaded worksheet. Matrix duplicates, matrix spikes and
	/// matrix spike duplicates each have their own validator. On failure, the validator's message
	/// is shown and the row's sample name gets an invalid prefix. Nothing happens for a null row or
	/// when no worksheet is loaded.
	/// </summary>
	protected void ProcessCheckMD_MS_MSD_SampleRow(SyrelorWorksheetItem sampleRow)
	{
		if (sampleRow != null && CurrentWorksheetLocal != null)
		{
			// The worksheet is read once into a local, so all three checks use the same instance.
			var currentWorksheetLocal = CurrentWorksheetLocal;

			// A row has a single SampleType, so at most one of the three branches fires; the out
			// message variable is reused by the later checks.
			if (sampleRow.SampleType == SampleTypeOf26002700.MatrixDuplicates && !currentWorksheetLocal.ValidateMatrixDuplicates(sampleRow, false, out string messageByteField))
			{
				SendInformation("Sample Naming Error", messageByteField, true);
				sampleRow.AddInvalidPrefixToSampleName();
			}

			if (sampleRow.SampleType == SampleTypeOf26002700.MatrixSpike && !currentWorksheetLocal.ValidateMatrixSpike(sampleRow, false, out messageByteField))
			{
				SendInformation("Sample Naming Error", messageByteField, true);
				sampleRow.AddInvalidPrefixToSampleName();
			}

			if (sampleRow.SampleType == SampleTypeOf26002700.MatrixSpikeDuplicates && !currentWorksheetLocal.ValidateMatrixSpikeDuplicates(sampleRow, false, out messageByteField))
			{
				SendInformation("Sample Naming Error", messageByteField, true);
				sampleRow.AddInvalidPrefixToSampleName();
			}
		}
	}
}
