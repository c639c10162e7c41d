/*
 * Checks the binary cell data file that Excel2Writer writes, whose path the writer passes out
 * through the status callback with code 101. The test decodes the file field by field. It reads
 * the sheet name and file name as UTF-8 text prefixed with an Int16 length, then an Int32 expected
 * to be 2. Then come the rows, each an Int32 row ID and an Int32 cell count. Each cell is an Int32
 * column and an Int16 type; type 0 is followed by a double and an Int16 decimal count, and any
 * other type by length-prefixed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace PimsReporting.Tests
{
    public class Excel2WriterTests
    {
        [Fact]
        public void TheCellDataFileHoldsTheTablesCellsAndIsHandedOnWithCode101()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pims-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string dataFile = null;
            TableDataList tables = new TableDataList();
            TableData table = tables.AddTable();
            table.Title = "FEEDSTOCK PURCHASES";
            TableRow row = table.AddRow();
            row.AddCell("ANS", CellAlignment.AlignLeft);
            TableCell cell = row.AddCell();
            cell.Value = 100.5;
            cell.DecimalPoint = 2;

            Excel2Writer writer = new Excel2Writer((status, message) => { if (status == 101) dataFile = message; }, "Summary");
            writer.OpenReportFile(Path.Combine(folder, "Summary.xls"));
            // Writing starts at row 5, where the title lands; the data row lands at 7, and the
            // call gives 8, one past it.
            Assert.Equal(8, writer.WriteToSheet(5, tables));
            // Closed before the data file is opened for reading.
            writer.CloseReportFile();

            Dictionary<string, object> cells = new Dictionary<string, object>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(dataFile)))
            {
                Assert.Equal("Summary", Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt16())));
                Assert.Equal(Path.Combine(folder, "Summary.xls"), Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt16())));
                Assert.Equal(2, reader.ReadInt32());
                for (int rows = reader.ReadInt32(); rows > 0; rows--)
                {
                    int rowID = reader.ReadInt32();
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        int column = reader.ReadInt32();
                        short type = reader.ReadInt16();
                        cells[rowID + "," + column] = type == 0 ? (object)(reader.ReadDouble() + "/" + reader.ReadInt16())
                            : Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt16()));
                    }
                }
            }
            // The number cell reads as value/decimals, so 100.5 with 2 decimal places becomes
            // "100.5/2".
            Assert.Equal(new Dictionary<string, object> { { "5,0", "FEEDSTOCK PURCHASES" }, { "7,0", "ANS" }, { "7,1", "100.5/2" } }, cells);
        }
    }
}
