using System;
using System.Collections;
using System.Collections.Generic;

namespace PimsReporting
{
    [Serializable]
    public class TableRow : ICollection, IEnumerable<TableCell>
    {
        #region Data Members
        bool asHead;
        bool bold = false;
        /// <summary>
        /// 100 is only the initial capacity. The list grows as needed, and Count reports the actual
        /// number of cells.
        /// </summary>
        ArrayList tableCells = new ArrayList(100);
        #endregion
        #region Constructor
        public TableRow()
        {
        }
        #endregion

        public TableRow Combine(TableRow tbr)
        {
            // The result is a new row. This row and tbr are left unchanged. The result takes this
            // row's flags, then its cells, then tbr's cells in order.
            TableRow tblRow = new TableRow();
            CopyRow(tblRow);

            //Combine...
            for (int index = 0; index < tbr.Count; index++)
            {
                TableCell oldCell = tbr.GetCell(index);
                // The cell is created with this row's flags, and then CopyCell fills it from tbr's
                // cell.
                TableCell newCell = tblRow.AddCell();
                oldCell.CopyCell(newCell);
            }
            return tblRow;
        }

        /// <summary>
        /// Copies the properties and cells To a target row
        /// </summary>
        /// <param name="trgtRow">Target TableRow</param>
        public void CopyRow(TableRow trgtRow)
        {
            // The flags are set before any cell is added so that cells created by AddCell below
            // pick them up. Cells already in trgtRow are kept, and the copies are appended after
            // them.
            trgtRow.asHead = asHead;
            trgtRow.bold = bold;

            foreach (TableCell tblCell in tableCells)
            {
                TableCell newCell = trgtRow.AddCell();
                tblCell.CopyCell(newCell);
            }
        }
        #region Methods

        /// <summary>
        /// Adds a new Cell
        /// </summary>
        /// <returns>Reference to the new Cell</returns>
        public TableCell AddCell()
        {
            // New cells inherit the row's current Bold and AsHead. Changing those row properties
            // later does not update cells that already exist.
            TableCell tableCell = new TableCell();
            tableCell.Bold = bold;
            tableCell.AsHead = asHead;
            tableCells.Add(tableCell);
            return tableCell;
        }

        public void RemoveCell(int idx)
        {
            tableCells.RemoveAt(idx);
        }

        public void RemoveCell(TableCell tbc)
        {
            tableCells.Remove(tbc);
        }

        /// <summary>
        /// Adds a new Cell
        /// </summary>
        /// <param name="text">String to display in the new Cell</param>
        /// <param name="alignment">Alignment to display the text</param>
        /// <returns>Reference to the new Cell</returns>
        public TableCell AddCell(string text, CellAlignment alignment)
        {
            TableCell tableCell = new TableCell();
            tableCell.Bold = bold;
            tableCell.AsHead = asHead;
            tableCell.Text = text;
            tableCell.Align = alignment;
            tableCells.Add(tableCell);
            return tableCell;
        }

        /// <summary>
        /// Adds a new Cell
        /// </summary>
        /// <param name="text">String to display in the new Cell</param>
        /// <param name="alignment">Alignment to display the text</param>
        /// <param name="span">Extra field(s) needed to span lengthy column header</param>
        /// <returns>Reference to the new Cell</returns>
        public TableCell AddCell(string text, CellAlignment alignment, int span)
        {
            TableCell tableCell = new TableCell();
            tableCell.Bold = bold;
            tableCell.AsHead = asHead;
            tableCell.Text = text;
            tableCell.Align = alignment;
            tableCell.Span = span;
            tableCells.Add(tableCell);
            return tableCell;
        }

