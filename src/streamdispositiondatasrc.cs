/*
 * Builds the stream disposition map and summary report sections, as fixed-column text tables or as
 * spreadsheet sheets, from eight referenced data sources kept by slot in dataSrcRefList. The root
 * report first asks GetDataSourceRefType for each slot's type and hands in instances through
 * SetDataSourceRef. It then calls DoQuery so the referenced sources run the queries the section
 * needs, and finally calls GetTableDataList, which picks a builder by report type and section
 * name. The map builders cross process streams against blend streams per period, splitting blend
 * columns into pages. The summary builders list each material-balance stream per period with its
 * disposition columns. SetDataSourceRef, DoQuery and all builders lock on this instance.
 */
using System;
using System.Collections;

namespace PimsReporting
{	/// <summary>
	/// Summary description for StreamDispositionDataSrc.
	/// </summary>
	public class StreamDispositionDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Period IDs for the requested solution and case, in period index order. They are filled
		/// once in the constructor and walked by every builder, which also passes the matching
		/// periodInd to PeriodDescription for labels.
		/// </summary>
		protected int[] periodIDs;
		/// <summary>
		/// One slot per index of GetDataSourceRefType: 0 submodel, 1 material balance, 2 unit of
		/// measure, 3 purchase/sale, 4 blend, 5 transfer, 6 inventory, 7 stream quality. Slots stay
		/// null until SetDataSourceRef fills them. The builders cast each slot to its concrete
		/// type, so an instance of the wrong type in a slot fails with InvalidCastException at that
		/// cast.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[8];

		/// <summary>
		/// Reads the period count and IDs only from the first entry of solutionInfos, so the list
		/// must hold at least one entry. Example: a case with three periods gives periodIDs of
		/// length 3, filled from PeriodID with indexes 0, 1 and 2.
		/// </summary>
		public StreamDispositionDataSrc(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) 
			: base(solutionInfos, solutionID, caseID)
		{
			PimsSolutionInfo latestSolutionInfo = solutionInfos[0];
			int numPeriods = latestSolutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[numPeriods];
			for (int periodInd=0;periodInd<periodIDs.Length;periodInd++)
				periodIDs[periodInd] = latestSolutionInfo.PeriodID(solutionID, caseID, periodInd);
		}
		
		//This datasource property contains other datasources
		public override int DataSourceRefCount
		{
			// Always 8, the length of dataSrcRefList, matching the indexes that
			// GetDataSourceRefType answers for.
			get {return dataSrcRefList.Length;}
		}

		/// <summary>
		/// Maps a slot index to the type the root report must supply for it. The same index is used
		/// by SetDataSourceRef, by DoQuery and by the casts in the builders, so all four must stay
		/// in step. Any index outside 0 to 7 returns null.
		/// </summary>
		public override Type GetDataSourceRefType(int index)
		{
			if (index == 0)
				return typeof(ProcessSubmodelDataSrc);
			if (index == 1)
				return typeof(MaterialBalanceDataSrc);
			if (index == 2)
				return typeof(UnitOfMeasureInfo);
			if (index == 3)
				return typeof(MaterialPurchaseSaleDataSrc);
			if (index == 4)
				return typeof(SpecificationBlendDataSrc);
			if (index == 5)
				return typeof(TransferDataSrc);
			if (index == 6)
				return typeof(InventoryDataSrc);
			if (index == 7)
				return typeof(StreamQualityDataSrc);

			return null;
		}

