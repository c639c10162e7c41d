/*
 * Writes the whole report into one text file. InitReport opens the file and calls the header hook,
 * WriteSectionTables then adds each section, and EndReport calls the footer hook and closes the
 * file, so the calls must come in that order. CreateTableData makes fixed-position tables, and
 * WriteSectionTables lays out each row by column start and width. The header and footer hooks do
 * nothing here, so subclasses can override them. Only one section, Flowsheet, is listed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PimsReporting
{
    /// <summary>
    /// Flowsheet data of one model as a plain text file for other programs to read: titled
    /// blocks of fixed-position lines (periods, submodels, streams, utilities, tanks, links,
    /// properties and p-rows), with no banner, paging or table of contents.
    /// </summary>
    public class FlowsheetDataFile : AbstractTableReport, ITextTableFile
    {
        public FlowsheetDataFile(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }

        public FlowsheetDataFile(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        public override string FileExtension
        {
            get { return "txt"; }
        }

        public override string GetTitleText()
        {
            return GetResourceString("Flowsheet Data");
        }

        public override string SettingReportName
        {
            get { return base.SettingReportName + "FlowsheetDataFile"; }
        }

        public override Type GetDataSourceType(string reportSection)
        {
            return typeof(FlowsheetDataSrc);
        }

        public override TableData CreateTableData(FixPositionColumnSpec[] columnSpecList)
        {
            return new FixPositionTableData(columnSpecList);
        }

        public override void InitReport(IReportWriter reportWriter)
        {
            // No section name goes into the file name, because every section is written into this
            // one file.
            string fileName = FormReportSectionFile("");
            NotifyCaller(resManager.GetString("IDS_WRITING_REPORT") + " " + fileName);
            reportWriter.OpenReportFile(fileName);
            // The writer must also implement ITextWriter, or this cast throws
            // InvalidCastException. The same holds in EndReport and WriteSectionTables.
            WriteReportHeader((ITextWriter)reportWriter);
        }

        public override void EndReport(IReportWriter reportWriter)
        {
            WriteReportFooter((ITextWriter)reportWriter);
            reportWriter.CloseReportFile();
        }

        public virtual void WriteReportHeader(ITextWriter textWriter)
        {
        }

        public virtual void WriteReportFooter(ITextWriter textWriter)
        {
        }

        /// <summary>
        /// Each table is its title line and then one line per row, each cell placed at its
        /// column's start and cut or padded to the column's width.
        /// </summary>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            ITextWriter textWriter = (ITextWriter)reportWriter;
            // These three queries run for every section, whatever its name, before the table list
            // is read.
            dataSource.DoQuery("PrLink");
            dataSource.DoQuery("PrUtility");
            dataSource.DoQuery("PrUtilityLink");
            TableDataList tableList = dataSource.GetTableDataList(this, sectionName);
            // When the data source has no tables for the section, nothing is written for it, not
            // even a title.
            if (tableList == null)
                return;
            // The foreach casts each table to FixPositionTableData, which is the type
            // CreateTableData returns.
            foreach (FixPositionTableData table in tableList)
            {
                if (table.Title != null)
                    textWriter.WriteSingleLine(table.Title);
                foreach (TableRow row in table)
                {
                    StringBuilder line = new StringBuilder(256);
                    int column = 0;
                    foreach (TableCell cell in row)
                    {
                        // Cells beyond the table's column count are dropped.
                        if (column >= table.NumberOfColumn)
                            break;
                        FixPositionColumnSpec spec = table.GetColumnSpec(column++);
                        string text = cell.Text ?? "";
                        if (text.Length > spec.ColumnWidth)
                            text = text.Substring(0, spec.ColumnWidth);
                        // The line is padded with spaces up to the column's start. For example,
                        // with StartPos 10, width 6 and a 7-character line, 3 spaces are added.
                        // "ABCDEFGH" is then cut to "ABCDEF", and a right-aligned "42" becomes "
                        // 42". If the line already reaches past StartPos, no spaces are added and
                        // the text follows directly.
                        line.Append(' ', Math.Max(0, spec.StartPos - line.Length));
                        line.Append(cell.Align == CellAlignment.AlignRight ? text.PadLeft(spec.ColumnWidth) : text.PadRight(spec.ColumnWidth));
                    }
                    // Trimming the end removes the padding after a left-aligned last column, so
                    // lines don't end in blanks.
                    textWriter.WriteSingleLine(line.ToString().TrimEnd());
                }
            }
        }

        public static int SectionCount { get { return sectionList.Length; } }

        public static string GetReportSectionName(int index)
        {
            // A negative index, or one at or past the list's length, throws.
            if (index >= sectionList.Length || index < 0)
            {
                throw new ArgumentException(Strings.IndexIsOutOfBounds);
            }
            return sectionList[index];
        }

        protected static string[] sectionList = new string[] { "Flowsheet" };
    }
}
