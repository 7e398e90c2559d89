using System;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenXmlCellValues = DocumentFormat.OpenXml.Spreadsheet.CellValues;
using OpenXmlRow = DocumentFormat.OpenXml.Spreadsheet.Row;
using OpenXmlCell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using OpenXmlColumns = DocumentFormat.OpenXml.Spreadsheet.Columns;
using OpenXmlSheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using OpenXmlSheetData = DocumentFormat.OpenXml.Spreadsheet.SheetData;
using OpenXmlWorkbook = DocumentFormat.OpenXml.Spreadsheet.Workbook;
using OpenXmlWorksheetPart = DocumentFormat.OpenXml.Packaging.WorksheetPart;

namespace WelmeTia.Utilities
{
    public static class OfficeTools
    {
        public const double DefaultHeightOfRow = 15;
        public enum CustomCellStyleIndex : uint
        {
            BoldCenterHeaderCellStyleIndex = 1,
            NormalTopLeftCellStyleIndex = 2
        }
        public static Columns GenerateColumnsFormat(IList<double> colWidthDefinitions)
        {
            //The columns are built up first and assigned to the worksheet at the end, so the worksheet
            //content keeps the element order OpenXml expects.
            Columns columnsTemp = new Columns();
            // Null widths give an empty Columns element rather than null, so AddANewSheet still
            // accepts the result.
            if (colWidthDefinitions == null) { return columnsTemp; }

            for (uint j = 0; j < colWidthDefinitions.Count; j++)
            {
                // Column Min and Max are one-based, so width j of the list applies to column j +
                // 1; for example widths {10, 20} become columns 1 and 2.
                uint index = j + 1;
                List<Column> cs = [
                    new Column { Min = index, Max = index, CustomWidth = true, Width = colWidthDefinitions[(int)j] }
                ];
                columnsTemp.Append(cs);
            }

            return columnsTemp;
        }



        /// <summary>
        /// Generate an ExcelRow from the cell infos, with a height relative to the default row height.
        /// </summary>
        public static OpenXmlRow GenerateRowFromStringListWithCustomHeight(IList<SyrelorExcelCellInfo> list, double heightRatioOfDefaultRowHeight, bool isHeader)
        {
            // A negative ratio falls back to 1, the default height; zero is kept and gives a row
            // of height 0. For example a ratio of 2 gives 2 * 15 = 30.
            if (heightRatioOfDefaultRowHeight < 0) { heightRatioOfDefaultRowHeight = 1; }
            return GenerateRowFromStringList(list, true, DefaultHeightOfRow * heightRatioOfDefaultRowHeight, isHeader);
        }


        /// <summary>
        /// Generate an ExcelRow from the cell infos.
        /// </summary>
        public static OpenXmlRow GenerateRowFromStringList(IList<SyrelorExcelCellInfo> list, bool usingCustomHeight = false, double height = DefaultHeightOfRow, bool isHeader = false)
        {
            OpenXmlRow row = new OpenXmlRow();
            if (list == null) return row;
            // Height is written only when a custom height is requested; otherwise the row keeps
            // the application's default height.
            if (usingCustomHeight) { row.CustomHeight = true; row.Height = height; }
            for (int i = 0; i < list.Count; i++)
            {
                OpenXmlCell cell = new OpenXmlCell() { CellValue = new CellValue(list[i].CellText), DataType = new EnumValue<OpenXmlCellValues>(list[i].CellType) };
                // Header cells point at cell format index 1 in the stylesheet built by
                // SetupSheetStyles. This only works once a WorkbookStylesPart exists, which
                // AddANewSheet creates.
                if (isHeader) { cell.StyleIndex = (uint)CustomCellStyleIndex.BoldCenterHeaderCellStyleIndex; }
                row.InsertAt(cell, i); //Insert cells.
            }

            return row;
        }
        /// <summary>
        /// Generate an Excel Cell holding a double value rounded to the given number of decimal places,
        /// written with the invariant culture. A NaN value is written as an empty text cell.
        /// </summary>
        public static OpenXmlCell GetACellOfDoubleNumber(double input, int numberOfDecimalPlaces)
        {
            // Decimal places outside 0..30 fall back to 2, so a bad argument still gives a usable
            // "F" format instead of an exception from the formatter.
            if (numberOfDecimalPlaces < 0 || numberOfDecimalPlaces > 30) numberOfDecimalPlaces = 2;
            //https://learn.microsoft.com/en-us/office/open-xml/open-xml-sdk
            return new OpenXmlCell() { CellValue = new CellValue(StringTools.DoubleToString(input, numberOfDecimalPlaces, string.Empty, StringTools.GetInvariantCulture())), DataType = !double.IsNaN(input) ? new EnumValue<OpenXmlCellValues>(OpenXmlCellValues.Number) : new EnumValue<OpenXmlCellValues>(OpenXmlCellValues.String) };
        }

