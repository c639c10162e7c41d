/*
 * Writes report cells straight into a spreadsheet workbook as they arrive, with no buffering, and
 * saves the workbook to the opened path on close. RowsWritten tracks one past the highest row
 * written so far, and every WriteToSheet overload returns it. OpenReportFile resets that count and
 * must come before any write, since it creates the workbook and sheet.
 */
using System;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace PimsReporting
{
    public class FlexCelWriter : AbstractExcelWriter
    {
        private FlexCelWorkbook workbook = null;
        IAspenWorkbook reportBook = null;
        IAspenSheet sheet = null;
        /// <summary>
        /// One past the highest zero-based row written; the table writer also adds one for each
        /// title.
        /// </summary>
        private int RowsWritten = 0;
        private string XlsFileName = "";

        public FlexCelWriter() 
        {
        }
        public override void OpenReportFile(string fileName) 
        {
            RowsWritten = 0;
            XlsFileName = fileName;
            workbook = new FlexCelWorkbook(fileName,true);
            reportBook = workbook;

            sheet = reportBook.getAspenSheet("");
        }

        /// <summary>
        /// Sets column auto-resize on the sheet with factor 1.05, then saves to the path given to
        /// OpenReportFile.
        /// </summary>
        public override void CloseReportFile() 
        {
            sheet.SetColumnAutoResize(false, 1.05);
            reportBook.Save(XlsFileName);
            base.CloseReportFile();
        }
        
        public override void WriteSingleCell(int ZeroBasedRow, int ZeroBasedCol, string text, ExcelCellAlignment alignment) 
        {
            sheet.SetCellValue(ZeroBasedRow, ZeroBasedCol, text, (int)alignment);
            UpdateRowCount(ZeroBasedRow);
        }

        public override void WriteSingleCell(int ZeroBasedRow, int ZeroBasedCol, double val, int NumDecimalPlaces)
        {
            string fmtstr = BuildFormatString(NumDecimalPlaces);
            sheet.SetFormattedCellValue(ZeroBasedRow, ZeroBasedCol, val, fmtstr);
            UpdateRowCount(ZeroBasedRow);
        }

        /// <summary>
        /// Builds a number format of "##." followed by one zero per decimal place, e.g. 2 gives
        /// "##.00" and 0 gives "##."; a negative count adds no zeros.
        /// </summary>
        private string BuildFormatString(int NumDecimalPlaces)
        {
            string issuingformatstring = "##.";
            string fmtstr = issuingformatstring;
            for (int i = 0; i < NumDecimalPlaces; ++i)
            {
                fmtstr += "0";
            }
            return fmtstr;
        }


        /// <summary>
        /// Dates always use this fixed month/day/year pattern with a 12-hour clock.
        /// </summary>
        public override void WriteSingleCell(int ZeroBasedRow, int ZeroBasedCol, DateTime val) 
        {
            string fmtstr = "m/d/yyyy hh:mm:ss AM/PM";
            sheet.SetFormattedCellValue(ZeroBasedRow, ZeroBasedCol, val, fmtstr);
            UpdateRowCount(ZeroBasedRow);
        }

        private void UpdateRowCount(int row)
        {
            if (row + 1 > RowsWritten)
            {
                RowsWritten = row + 1;
            }
        }

        public override int WriteToSheet() 
        {
            return RowsWritten;
        }

        /// <summary>
        /// Cells are already in the sheet, so rowStart is ignored and only the row count is
        /// returned.
        /// </summary>
        public override int WriteToSheet(int rowStart) 
        {
            return RowsWritten;
        }

        /// <summary>
        /// Places rows from rowStart directly: a title takes two rows, each subtitle and data row
        /// one, and a blank row follows each table. The return value is RowsWritten, not the
        /// advanced line counter.
        /// </summary>
        public override int WriteToSheet(int rowStart, TableDataList tableDataList)
        {
            int currentLines = rowStart;
            String dataStr = "";

            foreach (TableData table in tableDataList)
            {
                if (table.Title != null && table.Title != "")
                {
                    this.WriteSingleCell(currentLines, 0, table.Title, ExcelCellAlignment.Left);
                    currentLines += 2;
                    RowsWritten++;
                }
                for (int k = 0; k < table.GetSubTitleCount(); k++)
                {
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
                        // written as aligned text instead of as a formatted number.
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
            return RowsWritten;
        }
    }
}
