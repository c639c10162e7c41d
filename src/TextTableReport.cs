/*
 * Builds a paged plain-text report by writing each part to its own temporary file and joining the
 * parts at the end. InitReport writes a banner file, then opens a section file and leaves it open.
 * WriteSectionTables then writes every table into that file, placing each cell at a fixed
 * character position, collecting contents anchors and moving the shared page counter. EndReport
 * closes the section file and writes the table of contents into a file placed ahead of the
 * sections. It then writes a closing file and merges every part in list order into the main report
 * file, deleting each part after it is copied. The page counter, the anchor lists and the cloned
 * number format are shared by all these steps, so InitReport must run before any section is
 * written and EndReport after the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace PimsReporting
{

  /// <summary>
  /// Summary description for TextTableReport.
  /// </summary>
  public abstract class TextTableReport : PagingTableReport, ITextTableReport
  {
    /// <summary>
    /// Number of contents entries expected. It is set through TOCCount, which also moves the page
    /// counter past the pages the contents will fill, and WriteTableOfContents reads it again when
    /// padding the contents with blank pages.
    /// </summary>
    protected int tocCount = 0;
    /// <summary>
    /// Writable clone of the thread culture's number format. WriteSectionTables overwrites its
    /// NumberDecimalDigits for each numeric cell, so those changes stay off the culture itself.
    /// </summary>
    protected NumberFormatInfo numberFormat;
    /// <summary>
    /// A "&lt;" or "&gt;" flag goes in front of the value only when this is true; every other flag,
    /// and any flag when this is false, goes after the value.
    /// </summary>
    protected bool alignLFlagOnLeft = false; //set the L and U flag flag on left side of numbercell rather than right side on by default
    /// <summary>
    /// Set in both constructors from the first solution info.
    /// </summary>
    public Apps User { get; set; }

    /// <summary>
    /// Current page number, starting at 1. WritePageEnd increments it, TOCCount and
    /// WriteTableOfContents reset it, and GetCurrentPage and GetPageNavigatorString report it.
    /// </summary>
    protected int page = 1;
    /// <summary>
    /// Page number the contents restart from in WriteTableOfContents; nothing in this class changes
    /// it from 1.
    /// </summary>
    protected int tocPageStart = 1;
    /// <summary>
    /// Anchors printed in the table of contents, which are only the items not marked AsSubToc.
    /// </summary>
    protected ArrayList tocItemList = new ArrayList(200);
    /// <summary>
    /// Every anchor recorded, sub-items included.
    /// </summary>
    protected ArrayList allTocItemList = new ArrayList(200);
    /// <summary>
    /// The order of this list is the merge order: Begin first, TOC inserted at index 1, then
    /// SECTION, then End.
    /// </summary>
    protected ArrayList sectionFileList = new ArrayList(100); //the list of all the section files

    /// <summary>
    /// Default page length. After the 4 header lines and 3 reserved lines it leaves 32 - 4 - 3 = 25
    /// entries per contents page.
    /// </summary>
    protected int linesPerPrinterPage = 32;

    /// <summary>
    /// The solution info list must hold at least one entry, because the first entry supplies User
    /// here and later supplies the banner data and the error-message names. An empty list makes the
    /// indexer throw.
    /// </summary>
    public TextTableReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
      :base(solutionID,modelID,caseID,solutionInfos)
    {
      // Cloning gives a writable NumberFormatInfo, so per-cell decimal changes never reach the
      // culture used by the thread.
      numberFormat = (NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
      User = solutionInfos[0].User;
    }

    /// <summary>
    /// Multi-case variant with the same setup as the single-case constructor.
    /// </summary>
    public TextTableReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
      :base(solutionID,modelID,caseIDs,solutionInfos)
    {
      numberFormat = (NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
      User = solutionInfos[0].User;
    }


    /// <summary>
    /// The file extension of the report, like .htm for HTML report file
    /// </summary>
    public override string FileExtension 
    { 
      // Returned without a leading dot; the section error message adds the "." itself.
      get { return "txt"; }
    }

    public NumberFormatInfo NumberFormat 
    {
      get { return numberFormat; }
    }

    public override int LinesPerPrinterPage
    {
      get 
      {
        return linesPerPrinterPage;
      }
      set 
      {
        // The limit is PageHeaderLines + 3 = 7, so 7 throws and 8 passes. A value of 8 leaves 8 -
        // 4 - 3 = 1 content line per page for the paging divisions below; anything lower would
        // leave none.
        if (value <= this.PageHeaderLines + 3)
          throw new ArgumentException(Strings.LinesPerPrinterPageMustBeGT8);
        linesPerPrinterPage = value;
      }
    }

    public int TOCCount
    {
      get 
      {
        return tocCount;
      }
      set 
      {
        // A zero or negative count is ignored, leaving both tocCount and page unchanged.
        if (value <= 0) return;
        tocCount = value;
        // Fraction of pages the contents need at the current page length.
        float tocPages = (float)tocCount/(float)(linesPerPrinterPage - PageHeaderLines - 3);
        // Together with the next line this sets page to the rounded-up page count plus one. For
        // example, 30 entries at 25 per page give 1.2, so page becomes 2 and then 3; exactly 25
        // entries give 1.0 and page stays 2.
        page = (int)(tocPages + 1);
        if (page < tocPages+1) page ++;
      }
    }

    /// <summary>
    /// /// Allow the flag on the left of number 
    ///  Or the right of number cell
    /// </summary>
    public bool AlignLFlagOnLeft
    {
      get { return alignLFlagOnLeft;}
      set {alignLFlagOnLeft = value;}
    }

    /// <summary>
    /// Returns the current page number of this report based on how many lines written to it
    /// </summary>
    /// <returns></returns>
    public override int GetCurrentPage()
    {
      return page;
    }

    /// <summary>
    /// Fixed at 4; the paging formulas always subtract it together with 3 more reserved lines.
    /// </summary>
    public override int PageHeaderLines
    {
      get
      {
        return 4;
      }
    }

    /// <summary>
    /// Writes the header for this report
    /// </summary>
    /// <param name="textWriter"></param>
    public virtual void WriteReportHeader(ITextWriter textWriter)
    {
    }

    /// <summary>
    /// Writes the footer of this report
    /// </summary>
    /// <param name="textWriter"></param>
    public virtual void WriteReportFooter(ITextWriter textWriter)
    {
    }

    /// <summary>
    /// The derived text report class should first open the report file and then write the banner page
    /// </summary>
    /// <param name="reportWriter"></param>
    public override void InitReport(IReportWriter reportWriter)
    {
      // The empty suffix names the final merged file. It is only announced here and is written in
      // EndReport.
      string reportMainFileName = FormReportSectionFile("");
      NotifyCaller(resManager.GetString("IDS_WRITING_REPORT") + " " + reportMainFileName);

      // The writer must implement ITextWriter; any other writer fails this cast.
      ITextWriter textWriter = (ITextWriter)reportWriter;

      // The Begin file holds the header and the banner and is closed right away, which makes it
      // the first file in the merge list.
      String fileName = FormReportSectionFile("Begin");
      textWriter.OpenReportFile(fileName);
      WriteReportHeader(textWriter);
      WriteBannerPage(textWriter);
      textWriter.CloseReportFile();
      this.sectionFileList.Add(fileName);

      // The SECTION file is opened and left open. WriteSectionTables writes every table into it,
      // and EndReport closes it.
      String secFileName = FormReportSectionFile("SECTION");
      textWriter.OpenReportFile(secFileName);
      sectionFileList.Add(secFileName);//this is where all the sections will be write in
    }

    /// <summary>
    /// All derived class should call this one in the end
    /// </summary>
    /// <param name="reportWriter"></param>
    public override void EndReport(IReportWriter reportWriter)
    {
      ITextWriter textWriter = (ITextWriter)reportWriter;
      // Closes the SECTION file that InitReport left open, so the same writer can be reused for
      // the remaining parts.
      textWriter.CloseReportFile();

      // The contents are written only now, after every section has added its anchors to
      // tocItemList.
      String fileName = FormReportSectionFile("TOC");
      textWriter.OpenReportFile(fileName);
      WriteTableOfContents(textWriter);
      textWriter.CloseReportFile();
      // Because of this insert, the merged report reads banner, contents, sections, footer, even
      // though the contents were produced after the sections.
      this.sectionFileList.Insert(1,fileName); //The file after Begin and before SECTION


      // The End file carries the footer and is appended last.
      fileName = FormReportSectionFile("End");
      textWriter.OpenReportFile(fileName);
      WriteReportFooter(textWriter);
      textWriter.CloseReportFile();
      this.sectionFileList.Add(fileName);//The end

      string reportMainFileName = FormReportSectionFile("");

      // Files are merged in list order: the first one overwrites any existing main file, and each
      // later one is appended to it.
      for (int loop = 0; loop < this.sectionFileList.Count; loop ++)
      {
        bool cleanTarget = loop == 0? true: false;
        MergeTextFile((string)sectionFileList[loop], reportMainFileName, cleanTarget);
      }

    }

    /// <summary>
    /// Copies fileSource line by line into fileTarget as UTF-8, overwriting the target when
    /// cleanUpTarget is true and appending otherwise, and then deletes the source.
    /// </summary>
    private void MergeTextFile(string fileSource, string fileTarget, bool cleanUpTarget)
    {
      System.IO.StreamWriter sw = null;
      if (!cleanUpTarget)
      {
        sw = new System.IO.StreamWriter(fileTarget, true, System.Text.Encoding.UTF8);
      }
      else
      {
        sw = new System.IO.StreamWriter(fileTarget, false, System.Text.Encoding.UTF8);
      }

      using (System.IO.StreamReader sr = new System.IO.StreamReader(fileSource))
      {
        while (!sr.EndOfStream)
        {
          // ReadLine drops the original line breaks, so each line is rewritten with the platform
          // newline; a last line that had no break gains one.
          sw.Write(sr.ReadLine() + System.Environment.NewLine);
        }
      }

      // The part file is removed once its content has been copied, so the parts do not remain next
      // to the merged report.
      System.IO.FileInfo fif = new System.IO.FileInfo(fileSource);
      fif.Delete();
      sw.Close();
    }

  
    /// <summary>
    /// Writes every table the data source supplies for sectionName into the open SECTION file. For
    /// each table this covers an optional page break, anchors, title, subtitles, rows laid out at
    /// fixed column positions, an optional second text line per row, and notes for the flags that
    /// were used.
    /// </summary>
    public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
    {
      ITextWriter textWriter = (ITextWriter)reportWriter;
      // The builder is reused for the title and subtitle lines and replaced with a fresh one for
      // each table row.
      StringBuilder sb = new StringBuilder(350); //350 is enough

      try
      {
        String strValue, strText, flag;
        int cellWidth = 0;

        FixPositionColumnSpec curCol = null, curCol2 = null;
        // Padding character for every gap and every alignment fill.
        char fillChar = ' ';
 
        TableDataList tableList = dataSource.GetTableDataList(this, sectionName);
        // The list goes through FormatTableList before use; a null result writes nothing for this
        // section.
        tableList = FormatTableList(tableList);

        if (tableList!=null)
        {
          FixPositionTableData tempTable;
          foreach(FixPositionTableData fixPostData in tableList)
          {
            // Tables with row spans are rebuilt by FixRowSpanProblem, so a spanned cell is handed
            // on from row to row and each row is laid out on its own.
            if( fixPostData.HasRowSpan )
              tempTable = FixRowSpanProblem( fixPostData );
            else
              tempTable = fixPostData;

            // A table on its own page gets a page start here and a WritePageEnd after its flag
            // notes, which advances the page counter.
            if (tempTable.StartNewPage)
              this.WritePageStart(textWriter);

            //write the anchor name
            if( tempTable.Anchor!= null)
              WriteAnchor(tempTable.Anchor,textWriter);
            // WriteAnchor only records the main anchor and the sub anchor for the contents;
            // neither writes any text to the file.
            if( tempTable.SubAnchor != null)
              WriteAnchor(tempTable.SubAnchor,textWriter);

            //write the title
            if( tempTable.Title != null )
            {
              textWriter.WriteSingleLine("");
              sb.Remove(0,sb.Length);
              sb.Append(' ',30);
              if( tempTable.AppendedTitle == null )
                sb.Append(tempTable.Title);
              else 
              {
                sb.Append(tempTable.Title);
                sb.Append(" -- ");
                sb.Append(tempTable.AppendedTitle);
              }
              textWriter.WriteSingleLine(sb.ToString());
              // The title starts after 30 spaces, and the '=' underline is sb.Length - 30 long,
              // matching the title text. For example, "Sales" with appended "East" gives "Sales --
              // East", which is 13 characters with 13 '='.
              textWriter.WriteString(' ',30);
              textWriter.WriteString('=',sb.Length - 30);
              textWriter.WriteLineTerminator();
            }//~if

            //write the subtitile
            if (tempTable.GetSubTitleCount() > 0)
            {
              // Each subtitle goes on its own line, indented 24 spaces, after one blank line.
              textWriter.WriteSingleLine("");

              for (int loop = 0; loop < tempTable.GetSubTitleCount(); loop++ )
              {
                sb.Remove(0,sb.Length);
                sb.Append(' ',24);
                sb.Append(tempTable.GetSubTitle(loop));
                textWriter.WriteSingleLine(sb.ToString());
              }
            }

            // Blank line separating the headings from the table body.
            textWriter.WriteSingleLine(" ");

            int columnCount = tempTable.NumberOfColumn;

            //write the table head and table rows
            foreach (TableRow row in tempTable)
            {
              //write the table row
              sb = new StringBuilder(256); 
              bool hasSecondRow = false; //foreach table row, need to check whether there is a second row

              // Indexed by the starting column of the cell that owns the text, not by the cell's
              // position in the row.
              string[] dataRow = new string[columnCount]; //for each column, there might be more than 1 line of data

              // Column index of the current cell. It advances by each cell's Span, so a spanning
              // cell skips the columns it covers.
              int columnPtr = 0;
              foreach (TableCell curCell in row)
              {
                // Cells beyond the table's declared column count are dropped.
                if (columnPtr >= columnCount)
                  break;

                curCol = (FixPositionColumnSpec)tempTable.GetColumnSpec(columnPtr);
                cellWidth = curCol.ColumnWidth;
                // if the cell spans more than 1 column, recalculate the cell width
                if (curCell.Span > 1)
                {
                  // A span that runs past the last column is reported as a data error.
                  if (columnPtr + curCell.Span > columnCount)
                    throw new Exception (Strings.DataErrorInTableData);
                  curCol2 = (FixPositionColumnSpec)tempTable.GetColumnSpec(columnPtr + curCell.Span - 1);
                  // The width runs from this column's start to the end of the last spanned column,
                  // gaps included. For example, a start of 0 and a last column starting at 24 with
                  // width 8 give 24 + 8 - 0 = 32.
                  cellWidth = curCol2.StartPos + curCol2.ColumnWidth - curCol.StartPos;
                }
              
                //get the string value for the curCell
                if (curCell.IsNumeric)
                {
                  // The "F" format takes its decimals from this setting. For example, 3.14159 with
                  // DecimalPoint 2 prints as 3.14, using the culture's decimal separator.
                  numberFormat.NumberDecimalDigits = curCell.DecimalPoint;
                  strValue = curCell.Value.ToString("F",numberFormat);
                }
                else
                  strValue = curCell.Text;

                // When a second line exists, the first line shows the value without its flag. The
                // second-line text is stored for the later pass, which adds the flag there.
                if (curCell.SecondRowText != null)
                {
                  dataRow[columnPtr] = curCell.SecondRowText;
                  hasSecondRow = true;
                }
                else
                {
                  if (this.AlignLFlagOnLeft)
                  {
                    // Only "<" and ">" can move to the left; value 12.50 with flag ">" becomes
                    // ">12.50".
                    if (curCell.FlagText == "<" || curCell.FlagText == ">")
                    {
                      string oldValue = strValue;
                      strValue = curCell.FlagText;
                      strValue += oldValue;
                    }
                    else
                      strValue += curCell.FlagText;
                  }
                  else
                    strValue += curCell.FlagText;
                }

                // Every non-empty flag is registered on the table, including flags shown on a
                // second line, so that its note appears under the table.
                if (curCell.FlagText != "")
                  tempTable.AddActiveFlag(curCell.FlagText);

                //ajust the current line if the current print position is not equal to column position
                if (sb.Length != curCol.StartPos)
                {
                  // A line shorter than the column's start is padded up to it. A line already past
                  // the start means the columns overlap, which is reported as a data error.
                  if (sb.Length < curCol.StartPos)
                  {
                    for (int loop = sb.Length; loop < curCol.StartPos; loop++)
                      sb.Append(fillChar);
                  }
                  else
                    throw new Exception (Strings.DataErrorInTableData);
                }

                //print the current cell
                if (strValue.Length > cellWidth)
                  strValue = strValue.Substring(0,cellWidth);

                // After truncation to the cell width, left alignment pads on the right and right
                // alignment pads on the left, so both fill exactly cellWidth characters.
                if (curCell.Align == CellAlignment.AlignLeft)
                {
                  sb.Append(strValue);
                  for (int loop = strValue.Length; loop < cellWidth; loop++)
                    sb.Append(fillChar);
                }
                else if (curCell.Align == CellAlignment.AlignRight)
                {
                  for (int loop = strValue.Length; loop < cellWidth; loop++)
                    sb.Append(fillChar);
                  sb.Append(strValue);
                }
                else
                {
                  // Centred text is padded on the left only. For example, width 10 and a
                  // 3-character value give 3 spaces before the value and none after; the next
                  // cell's start-position padding makes up the rest of the line.
                  int numFillChars = (cellWidth - strValue.Length)/2;
                  if (numFillChars < 0) 
                    numFillChars = 0;
                  if (numFillChars > 0) 
                    sb.Append(fillChar,numFillChars);
                  sb.Append(strValue);
                }

                // Moves past every column the cell covers.
                columnPtr += curCell.Span;

              } //finish write on this row.

              
              textWriter.WriteSingleLine(sb.ToString());

              if (hasSecondRow) //there is second row for this row
              {
                // The second pass repeats the same column layout for the same cells. It prints
                // each stored second-line text with its flag, and blanks for cells that have none.
                sb.Remove(0, sb.Length);
                columnPtr = 0;
                foreach (TableCell curCell in row)
                {
                  if (columnPtr >= columnCount)
                    break;

                  curCol = (FixPositionColumnSpec)tempTable.GetColumnSpec(columnPtr);
                  cellWidth = curCol.ColumnWidth;
                  // if the cell spans more than 1 column, recalculate the cell width
                  if (curCell.Span > 1)
                  {
                    if (columnPtr + curCell.Span > columnCount)
                      throw new Exception (Strings.DataErrorInTableData);
                    curCol2 = (FixPositionColumnSpec)tempTable.GetColumnSpec(columnPtr + curCell.Span - 1);
                    cellWidth = curCol2.StartPos + curCol2.ColumnWidth - curCol.StartPos;
                  }
              
                  //get the string value for the curCell
                  if (dataRow[columnPtr] != null)
                  {
                    // Same flag placement rule as on the first line, applied to the stored
                    // second-line text.
                    if (this.AlignLFlagOnLeft)
                    {
                      if (curCell.FlagText == "<" || curCell.FlagText == ">")
                      {
                        strValue = curCell.FlagText;
                        strValue += dataRow[columnPtr];
                      }
                      else
                      {
                        strValue = dataRow[columnPtr];
                        strValue += curCell.FlagText;
                      }
                    }
                    else
                    {
                      strValue = dataRow[columnPtr];
                      strValue += curCell.FlagText;
                    }
                  }else
                    strValue = "";

                  //ajust the current line if the current print position is not equal to column position
                  if (sb.Length != curCol.StartPos)
                  {
                    // Same padding and overlap check as on the first line.
                    if (sb.Length < curCol.StartPos)
                    {
                      for (int loop = sb.Length; loop < curCol.StartPos; loop++)
                        sb.Append(fillChar);
                    }
                    else
                      throw new Exception (Strings.DataErrorInTableData);
                  }
                  
                  //print the current cell
                  if (strValue.Length > cellWidth)
                    strValue = strValue.Substring(0,cellWidth);

                  if (curCell.Align == CellAlignment.AlignLeft)
                  {
                    sb.Append(strValue);
                    for (int loop = strValue.Length; loop < cellWidth; loop++)
                      sb.Append(fillChar);
                  }
                  else if (curCell.Align == CellAlignment.AlignRight)
                  {
                    for (int loop = strValue.Length; loop < cellWidth; loop++)
                      sb.Append(fillChar);
                    sb.Append(strValue);
                  }
                  else
                  {
                    // Same left-only centring as on the first line.
                    int numFillChars = (cellWidth - strValue.Length)/2;
                    if (numFillChars < 0) 
                      numFillChars = 0;
                    if (numFillChars > 0) 
                      sb.Append(fillChar,numFillChars);
                    sb.Append(strValue);
                  }

                  columnPtr += curCell.Span;

                } //finish write on the second row

                // The second line is written directly after its first line.
                textWriter.WriteSingleLine(sb.ToString());

              } //~if the current row has second row

              // Header rows are followed by one blank line. FixRowSpanProblem clears AsHead on
              // rows that continue into the next row, so a split row stays joined to its
              // continuation.
              if (row.AsHead)
                textWriter.WriteSingleLine("");

            }//~foreach TableData.TableRow

            // Flags registered while writing the rows produce a note block under the table.
            ArrayList flagSet = tempTable.GetActiveFlags();
            if (flagSet.Count > 0)
            {
              //file the flag note section:
              textWriter.WriteSingleLine("");
              foreach (string curFlag in flagSet)
              {
                // The note key is looked up in the resources; when no resource exists, the key
                // itself is printed.
                flag = tempTable.GetFlagNote(curFlag);
                strText = resManager.GetString(flag);
                if( strText == null )
                  strText = flag;

                // Notes are wrapped into 85-character pieces, each on its own line and each
                // prefixed by the flag. For example, a 200-character note prints as pieces of 85,
                // 85 and 30 characters.
                while (true)
                {
                  if( strText.Length > 85)
                  {
                    textWriter.WriteSingleLine("  " + curFlag + " " + strText.Substring(0,85));
                    strText = strText.Substring(85);
                  }
                  else
                  {
                    textWriter.WriteSingleLine("  " + curFlag + " " + strText);
                    break;
                  }
                }
              }
            }

            // Pairs with the page start above; this advances the page counter.
            if (tempTable.StartNewPage)
              this.WritePageEnd(textWriter);

          } //foreach(FixPositionTableData tempTable...)
        }


      } //~try
      catch (Exception ex)
      {
        // Any failure is rethrown as a new exception whose message names the section, the report
        // file with its extension and the model, and includes the original message and stack trace
        // as text.
        throw new Exception (string.Format(Strings.FmtSectionException,
          sectionName, 
          SolutionInfoList[0].GetReportFileNameNoExt
          (solutionID, modelID, caseID, SettingReportName) + "." + FileExtension,
          SolutionInfoList[0].GetModelName(solutionID, modelID),ex.Message,ex.StackTrace));
      }

    }//~WriteSection
    
    /// <summary>
    /// Returns a copy of the table in which each cell with a RowSpan above 1 keeps a RowSpan of 1.
    /// The cell hands a copy of itself, with the span reduced by one, to the same column of the
    /// following row. Rows of the source table are reused in the new table, and their cells are
    /// changed in place.
    /// </summary>
    protected FixPositionTableData FixRowSpanProblem (FixPositionTableData tableData)
    {
      // Empty table of the same type, filled below with the source rows.
      FixPositionTableData newTable = (FixPositionTableData)tableData.CloneSameType();

      int loop = 0;
      while (loop < tableData.Count)
      {
        bool needToAddNewRow = false;

        TableRow row = tableData.GetRow(loop);
        newTable.AddExistedRow(row);


        TableRow nextRow;
        // The last row has no following row; one is created only if that row turns out to need
        // one.
        if( loop == tableData.Count -1 )
          nextRow = null;
        else
          nextRow = tableData.GetRow(loop + 1);


        int colIndex = 0;
        foreach (TableCell cell in row)
        {
          // The first spanning cell starts the handling of every spanning cell in the row at once;
          // the break below then ends the scan of this row.
          if (cell.RowSpan > 1)
          {
            needToAddNewRow = true;

            if (nextRow == null)
            {
              // A new empty row is appended to the result table; since loop then reaches Count,
              // that row is not scanned again.
              nextRow = newTable.AddRow();
            }

            // Moves to the next source row, which is added and split further on its own pass.
            // Because loop has moved, the ordinary increment below is left out for this row.
            loop ++;

            // Start copying the cells over
            for (int colLoop = 0; colLoop < row.Count; colLoop ++)
            {
              if (row.GetCell(colLoop).RowSpan > 1)
              {
                // The copy is placed at column colLoop of the next row, where the spanned cell
                // sits.
                TableCell newCell = nextRow.AddCell(colLoop);
                row.GetCell(colLoop).CopyCell(newCell);
                // Example: a cell with RowSpan 3 and second-line text "x" ends with RowSpan 1 and
                // no second line, while the next row gets a copy with RowSpan 2 and text "x". On
                // that row's own pass, the copy hands on a cell with RowSpan 1 and empty text.
                newCell.RowSpan = row.GetCell(colLoop).RowSpan - 1;
                row.GetCell(colLoop).RowSpan = 1;

                // The continuation starts blank so the value is not printed twice. A second-line
                // text, if any, becomes its text instead and is removed from the original cell.
                newCell.Text = "";
                if (row.GetCell(colLoop).SecondRowText != null)
                {
                  newCell.Text = row.GetCell(colLoop).SecondRowText;
                  row.GetCell(colLoop).SecondRowText = null;

                  newCell.SecondRowText = null;
                }
              }
            }
            // A row that continues onto the next one is no longer treated as a header, so no blank
            // line is written between the two.
            row.AsHead = false;
            break;
          }

          colIndex += cell.Span;
        }

        // Rows without spans advance normally; rows with spans already advanced loop above.
        if (!needToAddNewRow)
          loop ++;
      }

      // Table-level data, titles and anchors are carried over to the new table; the rows were
      // already added.
      tableData.CopyTableNode(newTable);
      newTable.Title = tableData.Title;
      tableData.CopySubTitles(newTable);
      newTable.AppendedTitle = tableData.AppendedTitle;
      newTable.Anchor = tableData.Anchor;
      newTable.SuperAnchor = tableData.SuperAnchor;
      newTable.SubAnchor = tableData.SubAnchor;

      return newTable;
    }

    /// <summary>
    /// Begins a page: each page after the first starts with a form feed and a space, and the first
    /// page with a space only. The page number is not changed here.
    /// </summary>
    virtual protected void WritePageStart(ITextWriter textWriter)
    {
      if (page > 1)
        textWriter.WriteString("\u000C ");
      else
        textWriter.WriteString(" ");
    }

    /// <summary>
    /// Ends a page by incrementing the shared page counter.
    /// </summary>
    virtual protected void WritePageEnd(ITextWriter textWriter)
    {
      page ++;
    }

    /// <summary>
    /// Writes the anchor from given table of content item into the output stream
    /// </summary>
    /// <param name="tocItem"></param>
    /// <param name="textWriter"></param>
    public void WriteAnchor(ITocItem tocItem, ITextWriter textWriter)
    {
      // Items marked AsSubToc go only into allTocItemList; all others also go into tocItemList,
      // which WriteTableOfContents prints.
      if (!tocItem.AsSubToc)
        tocItemList.Add(tocItem);

      allTocItemList.Add(tocItem); //Let's put them in all ultimately
    }

    /// <summary>
    /// Creates the text table data with given column specifications  
    /// </summary>
    /// <param name="columnSpecList"></param>
    /// <returns></returns>
    public override TableData CreateTableData (FixPositionColumnSpec[] columnSpecList)
    {
        // WriteSectionTables casts every table and column spec to the fixed-position types, so its
        // tables need to come from this factory.
        return new FixPositionTableData(columnSpecList);
    }

    /// <summary>
    /// Write Table of Contents to the text file
    /// </summary>
    /// <param name="textWriter"> "All the section files are merged to the text file for one report"</param>
    public virtual void WriteTableOfContents(ITextWriter textWriter)
    {
      string strTOC = resManager.GetString("IDS_TOC");

      int linesIntoPage = 0;
      // Page numbering restarts at tocPageStart for the contents pages.
      page = tocPageStart;

      foreach (TocItem tocItem in tocItemList)
      {
        // A page starts whenever the number of entries written so far is a multiple of the lines
        // per page, which by default means before entries 0, 25, 50 and so on.
        Math.DivRem(linesIntoPage, (LinesPerPrinterPage - PageHeaderLines - 3), out int curPageLinePos);
        if (curPageLinePos == 0) //time to start a new page
        {
          this.WritePageStart(textWriter);

          textWriter.WriteSingleLine(" ");
          // Only the first contents page carries the heading, indented 30 spaces and followed by a
          // blank line.
          if (linesIntoPage == 0) //this is the first toc line
          {
            textWriter.WriteString(' ',30);
            textWriter.WriteString(strTOC);
            textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine(" ");
          }
        }

        // Each entry consists of 10 spaces, the item's indent, the name, a dot leader, and the
        // page number right-aligned in 4 characters.
        textWriter.WriteString("          ");
        if (tocItem.Indent > 0)
          textWriter.WriteString(' ',tocItem.Indent);

        // The display name falls back to the anchor name when no text name is set.
        string strName = tocItem.TextName != null? tocItem.TextName: tocItem.AnchorName;
        textWriter.WriteString(strName);
        // The name and its dots together take 59 characters; a 7-character name gets 52 dots, and
        // a name of 60 or more characters throws.
        int coloumnValue = 60 - strName.Length - 1;
        if (coloumnValue < 0)
          throw new Exception (Strings.TOCEntryTooLong);

        textWriter.WriteString('.',coloumnValue);
        // Page numbers take 4 characters: page 12 gets 2 leading spaces, and a number of 5 or more
        // digits throws.
        coloumnValue = 4 - tocItem.PageNumber.ToString().Length;
        if (coloumnValue < 0)
          throw new Exception (Strings.PageNumberStringTooLong);
        textWriter.WriteString(' ',coloumnValue);
        textWriter.WriteString(tocItem.PageNumber.ToString());
        textWriter.WriteLineTerminator();

        linesIntoPage ++;

        // The page is ended after each full page of entries and after the last entry.
        Math.DivRem(linesIntoPage, (LinesPerPrinterPage - PageHeaderLines - 3), out curPageLinePos);
        if (linesIntoPage == tocItemList.Count || curPageLinePos == 0)
          this.WritePageEnd(textWriter);
      }

      // Pages reserved for the contents, taken from the count set through TOCCount and rounded up.
      // For example, 60 entries at 25 per page give 2 with remainder 10, so 3 pages.
      double allPages = Math.DivRem(tocCount, (LinesPerPrinterPage - PageHeaderLines - 3), out int extraPageRows);
      if( extraPageRows > 0 )
        allPages ++; //Note, the  remainder will be a full page not part of a page
        
      // Pages actually used by the entries written, rounded up the same way.
      double usedPages = Math.DivRem(linesIntoPage, (LinesPerPrinterPage - PageHeaderLines - 3), out extraPageRows);
        
      if( extraPageRows > 0 )
        usedPages ++;

      // One form-feed line is written for each reserved page left unused: 3 reserved and 2 used
      // give one line. A difference at or below zero writes nothing.
      for (int loop = 0; loop < (int)allPages - (int)usedPages; loop ++)
      {
        textWriter.WriteString("\u000C");
        textWriter.WriteLineTerminator();
      }
    }

    /// <summary>
    /// Writes the banner page into the output stream
    /// </summary>
    /// <param name="textWriter"></param>
    public virtual void WriteBannerPage(ITextWriter textWriter)
    {
      // A private clone fixed at 2 decimals prints the objective function, for example 1234.5678
      // as 1234.57, without changing numberFormat.
      NumberFormatInfo cusNumberFormat = (NumberFormatInfo)numberFormat.Clone();
      cusNumberFormat.NumberDecimalDigits = 2;

      // All banner data comes from the first solution info.
      PimsSolutionInfo solutionInfo = SolutionInfoList[0];

      // The first line is the solution's date and time in its default string form.
      textWriter.WriteString(solutionInfo.GetSolutionDateTime(solutionID).ToString());
      textWriter.WriteLineTerminator();

      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");

      // The banner box starts 30 spaces in and is 72 dashes wide; each inner line is a '|', 70
      // characters and another '|'.
      textWriter.WriteString(' ',30);
      textWriter.WriteString('-',72);
      textWriter.WriteLineTerminator();

      for (int loop = 0; loop < 3; loop ++)
      {
        textWriter.WriteString(' ',30);
        textWriter.WriteString('|',1);
        textWriter.WriteString(' ',70);
        textWriter.WriteString('|',1);
        textWriter.WriteLineTerminator();
      }
      // The following lines draw a large figure in '#' characters inside the box, one text row per
      // block.
      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',10);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',3);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('#',6);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',9);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',2);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',2);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',2);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',9);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',16);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',10);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('#',6);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',15);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',14);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',15);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',16);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',15);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',15);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',15);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',6);
      textWriter.WriteString('#',2);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('#',1);
      textWriter.WriteString(' ',14);
      textWriter.WriteString('#',3);
      textWriter.WriteString(' ',5);
      textWriter.WriteString('#',3);
      textWriter.WriteString(' ',8);
      textWriter.WriteString('#',3);
      textWriter.WriteString(' ',7);
      textWriter.WriteString('#',6);
      textWriter.WriteString(' ',10);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      for (int loop = 0; loop < 3; loop++)
      {
        textWriter.WriteString(' ',30);
        textWriter.WriteString('|',1);
        textWriter.WriteString(' ',70);
        textWriter.WriteString('|',1);
        textWriter.WriteLineTerminator();
      }

      // A line of capital letters separated by single spaces, with wider gaps between groups,
      // placed inside the box by fixed padding.
      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',4);
      textWriter.WriteString('P',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('R',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('O',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('C',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('E',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('S',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('S',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('I',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('N',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('D',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('U',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('S',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('T',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('R',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('Y',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('M',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('O',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('D',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('E',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('L',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('I',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('N',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('G',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('S',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('Y',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('S',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('T',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('E',1);
      textWriter.WriteString(' ',1);
      textWriter.WriteString('M',1);
      textWriter.WriteString(' ',3);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',70);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      // The version line starts 29 spaces into the box, and the padding after it shrinks by the
      // length of the version string.
      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',29);

      // To print the build number:
      String strVersion = solutionInfo.GetSystemVersion(solutionID);
      textWriter.WriteString(Strings.Version + " " + strVersion);
      textWriter.WriteString(' ',33 - strVersion.Length);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      for (int loop = 0; loop < 2; loop++)
      {
        textWriter.WriteString(' ',30);
        textWriter.WriteString('|',1);
        textWriter.WriteString(' ',70);
        textWriter.WriteString('|',1);
        textWriter.WriteLineTerminator();
      }
      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',15);

      string cr = Copyright;
      textWriter.WriteString(cr);
      textWriter.WriteString(' ',55 - cr.Length);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',15);

      string allR = Strings.AllRightsReservedAndInternalUse;
      textWriter.WriteString(allR);
      textWriter.WriteString(' ',55 - allR.Length);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      textWriter.WriteString(' ',30);
      textWriter.WriteString('|',1);
      textWriter.WriteString(' ',70);
      textWriter.WriteString('|',1);
      textWriter.WriteLineTerminator();

      for (int loop = 0; loop < 2; loop++)
      {
        textWriter.WriteString(' ',30);
        textWriter.WriteString('|',1);
        textWriter.WriteString(' ',70);
        textWriter.WriteString('|',1);
        textWriter.WriteLineTerminator();
      }

      textWriter.WriteString(' ',30);
      textWriter.WriteString('-',72);
      textWriter.WriteLineTerminator();

      textWriter.WriteSingleLine("");
      textWriter.WriteSingleLine("");

      // The title is printed 39 spaces in, with a space after every character: "ABC" becomes "A B
      // C ".
      textWriter.WriteString(' ',39);

      //Write the name
      string strTitle = GetTitleText();
      char[] titleChars = strTitle.ToCharArray();
      for (int loop = 0; loop < titleChars.Length; loop ++)
      {
        textWriter.WriteString(titleChars[loop],1);
        textWriter.WriteString(' ',1);
      }
      textWriter.WriteLineTerminator();

      textWriter.WriteSingleLine("");

      // The model, case, objective function and solution status lines each start 50 spaces in,
      // with labels taken from the resources.
      textWriter.WriteString(' ',50);
      textWriter.WriteString(resManager.GetString("Model:")+" "+ solutionInfo.GetModelName(solutionID, modelID));
      textWriter.WriteLineTerminator();
      textWriter.WriteString(' ',50);
      textWriter.WriteString(resManager.GetString("IDS_CASE_COLON")+" "+ solutionInfo.GetCaseDescription(solutionID, caseID));
      textWriter.WriteLineTerminator();
      textWriter.WriteSingleLine("");
      textWriter.WriteString(' ',50);
      textWriter.WriteString(resManager.GetString("Obj Fn:") + " "+ solutionInfo.GetSolutionObjFunction(solutionID, caseID, modelID).ToString("F",cusNumberFormat));
      textWriter.WriteLineTerminator();
      textWriter.WriteString(' ',50);
      textWriter.WriteString(resManager.GetString("IDS_SOLUTION_STATUS") + " "
        + solutionInfo.GetSolutionStatusDesc(solutionID, caseID));
      textWriter.WriteLineTerminator();

    }

    /// <summary>
    /// Text for the current page, made from a resource prefix and the shared page counter.
    /// </summary>
    protected string GetPageNavigatorString()
    {
      return resManager.GetString("IDS_NPAGE")+" "+ page.ToString();
    }

  }
}
