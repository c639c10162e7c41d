/*
 * Reads back the Excel workbooks and the flowsheet text file written for the sample model and
 * checks single cells and lines. SheetValue opens a workbook with NPOI's WorkbookFactory, which
 * reads both .xls and .xlsx. It finds the first row of the first sheet that holds a string cell
 * equal to the label and returns the number in the given column. The theory applies it to six
 * workbooks, and another test writes an .xlsx after changing the model's extension setting in the
 * database.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using Xunit;

namespace PimsReporting.Tests
{
    /// <summary>
    /// The Excel sheets and the flowsheet data file of the sample's single-plant solution, written
    /// through ReportGenerator with the example's SolutionReports.xml.
    /// </summary>
    public partial class SolutionReportTests
    {
        /// <summary>The number in the given column of the first row that holds the label.</summary>
        internal static double SheetValue(string workbookFile, string label, int column)
        {
            using (FileStream stream = File.OpenRead(workbookFile))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
                // LastRowNum is zero-based, hence the +1. GetRow gives null for rows never
                // written, and First throws when no row has the label, failing the test.
                IRow row = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow)
                    .First(r => r != null && r.Cells.Any(c => c.CellType == CellType.String && c.StringCellValue == label));
                // Columns count from zero, so column 2 is the third cell of the row.
                return row.GetCell(column).NumericCellValue;
            }
        }

        [Theory]
        [InlineData("SummarySolution000001.xls", "ANS", 2, 100)]
        [InlineData("BlendMap000001.xls", "SRD", 2, 28)]
        [InlineData("ProcessParameter000001.xls", "COT", 4, 680)]
        [InlineData("StreamDispositionMap000001.xls", "SGO", 3, -37000)]
        [InlineData("StreamDispositionSum000001.xls", "NAP", 6, 30000)]
        [InlineData("UtilityDispositionMap000001.xls", "CDU", 2, 700000)]
        public void EachSheetShowsTheSampleValueInItsCell(string workbook, string label, int column, double expected)
        {
            // Compares to six decimal places, so rounding in the workbook beyond that does not
            // fail the test.
            Assert.Equal(expected, SheetValue(Path.Combine(sample.ModelFolder, workbook), label, column), 6);
        }

        [Fact]
        public void SheetsAreXlsxWhenTheModelsExtensionSettingSaysSo()
        {
            string config = "<ReportConfigurations><ReportConfiguration PlantType=\"Local\"><ExcelSpreadSheets>"
                + "<PimsReporting.SummarySolutionExcelSheet ReportOn=\"1\"><MaterialPurchases ReportSectionOn=\"1\"/></PimsReporting.SummarySolutionExcelSheet>"
                + "</ExcelSpreadSheets></ReportConfiguration></ReportConfigurations>";
            // The two trailing values fill the two ? placeholders in order, setting the ModelExt
            // setting's TextValue to xlsx before the reports are written.
            string modelFolder = WriteReports(config, true, new List<string>(),
                "UPDATE PrSetting SET TextValue = ? WHERE SettingTypeID = (SELECT SettingTypeID FROM PrSettingType WHERE Keyword = ?)", "xlsx", "ModelExt");
            Assert.False(File.Exists(Path.Combine(modelFolder, "SummarySolution000001.xls")));
            // Only the .xlsx exists, and it holds 40 for BRT, which shows the setting changes the
            // format and not the content.
            Assert.Equal(40, SheetValue(Path.Combine(modelFolder, "SummarySolution000001.xlsx"), "BRT", 2), 6);
        }

        [Fact]
        public void FlowsheetDataFileWritesEachBlockAsFixedPositionLines()
        {
            string[] lines = File.ReadAllLines(Path.Combine(sample.ModelFolder, "Flowsheet000001.txt"));
            Assert.Equal(new[] { "PERIODS", "J January            DAY" }, lines.Take(2));
            Assert.Contains("ANS Alaska North Slope c BBL", lines[lines.ToList().IndexOf("STREAMS") + 1]);
            // Each tank line is code, name and product in fixed positions, followed by four
            // numbers in exponent form with six decimals.
            Assert.Equal("TDSL Diesel               DSL 2.000000E+004 5.000000E+003 4.000000E+004 2.500000E+004",
                lines[lines.ToList().IndexOf("TANKS JAN") + 1]);
            // Link lines for January start with BUY, the unit and the stream, followed by two
            // values.
            Assert.Equal("BUY   CDU     ANS  1.000000E+002  1.000000E+002", lines[lines.ToList().IndexOf("LINKS JAN") + 1]);
        }
    }
}
