/*
 * Builds fixed-position group purchase and group sale report tables, and sums purchase and sale
 * activity by period and stream. The two sheet builders filter a node's group rows, fetch each
 * group's member rows per period with DoNodeFiltering, and write member rows followed by a bold
 * group row. The across form puts each period in its own column; the down form uses only the first
 * period and shows activity, cost, limits and marginal value. Both switch resManager to upper-case
 * lookup while they build and restore it before returning. The disposition methods fill a map
 * keyed by period and stream. Every method that touches the data sources locks on the instance.
 */
using System;
using System.Collections;
using System.Data;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Returns a list with one table: three leading columns, then one column per entry of
		/// periodIDs, then a trailing column. For each group, a row per member precedes the group's
		/// bold subtotal row. acrossReportType picks the figure shown. Rate shows activity per day.
		/// PeriodTotal shows activity times period days. DollarRate and DollarTotal show activity
		/// times cost in the same two forms. forSale switches both the source tables and the title.
		/// </summary>
		protected TableDataList GetAcrossGrpPurchaseSheets(IPimsTableReport pimsReport, 
			int nodeID, AcrossReportType acrossReportType, bool forSale, bool forGlobal)
		{
			// The lock keeps two builds from overlapping. Each build changes the shared
			// resManager.LookupOption and reads instance fields such as periodIDs.
			lock( this )
			{
				StringLookupOptionType previousLookupOption = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				int workingModelID;
				// A node that is not a model takes its settings from the solution's global model.
				if ( !solutionInfo.IsModelID( solutionID, nodeID ))
					workingModelID = solutionInfo.GetGlobalModelID( solutionID );
				else
					workingModelID = nodeID;
				// When this setting is 1, a member row is deleted after it is built if its
				// day-weighted total is zero.
				int zeroPSSectionOn = solutionInfo.GetIntegerSetting( solutionID, caseID, 
					workingModelID, "ZeroPSSectionOn" );
	
				string moneyUnits = solutionInfo.GetTextSetting( solutionID, caseID, workingModelID, "MONEY" );
				string timeUnits = solutionInfo.GetTextSetting( solutionID, caseID, 
					workingModelID, "TIME" );

				int decimalPoints = 4;
				int periodNum = solutionInfo.PeriodNumber( solutionID, caseID );
				string[] caption = new string[periodNum+2];
				CellAlignment[] align = new CellAlignment[periodNum+2];
				string title = "";
				TableData tableData;
				TableRow row;
				TableCell lastCell;

				TableDataList tabList = new TableDataList();

				// Column widths are fixed. With three periods, the period columns start at 54, 66
				// and 78, and the trailing column starts at 90. Each is 11 characters wide.
				FixPositionColumnSpec[] fixPositions = new FixPositionColumnSpec[4+periodNum];
				fixPositions[0] = new FixPositionColumnSpec( 1, 4 );	//period
				fixPositions[1] = new FixPositionColumnSpec( 6, 36 );	//product name
				fixPositions[2] = new FixPositionColumnSpec( 43, 10 );	//product description
				
				int periodStartCol = 54;
				for (int i=0; i < periodNum; i++)
					fixPositions[3+i] = new FixPositionColumnSpec( periodStartCol + i*12, 11 );

				fixPositions[3+periodNum] = new FixPositionColumnSpec( periodStartCol + periodNum*12, 11 );

				tableData = pimsReport.CreateTableData( fixPositions );
				tabList.AddExistedTable( tableData );

				// forGlobal changes the title only for purchase Rate and PeriodTotal sheets. Sale
				// titles ignore it.
				if ( !forSale )
				{
					if ( acrossReportType == AcrossReportType.Rate )
						if ( forGlobal == true )
							title = GetResourceString("Global Group Purchases");
						else
							title = GetResourceString("Group Purchases") + " -- " + GetResourceString("Units") + "/" + timeUnits;
					else if ( acrossReportType == AcrossReportType.PeriodTotal )
						if ( forGlobal == true )
							title = GetResourceString("Global Group Purchases");
						else
							title = GetResourceString("Group Purchases") + " -- " + GetResourceString("Period Totals");
					else if ( acrossReportType == AcrossReportType.DollarRate )
						title = GetResourceString("Group Purchases") + " -- " + 
							moneyUnits + "/" + timeUnits;
					else if ( acrossReportType == AcrossReportType.DollarTotal )
						title = GetResourceString("Group Purchases") + " -- " + GetResourceString("Totals");
				}
				else
				{
					if ( acrossReportType == AcrossReportType.Rate )
						title = GetResourceString("Group Sales") + " -- " + GetResourceString("Units") + "/" + timeUnits;
					else if ( acrossReportType == AcrossReportType.PeriodTotal )
						title = GetResourceString("Group Sales") + " -- " + GetResourceString("Period Totals");
					else if ( acrossReportType == AcrossReportType.DollarRate )
						title = GetResourceString("Group Sales") + " -- " + moneyUnits + "/" + timeUnits;
					else if ( acrossReportType == AcrossReportType.DollarTotal )
						title = GetResourceString("Group Sales") + " -- " + GetResourceString("Totals");
				}

				caption[0] = title;
				caption[1] = "";

				align[0] = CellAlignment.AlignLeft;
				align[1] = CellAlignment.AlignLeft;

				int columnOffset = 2;

				row = tableData.AddRow();
				row.AsHead = true;
				row.AddHeads( caption, align, true );

				// periodDays turns a per-day value into a period total. It is also the weight for
				// each member's zero-row test.
				double totalPeriodDays = 0d;
				double[] periodDays = new double[periodNum];
				for (int i = 0; i < periodNum; i++)
				{
					periodDays[i] = solutionInfo.PeriodDays( solutionID, caseID, i );
					totalPeriodDays += periodDays[i];
				}

				row = tableData.AddRow();
				lastCell = CaseComparison.Util.StdUnderlineCell( row );

				UnitOfMeasureInfo unitInfo = (UnitOfMeasureInfo)dataSrcRefList[1];
				StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];

				DataRow[] purchaseDataRows; 
				string groupMemberTable;
				if ( !forSale )
				{
					purchaseDataRows = DoNodeFiltering("PrGroupPurchase", nodeID, null );
					groupMemberTable = "PrGroupMemberPurch"; 
				}
				else
				{
					purchaseDataRows = DoNodeFiltering("PrGroupSale", nodeID, null );
					groupMemberTable = "PrGroupMemberSale"; 
				}

				// groupedData maps group ID to (period ID to group row). groupMemberData maps
				// group ID to (stream ID to (period ID to member row)). groupMemberSortedKey and
				// groupIDList keep members and groups in the order they were first seen, which is
				// the order they are printed.
				Hashtable groupedData = new Hashtable(100);
				Hashtable groupMemberData = new Hashtable(100);
				Hashtable groupMemberSortedKey = new Hashtable(100);
				Hashtable groupMemberActDispMap = new Hashtable(100);
				ArrayList groupIDList = new ArrayList(100);

				foreach ( DataRow purchaseDataRow in purchaseDataRows )
				{
					// A group row is used only if it has a period (column 2), a group ID (column
					// 4) and a group name (column 9). The name and description come from the
					// group's first usable row.
					if ( !purchaseDataRow.IsNull(2) && !purchaseDataRow.IsNull(4) &&
						!purchaseDataRow.IsNull(9))
					{
						int periodID = (int) purchaseDataRow[2];
						int groupID = (int) purchaseDataRow[4];
						
						Hashtable singleGroupedData;
						if ( !groupedData.ContainsKey( groupID ))
						{
							singleGroupedData = new Hashtable(50);
							groupedData.Add( groupID, singleGroupedData );
							StreamIdentity streamInfo = new StreamIdentity();
							streamInfo.ID = groupID; 
							streamInfo.Name = (string) purchaseDataRow[9];
							if ( !purchaseDataRow.IsNull(8))
								streamInfo.Description = (string) purchaseDataRow[8];
							groupIDList.Add( streamInfo );
						}
						else
							singleGroupedData = (Hashtable) groupedData[groupID];

						// If two rows share a group and period, the first one wins and the rest
						// are ignored.
						if ( !singleGroupedData.ContainsKey(periodID))
							singleGroupedData.Add( periodID, purchaseDataRow);

						ArrayList sortedKey;
						Hashtable actDispMap;
						if ( !groupMemberData.ContainsKey( groupID ))
						{
							sortedKey = new ArrayList(100);
							groupMemberSortedKey.Add( groupID, sortedKey );
							actDispMap = new Hashtable(100);
							groupMemberData.Add( groupID, actDispMap );
						}
						else
						{
							sortedKey = (ArrayList) groupMemberSortedKey[groupID];
							actDispMap = (Hashtable) groupMemberData[groupID];
						}

						// Member rows are fetched once for each usable group row, filtered to that
						// group and that period.
						DataRow[] groupMemberDataRows = 
							DoNodeFiltering(groupMemberTable, nodeID, "GroupID=" + groupID + " AND GroupPeriodID=" + periodID );

						foreach( DataRow row3 in groupMemberDataRows )
						{
							// A member row needs a stream ID (column 4) and a name (column 11).
							// Its period key is the group row's period, not a column of the member
							// row.
							if ( !row3.IsNull(4) && !row3.IsNull(11) )
							{
								int streamStableID = (int) row3[4];
								Hashtable singleMemberActDispMap;
								if ( !actDispMap.ContainsKey(streamStableID))
								{
									singleMemberActDispMap = new Hashtable(50);
									actDispMap.Add( streamStableID, singleMemberActDispMap );
									StreamIdentity streamIdInfo = new StreamIdentity();
									streamIdInfo.ID = streamStableID;
									streamIdInfo.Name = (string) row3[11];
									if ( !row3.IsNull(12))
										streamIdInfo.Description = (string) row3[12];
									if ( !row3.IsNull(6))
										streamIdInfo.VWBasisID = (short) row3[6];
									sortedKey.Add( streamIdInfo );
								}
								else
									singleMemberActDispMap = (Hashtable) actDispMap[streamStableID];

								if ( !singleMemberActDispMap.ContainsKey(periodID))
									singleMemberActDispMap.Add( periodID, row3 );
							}
						}
					}
				}

				// groupPeriodVal gathers the current group's member values for each period column.
				// It is written into the group's row and then reset to zero at the end of that
				// group.
				double[] groupPeriodVal = new double[periodNum];
				for (int j=0; j < periodNum; j++)
					groupPeriodVal[j] = 0d;

				for (int i=0; i < groupIDList.Count; i++ )
				{
					StreamIdentity groupIdRec = (StreamIdentity) groupIDList[i];
					if ( groupedData.ContainsKey( groupIdRec.ID ))
					{
						Hashtable groupDataMap = (Hashtable) groupedData[ groupIdRec.ID ];
						// Every group after the first is preceded by a blank separator row. With
						// three periods, its one cell spans 2 + 1 + 3 = 6 columns.
						if ( i > 0 )
						{
							row = tableData.AddRow();
							lastCell = row.AddCell();
							lastCell.Span = columnOffset + 1 + periodNum;
						}

						double groupTotalVal;
						if ( groupMemberData.ContainsKey( groupIdRec.ID ))
						{
							ArrayList sortedKey = (ArrayList) groupMemberSortedKey[ groupIdRec.ID ];
							Hashtable actDispMap = (Hashtable) groupMemberData[ groupIdRec.ID ];

							foreach ( StreamIdentity singleMemberRec in sortedKey )
							{
								row = tableData.AddRow();
								lastCell = row.AddCell();
								lastCell.Align = CellAlignment.AlignLeft;
								lastCell.Bold = true;
								lastCell.Text = singleMemberRec.Name;
								lastCell = row.AddCell();
								lastCell.Align = CellAlignment.AlignLeft;
								lastCell.Bold = true;
								lastCell.Text = singleMemberRec.Description;
								lastCell = row.AddCell();
								lastCell.Align = CellAlignment.AlignLeft;
								lastCell.Bold = true;
								lastCell.Text = "";

								// A member is added to sortedKey only when its map is created, so
								// this lookup always finds an entry.
								Hashtable singleMemberActDispMap = (Hashtable) actDispMap[singleMemberRec.ID ];
								bool recordSubtotals = true;
								double singleMemberTotal = 0d;
								for (int j=0; j < periodNum; j++)
								{
									lastCell = row.AddCell();
									lastCell.Align = CellAlignment.AlignRight;
									// Column j maps to period periodIDs[j]. If the member has no
									// row for that period, the cell is still added so later
									// columns stay aligned, but it stays empty.
									int periodID = periodIDs[j];

									if ( !singleMemberActDispMap.ContainsKey( periodID ))
										continue;
		
									DataRow sourceRow = (DataRow) singleMemberActDispMap[periodID];
									// Dollar figures are activity (column 5) times cost (column
									// 7). Example: activity 10 and cost 2.5 give 25, and
									// DollarTotal over 30 days shows 750. If cost is null, 0 is
									// added to the group sum and the cell stays empty.
									double sourceCost = 0d;
									if ( !sourceRow.IsNull(7))
										sourceCost = (double) sourceRow[7];

									if ( !sourceRow.IsNull(5))
									{
										double val;
										if ( acrossReportType == AcrossReportType.Rate || 
											acrossReportType == AcrossReportType.PeriodTotal )
											val = (double) sourceRow[5];
										else
											val = (double) sourceRow[5] * sourceCost;

										if ( recordSubtotals == true )
											groupPeriodVal[j] += val;

										if ( acrossReportType == AcrossReportType.Rate || 
											acrossReportType == AcrossReportType.DollarRate )
										{
											if (  acrossReportType == AcrossReportType.Rate ||
												(!sourceRow.IsNull(7) && acrossReportType == AcrossReportType.DollarRate  ))
											{
												lastCell.DecimalPoint = decimalPoints;
												lastCell.Value = val;
											}
										}
										else if ( acrossReportType == AcrossReportType.PeriodTotal ||
											acrossReportType == AcrossReportType.DollarTotal )
										{
											if ( acrossReportType == AcrossReportType.PeriodTotal ||
												(!sourceRow.IsNull(7)  && acrossReportType == AcrossReportType.DollarTotal ))
											{
												lastCell.DecimalPoint = decimalPoints;
												lastCell.Value = val * (double) periodDays[j];
											}
										}

										// On Rate and PeriodTotal sheets, a value exactly equal to
										// column 8 is flagged ">" and one equal to column 9 is
										// flagged "<". Each flag also adds a note. If the value
										// equals both, the "<" flag replaces ">".
										if ( acrossReportType == AcrossReportType.Rate || 
											acrossReportType == AcrossReportType.PeriodTotal )
										{
											if ( !sourceRow.IsNull(8) && val == (double) sourceRow[8] )
											{
												lastCell.FlagText = ">";
												tableData.AddNote( ">", "IDS_AT_LOWER_LIMIT" );
											}
											if ( !sourceRow.IsNull(9) && val == (double) sourceRow[9] )
											{
												lastCell.FlagText = "<";
												tableData.AddNote( "<", "IDS_AT_UPPER_LIMIT" );
											}
										}

										// Periods with zero or negative days add nothing to the
										// member total. That total is used only for the
										// ZeroPSSectionOn check below.
										if ( periodDays[j] > 0 )
											singleMemberTotal += val * (double) periodDays[j];
									}
								}//foreach periodID

								// The trailing column's cell is added but left without a value.
								lastCell = row.AddCell();
								lastCell.Align = CellAlignment.AlignRight;
								// This removes the member row just built, which is the table's
								// last row.
								if ( zeroPSSectionOn == 1 && singleMemberTotal == 0d)
									tableData.RemoveRow(tableData.Count - 1);

							}//foreach group member

						}
						
						//Write the group subtotal
						row = tableData.AddRow();
						row.Bold = true;
						lastCell = row.AddCell();
						lastCell.Align = CellAlignment.AlignLeft;
						lastCell.Text = groupIdRec.Name;
						lastCell = row.AddCell();
						lastCell.Align = CellAlignment.AlignLeft;
						lastCell.Text = groupIdRec.Description;

						// Every report type adds a third leading cell on the subtotal row.
						if ( acrossReportType == AcrossReportType.Rate || 
							acrossReportType == AcrossReportType.PeriodTotal ||
							acrossReportType == AcrossReportType.DollarRate ||
							acrossReportType == AcrossReportType.DollarTotal )
						{
							lastCell = row.AddCell( );
						}

						// Each period cell of the group row shows the sum of its members' values,
						// never the group row's own activity. On total sheets the sum is
						// multiplied by the period days.
						groupTotalVal = 0d;
						for (int j=0; j < periodNum; j++)
						{
							int periodID = periodIDs[j];
							// A period with no group row adds an empty cell, and its sum is not
							// cleared here.
							if ( !groupDataMap.ContainsKey(periodID ))
							{
								lastCell = row.AddCell();
								continue;
							}

							// A group row keeps its limits in columns 5 and 6, not 8 and 9 as
							// member rows do. The summed member value is compared to these for
							// exact equality.
							DataRow subTotalRow = (DataRow) groupDataMap[periodID];
							lastCell = row.AddCell();
							lastCell.Align = CellAlignment.AlignRight;
							if ( acrossReportType == AcrossReportType.Rate || 
								acrossReportType == AcrossReportType.DollarRate )
							{
								lastCell.DecimalPoint = decimalPoints;
								lastCell.Value = groupPeriodVal[j];
							}
							else if ( acrossReportType == AcrossReportType.PeriodTotal ||
								acrossReportType == AcrossReportType.DollarTotal )
							{
								lastCell.DecimalPoint = decimalPoints;
								lastCell.Value = groupPeriodVal[j] * (double) periodDays[j];
							}
							
							if ( acrossReportType == AcrossReportType.Rate || 
								acrossReportType == AcrossReportType.PeriodTotal )
							{
								if ( !subTotalRow.IsNull(5) && ( groupPeriodVal[j] == (double) subTotalRow[5] ))
								{
									lastCell.FlagText = ">";
									tableData.AddNote( ">", "IDS_AT_LOWER_LIMIT" );
								}
								if ( !subTotalRow.IsNull(6) && ( groupPeriodVal[j] == (double) subTotalRow[6] ))
								{
									lastCell.FlagText = "<";
									tableData.AddNote( "<", "IDS_AT_UPPER_LIMIT" );
								}
							}
		
							if ( periodDays[j] > 0 )
								groupTotalVal += groupPeriodVal[j] * (double) periodDays[j];

							// This reset runs only for periods the group has a row for.
							groupPeriodVal[j] = 0d;
						}

					}//if groupedData has key
				}//foreach group

				// The lookup option is restored before the empty-table check, so both return paths
				// leave it as it was on entry.
				resManager.LookupOption = previousLookupOption;

				// A first table with only its header and underline rows has no data, so an empty
				// list is returned instead.
				if ( tabList.GetTable(0).Count == 2 )
					tabList.Clear();

				return tabList;
			}
		}

		/// <summary>
		/// Down form of GetAcrossGrpPurchaseSheets, for a single-period solution. For the first
		/// period each group lists its members with activity, cost, limits and marginal value, as
		/// the down purchase sheet does, then a bold group row with the summed member activity and
		/// the group's own limits and marginal value.
		/// </summary>
		protected TableDataList GetDownGrpPurchaseSheets(IPimsTableReport pimsReport, int nodeID, bool forGlobal)
		{
			// Locks for the same reason as the across sheet.
			lock( this )
			{
				StringLookupOptionType previousLookupOption = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				int workingModelID = solutionInfo.IsModelID( solutionID, nodeID ) ? nodeID :
					solutionInfo.GetGlobalModelID( solutionID );
				int zeroPSSectionOn = solutionInfo.GetIntegerSetting( solutionID, caseID,
					workingModelID, "ZeroPSSectionOn" );
				// MSCALE scales only the members' cost column. Any value other than 1.0 also adds
				// the note at the end.
				double uomScaling = solutionInfo.GetDoubleSetting( solutionID, caseID, workingModelID, "MSCALE" );

				// Three leading columns as in the across sheet, then the five value columns of the
				// down purchase sheet.
				string[] caption = new string[]{
					GetResourceString( forGlobal ? "Global Group Purchases" : "Group Purchases" ), "", " ",
					GetResourceString("Activity"), GetResourceString("Cost"), GetResourceString("Min"),
					GetResourceString("Max"), GetResourceString("DJ")};
				CellAlignment[] align = new CellAlignment[]{ CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};

				// The eight columns share the across sheet's three leading positions. The value
				// columns start at 54, 66, 78, 90 and 102.
				FixPositionColumnSpec[] fixPositions = new FixPositionColumnSpec[caption.Length];
				fixPositions[0] = new FixPositionColumnSpec( 1, 4 );
				fixPositions[1] = new FixPositionColumnSpec( 6, 36 );
				fixPositions[2] = new FixPositionColumnSpec( 43, 10 );
				for (int i = 3; i < caption.Length; i++)
					fixPositions[i] = new FixPositionColumnSpec( 54 + (i - 3) * 12, 11 );

				TableDataList tabList = new TableDataList();
				TableData tableData = pimsReport.CreateTableData( fixPositions );
				tabList.AddExistedTable( tableData );

				TableRow row = tableData.AddRow();
				row.AsHead = true;
				row.AddHeads( caption, align, true );
				row = tableData.AddRow();
				CaseComparison.Util.StdUnderlineCell( row );

				// Only the first period is read. Groups are printed in the order DoNodeFiltering
				// returns them.
				int periodID = periodIDs[0];
				foreach ( DataRow groupRow in DoNodeFiltering("PrGroupPurchase", nodeID, "PeriodID=" + periodID ))
				{
					// Rows missing a group or a group name are skipped, as in the across sheet.
					if ( groupRow.IsNull(4) || groupRow.IsNull(9))
						continue;
					int groupID = (int) groupRow[4];

					// More than the two heading rows means an earlier group already wrote
					// something, so a separator spanning all eight columns is needed. If
					// ZeroPSSectionOn removed every member row, the group row still counts.
					if ( tableData.Count > 2 )
						tableData.AddRow().AddCell().Span = caption.Length;

					double groupActivity = 0d;
					foreach ( DataRow memberRow in DoNodeFiltering("PrGroupMemberPurch", nodeID,
						"GroupID=" + groupID + " AND GroupPeriodID=" + periodID ))
					{
						if ( memberRow.IsNull(4) || memberRow.IsNull(11))
							continue;
						// A member row holds name, description and a blank cell. Its value cells
						// are activity (5), cost (7), min (8), max (9) and marginal value (10).
						row = tableData.AddRow();
						row.AddCell( (string) memberRow[11], CellAlignment.AlignLeft, 1, true );
						row.AddCell( memberRow.IsNull(12) ? "" : (string) memberRow[12], CellAlignment.AlignLeft, 1, true );
						row.AddCell( "", CellAlignment.AlignLeft, 1, true );
						// The cost is scaled by MSCALE and, as on the down purchase sheet, shown
						// with the opposite sign to how it is stored.
						AddSheetValueCells( row, memberRow[5],
							memberRow.IsNull(7) ? null : (object) (-(double) memberRow[7] * uomScaling),
							memberRow[8], memberRow[9], memberRow[10] );

						// A null activity adds 0. A member whose row is removed for zero activity
						// still takes part in the group sum.
						double activity = memberRow.IsNull(5) ? 0d : (double) memberRow[5];
						groupActivity += activity;
						if ( zeroPSSectionOn == 1 && activity == 0d )
							tableData.RemoveRow( tableData.Count - 1 );
					}

					// In the group row, columns 5, 6 and 7 hold the group's limits and marginal value.
					row = tableData.AddRow();
					row.Bold = true;
					row.AddCell( (string) groupRow[9], CellAlignment.AlignLeft );
					row.AddCell( groupRow.IsNull(8) ? "" : (string) groupRow[8], CellAlignment.AlignLeft );
					row.AddCell();
					// The group row leaves the cost cell empty. It takes its limits and marginal
					// value from its own columns 5, 6 and 7.
					AddSheetValueCells( row, groupActivity, null, groupRow[5], groupRow[6], groupRow[7] );
				}

				// The "*" note explains the MSCALE scaling. Example: with MSCALE 0.001, a stored
				// cost of 2500 is shown as -2.5.
				if ( tableData.Count > 2 && uomScaling != 1.0 )
				{
					tableData.AddNote( "*", GetResourceString("Note:") + " " + resManager.GetString("IDS_MSCALE_FACTOR"));
					tableData.AddActiveFlag( "*" );
				}

				resManager.LookupOption = previousLookupOption;

				// Only the heading and underline rows means no group, so an empty list is returned.
				if ( tableData.Count == 2 )
					tabList.Clear();

				return tabList;
			}
		}

		/// <summary>
		/// Adds one right-aligned cell per value, with four decimals; a value that is not a double
		/// (null or DBNull) leaves its cell empty.
		/// </summary>
		private static void AddSheetValueCells( TableRow row, params object[] values )
		{
			foreach ( object value in values )
			{
				TableCell cell = row.AddCell();
				cell.Align = CellAlignment.AlignRight;
				// A boxed int, float or decimal also fails this test, so its cell would stay
				// empty, like null or DBNull.
				if ( value is double )
				{
					cell.DecimalPoint = 4;
					cell.Value = (double) value;
				}
			}
		}

		/// <summary>
		/// Replaces the caller's map with a new one. Each key is (period ID, stream ID) and each
		/// value is a DoubleValue holding summed PrPurchase activity. Rows without a period or
		/// stream are skipped. A null activity sets BadValue on that key and stops all later
		/// summing into it. Example: activities 3 and 4 give 7; if a third row is null, Val stays 7
		/// and BadValue is true. The method always returns true.
		/// </summary>
		internal bool GetPurchaseDispositionValues( int nodeID, ref MultiIntHashtable periodStreamValMap )
		{
			lock( this )
			{
				DataRow[] purchaseDataRows = DoNodeFiltering("PrPurchase", nodeID, null );
				AlternateStreamDataSrc altStrDataSrc = (AlternateStreamDataSrc) dataSrcRefList[4];

				int globalStableID = 0;
				periodStreamValMap = new MultiIntHashtable(2);
				foreach ( DataRow purchDataRow in purchaseDataRows )
				{
					if ( !purchDataRow.IsNull(2) && !purchDataRow.IsNull(4))
					{
						int periodID = (int) purchDataRow[2];
						int streamID = (int) purchDataRow[4];
						int vwBasisID;
						// A null VW basis defaults to 1. Each key keeps the basis from its first
						// row, even if later rows differ.
						if ( !purchDataRow.IsNull(6))
							vwBasisID = (short) purchDataRow[6];
						else
							vwBasisID = 1;

						MultipleIntegerKey multiKey = new MultipleIntegerKey(2);
						multiKey.SetValue(0, periodID );
						multiKey.SetValue(1, streamID );

						DoubleValue doubleVal;
						if (!periodStreamValMap.ContainsKey( multiKey ))
						{
							doubleVal = new DoubleValue();
							doubleVal.Val = 0d;
							doubleVal.VWBasisID = vwBasisID;
							periodStreamValMap.Add( multiKey, doubleVal );
						}
						else
							doubleVal = (DoubleValue) periodStreamValMap[multiKey];

						if ( !purchDataRow.IsNull(5) && !doubleVal.BadValue)
							doubleVal.Val += (double) purchDataRow[5];
						else
							doubleVal.BadValue = true;

						// If the stream has a local alternate, the same activity is also summed
						// under (period ID, global stable ID). globalStableID is declared outside
						// the loop and is read only when this call returns true.
						if ( altStrDataSrc.GetLocalAlternateStreamID( nodeID, streamID, ref globalStableID ))
						{
							multiKey = new MultipleIntegerKey(2);
							multiKey.SetValue(0, periodID );
							multiKey.SetValue(1, globalStableID );

							if (!periodStreamValMap.ContainsKey( multiKey ))
							{
								doubleVal = new DoubleValue();
								doubleVal.Val = 0d;
								doubleVal.VWBasisID = vwBasisID;
								periodStreamValMap.Add( multiKey, doubleVal );
							}
							else
								doubleVal = (DoubleValue) periodStreamValMap[multiKey];

							if ( !purchDataRow.IsNull(5) && !doubleVal.BadValue)
								doubleVal.Val += (double) purchDataRow[5];
							else
								doubleVal.BadValue = true;
						}
					}				
				}//foreach purchDatRow

				return true;
			}
		}

		/// <summary>
		/// Same as GetPurchaseDispositionValues, but it reads PrSale rows. Keys, BadValue handling,
		/// VW basis default and alternate-stream summing are identical.
		/// </summary>
		internal bool GetSaleDispositionValues( int nodeID, ref MultiIntHashtable periodStreamValMap )
		{
			lock( this )
			{
				DataRow[] saleDataRows = DoNodeFiltering("PrSale", nodeID, null );
				AlternateStreamDataSrc altStrDataSrc = (AlternateStreamDataSrc) dataSrcRefList[4];

				int globalStableID = 0;
				periodStreamValMap = new MultiIntHashtable(2);
				foreach ( DataRow saleDataRow in saleDataRows )
				{
					if ( !saleDataRow.IsNull(2) && !saleDataRow.IsNull(4))
					{
						int periodID = (int) saleDataRow[2];
						int streamID = (int) saleDataRow[4];
						int vwBasisID;
						if ( !saleDataRow.IsNull(6))
							vwBasisID = (short) saleDataRow[6];
						else
							vwBasisID = 1;

						MultipleIntegerKey multiKey = new MultipleIntegerKey(2);
						multiKey.SetValue(0, periodID );
						multiKey.SetValue(1, streamID );

						DoubleValue doubleVal;
						if (!periodStreamValMap.ContainsKey( multiKey ))
						{
							doubleVal = new DoubleValue();
							doubleVal.Val = 0d;
							doubleVal.VWBasisID = vwBasisID;
							periodStreamValMap.Add( multiKey, doubleVal );
						}
						else
							doubleVal = (DoubleValue) periodStreamValMap[multiKey];

						if ( !saleDataRow.IsNull(5) && !doubleVal.BadValue)
							doubleVal.Val += (double) saleDataRow[5];
						else
							doubleVal.BadValue = true;

						if ( altStrDataSrc.GetLocalAlternateStreamID( nodeID, streamID, ref globalStableID ))
						{
							multiKey = new MultipleIntegerKey(2);
							multiKey.SetValue(0, periodID );
							multiKey.SetValue(1, globalStableID );

							if (!periodStreamValMap.ContainsKey( multiKey ))
							{
								doubleVal = new DoubleValue();
								doubleVal.Val = 0d;
								doubleVal.VWBasisID = vwBasisID;
								periodStreamValMap.Add( multiKey, doubleVal );
							}
							else
								doubleVal = (DoubleValue) periodStreamValMap[multiKey];

							if ( !saleDataRow.IsNull(5) && !doubleVal.BadValue)
								doubleVal.Val += (double) saleDataRow[5];
							else
								doubleVal.BadValue = true;
						}
					}				
				}//foreach saleDataRow

				return true;
			}
		}

		/// <summary>
		/// The sheet builders cast index 1 of this array to UnitOfMeasureInfo and index 3 to
		/// StreamDataSrc, and the disposition methods cast index 4 to AlternateStreamDataSrc.
		/// </summary>
		public IPimsDataSource[] DataSrcRefList{ get{ return dataSrcRefList; } }
		/// <summary>
		/// Retrieve (from a row of "purchase data"), the values of the row cell (attribute)
		/// </summary>
		/// <param name="purchDataRow">the data row of purchase data</param>
		/// <param name="periodID">the value of the cell (attribute) in the data row</param>
		/// <param name="nodeID">the value of the cell (attribute) in the data row</param>
		/// <param name="streamID">the value of the cell (attribute) in the data row</param>
		/// <param name="activity">the value of the cell (attribute) in the data row</param>
		/// <param name="vwBasisID">the value of the cell (attribute) in the data row</param>
		/// <param name="cost">the value of the cell (attribute) in the data row</param>
		/// <param name="minVal">the value of the cell (attribute) in the data row</param>
		/// <param name="maxVal">the value of the cell (attribute) in the data row</param>
		/// <param name="marginalVal">the value of the cell (attribute) in the data row</param>
		/// <param name="reportGroup">the value of the cell (attribute) in the data row</param>
		/// <param name="reportTag">the value of the cell (attribute) in the data row</param>
		/// <param name="desc">the value of the cell (attribute) in the data row</param>
		/// <param name="liquidConv">the value of the cell (attribute) in the data row</param>
		public bool GetPurchaseRowData( DataRow purchDataRow, ref int periodID, ref int nodeID, ref int streamID,
			ref double activity, ref int vwBasisID, ref double cost, 
			ref double minVal, ref double maxVal, ref double marginalVal, 
			ref int reportGroup, ref string reportTag, ref string desc, 
			ref double liquidConv  )
		{
			// Returns false for a null row or one missing period, node or stream; in that case
			// every ref argument keeps its value.
			lock( this )
			{
				if ( purchDataRow == null )
					return false;
				if ( !purchDataRow.IsNull(2) && !purchDataRow.IsNull(3) && 
					!purchDataRow.IsNull(4) )
				{
					periodID = (int) purchDataRow[2];
					nodeID = (int) purchDataRow[3];
					streamID = (int) purchDataRow[4];
					// Null doubles become NaN, except liquidConv, which becomes 0. A null VW basis
					// becomes 1, a null report group becomes 0, and null strings stay null.
					// Columns 6 and 11 are read as short.
					if ( !purchDataRow.IsNull(5))
						activity = (double) purchDataRow[5];
					else
						activity = double.NaN;

					if ( !purchDataRow.IsNull(6))
						vwBasisID = (short) purchDataRow[6];
					else
						vwBasisID = 1;
					
					if ( !purchDataRow.IsNull(7))
						cost = (double) purchDataRow[7];
					else
						cost = double.NaN;

					if ( !purchDataRow.IsNull(8))
						minVal = (double) purchDataRow[8];
					else
						minVal = double.NaN;

					if ( !purchDataRow.IsNull(9))
						maxVal = (double) purchDataRow[9];
					else
						maxVal = double.NaN;

					if ( !purchDataRow.IsNull(10))
						marginalVal = (double) purchDataRow[10];
					else
						marginalVal = double.NaN;

					if ( !purchDataRow.IsNull(11))
						reportGroup = (short) purchDataRow[11];
					else
						reportGroup = 0;

					if ( !purchDataRow.IsNull(12))
						reportTag = (string) purchDataRow[12];
					else
						reportTag = null;

					if ( !purchDataRow.IsNull(13))
						desc = (string) purchDataRow[13];
					else
						desc = null;

					if ( !purchDataRow.IsNull(14))
						liquidConv = (double) purchDataRow[14];
					else
						liquidConv = 0d;
					return true;
				}
				else
					return false;
			}
		}
	}// end of class MaterialPurchaseSaleDataSrc
}
