/*
 * Builds the text tables of a flowsheet report for one model of one solution case, using rows that
 * eight other data sources load. Callers fill the reference slots through SetDataSourceRef and
 * then call DoQuery, which runs every prerequisite query before this class's own query.
 * GetTableDataList then emits the tables in a fixed order. AddSubmodTable rebuilds the unit-ID and
 * blend-ID name maps that the link, property and P-row tables read later, so it must run before
 * them. Column positions switch between a narrow layout and one with twenty-character name
 * columns, according to a setting read from the model file. Nearly every method locks on the
 * instance and relies on Monitor locks being reentrant when one method calls another.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace PimsReporting
{
	/// <summary>
	/// This data source is for querying the DB to organize data for file ot for GUI display.
	/// </summary>
	public class FlowsheetDataSrc: PimsTableReportDataSrc
	{
		/// <summary>
		/// periodIDs: used for flowsheet reporting
		/// </summary>
		protected int[] periodIDs;
		/// <summary>
		/// Eight reference slots whose types GetDataSourceRefType reports and which DoQuery checks
		/// in index order. The array's runtime type is PimsDataSource[], so each stored reference
		/// must be a PimsDataSource; storing another IPimsDataSource implementation throws
		/// ArrayTypeMismatchException.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[8];
		/// <summary>
		/// Maps a process unit ID to its name. AddSubmodTable clears and refills it, and the link,
		/// utility-link and P-row tables read it, so its contents depend on the model last passed
		/// to AddSubmodTable.
		/// </summary>
		protected Hashtable unitIDNameMap = new Hashtable(50);
		/// <summary>
		/// Maps a blend ID to its description. AddSubmodTable clears and refills it, and the link,
		/// utility-link and property tables read it to name recipe endpoints and blend rows.
		/// </summary>
		protected Hashtable blendIDNameMap = new Hashtable(50);

		#region constructor and destructor
		/// <summary>
		/// Caches the case's period IDs in period order, so position i in periodIDs always matches
		/// period index i in the PeriodTag, PeriodDescription and PeriodDays calls made later.
		/// </summary>
		public FlowsheetDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			: base(solutionInfos, solutionID, caseID)
		{
			// Only the first solution info supplies the periods. An empty list throws
			// ArgumentOutOfRangeException here, before any field is set.
			PimsSolutionInfo solutionInfo = solutionInfos[0];
			// With a period count of zero, periodIDs is empty, and the later reads of periodIDs[0]
			// or periodIDs[periodIndex] throw IndexOutOfRangeException.
			int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodCount];
			for(int i=0;i<periodCount;i++)
			{
				periodIDs[i] = solutionInfo.PeriodID(solutionID,caseID, i);
			}
		}
		#endregion 

		#region implementation of IPimsDataSource
		/// <summary>
		/// Reports the fixed slot count, which is eight because the array is allocated with that
		/// size.
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Tells the caller which data source type belongs in each slot. Slots 5 and 7 both take a
		/// StreamQualityDataSrc; slot 5 loads stream quality and quality rows, and slot 7 is the
		/// one AddPropertyTable reads. Any index outside 0 to 7 returns null.
		/// </summary>
		public override System.Type GetDataSourceRefType(int index)
		{
			if (index == 0)
			{
				return typeof(ProcessSubmodelDataSrc);
			}
			else if (index == 1)
			{
				return typeof(SpecificationBlendDataSrc);
			}
			else if (index == 2)
			{
				return typeof(UnitOfMeasureInfo);
			}
			else if (index == 3)
			{
				return typeof(StreamDataSrc);
			}
			else if (index == 4)
			{
				return typeof(InventoryDataSrc);
			}
			else if (index == 5)
			{
				return typeof(StreamQualityDataSrc);
			}
			else if (index == 6)
			{
				return typeof(MaterialBalanceDataSrc);
			}
			else if (index == 7)
			{
				return typeof(StreamQualityDataSrc);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Stores a reference in one slot under the instance lock. An index of eight or more throws
		/// ArgumentException with the localized out-of-bounds text. A slot can be overwritten, and
		/// the newest reference wins.
		/// </summary>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			lock (this)
			{
				if (index >= dataSrcRefList.Length)
				{
					throw new System.ArgumentException(Strings.IndexIsOutOfBounds);
				}
				dataSrcRefList[index] = dataSourceRef;
			}
		}

		/// <summary>
		/// Returns the SQL text for this class's own queries, each with two positional parameters
		/// that filter by SolutionID and then CaseID. Any other name returns null.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder strBld = new StringBuilder(700);
			// PrLink rows are joined to PrStream to pick up each stream's ReportTag and
			// Description. The model ID of a link is matched against the stream's NodeID column.
			if (queryName == "PrLink")
			{
				strBld.Append("SELECT PrLink.SolutionID, ");
				strBld.Append("PrLink.CaseID, ");
				strBld.Append("PrLink.PeriodID, ");
				strBld.Append("PrLink.ModelID, ");
				strBld.Append("PrLink.SourceID, ");
				strBld.Append("PrLink.SourceUnitTypeID, ");
				strBld.Append("PrLink.DestinationID, ");
				strBld.Append("PrLink.DestinationUnitTypeID, ");
				strBld.Append("PrLink.StreamID, ");
				strBld.Append("PrLink.FromValue, ");
				strBld.Append("PrLink.ToValue, ");
				strBld.Append("PrStream.ReportTag, ");
				strBld.Append("PrStream.Description ");
				// Uses the comma-style join, so links that have no matching PrStream row for the
				// same solution, case, model and stream are dropped from the result.
				strBld.Append("FROM PrLink, PrStream ");
				strBld.Append("WHERE ");
				strBld.Append("PrLink.SolutionID=PrStream.SolutionID ");
				strBld.Append("AND PrLink.ModelID=PrStream.NodeID ");
				strBld.Append("AND PrLink.CaseID=PrStream.CaseID ");
				strBld.Append("AND PrLink.StreamID=PrStream.StreamID ");
				strBld.Append("AND PrLink.SolutionID=? ");
				strBld.Append("AND PrLink.CaseID=?");
			}
			else if (queryName == "PrUtilityLink")
			{
				strBld.Append("SELECT PrUtilityLink.SolutionID, ");
				strBld.Append("PrUtilityLink.CaseID, ");
				strBld.Append("PrUtilityLink.PeriodID, ");
				strBld.Append("PrUtilityLink.ModelID, ");
				strBld.Append("PrUtilityLink.SourceID, ");
				strBld.Append("PrUtilityLink.SourceUnitTypeID, ");
				strBld.Append("PrUtilityLink.DestinationID, ");
				strBld.Append("PrUtilityLink.DestinationUnitTypeID, ");
				strBld.Append("PrUtilityLink.UtilityID, ");
				strBld.Append("PrUtilityLink.FromValue, ");
				strBld.Append("PrUtilityLink.ToValue, ");
				strBld.Append("PrUtility.Tag, ");
				strBld.Append("PrUtility.Description ");
				// Joins each utility link to its utility on solution, model, case and utility ID
				// to fetch the utility Tag and Description.
				strBld.Append("FROM PrUtilityLink, PrUtility ");
				strBld.Append("WHERE PrUtilityLink.SolutionID=PrUtility.SolutionID ");
				strBld.Append("AND PrUtilityLink.ModelID=PrUtility.ModelID ");
				strBld.Append("AND PrUtilityLink.CaseID=PrUtility.CaseID ");
				strBld.Append("AND PrUtilityLink.UtilityID=PrUtility.UtilityID ");
				strBld.Append("AND PrUtilityLink.SolutionID=? ");
				strBld.Append("AND PrUtilityLink.CaseID=?");
			}
			else if (queryName == "PrUtility")
			{
				strBld.Append("SELECT PrUtility.SolutionID, ");
				strBld.Append("PrUtility.CaseID, ");
				strBld.Append("PrUtility.ModelID, ");
				strBld.Append("PrUtility.UtilityID, ");
				strBld.Append("PrUtility.Tag, ");
				strBld.Append("PrUtility.Description, ");
				strBld.Append("PrUtility.ReportOrder ");
				strBld.Append("FROM PrUtility ");
				strBld.Append("WHERE PrUtility.SolutionID=? ");
				strBld.Append("AND PrUtility.CaseID=? ");
				// The rows come back sorted by ReportOrder, so AddUtilityTable lists the utilities
				// in that order.
				strBld.Append("ORDER BY PrUtility.ReportOrder");
			}
			else
			{
				return null;
			}
			return strBld.ToString();
		}

		/// <summary>
		/// Loads everything the flowsheet needs, in a fixed order. It runs the queries of slots 0
		/// through 7 in turn and then this class's own query through the base class. The first
		/// failed query makes the method return false without running the rest. An empty slot
		/// throws, naming the data source type to register.
		/// </summary>
		public override bool DoQuery(string queryName)
		{
			bool hasSucceeded = false;
			lock (this)
			{
				// A query name that was already recorded as loaded returns true at once, and the
				// prerequisite queries are not run again.
				if (this.hasBeenQueriedList.ContainsKey(queryName))
				{
					return true;
				}
				// Prepare the prerequisite
				if (dataSrcRefList[0] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "ProcessSubmodelDataSrc"));
				}
				// Slot 0 loads the unit, group-member and P-row tables. AddSubmodTable and
				// AddPRowTable later read these through DoNodeFiltering.
				hasSucceeded = dataSrcRefList[0].DoQuery("PrUnit");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[0].DoQuery("PrGroupUnitMember");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[0].DoQuery("PrPRow");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				// Slot 1 loads the blend and blend quality rows. AddSubmodTable and
				// AddPropertyTable read them.
				if (dataSrcRefList[1] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc"));
				}
				hasSucceeded = dataSrcRefList[1].DoQuery("PrBlend");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[1].DoQuery("PrBlendQuality");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				// The exception text for slot 2 names UnitOfMeasureDataSrc, while
				// GetDataSourceRefType reports UnitOfMeasureInfo for that slot, and
				// AddPropertyTable and AddStreamTable cast the slot to UnitOfMeasureInfo.
				if (dataSrcRefList[2] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc"));
				}
				hasSucceeded = dataSrcRefList[2].DoQuery("PrUnitOfMeasure");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[2].DoQuery("PrUOMType");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[2].DoQuery("PrVTW");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				if (dataSrcRefList[3] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc"));
				}
				hasSucceeded = dataSrcRefList[3].DoQuery("PrStream");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				if (dataSrcRefList[4] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "InventoryDataSrc"));
				}
				hasSucceeded = dataSrcRefList[4].DoQuery("PrInventory");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				// Slot 5 runs both PrStreamQuality and PrQuality. Slot 7 below runs
				// PrStreamQuality again on its own reference.
				if (dataSrcRefList[5] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
				}
				hasSucceeded = dataSrcRefList[5].DoQuery("PrStreamQuality");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}
				hasSucceeded = dataSrcRefList[5].DoQuery("PrQuality");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				if (dataSrcRefList[6] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialBalanceDataSrc"));
				}
				hasSucceeded = dataSrcRefList[6].DoQuery("PrMaterialBalance");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				if (dataSrcRefList[7] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
				}
				hasSucceeded = dataSrcRefList[7].DoQuery("PrStreamQuality");
				if (!hasSucceeded)
				{
					return hasSucceeded;
				}

				// Runs only after every prerequisite has succeeded. Its result is the final result
				// of DoQuery.
				hasSucceeded = base.DoQuery(queryName);
			}
			return hasSucceeded;
		}


		/// <summary>
		/// This function is for filtering the rows from the result according to a certain nodeID, as well as additional conditiong string
		/// </summary>
		/// <param name="queryName">Name of query</param>
		/// <param name="nodeID">NodeID for filtering</param>
		/// <param name="extraFilter">Other conditional string</param>
		/// <returns>The array of results</returns>
		public override DataRow[ ] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			// The base class is called first for whatever bookkeeping it does, and its returned
			// rows are thrown away. The rows returned here always come from this instance's own
			// dataSet table.
			lock (this)
			{
				base.DoNodeFiltering(queryName, nodeID, extraFilter);
				// Locks the shared DataSet while Select runs, on top of the instance lock already
				// held.
				lock(dataSet)
				{
					DataTable table = dataSet.Tables[queryName];
					DataRow[ ]resultRows = null;

					// All three query names build the same filter. For example, nodeID 3 with
					// extraFilter "PeriodID=2" selects with "ModelID=3 AND PeriodID=2", and a null
					// extraFilter selects with "ModelID=3" alone. The extraFilter text is joined
					// into the expression unchanged, so it must be a valid DataTable.Select
					// expression.
					if(queryName == "PrUtility")
					{
						if(extraFilter == null)
						{
							resultRows = table.Select("ModelID=" + nodeID);
						}
						else
						{
							resultRows = table.Select("ModelID=" + nodeID + " AND " + extraFilter);
						}
					}
					else if (queryName == "PrLink")
					{
						if(extraFilter == null)
						{
							resultRows = table.Select("ModelID=" + nodeID);
						}
						else
						{
							resultRows = table.Select("ModelID=" + nodeID + " AND " + extraFilter);
						}
					}
					else if (queryName == "PrUtilityLink")
					{
						if(extraFilter == null)
						{
							resultRows = table.Select("ModelID=" + nodeID);
						}
						else
						{
							resultRows = table.Select("ModelID=" + nodeID + " AND " + extraFilter);
						}
					}
					else
					{
						// Any other query name returns null without reading a table. Callers that
						// loop over the result would then fail with a NullReferenceException.
						return null;
					}
					return resultRows;
				}
			}
		}
		#endregion

		#region implementation of IPimsTableReportDataSrc
		/// <summary>
		/// This function is for formatting the result obtained from DB easy to extract the data
		/// </summary>
		/// <param name="pimsReport">Pims report description for this query</param>
		/// <param name="sectionName">Section name for formatting, only Flowsheet is supported</param>
		/// <returns>TableDataList object for the flowsheet</returns>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			// Produces the flowsheet tables only when the report is a FlowsheetDataFile and the
			// section is "Flowsheet". In every other case it returns null, not an empty list.
			lock (this)
			{
				if(!typeof(FlowsheetDataFile).IsInstanceOfType(pimsReport))
				{
					return null;
				}
				// The periodic flag decides three things: whether a PERIODS table and TANKS tables
				// appear, whether titles carry period tags, and whether every period or only
				// period index 0 is written.
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				if (sectionName == "Flowsheet")
				{
					TableDataList tableDataList = new TableDataList();
					if(isPeriodic)
					{
						AddPeriodTable(tableDataList, pimsReport.ModelID);
					}
					// Must run before the link, utility-link, property and P-row tables, because
					// it rebuilds the unit and blend name maps they look names up in.
					AddSubmodTable(tableDataList, pimsReport.ModelID);
					AddStreamTable(tableDataList, pimsReport.ModelID);
					AddUtilityTable(tableDataList, pimsReport.ModelID);
					int periodCount = periodIDs.Length;
					// For example, with two periods the order is PERIODS, SUBMODS, STREAMS,
					// UTILITIES, then TANKS p1, LINKS p1, TANKS p2, LINKS p2, then UTLINKS p1,
					// UTLINKS p2, then PROPERTIES p1, PROPERTIES p2, and last the PROWS tables.
					if(isPeriodic)
					{
						for(int periodIndex=0;periodIndex<periodCount;periodIndex++)
						{
							AddTankTable(tableDataList, pimsReport.ModelID, periodIndex, isPeriodic);
							AddLinkTable(tableDataList, pimsReport.ModelID, periodIndex, isPeriodic);
						}
						for(int periodIndex=0;periodIndex<periodCount;periodIndex++)
						{
							AddUTLinkTable(tableDataList, pimsReport.ModelID, periodIndex, isPeriodic);
						}
						for(int periodIndex=0;periodIndex<periodCount;periodIndex++)
						{
							AddPropertyTable(tableDataList, pimsReport.ModelID, periodIndex, isPeriodic);
						}
					}
					else
					{
						// A non-periodic case writes no TANKS table and uses only the first period
						// ID for its links, utility links and properties.
						AddLinkTable(tableDataList, pimsReport.ModelID, 0, isPeriodic);
						AddUTLinkTable(tableDataList, pimsReport.ModelID, 0, isPeriodic);
						AddPropertyTable(tableDataList, pimsReport.ModelID, 0, isPeriodic);
					}
					// AddPRowTable loops over all periods by itself, so it is called once, outside
					// the period loops.
					AddPRowTable(tableDataList, pimsReport.ModelID);
					return tableDataList;
				}
				return null;
			}
		}

		/// <summary>
		/// Writes one TANKS table for a single period. It has one row for each inventory stream
		/// that has a data row for this period and whose values the inventory source reports as
		/// readable.
		/// </summary>
		protected void AddTankTable(
			TableDataList tableDataList,
			int modelID,
			int periodIndex,
			bool isPeriodic)
		{
			lock (this)
			{
				MultiIntHashtable rowMap = null;
				ArrayList streamRow = null;
				Hashtable streamID_BlendName=null;
				InventoryDataSrc inventoryDataSrc = (InventoryDataSrc)dataSrcRefList[4];
				// The inventory source fills the row map keyed by period ID and stream ID, the
				// ordered list of stream identities, and a blend-name map that is not used here.
				inventoryDataSrc.GetInventoryData(modelID, ref rowMap, ref streamRow, ref streamID_BlendName);

				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;

				// Seven columns: tank name, description, stream tag and four numeric columns. The
				// narrow layout starts the second column at 5 and the extended layout starts it at
				// 21.
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[7];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 20);
					colSpec[2] = new FixPositionColumnSpec(42, 3);
					colSpec[3] = new FixPositionColumnSpec(46, 13);
					colSpec[4] = new FixPositionColumnSpec(60, 13);
					colSpec[5] = new FixPositionColumnSpec(74, 13);
					colSpec[6] = new FixPositionColumnSpec(88, 13);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 4);
					colSpec[1] = new FixPositionColumnSpec(5, 20);
					colSpec[2] = new FixPositionColumnSpec(26, 3);
					colSpec[3] = new FixPositionColumnSpec(30, 13);
					colSpec[4] = new FixPositionColumnSpec(44, 13);
					colSpec[5] = new FixPositionColumnSpec(58, 13);
					colSpec[6] = new FixPositionColumnSpec(72, 13);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				if(!isPeriodic)
				{
					tableData.Title = "TANKS";
				}
				else
				{
					tableData.Title = "TANKS " + solutionInfo.PeriodTag(solutionID, caseID, periodIndex);
				}
				
				int temperatureUOMID = 0;
				// The period index is turned into a period ID, because the inventory row map is
				// keyed by IDs and not by positions.
				int periodID = periodIDs[periodIndex];
				MultipleIntegerKey multipleIntegerKey;
				DataRow dataRow;
				double amount = 0.0;
				double specificGravity = 0.0;
				double temperature = 0.0;
				double pressure = 0.0;
				double BSW = 0.0;
				double RVP = 0.0;
				bool amountUseDefault = false;
				bool specificGravityUseDefault = false;
				bool temperatureUseDefault = false;
				bool BSWUseDefault = false;
				bool pressureUseDefault = false;
				bool RVPUseDefault = false;
				// Formats numbers with a clone of the en-US number format, so the output does not
				// depend on the machine's culture and the shared culture object is never changed.
				System.Globalization.CultureInfo culInfoEN = new System.Globalization.CultureInfo("en-us");
				System.Globalization.NumberFormatInfo fmtInfo = (System.Globalization.NumberFormatInfo)culInfoEN.NumberFormat.Clone();
				fmtInfo.NumberDecimalDigits=5;
				foreach(StreamIdentity streamIdentity in streamRow)
				{
					// A new two-part key is built for each stream: the period ID in slot 0 and the
					// stream ID in slot 1. This matches the layout of the inventory row map.
					multipleIntegerKey = new MultipleIntegerKey(2);
					multipleIntegerKey.SetValue(0, periodID);
					multipleIntegerKey.SetValue(1, streamIdentity.ID);
					if(rowMap.ContainsKey(multipleIntegerKey))
					{
						dataRow = (DataRow)rowMap[multipleIntegerKey];
						// A row is added only when the inventory source reports success for this
						// data row. The same ref variables are reused from stream to stream and
						// are refilled by each call.
						if(inventoryDataSrc.GetInventorySingleRowData(dataRow, ref amount,
							ref amountUseDefault, ref specificGravity, ref specificGravityUseDefault, ref temperature, ref temperatureUseDefault, 
							ref temperatureUOMID, ref BSW, ref BSWUseDefault, ref pressure, ref pressureUseDefault, ref RVP, ref RVPUseDefault))
						{
							tableRow = tableData.AddRow();
							// The tank name is the stream tag with a "T" prefix, and the bare tag
							// follows in the third column.
							tableRow.AddCell(GetTankName(streamIdentity.Name, false), CellAlignment.AlignLeft);
							tableRow.AddCell(streamIdentity.Description, CellAlignment.AlignLeft);
							tableRow.AddCell(streamIdentity.Name, CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							// Each numeric cell is added in every case but left empty when its
							// value is defaulted. A real value is multiplied by 1000 before
							// E-format output, so 0.25 is written as 250 in exponent form. The
							// four numeric cells hold amount, BSW, pressure and specific gravity,
							// in that order.
							if(!amountUseDefault)
							{
								amount*=1000.0;
								tableCell.Text = amount.ToString("E", fmtInfo);
							}
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!BSWUseDefault)
							{
								BSW*=1000.0;
								tableCell.Text = BSW.ToString("E", fmtInfo);
							}
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!pressureUseDefault)
							{
								pressure*=1000.0;
								tableCell.Text = pressure.ToString("E", fmtInfo);
							}
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!specificGravityUseDefault)
							{
								specificGravity*=1000.0;
								tableCell.Text = specificGravity.ToString("E", fmtInfo);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes one LINKS table for a single period. Each row holds a stream link between two
		/// endpoints named by unit type, plus the link's from and to values.
		/// </summary>
		protected void AddLinkTable(
			TableDataList tableDataList,
			int modelID,
			int periodIndex,
			bool isPeriodic)
		{
			lock (this)
			{
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;

				// Five columns: source, destination, stream tag, from value and to value. The
				// extended layout leaves gaps of two to four characters between the name columns.
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[5];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(22, 20);
					colSpec[2] = new FixPositionColumnSpec(46, 20);
					colSpec[3] = new FixPositionColumnSpec(68, 13);
					colSpec[4] = new FixPositionColumnSpec(83, 13);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 4);
					colSpec[1] = new FixPositionColumnSpec(6, 4);
					colSpec[2] = new FixPositionColumnSpec(14, 3);
					colSpec[3] = new FixPositionColumnSpec(19, 13);
					colSpec[4] = new FixPositionColumnSpec(34, 13);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				if(!isPeriodic)
				{
					tableData.Title = "LINKS";
				}
				else
				{
					tableData.Title = "LINKS " + solutionInfo.PeriodTag(solutionID, caseID, periodIndex);
				}

				int periodID = periodIDs[periodIndex];
				// Filters this class's own PrLink rows by model and period ID. DoQuery must
				// already have loaded them, or the table lookup fails.
				DataRow[ ] rows = DoNodeFiltering("PrLink", modelID, "PeriodID=" + periodID);
				int sourceID;
				int destinationID;
				int sourceUnitTypeID;
				int destinationUnitTypeID;
				int streamID;
				string sourceName;
				string destinationName;
				string streamName;
				double val;

				System.Globalization.CultureInfo culInfoEN = new System.Globalization.CultureInfo("en-us");
				System.Globalization.NumberFormatInfo fmtInfo = (System.Globalization.NumberFormatInfo)culInfoEN.NumberFormat.Clone();
				fmtInfo.NumberDecimalDigits=5;
				foreach(DataRow drow in rows)
				{
					// Rows without a ReportTag are skipped before any cast, because the stream tag
					// is needed both as the third cell and to name inventory endpoints.
					if(!drow.IsNull("ReportTag"))
					{ //workaround for view bug
						sourceID = (int)drow["SourceID"];
						sourceUnitTypeID = (int)drow["SourceUnitTypeID"];
						destinationID = (int)drow["DestinationID"];
						destinationUnitTypeID = (int)drow["DestinationUnitTypeID"];
						streamID = (int)drow["StreamID"];
						streamName = (string)drow["ReportTag"];
						sourceName = null;
						// Process units are named from the unit map, and recipes from the blend
						// map with a "B" prefix. BUY and SELL are fixed words. An inventory
						// endpoint becomes "T" plus the linked stream tag, so for stream "ABC" it
						// is "TABC". Any other unit type leaves the name null.
						switch(sourceUnitTypeID)
						{
							case (int)UnitTypes.PR_UNITTYPE_PROCESS:
								if(unitIDNameMap.ContainsKey(sourceID))
								{
									sourceName = (string)unitIDNameMap[sourceID];
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_BUY:
								sourceName = "BUY";
								break;
							case (int)UnitTypes.PR_UNITTYPE_SELL:
								sourceName = "SELL";
								break;
							case (int)UnitTypes.PR_UNITTYPE_RECIPE:
								if(blendIDNameMap.ContainsKey(sourceID))
								{
									sourceName = (string)blendIDNameMap[sourceID];
									sourceName = GetBlendSubmodName(sourceName, false);
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_INVENTORY:
								sourceName = GetTankName(streamName, false);
								break;
						}
						destinationName = null;
						switch(destinationUnitTypeID)
						{
							case (int)UnitTypes.PR_UNITTYPE_PROCESS:
								if(unitIDNameMap.ContainsKey(destinationID))
								{
									destinationName = (string)unitIDNameMap[destinationID];
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_BUY:
								destinationName = "BUY";
								break;
							case (int)UnitTypes.PR_UNITTYPE_SELL:
								destinationName = "SELL";
								break;
							case (int)UnitTypes.PR_UNITTYPE_RECIPE:
								if(blendIDNameMap.ContainsKey(destinationID))
								{
									destinationName = (string)blendIDNameMap[destinationID];
									destinationName = GetBlendSubmodName(destinationName, false);
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_INVENTORY:
								destinationName = GetTankName(streamName, false);
								break;
						}

						// A link is left out of the table when either endpoint got no name. That
						// happens for an unknown unit type, or for an ID missing from the unit or
						// blend map.
						if(sourceName!=null && destinationName!=null)
						{
							tableRow = tableData.AddRow();
							tableRow.AddCell(sourceName, CellAlignment.AlignLeft);
							tableRow.AddCell(destinationName, CellAlignment.AlignLeft);
							tableRow.AddCell(streamName, CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							// A null value leaves its cell empty. A negative value is written as a
							// minus sign followed by its absolute value in E format, so -12.5 gets
							// the same text that 12.5 gets, with a leading "-".
							if(!drow.IsNull("FromValue"))
							{
								val = (double)drow["FromValue"];
								if(val >= 0.0)
								{
									tableCell.Text = val.ToString("E", fmtInfo);
								}
								else
								{
									val = -val;
									tableCell.Text = "-" + val.ToString("E", fmtInfo);
								}
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!drow.IsNull("ToValue"))
							{
								val = (double)drow["ToValue"];
								if(val >= 0.0)
								{
									tableCell.Text = val.ToString("E", fmtInfo);
								}
								else
								{
									val = -val;
									tableCell.Text = "-" + val.ToString("E", fmtInfo);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes one UTLINKS table for a single period. It mirrors AddLinkTable, but its rows come
		/// from PrUtilityLink and it uses the utility Tag where AddLinkTable uses the stream tag.
		/// </summary>
		protected void AddUTLinkTable(
			TableDataList tableDataList,
			int modelID,
			int periodIndex,
			bool isPeriodic)
		{
			lock (this)
			{
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;

				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[5];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(22, 20);
					colSpec[2] = new FixPositionColumnSpec(46, 20);
					colSpec[3] = new FixPositionColumnSpec(68, 13);
					colSpec[4] = new FixPositionColumnSpec(83, 13);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 4);
					colSpec[1] = new FixPositionColumnSpec(6, 4);
					colSpec[2] = new FixPositionColumnSpec(14, 3);
					colSpec[3] = new FixPositionColumnSpec(19, 13);
					colSpec[4] = new FixPositionColumnSpec(34, 13);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				if(!isPeriodic)
				{
					tableData.Title = "UTLINKS";
				}
				else
				{
					tableData.Title = "UTLINKS " + solutionInfo.PeriodTag(solutionID, caseID, periodIndex);
				}

				int periodID = periodIDs[periodIndex];
				// Takes this model's utility-link rows for the chosen period ID, from the result
				// DoQuery loaded through the base class.
				DataRow[ ] rows = DoNodeFiltering("PrUtilityLink", modelID, "PeriodID=" + periodID);
				int sourceID;
				int destinationID;
				int sourceUnitTypeID;
				int destinationUnitTypeID;
				int utilityID;
				string sourceName;
				string destinationName;
				string utilityName;
				double val;

				System.Globalization.CultureInfo culInfoEN = new System.Globalization.CultureInfo("en-us");
				System.Globalization.NumberFormatInfo fmtInfo = (System.Globalization.NumberFormatInfo)culInfoEN.NumberFormat.Clone();
				fmtInfo.NumberDecimalDigits=5;
				foreach(DataRow drow in rows)
				{
					// Every ID column and the Tag must be non-null before the casts below. A row
					// that fails any of these checks is dropped without notice.
					if(!drow.IsNull("SourceID") && !drow.IsNull("SourceUnitTypeID") &&
						!drow.IsNull("DestinationID") && !drow.IsNull("DestinationUnitTypeID") &&
						!drow.IsNull("UtilityID") && !drow.IsNull("Tag"))
					{//workaround for view bug
						sourceID = (int)drow["SourceID"];
						sourceUnitTypeID = (int)drow["SourceUnitTypeID"];
						destinationID = (int)drow["DestinationID"];
						destinationUnitTypeID = (int)drow["DestinationUnitTypeID"];
						utilityID = (int)drow["UtilityID"];
						utilityName = (string)drow["Tag"];
						sourceName = null;
						switch(sourceUnitTypeID)
						{
							case (int)UnitTypes.PR_UNITTYPE_PROCESS:
								if(unitIDNameMap.ContainsKey(sourceID))
								{
									sourceName = (string)unitIDNameMap[sourceID];
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_BUY:
								sourceName = "BUY";
								break;
							case (int)UnitTypes.PR_UNITTYPE_SELL:
								sourceName = "SELL";
								break;
							case (int)UnitTypes.PR_UNITTYPE_RECIPE:
								if(blendIDNameMap.ContainsKey(sourceID))
								{
									sourceName = (string)blendIDNameMap[sourceID];
									sourceName = GetBlendSubmodName(sourceName, false);
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_INVENTORY:
								// An inventory endpoint of a utility link is named "T" plus the
								// utility Tag, not a stream tag.
								sourceName = GetTankName(utilityName, false);
								break;
						}
						destinationName = null;
						switch(destinationUnitTypeID)
						{
							case (int)UnitTypes.PR_UNITTYPE_PROCESS:
								if(unitIDNameMap.ContainsKey(destinationID))
								{
									destinationName = (string)unitIDNameMap[destinationID];
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_BUY:
								destinationName = "BUY";
								break;
							case (int)UnitTypes.PR_UNITTYPE_SELL:
								destinationName = "SELL";
								break;
							case (int)UnitTypes.PR_UNITTYPE_RECIPE:
								if(blendIDNameMap.ContainsKey(destinationID))
								{
									destinationName = (string)blendIDNameMap[destinationID];
									destinationName = GetBlendSubmodName(destinationName, false);
								}
								break;
							case (int)UnitTypes.PR_UNITTYPE_INVENTORY:
								destinationName = GetTankName(utilityName, false);
								break;
						}

						// As with stream links, a row appears only when both endpoints resolved to
						// a name.
						if(sourceName!=null && destinationName!=null)
						{
							tableRow = tableData.AddRow();
							tableRow.AddCell(sourceName, CellAlignment.AlignLeft);
							tableRow.AddCell(destinationName, CellAlignment.AlignLeft);
							tableRow.AddCell(utilityName, CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!drow.IsNull("FromValue"))
							{
								val = (double)drow["FromValue"];
								if(val >= 0.0)
								{
									tableCell.Text = val.ToString("E", fmtInfo);
								}
								else
								{
									val = -val;
									tableCell.Text = "-" + val.ToString("E", fmtInfo);
								}
							}

							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!drow.IsNull("ToValue"))
							{
								val = (double)drow["ToValue"];
								if(val >= 0.0)
								{
									tableCell.Text = val.ToString("E", fmtInfo);
								}
								else
								{
									val = -val;
									tableCell.Text = "-" + val.ToString("E", fmtInfo);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one PROPERTIES table for a single period. It lists blend volume-to-weight values,
		/// blend quality values that carry a "#" marker when the activity equals a spec limit, and
		/// stream quality values that carry a "*" marker when the use-default code is 2.
		/// </summary>
		protected void AddPropertyTable(
			TableDataList tableDataList,
			int modelID,
			int periodIndex,
			bool isPeriodic)
		{
			lock (this)
			{
				// Reads four slots by fixed index, so each slot must hold the type
				// GetDataSourceRefType reports for it, or the cast throws InvalidCastException.
				UnitOfMeasureInfo unitOfMeasureInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];
				StreamQualityDataSrc qualityDataSrc = (StreamQualityDataSrc)dataSrcRefList[7];
				SpecificationBlendDataSrc blendDataSrc = (SpecificationBlendDataSrc)dataSrcRefList[1];
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;

				// Four columns: name, property tag, value and a one-character marker.
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[4];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 3);
					colSpec[2] = new FixPositionColumnSpec(25, 14);
					colSpec[3] = new FixPositionColumnSpec(39, 1);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 3);
					colSpec[1] = new FixPositionColumnSpec(4, 3);
					colSpec[2] = new FixPositionColumnSpec(8, 14);
					colSpec[3] = new FixPositionColumnSpec(22, 1);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				if(!isPeriodic)
				{
					tableData.Title = "PROPERTIES";
				}
				else
				{
					tableData.Title = "PROPERTIES " + solutionInfo.PeriodTag(solutionID, caseID, periodIndex);
				}

				int periodID = periodIDs[periodIndex];
				// Blend rows are taken for the model without a period filter, while blend quality
				// rows are limited to the current period ID.
				DataRow[ ] blendRows = blendDataSrc.DoNodeFiltering("PrBlend", modelID, null);
				DataRow[ ] blendQualityRows = blendDataSrc.DoNodeFiltering("PrBlendQuality", modelID, "PeriodID="+periodID);
				string blendName;
				string blendDescription="";
				string streamName="";
				string qualityName="";
				int blendID=0;
				int qualityID=0;
				int streamID=0;
				int useDefault=0;
				double activity=0.0;
				double value=0.0;
				double minSpec=0.0;
				double maxSpec=0.0;
				double VTW;

				bool activityUseDefault = false;
				bool valueUseDefault = false;
				bool minSpecUseDefault = false;
				bool maxSpecUseDefault = false;

				// Holds blend IDs and stream IDs that already have a "vtw" row, so each ID gets
				// only one. Blend IDs and stream IDs share this one table, so a stream whose ID
				// equals a blend ID already listed gets no vtw row of its own.
				Hashtable streamIDQualityIDList = new Hashtable(50);
				System.Globalization.CultureInfo culInfoEN = new System.Globalization.CultureInfo("en-us");
				System.Globalization.NumberFormatInfo fmtInfo = (System.Globalization.NumberFormatInfo)culInfoEN.NumberFormat.Clone();
				fmtInfo.NumberDecimalDigits=5;
				int redundency=0;
				// First pass: one vtw row per distinct blend ID, named by the blend description,
				// with the volume-to-weight value for this model, period and ID.
				foreach(DataRow blendRow in blendRows)
				{
					if(blendDataSrc.GetBlendStreamName(blendRow, ref blendID, ref blendDescription, ref streamName))
					{
						if(!streamIDQualityIDList.ContainsKey(blendID))
						{
							streamIDQualityIDList.Add(blendID, blendID);
							tableRow = tableData.AddRow();
							tableRow.AddCell(blendDescription, CellAlignment.AlignLeft);
							tableRow.AddCell("vtw", CellAlignment.AlignLeft);
							VTW = unitOfMeasureInfo.GetVTW(modelID, periodID, blendID);
							tableRow.AddCell(VTW.ToString("E", fmtInfo), CellAlignment.AlignRight);
						}
					}
				}

				// Second pass: one row per blend quality that the blend source reports as readable
				// and whose blend ID is in the blend map AddSubmodTable built.
				foreach(DataRow blendQualityRow in blendQualityRows)
				{
					if(blendDataSrc.GetBlendQualityRowData(blendQualityRow, ref blendID, 
						ref qualityID, ref qualityName, ref activity, ref activityUseDefault,
						ref value, ref valueUseDefault, ref minSpec, ref minSpecUseDefault,
						ref maxSpec, ref maxSpecUseDefault))
					{
						if(blendIDNameMap.ContainsKey(blendID))
						{
							blendName = (string)blendIDNameMap[blendID];
						
							tableRow = tableData.AddRow();
							tableRow.AddCell(blendName, CellAlignment.AlignLeft);
							tableRow.AddCell(qualityName, CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							// The value cell shows the activity when it is set, and otherwise the
							// value. It stays empty when both are defaulted.
							if(!activityUseDefault)
							{
								tableCell.Text = activity.ToString("E", fmtInfo);
							}
							else if(!valueUseDefault)
							{
								tableCell.Text = value.ToString("E", fmtInfo);
							}

							redundency=0;
							// The "#" marker is set when a non-default activity exactly equals a
							// non-default minimum or maximum spec. For example, an activity of 0.8
							// with a maximum spec of 0.8 is marked. The comparison is exact
							// equality on doubles.
							if(!activityUseDefault && !minSpecUseDefault && activity==minSpec)
							{
								redundency=1;
							}
							if(!activityUseDefault && !maxSpecUseDefault && activity==maxSpec)
							{
								redundency=1;
							}
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignLeft;
							if(redundency==1)
							{
								tableCell.Text="#";
							}
						}
					}
				}
				// Third pass: stream quality rows for this model and period, taken from slot 7.
				DataRow[ ] streamQualityRows = qualityDataSrc.DoNodeFiltering(
					"PrStreamQuality", modelID, "PeriodID="+periodID);
				Hashtable qualityIDTagMapList = null;
				// The map from quality ID to a GeneralProperty supplies each row's property name.
				// Qualities missing from the map are skipped.
				qualityDataSrc.GetQualityIDTagMap(modelID, ref qualityIDTagMapList);
				// The rows this filter returns are discarded. Only the filter call itself is made
				// before GetStreamName is used below.
				streamDataSrc.DoNodeFiltering("PrStream", modelID, null);
				GeneralProperty prop;
				foreach(DataRow streamQualityRow in streamQualityRows)
				{
					if(qualityDataSrc.GetStreamQualityRowData(streamQualityRow, ref streamID, 
						ref qualityID, ref value, ref valueUseDefault, ref useDefault))
					{
						if(qualityIDTagMapList.ContainsKey(qualityID))
						{
							prop = (GeneralProperty)qualityIDTagMapList[qualityID];
							qualityName = prop.PropertyName; 
							blendName = streamDataSrc.GetStreamName(streamID);
							// A stream's vtw row is written just before its first quality row,
							// unless its ID is already in the shared set.
							if(!streamIDQualityIDList.ContainsKey(streamID))
							{
								streamIDQualityIDList.Add(streamID, streamID);
								tableRow = tableData.AddRow();
								tableRow.AddCell(blendName, CellAlignment.AlignLeft);
								tableRow.AddCell("vtw", CellAlignment.AlignLeft);
								VTW = unitOfMeasureInfo.GetVTW(modelID, periodID, streamID);
								tableRow.AddCell(VTW.ToString("E", fmtInfo), CellAlignment.AlignRight);
							}
							tableRow = tableData.AddRow();
							tableRow.AddCell(blendName, CellAlignment.AlignLeft);
							tableRow.AddCell(qualityName, CellAlignment.AlignLeft);
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignRight;
							if(!valueUseDefault)
							{
								tableCell.Text = value.ToString("E", fmtInfo);
							}

							redundency=0;
							// A use-default code of exactly 2 puts "*" in the marker column. Any
							// other code leaves the marker empty.
							if(useDefault==2)
							{
								redundency=2;
							}
							tableCell = tableRow.AddCell();
							tableCell.Align = CellAlignment.AlignLeft;
							if(redundency==2)
							{
								tableCell.Text = "*";
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the PROWS tables for every period in one call. A new table starts each time the
		/// unit ID changes from the last unit written, so rows of the same unit that follow one
		/// another share a table.
		/// </summary>
		protected void AddPRowTable(
			TableDataList tableDataList,
			int modelID)
		{
			lock (this)
			{
				System.Globalization.CultureInfo culInfoEN = new System.Globalization.CultureInfo("en-us");
				// This cloned format is changed on each row to set the decimal count. Because it
				// is a clone, the shared en-US culture is not touched.
				System.Globalization.NumberFormatInfo fmtInfo = (System.Globalization.NumberFormatInfo)culInfoEN.NumberFormat.Clone();
				ProcessSubmodelDataSrc processSubmodelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				FixPositionTableData tableData = null;
				TableRow tableRow;
				TableCell tableCell;
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[3];

				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 20);
					colSpec[2] = new FixPositionColumnSpec(42, 10);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 4);
					colSpec[1] = new FixPositionColumnSpec(5, 20);
					colSpec[2] = new FixPositionColumnSpec(26, 10);
				}
				int periodID;
				int unitID =0;
				int groupID = 0;
				int pRowCount = 0;
				int subModelID2 = -1;
				string timingRule="";
				double timingValue =0.0;
				bool isQuery = false;
				bool pRowFlag = false;
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				int pRowCount2;
				for(int sm_index=0; sm_index<periodIDs.Length; sm_index++)
				{
					periodID = periodIDs[sm_index];
					// Resetting to -1 at the start of each period means the first readable P-row
					// of every period opens a new table with that period's title.
					subModelID2 = -1;
					DataRow[ ] rows2 = processSubmodelDataSrc.DoNodeFiltering("PrPRow", modelID, "PeriodID="+periodID);
					foreach(DataRow drow2 in rows2)
					{
						pRowCount2=0;
						// Each readable P-row gives its unit, group, timing rule and value, the
						// query flag, and a decimal count in pRowCount2. That count is reset to
						// zero before each call.
						if(processSubmodelDataSrc.GetPRowRowData(drow2, ref unitID, 
							ref pRowCount, ref groupID, ref timingRule, ref timingValue, ref isQuery, ref pRowCount2, ref pRowFlag))
						{
							// A unit ID differing from the previous written unit adds a table,
							// even if this row is later skipped because its unit is unnamed.
							if(unitID!=subModelID2)
							{
								tableData = tableDataList.AddFixPositionTable(colSpec);
								if(!isPeriodic)
								{
									tableData.Title = "PROWS";
								}
								else
								{
									tableData.Title = "PROWS " + solutionInfo.PeriodTag(solutionID, caseID, sm_index);
								}
							}
							// Always true here for any readable row, since a change from -1 has
							// already created a table. Rows whose unit is missing from the unit
							// map are not written, and they do not update the last-unit marker.
							if(tableData!=null)
							{
								if(unitIDNameMap.ContainsKey(unitID))
								{
									string unitName = (string)unitIDNameMap[unitID];
									tableRow = tableData.AddRow();
									tableRow.AddCell(unitName, CellAlignment.AlignLeft);//unit name
									tableRow.AddCell(timingRule, CellAlignment.AlignLeft);
									tableCell = tableRow.AddCell();
									tableCell.Align = CellAlignment.AlignRight;
									// The value is written in fixed-point with the row's own
									// decimal count. For example, a timing value of 3.14159 with a
									// count of 2 becomes "3.14". Query rows, and rows whose group
									// ID is 1, get an empty value cell.
									if(!isQuery && groupID!=1)
									{
										fmtInfo.NumberDecimalDigits = pRowCount2;
										tableCell.Text = timingValue.ToString("F", fmtInfo);
									}
									subModelID2 = unitID;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes the single UTILITIES table of tag and description, using the PrUtility rows this
		/// class loaded, which are sorted by report order.
		/// </summary>
		protected void AddUtilityTable(
			TableDataList tableDataList,
			int modelID)
		{
			lock (this)
			{
				FixPositionTableData tableData;
				TableRow tableRow;
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[2];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 20);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 3);
					colSpec[1] = new FixPositionColumnSpec(4, 20);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				tableData.Title = "UTILITIES";

				// No period filter is applied, because PrUtility has no period column in its
				// query.
				DataRow[ ] rows = DoNodeFiltering("PrUtility", modelID, null);
				string utilityTag, utilityDescription;
				foreach(DataRow drow in rows)
				{
					// Rows without a UtilityID or Tag are skipped. A null Description becomes an
					// empty cell instead of causing the row to be dropped.
					if(!drow.IsNull("UtilityID") && !drow.IsNull("Tag"))
					{ //workaround for view bug
						utilityTag = (string)drow["Tag"];
						if(!drow.IsNull("Description"))
						{
							utilityDescription = (string)drow["Description"];
						}
						else
						{
							utilityDescription = "";
						}
						tableRow = tableData.AddRow();
						tableRow.AddCell(utilityTag, CellAlignment.AlignLeft);
						tableRow.AddCell(utilityDescription, CellAlignment.AlignLeft);
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the single STREAMS table. Each stream has a name, a description, its
		/// unit-of-measure tag and a "V" or "W" flag, with the material balance always taken from
		/// the first period.
		/// </summary>
		protected void AddStreamTable(
			TableDataList tableDataList,
			int modelID)
		{
			lock (this)
			{
				UnitOfMeasureInfo unitOfMeasureInfo = (UnitOfMeasureInfo)dataSrcRefList[2];
				StreamDataSrc streamDataSrc = (StreamDataSrc)dataSrcRefList[3];
				MaterialBalanceDataSrc materialBalanceDataSrc = (MaterialBalanceDataSrc)dataSrcRefList[6];
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[4];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 20);
					colSpec[2] = new FixPositionColumnSpec(42, 8);
					colSpec[3] = new FixPositionColumnSpec(51, 1);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 3);
					colSpec[1] = new FixPositionColumnSpec(4, 20);
					colSpec[2] = new FixPositionColumnSpec(25, 8);
					colSpec[3] = new FixPositionColumnSpec(34, 1);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				tableData.Title = "STREAMS";

				DataRow[ ] rows = streamDataSrc.DoNodeFiltering("PrStream", modelID, null);
				string streamName="";
				string streamDescription="";
				int streamID=0;
				int streamType = 0;
				int UOMTypeID = 0;
				// Always the first period, even in a periodic case. An empty period list throws
				// IndexOutOfRangeException here.
				int firstPeriodID = periodIDs[0];
				double MBstartMass = 0.0;
				double MBendMass = 0.0;
				double MBendVolume = 0.0;
				bool MBstartMassUseDefault = false;
				bool MBendMassUseDefault = false;
				bool MBendVolumeUseDefault = false;
				bool MBendVolumeIsVolume = false;
				int UOMID=0;
				string UOMTag;
				foreach(DataRow drow in rows)
				{
					// Streams the stream source cannot read, and diesel-type streams, are left
					// out.
					if(streamDataSrc.GetStreamInfo(drow, ref streamID, ref streamName, 
						ref streamDescription, ref streamType) && (streamType!=(int)StreamProperties.PR_STREAMTYPE_DIESEL))
					{
						// A non-null StreamDescription column, where the row has one, replaces the tag in the first cell.
						if(drow.Table.Columns.Contains("StreamDescription") && !drow.IsNull("StreamDescription"))
						{ 
							streamName = (string)drow["StreamDescription"];
						}
						tableRow = tableData.AddRow();
						tableRow.AddCell(streamName, CellAlignment.AlignLeft);
						tableRow.AddCell(streamDescription, CellAlignment.AlignLeft);
						// The boolean result of the material-balance lookup is not checked. When
						// the lookup finds nothing, UOMID keeps whatever value the previous stream
						// left in it.
						materialBalanceDataSrc.GetMaterialBalanceData(firstPeriodID, modelID, streamID,
							ref MBstartMass, ref MBstartMassUseDefault, ref MBendMass, ref MBendMassUseDefault,
							ref UOMID, ref MBendVolume, ref MBendVolumeUseDefault, ref UOMTypeID, ref MBendVolumeIsVolume);

						// Looks up the unit-of-measure tag for this model, stream and UOM ID that
						// the material balance returned.
						UOMTag = unitOfMeasureInfo.GetUOM(modelID, streamID, UOMID);
						tableRow.AddCell(UOMTag, CellAlignment.AlignLeft);
						tableCell = tableRow.AddCell();
						tableCell.Align = CellAlignment.AlignLeft;
						// "V" is written only when the UOM ID is the barrel constant. Every other
						// UOM ID gets "W".
						if(UOMID == (int)UOMProperties.PR_UOM_BARREL)
						{
							tableCell.Text = "V";
						}
						else
						{
							tableCell.Text = "W";
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the single SUBMODS table and rebuilds both name maps that later tables depend on.
		/// The rows come in three groups: fixed BUY and SELL rows, one row per blend, and one row
		/// per process unit.
		/// </summary>
		protected void AddSubmodTable(
			TableDataList tableDataList,
			int modelID)
		{
			lock (this)
			{
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;
				
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[4];
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 2);
					colSpec[2] = new FixPositionColumnSpec(23, 1);
					colSpec[3] = new FixPositionColumnSpec(25, 20);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 4);
					colSpec[1] = new FixPositionColumnSpec(5, 2);
					colSpec[2] = new FixPositionColumnSpec(7, 1);
					colSpec[3] = new FixPositionColumnSpec(9, 20);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				tableData.Title = "SUBMODS";

				// The BUY and SELL rows always come first, with their middle two cells left empty.
				tableRow = tableData.AddRow();
				tableRow.AddCell("BUY", CellAlignment.AlignLeft);
				tableRow.AddCell();
				tableRow.AddCell();
				tableRow.AddCell("PURCHASES", CellAlignment.AlignLeft);
				tableRow = tableData.AddRow();
				tableRow.AddCell("SELL", CellAlignment.AlignLeft);
				tableRow.AddCell();
				tableRow.AddCell();
				tableRow.AddCell("SALES", CellAlignment.AlignLeft);

				//RECIPE
				SpecificationBlendDataSrc blendDataSrc = (SpecificationBlendDataSrc)dataSrcRefList[1];
				DataRow[ ] rows = blendDataSrc.DoNodeFiltering("PrBlend", modelID, null);
				string streamName = "";
				string description = "";
				int blendID = 0;
				// The map is cleared before it is refilled, so blend names from an earlier model
				// cannot resolve links of this one.
				blendIDNameMap.Clear();
				foreach(DataRow drow in rows)
				{
					if(blendDataSrc.GetBlendStreamName(drow, ref blendID, ref description, ref streamName))
					{
						tableRow = tableData.AddRow();

						// A blend row is named "B" plus the description. Its last cell is the
						// blend's stream name, or "Blend " plus the description when the stream
						// name is empty.
						tableRow.AddCell(GetBlendSubmodName(description, false), CellAlignment.AlignLeft);
						tableRow.AddCell();
						tableRow.AddCell();
						if(streamName!="")
						{
							tableRow.AddCell(streamName, CellAlignment.AlignLeft);
						}
						else
						{
							tableRow.AddCell("Blend " + description, CellAlignment.AlignLeft);
						}
						// If a blend ID repeats, its first description stays in the map.
						if (!blendIDNameMap.ContainsKey(blendID))
						{
							blendIDNameMap.Add(blendID, description);
						}
					}
				}

				//PROCESS
				ProcessSubmodelDataSrc processSubmodelDataSrc = (ProcessSubmodelDataSrc)dataSrcRefList[0];
				DataRow[] subUnitRows = processSubmodelDataSrc.DoNodeFiltering("PrUnit", modelID, null);
				DataRow[] subUnitMemberRows = processSubmodelDataSrc.DoNodeFiltering("PrGroupUnitMember", modelID, null);
				int groupType =0;
				int unitID = 0;
				string name = "";
				string alias = "";
				int externalID = 0;
				int unitType = 0;
				Hashtable groupTypeMap = new Hashtable(100);
				// Gives each unit ID the group type of the first member row seen for it. Later
				// memberships are ignored.
				foreach(DataRow drow2 in subUnitMemberRows)
				{
					if(processSubmodelDataSrc.GetGroupUnitMemberInfo(drow2, ref groupType, ref unitID))
					{
						if(!groupTypeMap.ContainsKey(unitID))
						{
							groupTypeMap.Add(unitID, groupType);
						}
					}
				}

				// The unit map is cleared and refilled from this model's units. AddLinkTable,
				// AddUTLinkTable and AddPRowTable resolve process names only through it.
				unitIDNameMap.Clear();
				foreach(DataRow drow2 in subUnitRows)
				{
					if(processSubmodelDataSrc.GetUnitInfo(drow2, ref unitID, 
						ref name, ref alias, ref unitType, ref externalID))
					{
						tableRow = tableData.AddRow();
						tableRow.AddCell(name, CellAlignment.AlignLeft);
						tableCell = tableRow.AddCell();
						tableCell.Align = CellAlignment.AlignLeft;
						// The second cell is "0" for a BUY-type unit, otherwise the unit's group
						// type when it has one, and otherwise empty.
						if(unitType==(int)UnitTypes.PR_UNITTYPE_BUY)
						{
							tableCell.Text = "0";
						}
						else if (groupTypeMap.ContainsKey(unitID))
						{
							groupType = (int)groupTypeMap[unitID];
							tableCell.Text = groupType.ToString();
						}

						tableCell = tableRow.AddCell();
						tableCell.Align = CellAlignment.AlignLeft;
						// The external ID is written only when it is positive, so zero and
						// negative IDs leave the third cell empty.
						if(externalID > 0)
						{
							tableCell.Text = externalID.ToString();
						}
						tableRow.AddCell(alias, CellAlignment.AlignLeft);
						// If a unit ID repeats, its first name stays in the map, though every
						// readable unit row still gets a table row.
						if(!unitIDNameMap.ContainsKey(unitID))
						{
							unitIDNameMap.Add(unitID, name);
						}
					}
				}
			}
		}

		#region period, crude
		/// <summary>
		/// Writes the PERIODS table for periodic cases: one row per period with its tag,
		/// description, length in days and the model's time unit.
		/// </summary>
		protected void AddPeriodTable(
			TableDataList tableDataList,
			int modelID)
		{
			lock (this)
			{
				FixPositionTableData tableData;
				TableRow tableRow;
				TableCell tableCell;
				FixPositionColumnSpec[ ] colSpec = new FixPositionColumnSpec[4];
				// The time unit comes from the model's "TIME" text setting and is the same in
				// every row.
				string timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				if(IsExtendTag())
				{
					colSpec[0] = new FixPositionColumnSpec(0, 20);
					colSpec[1] = new FixPositionColumnSpec(21, 10);
					colSpec[2] = new FixPositionColumnSpec(32, 7);
					colSpec[3] = new FixPositionColumnSpec(40, 3);
				}
				else
				{
					colSpec[0] = new FixPositionColumnSpec(0, 1);
					colSpec[1] = new FixPositionColumnSpec(2, 10);
					colSpec[2] = new FixPositionColumnSpec(13, 7);
					colSpec[3] = new FixPositionColumnSpec(21, 3);
				}
				tableData = tableDataList.AddFixPositionTable(colSpec);
				tableData.Title = "PERIODS";

				string tag;
				for(int i=0;i<periodIDs.Length; i++)
				{
					tableRow = tableData.AddRow();
					tag = solutionInfo.PeriodTag(solutionID, caseID, i);
					tableRow.AddCell(tag, CellAlignment.AlignLeft);
					tag = solutionInfo.PeriodDescription(solutionID, caseID, i);
					// Forward and back slashes are removed from the description. For example,
					// "Jan/Feb" becomes "JanFeb".
					tag = tag.Replace("/", "");
					tag = tag.Replace(@"\", "");
					tableRow.AddCell(tag, CellAlignment.AlignLeft);
					tableCell = tableRow.AddCell();
					tableCell.Align = CellAlignment.AlignRight;
					// The day count is set as a numeric Value with four decimal places, and the
					// table formats it, not this method.
					tableCell.Value = solutionInfo.PeriodDays(solutionID, caseID, i);
					tableCell.DecimalPoint = 4;
					tableRow.AddCell(timeUnit, CellAlignment.AlignLeft);
				}
			}
		}
		#endregion

		#endregion
		/// <summary>
		/// Builds the submodel name of a blend: "B" plus the name in the short form, or "BLEND:"
		/// plus the name when forExtended is true. Every call in this class passes false, so "ABC"
		/// becomes "BABC".
		/// </summary>
		protected string GetBlendSubmodName(string blendName, bool forExtended)
		{
			if (!forExtended)
			{
				return "B" + blendName;
			}
			return "BLEND:" + blendName;
		}
		/// <summary>
		/// Builds a tank name the same way: "T" plus the stream tag, or "TANK:" plus the tag when
		/// forExtended is true. Every call here passes false.
		/// </summary>
		protected string GetTankName(string streamName, bool forExtended)
		{
			if (!forExtended)
			{
				return "T" + streamName;
			}
			return "TANK:" + streamName;
		}

		/// <summary>
		/// Decides which column layout to use by reading the model file. It returns true only when
		/// a Setting whose trimmed Name is "UseExtendedTagsOn" has a non-empty Value that trims to
		/// "1". Every table method calls it, so the file is opened and parsed once per table.
		/// </summary>
		private bool IsExtendTag()
		{
			lock (this)
			{	
				string setting;
				bool result = false;
				// Any failure, such as a missing path, an unreadable file or malformed XML, is
				// swallowed and leaves the result false, which selects the narrow layout.
				try
				{
					string mainModelFilepath = this.solutionInfo.GetMainModelPath(solutionID);
					// The model file is expected directly inside the main model folder, joined
					// with a backslash.
					string modelFilepath = mainModelFilepath + "\\PimsModel.pimx";
					using (StreamReader sr = new StreamReader(modelFilepath))
					{
						XDocument doc = XDocument.Load(sr);
						// Searches Setting elements at any depth in document order and stops at
						// the first matching setting that has a usable Value. A match whose Value
						// is missing or empty is passed over, and the search goes on.
						IEnumerable<XElement> settings = doc.Descendants("Setting");
						foreach (XElement aSetting in settings)
						{
							XElement elmName = aSetting.Element("Name");
							if (elmName != null)
							{
								if (!elmName.IsEmpty)
								{
									setting = elmName.Value.Trim();
									if (setting == "UseExtendedTagsOn")
									{
										XElement elmValue = aSetting.Element("Value");
										if (elmValue != null)
										{
											if (!elmValue.IsEmpty)
											{
												result = (elmValue.Value.Trim() == "1");
												break;
											}
										}
									}
								}
							}
						}
					}
				}
				catch { }
				// Returns false when no matching setting was found.
				return result;
			}
		}
	}
}
