/*
 * Checks how a TextTableReport writes section tables into the library's text writer. SectionReport
 * supplies only a title, and SectionSource builds one table per section with no query. Each table
 * starts a new page and holds one two-column row whose number carries a flag, plus a note for that
 * flag. The test writes two sections into one file, closes it, and checks the text, the page count
 * and the form feed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PimsReporting;
using Xunit;

namespace PimsReporting.Tests
{
    public class TextTableReportTests
    {
        class SectionReport : TextTableReport
        {
            public SectionReport() : base(1, 1, 1, new List<PimsSolutionInfo> { new PimsSolutionInfo() }) { }
            public override string GetTitleText() { return "TEST REPORT"; }
            public override Type GetDataSourceType(string reportSection) { return null; }
        }

        class SectionSource : PimsTableReportDataSrc
        {
            public SectionSource() : base(new List<PimsSolutionInfo> { new PimsSolutionInfo() }, 1, 1) { }
            protected override string GetQueryString(string queryName) { return null; }
            public override int DataSourceRefCount { get { return 0; } }
            public override Type GetDataSourceRefType(int index) { return null; }

            public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
            {
                TableData table = pimsReport.CreateTableData(new[] { new FixPositionColumnSpec(0, 12), new FixPositionColumnSpec(14, 10) });
                // Because every table starts a new page, writing two sections moves the report on
                // twice.
                table.StartNewPage = true;
                table.Title = sectionName;
                TableRow row = table.AddRow();
                row.AddCell("CRUDE", CellAlignment.AlignLeft);
                TableCell cell = row.AddCell();
                // The value 12.5 with one decimal and flag "<" is printed as "12.5<".
                cell.Value = 12.5;
                cell.DecimalPoint = 1;
                cell.FlagText = "<";
                // The note id is resolved through the string lookup, so the file shows "< At upper
                // limit".
                table.AddNote("<", "IDS_AT_UPPER_LIMIT");
                TableDataList list = new TableDataList();
                list.AddTable(table);
                return list;
            }
        }

        // A section's tables go into the text file with the title, the cells and the note of
        // each flag; a table that starts a new page moves the report to the next page.
        [Fact]
        public void WritesSectionTablesAndTurnsThePage()
        {
            // A GUID name keeps runs apart. The file is deleted at 472 before the asserts, so a
            // failing assert does not leave it behind.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            SectionReport report = new SectionReport();
            // The full name is needed because System.IO, also imported, has its own TextWriter.
            PimsReporting.TextWriter writer = new PimsReporting.TextWriter();
            writer.OpenReportFile(file);

            report.WriteSectionTables("Purchases", new SectionSource(), writer);
            report.WriteSectionTables("Sales", new SectionSource(), writer);
            writer.CloseReportFile();

            string text = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("Purchases", text);
            Assert.Contains("Sales", text);
            Assert.Contains("CRUDE", text);
            Assert.Contains("12.5<", text);
            Assert.Contains("< At upper limit", text);
            // Two tables that each start a new page leave the report on page 3, and the page break
            // shows as a form feed.
            Assert.Equal(3, report.GetCurrentPage());
            Assert.Contains("\u000C", text);
            // WriteString returns false once the file is closed.
            Assert.False(writer.WriteString("after close"));
        }
    }
}