        /// <summary>
        /// Create a spreadsheet document, a lot of things are from the Office Open Xml SDK.https://github.com/OfficeDev/Open-XML-SDK/blob/main/resources/010-word-open-xml-document.md
        /// Consider using a typed object https://learn.microsoft.com/en-us/office/open-xml/working-with-the-autogenerated-schema-classes
        /// </summary>
        public static bool CreateASpreadSheetDocument(out SpreadsheetDocument? spreadsheetDocument, string filePath, out string errorInfo, bool autoSave = true)
        {
            bool returnBool = false;
            spreadsheetDocument = null;
            errorInfo = string.Empty;

            try
            {
                //https://learn.microsoft.com/en-us/office/open-xml/open-xml-sdk
                spreadsheetDocument = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook, autoSave);

                // Returns true only once the workbook and its Sheets collection exist. On failure
                // the message goes to errorInfo, and the document may already be created but is
                // not disposed here.
                spreadsheetDocument.AddWorkbookPart();
                if (spreadsheetDocument.WorkbookPart != null)
                {
                    spreadsheetDocument.WorkbookPart.Workbook = new OpenXmlWorkbook();
                    spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
                    returnBool = true;
                }
            }
            catch (Exception innerEx)
            {
                errorInfo = innerEx.Message;
            }
            return returnBool;
        }

        public static void CloseAndCleanSpreadsheetDocument(ref SpreadsheetDocument? spreadsheetDocument)
        {
            // Disposing saves the document when it was created with autoSave and releases the
            // file. The reference is cleared so the caller cannot use a disposed document.
            spreadsheetDocument?.Dispose();
            spreadsheetDocument = null;
            GC.Collect();
        }

        public static SpreadsheetDocument? OpenSpreadDocument(out SpreadsheetDocument? spreadsheetDocument, string path, bool isEditable = true)
        {
            try
            {
                // Any failure to open, such as a missing file or a bad package, gives null both in
                // the out value and in the return value.
                spreadsheetDocument = SpreadsheetDocument.Open(path, isEditable);
            }
            catch (Exception)
            {
                spreadsheetDocument = null;
            }

            return spreadsheetDocument;
        }

