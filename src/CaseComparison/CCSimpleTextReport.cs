/*
 * Writes a case comparison report as fixed-width plain text: a boxed banner page with the solution
 * date, version, case list, notes and warnings, then each section's tables laid out column by
 * column. WriteSectionTables calls the shared Util helper and then WriteSectionTablesReal. That
 * method gets the section's table list from the data source and passes it through FormatTableList.
 * For each table it writes an optional page start, anchors, title and subtitles, the rows, and a
 * note for every flag the cells used. Rows are built in a StringBuilder padded to each column
 * spec's start position. Numbers use the inherited numberFormat, whose decimal digits are
 * overwritten for each cell, and the banner increments the inherited page counter when it
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Resources;

namespace PimsReporting.CaseComparison
{
    /// <summary>
    /// Text report of the case comparison in the PIMS Reporting system.
    /// </summary>
    internal class CCSimpleTextReport : DownTextReport
    {
        ///<summary>
        /// Name of the Report.
        /// </summary>
        private string m_strReportName = "CaseComparison";

        /// <summary>
        /// Constructor for single case compare
        /// </summary>
        /// <param name="solutionID">Reference ID of Current Solution</param>
        /// <param name="modelID">Reference ID of Current Model</param>
        /// <param name="caseID">Reference ID of Current Case which to be used as base case</param>
        public CCSimpleTextReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseID, solutionInfos)
        {
        }
        /// <summary>
        /// Constructor for Multiple Case comparisons
        /// </summary>
        /// <param name="solutionID">Reference ID of Current Solution</param>
        /// <param name="modelID">Reference ID of Current Model</param>
        /// <param name="caseIDs">Array of Reference ID of Current Cases</param>
        public CCSimpleTextReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : base(solutionID, modelID, caseIDs, solutionInfos)
        {
        }

        /// <summary>
        /// Maintain the list for mapping sections with data source classes.
        /// </summary>
        /// <param name="reportSection">strin section name</param>
        /// <returns>The type of corresponding data source class object</returns>
        public override Type GetDataSourceType(string reportSection)
        {
            // The section name is passed unchanged to Util.GetDataSourceType, and its result is
            // returned as is.
            return Util.GetDataSourceType(reportSection);
        }

        /// <summary>
        /// Using different data source classes to format tables
        /// And write them into report file.
        /// </summary>
        /// <param name="sectionName">section name</param>
        /// <param name="dataSource">Data Source</param>
        /// <param name="reportWriter">Report Writer</param>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // The shared Util step runs first with this report, the section, the data source and
            // the solution ID; only after it returns is the section laid out as text.
            Util.WriteSectionTables(this, sectionName, dataSource, solutionID);
            // Does the fixed-width layout; reportWriter must be an ITextWriter, because
            // WriteSectionTablesReal casts it.
            WriteSectionTablesReal(sectionName, dataSource, reportWriter);
        }

        /// <summary>
        /// Get report name.
        /// </summary>
        public override string SettingReportName
        {
            get
            {
                // Shares m_strReportName with ReportFilename, so setting ReportFilename also
                // changes this value, which is used to build the file name reported in section
                // exceptions.
                return m_strReportName;
            }
        }
        /// <summary>
        /// Get Report file name
        /// </summary>							
        public string ReportFilename
        {
            get
            {
                return m_strReportName;
            }
            // Overwrites the same field that SettingReportName returns; no separate file name is
            // stored.
            set
            {
                m_strReportName = value;
            }
        }
        /// <summary>
        /// WriteBannerPage also prints this text letter-spaced, so its length sets the width of
        /// that banner line.
        /// </summary>
        public override string GetTitleText()
        {
            return "CASE COMPARISON REPORT";
        }
        /// <summary>
        /// Paired with the StartNewPage check at the end of WriteSectionTablesReal, which calls
        /// WritePageEnd for the same tables, so every page start gets a matching end.
        /// </summary>
        private void WriteStartPage(TableData tableData, ITextWriter textWriter)
        {
            if (tableData.StartNewPage)
            {
                WritePageStart(textWriter);
            }
        }

        /// <summary>
        /// A null Anchor writes nothing; otherwise the base class writes it.
        /// </summary>
        private void WriteAnchor(TableData tableData, ITextWriter textWriter)
        {
            if (tableData.Anchor != null)
            {
                base.WriteAnchor(tableData.Anchor, textWriter);
            }
        }

        /// <summary>
        /// Works like WriteAnchor but for SubAnchor; it is called after WriteAnchor, so the sub
        /// anchor follows the main anchor in the output.
        /// </summary>
        private void WriteSubAnchor(TableData tableData, ITextWriter textWriter)
        {
            if (tableData.SubAnchor != null)
            {
                base.WriteAnchor(tableData.SubAnchor, textWriter);
            }
        }

        /// <summary>
        /// Writes a blank line, then the title indented by 30 spaces, then an underline of '=' as
        /// long as the title. For title "Totals" with appended title "Case 2", the line is 30
        /// spaces plus "Totals -- Case 2" (16 characters), so 30 spaces and 16 '=' follow.
        /// </summary>
        private void WriteTitle(TableData tableData, ITextWriter textWriter)
        {
            if (tableData.Title != null)
            {
                StringBuilder line = new StringBuilder();
                textWriter.WriteSingleLine("");
                line.Append(' ', 30);
                if (tableData.AppendedTitle == null)
                {
                    line.Append(tableData.Title);
                }
                else
                {
                    line.Append(tableData.Title);
                    line.Append(" -- ");
                    line.Append(tableData.AppendedTitle);
                }
                textWriter.WriteSingleLine(line.ToString());
                textWriter.WriteString(' ', 30);
                // line.Length includes the 30-space indent, so subtracting 30 leaves exactly the
                // length of the title text.
                textWriter.WriteString('=', line.Length - 30);
                textWriter.WriteLineTerminator();
            }
        }
		
        /// <summary>
        /// Writes nothing when there are no subtitles; otherwise writes one blank line, then each
        /// subtitle on its own line indented 24 spaces, six fewer than the title.
        /// </summary>
        private void WriteSubTitle(TableData tableData, ITextWriter textWriter)
        {
            if (tableData.GetSubTitleCount() > 0)
            {
                StringBuilder line = new StringBuilder();
                textWriter.WriteSingleLine("");
                for (int i = 0; i < tableData.GetSubTitleCount(); i++)
                {
                    // The builder is reused across subtitles, so it is cleared before each one.
                    line.Remove(0, line.Length);
                    line.Append(' ', 24);
                    line.Append(tableData.GetSubTitle(i));
                    textWriter.WriteSingleLine(line.ToString());
                }
            }
        }

        /// <summary>
        /// Lays out every table of a section in fixed columns. Each column spec gives a start
        /// position and a width: the line is padded with blanks up to the start, then the cell text
        /// is placed left, right or centred within the width. A cell carrying SecondRowText adds a
        /// second physical line for the same row. Flags found in cells are recorded on the table
        /// and explained under it.
        /// </summary>
        public void WriteSectionTablesReal(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            // This cast sits outside the try block, so a writer that is not an ITextWriter throws
            // InvalidCastException without being wrapped.
            ITextWriter textWriter = (ITextWriter)reportWriter;
            StringBuilder line = new StringBuilder(350);
            try
            {
                string strCell;
                string activeFlag;
                string desc;
                int endPosition;
                FixPositionColumnSpec columnSpec = null;
                FixPositionTableData tableData;
                char blank = ' ';
                TableDataList tableDataList = dataSource.GetTableDataList(this, sectionName);

                // FormatTableList may replace the list; a null result skips the whole section and
                // writes no output.
                tableDataList=FormatTableList(tableDataList);
                if (tableDataList != null)
                {
                    // The foreach casts each entry to FixPositionTableData, because layout needs
                    // column specs with start positions.
                    foreach (FixPositionTableData tableDataLoop in tableDataList)
                    {
                        tableData = tableDataLoop;
                        // Page start, anchor, sub anchor, title and subtitles are written in this
                        // order before any row.
                        WriteStartPage(tableData, textWriter);
                        WriteAnchor(tableData, textWriter);
                        WriteSubAnchor(tableData, textWriter);
                        WriteTitle(tableData, textWriter);
                        WriteSubTitle(tableData, textWriter);
                        // A single-space line separates the headings from the first row.
                        textWriter.WriteSingleLine(" ");
                        foreach (TableRow rowData in tableData)
                        {
                            // Each row starts from an empty builder, so column start positions are
                            // measured from column zero.
                            line = new StringBuilder(256);
                            bool needSecondRow = false;
                            int numberOfColumn = tableData.NumberOfColumn;
                            // Holds second-line text by the cell's starting column index; columns
                            // without such text stay null and print blank on the second line.
                            string[] secondRow = new string[numberOfColumn];
                            int columnIndex = 0;
                            foreach (TableCell cellData in rowData)
                            {
                                // Cells beyond the table's column count are ignored, including any
                                // cell reached after a span carries the index past the end.
                                if (columnIndex >= numberOfColumn)
                                {
                                    break;
                                }
                                columnSpec = tableData.GetColumnSpec(columnIndex);
                                endPosition = columnSpec.ColumnWidth;
                                // A span widens the cell to the end of its last column, including
                                // any gaps. With column 0 at StartPos 10, width 8, and column 1 at
                                // StartPos 20, width 8, a span of 2 gives 20 + 8 - 10 = 18. A span
                                // that would run past the last column keeps the single column
                                // width.
                                if (cellData.Span > 1 && (columnIndex + cellData.Span <= numberOfColumn))
                                {
                                    FixPositionColumnSpec endPosColumn = tableData.GetColumnSpec(columnIndex + cellData.Span - 1);
                                    endPosition = endPosColumn.StartPos + endPosColumn.ColumnWidth - columnSpec.StartPos;

                                }
                                if (cellData.IsNumeric)
                                {
                                    // The shared numberFormat is changed for each cell, so "F"
                                    // prints DecimalPoint digits: 3.14159 with DecimalPoint 2
                                    // becomes "3.14". The change stays on the inherited object
                                    // after this method returns.
                                    numberFormat.NumberDecimalDigits = cellData.DecimalPoint;
                                    strCell = cellData.Value.ToString("F", numberFormat);
                                }
                                else
                                {
                                    strCell = cellData.Text;
                                }

                                // When a cell has a second line, no flag is added here; the flag
                                // is attached to the second-line text below, so it appears once,
                                // next to the second line.
                                if (cellData.SecondRowText != null)
                                {
                                    secondRow[columnIndex] = cellData.SecondRowText;
                                    needSecondRow = true;
                                }
                                else
                                {
                                    // With AlignLFlagOnLeft set, '<' and '>' go before the value,
                                    // as in "<12.5". Any other flag, or any flag when the option
                                    // is off, goes after the value, as in "12.5*".
                                    if (AlignLFlagOnLeft && (cellData.FlagText == "<" || cellData.FlagText == ">"))
                                    {
                                        string tmp = strCell;
                                        strCell = cellData.FlagText;
                                        strCell += tmp;
                                    }
                                    else
                                    {
                                        strCell += cellData.FlagText;
                                    }
                                }

                                // Any non-empty flag is recorded on the table, which later
                                // supplies the flag list printed under it; an empty FlagText
                                // records nothing.
                                if (cellData.FlagText != "")
                                {
                                    tableData.AddActiveFlag(cellData.FlagText);
                                }

                                // Pads with blanks up to the column's start position. If a wider
                                // earlier cell has already carried the line past that position, no
                                // padding is added and the cell follows directly.
                                if (line.Length != columnSpec.StartPos && line.Length < columnSpec.StartPos)
                                {
                                    for (int i = line.Length; i < columnSpec.StartPos; i++)
                                        line.Append(blank);
                                }

                                if (strCell.Length > endPosition)
                                {
                                    string tmp = strCell;
                                    strCell = strCell.Substring(0, endPosition);
                                    strCell = tmp.Trim();
                                }

                                // Left alignment writes the text and then fills to the width;
                                // right alignment fills first. Text at or over the width gets no
                                // filler.
                                if (cellData.Align == CellAlignment.AlignLeft)
                                {
                                    line.Append(strCell);
                                    for (int i = strCell.Length; i < endPosition; i++)
                                        line.Append(blank);
                                }
                                else if (cellData.Align == CellAlignment.AlignRight)
                                {
                                    for (int i = strCell.Length; i < endPosition; i++)
                                        line.Append(blank);
                                    line.Append(strCell);
                                }
                                else
                                {
                                    // Centring puts half the spare space before the text and none
                                    // after it; the next column's start padding fills the rest. A
                                    // width of 10 and text "abc" gives 3 leading blanks. A
                                    // negative spare is clamped to zero.
                                    int i = (endPosition - strCell.Length) / 2;
                                    if (i < 0) i = 0;
                                    if (i > 0) line.Append(blank, i);
                                    line.Append(strCell);
                                }
                                // Advancing by Span keeps columnIndex in step with the column
                                // specs, so the next cell lines up with the column after the
                                // spanned ones.
                                columnIndex += cellData.Span;
                            }

                            textWriter.WriteSingleLine(line.ToString());
                            // The second line repeats the column walk over the same cells, so
                            // spans, start positions and widths match the first line.
                            if (needSecondRow)
                            {
                                // The builder is cleared and columnIndex reset so that the second
                                // walk starts at column zero.
                                line.Remove(0, line.Length);
                                columnIndex = 0;

                                foreach (TableCell cellData in rowData)
                                {
                                    if (columnIndex >= numberOfColumn)
                                    {
                                        break;
                                    }
                                    columnSpec = tableData.GetColumnSpec(columnIndex);
                                    endPosition = columnSpec.ColumnWidth;
                                    if (cellData.Span > 1 && (columnIndex + cellData.Span <= numberOfColumn))
                                    {
                                        FixPositionColumnSpec endPosColumn = tableData.GetColumnSpec(columnIndex + cellData.Span - 1);
                                        endPosition = endPosColumn.StartPos + endPosColumn.ColumnWidth - columnSpec.StartPos;

                                    }
                                    // Flag placement follows the first line's rule: '<' or '>'
                                    // goes in front under AlignLFlagOnLeft, and any other flag
                                    // goes after the text. A cell with no second text writes an
                                    // empty string, which is still padded to width when aligned
                                    // left or right.
                                    if (secondRow[columnIndex] != null)
                                    {
                                        if (AlignLFlagOnLeft && (cellData.FlagText == "<" || cellData.FlagText == ">"))
                                        {
                                            strCell = cellData.FlagText;
                                            strCell += secondRow[columnIndex];
                                        }
                                        else
                                        {
                                            strCell = secondRow[columnIndex];
                                            strCell += cellData.FlagText;
                                        }
                                    }
                                    else
                                    {
                                        strCell = "";
                                    }

                                    if (line.Length != columnSpec.StartPos && line.Length < columnSpec.StartPos)
                                    {
                                        for (int i = line.Length; i < columnSpec.StartPos; i++)
                                            line.Append(blank);
                                    }

                                    // On the second line, text longer than the cell width is cut
                                    // to that width, so it cannot push later columns to the right.
                                    if (strCell.Length > endPosition)
                                    {
                                        strCell = strCell.Substring(0, endPosition);
                                    }

                                    if (cellData.Align == CellAlignment.AlignLeft)
                                    {
                                        line.Append(strCell);
                                        for (int i = strCell.Length; i < endPosition; i++)
                                            line.Append(blank);
                                    }
                                    else if (cellData.Align == CellAlignment.AlignRight)
                                    {
                                        for (int i = strCell.Length; i < endPosition; i++)
                                            line.Append(blank);
                                        line.Append(strCell);
                                    }
                                    else
                                    {
                                        int i = (endPosition - strCell.Length) / 2;
                                        if (i < 0) i = 0;
                                        if (i > 0) line.Append(blank, i);
                                        line.Append(strCell);
                                    }
                                    columnIndex += cellData.Span;
                                }

                                textWriter.WriteSingleLine(line.ToString());

                            }
                            // A blank line follows every header row.
                            if (rowData.AsHead)
                            {
                                textWriter.WriteSingleLine("");
                            }
                        }
                        // Write Flags
                        ArrayList activeFlagList = tableData.GetActiveFlags();
                        // Each flag used by the table's cells is listed under the table with its
                        // note. The note text is used as the key for the resource manager, and the
                        // note itself is printed when no resource is found.
                        if (activeFlagList.Count > 0)
                        {
                            textWriter.WriteSingleLine("");
                            foreach (string flagLoop in activeFlagList)
                            {
                                activeFlag = flagLoop;
                                desc = tableData.GetFlagNote(activeFlag);
                                string strTemp = resManager.GetString(desc);
                                if (strTemp == null)
                                    strTemp = desc;
                                // Long notes are split into 85-character pieces, each prefixed by
                                // two spaces and the flag: a 200-character note gives lines of 85,
                                // 85 and 30 characters.
                                while (strTemp.Length > 85)
                                {
                                    textWriter.WriteSingleLine("  " + activeFlag + " " + strTemp.Substring(0, 85));
                                    strTemp = strTemp.Substring(85);
                                }
                                textWriter.WriteSingleLine("  " + activeFlag + " " + strTemp);
                            }
                        }

                        // Closes the page that WriteStartPage opened for the same table.
                        if (tableData.StartNewPage)
                        {
                            WritePageEnd(textWriter);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the section is rethrown as a new Exception. Its message, built
                // with Strings.FmtSectionException, carries the section name, the report file name
                // with FileExtension, the model name, and the original message and stack trace.
                // The file name and model name both come from the first entry in SolutionInfoList,
                // so that list needs at least one entry here.
                throw new Exception(string.Format(Strings.FmtSectionException, sectionName,
                                                        SolutionInfoList[0].GetReportFileNameNoExt(solutionID, modelID, caseID, SettingReportName) + "." + FileExtension,
                                                        SolutionInfoList[0].GetModelName(solutionID, this.modelID), ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// This method is called to write the banner page of the Report
        /// </summary>
        /// <param name="textWriter">Text Writer</param>
        public override void WriteBannerPage(ITextWriter textWriter)
        {
            NumberFormatInfo numberFormatNoDigits = (NumberFormatInfo)numberFormat.Clone();
            numberFormatNoDigits.NumberDecimalDigits = 2;
            // Only the first solution info supplies the data for the whole banner.
            PimsSolutionInfo solutionInfo = SolutionInfoList[0];
            // The first line holds the solution date and time, as converted by its ToString.
            textWriter.WriteString(solutionInfo.GetSolutionDateTime(solutionID).ToString());
            textWriter.WriteLineTerminator();

            // Six blank lines move the box down the page.
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            // The box is indented 30 columns and is 72 wide: the top and bottom are 72 dashes, and
            // each inner row is '|', 70 characters, '|'.
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('-', 72);
            textWriter.WriteLineTerminator();
            // Three empty box rows come before the block-letter art.
            for (int i = 0; i < 3; i++)
            {
                textWriter.WriteString(' ', 30);
                textWriter.WriteString('|', 1);
                textWriter.WriteString(' ', 70);
                textWriter.WriteString('|', 1);
                textWriter.WriteLineTerminator();
            }
            // In this first art row the runs of blanks and '#' add to 70 (10 + 10 + 5 + 3 + 6 + 2
            // + 8 + 2 + 8 + 6 + 10), matching the box interior; a row whose runs sum differently
            // moves its right border.
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 10);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 3);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('#', 6);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 9);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 2);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 2);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 2);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 9);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 16);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 10);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('#', 6);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 15);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 14);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 15);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 16);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 15);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 15);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 15);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 6);
            textWriter.WriteString('#', 2);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('#', 1);
            textWriter.WriteString(' ', 14);
            textWriter.WriteString('#', 3);
            textWriter.WriteString(' ', 5);
            textWriter.WriteString('#', 3);
            textWriter.WriteString(' ', 8);
            textWriter.WriteString('#', 3);
            textWriter.WriteString(' ', 7);
            textWriter.WriteString('#', 6);
            textWriter.WriteString(' ', 10);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            // Three more empty rows separate the art from the caption row.
            for (int i = 0; i < 3; i++)
            {
                textWriter.WriteString(' ', 30);
                textWriter.WriteString('|', 1);
                textWriter.WriteString(' ', 70);
                textWriter.WriteString('|', 1);
                textWriter.WriteLineTerminator();
            }
            // The caption row is written one letter at a time, with a single blank between letters
            // and three blanks between words.
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 4);
            textWriter.WriteString('P', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('R', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('O', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('C', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('E', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('S', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('S', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('I', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('N', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('D', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('U', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('S', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('T', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('R', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('Y', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('M', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('O', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('D', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('E', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('L', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('I', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('N', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('G', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('S', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('Y', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('S', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('T', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('E', 1);
            textWriter.WriteString(' ', 1);
            textWriter.WriteString('M', 1);
            textWriter.WriteString(' ', 3);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 70);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 29);
            // Version row: 29 blanks, then "Version " (8 characters) and the version string, then
            // 33 minus the string's length in blanks, filling 70 columns. A 5-character version
            // gets 28 trailing blanks.
            string tmpStr = solutionInfo.GetSystemVersion(solutionID);
            textWriter.WriteString("Version " + tmpStr);
            textWriter.WriteString(' ', 33 - tmpStr.Length);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            for (int i = 0; i < 2; i++)
            {
                textWriter.WriteString(' ', 30);
                textWriter.WriteString('|', 1);
                textWriter.WriteString(' ', 70);
                textWriter.WriteString('|', 1);
                textWriter.WriteLineTerminator();
            }
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 15);
            tmpStr = Strings.Copyright + " " + base.Copyright;
            textWriter.WriteString(tmpStr);
            textWriter.WriteString(' ', 55 - tmpStr.Length);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 15);
            tmpStr = Strings.AllRightsReservedAndInternalUse;
            textWriter.WriteString(tmpStr);
            textWriter.WriteString(' ', 55 - tmpStr.Length);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('|', 1);
            textWriter.WriteString(' ', 70);
            textWriter.WriteString('|', 1);
            textWriter.WriteLineTerminator();
            for (int i = 0; i < 2; i++)
            {
                textWriter.WriteString(' ', 30);
                textWriter.WriteString('|', 1);
                textWriter.WriteString(' ', 70);
                textWriter.WriteString('|', 1);
                textWriter.WriteLineTerminator();
            }
            textWriter.WriteString(' ', 30);
            textWriter.WriteString('-', 72);
            textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine("");
            textWriter.WriteSingleLine("");
            // The title is printed 39 columns in, with a blank after every character; the
            // 22-character "CASE COMPARISON REPORT" takes 44 columns.
            textWriter.WriteString(' ', 39);
            string title = GetTitleText();
            char[] chars = title.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                textWriter.WriteString(chars[i], 1);
                textWriter.WriteString(' ', 1);
            }
            textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine("");
            textWriter.WriteString(' ', 50);
            // The model, case and note lines start at column 50, and their labels come from
            // resManager by key.
            textWriter.WriteString(resManager.GetString("Model:") + " " + solutionInfo.GetModelName(solutionID, modelID));
            textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine("");
            // Writes one line per entry of SolutionCaseIds: element 0 is printed before the dot,
            // and the description is fetched with element 1 and then element 0, in that order.
            for (int i = 0; i < solutionInfo.SolutionCaseIds.Length; i++)
            {
                textWriter.WriteString(' ', 50);
                textWriter.WriteString(resManager.GetString("IDS_CASE_COLON") + " " + solutionInfo.SolutionCaseIds[i][0] + "." + solutionInfo.GetCaseDescription(solutionInfo.SolutionCaseIds[i][1], solutionInfo.SolutionCaseIds[i][0]));
                textWriter.WriteLineTerminator();
            }
            textWriter.WriteSingleLine("");
            int noteCount = solutionInfo.GetSolutionNoteCount();
            // Note 0 goes on the labelled line. Notes 1 through noteCount go on continuation lines
            // aligned under the first note text, at 50 plus the label length plus one blank. Empty
            // notes are skipped. All notes are read with this report's solution and case IDs.
            if (noteCount > 0)
            {
                textWriter.WriteString(' ', 50);
                String tmpString = resManager.GetString("IDS_NOTES_COLON");
                textWriter.WriteString(tmpString + " ");
                textWriter.WriteString(solutionInfo.GetSolutionNote(solutionID, caseID, 0));
                textWriter.WriteLineTerminator();
                for (int i = 1; i <= noteCount; i++)
                {
                    string note = solutionInfo.GetSolutionNote(solutionID, caseID, i);
                    if (note != "")
                    {
                        textWriter.WriteString(' ', 50 + tmpString.Length + 1);
                        textWriter.WriteString(note);
                        textWriter.WriteLineTerminator();
                    }
                }
            }

            textWriter.WriteSingleLine("");

            bool hasActivePenalties = false;

            // For a global solution viewed through its global model, the warning shows when any
            // other model or depot ID in the solution has a penalty; the global model's own ID is
            // skipped. In every other case only the current model is checked.
            if (solutionInfo.IsGlobal(solutionID, modelID))
            {
                if (modelID == solutionInfo.GetGlobalModelID(solutionID))
                {
                    int[] sols = solutionInfo.GetSolutionModelIDs(solutionID);
                    int[] solAssays = solutionInfo.GetSolutionDepotIDs(solutionID);
                    // The combined array holds the model IDs first and the depot IDs after them,
                    // so one loop checks them all.
                    int[] modelIDArray = new int[sols.Length + solAssays.Length];
                    Array.Copy(sols, modelIDArray, sols.Length);
                    Array.Copy(solAssays, 0, modelIDArray, sols.Length, solAssays.Length);

                    foreach (int modelIDLoop in modelIDArray)
                    {
                        if ((modelID != modelIDLoop) && solutionInfo.HasPenalty(solutionID, caseID, modelIDLoop))
                        {
                            hasActivePenalties = true;
                            // One penalized model is enough, so the search stops there.
                            break;
                        }
                    }
                }
                else
                {
                    hasActivePenalties = solutionInfo.HasPenalty(solutionID, caseID, modelID);
                }
            }
            else
            {
                hasActivePenalties = solutionInfo.HasPenalty(solutionID, caseID, modelID);
            }
            if (hasActivePenalties)
            {
                textWriter.WriteString(' ', 50);
                textWriter.WriteString("*** " + resManager.GetString("IDS_MODEL_HAS_ACTIVE_PENALTIES") + " ***");
                textWriter.WriteLineTerminator();
            }

            // The quality-limit, utility-balance and stream-balance warnings follow, each on its
            // own starred line at column 50 and written only when its check is positive.
            if (solutionInfo.HasQualityLimitByMinMax(solutionID, caseID))
            {
                textWriter.WriteString(' ', 50);
                textWriter.WriteString("*** " + resManager.GetString("IDS_LIMIT_BY_MIN_MAX") + " ***");
                textWriter.WriteLineTerminator();
            }
            ArrayList balanceUtilList = solutionInfo.GetOutofBalanceUtilList(solutionID, caseID, modelID);
            // A null or empty list writes nothing; otherwise its count is inserted into the
            // resource format string.
            if (balanceUtilList != null && balanceUtilList.Count > 0)
            {
                textWriter.WriteString(' ', 50);
                textWriter.WriteString(string.Format("*** {0} *** ", string.Format(resManager.GetString("IDS_UTILITY_BALANCE"), balanceUtilList.Count)));
                textWriter.WriteLineTerminator();
            }
            // Called between the utility and stream balance lines, so its output appears between
            // them.
            WriteLocalOutOfBalanceUtilities(textWriter);
            ArrayList balanceMatList = solutionInfo.GetOutofBalanceMatList(solutionID, caseID, modelID);
            if (balanceMatList != null && balanceMatList.Count > 0)
            {
                textWriter.WriteString(' ', 50);
                string strTemp = resManager.GetString("IDS_NUM_STREAMS_OUTOFBAL");
                tmpStr = string.Format(strTemp, balanceMatList.Count);
                textWriter.WriteString("*** " + tmpStr + " ***");
                textWriter.WriteLineTerminator();
            }
            // Counts the banner as a page in the inherited page counter.
            page++;
        }
    }
}
