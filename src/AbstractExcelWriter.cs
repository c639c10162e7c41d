using System;

namespace PimsReporting
{
    /// <summary>
    /// Base of the Excel writers: the sheet name, the error text and the number
    /// format rule that both writers share. Subclasses write the cells.
    /// </summary>
    public abstract class AbstractExcelWriter : IExcelWriter
    {
        protected string lastErrorString = "";

        public virtual void OpenReportFile(string fileName)
        {
            lastErrorString = "";
        }

        public virtual void CloseReportFile()
        {
        }

        public string LastErrorString
        {
            get { return lastErrorString; }
        }

        public String ReportSheetName { get; set; }

        public abstract void WriteSingleCell(int row, int col, string text, ExcelCellAlignment alignment);
        public abstract void WriteSingleCell(int row, int col, double value, int decimals);
        public abstract void WriteSingleCell(int row, int col, DateTime value);

        public abstract int WriteToSheet();
        public abstract int WriteToSheet(int rowStart);
        public abstract int WriteToSheet(int rowStart, TableDataList tableDataList);

        /// <summary>
        /// The writers size their columns themselves when the file is closed, so column widths
        /// and auto-fit requests are not kept.
        /// </summary>
        public virtual void WriteHeaders(int widthCol, int widthWid, int nWidths)
        {
        }

        public virtual void SetAutoFitColumn(int columnID)
        {
        }

        /// <summary>
        /// The text of a value that is not written as a plain number: "+inf" and "-inf" at and
        /// beyond the infinity bound, scientific notation when the cell asks for it. Null for a
        /// value written as a number.
        /// </summary>
        protected string GetNumberFormat(double value, bool useScientificNotation)
        {
            if (value >= PimsDataSource.INF)
                return "+inf";
            if (value <= -PimsDataSource.INF)
                return "-inf";
            if (useScientificNotation)
                return value.ToString("E1");
            return null;
        }

        public virtual void Dispose()
        {
        }
    }
}
