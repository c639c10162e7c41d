using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Data;

namespace PimsReporting
{
	/// <summary>
	///		The data source provider of the PenaltyReport report
	/// </summary>
	public class PenaltyDataSrc: PimsTableReportDataSrc
	{
		/// <summary>
		/// The data sources referenced by this one - not very important.
		/// Put it because other data sources have it.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList;
		/// <summary>
		/// The PeriodID of the solution-case
		/// </summary>
		protected int[] periodIDs;

		/// <summary>
		/// The constructor of the class. This class (i.e. data source)
		/// stays for one solution-case.
		/// We also need solutionInfos so that we can handle a global solution.
		/// </summary>
		/// <param name="solutionInfos">The solution information of the whole data set, not of the individual solution</param>
		/// <param name="solutionID">The solutionID of the individual solution</param>
		/// <param name="caseID">The caseID of the individual solution</param>
		public PenaltyDataSrc(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID): base(solutionInfos, solutionID, caseID)
		{
			dataSrcRefList = new IPimsDataSource[0];
			// The period list is taken from the first solution info only, using this solution and
			// case. Every table builder uses periodIDs for its column count and period order.
			PimsSolutionInfo solutionInfo0 = (PimsSolutionInfo)solutionInfos[0];
			int periodNum = solutionInfo0.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodNum];
			for(int i = 0; i < periodNum; i++)
			{
				periodIDs[i] = solutionInfo0.PeriodID(solutionID, caseID, i);
			}
		}