        /// <summary>
        /// Adds a new Cell
        /// </summary>
        /// <param name="text">String to display in the new Cell</param>
        /// <param name="alignment">Alignment to display the text</param>
        /// <param name="span">Extra field(s) needed to span lengthy column header</param>
        /// <param name="bold">Boolean to display text in Bold</param>
        /// <returns>Reference to the new Cell</returns>
        public TableCell AddCell(string text, CellAlignment alignment, int span, bool bold)
        {
            // The bold parameter hides the field, so this cell's boldness comes from the argument,
            // not from the row.
            TableCell tableCell = new TableCell();
            tableCell.Bold = bold;
            tableCell.AsHead = asHead;
            tableCell.Text = text;
            tableCell.Align = alignment;
            tableCell.Span = span;
            tableCells.Add(tableCell);
            return tableCell;
        }

        /// <summary>
        /// cellIndex may equal Count, which appends the cell. Only a larger value is rejected here;
        /// a negative value is left for ArrayList.Insert to throw on. Unlike the other AddCell
        /// overloads, the inserted cell does not take this row's Bold or AsHead.
        /// </summary>
        public TableCell AddCell(int cellIndex)
        {
            if (cellIndex > tableCells.Count)
            {
                throw new ArgumentException(
                    string.Format(Strings.FmtIndexOutOfBounds, "cellIndex"));
            }

            TableCell tableCell = new TableCell();
            tableCells.Insert(cellIndex, tableCell);
            return tableCell;
        }

        /// <summary>
        /// Adds a new Cell
        /// </summary>
        /// <param name="text">String to display in the new Cell</param>
        /// <param name="alignment">Alignment to display the text</param>
        /// <param name="span">Extra field(s) needed to span lengthy column header</param>
        /// <param name="spanWidth">Apparent column width of the Cell that use span to magnify overall column width</param>
        /// <returns>Reference to the new Cell</returns>
        public TableCell AddCell(string text, CellAlignment alignment, int span, string spanWidth)
        {
            // Bold is not copied from the row here, so the cell keeps the TableCell default.
            TableCell tableCell = new TableCell();
            tableCell.AsHead = asHead;
            tableCell.Text = text;
            tableCell.Align = alignment;
            tableCell.Span = span;
            tableCell.SpanWidth = spanWidth;
            tableCells.Add(tableCell);
            return tableCell;
        }

        /// <summary>
        /// Clears the cells in the row
        /// </summary>
        public void Clear()
        {
            tableCells.Clear();
        }

        /// <summary>
        /// Returns the cell at the specified position
        /// </summary>
        /// <param name="index">A 0-based value indicating the cell's position</param>
        /// <returns>Reference to the cell</returns>
        public TableCell GetCell(int index)
        {
            return (TableCell)tableCells[index];
        }

        /// <summary>
        /// Row's cell in particular index
        /// </summary>
        public TableCell this[int index]
        {
            get
            {
                return GetCell(index);
            }
        }

        /// <summary>
        /// Defocus two row table head fields that has Equal text.
        /// </summary>
        /// <param name="headTexts">text before defocus</param>
        /// <param name="cellAlignments">cell alignment</param>
        public void AddHeads(List<string> headTexts, List<CellAlignment> cellAlignments, bool mergeHeadersWhenSame = true)
        {
            // The lists are copied to arrays and then handled by the array overload, so the same
            // validation and merging rules apply.
            string[] texts = new string[headTexts.Count];
            headTexts.CopyTo(texts, 0);

            CellAlignment[] alignments = new CellAlignment[cellAlignments.Count];
            cellAlignments.CopyTo(alignments, 0);

            AddHeads(texts, alignments, mergeHeadersWhenSame);
        }

