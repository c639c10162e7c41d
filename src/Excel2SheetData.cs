/*
 * Holds a report sheet in memory as rows keyed by row number, each row holding cells keyed by
 * column number, and writes it out as a length-prefixed binary stream. Callers get rows from
 * AddRow and cells from AddCell. A sheet can also take in another sheet at a row offset, or be cut
 * into several sheets of bounded row count before each piece is serialized. Merged and split rows
 * take over the source row's cell table by reference rather than copying its cells.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace PimsReporting
{
    public class Excel2SheetData
    {
        /// <summary>
        /// Row number to row data; Hashtable enumeration order is unspecified, so rows are
        /// serialized and split in no fixed order, each carrying its own row number.
        /// </summary>
        private Hashtable rowIDRowDataMap = new Hashtable();
        private System.Text.UTF8Encoding utf8Encoding = new UTF8Encoding();
        private string filePath;
        private string sheetName;
        /// <summary>
        /// Largest row number passed to AddRow or AppendSheet; it starts at 0, so an empty sheet
        /// still counts as one row when split.
        /// </summary>
        private int maxRow;

        public Excel2SheetData(string filePath) 
        {
            this.filePath = filePath;
        }
        public string FilePath
        {
            get
            {
                return filePath;
            }
        }
        /// <summary>
        /// Writes the UTF-8 sheet name and then the file path, each preceded by its byte length as
        /// a 16-bit value. Next come the column count (highest column index plus one), the row
        /// count and each row, and a reader must consume the fields in this order.
        /// </summary>
        public void Serialize(BinaryWriter binaryWriter)
        {
            byte[] shNameBuffer = utf8Encoding.GetBytes(sheetName);
            byte[] shPathBuffer = utf8Encoding.GetBytes(filePath);

            binaryWriter.Write((short)shNameBuffer.Length);
            binaryWriter.Write(shNameBuffer);
            binaryWriter.Write((short)(shPathBuffer.Length));
            binaryWriter.Write(shPathBuffer);
            
            int maxCol = 0;
            foreach(Excel2RowData rd in rowIDRowDataMap.Values) 
            {
                if(rd.MaxColumn>maxCol) 
                {
                    maxCol = rd.MaxColumn;
                }
            }
            binaryWriter.Write(maxCol+1);
            binaryWriter.Write(rowIDRowDataMap.Count);
            foreach(Excel2RowData rd in rowIDRowDataMap.Values) 
            {
                rd.Serialize(binaryWriter);
            }
        }
        public string SheetName 
        {
            get 
            {
                return sheetName;
            }
            set 
            {
                sheetName = value;
            }
        }
        /// <summary>
        /// Returns the row for rowID, creating it on first use, so repeated calls with the same
        /// number hand back the same object; maxRow is raised even when the row already exists.
        /// </summary>
        public Excel2RowData AddRow(int rowID) 
        {
            if(maxRow<rowID) 
            {
                maxRow = rowID;
            }
            if(rowIDRowDataMap.ContainsKey(rowID)) 
            {
                return (Excel2RowData)rowIDRowDataMap[rowID];
            } 
            else 
            {
                Excel2RowData rowData = new Excel2RowData(rowID);
                rowIDRowDataMap.Add(rowID, rowData);
                return rowData;
            }
        }
        /// <summary>
        /// Copies each source row into this sheet shifted down by rowStart, e.g. source row 3 with
        /// rowStart 10 lands at row 13; the target row takes over the source row's cell table, so
        /// any cells it held before are dropped.
        /// </summary>
        public void AppendSheet(int rowStart, Excel2SheetData srcSheet) 
        {
            foreach(Excel2RowData rd in srcSheet.rowIDRowDataMap.Values) 
            {
                Excel2RowData myRD = AddRow(rd.RowID+rowStart);
                if(maxRow<(rd.RowID+rowStart)) 
                {
                    maxRow = rd.RowID+rowStart;
                }
                if(myRD!=null) 
                {
                    myRD.PinRow(rd);
                }
            }
        }
        /// <summary>
        /// Produces ceil((maxRow+1)/rowsPerSheet) slots, e.g. maxRow 129999 with 64000 rows per
        /// sheet gives 2.03, rounded up to 3. Row 70000 goes to index 1 as local row 6000, and an
        /// index that receives no row stays null.
        /// </summary>
        public Excel2SheetData[] SplitSingleSheetIntoMultipleSheets(int rowsPerSheet)
        {
            float levels = (float)(maxRow+1) / (float)rowsPerSheet;
            int retSheets = (int)levels;
            if(retSheets<levels) 
            {
                retSheets++;
            }
            Excel2SheetData[] retSheetArr = new Excel2SheetData[retSheets];
            foreach(Excel2RowData rd in rowIDRowDataMap.Values) 
            {
                int idx = rd.RowID / rowsPerSheet;
                if(retSheetArr[idx]==null) {
                    String resFile;
                    // The first piece keeps the original path; later ones get _N before the
                    // extension, so report.xls at index 1 becomes report_2.xls in the same
                    // directory.
                    if(idx>0) 
                    {
                        string lastDirectory =Path.GetDirectoryName(filePath);
                        string  extension = Path.GetExtension(filePath);
                        string fileName = Path.GetFileName(filePath);
                        fileName = fileName.Replace(extension, "");
                        resFile = lastDirectory+"\\"+fileName+"_"+(idx+1).ToString()+extension;
                    } else 
                    {
                        resFile = filePath;
                    }
                    retSheetArr[idx] = new Excel2SheetData(resFile);
                    retSheetArr[idx].SheetName = SheetName;
                }
                Excel2RowData myRD = retSheetArr[idx].AddRow(rd.RowID-idx*rowsPerSheet);
                myRD.PinRow(rd);
            }
            return retSheetArr;
        }

        public int MaximumRow 
        {
            get 
            {
                return maxRow;
            }
        }
    }

    public class Excel2RowData 
    {
        /// <summary>
        /// Column number to cell; asking for an existing column returns that cell instead of adding
        /// another.
        /// </summary>
        private Hashtable colIDCellMap = new Hashtable();
        private int rowID = -1;
        private int maxCol;
        public Excel2RowData(int rowID)
        {
            this.rowID = rowID;
        }
        public Excel2CellData AddCell(int columnID) 
        {
            if(colIDCellMap.ContainsKey(columnID)) 
            {
                return (Excel2CellData)colIDCellMap[columnID];
            } 
            else 
            {
                Excel2CellData cellData = new Excel2CellData(columnID);
                colIDCellMap.Add(columnID, cellData);
                if(columnID>maxCol) 
                {
                    maxCol = columnID;
                }
                return cellData;
            }
        }
        public int RowID 
        {
            get 
            {
                return rowID;
            }
        }
        public int MaxColumn 
        {
            get 
            {
                return maxCol;
            }
        }
        /// <summary>
        /// Adopts the source row's cell table object itself, so later cell changes through either
        /// row show in both, and widens maxCol to cover the source's columns.
        /// </summary>
        public void PinRow(Excel2RowData srcRow) 
        {
            if(srcRow.MaxColumn>maxCol) 
            {
                maxCol = srcRow.MaxColumn;
            }
            colIDCellMap = srcRow.colIDCellMap;
        }
        public void Serialize(BinaryWriter binaryWriter) 
        {
            binaryWriter.Write(rowID);
            
            binaryWriter.Write(colIDCellMap.Count);
            foreach(Excel2CellData cellData in colIDCellMap.Values) 
            {
                cellData.Serialize(binaryWriter);
            }
        }
    }

    public class Excel2CellData 
    {
        System.Text.UTF8Encoding utf8Encoding = new UTF8Encoding();
        private int colID = -1;
        private Object val;
        /// <summary>
        /// Stays Double until Val is assigned; the setter then records the runtime type of the
        /// value.
        /// </summary>
        private Type dataType = typeof(Double);
        private int numberDecimal;
        public Excel2CellData(int columnID)
        {
            colID = columnID;
        }

        public int ColumnID 
        {
            get 
            {
                return colID;
            }
        }
        public Object Val 
        {
            get 
            {
                return val;
            } 
            set 
            {
                val = value;
                dataType = val.GetType();
            }
        }

        public Type ValueType
        {
            get
            {
                return dataType;
            }
        }

        public  int NumberDecimal
        {
          get
          {
            return numberDecimal;
          }

          set
          {
            numberDecimal = value;
          }
        }

      /// <summary>
      /// Writes the column number and a 16-bit type code (0 number, 1 string, 2 date/time), then
      /// the payload: a double with its decimal count, or UTF-8 text preceded by its 16-bit byte
      /// length. Date values are written as their ToString text, so their format follows the
      /// current culture.
      /// </summary>
      public void Serialize(BinaryWriter binaryWriter) 
        {
            short TypeSpecifier = 0;
            if(dataType == typeof(Double)) 
            {
                TypeSpecifier = 0;
            }
            else if(dataType == typeof(String)) {
                TypeSpecifier = 1;
            }
            else if(dataType == typeof(System.DateTime)) {
                TypeSpecifier = 2;
            }
            binaryWriter.Write(colID);
            binaryWriter.Write(TypeSpecifier);
            
          if(TypeSpecifier == 0) 
            {
                binaryWriter.Write((double)val);
                binaryWriter.Write((short)numberDecimal);
            }
            else if(TypeSpecifier == 1) 
            {
                byte[] strBuffer = utf8Encoding.GetBytes((String)val);
                binaryWriter.Write((short)strBuffer.Length);
                binaryWriter.Write(strBuffer);
            }
            else if(TypeSpecifier == 2) 
            {
                string strV = val.ToString();
                byte[] strBuffer = utf8Encoding.GetBytes(strV);
                binaryWriter.Write((short)strBuffer.Length);
                binaryWriter.Write(strBuffer);
            }
        }
    }
}