        /// <summary>
        /// Add a Sheet into the excel document. Return the sheetData to add further content.
        /// 1. Each WorksheetPart's Worksheet corresponds to a Sheet, the Worksheet contains a SheetData.
        /// 2. The sheet is appended with WorkbookPart.Workbook.Sheets?.AppendChild(sheet).
        /// 3. The workbook stylesheet is added after the Sheet, only when the workbook has none yet.
        /// </summary>
        public static SheetData? AddANewSheet(SpreadsheetDocument? spreadsheetDocument, OpenXmlColumns? columns, int sheetId, string sheetName, out OpenXmlSheet? sheet)
        {
            sheet = null;
            // Without columns nothing is added and null is returned, so callers pass at least an
            // empty Columns, as GenerateColumnsFormat returns for null widths.
            if (spreadsheetDocument != null && spreadsheetDocument.WorkbookPart != null && columns != null)
            {

                OpenXmlWorksheetPart? worksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<OpenXmlWorksheetPart>();
                if (worksheetPart != null)
                {
                    //Fill the new spreadsheet content.
                    worksheetPart.Worksheet = new Worksheet();
                    // Columns is appended before SheetData because the worksheet schema requires
                    // that element order.
                    worksheetPart.Worksheet.AppendChild(columns);
                    worksheetPart.Worksheet.AppendChild(new OpenXmlSheetData());

                    //Create a sheet now that can be added into the workbook.
                    sheet = new OpenXmlSheet()
                    { Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart), SheetId = (uint)sheetId, Name = sheetName };

                    //Workbook is the root element for a spredsheetml presentation.
                    //Sheets is a collection in a spreadsheet containing a sequence of sheet elements. A sheet element is a pointer to a worksheet with accompanying identification information.
                    spreadsheetDocument.WorkbookPart.Workbook.Sheets?.AppendChild(sheet);

                    //Styles can be appearance of cell like Colour,Bold etc. (Style Info). Or they can also be defining a sheet as a type of Grid or Chart sheet etc.(Style Information Types…)
                    //If I don't add workbookstylesheet,the StyleIndex = ? code will work in properly or throw NullReferenceException.
                    if (spreadsheetDocument.WorkbookPart.WorkbookStylesPart == null)
                    {
                        WorkbookStylesPart? stylesPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorkbookStylesPart>();
                        stylesPart.Stylesheet = new Stylesheet();
                        SetupSheetStyles(ref stylesPart);
                    }

                    //The sheet data must not be null.
                    return worksheetPart.Worksheet.GetFirstChild<OpenXmlSheetData>();
                }

            }
            return null;
        }

        /// <summary>
        /// Each sheet have different styles. As I'm only adding one spreadsheet. Might as well design the styles now.
        /// It's option to do that when creating a spreadsheet document.
        /// </summary>
        private static void SetupSheetStyles(ref WorkbookStylesPart stylesPart)
        {
            // The caller must have set stylesPart.Stylesheet before this, or the assignments below
            // throw.
            if (stylesPart == null) return;

            stylesPart.Stylesheet.Fonts = new Fonts();
            stylesPart.Stylesheet.Fonts.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Font());//Index 0
            stylesPart.Stylesheet.Fonts.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Font { Bold = new Bold() });//Index 1
            // Each Count must equal the number of children appended just before it; change them
            // together.
            stylesPart.Stylesheet.Fonts.Count = 2;

            stylesPart.Stylesheet.Fills = new Fills();
            stylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill { PatternFill = new PatternFill { PatternType = PatternValues.None } });
            stylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill { PatternFill = new PatternFill { PatternType = PatternValues.Gray125 } });
            stylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill { PatternFill = new PatternFill { PatternType = PatternValues.None } });//Index 2
            stylesPart.Stylesheet.Fills.Count = 3;

            stylesPart.Stylesheet.Borders = new Borders();
            stylesPart.Stylesheet.Borders.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Border());//Application Default
            stylesPart.Stylesheet.Borders.Count = 1;

            stylesPart.Stylesheet.CellStyleFormats = new CellStyleFormats();
            stylesPart.Stylesheet.CellStyleFormats.AppendChild(new CellFormat());//Index0
            stylesPart.Stylesheet.CellStyleFormats.Count = 1;

            stylesPart.Stylesheet.CellFormats = new CellFormats();
            stylesPart.Stylesheet.CellFormats.AppendChild(new CellFormat());// Index - 0
            // The position in CellFormats is the style index cells refer to, so the append order
            // must match CustomCellStyleIndex: 1 is the bold centred header, 2 the top-left data
            // format.
            CellFormat headerCellFormat = stylesPart.Stylesheet.CellFormats.AppendChild(new CellFormat // Index - 1
            {
                FormatId = 0,
                FontId = 1,
                BorderId = 0,
                FillId = 2, 
                ApplyFill = true
            });
            headerCellFormat.AppendChild(new Alignment {
                Horizontal = HorizontalAlignmentValues.Center,
                Vertical = VerticalAlignmentValues.Center,
                WrapText = true
            });
            CellFormat dataCellFormat = stylesPart.Stylesheet.CellFormats.AppendChild(new CellFormat  // Index - 2
            {
                FormatId = 0,
                FontId = 0,
                BorderId = 0,
                FillId = 0,
                ApplyFill = true
            });
            dataCellFormat.AppendChild(new Alignment
            {
                Horizontal = HorizontalAlignmentValues.Left,
                Vertical = VerticalAlignmentValues.Top,
                WrapText = true
            });

            stylesPart.Stylesheet.CellFormats.Count = 3;
            stylesPart.Stylesheet.Save();
        }


        public class SyrelorExcelCellInfo
        {

            public SyrelorExcelCellInfo(string cellText)
            {
                CellText = cellText;
                CellType = OpenXmlCellValues.String;
            }

            /// <summary>
            /// A cell info with the given text and data type.
            /// </summary>
            /// <param name="cellText">The value as text.</param>
            /// <param name="cellType">The data type of the cell.</param>
            public SyrelorExcelCellInfo(string cellText, OpenXmlCellValues cellType)
            {
                CellText = cellText;
                CellType = cellType;
            }

            /// <summary>
            /// The value as text to be written into the cell.
            /// </summary>
            public string CellText { get; init; }
            /// <summary>
            /// The data type of the cell.
            /// </summary>
            public OpenXmlCellValues CellType { get; init; }
        }

    }
}