        /// <summary>
        /// Defocus two row table head fields that has Equal text.
        /// </summary>
        /// <param name="headTexts">text before defocus</param>
        /// <param name="cellAlignments">cell alignment</param>
        public void AddHeads(string[] headTexts, CellAlignment[] cellAlignments, bool mergeHeadersWhenSame = true)
        {
            // Header cells come from the captions in order. A run of equal adjacent captions
            // becomes one cell whose Span grows by one for each repeat. The first repeat found
            // anywhere is always merged, even when mergeHeadersWhenSame is false. For example,
            // A,A,B,B with the flag false gives A spanning one extra column, then two separate B
            // cells.
            TableCell tblCell = null;
            if (!asHead)
            {
                throw new Exception(Strings.ThisRowIsNotHeader);
            }
            // An empty caption array is rejected because the first cell is always built from index
            // 0.
            if (headTexts.Length == 0)
            {
                throw new ArgumentException();
            }
            if (cellAlignments.Length != headTexts.Length)
            {
                throw new ArgumentException();
            }

            tblCell = AddCell();
            tblCell.AsHead = asHead;
            tblCell.Text = headTexts[0];
            tblCell.Align = cellAlignments[0];

            bool isFirstCell = true;

            for (int index = 1; index < headTexts.Length; index++)
            {
                // The single & evaluates both sides, and both are plain bools, so the result
                // matches &&. isFirstCell turns false only once a repeat has been merged, so later
                // repeats depend on mergeHeadersWhenSame.
                if ((headTexts[index] == headTexts[index - 1]) & isFirstCell)
                {
                    // Repeated Headtexts columns modify into one column.
                    tblCell.Span++;
                    isFirstCell = false;
                    continue;
                }
                else if ((headTexts[index] == headTexts[index - 1]) & mergeHeadersWhenSame)
                {
                    // Repeated Headtexts columns modify into one column.
                    tblCell.Span++;
                    continue;
                }
                else
                {
                    // These columns remains as individual columns
                    tblCell = AddCell();
                    tblCell.AsHead = asHead;
                    // A null caption leaves the new cell's Text at whatever default TableCell has.
                    if (headTexts[index] != null)
                    {
                        tblCell.Text = headTexts[index];
                    }
                    tblCell.Align = cellAlignments[index];
                }
            }
        }

        /// <summary>
        /// This works like the two-argument AddHeads, but each cell also carries a second-row
        /// caption. After the first merged repeat, columns merge only when both the first and
        /// second captions match the previous column. The first repeat merges on the top caption
        /// alone, keeping the second caption of the earlier column.
        /// </summary>
        public void AddHeads(string[] headTexts, string[] secondHeadTexts, CellAlignment[] cellAlignments, bool mergeHeadersWhenSame = true)
        {
            TableCell tblCell = null;
            if (!asHead)
            {
                throw new Exception(Strings.ThisRowIsNotHeader);
            }
            if (headTexts.Length == 0)
            {
                throw new ArgumentException();
            }
            if (cellAlignments.Length != headTexts.Length || secondHeadTexts.Length != headTexts.Length)
            {
                throw new ArgumentException();
            }

            tblCell = AddCell();
            tblCell.AsHead = asHead;
            tblCell.Text = headTexts[0];
            tblCell.SecondRowText = secondHeadTexts[0];
            tblCell.Align = cellAlignments[0];

            bool isFirstCell = true;

            for (int index = 1; index < headTexts.Length; index++)
            {
                if ((headTexts[index] == headTexts[index - 1]) & isFirstCell)
                {
                    tblCell.Span++;
                    isFirstCell = false;
                    continue;
                }
                else if ((headTexts[index] == headTexts[index - 1] && secondHeadTexts[index] == secondHeadTexts[index - 1]) & mergeHeadersWhenSame)
                {
                    tblCell.Span++;
                    continue;
                }
                else
                {
                    tblCell = AddCell();
                    tblCell.AsHead = asHead;
                    tblCell.Text = headTexts[index];
                    tblCell.SecondRowText = secondHeadTexts[index];
                    tblCell.Align = cellAlignments[index];
                }
            }
        }

