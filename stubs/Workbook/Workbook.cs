// Stand-in for the workbook library that FlexCelWriter writes through (namespace
// Belnelia.SupplyChain.PIMS.PimsModelData). That library can't be had, so this small replacement
// holds only the members FlexCelWriter calls and hands the work on to NPOI: it writes a real
// .xlsx workbook when the file name ends in .xlsx, and an .xls workbook otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public interface IAspenWorkbook
    {
        IAspenSheet getAspenSheet(string sheetName);
        void Save(string fileName);
    }

    public interface IAspenSheet
    {
        void SetColumnAutoResize(bool keepCurrentWidths, double widthFactor);
        void SetCellValue(int row, int col, string text, int alignment);
        void SetFormattedCellValue(int row, int col, double value, string format);
        void SetFormattedCellValue(int row, int col, DateTime value, string format);
    }

    public class FlexCelWorkbook : IAspenWorkbook
    {
        private readonly IWorkbook workbook;

        /// <param name="fileName">The file the workbook is for; its extension picks the format.</param>
        /// <param name="createNew">The workbook always starts empty.</param>
        public FlexCelWorkbook(string fileName, bool createNew)
        {
            if (Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                workbook = new XSSFWorkbook();
            else
                workbook = new HSSFWorkbook();
        }

        /// <summary>
        /// The sheet of the given name, made when it does not exist; "" is the first sheet.
        /// </summary>
        public IAspenSheet getAspenSheet(string sheetName)
        {
            ISheet sheet;
            if (sheetName == "")
                sheet = workbook.NumberOfSheets > 0 ? workbook.GetSheetAt(0) : workbook.CreateSheet("Sheet1");
            else
                sheet = workbook.GetSheet(sheetName) ?? workbook.CreateSheet(sheetName);
            return new Sheet(workbook, sheet);
        }

        public void Save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }

        private class Sheet : IAspenSheet
        {
            private readonly IWorkbook workbook;
            private readonly ISheet sheet;
            private readonly Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
            private int columnCount;

            public Sheet(IWorkbook workbook, ISheet sheet)
            {
                this.workbook = workbook;
                this.sheet = sheet;
            }

            /// <summary>
            /// Fits every written column to its contents, widened by widthFactor.
            /// </summary>
            public void SetColumnAutoResize(bool keepCurrentWidths, double widthFactor)
            {
                if (keepCurrentWidths)
                    return;
                for (int col = 0; col < columnCount; col++)
                {
                    sheet.AutoSizeColumn(col);
                    sheet.SetColumnWidth(col, Math.Min(255 * 256, (int)(sheet.GetColumnWidth(col) * widthFactor)));
                }
            }

            /// <param name="alignment">0 left, 1 right, 2 center (ExcelCellAlignment).</param>
            public void SetCellValue(int row, int col, string text, int alignment)
            {
                ICell cell = GetCell(row, col);
                cell.SetCellValue(text);
                cell.CellStyle = GetStyle(null, alignment == 1 ? HorizontalAlignment.Right
                    : alignment == 2 ? HorizontalAlignment.Center : HorizontalAlignment.Left);
            }

            public void SetFormattedCellValue(int row, int col, double value, string format)
            {
                ICell cell = GetCell(row, col);
                cell.SetCellValue(value);
                cell.CellStyle = GetStyle(format, HorizontalAlignment.Right);
            }

            public void SetFormattedCellValue(int row, int col, DateTime value, string format)
            {
                ICell cell = GetCell(row, col);
                cell.SetCellValue(value);
                cell.CellStyle = GetStyle(format, HorizontalAlignment.Left);
            }

            private ICell GetCell(int row, int col)
            {
                IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
                columnCount = Math.Max(columnCount, col + 1);
                return sheetRow.GetCell(col) ?? sheetRow.CreateCell(col);
            }

            /// <summary>
            /// One style per number format and alignment, shared by the cells that use it.
            /// </summary>
            private ICellStyle GetStyle(string format, HorizontalAlignment alignment)
            {
                string key = format + "|" + alignment;
                ICellStyle style;
                if (!styles.TryGetValue(key, out style))
                {
                    style = workbook.CreateCellStyle();
                    style.Alignment = alignment;
                    if (format != null)
                        style.DataFormat = workbook.CreateDataFormat().GetFormat(format);
                    styles.Add(key, style);
                }
                return style;
            }
        }
    }
}
