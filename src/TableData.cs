/*
 * Holds report tables in memory: TableCell carries one cell's text, optional numeric value and
 * layout settings, TableData is an ordered list of TableRow objects with titles, table-of-contents
 * anchors, active flags and flag notes, and TableDataList is an ordered list of tables. Adding or
 * appending rows and tables stores references, so the same objects can end up in several tables.
 * Combine merges two tables or two lists of equal size position by position into new rows, and
 * CloneSameType lets the fixed-position subclass carry its column layout into the result. Clone
 * makes full copies by binary serialization, which is why every type here is marked Serializable.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace PimsReporting
{
	/// <summary>
	/// A new cell spans one column and one row, is right aligned and has empty text, flag text and
	/// HTML text.
	/// </summary>
	[Serializable]
	public class TableCell 
	{
		public TableCell(){}
		
		private int span = 1;
		public int Span 
		{
			get 
			{
				return span;
			}
			set 
			{
				span = value;
			}
        }

        private string spanWidth;
        public string SpanWidth
        {
            get
            {
                return spanWidth;
            }
            set
            {
                spanWidth = value;
            }
        }

        private int rowSpan = 1;
        public int RowSpan
        {
            get 
            {
                return rowSpan;
            }
            set 
            {
                rowSpan = value;
            }
        }

        private CellAlignment alignment = CellAlignment.AlignRight;
        public CellAlignment Align 
        {
            get 
            {
                return alignment;
            }
            set 
            {
                alignment = value;
            }
        }

        private bool asHead;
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

        private bool bold;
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

        private string text = "";
        public string Text 
        {
            get 
            {
                return text;
            }
            set 
            {
                text = value;
            }
        }

        // Add the function to combine two TableCells together.
        public TableCell Combine(TableCell tbc)
        {
            // Appends the other cell's text to this cell and returns this same cell. The receiver
            // is changed, no new cell is made and no other property is touched.
            this.Text += tbc.Text;
            return this;
        }

        private string secondRowText;
        private int beginSpace;
        private bool isNumeric;
        private double val;
        private int decimalPoint;
        private bool useScientificNotation;

        public int BeginSpace 
        {
            get 
            {
                return beginSpace;
            }
            set 
            {
                beginSpace = value;
            }
        }

        private string flagText = "";
        public string FlagText 
        {
            get 
            {
                return flagText;
            }
            set 
            {
                flagText = value;
            }
        }

        private string htmlText = "";
        public string HtmlText 
        {
            get 
            {
                return htmlText;
            }
            set 
            {
                htmlText = value;
            }
        }

        public bool IsNumeric
        {
            get 
            {
                return isNumeric;
            }			
        }

        public double Value
        {
            get 
            {
                return val;
            }
            set 
            {
                // Setting a value also marks the cell numeric, and nothing here clears that mark.
                // The sort comparer compares by value only when both cells carry it.
                val = value;
                isNumeric = true;
            }
        }

        public int DecimalPoint 
        {
            get 
            {
                return decimalPoint;
            }
            set 
            {
                decimalPoint = value;
            }
        }

        /// <summary>
        /// Copies span, row span, alignment, header and bold flags, both texts, flag text, numeric
        /// state, value, decimal places and leading space. SpanWidth, HtmlText,
        /// UseScientificNotation, IsVerticalCell and the fixed-length settings keep the target's
        /// own values.
        /// </summary>
        public void CopyCell(TableCell trgtCell)
        {
            trgtCell.span = span;
            trgtCell.rowSpan = rowSpan;
            trgtCell.alignment = alignment;
            trgtCell.asHead = asHead;
            trgtCell.bold = bold;
            trgtCell.text = text;
            trgtCell.secondRowText = secondRowText;
            trgtCell.flagText = flagText;
            trgtCell.isNumeric = isNumeric;
            trgtCell.val = val;
            trgtCell.decimalPoint = decimalPoint;
            trgtCell.beginSpace = beginSpace;
        }

        public string SecondRowText
        {
            get 
            {
                return secondRowText;
            }
            set 
            {
                secondRowText = value;
            }
        }

        public override string ToString() 
        {
            return Text;
        }

        public override bool Equals(Object obj)
        {
            // Two cells count as equal when their texts match, whatever their values or layout.
            // Any other object falls back to reference equality.
            if (obj is TableCell)
            {
                return this.Text == ((TableCell ) obj).Text;
            }
            return base.Equals (obj);
        }

        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }


        public bool UseScientificNotation
        {
            get
            {
                return useScientificNotation;
            }
            set
            {
                useScientificNotation = value;
            }
        }


        bool m_bverticalCell = false;
        public bool IsVerticalCell
        {
            get { return m_bverticalCell;}
            set { m_bverticalCell = value;}
        }

        bool m_bFixedCellLen = false;
        /// <summary>
        /// The fixed-length flag and the length are set independently; nothing in this class
        /// requires a length when the flag is true.
        /// </summary>
        int? m_nFixLen = null;
        public bool IsFixedCellLen
        {
            get { return m_bFixedCellLen;}
            set { m_bFixedCellLen = value;}
        }
        public int? FixedCellLen
        {
            get { return m_nFixLen;}
            set { m_nFixLen = value;}
        }
        
	}

	[Serializable]
	public class TableData : ICollection, IEnumerable, IEnumerable<TableRow>, ICloneable
	{
		public TableData() { }

		/// <summary>
		/// Returns an empty table of the same concrete type that keeps only the row-span setting,
		/// for Combine to fill. Subclasses override it to carry their own layout.
		/// </summary>
		public virtual TableData CloneSameType() 
		{
			TableData newtbd = new TableData();
			newtbd.hasRowSpan = this.hasRowSpan;
			return newtbd;
		}

		/// <summary>
		/// Takes the first non-blank text of the target row. Returns true when any row here has
		/// that same text in its own first non-blank cell; later cells of a row are never checked.
		/// A target row with only blank cells never matches, because blank cells are skipped on
		/// both sides.
		/// </summary>
		public bool ContainsSpecial ( TableRow targetRow )
		{
			string targetStr = string.Empty;
			foreach (TableCell cell in targetRow)
			{
				if (cell.Text.Trim().Length>0)
				{
					targetStr = cell.Text;
					break;
				}
			}
			foreach (TableRow row in this.tableRows)
			{
				foreach (TableCell tbCell in row)
				{
					if (tbCell.Text.Trim().Length>0)
					{
						if (tbCell.Text!=targetStr)
						{
							break;
						} 
						else 
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}

		public bool Contains ( TableRow row ) 
		{
			return this.tableRows.Contains ( row );
		}

		public TableData Combine(TableData tbd)
		{
			// Both tables need the same row count. Row i of this table is combined with row i of
			// tbd, and the result is copied into a fresh row of a table built by tbd's
			// CloneSameType. Only this table's anchor is carried over; titles, notes and flags are
			// not.
			if (this.Count==tbd.Count)
			{
				TableData tbdNew = tbd.CloneSameType ();
				for (int i = 0; i < this.Count; i++)
				{
					TableRow tbrThis = this.GetRow(i);
					TableRow tbrData = tbd.GetRow(i);

					TableRow tbRExist = tbrThis.Combine(tbrData);
					TableRow tbrNew = tbdNew.AddRow();
					tbRExist.CopyRow(tbrNew);
				}

				if (this.Anchor != null)
				{
					tbdNew.Anchor = this.Anchor;
				}
				
				return tbdNew;
			}
			throw new InvalidOperationException( Strings.CannotCombineTableDataListsOfDiffSize );
		}

		private bool startNewPage = true;
		private ITocItem superAnchor;
		private ITocItem anchor;
		private ITocItem subAnchor;
		private string title;
		private string appendedTitle;
		private bool hasRowSpan;
		/// <summary>
		/// Static, so one value is shared by every TableData. SortByColumn(int) sets it just before
		/// sorting and ReportRowOrder reads it.
		/// </summary>
		private static int m_sortColumnIndex;

		protected ArrayList tableRows = new ArrayList( 100 );		
		private ArrayList subTitles = new ArrayList( 20 );
		/// <summary>
		/// activeFlags keeps flags in the order they were added, and noteMap maps a flag to its
		/// note resource ID. A flag can have a note without being active.
		/// </summary>
		private ArrayList activeFlags = new ArrayList( 20 );
		private Hashtable noteMap = new Hashtable( 20 );

		public TableRow AddRow() 
		{
			TableRow newRow = new TableRow();
			this.tableRows.Add( newRow );

			return newRow;
		}

		public TableRow AddRow( int rowIndex ) 
		{
			// An index equal to Count appends and a larger one throws ArgumentException. A
			// negative index makes ArrayList.Insert throw ArgumentOutOfRangeException.
			if (rowIndex>this.tableRows.Count)
			{
				throw new ArgumentException( string.Format( Strings.FmtIndexOutOfBounds, "rowIndex" ) );
			}
			TableRow newRow = new TableRow();
			this.tableRows.Insert( rowIndex, newRow );

			return newRow;
		}

		public void AddRow( TableRow newRow )
		{
			this.tableRows.Add ( newRow );
		}


		public bool RemoveRow( int rowIndex )
		{
			// An out-of-range index returns false instead of throwing.
			if (rowIndex<0 || rowIndex>=this.tableRows.Count)
			{
				return false;
			}
			else
			{
				this.tableRows.RemoveAt ( rowIndex );
				return true;
			}
		}


		public void AppendTable( TableData tableData ) 
		{
			// Rows are added by reference, so both tables share the same TableRow objects. Flags
			// that already have a note here keep it, and the other table's active flags and
			// sub-titles are not copied.
			this.tableRows.AddRange( tableData.tableRows );
			foreach (string note in tableData.noteMap.Keys)
			{
				this.AddNote( note, (string)tableData.noteMap[note] );
			}
		}

		public void AddExistedRow( TableRow tableRow ) 
		{
			this.tableRows.Add( tableRow );
		}

		public void Clear() 
		{
			this.tableRows.Clear();
		}

		public TableRow GetRow( int index ) 
		{
			return (TableRow)this.tableRows[index];
		}

		public TableRow this[int index] 
		{
			get 
			{
				return GetRow( index );
			}
		}

		public void CopyTableNode( TableData targetTable )
		{
			foreach (string flag in this.noteMap.Keys)
			{
				string resourceID = (string)this.noteMap[flag];
				targetTable.AddNote( flag, resourceID );
			}
			// Flags are appended directly, skipping AddActiveFlag's duplicate check, so a flag the
			// target already has is listed twice.
			foreach (string flag in this.activeFlags)
			{
				targetTable.activeFlags.Add( flag );
			}
		}

		public void CopySubTitles( TableData targetTable )
		{
			foreach (string subTitle in this.subTitles)
			{
				targetTable.AddSubTitle( subTitle );
			}
		}

		public int HeaderRowCount
		{
			get 
			{
				int count = 0;
				foreach (TableRow row in this.tableRows)
				{
					if (row.AsHead)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// True when header rows form at most one unbroken run. For head, head, body the count
		/// reaches 1 and stays there. For head, body, head the second run raises it to 2 and
		/// returns false. A table with no header rows returns true.
		/// </summary>
		public bool SingleHeaderRange
		{
			get 
			{
				bool begin=false;
				int count = 0;
				foreach (TableRow row in this.tableRows)
				{
					if (!begin && row.AsHead)
					{
						count++;
						begin = true;
					}

					if (count>1)
					{
						return false;
					}

					if (!row.AsHead)
					{
						begin = false;
					}
				}
				return true;
			}
		}

		public bool StartNewPage
		{
			get 
			{
				return startNewPage;
			}
			set 
			{
				startNewPage = value;
			}
		}

		public ITocItem SuperAnchor
		{
			get 
			{
				return superAnchor;
			}
			set 
			{
				superAnchor = value;
			}
		}

		public ITocItem Anchor
		{
			get 
			{
				return anchor;
			}
			set 
			{
				anchor = value;
			}
		}

		public ITocItem SubAnchor
		{
			get 
			{
				return subAnchor;
			}
			set 
			{
				subAnchor = value;
				// Any assigned item is marked as a sub-entry of the table of contents; assigning
				// null only clears the field.
				if (subAnchor != null)
				{
					subAnchor.AsSubToc = true;
				}
			}
		}

		public string AppendedTitle 
		{
			get 
			{
				return appendedTitle;
			}
			set 
			{
				appendedTitle = value;
			}
		}
		
		public string Title
		{
			get 
			{
				return title;
			}
			set 
			{
				title = value;
			}
		}

		public void AddSubTitle( string newSubTitle ) 
		{
			this.subTitles.Add( newSubTitle);
		}

		public string GetSubTitle( int index )
		{
			// An index at or beyond the sub-title count throws ArgumentException.
			if (index>=this.subTitles.Count)
			{
				throw new ArgumentException( Strings.IndexIsOutOfBounds );
			}
			return (string) subTitles[index];
		}

		public int GetSubTitleCount()
		{
			return this.subTitles.Count;
		}
		
		public void AddActiveFlag( string flag ) 
		{
			bool contains = false;
			// Check for duplicates
			foreach (string resourceID in this.activeFlags)
			{
				if (resourceID == flag)
				{
					contains = true;
				}
			}
			// A flag already present is skipped, so the list keeps first-added order with no
			// repeats.
			if (!contains)
			{
				this.activeFlags.Add( flag );
			}
		}

		// Adds the note for a flag
		public void AddNote( string flag, string resourceID ) 
		{
			// The first note registered for a flag wins, and later calls for that flag are
			// ignored.
			if (!this.noteMap.ContainsKey( flag ))
			{
				this.noteMap.Add( flag, resourceID );
			}
		}
		
		public ArrayList GetActiveFlags() 
		{
			// Returns the live list, so changes made through it change this table.
			return this.activeFlags;
		}

		public string GetFlagNote( string flag ) 
		{
			if (this.noteMap.ContainsKey( flag ))
			{
				return (string)this.noteMap[flag];
			} 
			else 
			{
				// A flag with no note gives an empty string, not null.
				return "";
			}
		}

		public bool HasRowSpan
		{
			get 
			{
				return hasRowSpan;
			}
			set 
			{
				hasRowSpan = value;
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return this.tableRows.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return this.tableRows.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			this.tableRows.CopyTo( array, index );
		}

		public object SyncRoot
		{
			get
			{
				return this.tableRows.SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			foreach (TableRow tbR in this.tableRows)
			{
				yield return tbR;
			}
		}

		public IEnumerator<TableRow> GetEnumerator()
		{
			foreach (TableRow tbR in this.tableRows)
			{
				yield return tbR;
			}
		}

		#endregion

		public ArrayList Rows
		{
			get
			{
				// Returns the live row list, not a copy.
				return this.tableRows;
			}
		}

		#region Object Members

		public override string ToString()
		{
			string dspstr= string.Empty;
			foreach (TableRow tbR in this.tableRows)
			{
				// Every row's text is followed by a newline, the last one included.
				dspstr += tbR.ToString() + "\n";
			}
			return dspstr;
		}

		#endregion

		public void SortByColumn( string columnTag )
		{
			TableRow headRow = (TableRow)this.tableRows[0];
			foreach (TableCell cell in headRow)
			{
				if (cell.Text != null && 
					cell.Text.Trim ().ToUpper() == columnTag.Trim ().ToUpper() )
				{
					return;
				}
			}
		}

		public void SortByColumn( int columnIndex )
		{
			// Keep the original order in case the sorting fails.
			ArrayList originalList = new ArrayList( this.tableRows );

			// The comparer reads the column from the static field, so it must be set before Sort
			// runs. Every row takes part in the sort, header rows included.
			m_sortColumnIndex = columnIndex;
			try 
			{
				// ArrayList.Sort is not stable, so rows that compare equal may change their
				// relative order.
				this.tableRows.Sort( new ReportRowOrder() );
			}
			catch 
			{
				// If the sort throws, the snapshot restores the order the rows had before the
				// call.
				tableRows.Clear();
				foreach (TableRow row in originalList)
				{
					tableRows.Add( row );
				}			
			}
		}

		#region ICloneable Members

		public object Clone()
		{
			// BinaryFormatter produces a deep copy that shares no rows or cells with this table.
			// Everything reachable, anchor items included, must be serializable or Serialize
			// throws. The static sort column is not part of the copy.
			BinaryFormatter f = new BinaryFormatter();
			MemoryStream stmm = new MemoryStream();
			f.Serialize ( stmm, this );
			stmm.Seek ( 0, System.IO.SeekOrigin.Begin );
			TableData newTD = (TableData)f.Deserialize ( stmm );
			stmm.Close ();
			return newTD;
		}

		#endregion

		private class ReportRowOrder : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				// Non-row objects, and rows with too few cells for the sort column, compare as
				// equal.
				if (x is TableRow && y is TableRow)
				{
					TableRow rowA = (TableRow)x;
					TableRow rowB = (TableRow)y;

					// Rows may hold different numbers of cells.
					if (rowA.Count>TableData.m_sortColumnIndex
						&& rowB.Count>TableData.m_sortColumnIndex)
					{
						TableCell cellA = rowA[TableData.m_sortColumnIndex];
						TableCell cellB = rowB[TableData.m_sortColumnIndex];
						if (cellA.IsNumeric && cellB.IsNumeric)
						{
							if (cellA.Value>cellB.Value)
							{
								return 1;
							}
							else if (cellA.Value==cellB.Value)
							{
								return 0;
							}
							else
							{
								return -1;
							}
						}

						// Text that is null or reads NULL in any case, ignoring surrounding
						// spaces, sorts after all real text: "abc" against "null" gives -1. Pairs
						// where only one cell is numeric also land here and compare by text.
						bool nullA = cellA.Text==null || cellA.Text.ToString().Trim().ToUpper()=="NULL";
						bool nullB = cellB.Text==null || cellB.Text.ToString().Trim().ToUpper()=="NULL";
						if (!nullA && !nullB)
						{
							// String.CompareTo compares using the current culture.
							return cellA.Text.CompareTo ( cellB.Text );
						}
						if (nullA && nullB)
						{
							return 0;
						}
						return nullA ? 1 : -1;
					}
				}
				return 0;
			}

			#endregion
		}
	}


	// This table is used for fixed position printing, such as ASCII report.
	[Serializable]
	public class FixPositionColumnSpec
	{
		/// <summary>
		/// No range checks are made on the start position or the width.
		/// </summary>
		protected int startPos;
		protected int colLength;

		public FixPositionColumnSpec( int startPos, int colLength )
		{
			this.startPos = startPos;
			this.colLength = colLength;
		}

		public int StartPos
		{
			get 
			{
				return startPos;
			}
			set 
			{
				startPos = value;
			}
		}

		public int ColumnWidth
		{
			get 
			{
				return colLength;
			}
			set 
			{
				colLength = value;
			}
		}
	}

	[Serializable]
	public class FixPositionTableData : TableData
	{

		protected FixPositionColumnSpec[] columnSpecList;

		public FixPositionTableData( FixPositionColumnSpec[] columnSpecList ) 
		{
			// Only a null list is rejected; null entries inside it are accepted.
			if (columnSpecList == null)
			{
				throw new ArgumentException( Strings.NullColumnSpecList );
			}
			this.columnSpecList = columnSpecList;
		}

		public FixPositionColumnSpec GetColumnSpec( int colIndex )
		{
			if (colIndex<0 || colIndex>=columnSpecList.Length)
			{
				throw new ArgumentException ( string.Format( Strings.FmtIndexOutOfBounds, "colIndex" ) );
			}
			return columnSpecList[colIndex];
		}

		public int NumberOfColumn 
		{
			get 
			{
				return columnSpecList.Length;
			}
		}

		/// <summary>
		/// Each spec is copied into a new object, so the clone's layout can change without touching
		/// this table. Null entries stay null and no rows are copied.
		/// </summary>
		public override TableData CloneSameType() 
		{
			FixPositionColumnSpec[] newCS = new FixPositionColumnSpec[this.columnSpecList.Length];
			for (int i = 0; i<this.columnSpecList.Length; i++)
			{
				if (columnSpecList[i]!=null)
				{
					FixPositionColumnSpec fpCol = new FixPositionColumnSpec( columnSpecList[i].StartPos, columnSpecList[i].ColumnWidth );
					newCS[i] = fpCol;
				}
			}
			return new FixPositionTableData( newCS );
		}
	}

	
	[Serializable]
	public class TableDataList : ICollection, IEnumerable, ICloneable, IEnumerable<TableData>
	{
		public TableDataList()
		{
		}

		/// <summary>
		/// Both lists need the same count, and table i is merged with table i through
		/// TableData.Combine. The merged table keeps the first table's anchor if there is one,
		/// otherwise the second's.
		/// </summary>
		public TableDataList Combine(TableDataList tabliet)
		{
			if (this.Count==tabliet.Count)
			{
				TableDataList newTableDataList = new TableDataList();
				for (int i = 0; i < this.Count; i++)
				{
					TableData tbdThis = this.GetTable(i);
					TableData tbdData = tabliet.GetTable(i);

					TableData newTbdExist = tbdThis.Combine(tbdData);
					if (newTbdExist.Anchor==null)
					{
						if (tbdThis.Anchor!=null)
						{
							newTbdExist.Anchor = tbdThis.Anchor;
						} 
						else if (tbdData.Anchor!=null)
						{
							newTbdExist.Anchor = tbdData.Anchor;
						}
					}
					newTableDataList.AddTable(newTbdExist);
				}

				return newTableDataList;
			}
			throw new InvalidOperationException( Strings.CannotCombineTableDataListsOfDiffSize );
		}

		private ArrayList tableList = new ArrayList( 100 );

		public TableData AddTable() 
		{
			TableData tableData = new TableData();
			this.tableList.Add( tableData );
			return tableData;
		}

		public TableData AddTable( int tableIndex ) 
		{
			// An index equal to Count appends and a larger one throws ArgumentException.
			if (tableIndex>this.tableList.Count)
			{
				throw new ArgumentException( string.Format( Strings.FmtIndexOutOfBounds, "tableIndex" ) );
			}
			TableData tableData = new TableData();
			this.tableList.Insert( tableIndex, tableData );
			return tableData;
		}

		public void AddTable( TableData tbd )
		{
			this.tableList.Add ( tbd );
		}

		public FixPositionTableData AddFixPositionTable( FixPositionColumnSpec[] columnSpecList ) 
		{
			FixPositionTableData fixPosTable = new FixPositionTableData( columnSpecList );
			this.tableList.Add( fixPosTable );
			return fixPosTable;
		}

		public bool RemoveTable( int tableIndex )
		{
			if (tableIndex<0 || tableIndex>=this.tableList.Count)
			{
				return false;
			}
			else
			{
				this.tableList.RemoveAt ( tableIndex );
				return true;
			}
		}

		public TableData GetTable( int index ) 
		{
			// An index at or beyond Count throws ArgumentException. A negative index makes
			// ArrayList throw ArgumentOutOfRangeException.
			if (index>= tableList.Count)
			{
				throw new ArgumentException( Strings.IndexIsOutOfBounds );
			}
			return (TableData)tableList[index];
		}

		public void Clear() 
		{
			this.tableList.Clear();
		}

		public void AddExistedTable( TableData tableData ) 
		{
			this.tableList.Add( tableData );
		}

		public void AppendTableList( TableDataList tableDataList )
		{
			// The other list's tables are added by reference, so both lists share them.
			this.tableList.AddRange ( tableDataList );

		}

		public TableData this[int idx] 
		{
			get 
			{
				// Unlike GetTable, any out-of-range index, negative ones included, gives null
				// instead of throwing.
				try 
				{
					return (TableData)this.tableList[idx];
				}
				catch (NullReferenceException )
				{
					return (TableData)null;
				}
				catch(IndexOutOfRangeException )
				{
					return (TableData)null;
				}
				catch(ArgumentOutOfRangeException )
				{
					return (TableData)null;
				}
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return this.tableList.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return this.tableList.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			this.tableList.CopyTo( array, index );
		}

		public object SyncRoot
		{
			get
			{
				return this.tableList.SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			foreach (TableData tbD in this.tableList)
			{
				yield return tbD;
			}
		}

		public IEnumerator<TableData> GetEnumerator()
		{
			foreach (TableData tbD in this.tableList)
			{
				yield return tbD;
			}
		}

		#endregion

		#region Object Members

		public override string ToString()
		{
			string dspstr= string.Empty;
			foreach (TableData tbD in this.tableList)
			{
				// Tables are separated by a blank line.
				dspstr += tbD.ToString() + "\n\n";
			}
			return dspstr;
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// Makes a deep copy in the same way as TableData.Clone; the IsFormatedNeeded setting
			// travels with it as an instance field.
			BinaryFormatter f = new BinaryFormatter();
			MemoryStream stmm = new MemoryStream();
			f.Serialize ( stmm, this );
			stmm.Seek ( 0, System.IO.SeekOrigin.Begin );
			TableDataList newTDL = (TableDataList)f.Deserialize ( stmm );
			stmm.Close ();
			return newTDL;
		}

		#endregion

		#region member variables
		/// <summary>
		/// New lists start with formatting marked as needed.
		/// </summary>
		private bool m_bFormted = true;
		#endregion

		#region public properties
		public bool IsFormatedNeeded
		{
			get{ return m_bFormted;}
			set{ m_bFormted = value;}
		}
		#endregion




	}

}
