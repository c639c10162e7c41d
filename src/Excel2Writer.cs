/*
 * Buffers report cells in a scratch sheet and moves them into one accumulated sheet at a row
 * offset on each WriteToSheet call. On close it writes that sheet to a binary data file next to
 * the report. OpenReportFile must come first, since it creates both sheets that the cell writers
 * and WriteToSheet use. On close the accumulated sheet is split into pieces of at most 64000 rows,
 * and each piece is serialized and reported through the progress delegate.
 */
using System;
using System.IO;

namespace PimsReporting 
{
    public class Excel2Writer : AbstractExcelWriter
    {
        Excel2SheetData finalSheet;
        Excel2SheetData tempSheet;
        string sheetName;
        protected NotifyProgressDelegate notifyDelegate;
        public Excel2Writer(NotifyProgressDelegate notifyDelegate, string sheetName)
		{
            this.notifyDelegate = notifyDelegate;
			this.sheetName = sheetName;
		}

		public override void OpenReportFile(string fileName)
		{
			base.OpenReportFile(fileName);
            finalSheet = new Excel2SheetData(fileName);
            finalSheet.SheetName = sheetName;
            tempSheet = new Excel2SheetData(fileName);
		}
		public override void CloseReportFile() {
            // Flushes any buffered cells first so they are included in the split.
            WriteToSheet();
            string resFile = Path.GetDirectoryName(finalSheet.FilePath);
            resFile += "\\excel2data.dat";
            // Each piece is written to the same excel2data.dat path in the report's directory,
            // opened with FileMode.Create, and the delegate receives 101 and that path after each
            // one.
            Excel2SheetData[] sheetArr = finalSheet.SplitSingleSheetIntoMultipleSheets(64000);
            foreach(Excel2SheetData sh in sheetArr) 
            {
                    if(sh!=null) 
                    {
                    FileStream fs = new FileStream(resFile, FileMode.Create, FileAccess.Write, FileShare.Read);
                    BinaryWriter binStream = new BinaryWriter(fs);            
                        sh.Serialize(binStream);
                        binStream.Flush();
                        binStream.Close();
                        if(notifyDelegate!=null) 
                        {
                        notifyDelegate(101, resFile);
                        }
                    }
            }
            base.CloseReportFile();
            finalSheet = null;
        }

        /// <summary>
        /// Cells go into the scratch sheet at the given row, which is relative to the rowStart of
        /// the next WriteToSheet call; writing the same row and column again overwrites the earlier
        /// value.
        /// </summary>
        public override void WriteSingleCell(int row, int col, string text, ExcelCellAlignment alignment) {
            Excel2RowData rowData = tempSheet.AddRow(row);
            if(rowData!=null) 
            {
                Excel2CellData cellData = rowData.AddCell(col);
                if(cellData!=null) 
                {
                    cellData.Val = text;
                }
            }
        }
        public override void WriteSingleCell(int row, int col, double val, int decimals)
        {
            Excel2RowData rowData = tempSheet.AddRow(row);
            if(rowData!=null) 
            {
                Excel2CellData cellData = rowData.AddCell(col);
                if(cellData!=null) 
                {
                    cellData.Val = val;
                    cellData.NumberDecimal = decimals;
                }
            }
        }
        public override void WriteSingleCell(int row, int col, DateTime val) 
        {
            Excel2RowData rowData = tempSheet.AddRow(row);
            if(rowData!=null) 
            {
                Excel2CellData cellData = rowData.AddCell(col);
                if(cellData!=null) 
                {
                    cellData.Val = val;
                }
            }
        }
        public override int WriteToSheet() 
        {
            return WriteToSheet(0);
        }

        /// <summary>
        /// Merges the scratch sheet into the final sheet shifted by rowStart and starts an empty
        /// scratch sheet. It returns one past the highest row in the final sheet as the next free
        /// line.
        /// </summary>
        public override int WriteToSheet(int rowStart) 
        {
            if((tempSheet!=null)&&(finalSheet!=null)) 
            {
                finalSheet.AppendSheet(rowStart, tempSheet);
            }
            tempSheet = new Excel2SheetData(finalSheet.FilePath);
            return finalSheet.MaximumRow+1;
        }

        /// <summary>
        /// Lays out each table from local row 0: a title takes two rows, each subtitle and data row
        /// one, and a blank row follows each table, after which the block is shifted to rowStart.
        /// For a titled table with one subtitle and three rows, currentLines ends at 2+1+3+1 = 7,
        /// so rowStart 10 places rows 10 to 15 and returns 16.
        /// </summary>
        public override int WriteToSheet(int rowStart, TableDataList tableDataList)
        {
			String dataStr = "";
			int currentLines = 0;

			foreach (TableData table in tableDataList)
			{
                if((table.Title!=null)&&(table.Title!="")) {
                    this.WriteSingleCell(currentLines, 0, table.Title, ExcelCellAlignment.Left);
                    currentLines += 2;
                }
                for(int k=0; k<table.GetSubTitleCount();k++) {
                    this.WriteSingleCell(currentLines, 0, table.GetSubTitle(k), ExcelCellAlignment.Left);
                    currentLines++;
                }
				foreach (TableRow tableRow in table)
				{
					int col = 0;
					foreach (TableCell tableCel in tableRow)
					{
						bool isNumericText = false;
						// A numeric cell whose formatted text contains INF in any letter case is
						// written as text instead of as a number; the fixed en-US culture keeps
						// the case change independent of the machine's culture.
						if (tableCel.IsNumeric)
						{
                            dataStr = GetNumberFormat(tableCel.Value, tableCel.UseScientificNotation);
                            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");
                            if (dataStr == null || !dataStr.ToLower(cultureInfo).ToUpper(cultureInfo).Contains("INF"))
                            {
							    isNumericText = true;
                            }
						}
						else
						{
							dataStr = tableCel.Text;
							if (dataStr == null) dataStr = "";
						}

						if (!isNumericText)
						{
							var alignment = ExcelCellAlignment.Left;
							if (tableCel.Align == CellAlignment.AlignRight) alignment = ExcelCellAlignment.Right;
                            else if (tableCel.Align == CellAlignment.AlignCenter) alignment = ExcelCellAlignment.Center;
							this.WriteSingleCell(currentLines, col, dataStr, alignment);
						}
						else
						{
                            this.WriteSingleCell(currentLines, col, tableCel.Value, tableCel.DecimalPoint);
                        }
						col++;
					}
					currentLines++;
				}
                currentLines++;
			}
            this.WriteToSheet(rowStart);
            if(currentLines>0) 
            {
                return rowStart + currentLines - 1;
            }
            
            return rowStart;
        }
    }
}
