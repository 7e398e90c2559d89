using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using static WelmeTia.Devices.Types;
using WelmeTia.Utilities;
using Syncfusion.UI.Xaml.Charts;

namespace EvteRia.Utilities {
	/// <summary>
	/// Stateless helpers; every palette member is a getter that is evaluated again on each access,
	/// so no brush is cached here.
	/// </summary>
	public static class PrintTools {
		public static SolidColorBrush CalibrationFactorStandardColorBrush => Brushes.Blue;
		public static SolidColorBrush LinearRegressionStandardColorBrush => Brushes.LightBlue;
		public static SolidColorBrush DefaultPrintForegroundColorBrush => Brushes.Black;
		public static SolidColorBrush DefaultPrintBackgroundColorBrush => Brushes.White;
		public static SolidColorBrush DefaultChartLineColorBrush => Brushes.Gray;
		public static Color DefaultPrintForegroundColor => Colors.Black;

		public static double DefaultChartLineStrokeThickness => 0.5;

		/// <summary>
		/// The four curve brushes use fixed palette indexes through GetCurveColor with its
		/// light-theme default, so they come from UIColorTools.GetLightColorBrush.
		/// </summary>
		public static SolidColorBrush DefaultFirstOriginalPrintForegroundColorBrush => GetCurveColor(6);
		public static SolidColorBrush DefaultFirstProcessedPrintForegroundColorBrush => GetCurveColor(7);
		public static SolidColorBrush DefaultSecondOriginalPrintForegroundColorBrush => GetCurveColor(11);
		public static SolidColorBrush DefaultSecondProcessedPrintForegroundColorBrush => GetCurveColor(14);

		public static SolidColorBrush DefaultScatterColorBrush => Brushes.Gray;
		public static SolidColorBrush DefaultInterpolationLineColorBrush => Brushes.Gray;