		//The root report datasource will call this method with a reference to the datasource it uses
		//Set each referenced datasource by calling base.SetDataSource
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			// An index at or past the end raises ArgumentException, while a negative index reaches
			// the array access and raises IndexOutOfRangeException instead. A later call for the
			// same index replaces the earlier reference.
			lock(this)
			{
				if (index >= dataSrcRefList.Length)
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				dataSrcRefList[index] = dataSourceRef;
			}
		}

		/// <summary>
		/// Returns no query text of its own, since this source only composes results gathered by
		/// the referenced sources.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			return null;
		}

		//The root report data source collects the required queries from referenced datasources
		public override bool DoQuery(string queryName)
		{
			// Runs the referenced queries in a fixed order and stops at the first one that reports
			// false, returning that false. True comes back only when every query along the path
			// succeeded. Submodel, material balance, unit-of-measure and stream quality queries
			// run for every section. Purchase, sale, blend, transfer and inventory queries run
			// only when queryName is "StreamDispositionSummary".
			bool bresult = false;

			lock(this)
			{
				// A queryName already recorded in hasBeenQueriedList returns true at once, without
				// touching any referenced source.
				if(this.hasBeenQueriedList.ContainsKey(queryName))
					return true;

				// Each required slot is checked just before its first use. A missing reference
				// therefore throws with the expected type name in the message, rather than failing
				// later on a null dereference.
				if (dataSrcRefList[0] == null)
				{
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "ProcessSubmodelDataSrc"));
				}
				bresult = dataSrcRefList[0].DoQuery("PrUnit");
				if (!bresult)
					return bresult;

				bresult = dataSrcRefList[0].DoQuery("PrUnitOperationMaterial");
				if (!bresult)
					return bresult;

				if (dataSrcRefList[1] == null)
				{
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialBalanceDataSrc"));
				}
				bresult = dataSrcRefList[1].DoQuery("PrMaterialBalance");
				if (!bresult)
					return bresult;

				if (dataSrcRefList[2] == null)
				{
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc"));
				}

				// The unit-of-measure source runs three queries, including PrVTW, whose results
				// feed the GetUOM and GetVTW calls made later by the builders.
				bresult = dataSrcRefList[2].DoQuery("PrUnitOfMeasure");
				if (!bresult)
					return bresult;

				bresult = dataSrcRefList[2].DoQuery("PrUOMType");
				if (!bresult)
					return bresult;

				bresult = dataSrcRefList[2].DoQuery("PrVTW");
				if (!bresult)
					return bresult;

				// Example: queryName "StreamDispositionMap" skips this block and goes straight to
				// the stream quality query, so slots 3 to 6 are not needed for the map section.
				if (queryName == "StreamDispositionSummary")
				{
					if (dataSrcRefList[3] == null)
					{
						throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialPurchaseSaleDataSrc"));
					}
					bresult = dataSrcRefList[3].DoQuery("PrPurchase");
					if (!bresult)
						return bresult;

					bresult = dataSrcRefList[3].DoQuery("PrSale");
					if (!bresult)
						return bresult;

				
					if (dataSrcRefList[4] == null)
					{
						throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc"));
					}

					bresult = dataSrcRefList[4].DoQuery("PrBlendQuantity");
					if (!bresult)
						return bresult;

					bresult = dataSrcRefList[4].DoQuery("PrBlendRecipe");
					if (!bresult)
						return bresult;

					if (dataSrcRefList[5] == null)
					{
						throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "TransferDataSrc"));
					}

					bresult = dataSrcRefList[5].DoQuery("PrTransfer");
					if (!bresult)
						return bresult;

					if (dataSrcRefList[6] == null)
					{
						throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "InventoryDataSrc"));
					}
					bresult = dataSrcRefList[6].DoQuery("PrInventory");
					if (!bresult)
						return bresult;
				}
				// Runs for both sections, after the section-specific block.
				bresult = dataSrcRefList[7].DoQuery("PrStreamQuality");
				if (!bresult)
					return bresult;

			}

			return bresult;
		}

		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
           
			// Dispatches first on the runtime report type, then on the section name. The text
			// report types serve both sections, while each sheet type serves only its own section.
			// Any other combination falls through to the null return.
			lock(this)
			{

				// The text builders cast the report to IHasNumberFormat and IPagingReport, so
				// these report types must implement both interfaces.
				if (typeof(PimsReporting.DownReport).IsInstanceOfType(pimsReport) 
					|| typeof(PimsReporting.DownTextReport).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "StreamDispositionMap")
					{
						return GetDownStreamDispositionMapTables(pimsReport,pimsReport.ModelID);
					}		
					else if (sectionName == "StreamDispositionSummary")
					{
						return GetDownStreamDispositionSummaryTables(pimsReport,pimsReport.ModelID);
					}	
				}
				else if (typeof(PimsReporting.StreamDispositionMapExcelSheet).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "StreamDispositionMap")
					{
						return GetDownStreamDispositionMapSheets(pimsReport,pimsReport.ModelID);
					}		
				}
				else if (typeof(PimsReporting.StreamDispositionSumExcelSheet).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "StreamDispositionSummary")
					{
						return GetDownStreamDispositionSummarySheets(pimsReport,pimsReport.ModelID);
					}		
				}

			}	
			return null;
		}

		public TableDataList GetDownStreamDispositionMapTables(IPimsTableReport pimsReport, int modelID)
		{
			// Builds one table per period per page of blend columns. Rows are the process streams
			// and columns are the blend streams, and each cell is the flow of the row stream into
			// the column blend for that period. When the report is a
			// StreamDispositionMapExcelSheet, iterateCols switches to sheet layout: pages of 254
			// columns, numeric cell values instead of text, no table-of-contents anchor, and a
			// title only for periodic solutions.
			lock(this)
			{
			    //declare variables
				MultiIntHashtable blendFlowRates = null;
				MultiIntHashtable reportLabels = null;
				DoubleValue  doubleVal;
				ArrayList blendstreams = null;
				ArrayList periodIDList = null;
				Hashtable streamNames = null;
				MultipleIntegerKey key;
				StreamIdentity streamInfo;
				// The model's production basis. A row's values are converted only when its
				// material-balance type differs from this basis.
				int prodBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
                
				ProcessSubmodelDataSrc subModelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				MaterialBalanceDataSrc mtlBalDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[1];
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				// Fills the flow rates keyed by period, blend stream and row stream. It also fills
				// periodIDList, which holds the StreamIdentity rows, the list of blend stream IDs,
				// and a map from blend stream ID to column label.
				bool result = subModelDataSrc.GetStreamDispositionInfo(modelID, ref blendFlowRates,
					ref periodIDList, ref blendstreams, ref streamNames, ref reportLabels); 
				bool iterateCols = false;
				if (typeof(PimsReporting.StreamDispositionMapExcelSheet).IsInstanceOfType(pimsReport))
				{
					iterateCols = true;
				}
				int periodID, streamID;
				// matBalTypeID is declared once and passed by ref for each row, so whatever
				// GetMaterialBalanceData leaves in it picks that row's unit label and conversion.
				int matBalTypeID = 1;
				int matBalInd = 0;
                int individualColumnID = 0;
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				double matBalVal = 0F;
				double mainMatBalVal = 0F;
				double cargoValue = 0F;
				bool dispFlag = false;
				bool outOfBalFlag = false;
				bool cargoDispFlag = false;
				bool isMainStreamOB = false;
				double valToSet1;
				double valToSet2;
				// Sets the columns per page: 8 blend columns for text tables and 254 for sheets.
				int numColsPerPage = 8;
				if(iterateCols == true)
				{
					numColsPerPage = 254;
				}
				TableDataList returnVal = new TableDataList();
				string reportTitle = GetResourceString("Stream Disposition Map");
				string reportName = "Stream_Disposition_Map";
				// Loops added to accommodate loop through for blend columns since numbers most likely > 8 or even 254
				float div = (float)(blendstreams.Count)/(float)(numColsPerPage);
				int wholenum = (int)div;
				int remainder = (int)(blendstreams.Count-(wholenum*numColsPerPage));
				if((div-wholenum)>0)
					wholenum++;

				// Text cells use a clone of the report's number format with zero decimals, so the
				// report's own format is left unchanged. Sheets leave nfi null and never format
				// text.
				System.Globalization.NumberFormatInfo nfi = null;
				if(iterateCols == false)
				{
					nfi = (System.Globalization.NumberFormatInfo)((PimsReporting.IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi.NumberDecimalDigits = 0;
				}
			
				FixPositionColumnSpec[] colSpecs;
				TableData currentTable;
				TableRow currentRow;
				TableCell currentCell;
				TocItem tocItem;
				string currentTitle;
				// Tables are emitted period by period, and page by page within a period, so the
				// returned list is ordered by period first.
				for (int periodInd=0;periodInd<periodIDs.Length;periodInd++)
				{
					periodID=periodIDs[periodInd];
					for (int j=0; j<wholenum;j++)
					{
						// Set up a frame or canvas for creating a table for time periods
						int currentNum = numColsPerPage;
						// Create special table components to fill last page loop (remainder)
						if((j==(wholenum-1))&&(remainder>0))
						{
							// Set up columns for each page, adding remainder to the last frame and blending total of blend columns 
                            colSpecs = new FixPositionColumnSpec[3+remainder];
							// Only the last page, and only when the count does not divide evenly,
							// gets the shorter column set. A full last page keeps numColsPerPage
							// columns.
							currentNum = remainder;
						}
						else
						{
							// Set up columns for each page
                            colSpecs = new FixPositionColumnSpec[3+numColsPerPage];
						}
                        
						// Fixed layout: name at position 2 with width 4, description at 7 with
						// width 21, units at 29 with width 10. Blend columns start at 40, each 10
						// wide on an 11-position step, so page column k sits at 40 + 11k. Example:
						// the fourth blend column on a page starts at 73.
						colSpecs[0] = new FixPositionColumnSpec(2, 4); 
						colSpecs[1] = new FixPositionColumnSpec(7, 21); 
						colSpecs[2] = new FixPositionColumnSpec(29, 10);
						int colInd = 40;
						for (int i=0;i<currentNum;i++)
						{
							colSpecs[3+i] = new FixPositionColumnSpec(colInd, 10);
							colInd += 11; 
						}
                    
						currentTable = pimsReport.CreateTableData(colSpecs);
						returnVal.AddExistedTable(currentTable);
						if (iterateCols == false)
						{
							if (isPeriodic)
							{
								currentTitle = reportTitle+" -- "+GetResourceString("Period:")+" ";
								currentTitle+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
							}
							else
							{
								currentTitle = reportTitle;
							}
							currentTable.Title = currentTitle;
							// Only the first table of the section carries the table-of-contents
							// anchor. Its page number is whatever the paging report gives when
							// that table is created.
							if (j==0 && periodInd==0)
							{
								tocItem = new TocItem();
								tocItem.TextName = reportTitle;
								tocItem.AnchorName = reportName;
								tocItem.PageNumber = ((PimsReporting.IPagingReport)pimsReport).GetCurrentPage();
								currentTable.Anchor = tocItem;
							}
						}
						else
						{
							// Sheet tables get a title only for periodic solutions and otherwise
							// stay untitled.
							if (isPeriodic)
							{
								currentTitle = this.GetResourceString("Period")+" ";
								currentTitle+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
								currentTable.Title = currentTitle;
							}
						}
						currentRow = currentTable.AddRow();
						currentRow.AsHead = true;
						if (iterateCols == false)
						{
							currentRow.AddCell(GetResourceString("Process Stream"),CellAlignment.AlignLeft,2,true);
						}
						else
						{
							currentRow.AddCell(GetResourceString("Stream"), CellAlignment.AlignLeft);							
							currentRow.AddCell();							
						}
						currentRow.AddCell(GetResourceString("Units"),CellAlignment.AlignLeft,1,true);						
						// Builds the header cells for this page's blend columns.
						// individualColumnID = j * numColsPerPage + blendStrmInc walks the whole
						// blend list, and the break stops at its end on a short last page.
						// Example: page j = 2 with 8 columns per page starts at blend index 16.
						for (int blendStrmInc=0;blendStrmInc<numColsPerPage;blendStrmInc++)
						{
							individualColumnID = j*numColsPerPage+blendStrmInc;
							if (individualColumnID>=blendstreams.Count)
								break;
                            

							streamID = (int)blendstreams[individualColumnID];
							// Column labels come from streamNames, keyed by blend stream ID. An ID
							// with no entry yields a null label from the Hashtable indexer.
							currentTitle = (string)streamNames[streamID];
							currentRow.AddCell(currentTitle, CellAlignment.AlignRight);
						}

						// Adds one body row per stream in periodIDList. Every page repeats all the
						// rows, so pages of the same period differ only in their blend columns.
						for (int strmInc=0; strmInc< periodIDList.Count; strmInc++)
						{
							currentRow = currentTable.AddRow();
							streamInfo = (StreamIdentity)periodIDList[strmInc];

							currentRow.AddCell(streamInfo.Name, CellAlignment.AlignLeft, 1 ,true);
							currentRow.AddCell(streamInfo.Description, CellAlignment.AlignLeft, 1 ,true);
							// This builder reads matBalTypeID back from the call to choose the
							// unit label and the conversion applied to the row's cells.
							mtlBalDataSrc.GetMaterialBalanceData(periodID, modelID, streamInfo.ID, 
								ref matBalVal, ref dispFlag, ref cargoValue, 
								ref cargoDispFlag, ref matBalTypeID, ref mainMatBalVal,
								ref isMainStreamOB, ref matBalInd, ref outOfBalFlag);
							currentTitle = uomInfo.GetUOM(modelID,streamInfo.ID,matBalTypeID);
							currentRow.AddCell(currentTitle, CellAlignment.AlignLeft, 1 ,true);								  

							for (int blendStrmInc=0;blendStrmInc<numColsPerPage;blendStrmInc++)
							{
								individualColumnID = j*numColsPerPage+blendStrmInc;
								if (individualColumnID>=blendstreams.Count)
									break;

								// A cell is added for every blend column even when there is no
								// flow, which keeps the columns aligned. A missing key or a bad
								// value leaves the cell blank.
								currentCell = currentRow.AddCell();
								currentCell.Align = CellAlignment.AlignRight;

								streamID = (int)blendstreams[individualColumnID];
								// The key order is period, blend stream, row stream, matching the
								// flow table filled by GetStreamDispositionInfo.
								key = new MultipleIntegerKey(3);
								key.SetValue(0, periodID);
								key.SetValue(1, streamID);
								key.SetValue(2, streamInfo.ID);
								if (blendFlowRates.ContainsKey(key))
								{
									doubleVal = (DoubleValue)blendFlowRates[key];
									if (!doubleVal.BadValue)
									{
										// Flows are scaled by 1000. If the row's type matches the
										// production basis, no further conversion is applied.
										// Otherwise type 1 keeps the scaled value but sets it to 0
										// when the VTW factor is 0, and any other type divides by
										// the factor. Example: Val 2.5, factor 0.8, type 2 against
										// basis 1 gives 2500 / 0.8 = 3125.
										if (prodBasisID == matBalTypeID)
										{
											valToSet1 = doubleVal.Val*1000;
										}
										else
										{
											valToSet2 = uomInfo.GetVTW(modelID,periodID,streamInfo.ID);
											if (matBalTypeID == 1)
											{
												if (valToSet2 != 0)
													valToSet1 = doubleVal.Val*1000;
												else
													valToSet1 = 0;
											}
											else
												valToSet1 = (doubleVal.Val*1000)/valToSet2;
										}
										// Text cells print with the zero-decimal format, so 3125.4
										// shows as 3,125 under a format that groups with commas.
										// Sheet cells keep the full double and set DecimalPoint to
										// 3.
										if (iterateCols == false)
										{
											currentCell.Text = valToSet1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=valToSet1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}
						}
					}
				}

				return returnVal;
			}
		}

		public TableDataList GetDownStreamDispositionMapSheets(IPimsTableReport pimsReport, int modelID)
		{
			// Sheet version of the map, with pages of 254 blend columns and a header row only in
			// the first period's tables. Period label rows separate the periods, and rows can be
			// ordered by the stream quality source's sorted list. The resource lookup option is
			// switched to UPPERCASE_CONVERTER for the labels fetched here.
			lock(this)
			{
				//declare variables
				StringLookupOptionType oldLUOption = this.resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				MultiIntHashtable blendFlowRates = null;
				MultiIntHashtable reportLabels = null;
				DoubleValue  doubleVal;
				ArrayList blendstreams = null;
				ArrayList periodIDList = null;
				Hashtable streamNames = null;
				MultipleIntegerKey key;
				StreamIdentity streamInfo;
				int prodBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
                
				ProcessSubmodelDataSrc subModelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				MaterialBalanceDataSrc mtlBalDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[1];
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				// The stream quality source in slot 7 is used only when the SortSDMapOn setting is
				// 1.
				StreamQualityDataSrc strmQltyDataSrc = (StreamQualityDataSrc)this.dataSrcRefList[7];
				bool result = subModelDataSrc.GetStreamDispositionInfo(modelID, ref blendFlowRates,
					ref periodIDList, ref blendstreams, ref streamNames, ref reportLabels); 
				int periodID, streamID;
                
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				double matBalVal = 0f;
				double mainMatBalVal = 0f;
				double cargoValue = 0f;
				bool dispFlag = false;
				bool outOfBalFlag = false;
				bool cargoDispFlag = false;
				bool isMainStreamOB = false;
				int matBalTypeID = 1;
				int matBalInd = 0;
				double valToSet1;
				double valToSet2;
				// Page width is fixed at 254. The page arithmetic below works as in the text map,
				// so 300 blend streams give two pages of 254 and 46 columns.
				int numColsPerStrm = 254;
				TableDataList returnVal = new TableDataList();
				string reportTitle = GetResourceString("Stream Disposition Map");
				
				// Loops added to accommodate loop through for blend columns since numbers most likely > 8 or even 254
				float div = (float)(blendstreams.Count)/(float)(numColsPerStrm);
				int wholenum = (int)div;
				int remainder = (int)(blendstreams.Count-(wholenum*numColsPerStrm));
				if((div-wholenum)>0)
					wholenum++;
			
				FixPositionColumnSpec[] colSpecs;
				TableData currentTable;
				TableRow currentRow;
				TableCell currentCell;
				// streamIndex is the global blend index j * numColsPerStrm + blendStrmInc, reused
				// by the header, period-label and body loops.
				int streamIndex = 0;
				for (int periodInd=0;periodInd<periodIDs.Length;periodInd++)
				{
					periodID=periodIDs[periodInd];
					for (int j=0; j<wholenum;j++)
					{  
						// Set up a frame or canvas for creating a table for time periods
						int currentNum = numColsPerStrm;
						// Create special table components to fill last page loop (remainder)
						if((j==(wholenum-1))&&(remainder>0))
						{
							// Set up columns for each page, adding remainder to the last frame and blending total of blend columns 
							colSpecs = new FixPositionColumnSpec[3+remainder];
							currentNum = remainder;
						}
						else
						{
							// Set up columns for each page
							colSpecs = new FixPositionColumnSpec[3+numColsPerStrm];
						}
                        
						colSpecs[0] = new FixPositionColumnSpec(2, 4); 
						colSpecs[1] = new FixPositionColumnSpec(7, 21); 
						colSpecs[2] = new FixPositionColumnSpec(29, 10);
						int colInd = 40;
						for (int i=0;i<currentNum;i++)
						{
							colSpecs[3+i] = new FixPositionColumnSpec(colInd, 10);
							colInd += 11; 
						}
                    
						currentTable = pimsReport.CreateTableData(colSpecs);
						returnVal.AddExistedTable(currentTable);
						// Add first row with Productive submodel header and intro strmname lines.
						if(periodInd==0)
						{
						// The column header row appears only in the first period's tables. Later
						// periods rely instead on the blend names repeated on their period label
						// row.
						currentRow = currentTable.AddRow();
						currentRow.AsHead = true;

						currentRow.AddCell(GetResourceString("Process Streams"),CellAlignment.AlignLeft);
						currentRow.AddCell();
						currentRow.AddCell(GetResourceString("Units"),CellAlignment.AlignLeft,1,true);						
						for (int blendStrmInc=0;blendStrmInc<numColsPerStrm;blendStrmInc++)
						{
							streamIndex = j*numColsPerStrm+blendStrmInc;
							if (streamIndex>=blendstreams.Count)
								break;

							streamID = (int)blendstreams[streamIndex];
							// reportTitle is reused here as scratch text for stream names, period
							// labels and units, so it no longer holds the map title after this
							// point.
							reportTitle = (string)streamNames[streamID];
							currentRow.AddCell(reportTitle, CellAlignment.AlignRight);
						}
						}

						// For periodic solutions, the first period gets a blank spacer row after
						// the header. Each period then gets its label row followed by one blank
						// row. Example with two periods: header, blank, period 1 label, blank,
						// rows; then period 2 label with blend names, blank, rows.
						if (isPeriodic)
						{
							if(periodInd==0)
							{
								currentTable.AddRow();
							}
							reportTitle = GetResourceString("Period")+"      ";
							reportTitle+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
							currentRow = currentTable.AddRow();
							currentRow.AddCell(reportTitle, CellAlignment.AlignLeft);
							
							// Add blend stream names if not first period table and if periodic
							if(periodInd>0)
							{
								// Two empty cells skip the description and units columns, so the
								// repeated blend names line up over the value columns.
								currentRow.AddCell();
								currentRow.AddCell();
								for (int blendStrmInc=0;blendStrmInc<numColsPerStrm;blendStrmInc++)
								{
									streamIndex = j*numColsPerStrm+blendStrmInc;
									if (streamIndex>=blendstreams.Count)
										break;

									streamID = (int)blendstreams[streamIndex];
									reportTitle = (string)streamNames[streamID];
									currentRow.AddCell(reportTitle, CellAlignment.AlignRight);
								}
							}
							currentTable.AddRow();
						}

						// A setting value of 1 orders the rows by the stream quality source's
						// sorted list; any other value keeps periodIDList order. This ordering is
						// rebuilt for every table, meaning every page of every period.
						int intVal = solutionInfo.GetIntegerSetting(solutionID,caseID,modelID,"SortSDMapOn");
						ArrayList finalStreamList = null;
						if (intVal == 1)
						{
							 // finalStreamIDs is captured before pruning, so it lists every sorted
							 // ID. The append step below uses it to find disposition streams that
							 // are missing from the sorted list.
							 strmQltyDataSrc.GetSortedStreamList(1, ref finalStreamList);
							ArrayList finalStreamIDs = new ArrayList();
							for (int strmtInd =0; strmtInd<finalStreamList.Count; strmtInd++)
							{
								streamInfo = (StreamIdentity)finalStreamList[strmtInd];
								finalStreamIDs.Add(streamInfo.ID);
							}
							ArrayList dispStreamIDs = new ArrayList();
							for (int strmtInd = 0; strmtInd < periodIDList.Count; strmtInd++)
							{
								streamInfo = (StreamIdentity)periodIDList[strmtInd];
								dispStreamIDs.Add(streamInfo.ID);
							}
							
							// Walks backwards so that removing an entry does not shift entries
							// still to be visited. Example: sorted A, B, C against disposition C,
							// D, A leaves A, C here. The next loop then appends D, giving A, C, D.
							for (int strmtInd = finalStreamList.Count - 1; strmtInd >= 0; strmtInd--)
							{
								streamInfo = (StreamIdentity)finalStreamList[strmtInd];
								if (dispStreamIDs.Contains(streamInfo.ID)==false)
									finalStreamList.Remove(streamInfo);
							}
							
							for (int strmtInd = 0; strmtInd < periodIDList.Count; strmtInd++)
							{
								streamInfo = (StreamIdentity)periodIDList[strmtInd];
								if (finalStreamIDs.Contains(streamInfo.ID)==false)
									finalStreamList.Add(streamInfo);
							}
						}
						else
							finalStreamList = periodIDList;
						
						// Body rows follow finalStreamList order but fill cells as the text map
						// does. Each uses the key of period, blend stream and row stream, is
						// scaled by 1000, is converted against the production basis with the VTW
						// factor, and is stored as a numeric value.
						for (int strmInc=0; strmInc< finalStreamList.Count; strmInc++)
						{
							currentRow = currentTable.AddRow();
							streamInfo = (StreamIdentity)finalStreamList[strmInc];

							currentRow.AddCell(streamInfo.Name, CellAlignment.AlignLeft, 1 ,true);
							currentRow.AddCell(streamInfo.Description, CellAlignment.AlignLeft, 1 ,true);
							mtlBalDataSrc.GetMaterialBalanceData(periodID, modelID, streamInfo.ID, 
								ref matBalVal, ref dispFlag, ref cargoValue, 
								ref cargoDispFlag, ref matBalTypeID, ref mainMatBalVal,
								ref isMainStreamOB, ref matBalInd, ref outOfBalFlag);
							reportTitle = uomInfo.GetUOM(modelID,streamInfo.ID,matBalTypeID);
							currentRow.AddCell(reportTitle, CellAlignment.AlignLeft, 1 ,true);								  

							for (int blendStrmInc=0;blendStrmInc<numColsPerStrm;blendStrmInc++)
							{
								streamIndex = j*numColsPerStrm+blendStrmInc;
								if (streamIndex>=blendstreams.Count)
									break;

								currentCell = currentRow.AddCell();
								currentCell.Align = CellAlignment.AlignRight;

								streamID = (int)blendstreams[streamIndex];
								key = new MultipleIntegerKey(3);
								key.SetValue(0, periodID);
								key.SetValue(1, streamID);
								key.SetValue(2, streamInfo.ID);
								if (blendFlowRates.ContainsKey(key))
								{
									doubleVal = (DoubleValue)blendFlowRates[key];
									if (!doubleVal.BadValue)
									{
										if (prodBasisID == matBalTypeID)
										{
											valToSet1 = doubleVal.Val*1000;
										}
										else
										{
											valToSet2 = uomInfo.GetVTW(modelID,periodID,streamInfo.ID);
											if (matBalTypeID == 1)
											{
												if (valToSet2 != 0)
													valToSet1 = doubleVal.Val*1000;
												else
													valToSet1 = 0;
											}
											else
												valToSet1 = (doubleVal.Val*1000)/valToSet2;
										}
										currentCell.Value=valToSet1;
										currentCell.DecimalPoint=3;
									}
								}
							}
						}
					}
				}
				// Puts back the lookup option saved on entry, so lookups made after this method
				// see the option they had before.
				this.resManager.LookupOption = oldLUOption;
				return returnVal;
			}
		}


		public TableDataList GetDownStreamDispositionSummaryTables(IPimsTableReport pimsReport, int modelID)
		{
			// Text summary: each period that has a material-balance stream list gets one table
			// with a row per stream. Its columns are Purchases, Submodels, Blending, Sales,
			// Transfers for multi-plant models, then Inv Chg or Balance, then Incr Value. All
			// source tables are fetched once, before the period loop, and looked up per row by
			// period and stream. A StreamDispositionSumExcelSheet report sets iterateCols, which
			// stores numeric values and drops the title prefix, anchor and totals rows.
			lock(this)
			{
				// Define a bool to check to see if the format is for Excel or non-excel reports
				bool iterateCols = false;		
				if (typeof(PimsReporting.StreamDispositionSumExcelSheet).IsInstanceOfType(pimsReport))
				{
					iterateCols = true;
				}
				// Declare localized variables
				int periodID;
				bool isPeriodic = solutionInfo.IsPeriodic(this.solutionID);
				// MultiPlant and MultiPeriodPlant models both count as multi-plant and get the
				// Transfers column.
				bool isMultiPlant = ((this.solutionInfo.GetModelType(solutionID)==ModelType.MultiPlant)
								     || (this.solutionInfo.GetModelType(this.solutionID)==ModelType.MultiPeriodPlant));  
				ProcessSubmodelDataSrc subModelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				MaterialBalanceDataSrc mtlBalDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[1];
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				MaterialPurchaseSaleDataSrc psDataSrc = (MaterialPurchaseSaleDataSrc)dataSrcRefList[3];
				SpecificationBlendDataSrc blendDataSrc = (SpecificationBlendDataSrc)dataSrcRefList[4];
				TransferDataSrc transferDataSrc = (TransferDataSrc)dataSrcRefList[5];
				InventoryDataSrc invDataSrc = (InventoryDataSrc)dataSrcRefList[6];

				ArrayList streamInfoVec = null; 

				MultiIntHashtable matlPurSaleOutMultiHash = null;
				MultiIntHashtable matlPurSaleInMultiHash = null;
				MultiIntHashtable blendOutMultiHash = null;
				MultiIntHashtable transferInMultiHash = null;
				MultiIntHashtable inventoryChgMultiHash = null;
				MultipleIntegerKey key;
				DoubleValue doubleVal;
				double val1;
				int baseProdID = solutionInfo.GetVWBasisID(this.solutionID, modelID);
				int matBalTypeID = 1;
				int matBalInd = 0;
				double matBalValue = 0;
				double mainMatBalVal = 0;
				double matBalCargoVal = 0;
				bool foundFlag = false;
				bool isMainStreamOB = false;
				bool dispFlag = false;
				bool cargoDispFlag = false;
				bool outOfBalFlag = false;
				MultiIntHashtable statusMultiHash = null;
				MultiIntHashtable periodIntHash = null;
				ArrayList periodList = null;
				ArrayList blendStreamList = null;
				Hashtable streamNames = null;
				// Of this call's outputs, only periodIntHash is read below. It is looked up with
				// the period and stream key to fill the Submodels column.
				bool found = subModelDataSrc.GetStreamDispositionInfo(modelID, ref statusMultiHash, ref periodList, ref blendStreamList, ref streamNames, ref periodIntHash);
				
				psDataSrc.GetPurchaseDispositionValues(modelID, ref matlPurSaleOutMultiHash);
				psDataSrc.GetSaleDispositionValues(modelID, ref matlPurSaleInMultiHash);
				blendDataSrc.GetBlendingDispositionInfo(modelID, ref blendOutMultiHash);
					
				// Transfer values are fetched only for multi-plant models, and inventory values
				// only for periodic solutions. Their tables stay null otherwise and are read only
				// under the same flags.
				if (isMultiPlant)
					transferDataSrc.GetTransferDispositionValues(modelID, ref transferInMultiHash);
				
				if (isPeriodic)
					invDataSrc.GetInventoryDispositionInfo(modelID, ref inventoryChgMultiHash);

				// Initialize strings and arrays that are used later to build the reports
				string reportTitle;
				string reportLabel;
				TableData currentTable;
				string reportName = "Stream_Disposition_Summary";
				TableDataList returnVal = new TableDataList();
				System.Globalization.NumberFormatInfo nfi, nfi2;
				nfi=null; nfi2=null;
				// nfi gives zero decimals for quantities and nfi2 gives three decimals for the
				// Incr Value column. Both are clones, so the report's own format is left
				// unchanged, and both stay null for sheets.
				if(iterateCols == false)
				{
					nfi = (System.Globalization.NumberFormatInfo)((PimsReporting.IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi.NumberDecimalDigits = 0;
					nfi2 = (System.Globalization.NumberFormatInfo)((PimsReporting.IHasNumberFormat)pimsReport).NumberFormat.Clone();
					nfi2.NumberDecimalDigits = 3;
				}
				if(iterateCols == false)
				{
					// Create the report title.
					reportTitle = GetResourceString("Stream Disposition Summary");
				}
				else
				{
					reportTitle = GetResourceString("Stream Disposition Summary");
				}
				// Begin the outer loop and run it for each periodID
				for (int periodInd=0;periodInd<periodIDs.Length;periodInd++)
				{
					periodID=periodIDs[periodInd];										
					// A null stream list skips the period, so that period produces no table.
					mtlBalDataSrc.GetMaterialBalanceStreamList(modelID, periodID, ref streamInfoVec);
					if (streamInfoVec != null)
					{
						FixPositionColumnSpec[] colSpecs;
						// There are four fixed value columns, plus 1 for Transfers in multi-plant
						// models, plus 2 for Inv Chg or Balance and Incr Value, giving 6 or 7.
						// Value columns start at 40, each 11 wide on a 12-position step, so the
						// seventh starts at 112.
						int sizeOfFour = 4;
						if (isMultiPlant)
						{
							sizeOfFour = sizeOfFour + 1;
						}					
						sizeOfFour = sizeOfFour + 2;
						colSpecs = new FixPositionColumnSpec[3 + sizeOfFour];
						colSpecs[0] = new FixPositionColumnSpec(2, 4); 
						colSpecs[1] = new FixPositionColumnSpec(7, 21); 
						colSpecs[2] = new FixPositionColumnSpec(29, 10);
						int colInd = 40;
						for (int i=0;i<sizeOfFour;i++)
						{
							colSpecs[3+i] = new FixPositionColumnSpec(colInd, 11);
							colInd += 12; 
						}
                    				
						currentTable = pimsReport.CreateTableData(colSpecs);
						returnVal.AddExistedTable(currentTable);
						
						if (iterateCols == false)
						{
							if (isPeriodic)
							{
								reportLabel = reportTitle+" -- "+GetResourceString("Period:")+" ";
								reportLabel+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
							}
							else
							{
								reportLabel = reportTitle;
							}
							currentTable.Title = reportLabel;
							// Only the first period's table carries the table-of-contents anchor.
							if (periodInd==0)
							{
								TocItem tocItem = new TocItem();
								tocItem.TextName = reportTitle;
								tocItem.AnchorName = reportName;
								tocItem.PageNumber = ((PimsReporting.IPagingReport)pimsReport).GetCurrentPage();
								currentTable.Anchor = tocItem;
							}
						}
						else
						{
							if (isPeriodic)
							{
								reportLabel = this.GetResourceString("Period")+" ";
								reportLabel+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
								currentTable.Title = reportLabel;
							}
							
						}
						TableRow currentRow= currentTable.AddRow();
						currentRow.AsHead = true;
						if (iterateCols == false)
						{
							currentRow.AddCell(GetResourceString("Process Stream"),CellAlignment.AlignLeft,2,true);
						}
						else
						{
							currentRow.AddCell(GetResourceString("Stream"), CellAlignment.AlignLeft);							
							currentRow.AddCell();							
						}

						currentRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft, 1 ,true);
						currentRow.AddCell(GetResourceString("Purchases"), CellAlignment.AlignRight);
						currentRow.AddCell(GetResourceString("Submodels"), CellAlignment.AlignRight);
						currentRow.AddCell(GetResourceString("Blending"), CellAlignment.AlignRight);
						currentRow.AddCell(GetResourceString("Sales"), CellAlignment.AlignRight);			
						if (isMultiPlant)
							currentRow.AddCell(GetResourceString("Transfers"), CellAlignment.AlignRight);
						if (isPeriodic)
							currentRow.AddCell(GetResourceString("Inv Chg"), CellAlignment.AlignRight);
						else
							currentRow.AddCell(GetResourceString("Balance"), CellAlignment.AlignRight);
						
						currentRow.AddCell(GetResourceString("Incr Value"), CellAlignment.AlignRight);

						// These are per-table totals and suppression flags. foundImbFlag hides the
						// Total Imbalance row once any stream has dispFlag set, and foundInvFlag
						// hides Total Inv Change once any inventory value could not be shown.
						double totalImbalance = 0f;
						double totalInvChg = 0F;
						bool foundImbFlag = false;
						bool foundInvFlag = false;
						TableCell currentCell;
						
						for (int i=0; i< streamInfoVec.Count;i++)
						{
							
							StreamIdentity streamInfo = (StreamIdentity)streamInfoVec[i];
							// The stream's VTW factor for this period. Values on a differing basis
							// are divided or multiplied by it, and a factor of 0 leaves those
							// cells blank.
							double streamVTW = uomInfo.GetVTW(modelID,periodID,streamInfo.ID);
							currentRow= currentTable.AddRow();
							TableCell nameCell = currentRow.AddCell(streamInfo.Name, CellAlignment.AlignLeft, 1 ,true);
							currentRow.AddCell(streamInfo.Description, CellAlignment.AlignLeft, 1 ,true);							  
							// The unit label uses the stream's own VWBasisID, and every value
							// column below is brought to that basis.
							reportLabel = uomInfo.GetUOM(modelID,streamInfo.ID,streamInfo.VWBasisID);
							currentRow.AddCell(reportLabel, CellAlignment.AlignLeft, 1 ,true);
							currentCell = currentRow.AddCell();

							// Builds the two-part key of period and stream, shared by every
							// per-row lookup below.
							key = new MultipleIntegerKey(2);
							key.SetValue(0, periodID);
							key.SetValue(1, streamInfo.ID);
							// Purchases are negated. On the same basis the value is -Val * 1000.
							// Otherwise, with a nonzero factor, a basis-1 stream divides by the
							// factor and any other stream multiplies. Example: Val 1.2, factor
							// 0.75, stream basis 1, value on another basis gives -1200 / 0.75 =
							// -1600.
							if (matlPurSaleOutMultiHash.ContainsKey(key))
							{
								
								doubleVal = (DoubleValue)matlPurSaleOutMultiHash[key];
								if (!doubleVal.BadValue)
								{
									if (doubleVal.VWBasisID == streamInfo.VWBasisID)
									{
										val1 = -doubleVal.Val*1000;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = -doubleVal.Val*1000/streamVTW;
										else
											val1 = -(doubleVal.Val*1000)*streamVTW;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}

							currentCell = currentRow.AddCell();
							// Submodel values are checked against the model's production basis,
							// not the value's own basis. A basis-1 stream keeps Val * 1000, and
							// other streams divide by the factor. Example: Val 0.9, factor 1.5,
							// stream basis 2, production basis 1 gives 900 / 1.5 = 600.
							if (periodIntHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)periodIntHash[key];
								if (!doubleVal.BadValue)
								{
									
									if (baseProdID == streamInfo.VWBasisID)
									{
										val1 = doubleVal.Val*1000;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000);
										else
											val1 = (doubleVal.Val*1000)/streamVTW;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}
							currentCell = currentRow.AddCell();
							// Blending values are not compared with any basis. A basis-1 stream
							// shows Val * 1000, and any other stream with a nonzero factor shows
							// Val * 1000 * factor. Example: Val 0.5, factor 0.8, basis 2 gives
							// 400.
							if (blendOutMultiHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)blendOutMultiHash[key];
								if (!doubleVal.BadValue)
								{
									
									if ((1 == streamInfo.VWBasisID))
									{
										val1 = doubleVal.Val*1000;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000)/streamVTW;
										else
											val1 = (doubleVal.Val*1000)*streamVTW;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}
							currentCell = currentRow.AddCell();
							// Sales, and the transfers below, follow the purchase rule without the
							// sign change.
							if (matlPurSaleInMultiHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)matlPurSaleInMultiHash[key];
								if (!doubleVal.BadValue)
								{
									if (doubleVal.VWBasisID == streamInfo.VWBasisID)
									{
										val1 = doubleVal.Val*1000;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000)/streamVTW;
										else
											val1 = (doubleVal.Val*1000)*streamVTW;
										if (iterateCols == false)
										{
											currentCell.Text = val1.ToString("N", nfi);
										}
										else
										{
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}
							// The Transfers cell is added only for multi-plant models, so body
							// rows keep the same cell count as the header row.
							if (isMultiPlant)
							{
								currentCell = currentRow.AddCell();
								if (transferInMultiHash.ContainsKey(key))
								{
									doubleVal = (DoubleValue)transferInMultiHash[key];
									if (!doubleVal.BadValue)
									{
										if (doubleVal.VWBasisID == streamInfo.VWBasisID)
										{
											val1 = doubleVal.Val*1000;
											if (iterateCols == false)
											{
												currentCell.Text = val1.ToString("N", nfi);
											}
											else
											{
												currentCell.Value=val1;
												currentCell.DecimalPoint=3;
											}
										}
										else if (streamVTW != 0)
										{
											if ((streamInfo.VWBasisID == 1))
												val1 = (doubleVal.Val*1000)/streamVTW;
											else
												val1 = (doubleVal.Val*1000)*streamVTW;
											if (iterateCols == false)
											{
												currentCell.Text = val1.ToString("N", nfi);
											}
											else
											{
												currentCell.Value=val1;
												currentCell.DecimalPoint=3;
											}
										}
									}
								}
							}

							// Locals receive the outputs by their position in this argument list.
							// foundFlag, the call's result, gates the Balance and Incr Value
							// cells.
							foundFlag = mtlBalDataSrc.GetMaterialBalanceData(periodID, modelID, streamInfo.ID, 
								ref matBalValue, ref dispFlag, ref mainMatBalVal, 
								ref isMainStreamOB, ref matBalTypeID, ref matBalCargoVal, 
								ref outOfBalFlag, ref matBalInd, ref cargoDispFlag);

							// When dispFlag is false and matBalInd is 1, the balance value times
							// 1000 is subtracted from the running imbalance. The name cell also
							// gets a * flag with a note and an HTML anchor. Example: stream 12 in
							// period 3 gives an anchor named with the IDS_OUTOFBALANCE text
							// followed by _12_3.
							if (!dispFlag)
							{
								if (matBalInd == 1)
								{
									totalImbalance-= matBalValue*1000;
									nameCell.FlagText = "*";
									currentTable.AddNote("*", "IDS_STREAM_NOT_IN_MBAL");
									reportLabel = resManager.GetString("IDS_OUTOFBALANCE");
									reportLabel += "_";
									reportLabel += streamInfo.ID;
									reportLabel += "_";
									reportLabel += periodID;
									reportLabel = "<a name="+reportLabel;
									reportLabel += "></a>";
									nameCell.HtmlText = reportLabel;
								}
							}
							else
								foundImbFlag = true;

							currentCell = currentRow.AddCell();
							// Periodic solutions show the inventory value and add each shown value
							// into totalInvChg. A bad value, or a zero factor on a differing
							// basis, sets foundInvFlag instead, and a stream with no entry changes
							// nothing. Non-periodic solutions show the balance value times 1000
							// when the stream was found and dispFlag is false.
							if (isPeriodic)
							{
								
								if (inventoryChgMultiHash.ContainsKey(key))
								{
									doubleVal = (DoubleValue)inventoryChgMultiHash[key];
									if (!doubleVal.BadValue)
									{
										if (doubleVal.VWBasisID == streamInfo.VWBasisID)
										{
											val1 = doubleVal.Val*1000;
											totalInvChg+= val1;
											if (iterateCols == false)
											{
												currentCell.Text = val1.ToString("N", nfi);
											}
											else
											{
												currentCell.Value=val1;
												currentCell.DecimalPoint=3;
											}
										}
										else
										{
											if (streamVTW != 0)
											{
												
												if ((streamInfo.VWBasisID == 1))
													val1 = (doubleVal.Val*1000)/streamVTW;
												else
													val1 = (doubleVal.Val*1000)*streamVTW;
												totalInvChg+= val1;
												if (iterateCols == false)
												{
													currentCell.Text = val1.ToString("N", nfi);
												}
												else
												{
													currentCell.Value=val1;
													currentCell.DecimalPoint=3;
												}
											}
											else
												foundInvFlag = true;
										}
									}
									else
									{
										foundInvFlag = true;
									}
								}
							}
							else
							{
								// & evaluates both bool operands; for bools the result equals that
								// of &&.
								if ((!dispFlag)&(foundFlag))
								{
									val1 = matBalValue*1000;
									if (iterateCols == false)
									{
										currentCell.Text = val1.ToString("N", nfi);
									}
									else
									{
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
								}
							}

							currentCell = currentRow.AddCell();
							// cargoDispFlag marks the Incr Value cell with ** and adds a note,
							// whether or not a value is printed.
							if (cargoDispFlag)
							{
								currentCell.FlagText = "**";
								currentTable.AddNote("**", "Denotes Marginal Value Calculated Based on Volume");
							}
							// The Incr Value is shown unscaled, with three decimals in text
							// through nfi2, and only when the stream was found and outOfBalFlag is
							// false.
							if ((!outOfBalFlag)&(foundFlag))
							{
								if (iterateCols == false)
								{
									currentCell.Text = matBalCargoVal.ToString("F", nfi2);
								}
								else
								{
									currentCell.Value=matBalCargoVal;
									currentCell.DecimalPoint=3;
								}
							}									
						}// for streamInd

						if (iterateCols == false)
						{
							// Totals rows are built only for text tables. The imbalance row needs
							// a nonzero sum and no stream with dispFlag set. After the label, five
							// empty cells, or six with Transfers, put the total under the Inv Chg
							// or Balance column. Example: balances 0.004 and -0.001 give -4 + 1 =
							// -3.
							if ((!foundImbFlag) && (totalImbalance != 0))
							{
								currentRow = currentTable.AddRow();
								currentRow.Bold = true;
								currentRow.AddCell();
								currentRow.AddCell(GetResourceString("Total Imbalance"),CellAlignment.AlignLeft);
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								if (isMultiPlant)
									currentRow.AddCell();
								currentCell = currentRow.AddCell();
								if (iterateCols == false)
								{
									currentCell.Text = totalImbalance.ToString("N", nfi);
								}
								else
								{
									currentCell.Value=totalImbalance;
									currentCell.DecimalPoint=3;
								}
								currentRow.AddCell();
							}
							// The inventory total row appears for periodic solutions whenever no
							// stream set foundInvFlag, even when the sum is zero.
							if ((isPeriodic)&(!foundInvFlag))
							{
								currentRow = currentTable.AddRow();
								currentRow.Bold = true;
								currentRow.AddCell();
								currentRow.AddCell(GetResourceString("Total Inv Change"),CellAlignment.AlignLeft);
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								currentRow.AddCell();
								if (isMultiPlant)
									currentRow.AddCell();
								currentCell = currentRow.AddCell();
								if (iterateCols == false)
								{
									currentCell.Text = totalInvChg.ToString("N", nfi);
								}
								else
								{
									currentCell.Value=totalInvChg;
									currentCell.DecimalPoint=3;
								}
								currentRow.AddCell();
							}
						}
						
					}//if streamInfoVec != null
				}// for periodInd

				return returnVal;
			}
		}

		public TableDataList GetDownStreamDispositionSummarySheets(IPimsTableReport pimsReport, int modelID)
		{
			// Sheet version of the summary, using the same per-row lookups and conversions as the
			// text builder but storing numeric cell values. It has a column header only in the
			// first period's table, period label rows for periodic solutions, and no flags, notes,
			// anchors or totals rows. The resource lookup option is switched to
			// UPPERCASE_CONVERTER while labels are fetched.
			lock(this)
			{
				StringLookupOptionType oldLUOption = this.resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				// Declare localized variables
				int periodID;
				bool isPeriodic = solutionInfo.IsPeriodic(this.solutionID);
				bool isMultiPlant = ((this.solutionInfo.GetModelType(solutionID)==ModelType.MultiPlant)
					|| (this.solutionInfo.GetModelType(this.solutionID)==ModelType.MultiPeriodPlant));  
				ProcessSubmodelDataSrc subModelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				MaterialBalanceDataSrc mtlBalDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[1];
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				MaterialPurchaseSaleDataSrc psDataSrc = (MaterialPurchaseSaleDataSrc)dataSrcRefList[3];
				SpecificationBlendDataSrc blendDataSrc = (SpecificationBlendDataSrc)dataSrcRefList[4];
				TransferDataSrc transferDataSrc = (TransferDataSrc)dataSrcRefList[5];
				InventoryDataSrc invDataSrc = (InventoryDataSrc)dataSrcRefList[6];

				ArrayList streamInfoVec = null; 

				MultiIntHashtable matlPurSaleOutMultiHash = null;
				MultiIntHashtable matlPurSaleInMultiHash = null;
				MultiIntHashtable blendOutMultiHash = null;
				MultiIntHashtable transferInMultiHash = null;
				MultiIntHashtable inventoryChgMultiHash = null;
				MultipleIntegerKey key;
				DoubleValue doubleVal;
				double val1;
				int baseProdID = solutionInfo.GetVWBasisID(this.solutionID, modelID);
				int matBalTypeID = 1;
				int matBalInd = 0;
				double matBalValue = 0;
				double mainMatBalVal = 0;
				double matBalCargoVal = 0;
				bool foundFlag = false;
				bool isMainStreamOB = false;
				bool dispFlag = false;
				bool cargoDispFlag = false;
				bool outOfBalFlag = false;
				MultiIntHashtable statusMultiHash = null;
				MultiIntHashtable periodIntHash = null;
				ArrayList periodList = null;
				ArrayList blendStreamList = null;
				Hashtable streamNames = null;
				bool found = subModelDataSrc.GetStreamDispositionInfo(modelID, ref statusMultiHash, ref periodList, ref blendStreamList, ref streamNames, ref periodIntHash);
				
				psDataSrc.GetPurchaseDispositionValues(modelID, ref matlPurSaleOutMultiHash);
				psDataSrc.GetSaleDispositionValues(modelID, ref matlPurSaleInMultiHash);
				blendDataSrc.GetBlendingDispositionInfo(modelID, ref blendOutMultiHash);
					
				if (isMultiPlant)
					transferDataSrc.GetTransferDispositionValues(modelID, ref transferInMultiHash);
				
				if (isPeriodic)
					invDataSrc.GetInventoryDispositionInfo(modelID, ref inventoryChgMultiHash);
			
				string reportTitle;
				TableData currentTable;
				TableDataList returnVal = new TableDataList();
				
				// Create the report title.
				reportTitle = GetResourceString("Stream Disposition Summary");
				// Begin the outer loop and run it for each periodID
				for (int periodInd=0;periodInd<periodIDs.Length;periodInd++)
				{
					periodID=periodIDs[periodInd];										
					// As in the text builder, a period with no material-balance stream list
					// produces no table.
					mtlBalDataSrc.GetMaterialBalanceStreamList(modelID, periodID, ref streamInfoVec);
					if (streamInfoVec == null)
						continue;
					
						FixPositionColumnSpec[] colSpecs;
						int sizeOfFour = 4;
						if (isMultiPlant)
						{
							sizeOfFour = sizeOfFour + 1;
						}					
						sizeOfFour = sizeOfFour + 2;
						colSpecs = new FixPositionColumnSpec[3 + sizeOfFour];
						colSpecs[0] = new FixPositionColumnSpec(2, 4); 
						colSpecs[1] = new FixPositionColumnSpec(7, 21); 
						colSpecs[2] = new FixPositionColumnSpec(29, 10);
						int colInd = 40;
						for (int i=0;i<sizeOfFour;i++)
						{
							colSpecs[3+i] = new FixPositionColumnSpec(colInd, 11);
							colInd += 12; 
						}
                    				
						currentTable = pimsReport.CreateTableData(colSpecs);
						returnVal.AddExistedTable(currentTable);
						
						// The header row appears only in the first table. Later tables start with
						// their period label row, or straight with stream rows when the solution
						// is not periodic.
						if (periodInd==0)
						{
							TableRow currentRow = currentTable.AddRow();
							currentRow.AsHead = true;
							currentRow.AddCell(GetResourceString("Process Stream"),CellAlignment.AlignLeft);
							currentRow.AddCell();
							currentRow.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft, 1 ,true);
							currentRow.AddCell(GetResourceString("Purchases"), CellAlignment.AlignRight);
							currentRow.AddCell(GetResourceString("Submodels"), CellAlignment.AlignRight);
							currentRow.AddCell(GetResourceString("Blending"), CellAlignment.AlignRight);
							currentRow.AddCell(GetResourceString("Sales"), CellAlignment.AlignRight);			
							if (isMultiPlant)
								currentRow.AddCell(GetResourceString("Transfers"), CellAlignment.AlignRight);
							if (isPeriodic)
								currentRow.AddCell(GetResourceString("Inv Chg"), CellAlignment.AlignRight);
							else
								currentRow.AddCell(GetResourceString("Balance"), CellAlignment.AlignRight);
						
							currentRow.AddCell(GetResourceString("Incr Value"), CellAlignment.AlignRight);
						}
						// The first periodic table gets a blank spacer after the header. Every
						// periodic table then gets its label row and a blank row before the stream
						// rows.
						if (isPeriodic)
						{
							if (periodInd==0)
							{
								currentTable.AddRow();
							}
							reportTitle = GetResourceString("Period")+"      ";
							reportTitle+= solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
							TableRow currentRow= currentTable.AddRow();
							currentRow.AddCell(reportTitle, CellAlignment.AlignLeft);							
							currentTable.AddRow();
						}

						double totalInvChg = 0F;
						
						for (int i=0; i< streamInfoVec.Count;i++)
						{
							
							StreamIdentity streamInfo = (StreamIdentity)streamInfoVec[i];
							double streamVTW = uomInfo.GetVTW(modelID,periodID,streamInfo.ID);
							TableRow currentRow= currentTable.AddRow();
							TableCell nameCell = currentRow.AddCell(streamInfo.Name, CellAlignment.AlignLeft, 1 ,true);
							currentRow.AddCell(streamInfo.Description, CellAlignment.AlignLeft, 1 ,true);							  
							// reportTitle is reused for the unit label, so it no longer holds the
							// section title here.
							reportTitle = uomInfo.GetUOM(modelID,streamInfo.ID,streamInfo.VWBasisID);
							currentRow.AddCell(reportTitle, CellAlignment.AlignLeft, 1 ,true);
							TableCell currentCell = currentRow.AddCell();

							key = new MultipleIntegerKey(2);
							key.SetValue(0, periodID);
							key.SetValue(1, streamInfo.ID);
							// Purchases are negated and converted as in the text summary. For
							// example, Val 1.2 with factor 0.75 on a basis-1 stream whose value is
							// on another basis stores -1600.
							if (matlPurSaleOutMultiHash.ContainsKey(key))
							{
								
								doubleVal = (DoubleValue)matlPurSaleOutMultiHash[key];
								if (!doubleVal.BadValue)
								{
									if (doubleVal.VWBasisID == streamInfo.VWBasisID)
									{
										val1 = -doubleVal.Val*1000;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = -doubleVal.Val*1000/streamVTW;
										else
											val1 = -(doubleVal.Val*1000)*streamVTW;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
								}
							}

							currentCell = currentRow.AddCell();
							if (periodIntHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)periodIntHash[key];
								if (!doubleVal.BadValue)
								{
									
									if (baseProdID == streamInfo.VWBasisID)
									{
										val1 = doubleVal.Val*1000;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000);
										else
											val1 = (doubleVal.Val*1000)/streamVTW;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
								}
							}
							currentCell = currentRow.AddCell();
							if (blendOutMultiHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)blendOutMultiHash[key];
								if (!doubleVal.BadValue)
								{
									
									if ((1 == streamInfo.VWBasisID))
									{
										val1 = doubleVal.Val*1000;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000)/streamVTW;
										else
											val1 = (doubleVal.Val*1000)*streamVTW;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
								}
							}
							currentCell = currentRow.AddCell();
							if (matlPurSaleInMultiHash.ContainsKey(key))
							{
								doubleVal = (DoubleValue)matlPurSaleInMultiHash[key];
								if (!doubleVal.BadValue)
								{
									if (doubleVal.VWBasisID == streamInfo.VWBasisID)
									{
										val1 = doubleVal.Val*1000;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
									else if (streamVTW != 0)
									{
										if ((streamInfo.VWBasisID == 1))
											val1 = (doubleVal.Val*1000)/streamVTW;
										else
											val1 = (doubleVal.Val*1000)*streamVTW;
										currentCell.Value=val1;
										currentCell.DecimalPoint=3;
									}
								}
							}
							if (isMultiPlant)
							{
								currentCell = currentRow.AddCell();
								if (transferInMultiHash.ContainsKey(key))
								{
									doubleVal = (DoubleValue)transferInMultiHash[key];
									if (!doubleVal.BadValue)
									{
										if (doubleVal.VWBasisID == streamInfo.VWBasisID)
										{
											val1 = doubleVal.Val*1000;
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
										else if (streamVTW != 0)
										{
											if ((streamInfo.VWBasisID == 1))
												val1 = (doubleVal.Val*1000)/streamVTW;
											else
												val1 = (doubleVal.Val*1000)*streamVTW;
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
									}
								}
							}

							// Uses the same argument order as the text summary, so dispFlag,
							// foundFlag, outOfBalFlag and matBalCargoVal play the same roles here.
							foundFlag = mtlBalDataSrc.GetMaterialBalanceData(periodID, modelID, streamInfo.ID, 
								ref matBalValue, ref dispFlag, ref mainMatBalVal, 
								ref isMainStreamOB, ref matBalTypeID, ref matBalCargoVal, 
								ref outOfBalFlag, ref matBalInd, ref cargoDispFlag);
							currentCell = currentRow.AddCell();
							// A bad inventory value or a zero factor on a differing basis simply
							// leaves the cell empty; no flag or totals row follows.
							if (isPeriodic)
							{
								
								if (inventoryChgMultiHash.ContainsKey(key))
								{
									doubleVal = (DoubleValue)inventoryChgMultiHash[key];
									if (!doubleVal.BadValue)
									{
										if (doubleVal.VWBasisID == streamInfo.VWBasisID)
										{
											val1 = doubleVal.Val*1000;
											totalInvChg+= val1;
											currentCell.Value=val1;
											currentCell.DecimalPoint=3;
										}
										else
										{
											if (streamVTW != 0)
											{
												
												if ((streamInfo.VWBasisID == 1))
													val1 = (doubleVal.Val*1000)/streamVTW;
												else
													val1 = (doubleVal.Val*1000)*streamVTW;
												totalInvChg+= val1;
												currentCell.Value=val1;
												currentCell.DecimalPoint=3;
											}
										}
									}
								}
							}
							else
							{
								if ((!dispFlag)&(foundFlag))
								{
									val1 = matBalValue*1000;
									currentCell.Value=val1;
									currentCell.DecimalPoint=3;
								}
							}

							currentCell = currentRow.AddCell();
							// The Incr Value is stored unscaled with DecimalPoint 3, only when the
							// stream was found and is not out of balance.
							if ((!outOfBalFlag)&(foundFlag))
							{
								currentCell.Value=matBalCargoVal;
								currentCell.DecimalPoint=3;
							}									
						}// for streamInd
					
				}// for periodInd

				// Puts back the lookup option saved on entry before the tables are returned.
				this.resManager.LookupOption = oldLUOption;
				return returnVal;
			}
		}
	}
}