        /// <summary>
        /// The keys of fPos are cell positions after merging, not source column positions. When
        /// captions merge, a key refers to the resulting cell. A key at or beyond the cell count
        /// makes the ArrayList indexer throw.
        /// </summary>
        public void AddHeads(string[] headTexts, CellAlignment[] cellAlignments, string[] cellSpanWidths, bool bFixedLen, Dictionary<int, int> fPos)
        {
            AddHeads(headTexts, cellAlignments, cellSpanWidths);
            if (bFixedLen)
            {
                /*
                 * fPos is a collection of column index and column width pairs.
                 * bFixedLen indicates FixedLen or not. 
                 */

                foreach (int keyKol in fPos.Keys)
                {
                    int widthKol = fPos[keyKol];
                    if (tableCells[keyKol] is TableCell)
                    {
                        ((TableCell)tableCells[keyKol]).FixedCellLen = widthKol;
                    }
                }
            }
        }

        /// <summary>
        /// Every header cell at position vPos or later is marked vertical. These positions count
        /// cells after merging, so merged captions shift which columns qualify. A vPos of zero or
        /// less marks all cells.
        /// </summary>
        public void AddHeads(string[] headTexts, CellAlignment[] cellAlignments, string[] cellSpanWidths, bool bVertical, int vPos)
        {
            AddHeads(headTexts, cellAlignments, cellSpanWidths);
            if (bVertical)
            {
                int iVPos = 0;
                foreach (TableCell tbl in tableCells)
                {
                    if (iVPos >= vPos)
                    {
                        tbl.IsVerticalCell = true;
                    }
                    iVPos += 1;
                }
            }
        }

        /// <summary>
        /// This merges repeated adjacent captions like the other AddHeads, and also sums their
        /// percentage widths into the spanning cell. For example, captions X,X,Y with widths
        /// "20%","30%","50%" give X with SpanWidth "50%" and Y with "50%". cellSpanWidths is
        /// indexed by the same positions as headTexts, so a shorter array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void AddHeads(string[] headTexts, CellAlignment[] cellAlignments, string[] cellSpanWidths)
        {
            TableCell tblCell = null;
            int num = 0;
            if (!asHead)
            {
                throw new Exception(Strings.ThisRowIsNotHeader);
            }
            if (headTexts.Length == 0)
            {
                throw new ArgumentException();
            }
            if (cellAlignments.Length != headTexts.Length)
            {
                throw new ArgumentException();
            }

            tblCell = AddCell();
            tblCell.AsHead = asHead;
            tblCell.Text = headTexts[0];
            tblCell.Align = cellAlignments[0];
            tblCell.SpanWidth = cellSpanWidths[0];
            int firstWidth;
            // An unparseable or null first width starts the running total at 0. Later widths go
            // through Convert.ToInt32, so a null or non-numeric width there throws instead.
            if (cellSpanWidths[0] != null && int.TryParse(cellSpanWidths[0].TrimEnd('%'), out firstWidth))
            {
                num = firstWidth;
            }

            for (int index = 1; index < headTexts.Length; index++)
            {
                if (headTexts[index] == headTexts[index - 1])
                {
                    // Repeated Headtexts columns modify into one column.
                    tblCell.Span++;
                    string spWid = cellSpanWidths[index].TrimEnd('%');
                    num += Convert.ToInt32(spWid);
                    tblCell.SpanWidth = num.ToString() + "%";
                    continue;
                }
                else
                {
                    // These columns remains as individual columns

                    tblCell = AddCell();
                    tblCell.AsHead = asHead;
                    if (headTexts[index] != null)
                    {
                        tblCell.Text = headTexts[index];
                    }
                    tblCell.Align = cellAlignments[index];
                    tblCell.SpanWidth = cellSpanWidths[index];
                    // The running total restarts at each new caption, so widths are only summed
                    // within one run of equal captions.
                    num = 0;
                    string spWid = cellSpanWidths[index].TrimEnd('%');
                    num += Convert.ToInt32(spWid);
                    continue;
                }
            }

        }
        #endregion

        #region Properties

        /// <summary>
        /// Set cell as head 
        /// </summary>
        public bool AsHead
        {
            get
            {
                return asHead;
            }
            set
            {
                asHead = value;
            }
        }