		/// <summary>
		/// Returns a new stream that the caller owns and must dispose. All styling is applied to
		/// the clone, so the chart passed in keeps its on-screen colors.
		/// </summary>
		public static MemoryStream ExportPeakChartToImage(SfChart chart,
			double resizedWidth, double resizedHeight, DataTemplate legendDataTemplate,
			string originalCurveSeriesName, string processedCurveSeriesName,
			string originalOverlappedCurveSeriesName, string processedOverlappedCurveSeriesName,
			string retentionAreaStripLineNamePrefix, string interpolationBaselineSeriesNamePrefix,
			string peakBeginEndScatterSeriesNamePrefix,
			string? outFilePath = null) {
			var clonedChart = (SfChart)chart.Clone();
			clonedChart.Width = resizedWidth;
			clonedChart.Height = resizedHeight;
			// Measure and Arrange at the requested size give the clone a layout to render even
			// though it was never shown, so Save draws it at resizedWidth by resizedHeight.
			clonedChart.Measure(new Size(resizedWidth, resizedHeight));
			clonedChart.Arrange(new Rect(new Point(), new Size(resizedWidth, resizedHeight)));

			clonedChart.BorderBrush = Brushes.Transparent;
			clonedChart.BorderThickness = new Thickness(0);
			clonedChart.Margin = new Thickness(0, 0, 0, 0);

			// 绘图曲线
			// 修改曲线系列的颜色(按照Tag)
			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(originalCurveSeriesName))) {
				series.Interior = DefaultFirstOriginalPrintForegroundColorBrush;
			}

			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(processedCurveSeriesName))) {
				series.Interior = DefaultFirstProcessedPrintForegroundColorBrush;
			}

			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(originalOverlappedCurveSeriesName))) {
				series.Interior = DefaultSecondOriginalPrintForegroundColorBrush;
			}

			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(processedOverlappedCurveSeriesName))) {
				series.Interior = DefaultSecondProcessedPrintForegroundColorBrush;
			}

			// Post-increment means the first strip line (index 0) is transparent, the second is
			// WhiteSmoke, the third transparent again, and so on, giving alternating bands.
			int index = 0;
			foreach(var xAxisStripLine in clonedChart.PrimaryAxis.StripLines) {
				if((index++ % 2) == 1) {
					xAxisStripLine.Background = Brushes.WhiteSmoke;
				} else {
					xAxisStripLine.Background = Brushes.Transparent;
				}
				xAxisStripLine.Opacity = 0.75;
			}

			// 修改 Peak: Begin:KeyPoint/End:KeyPoint 内的散点
			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(peakBeginEndScatterSeriesNamePrefix))) {
				series.Interior = DefaultScatterColorBrush;
			}

			// 修改 InterpolationBaseline 的颜色
			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(interpolationBaselineSeriesNamePrefix))) {
				series.Interior = DefaultInterpolationLineColorBrush;
			}

			clonedChart.Foreground = DefaultPrintForegroundColorBrush;
			clonedChart.Background = DefaultPrintBackgroundColorBrush;

			// Legend
			var legend = clonedChart.Legend as ChartLegend;
			if(legend is not null) {
				legend.Foreground = DefaultPrintForegroundColorBrush;
				clonedChart.Legend = legend;
			}

			// The chart ends with a fresh ChartLegend, whose items are drawn from the caller's
			// legendDataTemplate.
			clonedChart.Legend = new ChartLegend {
				ItemTemplate = legendDataTemplate
			};

			// Primary Axis
			var axisForeground = PrintTools.DefaultPrintForegroundColorBrush;
			clonedChart.PrimaryAxis.Foreground = axisForeground;
			clonedChart.SecondaryAxis.Foreground = axisForeground;

			// 轴线和标签
			// 轴线
			Style lineStyle = new Style(typeof(Line));
			lineStyle.Setters.Add(new Setter(Line.StrokeProperty, PrintTools.DefaultChartLineColorBrush));
			lineStyle.Setters.Add(new Setter(Line.StrokeThicknessProperty, PrintTools.DefaultChartLineStrokeThickness));

			clonedChart.PrimaryAxis.AxisLineStyle = lineStyle;
			clonedChart.SecondaryAxis.AxisLineStyle = lineStyle;
			clonedChart.PrimaryAxis.MajorGridLineStyle = lineStyle;
			clonedChart.SecondaryAxis.MajorGridLineStyle = lineStyle;

			clonedChart.PrimaryAxis.MajorTickLineStyle = lineStyle;
			clonedChart.SecondaryAxis.MajorTickLineStyle = lineStyle;

			clonedChart.BorderBrush = Brushes.Transparent;

			// A null, empty or whitespace path skips the file copy. The in-memory BMP is produced
			// either way.
			if(!string.IsNullOrWhiteSpace(outFilePath)) {
				clonedChart.Save(outFilePath);
			}

			// The BMP is written after any file save, and the clone is then passed to
			// DisposeIfDisposable before the stream is returned.
			var ms = new MemoryStream();
			clonedChart.Save(ms, new BmpBitmapEncoder());
			clonedChart.DisposeIfDisposable();

			return ms;
		}

		/// <summary>
		/// Returns null only when chart is null. The series are found by position rather than by
		/// tag: index 1 is the calibration-factor line and index 2 is the linear-regression line.
		/// The collection therefore needs at least three entries.
		/// </summary>
		public static MemoryStream? ExportStandardChartToImage(SfChart chart,
			double resizedWidth, double resizedHeight, CalibrationType currentCalibrationType,
			DoubleCollection strokeDashArrayForNonSelectedCalibrationType,
			DoubleCollection strokeDashArrayForSelectedCalibrationType,
			DataTemplate legendDataTemplate,
			string? outFilePath = null) {
			if(chart is not null) {
				var clonedChart = (SfChart)chart.Clone();
				clonedChart.Width = resizedWidth;
				clonedChart.Height = resizedHeight;
				clonedChart.Measure(new Size(resizedWidth, resizedHeight));
				clonedChart.Arrange(new Rect(new Point(), new Size(resizedWidth, resizedHeight)));

				clonedChart.BorderBrush = Brushes.Transparent;
				clonedChart.BorderThickness = new Thickness(0);
				clonedChart.Margin = new Thickness(0, 0, 0, 0);

				// 绘图曲线
				var linearRegressionSeries = clonedChart.Series?[2] as LineSeries;
				// Colors and dashes change only when both positions hold a LineSeries. Otherwise
				// both lines keep their screen styling.
				if(linearRegressionSeries is not null) {
					var calibrationFactorSeries = clonedChart.Series?[1] as LineSeries;
					if(calibrationFactorSeries is not null) {
						linearRegressionSeries.Interior = PrintTools.LinearRegressionStandardColorBrush;
						// The selected calibration type gets the selected dash array and the other
						// line gets the non-selected one. For example, with Calibration_Factor,
						// series 1 is drawn with strokeDashArrayForSelectedCalibrationType and
						// series 2 with the non-selected array.
						if(currentCalibrationType == CalibrationType.LinearLeastSquare_Without_YIntercept) {
							linearRegressionSeries.StrokeDashArray = strokeDashArrayForSelectedCalibrationType;
						} else {
							linearRegressionSeries.StrokeDashArray = strokeDashArrayForNonSelectedCalibrationType;
						}

						calibrationFactorSeries.Interior = PrintTools.CalibrationFactorStandardColorBrush;
						if(currentCalibrationType == CalibrationType.Calibration_Factor) {
							calibrationFactorSeries.StrokeDashArray = strokeDashArrayForSelectedCalibrationType;
						} else {
							calibrationFactorSeries.StrokeDashArray = strokeDashArrayForNonSelectedCalibrationType;
						}
					}
				}

				clonedChart.Foreground = DefaultPrintForegroundColorBrush;
				clonedChart.Background = DefaultPrintBackgroundColorBrush;

				// Legend
				var legend = clonedChart.Legend as ChartLegend;
				if(legend is not null) {
					legend.Foreground = DefaultPrintForegroundColorBrush;
					clonedChart.Legend = legend;
				}

				clonedChart.Legend = new ChartLegend {
					ItemTemplate = legendDataTemplate
				};

				// Primary Axis
				var axisForeground = DefaultPrintForegroundColorBrush;
				clonedChart.PrimaryAxis.Foreground = axisForeground;
				clonedChart.SecondaryAxis.Foreground = axisForeground;

				// 轴线和标签
				// 轴线
				Style lineStyle = new Style(typeof(Line));
				lineStyle.Setters.Add(new Setter(Line.StrokeProperty, DefaultChartLineColorBrush));
				lineStyle.Setters.Add(new Setter(Line.StrokeThicknessProperty, DefaultChartLineStrokeThickness));

				clonedChart.PrimaryAxis.AxisLineStyle = lineStyle;
				clonedChart.SecondaryAxis.AxisLineStyle = lineStyle;
				clonedChart.PrimaryAxis.MajorGridLineStyle = lineStyle;
				clonedChart.SecondaryAxis.MajorGridLineStyle = lineStyle;

				clonedChart.PrimaryAxis.MajorTickLineStyle = lineStyle;
				clonedChart.SecondaryAxis.MajorTickLineStyle = lineStyle;

				clonedChart.BorderBrush = Brushes.Transparent;

				if(!string.IsNullOrWhiteSpace(outFilePath)) {
					clonedChart.Save(outFilePath);
				}

				var ms = new MemoryStream();
				clonedChart.Save(ms, new BmpBitmapEncoder());
				clonedChart.DisposeIfDisposable();

				return ms;
			}

			return null;
		}

		/// <summary>
		/// Scatter series turn gray. Each control line gets a palette color whose index is parsed
		/// from its tag. There is no null check on chart, so a stream is returned unless an
		/// exception occurs.
		/// </summary>
		public static MemoryStream? ExportQCControlChartToImage(SfChart chart,
			double resizedWidth, double resizedHeight, string scatterPrefix, string controlLinePrefix,
			DoubleCollection strokeDashArrayForControlLine,
			DataTemplate legendDataTemplate,
			string? outFilePath = null) {
			var clonedChart = (SfChart)chart.Clone();
			clonedChart.Width = resizedWidth;
			clonedChart.Height = resizedHeight;
			clonedChart.Measure(new Size(resizedWidth, resizedHeight));
			clonedChart.Arrange(new Rect(new Point(), new Size(resizedWidth, resizedHeight)));

			clonedChart.BorderBrush = Brushes.Transparent;
			clonedChart.BorderThickness = new Thickness(0);
			clonedChart.Margin = new Thickness(0, 0, 0, 0);

			clonedChart.Foreground = DefaultPrintForegroundColorBrush;
			clonedChart.Background = DefaultPrintBackgroundColorBrush;

			// Legend
			var legend = clonedChart.Legend as ChartLegend;
			if(legend is not null) {
				legend.Foreground = DefaultPrintForegroundColorBrush;
				clonedChart.Legend = legend;
			}

			clonedChart.Legend = new ChartLegend {
				ItemTemplate = legendDataTemplate
			};

			// 绘图曲线
			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(scatterPrefix))) {
				series.Interior = DefaultScatterColorBrush;
			}

			foreach(var series in clonedChart.Series.Where(a => a.Tag is string tag && tag.StartsWith(controlLinePrefix))) {
				string? tag = series.Tag.ToString();
				// The number comes from the text left after removing the prefix. For example, with
				// prefix "CL", the tag "CL3" becomes "3" and gets GetCurveColor(3). Replace
				// removes every occurrence of the prefix, not just the leading one. A remainder
				// that is not an integer leaves the series color unchanged.
				if(tag is not null && int.TryParse(tag.Replace(controlLinePrefix, string.Empty), out int curveIndex)) {
					series.Interior = GetCurveColor(curveIndex);
				}
			}

			// Primary Axis
			var axisForeground = DefaultPrintForegroundColorBrush;
			clonedChart.PrimaryAxis.Foreground = axisForeground;
			clonedChart.SecondaryAxis.Foreground = axisForeground;

			// 轴线和标签
			// 轴线
			Style lineStyle = new Style(typeof(Line));
			lineStyle.Setters.Add(new Setter(Line.StrokeProperty, DefaultChartLineColorBrush));
			lineStyle.Setters.Add(new Setter(Line.StrokeThicknessProperty, DefaultChartLineStrokeThickness));

			clonedChart.PrimaryAxis.AxisLineStyle = lineStyle;
			clonedChart.SecondaryAxis.AxisLineStyle = lineStyle;
			clonedChart.PrimaryAxis.MajorGridLineStyle = lineStyle;
			clonedChart.SecondaryAxis.MajorGridLineStyle = lineStyle;

			clonedChart.PrimaryAxis.MajorTickLineStyle = lineStyle;
			clonedChart.SecondaryAxis.MajorTickLineStyle = lineStyle;

			clonedChart.BorderBrush = Brushes.Transparent;

			if(!string.IsNullOrWhiteSpace(outFilePath)) {
				clonedChart.Save(outFilePath);
			}

			var ms = new MemoryStream();
			clonedChart.Save(ms, new BmpBitmapEncoder());
			clonedChart.DisposeIfDisposable();

			return ms;
		}

		/// <summary>
		/// Selects the dark or light UIColorTools palette. Every caller here uses the light
		/// default.
		/// </summary>
		static SolidColorBrush GetCurveColor(int index, bool isLightTheme = true) {
			if(!isLightTheme) {
				return UIColorTools.GetDarkColorBrush(index);
			}

			return UIColorTools.GetLightColorBrush(index);
		}

		/// <summary>
		/// Returns false if preview declines, the dialog is cancelled or any exception occurs;
		/// exceptions are also shown in a message box. With hidePrintDialog set, the dialog is
		/// never shown and the job goes to the PrintDialog's default queue.
		/// </summary>
		public static bool PrintXpsDocument(string xpsFilePath, bool hidePrintDialog = false) {
			try {
				// The XPS document stays open until this method returns because the paginator
				// reads from it while the print job runs.
				using var xpsDoc = new XpsDocument(xpsFilePath, FileAccess.Read);
				var paginator = xpsDoc.GetFixedDocumentSequence().DocumentPaginator;

				// Preview
				if(!PreviewXps(xpsDoc)) {
					return false;
				}

				var printDialog = new PrintDialog();
				if(!hidePrintDialog) {
					if(printDialog.ShowDialog() != true) {
						return false;
					}
				}

				// The job name shown in the print queue is "Printing " followed by the file name
				// without its folder.
				printDialog.PrintDocument(paginator, $"Printing {System.IO.Path.GetFileName(xpsFilePath)}");

				return true;
			} catch(Exception ex) {
				_ = MessageBox.Show(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// A null stream returns false. Otherwise the result is true whatever PrintPackageDocument
		/// reports, and both out documents come from that call. The stream is passed to
		/// DisposeIfDisposable before returning.
		/// </summary>
		public static bool PrintXpsDocument(Stream resStream, out XpsDocument? outXpsDoc, out FixedDocument? outFixedDoc, string description = "", bool hidePrintDialog = false) {
			outXpsDoc = null;
			outFixedDoc = null;
			if(resStream is not null) {
				using(var resPackage = Package.Open(resStream)) {
					// if the package isn't null, wrap it in an XPS package, which can be passed to the doc viewer
					var pkgUri = new Uri($"memorystream://{Guid.CreateVersion7()}.xps");
					PackageStore.AddPackage(pkgUri, resPackage);

					if(resPackage is not null) {
						PrintPackageDocument(pkgUri, out outXpsDoc, out outFixedDoc, description: description, hidePrintDialog: hidePrintDialog);
					}

					// The package is closed here after PrintPackageDocument returns, and the using
					// block then disposes it.
					resPackage?.Close();

					resStream.DisposeIfDisposable();

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Pages are sized in inches, and padding is in device-independent units applied to all
		/// four sides. A null document or a non-positive width or height returns false with
		/// errorInfo empty. Exceptions are caught into errorInfo and give false. Preview declining
		/// gives false, while a cancelled dialog returns true.
		/// </summary>
		public static bool PrintFlowDocument(FlowDocument? flowDoc, out XpsDocument? outXpsDoc, out FixedDocument? outFixedDoc, out string errorInfo,
			double pageWidthInches = 8.5d, double pageHeightInches = 11d, double padding = 25d, string description = "", bool hidePrintDialog = false) {
			bool isSucceed = false;
			errorInfo = string.Empty;

			outXpsDoc = null;
			outFixedDoc = null;

			try {
				if(flowDoc is not null && pageWidthInches > 0 && pageHeightInches > 0) {
					// Negative padding is clamped to zero rather than rejected.
					if(padding < 0) {
						padding = 0;
					}

					// WPF units are 1/96 inch, so the defaults give 8.5 × 96 = 816 by 11 × 96 =
					// 1056 units. Setting ColumnWidth to the full page width keeps the text in a
					// single column.
					double dpi = 96;
					var pageWidth = pageWidthInches * dpi;
					var pageHeight = pageHeightInches * dpi;

					// Controlling Page Size and Padding
					flowDoc.PageWidth = pageWidth;
					flowDoc.PageHeight = pageHeight;
					flowDoc.ColumnWidth = pageWidth;

					flowDoc.PagePadding = new Thickness(padding);

					// Preparing to Paginate the FlowDocument
					var documentPaginator = ((IDocumentPaginatorSource)flowDoc).DocumentPaginator;
					// The paginator must get the same page size, or the XPS copy and the printout
					// would paginate differently from the page layout set above.
					documentPaginator.PageSize = new Size() { Width = pageWidth, Height = pageHeight };

					// The flow document is also written as fixed pages into an in-memory XPS
					// package. Callers receive that XPS document and its first fixed document
					// through the out parameters.
					var package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
					var pkgUri = new Uri($"memorystream://{Guid.CreateVersion7()}.xps");

					outXpsDoc = new XpsDocument(package, CompressionOption.Normal, pkgUri.AbsoluteUri);

					// Start Writing.
					var writer = XpsDocument.CreateXpsDocumentWriter(outXpsDoc);
					writer.Write(documentPaginator);

					// Removing before adding makes the URI map to this package even if something
					// is already registered under it. AddPackage alone would throw in that case.
					PackageStore.RemovePackage(pkgUri);
					PackageStore.AddPackage(pkgUri, package);

					var fixedDocumentSequence = outXpsDoc.GetFixedDocumentSequence();
					if(fixedDocumentSequence.References.Count > 0) {
						// Only the first document in the sequence is returned; with no references,
						// outFixedDoc stays null.
						outFixedDoc = fixedDocumentSequence.References[0].GetDocument(true);
					}

					// Preview
					if(!PreviewXps(outXpsDoc)) {
						return isSucceed;
					}

					var printDialog = new PrintDialog();
					if(!hidePrintDialog) {
						if(printDialog.ShowDialog() != true) {
							return true;
						}
					}

					// The printer receives the live FlowDocument paginator, not the XPS copy. The
					// job is named "Print " followed by the description.
					printDialog.PrintDocument(documentPaginator, $"Print {description}");
					PackageStore.RemovePackage(pkgUri);
					isSucceed = true;
				}
			} catch(Exception ex) {
				errorInfo = ex.Message;
			}

			return isSucceed;
		}

		/// <summary>
		/// Expects a package already registered in PackageStore under packageUri, as done by the
		/// stream overload. Errors are shown in a message box owned by the main window, and the
		/// method then returns false.
		/// </summary>
		public static bool PrintPackageDocument(Uri packageUri, out XpsDocument? outXpsDoc, out FixedDocument? outFixedDoc, string description = "", bool hidePrintDialog = false) {
			outXpsDoc = null;
			outFixedDoc = null;

			try {
				var package = PackageStore.GetPackage(packageUri);
				// GetDocument(true) below forces the referenced fixed document to be loaded again
				// instead of taken from a cache, so outFixedDoc reflects the package contents.
				outXpsDoc = new XpsDocument(package, CompressionOption.Maximum, packageUri.ToString());

				var fixedDocSeq = outXpsDoc.GetFixedDocumentSequence();
				if(fixedDocSeq.References.Count > 0) {
					outFixedDoc = fixedDocSeq.References[0].GetDocument(true);
				}

				var paginator = fixedDocSeq.DocumentPaginator;

				// Preview
				if(!PreviewXps(outXpsDoc)) {
					return false;
				}

				var printDialog = new PrintDialog();
				if(!hidePrintDialog) {
					if(printDialog.ShowDialog() != true) {
						return false;
					}
				}

				printDialog.PrintDocument(paginator, $"Printing {description}");

				// The URI is unregistered only on the successful print path. The early returns for
				// preview or cancel leave it registered.
				PackageStore.RemovePackage(packageUri);
				return true;
			} catch(Exception ex) {
				_ = MessageBox.Show(Application.Current.MainWindow, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns true without reading xpsDoc, so every caller goes straight on to the print
		/// dialog.
		/// </summary>
		public static bool PreviewXps(XpsDocument xpsDoc)
			=> true;

		/// <summary>
		/// Header cells are bold and centered. Content cells below use normal weight and are
		/// centered unless the caller passes another alignment.
		/// </summary>
		public static TableCell GenerateItemsTableHeaderCell(string content, double fontSize, FontFamily fontFamily, Brush borderBrush, Thickness borderThickness)
			=> GenerateItemsTableCell(content, fontSize, fontFamily, borderBrush, borderThickness, FontWeights.Bold, TextAlignment.Center);

		public static TableCell GenerateItemsTableContentCell(string content, double fontSize, FontFamily fontFamily, Brush borderBrush, Thickness borderThickness, TextAlignment textAlignment = TextAlignment.Center)
			=> GenerateItemsTableCell(content, fontSize, fontFamily, borderBrush, borderThickness, FontWeights.Normal, textAlignment);

		/// <summary>
		/// The border goes on the cell and the font settings go on its single Paragraph, which
		/// holds the content as one Run.
		/// </summary>
		public static TableCell GenerateItemsTableCell(string content, double fontSize, FontFamily fontFamily, Brush borderBrush, Thickness borderThickness, FontWeight fontWeight, TextAlignment textAlignment) {
			var cell = new TableCell {
				BorderBrush = borderBrush,

				BorderThickness = borderThickness
			};

			var pg = new Paragraph {
				FontWeight = fontWeight,
				FontSize = fontSize,
				FontFamily = fontFamily,
				TextAlignment = textAlignment
			};

			pg.Inlines.Add(new Run(content));
			cell.Blocks.Add(pg);

			return cell;
		}

		/// <summary>
		/// Each access builds a new list from the serializers installed on the machine, keeping
		/// only those whose IsLoadable is true.
		/// </summary>
		static List<SerializerDescriptor> PlugInSerializerList {
			get {
				var serializerProvider = new SerializerProvider();
				var serializerDescriptors = serializerProvider.InstalledSerializers;
				var result = new List<SerializerDescriptor>();

				foreach(var serializerDescriptor in serializerDescriptors) {
					if(serializerDescriptor.IsLoadable) {
						result.Add(serializerDescriptor);
					}
				}

				return result;
			}
		}
	}
}