		/// <SUMMARY>
		///		This function returns the datarequest command on a particular queryName
		/// </SUMMARY>
		/// <param name="queryName">The queryName of the query</param>
		/// <returns>The data request command</returns>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder cmd = new StringBuilder(256);
			if (queryName.Equals("PrPenalty"))
			{
				cmd.Append("SELECT PrPenalty.SolutionID, PrPenalty.CaseID, PrPenalty.PeriodID, PrPenalty.ModelID,");
				cmd.Append(" PrPenalty.PenaltyTypeID, PrPenalty.Activity, PrPenalty.Tag1, PrPenalty.Tag2");
				cmd.Append(" FROM PrPenalty");
				// Zero-activity rows are excluded in SQL. Because of this, an empty result means
				// no active penalties, and the down report then returns no tables.
				cmd.Append(" WHERE PrPenalty.Activity<>0 AND PrPenalty.SolutionID=? AND PrPenalty.CaseID=?");
			}
			else if (queryName.Equals("PrPenaltyType"))
			{
				cmd.Append("SELECT PrPenaltyType.PenaltyTypeID, PrPenaltyType.Description, PrPenaltyType.Tag1,");
				cmd.Append(" PrPenaltyType.Tag2 FROM PrPenaltyType");
			}
			else //bad query name
			{
				return null;
			}
			return cmd.ToString();
		}

		/// <SUMMARY>
		///		This function gives the parameter list for certain type of queries
		/// </SUMMARY>
		/// <param name="queryName">The queryName of the query</param>
		/// <returns>The list of parameters</returns>
		protected override ArrayList GetParameters(string queryName)
		{
			if (queryName.Equals("PrPenaltyType"))
			{
				return null; //don't need parameter
			}
			else
			{
				return base.GetParameters(queryName);
			}
		}

		/// <SUMMARY>
		///		The table data filtering (and sorting) by node for a certain type of queries
		/// </SUMMARY>
		/// <param name="queryName">The queryName of the query</param>
		/// <param name="nodeID">The nodeID or TextID of the node</param>
		/// <param name="extraFilter">The extra filter</param>
		/// <returns>The filtered rows</returns>
		public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			lock (this)
			{
				base.DoNodeFiltering(queryName, nodeID, extraFilter);
				lock (dataSet)
				{
					DataTable queryResult = dataSet.Tables[queryName];
					if (queryName.Equals("PrPenalty"))
					{
						string filter;
						// When an extra filter is given, it is ANDed onto the ModelID condition.
						// It must be valid DataTable.Select syntax.
						if (extraFilter != null)
						{
							filter = "ModelID="+nodeID+" AND "+extraFilter;
						}
						else
						{
							filter = "ModelID="+nodeID;
						}
						DataRow[] rows = queryResult.Select(filter);
						return rows;
					}
					return null;
				}
			}
		}

		#region Key
		/// <SUMMARY>
		///		The key of a penalty item.
		/// </SUMMARY>
		private class PenaltyKey
		{
			/// <SUMMARY>Gets/sets the Penalty type ID</SUMMARY>
			public int PenaltyTypeID
			{
				get
				{
					return penaltyTypeID;
				}
				set
				{
					penaltyTypeID = value;
				}
			}

			/// <SUMMARY>Gets/sets tag1</SUMMARY>
			public string Tag1
			{
				get
				{
					return tag1;
				}
				set
				{
					tag1 = value;
				}
			}

			/// <SUMMARY>Gets/sets tag2</SUMMARY>
			public string Tag2
			{
				get
				{
					return tag2;
				}
				set
				{
					tag2 = value;
				}
			}

			/// <SUMMARY>Gets the hash key</SUMMARY>
			public override int GetHashCode()
			{
				// The tags start as "" and are only reassigned from non-null cells, so neither tag
				// is null here. Two keys that are equal have equal type IDs and equal tag strings,
				// so they always hash alike.
				return penaltyTypeID.GetHashCode() ^ tag1.GetHashCode() ^ tag2.GetHashCode();
			}

			/// <SUMMARY>Test if two keys are equal</SUMMARY>
			public override bool Equals(object obj)
			{
				// Hashtable calls this with whatever key is probed, and every key stored by this
				// class is a PenaltyKey, so the cast holds. The string != operator compares tag
				// text by value, not by reference, which matches the per-string hashes combined in
				// GetHashCode.
				PenaltyKey tmp = (PenaltyKey)obj;
				if (penaltyTypeID != tmp.penaltyTypeID)
					return false;
				if (tag1!=tmp.tag1)
					return false;
				if (tag2 != tmp.tag2)
					return false;
				return true;
			}
		
			/// <SUMMARY>The Penalty Type ID</SUMMARY>
			protected int penaltyTypeID;
			/// <SUMMARY>tag1</SUMMARY>
			protected string tag1 = "";
			/// <SUMMARY>tag2</SUMMARY>
			protected string tag2 = "";
		}
		#endregion

		/// <summary>
		/// The number of data source association needed by this data source
		/// In this case, none
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Get the data source type by the index - no use any more
		/// but kept because other data sources have it.
		/// </summary>
		/// <param name="index">The index of the data source</param>
		/// <returns>The type of requested data source</returns>
		public override Type GetDataSourceRefType(int index)
		{
			return null;
		}
		
		/// <summary>
		/// Set the data source type by the index.
		/// no use any more because other data sources have it.
		/// </summary>
		/// <param name="index">The index of the data source reference</param>
		/// <param name="dataSourceRef">The data source to be set to the referenceList</param>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			lock(this)
			{
				// The list has length zero, so every index fails this check, including a negative
				// one, which causes an IndexOutOfRange exception on the list instead.
				if (index>=dataSrcRefList.Length)
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				dataSrcRefList[index] = dataSourceRef;
			}
		}

		/// <SUMMARY>
		///		The report kernel requests for data through this method.
		///		All table data are requested here.
		/// </SUMMARY>
		/// <param name="pimsReport">The PIMS report object the report items belong to</param>
		/// <param name="sectionName">The name of the report section</param>
		/// <returns>The data of the report items</returns>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			lock(this)
			{
				if (pimsReport is DownReport || pimsReport is DownTextReport)
				{
					if (sectionName.Equals("PenaltyReport"))
					{
						return GetDownPenaltyTables(pimsReport, pimsReport.ModelID);
					}
				}
				else if (pimsReport is AcrossReport || pimsReport is AcrossTextReport)
				{
					if (sectionName.Equals("PenaltyReport-DollarRate"))
					{
						return GetAcrossPenaltyTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate);
					}
					else if (sectionName.Equals("PenaltyReport-DollarTotal"))
					{
						return GetAcrossPenaltyTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal);
					}
				}
				else if (pimsReport is GlobalPeriodicFullSolutionReport || pimsReport is GlobalPeriodicFullSolutionTextReport)
				{
					if (sectionName.Equals("PenaltyReport-DollarRate"))
					{
						return GetAcrossGlobalPenaltyTables(pimsReport, AcrossReportType.DollarRate);
					}
					else if (sectionName.Equals("PenaltyReport-DollarTotal"))
					{
						return GetAcrossGlobalPenaltyTables(pimsReport, AcrossReportType.DollarTotal);
					}
				}
				else if (pimsReport is GlobalFullSolutionReport || pimsReport is GlobalFullSolutionTextReport)
				{
					if (sectionName.Equals("PenaltyReport"))
					{
						return GetDownGlobalPenaltyTables(pimsReport);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Get the the penalty data for myself or for every specific node
		/// </summary>
		/// <param name="pimsReport">The report object</param>
		/// <param name="nodeID">The node ID. May be ModelID or DepotID - but not global node ID</param>
		/// <returns>The constructed table data</returns>
		protected TableDataList GetDownPenaltyTables(IPimsTableReport pimsReport, int nodeID)
		{
			lock(this)
			{
				bool isModelNode = solutionInfo.IsModelID(solutionID, nodeID);
				int modelID;
				if (! isModelNode)
					modelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					modelID = nodeID;
				string moneyUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string volumeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				// The report's format is cloned before the digits are set to 0, so the report's
				// shared NumberFormat is left unchanged.
				System.Globalization.NumberFormatInfo numberFormat = (System.Globalization.NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				numberFormat.NumberDecimalDigits = 0;

				lock(dataSet)
				{
					// Only the node's own rows are used, ordered by PenaltyTypeID. The grouping
					// loops below depend on this order.
					DataRow[] filteredData = dataSet.Tables["PrPenalty"].Select("ModelID="+nodeID, "PenaltyTypeID");
					DataTable penaltyTable = dataSet.Tables["PrPenaltyType"];

					//key: PeriodID object, value: ArrayList objects containing DataRows of Penalty
					Hashtable penaltyMap = new Hashtable(30);
					ArrayList periodPenaltys;

					//key: PenaltyTypeID integer, value: DataRows of Penalty
					Hashtable penaltyType = new Hashtable(30);

					#region Construct periodBenaltyMap
					int periodID;
					int penaltyTypeID;
					foreach(DataRow thisrow in filteredData)
					{
						if (thisrow.IsNull(2) || thisrow.IsNull(4))
							continue;
						periodID = (int)thisrow[2];
						if (!penaltyMap.ContainsKey(periodID))
						{
							periodPenaltys = new ArrayList(50);
							penaltyMap.Add(periodID, periodPenaltys);
						}
						else
							periodPenaltys = (ArrayList)penaltyMap[periodID];
						periodPenaltys.Add(thisrow);	//only add
					}
					#endregion
					#region Construct penalty type Hashtable
					foreach(DataRow thisrow in penaltyTable.Rows)
					{
						if (thisrow.IsNull(0) || thisrow.IsNull(1))
							continue;
						// The PenaltyTypeID column is read as a short. Changing the column's
						// database type would make this unboxing cast throw. Only positive IDs are
						// kept, and for a duplicate ID the first row wins.
						penaltyTypeID = (short)thisrow[0];
						if (penaltyTypeID > 0 && ! penaltyType.ContainsKey(penaltyTypeID))
							penaltyType.Add(penaltyTypeID, thisrow);
					}
					#endregion

					TableDataList returnVal = new TableDataList();
					if (penaltyMap.Count == 0)
					{	//no penalty at all
						return returnVal;
					}

					//The message key of the table title and table name
					string titleKey;
					string nameKey;

					TableData table;
					TableRow tRow;
					TableCell tCell;

					//periodic info
					bool periodic = solutionInfo.IsPeriodic(solutionID);
					//The Anchor link - I put the first table of every report as the anchor link
					bool needToAddHotLink = true;

					string line1 = null, line2 = null;
					double penalty;

					//Construct one table per period
					for(int periodIndex = 0; periodIndex < periodIDs.Length; periodIndex++)
					{
						periodID = periodIDs[periodIndex];
						titleKey = GetResourceString("Penalty Report");
						nameKey = "Penalty_Report";
						// Periods with no nonzero activity for this node get no table. A table is
						// produced only for period IDs the solution defines, so activity for a
						// period outside periodIDs is not shown.
						if (!penaltyMap.ContainsKey(periodID)) //skip
							continue;

						periodPenaltys = (ArrayList)penaltyMap[periodID];
						//The table column specifications 1
						FixPositionColumnSpec[] columnSpec = new FixPositionColumnSpec[3];
						columnSpec[0] = new FixPositionColumnSpec(2, 12);
						columnSpec[1] = new FixPositionColumnSpec(15, 12);
						columnSpec[2] = new FixPositionColumnSpec(28, 12);
						table = (TableData)pimsReport.CreateTableData(columnSpec);
						returnVal.AddExistedTable(table);

						#region Add Anchor for every report
						// Only the first table built gets the TOC entry and the "penalty_link"
						// button. Later periods' tables stay unanchored, so the link lands on the
						// first period.
						if (needToAddHotLink)
						{
							TocItem anchor = new TocItem();
							anchor.TextName = titleKey;	//name will be displayed in the toc
							anchor.AnchorName = nameKey;
							anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							table.Anchor = anchor;

							anchor = new TocItem();
							anchor.AnchorName = "penalty_link";	//this is the name of the hyper link popup button
							//this button works only for the back-most table
							table.SuperAnchor = anchor;

							needToAddHotLink = false;
						}
						#endregion

						#region Add Title for every report
						if (periodic)
						{
							line1 = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
							titleKey += " -- "+GetResourceString("Period:")+" "+line1;
						}
						table.Title = titleKey;
						#endregion

						penaltyTypeID = -1;
						//The sum of the penalties for the same penlaty type
						penalty = 0;
						bool dirty = false;
						int dataIndex = 0;
						foreach(DataRow thisFilteredData in periodPenaltys)
						{
							int newPenaltyID = (short)thisFilteredData[4];
							// Rows arrive sorted by PenaltyTypeID from the Select at 312, and a
							// period's list keeps that order. So a change of ID marks the start of
							// a new type group, and the group just finished needs its subtotal.
							if (newPenaltyID != penaltyTypeID)	//add the title of the penalty type
							{
								// The first group of a table starts from -1, and so is given no
								// subtotal before it. Type IDs of zero or below never close a
								// group here, so their rows fold into the following group's sum.
								if (penaltyTypeID > 0)
								{	//add total row
									if (!dirty)
									{
										tRow = table.AddRow();
										tRow.Bold = true;
										tRow.AddCell("Total", CellAlignment.AlignLeft);
										tRow.AddCell("", CellAlignment.AlignLeft);
										tRow.AddCell(penalty.ToString("N", numberFormat), CellAlignment.AlignRight);
									}
									//add an empty row
									tRow = table.AddRow();
									tRow.AddCell("", CellAlignment.AlignLeft, 3);
									penalty = 0;
									dirty = false;
								}

								if (penaltyType.ContainsKey(newPenaltyID))
								{
									DataRow penaltyRow = (DataRow) penaltyType[newPenaltyID];
									line1 = GetResourceString("Penalties:")+" "+(string)penaltyRow[1];
									tRow = table.AddRow();
									tRow.AsHead = true;
									tRow.AddCell(line1, CellAlignment.AlignLeft, 3);

									tRow = table.AddRow();
									tRow.AsHead = true;
									if (!penaltyRow.IsNull(2))
										line1 = (string)penaltyRow[2];
									else
										line1 = "";
									tRow.AddCell(line1, CellAlignment.AlignLeft);
									if (!penaltyRow.IsNull(3))
										line1 = (string)penaltyRow[3];
									else
										line1 = "";
									tRow.AddCell(line1, CellAlignment.AlignLeft);
									line1 = moneyUnit+"/"+volumeUnit;
									tRow.AddCell(line1, CellAlignment.AlignRight);
								}
							}

							if (!thisFilteredData.IsNull(6))
								line1 = (string)thisFilteredData[6];
							else
								line1 = "";
							if (!thisFilteredData.IsNull(7))
								line2 = (string)thisFilteredData[7];
							else
								line2 = "";
							double rowPenalty = 0;
							if (! thisFilteredData.IsNull(5))
								rowPenalty = (double)thisFilteredData[5]*1000;
							else
								dirty = true;

							tRow = table.AddRow();
							tRow.AddCell(line1, CellAlignment.AlignLeft, 1, true);	//auto wrap
							tRow.AddCell(line2, CellAlignment.AlignLeft, 1, true);	//auto wrap
							tCell = tRow.AddCell();
							tCell.Align = CellAlignment.AlignRight;
							penalty += rowPenalty;
							tCell.Text = rowPenalty.ToString("N", numberFormat);

							// The last row of the period closes the final group. The earlier close
							// at 426 only fires when a new ID arrives, so without this check the
							// final group would get no Total row.
							if (dataIndex == periodPenaltys.Count - 1)
							{
								if (dirty == false)
								{
									tRow = table.AddRow();
									tRow.Bold = true;
									tRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
									tRow.AddCell("", CellAlignment.AlignLeft);
									tRow.AddCell(penalty.ToString("N", numberFormat), CellAlignment.AlignRight);
								}
								penalty = 0;
								dirty = false;
							}
							penaltyTypeID = newPenaltyID;
							dataIndex++;
						}	//foreach
					}	//foreach
					return returnVal;
				}	//lock
			}	//lock
		}

		/// <summary>
		/// Get the the penalty data for myself or for every specific node by producing across bound table.
		/// </summary>
		/// <param name="pimsReport">The report object</param>
		/// <param name="nodeID">The node ID. May be ModelID or DepotID - but not global node ID</param>
		/// <param name="acrossReportType">How to represent the penalty value: in dollar per rate or simply dollar total</param>
		/// <returns>The constructed table data</returns>
		protected TableDataList GetAcrossPenaltyTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType)
		{
			lock(this)
			{
				bool isModelNode = solutionInfo.IsModelID(solutionID, nodeID);
				int modelID;
				if (! isModelNode)
					modelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					modelID = nodeID;
				string moneyUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "MONEY");
				string volumeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				System.Globalization.NumberFormatInfo numberFormat = (System.Globalization.NumberFormatInfo)(((IHasNumberFormat)pimsReport).NumberFormat.Clone());
				numberFormat.NumberDecimalDigits = 0;

				lock(dataSet)
				{
					DataRow[] filteredData = dataSet.Tables["PrPenalty"].Select("ModelID="+nodeID, "PenaltyTypeID");
					DataTable penaltyTable = dataSet.Tables["PrPenaltyType"];

					DataRow row;

					//key: period object, value: Hashtables: key: PenaltyKey, value: DataRows
					Hashtable penaltyMap = new Hashtable(50);
					ArrayList penaltyKeyList = new ArrayList(50);
					Hashtable pKeyPeriodMap = new Hashtable(50);
					Hashtable periodPenaltyMap;

					//key: PenaltyTypeID integer, value: DataRows of Penalty
					Hashtable penaltyType = new Hashtable(30);

					#region Construct periodBenaltyMap
					int periodID;
					int penaltyTypeID;
					PenaltyKey pKey;
					foreach(DataRow thisrow in filteredData)
					{
						if (thisrow.IsNull(2) || thisrow.IsNull(4))
							continue;
						periodID = (int)thisrow[2];
						pKey = new PenaltyKey();
						pKey.PenaltyTypeID = (short)thisrow[4];
						if (! thisrow.IsNull(6))
							pKey.Tag1 = (string)thisrow[6];
						if (! thisrow.IsNull(7))
							pKey.Tag2 = (string)thisrow[7];
						// penaltyKeyList keeps the first-seen order of each distinct (type, tag1,
						// tag2) key. Because filteredData is sorted by type, keys of the same type
						// stay next to each other, and the subtotal check at 738 relies on that.
						if (! penaltyMap.ContainsKey(pKey))
						{
							penaltyKeyList.Add(pKey);
							penaltyMap.Add(pKey, pKey);		//just to avoid redundancy
						}
						if (! pKeyPeriodMap.ContainsKey(pKey))
						{
							periodPenaltyMap = new Hashtable(30);
							pKeyPeriodMap.Add(pKey, periodPenaltyMap);
						}
						else
							periodPenaltyMap = (Hashtable)pKeyPeriodMap[pKey];

						if (! periodPenaltyMap.ContainsKey(periodID))
						{
							// If a key has more than one row in the same period, only the first is
							// shown and added into the sums. Later duplicates are ignored.
							periodPenaltyMap.Add(periodID, thisrow);
						}
					}	//foreach
					#endregion
					#region Construct penalty type Hashtable
					foreach(DataRow thisrow in penaltyTable.Rows)
					{
						if (thisrow.IsNull(0) || thisrow.IsNull(1))
							continue;
						penaltyTypeID = (short)thisrow[0];
						if (penaltyTypeID > 0 && ! penaltyType.ContainsKey(penaltyTypeID))
							penaltyType.Add(penaltyTypeID, thisrow);
					}
					#endregion

					TableDataList returnVal = new TableDataList();

					TableData table;
					TableRow tRow;
					// The layout has two tag columns at positions 1 and 13, then one 12-wide
					// column per period starting at 25 with a step of 13. For example, 3 periods
					// occupy 25, 38 and 51.
					FixPositionColumnSpec[] columnSpec = new FixPositionColumnSpec[2+periodIDs.Length];
					columnSpec[0] = new FixPositionColumnSpec(1, 11);
					columnSpec[1] = new FixPositionColumnSpec(13, 11);
					int tmpPos = 25;
					for(int i = 0; i < periodIDs.Length; i++)
					{
						columnSpec[2+i] = new FixPositionColumnSpec(tmpPos+i*13, 12);
					}
					table = (TableData)pimsReport.CreateTableData(columnSpec);
					returnVal.AddExistedTable(table);

					#region Add the required information
					// The table has already been added to returnVal at this point. An empty new
					// list is returned instead, so callers see Count == 0 when there is no
					// penalty.
					if (penaltyMap.Count == 0)	//no penalty at all
						return new TableDataList();

					string titleKey = GetResourceString("Penalty Report");
					string nameKey = "Penalty_Report";
					if (acrossReportType == AcrossReportType.DollarRate)
					{
						titleKey += " -- "+moneyUnit+"/"+volumeUnit;
						nameKey += "_DollarRate";
					}
					else
					{
						titleKey += " -- "+GetResourceString("Totals");
						nameKey += "_DollarTotal";
					}

					#region Anchor
					TocItem anchor = new TocItem();
					anchor.TextName = titleKey;	//name will be displayed in the toc
					anchor.AnchorName = nameKey;
					anchor.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
					table.Anchor = anchor;

					anchor = new TocItem();
					anchor.AnchorName = "penalty_link";	//this is the name of the hyper link popup button
					//this button works only for the back-most table
					table.SuperAnchor = anchor;
					#endregion

					#region Title
					table.Title = titleKey;
					#endregion
					#endregion

					double goWeight;
					//The first is the sum of the period weights and the second is periodWeights
					double sum = 0;
					double[] periodWeights = new double[periodIDs.Length];
					double[] periodSums = new double[periodIDs.Length];
					bool[] periodDirty = new bool[periodIDs.Length];
					for(int i = 0; i < periodIDs.Length; i++)
					{
						periodSums[i] = 0;
						periodDirty[i] = false;
						// The weight of each period is its day count. The DollarTotal mode
						// multiplies the rate by it, so a rate of 0.002 over 30 days shows as
						// 0.002*30*1000 = 60. The value of sum is accumulated but never read.
						periodWeights[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
						sum += periodWeights[i];
					}

					int dataIndex = 0;
					string line1;
					int lastPenaltyTypeID = -1;
					#region Construct the Hashtable penaltys
					foreach(PenaltyKey pKeyTmp in penaltyKeyList)
					{
						penaltyTypeID = pKeyTmp.PenaltyTypeID;
						if (penaltyTypeID != lastPenaltyTypeID)
						{
							if (penaltyType.ContainsKey(penaltyTypeID))
							{
								DataRow penaltyRow = (DataRow) penaltyType[penaltyTypeID];
								line1 = GetResourceString("Penalties:")+" "+(string)penaltyRow[1];
								tRow = table.AddRow();
								tRow.AsHead = true;
								tRow.AddCell(line1, CellAlignment.AlignLeft, 2+periodIDs.Length);

								tRow = table.AddRow();
								tRow.AsHead = true;
								if (!penaltyRow.IsNull(2))
									line1 = (string)penaltyRow[2];
								else
									line1 = "";
								tRow.AddCell(line1, CellAlignment.AlignLeft);
								if (!penaltyRow.IsNull(3))
									line1 = (string)penaltyRow[3];
								else
									line1 = "";
								tRow.AddCell(line1, CellAlignment.AlignLeft);

								TableCell tCell;
								for(int k = 0; k < periodIDs.Length; k++)
								{
									line1 = solutionInfo.PeriodDescription(solutionID, caseID, k);
									tCell = tRow.AddCell(line1, CellAlignment.AlignRight);
									if (acrossReportType == AcrossReportType.DollarTotal)
										tCell.SecondRowText = ((int)periodWeights[k]).ToString()+" "+volumeUnit;
								}
							}
						}
						tRow = table.AddRow();
						tRow.AddCell(pKeyTmp.Tag1, CellAlignment.AlignLeft, 1, true);	//auto wrap
						tRow.AddCell(pKeyTmp.Tag2, CellAlignment.AlignLeft, 1, true);	//auto wrap

						if (pKeyPeriodMap.ContainsKey(pKeyTmp))
							periodPenaltyMap = (Hashtable)pKeyPeriodMap[pKeyTmp];
						else
							periodPenaltyMap = null;

						for(int k = 0; k < periodIDs.Length; k++)
						{
							goWeight = 0;
							periodID = periodIDs[k];
							TableCell tCell = tRow.AddCell();
							tCell.Align = CellAlignment.AlignRight;
							if (periodPenaltyMap != null && periodPenaltyMap.ContainsKey(periodID))
							{
								row = (DataRow)periodPenaltyMap[periodID];
								if (! row.IsNull(5))
								{
									if (acrossReportType == AcrossReportType.DollarRate)
										goWeight = (double)row[5]*1000;
									else	//total
										goWeight = (double)row[5]*periodWeights[k]*1000;
									periodSums[k] += goWeight;
								}
								else
									periodDirty[k] = true;
							}
							tCell.Text = goWeight.ToString("N", numberFormat);
						}

						bool needToAddSum = false;
						// A group's subtotal is written when the next key has a different type, or
						// when this is the last key. This depends on the grouping order set up at
						// 567.
						if (dataIndex == penaltyKeyList.Count-1)
							needToAddSum = true;
						else
						{
							int myPenaltyTypeID = ((PenaltyKey)penaltyKeyList[dataIndex+1]).PenaltyTypeID;
							if (penaltyTypeID != myPenaltyTypeID)
								needToAddSum = true;
						}

						if (needToAddSum)
						{
							tRow = table.AddRow();
							tRow.Bold = true;
							tRow.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
							tRow.AddCell("", CellAlignment.AlignLeft);
							for(int k = 0; k < periodIDs.Length; k++)
							{
								TableCell tCell = tRow.AddCell();
								tCell.Align = CellAlignment.AlignRight;
								if (! periodDirty[k])
									tCell.Text = periodSums[k].ToString("N", numberFormat);
							}

							tRow = table.AddRow();
							tRow.AddCell("", CellAlignment.AlignLeft, 2+periodIDs.Length);
							for(int k = 0; k < periodIDs.Length; k++)
							{
								periodSums[k] = 0;
								periodDirty[k] = false;
							}
						}
						lastPenaltyTypeID = penaltyTypeID;
						dataIndex++;
					}	//foreach
					#endregion

					return returnVal;
				}	//lock
			}	//lock
		}

		/// <summary>
		/// Get the the penalty data for global node by producing across bound table.
		/// </summary>
		/// <param name="pimsReport">The report object</param>
		/// <param name="acrossReportType">How to represent the penalty value: in dollar per rate or simply dollar total</param>
		/// <returns>The constructed table data</returns>
		protected TableDataList GetAcrossGlobalPenaltyTables(IPimsTableReport pimsReport, AcrossReportType acrossReportType)
		{
			lock(this)
			{
				//To get all the nodes for the solution
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
				int[] nodeIDs = new int[modelIDs.Length+depotIDs.Length];
				Array.Copy(modelIDs, nodeIDs, modelIDs.Length);
				Array.Copy(depotIDs, 0, nodeIDs, modelIDs.Length, depotIDs.Length);

				int globalModelID = pimsReport.ModelID;

				TableDataList soleTableDataList = null;
				TableDataList thisTableDataList;
				TableData soleTableData = null;
				TableData thisTableData;
				TableRow row, row1;
				TableCell cell;
				string nodeName;

				foreach(int nodeID in nodeIDs)
				{
					//Determine if the node is depot
					bool isDepot = ! solutionInfo.IsModelID(solutionID, nodeID);
					// Each node is reported with its own ModelID filter, which can be a model or a
					// depot. The units used come from the node itself, or from the global model
					// when the node is a depot.
					thisTableDataList = GetAcrossPenaltyTables(pimsReport, nodeID, acrossReportType);
					// The first node's list is returned even when it is empty, so the result is
					// never null when there is at least one node. Once the first non-empty table
					// is found, the tables of later nodes are appended into it instead of being
					// returned separately.
					if (soleTableData == null)	//the report with no table is still valid
						soleTableDataList = thisTableDataList;	//For self just use table's internal Anchor name
					if (thisTableDataList.Count == 0)
						continue;

					if (soleTableData == null)
					{
						soleTableData = thisTableDataList.GetTable(0);	//the first table
						// AddRow(0) inserts at the top, so the "At Plant:" header cell filled at
						// 835 sits above that node's penalty rows.
						row = soleTableData.AddRow(0);	//header row
					}
					else
					{
						thisTableData = thisTableDataList.GetTable(0);
						row = thisTableData.AddRow(0);
						// The second insert at index 0 lands above the header row added at 820,
						// leaving a blank separator row between plants.
						row1 = thisTableData.AddRow(0);
						row1.AddCell("", CellAlignment.AlignLeft, 2+periodIDs.Length);
						soleTableData.AppendTable(thisTableData);
					}

					if (! isDepot)
					{
						nodeName = solutionInfo.GetModelName(solutionID, nodeID);
					}
					else
					{
						nodeName = solutionInfo.GetDepotDescription(solutionID, nodeID);
					}
					row.AsHead = true;
					cell = row.AddCell(GetResourceString("At Plant:")+" "+nodeName, CellAlignment.AlignLeft, 2+periodIDs.Length);
				}	//foreach
				return soleTableDataList;
			}	//lock
		}

		/// <summary>
		/// Get the the penalty data for global node by producing down bound table.
		/// </summary>
		/// <param name="pimsReport">The report object</param>
		/// <returns>The constructed table data</returns>
		protected TableDataList GetDownGlobalPenaltyTables(IPimsTableReport pimsReport)
		{
			lock(this)
			{
				//To get all the nodes for the solution
				int[] modelIDs = solutionInfo.GetSolutionModelIDs(solutionID);
				int[] depotIDs = solutionInfo.GetSolutionDepotIDs(solutionID);
				int[] nodeIDs = new int[modelIDs.Length+depotIDs.Length];
				Array.Copy(modelIDs, nodeIDs, modelIDs.Length);
				Array.Copy(depotIDs, 0, nodeIDs, modelIDs.Length, depotIDs.Length);

				int globalModelID = pimsReport.ModelID;

				TableDataList soleTableDataList = null;
				TableDataList thisTableDataList;
				TableData soleTableData = null;
				TableData thisTableData;
				TableRow row, row1;
				TableCell cell;
				string nodeName;

				foreach(int nodeID in nodeIDs)
				{
					//Determine if the node is depot
					bool isDepot = ! solutionInfo.IsModelID(solutionID, nodeID);
					// Only the first table of each node, its first period with penalties, is
					// merged here. The tables for that node's later periods are not included in
					// the returned list.
					thisTableDataList = GetDownPenaltyTables(pimsReport, nodeID);
					if (soleTableData == null)	//the report with no table is still valid
						soleTableDataList = thisTableDataList;	//For self just use table's internal Anchor name
					if (thisTableDataList.Count == 0)
						continue;

					if (soleTableData == null)
					{
						soleTableData = thisTableDataList.GetTable(0);	//the first table
						row = soleTableData.AddRow(0);	//header row
					}
					else
					{
						thisTableData = thisTableDataList.GetTable(0);
						row = thisTableData.AddRow(0);
						row1 = thisTableData.AddRow(0);
						row1.AddCell("", CellAlignment.AlignLeft, 3);
						soleTableData.AppendTable(thisTableData);
					}

					if (! isDepot)
					{
						nodeName = solutionInfo.GetModelName(solutionID, nodeID);
					}
					else
					{
						nodeName = solutionInfo.GetDepotDescription(solutionID, nodeID);
					}
					row.AsHead = true;
					cell = row.AddCell(GetResourceString("At Plant:")+" "+nodeName, CellAlignment.AlignLeft, 3);
				}	//foreach
				return soleTableDataList;
			}	//lock
		}

		/// <SUMMARY>
		/// To obtain penalties for target blending
		/// </SUMMARY>
		/// <param name="modelID">The model nodeID</param>
		/// <param name="periodPenaltyMap">The Hashtable of period to penalty - period is PeriodID, penaltyMap is key value pair -- tag1 & tag2, DoubleValue</param>
		/// <returns>True if successful</returns>
		internal bool GetTargetBlendingPenalties(int modelID, ref Hashtable periodPenaltyMap)
		{
			lock(this)
			{
				// Penalty type 8 is what this method treats as target blending. The base filtering
				// call runs before the ModelID filter is applied.
				DataRow[] filteredRows = DoNodeFiltering("PrPenalty", modelID, "PenaltyTypeID=8");
				// A new map is always assigned, replacing whatever the caller passed in. A node
				// with no matching rows gets an empty map and true is still returned.
				periodPenaltyMap = new Hashtable(30);

				int periodID;
				string tag1, tag2;
				Hashtable tmp1, tmp2;
				DoubleValue pVal;
				foreach(DataRow row in filteredRows)
				{
					// Rows with a null activity or a null tag are dropped, so every stored
					// DoubleValue holds a real number and BadValue stays false.
					if (row.IsNull(2) || row.IsNull(5) || row.IsNull(6) || row.IsNull(7))
						continue;
					periodID = (int)row[2];
					tag1 = (string)row[6];
					tag2 = (string)row[7];
					if (! periodPenaltyMap.ContainsKey(periodID))
					{
						tmp1 = new Hashtable(20);
						periodPenaltyMap.Add(periodID, tmp1);
					}
					else
						tmp1 = (Hashtable)periodPenaltyMap[periodID];
					if (! tmp1.ContainsKey(tag1))
					{
						tmp2 = new Hashtable(20);
						tmp1.Add(tag1, tmp2);
					}
					else
						tmp2 = (Hashtable)tmp1[tag1];
					// The result is nested as period → tag1 → tag2 → DoubleValue. When the same
					// tag pair repeats within a period, the first value is kept.
					if (! tmp2.ContainsKey(tag2))
					{
						pVal = new DoubleValue();
						pVal.Val = (double)row[5]*1000;
						tmp2.Add(tag2, pVal);
					}
				}	//for
				return true;
			}	//lock
		}
	}

	/// <SUMMARY>
	///		To get the formatted table row and cell value for certain pimsReport object
	/// </SUMMARY>
	public class DoubleValue
	{
		/// <SUMMARY>
		///		Is the cell empty because of missing value
		/// </SUMMARY>
		public bool BadValue
		{
			get
			{
				return badValue;
			}
			set
			{
				badValue = value;
			}
		}

		/// <SUMMARY>
		///		Gets the double numeric value
		/// </SUMMARY>
		public double Val
		{
			get
			{
				return val;
			}
			set
			{
				val = value;
				// Setting a value clears the bad flag. Callers that need the flag must set it
				// after the value.
				badValue = false;
			}
		}

		/// <SUMMARY>
		///		Gets/sets the upper weight/volume basis unit ID
		/// </SUMMARY>
		public int VWBasisID
		{
			get
			{
				return vwBasisID;
			}
			set
			{
				vwBasisID = value;
			}
		}

		/// <SUMMARY>
		///		The basis id - default to the tons, but could be changed
		/// </SUMMARY>
		protected int vwBasisID = 1;

		/// <SUMMARY>
		///		The double numeric value
		/// </SUMMARY>
		protected double val;

		/// <SUMMARY>
		///		Is the cell empty because of missing value
		/// </SUMMARY>
		protected bool badValue;
	}
}