        /// <summary>
        /// Set Bold true or false
        /// </summary>
        public bool Bold
        {
            get
            {
                return bold;
            }
            set
            {
                bold = value;
            }
        }
        #endregion

        #region Implementation of ICollection
        /// <summary>
        /// Returns whether this Collection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return tableCells.IsSynchronized;
            }
        }

        /// <summary>
        /// Returns the number of cells in this row
        /// </summary>
        public int Count
        {
            get
            {
                return tableCells.Count;
            }
        }

        /// <summary>
        /// Copies the entire Collection to a compatible one-dimensional Array, 
        ///     starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">
        /// A reference to the one-dimensional destination array that the TableRow instance will be copied to.
        /// The Array must have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// A 32-bit integer value that represents the zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(Array array, int index)
        {
            tableCells.CopyTo(array, index);
        }

        /// <summary>
        /// An Object to be used for synchronization of this Collection.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return tableCells.SyncRoot;
            }
        }
        #endregion

        #region Creation of iEnumurator
        /// <summary>
        /// Yields a TableCell object from the collection of row
        /// </summary>
        /// <returns>TableCell from TableRow</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (TableCell tableCell in tableCells)
            {
                yield return tableCell;
            }
        }
        /// <summary>
        /// Yields a TableCell object from the collection of row
        /// </summary>
        /// <returns>TableCell from TableRow</returns>
        public IEnumerator<TableCell> GetEnumerator()
        {
            foreach (TableCell tableCell in tableCells)
            {
                yield return tableCell;
            }
        }
        #endregion

        /// <summary>
        /// Method To Conclude whether a row is Empty Or Not .
        /// </summary>
        /// <returns>
        /// Bool Value.
        /// </returns>
        public bool IsEmptyRow()
        {
            // A row with no cells counts as empty. Text that is only whitespace also counts as
            // empty.
            foreach (TableCell cell in this)
            {
                if (cell.Text != null && cell.Text.Trim()!=string.Empty)
                {
                    return false;
                }
                // A numeric cell without text still makes the row non-empty when the string of its
                // Value parses as a double.
                if (cell.IsNumeric)
                {
                    string text = cell.Value.ToString();
                    double num;
                    if (double.TryParse(text, out num))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overridden String conversion of Table Row
        /// </summary>
        /// <returns>
        /// String of Aggregated Row
        /// </returns>
        public override string ToString()
        {
            string rowContent = string.Empty;

            foreach (TableCell cell in tableCells)
            {
                // Each cell is followed by a space, so a non-empty result ends with a trailing
                // space and an empty row gives an empty string.
                rowContent += cell.ToString() + " ";
            }
            return rowContent;

        }

        /// <summary>
        /// Overriden Equality check that checks for rows, and checks every cell value.
        /// This method will eliminate the white spaces from string and compares.
        /// </summary>
        /// <param name="obj">
        /// The Table Row that need to be compared with
        /// </param>
        /// <returns>
        /// Whether the table row objects are equivalent
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only the trimmed cell texts are compared, position by position. Bold, AsHead,
            // alignment and spans play no part. A null or non-TableRow argument gives false.
            TableRow row = obj as TableRow;
            if (row != null)
            {
                if (this.Count != row.Count)
                {
                    return false;
                }
                for (int i = 0; i < this.Count; i++)
                {
                    if (this.GetCell(i).Text.Trim() != row.GetCell(i).Text.Trim())
                        return false;
                }
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            int hash = tableCells.Count;
            foreach (TableCell cell in tableCells)
            {
                unchecked { hash = hash * 31 + (cell.Text == null ? 0 : cell.Text.Trim().GetHashCode()); }
            }
            return hash;
        }
        /// <summary>
        /// This returns the live backing list, so changes made through it affect this row directly
        /// and skip the flag inheritance done by AddCell.
        /// </summary>
        public ArrayList Cells
        {
            get
            {
                return tableCells;
            }
        }
    }
}
