/*
 * Declares a disposable Excel writer that places single text, number or date cells by row and
 * column, and writes table data to the named sheet through WriteToSheet overloads that return an
 * int.
 */
using System;

namespace PimsReporting
{
    public interface IExcelWriter : IReportWriter, IDisposable
    {
        void WriteSingleCell(int row, int col, string text, ExcelCellAlignment alignment);

        void WriteSingleCell(int row, int col, double value, int decimals);

        void WriteSingleCell(int row, int col, DateTime value);

        int WriteToSheet();
        int WriteToSheet(int rowStart);
        int WriteToSheet(int rowStart, PimsReporting.TableDataList tableDataList);

        void WriteHeaders(int widthCol, int widthWid, int nWidths);

        String ReportSheetName { get; set; }

        void SetAutoFitColumn(int columnID);
    }
}
