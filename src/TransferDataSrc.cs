/*
 * Turns the PrTransfer rows of one solution and case into report tables and spreadsheet sections,
 * and keeps totals from the last tables built so they can be read later. DoQuery must run before
 * any builder. It loads the stream, unit-of-measure and local cost/price sources held in the three
 * references set through SetDataSourceRef, then loads PrTransfer itself. Each builder selects rows
 * for one node or for every source node, orders them by stream report order, and groups them by
 * stream; most builders also group by the node at the other end and the mode. It writes one line
 * per group, adds total rows, and can remove zero lines. GetTableDataList routes report sections
 * only to the inter-plant builders; the per-node builders and the two transfer-value methods are
 * entry points outside that routing. Each method that reads dataSet locks the instance first and
 * the data set second.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using PimsReporting.CaseComparison;
using PimsReporting;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

namespace PimsReporting {
	/// <summary>
	/// Transfer data source built on PimsTableReportDataSrc. It uses the inherited solutionInfo,
	/// solutionID, caseID, dataSet, dataReader, resManager and hasBeenQueriedList, and adds
	/// references to three other sources that the builders read while they write lines.
	/// </summary>
	public class TransferDataSrc: PimsTableReportDataSrc {
		/// <summary>
		/// Period IDs in period-index order, filled once by the constructor. Index i matches
		/// PeriodDays(i), PeriodDescription(i) and period column i of every across table. Index 0
		/// is the only period the single-period inter-plant builders and the down sheet look up.
		/// </summary>
		protected int [] periodIDs;
		/// <summary>
		/// Unit text of the last activity total. GetDownPurchSaleTransferTableData sets it when its
		/// activity total is good, and GetAcrossPurchSaleTransferTableData sets it on every period
		/// column it writes. It stays empty until one of them does.
		/// </summary>
		protected string totalTransferActUOM;
		/// <summary>
		/// Activity total from the last GetDownPurchSaleTransferTableData call. It is zeroed at the
		/// start of that call and overwritten only when the total row is written with a good sum,
		/// so a call whose rows are all filtered out leaves 0.
		/// </summary>
		protected double totalTransferAct;
		/// <summary>
		/// True when the last written total row had a blank activity total. Unlike the values, the
		/// three flags are not cleared at the start of a build, so a call that writes no total row
		/// leaves the previous flags in place.
		/// </summary>
		protected bool badTotalTransferAct;
		/// <summary>
		/// Sum over groups of summed activity times the node's local price (transfers out) or local
		/// cost (transfers in), from the last down build.
		/// </summary>
		protected double totalTransferDollar;
		/// <summary>
		/// Set when some group's last row had a null activity, which blanks the money total. It
		/// changes only when a total row is written.
		/// </summary>
		protected bool badTotalTransferDollar;
		/// <summary>
		/// Weight total of the last down build. Per group it is the summed activity times the
		/// stream's VTW when the unit basis is 1, and the summed activity as is for any other
		/// basis.
		/// </summary>
		protected double totalTransferWeight;
		/// <summary>
		/// Set when some group's last row lacks either the activity or the unit basis, which blanks
		/// the weight total.
		/// </summary>
		protected bool badTotalTransferWeight;
		/// <summary>
		/// Per-period totals, indexed like periodIDs. GetAcrossPurchSaleTransferTableData allocates
		/// and fills it. GetAcrossInterPlantTransferTables also replaces it with a zeroed array for
		/// each from-node it processes. It is null until one of them runs.
		/// </summary>
		private double[] periodTotals;

		/// <summary>
		/// Holds 0 StreamDataSrc, 1 UnitOfMeasureInfo and 2 LocalCostPriceDataSrc, which the
		/// builders cast without further checks. The array's runtime type is PimsDataSource[], so
		/// by array covariance, storing an IPimsDataSource that is not a PimsDataSource throws
		/// ArrayTypeMismatchException.
		/// </summary>
		protected IPimsDataSource [] dataSrcRefList=new PimsDataSource[3];
		/// <summary>
		/// Width passed for the three-column spanning head cell of the across inter-plant table,
		/// the only place it is read.
		/// </summary>
		protected string columnWidthPct="50%";

		/// <summary>
		/// Reads the period count and period IDs from the first entry of solutionInfos, so the list
		/// must not be empty. The local solutionInfo hides the inherited field of the same name
		/// only inside this constructor; the builders use the inherited one.
		/// </summary>
		public TransferDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID):
		base(solutionInfos,solutionID,caseID) {
			// Starts as the empty string so GetTotalTransferActivityUOM does not return null
			// before the first build.
			this.totalTransferActUOM=string.Empty;
			PimsSolutionInfo solutionInfo;
			solutionInfo=solutionInfos[0];
			int numberPeriods;
			numberPeriods=solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs=new int[numberPeriods];
			// PeriodID maps a zero-based period index to its ID. The order filled here decides
			// which period each across-table column shows, and the builders pair periodIDs[i] with
			// PeriodDays(i) on that assumption.
			for (int p=0; p<numberPeriods; p++) {
				periodIDs[p]=solutionInfo.PeriodID(solutionID, caseID, p);
			}
		}

		/// <summary>
		/// Returns the flag stored by the last total row of GetDownPurchSaleTransferTableData. The
		/// getters read the fields without taking the instance lock.
		/// </summary>
		public bool IsLastTotalTransferActivityBad {
			get {
				return badTotalTransferAct;
			}
		}

		/// <summary>
		/// Activity total of the last down build, in the unit from GetTotalTransferActivityUOM.
		/// Lines in another unit, or on gas streams, were flagged with * and left out of it.
		/// </summary>
		public double GetLastTotalTransferActivity {
			get {
				return totalTransferAct;
			}
		}

		/// <summary>
		/// Unit chosen for the totals by the unit-selection loop of the last build that stored one.
		/// </summary>
		public string GetTotalTransferActivityUOM {
			get {
				return totalTransferActUOM;
			}
		}

		/// <summary>
		/// Bad flag for the money total; it reflects only the last total row written.
		/// </summary>
		public bool IsLastTotalTransferDollarBad {
			get {
				return badTotalTransferDollar;
			}
		}

		/// <summary>
		/// Money total of the last down build: summed activity times the node's local price or
		/// cost, before the ×1000 display scaling.
		/// </summary>
		public double GetLastTotalTransferDollar {
			get {
				return totalTransferDollar;
			}
		}

		/// <summary>
		/// Bad flag for the weight total of the last down build.
		/// </summary>
		public bool IsLastTotalTransferWeightBad {
			get {
				return badTotalTransferWeight;
			}
		}

		/// <summary>
		/// Weight total of the last down build, stored unscaled; the table shows it times 1000.
		/// </summary>
		public double GetLastTotalTransferWeight {
			get {
				return totalTransferWeight;
			}
		}

		/// <summary>
		/// Needs an earlier across build to have allocated periodTotals. periodIndex is the
		/// zero-based period column, and an index at or past the period count throws
		/// IndexOutOfRangeException. The read is taken under the instance lock so it does not run
		/// during a build that is replacing the array.
		/// </summary>
		public double GetLastPeriodicTotalTransfer(int periodIndex) {
			lock (this) {
				return periodTotals[periodIndex];
			}
		}

		/// <summary>
		/// Only "PrTransfer" has a query; other names give null. The SELECT column order fixes the
		/// indexes every builder reads: 2 PeriodID, 5 NodeFrom, 6 FromStreamID, 7 NodeTo, 8
		/// ToStreamID, 9 ModeID, 10 Activity, 11 VWBasisID, 12 Cost, 13 MinValue, 14 MaxValue, 15
		/// MarginalValue. Adding or moving a column shifts all of these.
		/// </summary>
		protected override string GetQueryString(string queryName) {
			System.Text.StringBuilder sb=new System.Text.StringBuilder(512);

			if (queryName=="PrTransfer") {
				sb.Append("SELECT PrTransfer.SolutionID, PrTransfer.CaseID, PrTransfer.PeriodID, PrTransfer.ModelID,");
				sb.Append(" PrTransfer.StreamID, PrTransfer.NodeFrom, PrTransfer.FromStreamID, PrTransfer.NodeTo,");
				sb.Append(" PrTransfer.ToStreamID, PrTransfer.ModeID, PrTransfer.Activity, PrTransfer.VWBasisID,");
				sb.Append(" PrTransfer.Cost, PrTransfer.MinValue, PrTransfer.MaxValue, PrTransfer.MarginalValue");
				sb.Append(" FROM PrTransfer");
				// The two ? placeholders are positional, as OLE DB uses them, so GetParameters
				// must add the solution ID before the case ID.
				sb.Append(" WHERE PrTransfer.SolutionID=? AND PrTransfer.CaseID=?");
			} else
				return null;

			return sb.ToString();
		}
		/// <summary>
		/// Returns the parameters for both placeholders whatever the query name, but only when
		/// dataReader is an OleDataReader; for any other reader it returns null. The solution ID is
		/// typed BigInt and the case ID Integer.
		/// </summary>
		protected override System.Collections.ArrayList GetParameters(string queryName) {
			if (typeof (OleDataReader).IsInstanceOfType(dataReader)) {
				System.Collections.ArrayList paramList=new System.Collections.ArrayList(10);
				System.Data.IDataParameter param;
				param=new System.Data.OleDb.OleDbParameter("sid", System.Data.OleDb.OleDbType.BigInt);
				param.Value=solutionID;
				paramList.Add(param);
				param=new System.Data.OleDb.OleDbParameter("cid", System.Data.OleDb.OleDbType.Integer);
				param.Value=caseID;
				paramList.Add(param);
				return paramList;
			} else
				return null;
		}

		/// <summary>
		/// Loads the referenced sources before PrTransfer: PrStream from reference 0;
		/// PrUnitOfMeasure, PrUOMType and PrVTW from reference 1; PrLocalCostPrice from reference
		/// 2. The first load that returns false ends the chain and its false is returned. A query
		/// name already in hasBeenQueriedList returns true at once, without touching the
		/// references.
		/// </summary>
		public override bool DoQuery(string queryName) {
			bool ok=false;

			lock (this) {
				if (hasBeenQueriedList.ContainsKey(queryName))
					return true;

				// References 0 and 1 must be set before the first query; an unset one throws an
				// Exception carrying the formatted message.
				if (dataSrcRefList[0]==null)
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc"));

				// PrStream is loaded first because every builder reads stream names, descriptions,
				// report order and dummy flags from reference 0.
				ok=dataSrcRefList[0].DoQuery("PrStream");
				if (!ok)
					return ok;

				if (dataSrcRefList[1]==null)
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc"));

				// The three unit tables on reference 1 feed GetUOM and GetVTW in the builders and
				// must load in this order for the chain to reach PrTransfer.
				ok=dataSrcRefList[1].DoQuery("PrUnitOfMeasure");
				if (!ok)
					return ok;

				ok=dataSrcRefList[1].DoQuery("PrUOMType");
				if (!ok)
					return ok;

				ok=dataSrcRefList[1].DoQuery("PrVTW");
				if (!ok)
					return ok;

				ok=dataSrcRefList[2].DoQuery("PrLocalCostPrice");
				if (!ok)
					return ok;

				// base.DoQuery runs only after every dependent load succeeded, so a failing
				// reference leaves PrTransfer unloaded and the builders' row selection cannot run.
				ok=base.DoQuery(queryName);
			}
			return ok;
		}

		/// <summary>
		/// Three references, slots 0 to 2, whose expected types GetDataSourceRefType gives.
		/// </summary>
		public override int DataSourceRefCount {
			get { return 3;}
		}
		/// <summary>
		/// Maps each slot to the type DoQuery and the builders cast it to: 0 StreamDataSrc, 1
		/// UnitOfMeasureInfo, 2 LocalCostPriceDataSrc. An index below 0 or above 2 throws
		/// ArgumentException.
		/// </summary>
		public override Type GetDataSourceRefType(int index) {
			if (index>2 || index<0)
				throw new ArgumentException(Strings.IndexIsOutOfBounds);
			if (index==0)
				return typeof(StreamDataSrc);
			else if (index==1)
				return typeof(UnitOfMeasureInfo);
			else
				return typeof(LocalCostPriceDataSrc);
		}
		/// <summary>
		/// Stores a reference under the instance lock after the same bounds check. The value's type
		/// is not compared with GetDataSourceRefType here, so a reference of another type surfaces
		/// later as an InvalidCastException in a builder.
		/// </summary>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef) {
			lock (this) {
				if (index>2 || index<0)
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				dataSrcRefList[index]=dataSourceRef;
			}
		}

		/// <summary>
		/// Builds the single-period transfer table of one node in one direction. It uses the rows
		/// whose NodeFrom (out) or NodeTo (in) equals nodeID and whose PeriodID equals periodID.
		/// The rows are sorted by stream report order, consecutive rows of one stream collapse into
		/// one line, and a total row follows the last line. As a side effect it rewrites the total
		/// fields that the GetLast properties read.
		/// </summary>
		public TableData GetDownPurchSaleTransferTableData(IPimsTableReport pimsReport, int periodID, int nodeID, bool forTransferOut) {
			lock (this) {
				// Settings are read from nodeID itself when it is a model, and from the solution's
				// global model otherwise.
				bool isModel=solutionInfo.IsModelID(solutionID, nodeID);
				int globalModelID;
				if (!isModel)
					globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				else
					globalModelID=nodeID;
				// vwbasisID, defaultUOM and otherUOM drive the choice of the one unit that totals
				// are kept in; lines in any other unit are flagged and excluded.
				int vwbasisID=solutionInfo.GetVWBasisID(solutionID, nodeID);
				string defaultUOM=solutionInfo.GetDefaultUOM(solutionID, nodeID, caseID);
				string otherUOM=solutionInfo.GetOtherUOM(solutionID, nodeID, caseID);
				// A value of 1 turns on zero-line removal: lines, and the total row, whose figures
				// are zero are removed right after they are added.
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");
				string moneyUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "MONEY");
				string timeUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");

				// The report's format is cloned so that setting zero decimals does not alter the
				// report's own NumberFormatInfo. pimsReport must implement IHasNumberFormat;
				// otherwise the as-cast yields null and this line throws NullReferenceException.
				NumberFormatInfo numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numberFormat.NumberDecimalDigits=0;

				// A second clone with three decimals formats the money-per-unit column.
				NumberFormatInfo numberFormat3Decimals=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numberFormat3Decimals.NumberDecimalDigits=3;

                // Ten column specs, one per head: three text columns, then seven value columns
                // whose first argument steps by 12 from 45 (45, 57, …, 117), each with 11 as the
                // second argument.
                FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[10];
                columnSpecs[0] = new FixPositionColumnSpec(2, 4);
                columnSpecs[1] = new FixPositionColumnSpec(7, 26);
                columnSpecs[2] = new FixPositionColumnSpec(34, 10);
                int startWidth = 45;

                for (int i=0; i<7; i++) {
                    columnSpecs[3 + i] = new FixPositionColumnSpec(startWidth + i*12, 11 );
				}
				
				// The table takes its layout from these specs; rows are added in display order,
				// and RemoveRow(table.Count-1) below removes the row just added.
				TableData table=pimsReport.CreateTableData(columnSpecs);
				string activity;
				if (forTransferOut)
					activity=GetResourceString("Transfers Out");
				else
					activity=GetResourceString("Transfers In");
				// Head order is the cell order every line below follows: name, description, unit,
				// activity per time, minimum, maximum, money per unit, money per time, marginal
				// value, weight.
				string[] heads=new string[]{activity, activity, GetResourceString("Units"),
					GetResourceString("Units")+"/"+timeUnit, GetResourceString("Minimum"), GetResourceString("Maximum"),
					moneyUnit+"/"+GetResourceString("Unit"), moneyUnit+"/"+timeUnit, GetResourceString("Marg Val"),
					GetResourceString("Weight")};
				CellAlignment[] aligns=new CellAlignment[]{ CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};
				StreamDataSrc streamDS;
				// The casts need the reference types GetDataSourceRefType names. DoNodeFiltering
				// is called with this node before any stream lookup below.
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				streamDS.DoNodeFiltering(null, nodeID, null);
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				LocalCostPriceDataSrc lcp;
				lcp=(LocalCostPriceDataSrc)dataSrcRefList[2];
				// Taken inside the instance lock, in the same order every method here uses, while
				// PrTransfer rows are selected and read.
				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					// The head row is added before any selection, so the returned table has it
					// even when no row matches.
					TableRow r=table.AddRow();
					r.AsHead=true;
					r.AddHeads(heads, aligns, true);
					// The filter text is built from the integer IDs, giving for example PeriodID=3
					// AND NodeFrom=12.
					if (forTransferOut)
						rows=dt.Select("PeriodID="+periodID+" AND NodeFrom="+nodeID);
					else
						rows=dt.Select("PeriodID="+periodID+" AND NodeTo="+nodeID);
					// A node with no transfers totals 0, not the last build's totals.
					totalTransferAct=totalTransferDollar=totalTransferWeight=0;

					double results;
					// count carries the unit basis (column 11) of the row being handled; it is set
					// to 1 when that column is null.
					int count=1;
					double vtw=1;
					string cellText;
					string defaultUOMInReports="";
					// uomTable maps each unit text met to the first basis ID seen with it; later
					// rows with the same unit do not change that ID.
					Dictionary<string, int> uomTable=new Dictionary<string,int>();

					double transferSum=0;
					double transferMoney=0;
					double transferWeight=0;
					bool badTransferSum=false;
					bool badTransferMoney=false;
					bool badTransferWeight=false;
					DataRow row1=null;
					int streamID;

					int reportOrder;
					ArrayList orderedRows=new ArrayList(100);
					ArrayList orderedIDs=new ArrayList(100);
					// Transfers out name the stream leaving the node (FromStreamID, column 6);
					// transfers in name the stream arriving (ToStreamID, column 8).
					int fromToStreamCol;
					if (forTransferOut)
						fromToStreamCol=6;
					else
						fromToStreamCol=8;
					for (int i=0; i<rows.Length; i++) {
						row1=rows[i];
						// Rows without a stream, and dummy streams, are left out of the report.
						// Rows with a stream and a basis still add their unit to uomTable below.
						if (!row1.IsNull(fromToStreamCol)) {
							streamID=(int)row1[fromToStreamCol];
							// Dummy streams get no line, but their unit still enters uomTable
							// through the next check.
							if (!streamDS.IsDummyStream(streamID)) {
								reportOrder=streamDS.GetReportOrder(streamID);
								// orderedIDs and orderedRows are filled in step, so position k of
								// one belongs to position k of the other when the two are sorted
								// together.
								orderedIDs.Add(reportOrder);
								orderedRows.Add(row1);
							}
						}
						// Both the basis (column 11) and the stream must be present for the row's
						// unit to be looked up and added.
						if (!row1.IsNull(11) && !row1.IsNull(fromToStreamCol)) {
							count=(short)row1[11];
							streamID=(int)row1[fromToStreamCol];
							string uom=uomInfo.GetUOM(nodeID, streamID, count);
							if (!uomTable.ContainsKey(uom))
								uomTable.Add(uom, count);
						}
					}
					// Chooses the unit totals are kept in. When some unit has the model basis
					// vwbasisID, the last such unit in enumeration order wins, unless defaultUOM
					// is among them, which ends the search. When no unit has that basis, every
					// unit is a candidate and otherUOM ends the search. With vwbasisID 1 and
					// {M3:1, KG:2}, M3 is chosen; with {KG:2, T:2} and otherUOM T, T is chosen.
					foreach (KeyValuePair<string, int> item in uomTable) {
						if (item.Value==vwbasisID) { //model basis exist
							defaultUOMInReports=item.Key;
							if (item.Key.Equals(defaultUOM)) {//this is default uom
								defaultUOMInReports=item.Key;
								break;//force to use default uom
							}
						} else if (!uomTable.ContainsValue(vwbasisID)) {//no model basis
							defaultUOMInReports=item.Key;
							if (item.Key.Equals(otherUOM)) {
								defaultUOMInReports=item.Key;
								break;//force to use other uom
							}
						}
					}

					// The ArrayLists are copied into typed arrays so Array.Sort can reorder the
					// rows by their report-order keys. The sort is not stable, so rows with equal
					// report order may come out in any order.
					DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
					int[] orderedIntIDs=new int[orderedIDs.Count];
					orderedRows.CopyTo(orderTransferRows);
					orderedIDs.CopyTo(orderedIntIDs);
					Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);

					// totalTransferNotIncluded marks a group that holds a row without activity.
					// defaultTransferCost sums the group's Activity column (10).
					bool totalTransferNotIncluded=false;
					double defaultTransferCost=0;
					// originalStreamID is set to the stream of the next sorted row, so a line is
					// written when the next row belongs to another stream.
					int originalStreamID=-1;//start <0 to make pass:> originalStreamID<streamID || i=rows.Length-1

					DataRow row;
					// Rows of one stream are merged by looking one row ahead. For sorted streams
					// 5, 5, 7: at i=0 the next stream is 5, so the activity is only added. At i=1
					// the next is 7, so one line with both activities is written. At i=2, the last
					// index, stream 7 gets its line and then the total row. The merge relies on
					// rows of one stream being adjacent after the sort.
					for (int i=0; i<orderTransferRows.Length; i++) {
						row=(DataRow)orderTransferRows[i];
						if (i+1<orderTransferRows.Length) {
							DataRow nextRow=(DataRow)orderTransferRows[i+1];
							if (!nextRow.IsNull(fromToStreamCol))
								originalStreamID=(int)nextRow[fromToStreamCol];
						}
						if (!row.IsNull(fromToStreamCol)) {
							streamID=(int)row[fromToStreamCol];
							// The basis of the group's last row decides the line's unit and which
							// weight rule applies.
							if (!row.IsNull(11))
								count=(short)row[11];
							else
								count=1;
							// VTW is looked up for every row; the value from the group's last row
							// is the one the weight cell uses.
							vtw=uomInfo.GetVTW(nodeID, periodID, streamID);

							// A null activity anywhere in the group blanks that line's activity
							// cell and marks the activity total bad.
							if (!row.IsNull(10)) {
								defaultTransferCost=defaultTransferCost+(double)row[10];
							} else
								totalTransferNotIncluded=true;
							
							if (originalStreamID!=streamID || i==orderTransferRows.Length-1) {

								// Name and description come from the stream source and are bold,
								// like the unit cell.
								cellText=streamDS.GetStreamName(streamID);
								TableRow transferOutRow=table.AddRow();
								
								TableCell transferOutCell=transferOutRow.AddCell();
									transferOutCell.Bold=true;
									transferOutCell.Align=CellAlignment.AlignLeft;
									transferOutCell.Text=cellText;

									cellText=streamDS.GetStreamDescription(streamID);
									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Bold=true;
									transferOutCell.Align=CellAlignment.AlignLeft;
									transferOutCell.Text=cellText;

									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Bold=true;
									transferOutCell.Align=CellAlignment.AlignLeft;
									bool includedInTotal=true;
									// The unit shown is that of the group's last row. A line whose
									// unit differs from the chosen total unit, or whose stream is
									// gas, gets the * flag and the note, and stays out of the
									// activity total.
									cellText=uomInfo.GetUOM(nodeID, streamID, count);
									transferOutCell.Text=cellText;
									if (cellText!=defaultUOMInReports || streamDS.IsStreamGas(nodeID,streamID)) {
										transferOutCell.FlagText="*";
										table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
										includedInTotal=false;
									}

									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									// results stays 0 for a group with a missing activity, so its
									// activity cell is left blank and zero-line removal can drop
									// the line.
									results=0;
									if (!totalTransferNotIncluded) {
										results=defaultTransferCost;
										// Both directions add only rows that are included. Transfers
										// in add no row after a bad sum appears; that total is blank.
										if (forTransferOut) {
											if (includedInTotal) {
												transferSum=transferSum+results;
											}
										} else {
											if (!badTransferSum && includedInTotal) {
												transferSum=transferSum+results;
											}
										}
										// Activity is shown times 1000 with no decimals; an
										// activity of 2.5 is formatted from 2500.
										transferOutCell.Text=(results*1000d).ToString("N", numberFormat);
									} else{
										badTransferSum=true;
									}

									// The minimum and maximum cells stay empty in this table; the
									// cells are still added so later cells line up with the heads.
									transferOutCell=transferOutRow.AddCell();
									
									transferOutCell=transferOutRow.AddCell();
									
									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									double localCost;
									// Money per unit uses the node's local cost for transfers in
									// and its local price for transfers out, shown with three
									// decimals.
									if (!forTransferOut)
										localCost=lcp.GetLocalStreamCost(nodeID, periodID, streamID);
									else
										localCost=lcp.GetLocalStreamPrice(nodeID, periodID, streamID);
									transferOutCell.Text=localCost.ToString("F", numberFormat3Decimals);
									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									// Money is the group's summed activity times that cost or
									// price. It is computed when the group's last row has an
									// activity; otherwise the cell is blank and the money total is
									// marked bad.
									if (!row.IsNull(10)) {
										double transferMoneyOneTime=(double)defaultTransferCost*(double)localCost;
										transferMoney=transferMoney+transferMoneyOneTime;
										transferOutCell.Text=(transferMoneyOneTime*1000d).ToString("N", numberFormat);
									} else
										badTransferMoney=true;

									// Marginal value is not shown here; the empty cell keeps the
									// weight in the last column.
									transferOutCell=transferOutRow.AddCell();
									transferOutCell=transferOutRow.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									// Weight needs both activity and basis on the last row. Basis
									// 1 multiplies by VTW, and any other basis uses the activity
									// as is. An activity of 2 with VTW 0.8 gives 1.6, formatted
									// from 1600.
									if (!row.IsNull(10) && !row.IsNull(11)) { //transfer activity, uom type
										if (count==1) {
											transferOutCell.Text=(results*vtw*1000d).ToString("N", numberFormat);
											transferWeight=transferWeight+(defaultTransferCost*vtw);
										} else {
											transferOutCell.Text=(defaultTransferCost*1000d).ToString("N", numberFormat);
											transferWeight=transferWeight+results;
										}
									} else
										badTransferWeight=true;
									// The line just built is removed when zero-line removal is on
									// and its activity is 0 or unknown.
									if (zeroPSSectionOn==1 && results==0) {
										table.RemoveRow(table.Count-1);
									}
									// The group accumulators are cleared so the next stream starts
									// from zero.
									defaultTransferCost=0;
									totalTransferNotIncluded=false;
								
							}
							// The total row is written only after the last sorted row. When every
							// row was filtered out, no total is added and the stored totals stay 0.
							if (i==orderTransferRows.Length-1) {
								// Total row cells line up with the heads: the label is in the
								// description cell, activity in cell 3, money in cell 7 and weight
								// in cell 9, with the other cells blank.
								TableRow totalRow=table.AddRow();
								totalRow.Bold=true;
								TableCell totalCell=totalRow.AddCell();
								totalCell=totalRow.AddCell();
									totalCell.Align=CellAlignment.AlignLeft;
									totalCell.Text=GetResourceString("Total Transfers");
									totalCell=totalRow.AddCell();
									totalCell=totalRow.AddCell();
									totalCell.Align=CellAlignment.AlignRight;
									if (!badTransferSum) {
										// A good activity total is stored with its unit for the
										// GetLast properties. A bad one leaves the cell blank and
										// the stored value at the 0 set at the start.
										totalCell.Text=(transferSum*1000d).ToString("N", numberFormat);
										totalTransferAct=transferSum;
										totalTransferActUOM=defaultUOMInReports;
										badTotalTransferAct=false;
									} else {
										badTotalTransferAct=true;
									}
									totalCell=totalRow.AddCell();
									totalCell=totalRow.AddCell();
									totalCell=totalRow.AddCell();
									totalCell=totalRow.AddCell();

									totalCell.Align=CellAlignment.AlignRight;
									// The money total follows the same pattern: shown and stored
									// when good, blank and flagged otherwise.
									if (!badTransferMoney) {
										totalCell.Text=(transferMoney*1000d).ToString("N", numberFormat);
										totalTransferDollar=transferMoney;
										badTotalTransferDollar=false;
									} else {
										badTotalTransferDollar=true;
									}

									totalCell=totalRow.AddCell();
									totalCell=totalRow.AddCell();
									totalCell.Align=CellAlignment.AlignRight;
									// The weight total is stored only when good; the check after
									// this reads the stored field.
									if (!badTransferWeight) {
										totalCell.Text=(transferWeight*1000d).ToString("N", numberFormat);
										totalTransferWeight=transferWeight;
										badTotalTransferWeight=false;
									} else {
										badTotalTransferWeight=true;
									}
									// This check reads the stored weight field, which is 0 when
									// the weight in this build is bad.
									if (zeroPSSectionOn==1 && transferSum==0 && totalTransferWeight==0) {
										table.RemoveRow(table.Count-1);
									}
									transferSum=0;
									transferMoney=0;
									transferWeight=0;
									badTransferSum=false;
									badTransferMoney=false;
									badTransferWeight=false;
									
							}
						}
					}
					// The table always holds the head row; when no line survives filtering it
					// holds only that row.
					return table;
				}//lock (dataSet)
			}//lock(this)
		}


		/// <summary>
		/// Builds the multi-period table of one node in one direction, with a column per period and
		/// a final average or total column. acrossReportType picks the figures. Rate and
		/// PeriodTotal show activity; DollarRate and DollarTotal show activity times the node's
		/// local price (out) or cost (in). The rate types show per-time values, while the two total
		/// types multiply by each period's days.
		/// </summary>
		public TableData GetAcrossPurchSaleTransferTableData(IPimsTableReport pimsReport, int nodeID,
			AcrossReportType acrossReportType, bool forTransferOut) {
			lock (this) {
				bool isModel=solutionInfo.IsModelID(solutionID, nodeID);
				int globalModelID;
				if (!isModel)
					globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				else
					globalModelID=nodeID;
				// Unit and setting lookups follow the same model or global-model rule as the
				// single-period table.
				int vwbasisID=solutionInfo.GetVWBasisID(solutionID, nodeID);
				string defaultUOM=solutionInfo.GetDefaultUOM(solutionID, nodeID, caseID);
				string otherUOM=solutionInfo.GetOtherUOM(solutionID, nodeID, caseID);
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");
				string moneyUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "MONEY");
				string timeUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");

				NumberFormatInfo numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numberFormat.NumberDecimalDigits=0;

				// One column per period plus one for the average or total; the value columns start
				// at 54 and step by 12.
				int numberPeriods=solutionInfo.PeriodNumber(solutionID, caseID);

				FixPositionColumnSpec[] columnSpecs=new FixPositionColumnSpec[4+numberPeriods];
				columnSpecs[0] = new FixPositionColumnSpec(1, 4);
				columnSpecs[1] = new FixPositionColumnSpec(6, 36);
				columnSpecs[2] = new FixPositionColumnSpec(43, 10);
                int startWidth_1=54;
                for (int i=0; i<numberPeriods; i++) {
                    columnSpecs[3 + i] = new FixPositionColumnSpec(startWidth_1 + i * 12, 11);
				}
                // The final spec sits right after the period columns, for example at 54+3*12=90
                // when there are three periods.
                columnSpecs[3 + numberPeriods] = new FixPositionColumnSpec(startWidth_1 + numberPeriods * 12, 11);
				TableData table=pimsReport.CreateTableData(columnSpecs);

                string activity;
				if (forTransferOut)
					activity=GetResourceString("Transfers Out");
				else
					activity=GetResourceString("Transfers In");

				TableRow r=table.AddRow();
				r.AsHead=true;
				// The direction label spans two cells over name and description. The unit column
				// exists only for Rate and PeriodTotal, and the lines and total row below add a
				// matching cell only for those types.
				r.AddCell(activity, CellAlignment.AlignLeft, 2);
				if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.PeriodTotal)
					r.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
				double totalDays=0;
				double[] periodDays=new double[numberPeriods];
				TableCell headCell;
				// Period days are summed for the average and weighted totals. The total types also
				// show each period's days as a second head line.
				for (int i=0; i<numberPeriods; i++) {
					periodDays[i]=solutionInfo.PeriodDays(solutionID, caseID, i);
					totalDays=totalDays+periodDays[i];
					headCell=r.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, i), CellAlignment.AlignRight);
					if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal) {
						// Days are cut to an integer for the head, so 30.5 days shows as 30.
						headCell.SecondRowText=((int)periodDays[i]).ToString()+" "+timeUnit;
					}
				}
				// The last head reads Average for the rate types and Total with the summed days
				// for the total types; for any other report type it is empty.
				if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.DollarRate)
					r.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				else if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal) {
					headCell=r.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					headCell.SecondRowText=((int)totalDays).ToString()+" "+timeUnit;
				} else
					r.AddCell("", CellAlignment.AlignRight);

				// As in the single-period table, the casts need the reference types, and the
				// stream source is filtered to this node before lookups.
				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				streamDS.DoNodeFiltering(null, nodeID, null);
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				LocalCostPriceDataSrc lcp;
				lcp=(LocalCostPriceDataSrc)dataSrcRefList[2];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					// Rows from every period are read, since each period gets its own column.
					if (forTransferOut)
						rows=dt.Select("NodeFrom="+nodeID);
					else
						rows=dt.Select("NodeTo="+nodeID);

					DataRow row1=null;
					int streamID;
					int reportOrder;
					ArrayList orderedRows=new ArrayList(100);
					ArrayList orderedIDs=new ArrayList(100);
					string defaultUOMInReports="";
					Dictionary<string, int> uomTable=new Dictionary<string,int>();
					// marketID_col is the node at the other end: NodeTo (column 7) for transfers
					// out, NodeFrom (column 5) for transfers in. The mode comes from column 9.
					int fromToStreamCol, marketID_col;
					if (forTransferOut) {
						fromToStreamCol=6;
						marketID_col=7;
					} else {
						fromToStreamCol=8;
						marketID_col=5;
					}
					// Same row filtering and unit collection as the single-period table, across
					// all periods.
					for (int i=0; i<rows.Length; i++) {
						row1=rows[i];
						if (!row1.IsNull(fromToStreamCol)) {
							streamID=(int)row1[fromToStreamCol];
							if (!streamDS.IsDummyStream(streamID)) {
								reportOrder=streamDS.GetReportOrder(streamID);
								orderedIDs.Add(reportOrder);
								orderedRows.Add(row1);
							}
						}
						if (!row1.IsNull(11) && !row1.IsNull(fromToStreamCol)) {
							int count=(short)row1[11];
							streamID=(int)row1[fromToStreamCol];
							string uom=uomInfo.GetUOM(nodeID, streamID, count);
							if (!uomTable.ContainsKey(uom))
								uomTable.Add(uom, count);
						}
					}
					// Same unit choice as the single-period table.
					foreach (KeyValuePair<string, int> item in uomTable) {
						if (item.Value==vwbasisID) { //model basis exist
							defaultUOMInReports=item.Key;
							if (item.Key.Equals(defaultUOM)) {//this is default uom
								defaultUOMInReports=item.Key;
								break;//force to use default uom
							}
						} else if (!uomTable.ContainsValue(vwbasisID)) {//no model basis
							defaultUOMInReports=item.Key;
							if (item.Key.Equals(otherUOM)) {
								defaultUOMInReports=item.Key;
								break;//force to use other uom
							}
						}
					}
					// Rows are sorted by stream report order before grouping, so identities are
					// created in report order.
					DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
					int[] orderedIntIDs=new int[orderedIDs.Count];
					orderedRows.CopyTo(orderTransferRows);
					orderedIDs.CopyTo(orderedIntIDs);
					Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);

					// Each distinct stream, other-end node and mode becomes one StreamIdentity,
					// kept in sorted order in streamIdentityList, with a table of its rows keyed
					// by PeriodID. When one identity has several rows for a period, the first in
					// sorted order is kept.
					MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=[key={periodID}, value=DataRow DataRow]
					Hashtable tableForDataRows;
					StreamIdentity streamID_node_MarketID;
					ArrayList streamIdentityList=new ArrayList(100);
					foreach (DataRow row in orderTransferRows) {
						// A row needs PeriodID, the stream, the other-end node and the mode to
						// join an identity; others are dropped.
						if (!row.IsNull(2) && !row.IsNull(fromToStreamCol) && !row.IsNull(marketID_col)
							&& !row.IsNull(9)) {
							int periodID=(int)row[2];
							streamID=(int)row[fromToStreamCol];
							int marketID=(int)row[9];
							int nodeID_col=(int)row[marketID_col];
							MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
							streamNodeID_marketID.SetValue(0, streamID);
							streamNodeID_marketID.SetValue(1, nodeID_col);
							streamNodeID_marketID.SetValue(2, marketID);
							if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
								tableForDataRows=new Hashtable(50);
								seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
								streamID_node_MarketID=new StreamIdentity();
								streamID_node_MarketID.ID=streamID;
								streamID_node_MarketID.MarketID=marketID;
								streamID_node_MarketID.NodeID=nodeID_col;
								streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
								streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
								// The basis of the identity's first row sets its unit; without a
								// basis the StreamIdentity keeps its own default.
								if (!row.IsNull(11))
									streamID_node_MarketID.VWBasisID=(short)row[11];
								streamIdentityList.Add(streamID_node_MarketID);
							} else
								tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
							if (!tableForDataRows.ContainsKey(periodID))
								tableForDataRows.Add(periodID, row);
						}
					}
					// Allocated fresh on each call, so GetLastPeriodicTotalTransfer reflects this
					// build until another across build replaces the array.
					periodTotals=new double[numberPeriods];
					for (int i=0; i<numberPeriods; i++) {
						periodTotals[i]=0;
					}
					// nextStreamID keeps its last value at the final identity, so the j check is
					// what forces that identity's line.
					int nextStreamID=-1;
					double vtw=1;
					// totalColumn and badTotalNumbers collect the current run's per-period
					// activity and missing-activity flags; they are cleared after each line.
					double[] totalColumn=new double[numberPeriods];
					bool[] badTotalNumbers=new bool[numberPeriods];
					for (int i=0; i<numberPeriods; i++) {
						totalColumn[i]=0;
						badTotalNumbers[i]=false;
					}

					// Identities with the same stream are merged by looking ahead. Their
					// activities add into totalColumn per period, and the line is written at the
					// last identity of the run. For identities in the order stream 4 to node A,
					// stream 4 to node B, stream 6 to node A, the first line covers both stream 4
					// entries.
					for (int j=0; j<streamIdentityList.Count; j++) {
						streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
						if (j+1<streamIdentityList.Count) {
							StreamIdentity nextStreamID_node_Market=(StreamIdentity)streamIdentityList[j+1];
							nextStreamID=nextStreamID_node_Market.ID;
						}
						MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
						streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
						streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
						streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
						if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
							tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
							for (int i=0; i<numberPeriods; i++) {
								int periodID=periodIDs[i];
								if (tableForDataRows.ContainsKey(periodID)) {
									DataRow row=(DataRow)tableForDataRows[periodID];
									// A null activity in any identity of the run marks that period
									// bad for the whole line.
									if (!row.IsNull(10)) {
										totalColumn[i]=totalColumn[i]+(double)row[10];
									} else {
										badTotalNumbers[i]=true;
									}
								}
							}
							if (nextStreamID!=streamID_node_MarketID.ID || j==streamIdentityList.Count-1) {
								r=table.AddRow();
								TableCell transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Name;
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Description;
								bool includedInTotal=true;
								// Only the rate and period-total tables show the unit, so only
								// they can flag and exclude a line. In dollar tables every line
								// counts in the per-period totals.
								if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.PeriodTotal) {
									transferOutCell=r.AddCell();
									transferOutCell.Align=CellAlignment.AlignLeft;
									transferOutCell.Bold=true;
									string uomText=uomInfo.GetUOM(nodeID, streamID_node_MarketID.ID, streamID_node_MarketID.VWBasisID);
									transferOutCell.Text=uomText;
									if (uomText!=defaultUOMInReports || streamDS.IsStreamGas(nodeID,streamID_node_MarketID.ID)) {
										transferOutCell.FlagText="*";
										table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
										includedInTotal=false;
									}
								}

								double dayTotal=0;
								bool badCellNumber=false;
								double vtwOriginal=1;
								// Each period cell uses the run's summed activity, or that sum
								// times the price or cost for the dollar types. The cell is used
								// only when the run's last identity has a row for that period.
								for (int i=0; i<numberPeriods; i++) {
									int periodID=periodIDs[i];
									vtw=uomInfo.GetVTW(nodeID, periodID, streamID_node_MarketID.ID);
									transferOutCell=r.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									if (tableForDataRows.ContainsKey(periodID)) {
										DataRow row=(DataRow)tableForDataRows[periodID];
										if (forTransferOut) {
											// Transfers out are valued at the local price and
											// transfers in at the local cost, for this period.
											vtwOriginal=lcp.GetLocalStreamPrice(nodeID, periodID, streamID_node_MarketID.ID);
										} else {
											vtwOriginal=lcp.GetLocalStreamCost(nodeID, periodID, streamID_node_MarketID.ID);
										}
										if (!badTotalNumbers[i]) {
											double cellNumber;
											if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.PeriodTotal)
												cellNumber=totalColumn[i];
											else
												cellNumber=totalColumn[i]*vtwOriginal;
											if (includedInTotal) {
												// Included lines add their per-time value to
												// periodTotals, whether or not the cell text below
												// is written.
												periodTotals[i]=periodTotals[i]+cellNumber;
											}
											if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.DollarRate) {
												// Dollar cells are written only when NodeTo (column
												// 7) is set on the row; rate cells have no such
												// condition.
												if (acrossReportType==AcrossReportType.Rate || (!row.IsNull(7) && acrossReportType==AcrossReportType.DollarRate)) {
													transferOutCell.Text=(cellNumber*1000d).ToString("N", numberFormat);
												}
											} else if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal) {
												if (acrossReportType==AcrossReportType.PeriodTotal || (!row.IsNull(7) && acrossReportType==AcrossReportType.DollarTotal)) {
													// Total types multiply by the period's days; a rate
													// of 2 over 30 days is formatted from 60000.
													transferOutCell.Text=(cellNumber*periodDays[i]*1000d).ToString("N", numberFormat);
												}
											}
											// dayTotal sums value times days for the last column.
											// A period with zero or negative days leaves that last
											// cell blank.
											if (periodDays[i]>0)
												dayTotal=dayTotal+cellNumber*periodDays[i];
											else
												badCellNumber=true;
										} else
											badCellNumber=true;
									}
									// The summed activity of a period, and its flag, are cleared
									// for the next group.
									totalColumn[i]=0;
									badTotalNumbers[i]=false;
								}
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								// Average = dayTotal / totalDays. For rates 2 and 4 over periods
								// of 30 and 31 days, dayTotal is 60 + 124 = 184 and the average is
								// 184 / 61 ≈ 3.016, formatted from about 3016; a total type shows
								// 184000.
								if (!badCellNumber) {
									if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.DollarRate)
										transferOutCell.Text=((double)(dayTotal/totalDays)*1000d).ToString("N", numberFormat);
									else if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal)
										transferOutCell.Text=((double)(dayTotal*1000d)).ToString("N", numberFormat);
								}
								// With zero-line removal on, a line whose day-weighted total is 0
								// is removed.
								if (zeroPSSectionOn==1 && dayTotal==0) {
									table.RemoveRow(table.Count-1);
								}
							}
						}
					}
					// The total row is always added, labelled with the literal Total Transfers. It
					// gets a placeholder unit cell only for the rate and period-total tables, so
					// its cells line up.
					r=table.AddRow();
					r.Bold=true;
					r.AddCell();
					TableCell totalCell=r.AddCell();
						totalCell.Align=CellAlignment.AlignLeft;
						totalCell.Text="Total Transfers";
						if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.PeriodTotal) {
							r.AddCell();
						}

						double totalTotalContents=0;
						// Per period, the total row shows the per-time sum for the rate types and
						// the sum times days for the total types, and adds the day-weighted value
						// to totalTotalContents.
						for (int i=0; i<numberPeriods; i++) {
							totalCell=r.AddCell();
							totalCell.Align=CellAlignment.AlignRight;
							if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.DollarRate) {
								totalCell.Text=(periodTotals[i]*1000d).ToString("N", numberFormat);
							} else if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal) {
								totalCell.Text=(periodTotals[i]*periodDays[i]*1000d).ToString("N", numberFormat);
							}
							// The total unit is stored on every period pass; with zero periods it
							// is left unchanged.
							totalTransferActUOM=defaultUOMInReports;
							totalTotalContents=totalTotalContents+periodTotals[i]*periodDays[i];
						}
						// The last cell averages or adds the day-weighted period totals, in the
						// same way as the lines above.
						totalCell=r.AddCell();
						totalCell.Align=CellAlignment.AlignRight;
						if (acrossReportType==AcrossReportType.Rate || acrossReportType==AcrossReportType.DollarRate) {
							totalCell.Text=((double)(totalTotalContents/totalDays)*1000d).ToString("N", numberFormat);
						} else if (acrossReportType==AcrossReportType.PeriodTotal || acrossReportType==AcrossReportType.DollarTotal) {
							totalCell.Text=(totalTotalContents*1000d).ToString("N", numberFormat);
						}
						// The total row itself is removed when zero-line removal is on and the
						// weighted total is 0.
						if (zeroPSSectionOn==1 && totalTotalContents==0) {
							table.RemoveRow(table.Count-1);
						}
					return table;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Builds a single-period sheet for one node, with activity, local cost or price, minimum,
		/// maximum and marginal value (DJ) per stream run. With forHtml, values are text with three
		/// decimals. Otherwise numeric values are set, the second head is blanked, an underline row
		/// is added, and resource strings are looked up in upper case until the method returns.
		/// </summary>
		public TableData GetDownPurchSaleTransferSheetData(IPimsTableReport pimsReport, int nodeID, bool forTransferOut, bool forHtml) {
			lock (this) {
				// The lookup option is saved here and restored just before return, so the
				// upper-case mode does not outlast this call.
				StringLookupOptionType oldLookupOption=resManager.LookupOption;
				if (!forHtml)
					resManager.LookupOption=StringLookupOptionType.UPPERCASE_CONVERTER;

				bool isModel=solutionInfo.IsModelID(solutionID, nodeID);
				int globalModelID;
				if (!isModel)
					globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				else
					globalModelID=nodeID;
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

              // Seven columns: two text columns, then five value columns whose first argument
              // steps by 12 from 29.
              FixPositionColumnSpec[] columnSpecs=new FixPositionColumnSpec[7];
              columnSpecs[0]=new FixPositionColumnSpec(1, 4);
              columnSpecs[1]=new FixPositionColumnSpec(6, 21);
              int startWidth_1=29;
              for (int i=0; i<5; i++) {
                  columnSpecs[2 + i] = new FixPositionColumnSpec(startWidth_1 + i * 12, 11);
              }

				TableData table=pimsReport.CreateTableData(columnSpecs);
				string activity;
				if (forTransferOut)
					activity=GetResourceString("Transfers Out");
				else
					activity=GetResourceString("Transfers In");

				// The Cost head sits over the local cost or price cell, not over the Cost column
				// of PrTransfer.
				string[] heads=new string[]{activity, activity, GetResourceString("Activity"),
					GetResourceString("Cost"), GetResourceString("Min"), GetResourceString("Max"), GetResourceString("DJ")};
				if (!forHtml)
					heads[1]="";
				else
					heads[1]=activity;
				CellAlignment[] aligns=new CellAlignment[]{ CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight};

				// numberFormat is made only for HTML output. Sheet output sets Value and
				// DecimalPoint instead, so the null format is not used on that path.
				NumberFormatInfo numberFormat=null;
				if (forHtml) {
					numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
					numberFormat.NumberDecimalDigits=3;
				}
				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				streamDS.DoNodeFiltering(null, nodeID, null);

				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				LocalCostPriceDataSrc lcp;
				lcp=(LocalCostPriceDataSrc)dataSrcRefList[2];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;

					TableRow r=table.AddRow();
					r.AsHead=true;
					r.AddHeads(heads, aligns, true);

					// Rows of every period are selected, but only one row per identity is kept
					// below.
					if (forTransferOut)
						rows=dt.Select("NodeFrom="+nodeID);
					else
						rows=dt.Select("NodeTo="+nodeID);

					DataRow row1=null;
					int streamID;
					int reportOrder;
					ArrayList orderedRows=new ArrayList(100);
					ArrayList orderedIDs=new ArrayList(100);
					for (int i=0; i<rows.Length; i++) {
						row1=rows[i];
						int fromToStreamCol;
						if (forTransferOut)
							fromToStreamCol=6;
						else
							fromToStreamCol=8;
						if (!row1.IsNull(fromToStreamCol)) {
							streamID=(int)row1[fromToStreamCol];
							if (!streamDS.IsDummyStream(streamID)) {
								reportOrder=streamDS.GetReportOrder(streamID);
								orderedIDs.Add(reportOrder);
								orderedRows.Add(row1);
							}
						}
					}
					DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
					int[] orderedIntIDs=new int[orderedIDs.Count];
					orderedRows.CopyTo(orderTransferRows);
					orderedIDs.CopyTo(orderedIntIDs);
					Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);

					MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=[key={periodID}, value=DataRow DataRow]
					Hashtable tableForDataRows;
					StreamIdentity streamID_node_MarketID;
					ArrayList streamIdentityList=new ArrayList(100);
					// periodID is fixed to the first period and used as the key for every stored
					// row. Each identity therefore keeps the first row met in sorted order,
					// whatever that row's own PeriodID is, and VTW, cost and price are read for
					// the first period.
					int periodID=periodIDs[0];
					foreach (DataRow row in orderTransferRows) {
						int fromToStreamID_col, marketID_col;
						if (forTransferOut) {
							fromToStreamID_col=6;
							marketID_col=7;
						} else {
							fromToStreamID_col=8;
							marketID_col=5;
						}
						// As in the across table, a row needs PeriodID, stream, other-end node and
						// mode to join an identity.
						if (!row.IsNull(2) && !row.IsNull(fromToStreamID_col) && !row.IsNull(marketID_col)
							&& !row.IsNull(9)) {
							streamID=(int)row[fromToStreamID_col];
							int marketID=(int)row[9];
							int nodeID_col=(int)row[marketID_col];
							MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
							streamNodeID_marketID.SetValue(0, streamID);
							streamNodeID_marketID.SetValue(1, nodeID_col);
							streamNodeID_marketID.SetValue(2, marketID);
							if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
								tableForDataRows=new Hashtable(50);
								seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
								streamID_node_MarketID=new StreamIdentity();
								streamID_node_MarketID.ID=streamID;
								streamID_node_MarketID.MarketID=marketID;
								streamID_node_MarketID.NodeID=nodeID_col;
								streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
								streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
								if (!row.IsNull(11))
									streamID_node_MarketID.VWBasisID=(short)row[11];
								streamIdentityList.Add(streamID_node_MarketID);
							} else
								tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
							if (!tableForDataRows.ContainsKey(periodID))
								tableForDataRows.Add(periodID, row);
						}
					}
					// dataRow keeps the row stored for the identity read last; it supplies
					// minimum, maximum and marginal value for the line written at the end of a
					// run.
					DataRow dataRow=null;
					int nextStreamID=-1;
					double vtw=1;
					double sum=0;
					bool badSum=false;
					double rowActivity=0;
					// Sheet output adds a row holding the cell from Util.StdUnderlineCell right
					// after the heads.
					if (!forHtml) {
						r=table.AddRow();
						TableCell tmpCell=PimsReporting.CaseComparison.Util.StdUnderlineCell(r);
					}
					// Identities that share a stream are merged by looking ahead: their activities
					// add into sum, and one line is written at the run's last identity.
					for (int j=0; j<streamIdentityList.Count; j++) {
						streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
						if (j+1<streamIdentityList.Count) {
							StreamIdentity nextStreamID_node_Market=(StreamIdentity)streamIdentityList[j+1];
							nextStreamID=nextStreamID_node_Market.ID;
						}
						MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
						streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
						streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
						streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
						if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
							tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
							if (tableForDataRows.ContainsKey(periodID)) {
								dataRow=(DataRow)tableForDataRows[periodID];
								// A null activity makes the run's sum bad, which leaves the
								// activity cell blank.
								if (!dataRow.IsNull(10)) {
									sum=sum+(double)dataRow[10];
								} else {
									badSum=true;
								}
							}
							if (nextStreamID!=streamID_node_MarketID.ID || j==streamIdentityList.Count-1) {
								r=table.AddRow();
								TableCell transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Name;
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Description;
								vtw=uomInfo.GetVTW(nodeID, periodID, streamID_node_MarketID.ID);
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								// Sheet cells get four decimal places; HTML text uses the
								// three-decimal format.
								transferOutCell.DecimalPoint=4;
								double localCost;
								rowActivity=0;
								// A bad sum leaves the activity blank and the row counted as zero.
								if (!badSum) {
									localCost=sum;
									if (!forHtml)
										transferOutCell.Value=localCost;
									else
										transferOutCell.Text=localCost.ToString("F", numberFormat);
									rowActivity=localCost;
								}
								sum=0;
								badSum=false;

								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								transferOutCell.DecimalPoint=4;
								// Transfers out show the local price and transfers in the local
								// cost, both for the first period.
								if (forTransferOut) 
									localCost=lcp.GetLocalStreamPrice(nodeID, periodID, streamID_node_MarketID.ID);
								else
									localCost=lcp.GetLocalStreamCost(nodeID, periodID, streamID_node_MarketID.ID);


								if (!forHtml)
									transferOutCell.Value=localCost;
								else
									transferOutCell.Text=localCost.ToString("F", numberFormat);

								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								transferOutCell.DecimalPoint=4;
								// In HTML the minimum is shown only when above -PimsDataSource.SCI
								// and the maximum only when below SCI. Sheet output writes both
								// unfiltered.
								if (dataRow!=null && !dataRow.IsNull(13)) {
									if (!forHtml)
										transferOutCell.Value=(double)dataRow[13];
									else {
										if ((double)dataRow[13]>-PimsDataSource.SCI)
											transferOutCell.Text=((double)dataRow[13]).ToString("F", numberFormat);
									}
								}

								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								transferOutCell.DecimalPoint=4;
								if (dataRow!=null && !dataRow.IsNull(14)) {
									if (!forHtml)
										transferOutCell.Value=(double)dataRow[14];
									else {
										if ((double)dataRow[14]<PimsDataSource.SCI)
											transferOutCell.Text=((double)dataRow[14]).ToString("F", numberFormat);
									}
								}

								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignRight;
								transferOutCell.DecimalPoint=4;
								// The marginal value (column 15), under the DJ head, is written
								// without a range check in both outputs.
								if (dataRow!=null && !dataRow.IsNull(15)) {
									if (!forHtml)
										transferOutCell.Value=(double)dataRow[15];
									else
										transferOutCell.Text=((double)dataRow[15]).ToString("F", numberFormat);
								}
								// rowActivity stays 0 for a bad or zero sum, so zero-line removal
								// drops both kinds of line.
								if (zeroPSSectionOn==1 && rowActivity==0) {
									table.RemoveRow(table.Count-1);
								}
							}
						}
					}
					resManager.LookupOption=oldLookupOption;
					return table;
				}//lock (dataSet)
			}//lock(this)
		}


		/// <summary>
		/// Builds a multi-period sheet for one node with one column per period. Each cell holds the
		/// run's summed activity or, with forPricing, the local price (out) or cost (in). forHtml
		/// works as in the single-period sheet, including the upper-case lookups and their restore.
		/// </summary>
		public TableData GetAcrossPurchSaleTransferSheetData(IPimsTableReport pimsReport, int nodeID, bool forTransferOut, bool forHtml, bool forPricing) {
			lock (this) {
				StringLookupOptionType oldLookupOption=resManager.LookupOption;
				if (!forHtml)
					resManager.LookupOption=StringLookupOptionType.UPPERCASE_CONVERTER;

				bool isModel=solutionInfo.IsModelID(solutionID, nodeID);
				int globalModelID;
				if (!isModel)
					globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				else
					globalModelID=nodeID;
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");
                
               	NumberFormatInfo numberFormat=null;
				if (forHtml) {
					numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
					numberFormat.NumberDecimalDigits=3;
				}
				int numberPeriods=solutionInfo.PeriodNumber(solutionID, caseID);
				// heads and aligns hold the two name columns and one entry per period.
				string[] heads=new string[numberPeriods+2];
				CellAlignment[] aligns=new CellAlignment[numberPeriods+2];

              // Two text columns, then one column per period whose first argument steps by 12 from
              // 29.
              FixPositionColumnSpec[] columnSpecs=new FixPositionColumnSpec[2+numberPeriods];
              columnSpecs[0]=new FixPositionColumnSpec(1, 4);
              columnSpecs[1]=new FixPositionColumnSpec(6, 21);
              int startWidth_1=29;
              for (int i=0; i<numberPeriods; i++) {
                  columnSpecs[2 + i] = new FixPositionColumnSpec(startWidth_1 + i * 12, 11);
              }

				TableData table=pimsReport.CreateTableData(columnSpecs);

				string activity;
				if (forTransferOut)
					activity=GetResourceString("Transfers Out");
				else
					activity=GetResourceString("Transfers In");

				heads[0]=activity;
				if (!forHtml)
					heads[1]="";
				else
					heads[1]=activity;

				aligns[0]=CellAlignment.AlignLeft;
				aligns[1]=CellAlignment.AlignLeft;
				int temp_index=2;
				// Period heads are right-aligned and taken from PeriodDescription in index order,
				// matching periodIDs.
				for (int i=0; i<numberPeriods; i++) {
					aligns[temp_index+i]=CellAlignment.AlignRight;
					heads[temp_index+i]=solutionInfo.PeriodDescription(solutionID, caseID, i);
				}
				TableRow r=table.AddRow();
				r.AsHead=true;
				r.AddHeads(heads, aligns, true);

				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				streamDS.DoNodeFiltering(null, nodeID, null);

				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				LocalCostPriceDataSrc lcp;
				lcp=(LocalCostPriceDataSrc)dataSrcRefList[2];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					if (forTransferOut)
						rows=dt.Select("NodeFrom="+nodeID);
					else
						rows=dt.Select("NodeTo="+nodeID);

					DataRow row1=null;
					int streamID;
					int reportOrder;
					ArrayList orderedRows=new ArrayList(100);
					ArrayList orderedIDs=new ArrayList(100);
					for (int i=0; i<rows.Length; i++) {
						row1=rows[i];
						int fromToStreamCol;
						if (forTransferOut)
							fromToStreamCol=6;
						else
							fromToStreamCol=8;
						if (!row1.IsNull(fromToStreamCol)) {
							streamID=(int)row1[fromToStreamCol];
							if (!streamDS.IsDummyStream(streamID)) {
								reportOrder=streamDS.GetReportOrder(streamID);
								orderedIDs.Add(reportOrder);
								orderedRows.Add(row1);
							}
						}
					}
					DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
					int[] orderedIntIDs=new int[orderedIDs.Count];
					orderedRows.CopyTo(orderTransferRows);
					orderedIDs.CopyTo(orderedIntIDs);
					Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);

					MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=[key={periodID}, value=DataRow DataRow]
					Hashtable tableForDataRows;
					StreamIdentity streamID_node_MarketID;
					ArrayList streamIdentityList=new ArrayList(100);
					foreach (DataRow row in orderTransferRows) {
						int fromToStreamID_col, marketID_col;
						if (forTransferOut) {
							fromToStreamID_col=6;
							marketID_col=7;
						} else {
							fromToStreamID_col=8;
							marketID_col=5;
						}
						if (!row.IsNull(2) && !row.IsNull(fromToStreamID_col) && !row.IsNull(marketID_col)
							&& !row.IsNull(9)) {
							// Unlike the single-period sheet, rows are keyed by their own PeriodID
							// here, so each period keeps its first sorted row.
							int periodID=(int)row[2];
							streamID=(int)row[fromToStreamID_col];
							int marketID=(int)row[9];
							int nodeID_col=(int)row[marketID_col];
							MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
							streamNodeID_marketID.SetValue(0, streamID);
							streamNodeID_marketID.SetValue(1, nodeID_col);
							streamNodeID_marketID.SetValue(2, marketID);
							if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
								tableForDataRows=new Hashtable(50);
								seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
								streamID_node_MarketID=new StreamIdentity();
								streamID_node_MarketID.ID=streamID;
								streamID_node_MarketID.MarketID=marketID;
								streamID_node_MarketID.NodeID=nodeID_col;
								streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
								streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
								if (!row.IsNull(11))
									streamID_node_MarketID.VWBasisID=(short)row[11];
								streamIdentityList.Add(streamID_node_MarketID);
							} else
								tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
							if (!tableForDataRows.ContainsKey(periodID))
								tableForDataRows.Add(periodID, row);
						}
					}
					int nextStreamID=-1;
					double vtw=1;
					double[] totalColumn=new double[numberPeriods];
					bool[] badTotalNumbers=new bool[numberPeriods];
					for (int i=0; i<numberPeriods; i++) {
						totalColumn[i]=0;
						badTotalNumbers[i]=false;
					}
					TableCell transferOutCell;
					// Sheet output again places the underline row between the heads and the first
					// line.
					if (!forHtml) {
						r=table.AddRow();
						TableCell tmpCell=PimsReporting.CaseComparison.Util.StdUnderlineCell(r);
					}
					// Same look-ahead merge as the across table: activity is summed per period in
					// totalColumn and written at the run's last identity.
					for (int j=0; j<streamIdentityList.Count; j++) {
						streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
						if (j+1<streamIdentityList.Count) {
							StreamIdentity nextStreamID_node_Market=(StreamIdentity)streamIdentityList[j+1];
							nextStreamID=nextStreamID_node_Market.ID;
						}
						MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
						streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
						streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
						streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
						if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
							tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
							for (int i=0; i<numberPeriods; i++) {
								int periodID=periodIDs[i];
								if (tableForDataRows.ContainsKey(periodID)) {
									DataRow row=(DataRow)tableForDataRows[periodID];
									if (!row.IsNull(10)) {
										totalColumn[i]=totalColumn[i]+(double)row[10];
									} else {
										badTotalNumbers[i]=true;
									}
								}
							}
							if (nextStreamID!=streamID_node_MarketID.ID || j==streamIdentityList.Count-1) {
								r=table.AddRow();
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Name;
								transferOutCell=r.AddCell();
								transferOutCell.Align=CellAlignment.AlignLeft;
								transferOutCell.Bold=true;
								transferOutCell.Text=streamID_node_MarketID.Description;


								double totalContents=0;
								for (int i=0; i<numberPeriods; i++) {
									int periodID=periodIDs[i];
									vtw=uomInfo.GetVTW(nodeID, periodID, streamID_node_MarketID.ID);
									transferOutCell=r.AddCell();
									transferOutCell.Align=CellAlignment.AlignRight;
									// Activity cells are written only for periods where the run's
									// last identity has a row and the period's sum is good.
									if (!forPricing)
									{
										if (tableForDataRows.ContainsKey(periodID)) {
											DataRow row=(DataRow)tableForDataRows[periodID];
											if (!badTotalNumbers[i]) {
												double cellNumber;
												cellNumber=totalColumn[i];
												// Sheet cells hold the number with three decimals;
												// HTML cells hold text formatted the same way.
												if (!forHtml) {
													transferOutCell.Value=cellNumber;
													transferOutCell.DecimalPoint=3;
												} else
													transferOutCell.Text=cellNumber.ToString("F", numberFormat);
												// totalContents ends as the first nonzero value
												// written, or 0 when every written value is 0. For
												// cells 0, 0, 5 it becomes 5 and the line stays.
												if (totalContents==0)
													totalContents=cellNumber;
											}
										}
									}
									else
									{
										// Pricing cells are written for every period, whether or
										// not the period has a transfer row.
										double localCost;
										if (forTransferOut) 
											localCost=lcp.GetLocalStreamPrice(nodeID, periodID, streamID_node_MarketID.ID);
										else
											localCost=lcp.GetLocalStreamCost(nodeID, periodID, streamID_node_MarketID.ID);

										if (!forHtml) {
											transferOutCell.Value=localCost;
											transferOutCell.DecimalPoint=3;
										} else
											transferOutCell.Text=localCost.ToString("F", numberFormat);
									}
									// Per-period sums and flags are cleared after each line so the
									// next run starts empty.
									totalColumn[i]=0;
									badTotalNumbers[i]=false;
								}
								// Pricing lines are not removed. Activity lines are removed, when
								// zero-line removal is on, if no written cell was nonzero.
								if (zeroPSSectionOn==1 && totalContents==0 && forPricing==false) {
									table.RemoveRow(table.Count-1);
								}
							}
						}
					}
					resManager.LookupOption=oldLookupOption;
					return table;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Routes a report section to a builder by report type and section name. Periodic full
		/// solution reports get the rate or period-total across tables, full solution reports get
		/// the down table, and the summary Excel sheet gets the across or down sheets depending on
		/// IsPeriodic. A non-periodic pricing section gets an empty list; any other combination
		/// returns null.
		/// </summary>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName) {
			lock (this) {
				if (pimsReport is GlobalPeriodicFullSolutionReport || pimsReport is GlobalPeriodicFullSolutionTextReport) {
					if (sectionName=="InterPlantTransfers-Rate") {
						return GetAcrossInterPlantTransferTables(pimsReport, AcrossReportType.Rate);
					} else if (sectionName=="InterPlantTransfers-PeriodTotal") {
						return GetAcrossInterPlantTransferTables(pimsReport, AcrossReportType.PeriodTotal);
					}
				} else if (pimsReport is GlobalFullSolutionReport || pimsReport is GlobalFullSolutionTextReport) {
					if (sectionName=="InterPlantTransfers") {
						return GetDownInterPlantTransferTables(pimsReport);
					}
				} else if (pimsReport is GlobalSummarySolutionExcelSheet) {
					// IsPeriodic is read before the section name is checked, and chooses between
					// the per-period and single-period sheet builders.
					bool isPeriodic=solutionInfo.IsPeriodic(solutionID);
					if (sectionName=="MaterialTransfers") {
						if (isPeriodic) {
							return GetAcrossInterPlantTransferSheets(pimsReport, false);
						} else
							return GetDownInterPlantTransferSheets(pimsReport);
					} else if (sectionName=="MaterialTransfers-Pricing") {
						if (isPeriodic) {
							return GetAcrossInterPlantTransferSheets(pimsReport, true);
						} else {
							TableDataList tables1 = new TableDataList();
							return tables1;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Builds one table of transfers leaving every node except the global model, with a column
		/// per period and an average (Rate) or total (PeriodTotal) column. For each from-node it
		/// writes a From heading, the sorted lines of regular transfers, and a total row. It then
		/// writes lines for transfers with a dummy stream, destination or mode, which stay out of
		/// that total.
		/// </summary>
		protected TableDataList GetAcrossInterPlantTransferTables(IPimsTableReport pimsReport,
			AcrossReportType acrossReportType) {
			lock (this) {
				int [] nodeIDs=solutionInfo.GetNodeIDs(solutionID);
				int globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");
				// VOL and WGT name the volume and weight units that decide which lines may count
				// in the totals.
				string timeUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");
				string volUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "VOL");
				string weightUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "WGT");

				NumberFormatInfo numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numberFormat.NumberDecimalDigits=0;

				int numberPeriods=solutionInfo.PeriodNumber(solutionID, caseID);

				// heads is used here only for its length, five plus the period count, which sets
				// the span of the full-width heading and separator rows.
				string[] heads=new string[numberPeriods+5];
				CellAlignment[] aligns=new CellAlignment[numberPeriods+5];

				TableDataList tables2=new TableDataList();
				string title=GetResourceString("Inter-Plant Transfers");
				if (acrossReportType==AcrossReportType.Rate)
					title=title+" -- "+GetResourceString("Units")+"/"+timeUnit;
				else
					title=title+" -- "+GetResourceString("Period Totals");

              // Four text columns come before the period columns, which start at 65 and step by
              // 12; the last spec follows them.
              FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[5 + numberPeriods];
              columnSpecs[0] = new FixPositionColumnSpec(2, 4);
              columnSpecs[1] = new FixPositionColumnSpec(7, 21);
              columnSpecs[2] = new FixPositionColumnSpec(29, 24);
              columnSpecs[3] = new FixPositionColumnSpec(54, 10);
              int startWidth_1 = 65;
              for (int i = 0; i < numberPeriods; i++)
              {
                  columnSpecs[4 + i] = new FixPositionColumnSpec(startWidth_1 + i * 12, 11);
              }
              columnSpecs[4 + numberPeriods] = new FixPositionColumnSpec(startWidth_1 + numberPeriods * 12, 11);


				TableData table=pimsReport.CreateTableData(columnSpecs);
	            tables2.AddExistedTable(table);
				table.Title=title;
				TableRow r=table.AddRow();
				r.AsHead=true;
				// The first head cell spans name, description and destination and carries
				// columnWidthPct.
				r.AddCell("", CellAlignment.AlignLeft, 3, columnWidthPct);
				r.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);
				double totalDays=0;
				double[] periodDays=new double[numberPeriods];
				TableCell headCell;
				for (int i=0; i<numberPeriods; i++) {
					periodDays[i]=solutionInfo.PeriodDays(solutionID, caseID, i);
					totalDays=totalDays+periodDays[i];
					headCell=r.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, i), CellAlignment.AlignRight);
					if (acrossReportType==AcrossReportType.PeriodTotal) {
						headCell.SecondRowText=((int)periodDays[i]).ToString()+" "+timeUnit;
					}
				}
				if (acrossReportType==AcrossReportType.Rate)
					r.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				else if (acrossReportType==AcrossReportType.PeriodTotal) {
					headCell=r.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					headCell.SecondRowText=((int)totalDays).ToString()+" "+timeUnit;
				} else
					headCell=r.AddCell("", CellAlignment.AlignRight);

				// The table is anchored for the table of contents at the report's current page.
				// pimsReport must implement IPagingReport; otherwise the as-cast yields null and
				// the next line throws.
				TocItem aTocItem=new TocItem();
				aTocItem.TextName=title;
				if (acrossReportType==AcrossReportType.Rate)
					aTocItem.AnchorName="Inter-Plant_Transfers_Rate";
				else if (acrossReportType==AcrossReportType.PeriodTotal)
					aTocItem.AnchorName="Inter-Plant_Transfers_PeriodTotal";
				aTocItem.PageNumber=(pimsReport as IPagingReport).GetCurrentPage();
				table.Anchor=aTocItem;

				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					DataRow row1=null;
					int fromNodeID;
					int streamID;
					int nodeFromID;
					int nodeToID;
					int nodeID;
					int modeID;
					// These names are column indexes: 6 FromStreamID, 7 NodeTo, 8 ToStreamID, 9
					// ModeID.
					int streamOutID=6, nodeFromOutID=7, streamInID=8, nodeToInID=9;
					bool isNodeDummy=false;
					for (int n=0; n<nodeIDs.Length; n++) {
						fromNodeID=nodeIDs[n];
						isNodeDummy=false;
						// nodeID picks whose units apply: the node itself when it is a model, 0
						// for a dummy node, and the global model otherwise.
						if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
							nodeID=fromNodeID;
						} else if (solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
							isNodeDummy=true;
							nodeID=0;
						} else {
							nodeID=globalModelID;
						}

						int reportOrder;
						ArrayList orderedRows=new ArrayList(100);
						ArrayList orderedIDs=new ArrayList(100);
						ArrayList orderedDJ_RowTable=new ArrayList();
						// The global model is not reported as a source node; its pass adds
						// nothing.
						if (fromNodeID!=globalModelID) {
							streamDS.DoNodeFiltering(null, fromNodeID, null);
							rows=dt.Select("NodeFrom="+fromNodeID);
							for (int j=0; j<rows.Length; j++) {
								row1=rows[j];
								// Rows without a from-stream or a destination are skipped. The
								// rest are split into regular rows, which are sorted by report
								// order, and rows with a dummy stream, dummy destination or dummy
								// mode, which keep their selection order.
								if (!row1.IsNull(streamOutID) && !row1.IsNull(nodeFromOutID)) {
									int fromStreamID=(int)row1[streamOutID];
									nodeToID=(int)row1[nodeFromOutID];
									modeID=(int)row1[nodeToInID];
									if (!streamDS.IsDummyStream(fromStreamID) && !solutionInfo.IsNodeDummy(solutionID, nodeToID) && !solutionInfo.IsModeDummy(solutionID, caseID, modeID)) {
										reportOrder=streamDS.GetReportOrder(fromStreamID);
										orderedIDs.Add(reportOrder);
										orderedRows.Add(row1);
									} else {
										orderedDJ_RowTable.Add(row1);
									}
								}
							}
							DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
							int[] orderedIntIDs=new int[orderedIDs.Count];
							orderedRows.CopyTo(orderTransferRows);
							orderedIDs.CopyTo(orderedIntIDs);
							Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);


							MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=[key={periodID}, value=DataRow DataRow]
							Hashtable tableForDataRows;
							StreamIdentity streamID_node_MarketID;
							ArrayList streamIdentityList=new ArrayList(100);
							ArrayList streamIdentityDJList=new ArrayList();
							foreach (DataRow dataRow in orderTransferRows) {
								// Rows also need PeriodID and ToStreamID. Identities are keyed on
								// stream, NodeTo and ModeID, and for each period the first row in
								// order is kept.
								if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
									&& !dataRow.IsNull(9)) {
									int periodID=(int)dataRow[2];
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
									MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
									streamNodeID_marketID.SetValue(0, streamID);
									streamNodeID_marketID.SetValue(1, nodeToID);
									streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										tableForDataRows=new Hashtable(50);
										seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										// For a dummy source node, the name comes from the
										// two-argument stream lookup with NodeTo and the column 8
										// value held in nodeFromID. When that lookup reports a
										// dummy too, the line is titled Total with no name.
										if (!isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
										} else if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(nodeToID, nodeFromID);
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityList.Add(streamID_node_MarketID);
									} else
										tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
									if (!tableForDataRows.ContainsKey(periodID))
										tableForDataRows.Add(periodID, dataRow);
								}
							}
							// Dummy rows build their own identities in the same map, so a dummy
							// key already used by a regular row adds its rows to that regular
							// identity instead.
							foreach (DataRow dataRow in orderedDJ_RowTable) {
                                if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
                                    && !dataRow.IsNull(9)) {
									int periodID=(int)dataRow[2];
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
                                    MultipleIntegerKey streamNodeID_marketID = new MultipleIntegerKey(3);
                                    streamNodeID_marketID.SetValue(0, streamID);
                                    streamNodeID_marketID.SetValue(1, nodeToID);
                                    streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										tableForDataRows=new Hashtable(50);
										seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										// Dummy lines start their description with the Total
										// resource and append the stream description when one
										// exists.
										streamID_node_MarketID.Description=GetResourceString("Total");
										if (!streamDS.IsDummyStream(streamID) && !isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(streamID);
										} else if (isNodeDummy) {
											if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
												streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
												streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(nodeToID, nodeFromID);
											} else {
												streamID_node_MarketID.Name="";
												streamID_node_MarketID.Description=GetResourceString("Total");
											}
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityDJList.Add(streamID_node_MarketID);
									} else
										tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
									if (!tableForDataRows.ContainsKey(periodID))
										tableForDataRows.Add(periodID, dataRow);
								}
							}
							string defaultUOMInReport="";
							// periodTotals is replaced with zeros for each from-node; the totals
							// shown here are kept in totalColumn.
							periodTotals=new double[numberPeriods];
							for (int i=0; i<numberPeriods; i++) {
								periodTotals[i]=0;
							}
							double vtw=1;
							double[] totalColumn=new double[numberPeriods];
							for (int i=0; i<numberPeriods; i++) {
								totalColumn[i]=0;
							}
							// The From heading is added only when the node has regular lines. It
							// shows the model name or depot description, and stays empty for a
							// dummy node.
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
								r.Bold=true;
								TableCell node1Cell=r.AddCell();
									node1Cell.Span=heads.Length;
									node1Cell.Align=CellAlignment.AlignLeft;
									if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
										node1Cell.Text=GetResourceString("From: ")+solutionInfo.GetModelName(solutionID, fromNodeID);
									} else if(!solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
										node1Cell.Text=GetResourceString("From: ")+solutionInfo.GetDepotDescription(solutionID, fromNodeID);
									}
							}
							for (int j=0; j<streamIdentityList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string destinationText;
										// The destination reads "to" plus the model or depot, then
										// "by" plus the mode unless the mode is a dummy. A dummy
										// destination leaves only the mode part, which begins with
										// a space.
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											destinationText="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											destinationText=destinationText+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell.Text=destinationText;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string uom=uomInfo.GetUOM(nodeID, streamID_node_MarketID.ID, streamID_node_MarketID.VWBasisID);
										node1Cell.Text=uom;
										// The unit allowed in totals is the VOL setting for basis
										// 1 and the WGT setting otherwise.
										string uomForTotalColumn=volUnit;
										if (streamID_node_MarketID.VWBasisID==1)
											uomForTotalColumn=volUnit;
										else
											uomForTotalColumn=weightUnit;
										// The first non-gas line whose unit matches that setting
										// fixes the total unit for this node. Lines before it, and
										// lines in other units or on gas streams, are flagged and
										// left out of the totals. If the first line is in M3 with
										// basis 1 and VOL is M3, a later KG line is flagged.
										if (defaultUOMInReport=="" && !streamDS.IsStreamGas(nodeID,streamID_node_MarketID.ID) && uom.Equals(uomForTotalColumn))
											defaultUOMInReport=uom;
										bool includedInTotal=true;
										if (defaultUOMInReport!=uom || streamDS.IsStreamGas(nodeID,streamID_node_MarketID.ID)) {
											node1Cell.FlagText="*";
											table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
											includedInTotal=false;
										}
										double dayTotal=0;
										bool badTotalNumbers=false;
										for (int i=0; i<numberPeriods; i++) {
											int periodID=periodIDs[i];
											vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
											node1Cell=r.AddCell();
											node1Cell.Align=CellAlignment.AlignRight;
											// Periods without a row stay blank and add nothing.
											if (tableForDataRows.ContainsKey(periodID)) {
												DataRow dataRow=(DataRow)tableForDataRows[periodID];
												if (!dataRow.IsNull(10)) {
													double maxValue=double.MaxValue;
													double minValue=double.MinValue;
													double result=(double)dataRow[10];
													if(!dataRow.IsNull(13))
														minValue=(double)dataRow[13];
													if(!dataRow.IsNull(14))
														maxValue=(double)dataRow[14];
													if (acrossReportType==AcrossReportType.Rate)
														node1Cell.Text=(result*1000d).ToString("N", numberFormat);
													else
														node1Cell.Text=(result*periodDays[i]*1000d).ToString("N", numberFormat);
													// A > or < mark is appended when the activity equals
													// MinValue or MaxValue. Null bounds default to
													// double.MinValue and double.MaxValue, which a
													// finite activity does not equal.
													if(result==minValue)
														node1Cell.Text=node1Cell.Text+">";
													if(result==maxValue)
														node1Cell.Text=node1Cell.Text+"<";
													if (includedInTotal)
														totalColumn[i]=totalColumn[i]+result;
													// dayTotal also counts excluded lines, since it only
													// feeds the line's own last cell.
													dayTotal=dayTotal+result*periodDays[i];
												} else
													badTotalNumbers=true;
											}
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										// A null activity in any period leaves the line's average
										// or total cell blank.
										if (!badTotalNumbers) {
											if (acrossReportType==AcrossReportType.Rate)
												node1Cell.Text=((double)(dayTotal/totalDays)*1000d).ToString("N", numberFormat);
											else
												node1Cell.Text=(dayTotal*1000d).ToString("N", numberFormat);
										}
										if (zeroPSSectionOn==1 && dayTotal==0) {
											table.RemoveRow(table.Count-1);
										}
								}
								// After the last regular line, a Total row shows each period's
								// summed included activity and the day-weighted average or total,
								// followed by a spanning separator row. totalColumn is cleared for
								// the next node.
								if (j==streamIdentityList.Count-1) {
									r=table.AddRow(); //line
									r.Bold=true;
									TableCell node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignLeft;
									node1Cell.Bold=true;
									node1Cell.Text=GetResourceString("Total");
									node1Cell=r.AddCell();
									double totalRow=0;
									for (int i=0; i<numberPeriods; i++) {
										int periodID=periodIDs[i];
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (acrossReportType==AcrossReportType.Rate)
											node1Cell.Text=(totalColumn[i]*1000d).ToString("N", numberFormat);
										else
											node1Cell.Text=(totalColumn[i]*periodDays[i]*1000d).ToString("N", numberFormat);
										totalRow=totalRow+totalColumn[i]*periodDays[i];
										totalColumn[i]=0;
									}
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignRight;
									if (acrossReportType==AcrossReportType.Rate)
										node1Cell.Text=(totalRow/totalDays*1000d).ToString("N", numberFormat);
									else
										node1Cell.Text=(totalRow*1000d).ToString("N", numberFormat);
									// With zero-line removal on, a zero total row is removed, but
									// the separator after it is still added.
									if (zeroPSSectionOn==1 && totalRow==0) {
										table.RemoveRow(table.Count-1);

									}
									r=table.AddRow(); //line
									node1Cell=r.AddCell();
									node1Cell.Span=heads.Length;
								}
							}
							// Dummy lines come after the totals, in selection order, and do not
							// add to totalColumn; their unit is shown without a flag.
							for (int j=0; j<streamIdentityDJList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityDJList[j];
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string destinationText;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											destinationText="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											destinationText=destinationText+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell.Text=destinationText;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										destinationText=uomInfo.GetUOM(nodeID, streamID_node_MarketID.ID, streamID_node_MarketID.VWBasisID);
										node1Cell.Text=destinationText;
										double dayTotal=0;
										bool badTotalNumbers=false;
										for (int i=0; i<numberPeriods; i++) {
											int periodID=periodIDs[i];
											vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
											node1Cell=r.AddCell();
											node1Cell.Align=CellAlignment.AlignRight;
											if (tableForDataRows.ContainsKey(periodID)) {
												DataRow dataRow=(DataRow)tableForDataRows[periodID];
												if (!dataRow.IsNull(10)) {
													double result=(double)dataRow[10];
													if (acrossReportType==AcrossReportType.Rate)
														node1Cell.Text=(result*1000d).ToString("N", numberFormat);
													else
														node1Cell.Text=((double)(result*periodDays[i])*1000d).ToString("N", numberFormat);
													dayTotal=dayTotal+result*periodDays[i];
												} else
													badTotalNumbers=true;
											}
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!badTotalNumbers) {
											if (acrossReportType==AcrossReportType.Rate)
												node1Cell.Text=((double)(dayTotal/totalDays)*1000d).ToString("N", numberFormat);
											else
												node1Cell.Text=(dayTotal*1000d).ToString("N", numberFormat);
										}
										if (zeroPSSectionOn==1 && dayTotal==0) {
											table.RemoveRow(table.Count-1);
										}
								}
							}
							// A spanning separator follows the dummy lines when there were any.
							if (streamIdentityDJList.Count>0) {
								r=table.AddRow();
								r.AddCell().Span=heads.Length; //line
							}
						}
					}
					return tables2;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Builds the Excel section of transfers from each node, with a column per period holding
		/// Activity, or the Cost column when forPricing is set. Resource lookups are upper case for
		/// the whole call and are restored at the end. Each node adds a TRANSFERRED FROM heading,
		/// its regular lines, an empty row, its dummy lines and another empty row.
		/// </summary>
		protected TableDataList GetAcrossInterPlantTransferSheets(IPimsTableReport pimsReport, bool forPricing) {
			lock (this) {
				StringLookupOptionType oldLookupOption=resManager.LookupOption;
				resManager.LookupOption=StringLookupOptionType.UPPERCASE_CONVERTER;

				int [] nodeIDs=solutionInfo.GetNodeIDs(solutionID);
				int globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

				int numberPeriods=solutionInfo.PeriodNumber(solutionID, caseID);

				// Three text heads, the third a single space, followed by one head per period;
				// there is no average or total column.
				string[] heads=new string[numberPeriods+3];
				CellAlignment[] aligns=new CellAlignment[numberPeriods+3];

				heads[0]=GetResourceString("Material Transfers");
				heads[1]="";
				heads[2]=" ";
				aligns[0]=CellAlignment.AlignLeft;
				aligns[1]=CellAlignment.AlignLeft;
				aligns[2]=CellAlignment.AlignLeft;
				for (int i=0; i<numberPeriods; i++) {
					aligns[i+3]=CellAlignment.AlignRight;
					heads[i+3]=solutionInfo.PeriodDescription(solutionID, caseID, i);
				}

				TableDataList tables=new TableDataList();
				TableData table=tables.AddTable();
				TableRow r=table.AddRow();
				r.AsHead=true;
				r.AddHeads(heads, aligns, true);

				r=table.AddRow();
				TableCell tmpCell=PimsReporting.CaseComparison.Util.StdUnderlineCell(r);

				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					DataRow row1=null;
					int fromNodeID;
					int streamID;
					int nodeFromID;
					int nodeToID;
					int nodeID;
					int modeID;
					int streamOutID=6, nodeFromOutID=7, streamInID=8, nodeToInID=9;
					bool isNodeDummy=false;
					// cpIndex is the column read for every period cell: 10 Activity, or 12 Cost
					// when forPricing is set.
					int cpIndex=10;
					if (forPricing)
						cpIndex=12;
					for (int n=0; n<nodeIDs.Length; n++) {
						fromNodeID=nodeIDs[n];
						isNodeDummy=false;
						if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
							nodeID=fromNodeID;
						} else if (solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
							isNodeDummy=true;
							nodeID=0;
						} else {
							nodeID=globalModelID;
						}

						int reportOrder;
						ArrayList orderedRows=new ArrayList(100);
						ArrayList orderedIDs=new ArrayList(100);
						ArrayList orderedDJ_RowTable=new ArrayList();
						// As in the table version, the global model is skipped, and the stream
						// source is filtered to each from-node before its rows are read.
						if (fromNodeID!=globalModelID) {
							streamDS.DoNodeFiltering(null, fromNodeID, null);
							rows=dt.Select("NodeFrom="+fromNodeID);
							for (int j=0; j<rows.Length; j++) {
								row1=rows[j];
								if (!row1.IsNull(streamOutID) && !row1.IsNull(nodeFromOutID)) {
									int fromStreamID=(int)row1[streamOutID];
									nodeToID=(int)row1[nodeFromOutID];
									modeID=(int)row1[nodeToInID];
									if (!streamDS.IsDummyStream(fromStreamID) && !solutionInfo.IsNodeDummy(solutionID, nodeToID) && !solutionInfo.IsModeDummy(solutionID, caseID, modeID)) {
										reportOrder=streamDS.GetReportOrder(fromStreamID);
										orderedIDs.Add(reportOrder);
										orderedRows.Add(row1);
									} else {
										orderedDJ_RowTable.Add(row1);
									}
								}
							}
							DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
							int[] orderedIntIDs=new int[orderedIDs.Count];
							orderedRows.CopyTo(orderTransferRows);
							orderedIDs.CopyTo(orderedIntIDs);
							Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);


							MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=[key={periodID}, value=DataRow DataRow]
							Hashtable tableForDataRows;
							StreamIdentity streamID_node_MarketID;
							ArrayList streamIdentityList=new ArrayList(100);
							ArrayList streamIdentityDJList=new ArrayList();
							foreach (DataRow dataRow in orderTransferRows) {
								if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
									&& !dataRow.IsNull(9)) {
									int periodID=(int)dataRow[2];
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
									MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
									streamNodeID_marketID.SetValue(0, streamID);
									streamNodeID_marketID.SetValue(1, nodeToID);
									streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										tableForDataRows=new Hashtable(50);
										seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										if (!isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
										} else if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(nodeToID, nodeFromID);
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityList.Add(streamID_node_MarketID);
									} else
										tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
									if (!tableForDataRows.ContainsKey(periodID))
										tableForDataRows.Add(periodID, dataRow);
								}
							}
							foreach (DataRow dataRow in orderedDJ_RowTable) {
                                if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
                                    && !dataRow.IsNull(9)) {
									int periodID=(int)dataRow[2];
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
                                    MultipleIntegerKey streamNodeID_marketID = new MultipleIntegerKey(3);
                                    streamNodeID_marketID.SetValue(0, streamID);
                                    streamNodeID_marketID.SetValue(1, nodeToID);
                                    streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										tableForDataRows=new Hashtable(50);
										seletedStreamIDs.Add(streamNodeID_marketID, tableForDataRows);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										streamID_node_MarketID.Description=GetResourceString("Total");
										if (!streamDS.IsDummyStream(streamID) && !isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(streamID);
										} else if (isNodeDummy) {
											if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
												streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
												streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(nodeToID, nodeFromID);
											} else {
												streamID_node_MarketID.Name="";
												streamID_node_MarketID.Description=GetResourceString("Total");
											}
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityDJList.Add(streamID_node_MarketID);
									} else
										tableForDataRows=(Hashtable)seletedStreamIDs[streamNodeID_marketID];
									if (!tableForDataRows.ContainsKey(periodID))
										tableForDataRows.Add(periodID, dataRow);
								}
							}
							double vtw=1;
							// The heading puts the upper-cased label in the first cell and the
							// model name or depot description in the second; a dummy node leaves
							// the second cell empty.
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
								r.Bold=true;
								TableCell node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignLeft;
									node1Cell.Text=(GetResourceString("Transferred From:")).ToUpper();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignLeft;
									if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
										node1Cell.Text=solutionInfo.GetModelName(solutionID, fromNodeID);
									} else if(!solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
										node1Cell.Text=solutionInfo.GetDepotDescription(solutionID, fromNodeID);
									}
							}
							for (int j=0; j<streamIdentityList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();
									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											node1Cell.Text="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											node1Cell.Text=node1Cell.Text+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										// badTotalContents ends as the first nonzero value
										// written, or 0. With zero-line removal on and forPricing
										// off, a line whose values are all zero or missing is
										// removed.
										double badTotalContents=0;
										for (int i=0; i<numberPeriods; i++) {
											int periodID=periodIDs[i];
											vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
											node1Cell=r.AddCell();
											node1Cell.Align=CellAlignment.AlignRight;
											if (tableForDataRows.ContainsKey(periodID)) {
												DataRow dataRow=(DataRow)tableForDataRows[periodID];
												// Values are set as numbers with four decimals; a
												// null in the chosen column leaves the cell empty.
												if (!dataRow.IsNull(cpIndex)) {
													double result=(double)dataRow[cpIndex];
													node1Cell.Value=result;
													node1Cell.DecimalPoint=4;
													if (badTotalContents==0)
														badTotalContents=result;
												}
											}
										}
										if (zeroPSSectionOn==1 && badTotalContents==0 && forPricing==false) {
											table.RemoveRow(table.Count-1);
										}
									}
								}
							// An empty row without cells separates regular lines from dummy lines.
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
							}
							for (int j=0; j<streamIdentityDJList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityDJList[j];
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									tableForDataRows=(Hashtable)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											node1Cell.Text="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											node1Cell.Text=node1Cell.Text+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										double totalContents=0;
										for (int i=0; i<numberPeriods; i++) {
											int periodID=periodIDs[i];
											vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
											node1Cell=r.AddCell();
											node1Cell.Align=CellAlignment.AlignRight;
											if (tableForDataRows.ContainsKey(periodID)) {
												DataRow dataRow=(DataRow)tableForDataRows[periodID];
												if (!dataRow.IsNull(cpIndex)) {
													double result=(double)dataRow[cpIndex];
													node1Cell.Value=result;
													node1Cell.DecimalPoint=4;
													if (totalContents==0)
														totalContents=result;
												}
											}
										}
										if (zeroPSSectionOn==1 && totalContents==0 && forPricing==false) {
											table.RemoveRow(table.Count-1);
										}
									}
								}
							if (streamIdentityDJList.Count>0) {
								r=table.AddRow();
							}
						}
					}
					// The head row guarantees at least one row, so this index is valid. A trailing
					// empty separator row is removed.
					TableRow lastRow=(TableRow)table.Rows[table.Rows.Count - 1];
					if (lastRow != null && lastRow.Cells.Count==0) 
						table.RemoveRow(table.Rows.Count - 1);
					resManager.LookupOption=oldLookupOption;
					return tables;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Builds the single-period inter-plant table for every node except the global model, with
		/// one line per stream, destination node and mode. Each line shows activity, bounds, cost,
		/// activity times cost, marginal value and a final activity-based column. Regular lines get
		/// a per-node total row; dummy lines follow without one.
		/// </summary>
		protected TableDataList GetDownInterPlantTransferTables(IPimsTableReport pimsReport) {
			lock (this) {
				int [] nodeIDs=solutionInfo.GetNodeIDs(solutionID);
				int globalModelID=solutionInfo.GetGlobalModelID(solutionID);

				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

				string timeUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "TIME");
				string moneyUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "MONEY");
				string volUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "VOL");
				string weightUnit=solutionInfo.GetTextSetting(solutionID, caseID, globalModelID, "WGT");

				// The zero-decimal format is used for scaled values and the three-decimal format
				// for cost and marginal value.
				NumberFormatInfo numberFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numberFormat.NumberDecimalDigits=0;

				NumberFormatInfo numFormat=(NumberFormatInfo)(pimsReport as IHasNumberFormat).NumberFormat.Clone();
				numFormat.NumberDecimalDigits=3;

				// Eleven heads: three transfer columns, units, then seven value columns.
				string[] heads=new string[]{GetResourceString("Transfer"), GetResourceString("Transfer"),
					GetResourceString("Transfer"),
					GetResourceString("Units"), GetResourceString("Units")+"/"+timeUnit, GetResourceString("Minimum"), GetResourceString("Maximum"),
					moneyUnit+"/"+GetResourceString("Unit"), moneyUnit+"/"+timeUnit, GetResourceString("Marg Val"), GetResourceString("Weight")};
				CellAlignment[] aligns=new CellAlignment[]{ CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};

              // The units column starts at 54; the value columns start at 65 and step by 12.
              FixPositionColumnSpec[] columnSpecs = new FixPositionColumnSpec[11];
              columnSpecs[0] = new FixPositionColumnSpec(2, 4);
              columnSpecs[1] = new FixPositionColumnSpec(7, 21);
              columnSpecs[2] = new FixPositionColumnSpec(29, 24);
              int startWidth_1 = 54;
              columnSpecs[3] = new FixPositionColumnSpec(startWidth_1, 10);
              startWidth_1 = 65;
              for (int i = 0; i < 7; i++)
              {
                  columnSpecs[4 + i] = new FixPositionColumnSpec(startWidth_1 + i * 12, 11);
              }

        TableDataList tables=new TableDataList();
				string title=GetResourceString("Inter-Plant Transfers");
				TableData table=pimsReport.CreateTableData(columnSpecs);

				tables.AddExistedTable(table);
				table.Title=title;

				TocItem aTocItem=new TocItem();
				aTocItem.TextName=title;
				aTocItem.AnchorName="Inter-Plant_Transfers";
				aTocItem.PageNumber=(pimsReport as IPagingReport).GetCurrentPage();
				table.Anchor=aTocItem;

				TableRow r=table.AddRow();
				r.AsHead=true;
				r.AddHeads(heads, aligns, true);

				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					DataRow row1=null;
					int fromNodeID;
					int streamID;
					int nodeFromID;
					int nodeToID;
					int nodeID;
					int modeID;
					int streamOutID=6, nodeFromOutID=7, streamInID=8, nodeToInID=9;
					bool isNodeDummy=false;
					for (int i=0; i<nodeIDs.Length; i++) {
						fromNodeID=nodeIDs[i];
						isNodeDummy=false;
						if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
							nodeID=fromNodeID;
						} else if (solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
							isNodeDummy=true;
							nodeID=0;
						} else {
							nodeID=globalModelID;
						}

						int reportOrder;
						ArrayList orderedRows=new ArrayList(100);
						ArrayList orderedIDs=new ArrayList(100);
						ArrayList orderedDJ_RowTable=new ArrayList();
						if (fromNodeID!=globalModelID) {
							streamDS.DoNodeFiltering(null, fromNodeID, null);
							rows=dt.Select("NodeFrom="+fromNodeID);
							for (int j=0; j<rows.Length; j++) {
								row1=rows[j];
								if (!row1.IsNull(streamOutID) && !row1.IsNull(nodeFromOutID)) {
									int fromStreamID=(int)row1[streamOutID];
									nodeToID=(int)row1[nodeFromOutID];
									modeID=(int)row1[nodeToInID];
									if (!streamDS.IsDummyStream(fromStreamID) && !solutionInfo.IsNodeDummy(solutionID, nodeToID) && !solutionInfo.IsModeDummy(solutionID, caseID, modeID)) {
										reportOrder=streamDS.GetReportOrder(fromStreamID);
										orderedIDs.Add(reportOrder);
										orderedRows.Add(row1);
									} else {
										orderedDJ_RowTable.Add(row1);
									}
								}
							}
							DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
							int[] orderedIntIDs=new int[orderedIDs.Count];
							orderedRows.CopyTo(orderTransferRows);
							orderedIDs.CopyTo(orderedIntIDs);
							Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);


							// The map stores the first sorted row of each identity directly,
							// whatever its period. The lookups below use the first period's ID.
							MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=DataRow
							StreamIdentity streamID_node_MarketID;
							ArrayList streamIdentityList=new ArrayList(100);
							ArrayList streamIdentityDJList=new ArrayList();
							int periodID=periodIDs[0];
							foreach (DataRow dataRow in orderTransferRows) {
								if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
									&& !dataRow.IsNull(9)) {
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
									MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
									streamNodeID_marketID.SetValue(0, streamID);
									streamNodeID_marketID.SetValue(1, nodeToID);
									streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										seletedStreamIDs.Add(streamNodeID_marketID, dataRow);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										if (!isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
										} else if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(nodeToID, nodeFromID);
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityList.Add(streamID_node_MarketID);
									}
								}
							}
							foreach (DataRow dataRow in orderedDJ_RowTable) {
                                if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
                                    && !dataRow.IsNull(9)) {
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
                                    MultipleIntegerKey streamNodeID_marketID = new MultipleIntegerKey(3);
                                    streamNodeID_marketID.SetValue(0, streamID);
                                    streamNodeID_marketID.SetValue(1, nodeToID);
                                    streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										seletedStreamIDs.Add(streamNodeID_marketID, dataRow);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										if (!streamDS.IsDummyStream(streamID) && !isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(streamID);
										} else if (isNodeDummy) {
											if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
												streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
												streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(nodeToID, nodeFromID);
											} else {
												streamID_node_MarketID.Name="";
												streamID_node_MarketID.Description=GetResourceString("Total");
											}
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityDJList.Add(streamID_node_MarketID);
									}
								}
							}
							// The totals and vwbasis are declared per from-node, so each node's
							// total row starts from zero.
							string defaultUOMInReport="";
							double totalActivityCol=0;
							double vwbasis=0;
							double vtw=1;
							double totalMoney=0;
							double totalWeight=0;
							double totalWeightCol=0;
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
								r.Bold=true;
								TableCell node1Cell=r.AddCell();
									node1Cell.Span=heads.Length;
									node1Cell.Align=CellAlignment.AlignLeft;
									if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
										node1Cell.Text=GetResourceString("From: ")+solutionInfo.GetModelName(solutionID, fromNodeID);
									} else if (!solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
										node1Cell.Text=GetResourceString("From: ")+solutionInfo.GetDepotDescription(solutionID, fromNodeID);
									}
							}
							for (int j=0; j<streamIdentityList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
								// VTW is looked up for the first period and the from-node, once
								// per identity.
								vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									DataRow dataRow=(DataRow)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string destinationText;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											destinationText="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											destinationText=destinationText+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell.Text=destinationText;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string uom=uomInfo.GetUOM(nodeID, streamID_node_MarketID.ID, streamID_node_MarketID.VWBasisID);
										node1Cell.Text=uom;
										string uomForTotalColumn;
										if (streamID_node_MarketID.VWBasisID==1)
											uomForTotalColumn=volUnit;
										else
											uomForTotalColumn=weightUnit;
										// Same total-unit rule as the across table: the first
										// non-gas line in the VOL or WGT unit for its basis fixes
										// the unit.
										if (defaultUOMInReport=="" && !streamDS.IsStreamGas(nodeID,streamID_node_MarketID.ID) && uom.Equals(uomForTotalColumn))
											defaultUOMInReport=uom;
										bool includedInTotal=true;
										if (defaultUOMInReport!=uom || streamDS.IsStreamGas(nodeID,streamID_node_MarketID.ID)) {
											node1Cell.FlagText="*";
											table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
											includedInTotal=false;
										}

										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										// totalActivityCol holds this line's activity, or 0 when
										// it is null, and feeds the products and zero-line
										// removal.
										totalActivityCol=0;
										if (!dataRow.IsNull(10)) {
											double result=(double)dataRow[10];
											totalActivityCol=result;
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
											// Only the activity total respects includedInTotal;
											// the cost product and the last column add every
											// regular line.
											if (includedInTotal) {
												totalMoney=totalMoney+result;
											}
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(13)) {
											double result=(double)dataRow[13];
											// Bounds are shown only strictly between
											// -PimsDataSource.SCI and SCI.
											if (result>-PimsDataSource.SCI && result< PimsDataSource.SCI)
												node1Cell.Text=(result*1000d).ToString("N", numberFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(14)) {
											double result=(double)dataRow[14];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Text=(result*1000d).ToString("N", numberFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(12)) {
											double result=(double)dataRow[12];
											// vwbasis keeps the Cost column (12) for the product
											// two cells on; when Cost is null the product is
											// skipped.
											vwbasis=result;
											node1Cell.Text=result.ToString("F", numFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(10) && !dataRow.IsNull(12)) {//transfer activity, uom type
											// Activity times cost: for activity 3 and cost 2.5 the
											// cell is formatted from 7500.
											double result=(double)(totalActivityCol*vwbasis);
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
											totalWeight=totalWeight+(double)(totalActivityCol*vwbasis);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(15)) {
											double result=(double)dataRow[15];
											node1Cell.Text=result.ToString("F", numFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										// The last column is written when NodeFrom (column 5) is
										// set. It shows activity times the first period's VTW for
										// basis 1, and the activity as is for any other basis.
										if (!dataRow.IsNull(5)) {
											double result;
											if (streamID_node_MarketID.VWBasisID==1)
												result=totalActivityCol*vtw;
											else
												result=totalActivityCol;
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
											totalWeightCol=totalWeightCol+result;
										}

										// Zero-line removal drops a line whose activity is 0 or
										// null.
										if (zeroPSSectionOn==1 && totalActivityCol==0) {
											table.RemoveRow(table.Count-1);
										}
								}
								// After the last regular line comes a Total row: activity total in
								// cell 4, cost product total in cell 8, and last-column total in
								// cell 10.
								if (j==streamIdentityList.Count-1) {
									r=table.AddRow(); //line
									r.Bold=true;
									TableCell node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignLeft;
									node1Cell.Bold=true;
									node1Cell.Text=GetResourceString("Total");
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignRight;
									node1Cell.Text=(totalMoney*1000d).ToString("N", numberFormat);
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignRight;
									node1Cell.Text=(totalWeight*1000d).ToString("N", numberFormat);
									node1Cell=r.AddCell();
									node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignRight;
									node1Cell.Text=(totalWeightCol*1000d).ToString("N", numberFormat);
									// A total row with zero activity and zero last column is
									// removed when removal is on; otherwise a spanning separator
									// follows. The totals reset either way.
									if (zeroPSSectionOn==1 && totalMoney==0 && totalWeightCol==0) {
										table.RemoveRow(table.Count-1);
									} else {
										r=table.AddRow(); //line
										node1Cell=r.AddCell();
										node1Cell.Span=heads.Length;
									}
									totalMoney=0;
									totalWeight=0;
									totalWeightCol=0;
								}
							}
							// Dummy lines use the same cells but get no total row of their own.
							for (int j=0; j<streamIdentityDJList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityDJList[j];
								vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									DataRow dataRow=(DataRow)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										string destinationText;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											destinationText=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											destinationText="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											destinationText=destinationText+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell.Text=destinationText;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										destinationText=uomInfo.GetUOM(nodeID, streamID_node_MarketID.ID, streamID_node_MarketID.VWBasisID);
										node1Cell.Text=destinationText;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										totalActivityCol=0;
										if (!dataRow.IsNull(10)) {
											double result=(double)dataRow[10];
											totalActivityCol=result;
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(13)) {
											double result=(double)dataRow[13];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Text=(result*1000d).ToString("N", numberFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(14)) {
											double result=(double)dataRow[14];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Text=(result*1000d).ToString("N", numberFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(12)) {
											double result=(double)dataRow[12];
											vwbasis=result;
											node1Cell.Text=result.ToString("F", numFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(10) && !dataRow.IsNull(12)) {//transfer activity, uom type
											double result=(double)(totalActivityCol*vwbasis);
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
											totalWeight=totalWeight+(double)(totalActivityCol*vwbasis);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(15)) {
											double result=(double)dataRow[15];
											node1Cell.Text=result.ToString("F", numFormat);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(5)) {
											double result;
											if (streamID_node_MarketID.VWBasisID==1)
												result=totalActivityCol*vtw;
											else
												result=totalActivityCol;
											node1Cell.Text=(result*1000d).ToString("N", numberFormat);
											totalWeightCol=totalWeightCol+result;
										}

										if (zeroPSSectionOn==1 && totalActivityCol==0) {
											table.RemoveRow(table.Count-1);
										}
								}
							}
							// A spanning separator closes the dummy lines when there were any.
							if (streamIdentityDJList.Count>0) {
								r=table.AddRow(); //line
								TableCell node1Cell=r.AddCell();
								node1Cell.Span=heads.Length;
							}
						}
					}
					return tables;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Excel counterpart of the down inter-plant table. It writes one line per stream,
		/// destination and mode from each node, with activity, cost, minimum, maximum and marginal
		/// value as four-decimal numbers. Lookups are upper case, and there are no totals.
		/// </summary>
		protected TableDataList GetDownInterPlantTransferSheets(IPimsTableReport pimsReport) {
			lock (this) {
				StringLookupOptionType oldLookupOption=resManager.LookupOption;
				resManager.LookupOption=StringLookupOptionType.UPPERCASE_CONVERTER;

				int [] nodeIDs=solutionInfo.GetNodeIDs(solutionID);
				int globalModelID=solutionInfo.GetGlobalModelID(solutionID);
				int zeroPSSectionOn=solutionInfo.GetIntegerSetting(solutionID, caseID, globalModelID, "ZeroPSSectionOn");

				// The first head appends the solution's unit-rate text in upper case.
				string[] heads=new string[]{GetResourceString("Material Transfers")+" "+solutionInfo.UomRateText.ToUpper(), "",
					" ", GetResourceString("Activity"), GetResourceString("Cost"), GetResourceString("Min"), GetResourceString("Max"),
					GetResourceString("DJ")};
				CellAlignment[] aligns=new CellAlignment[]{ CellAlignment.AlignLeft, CellAlignment.AlignLeft,
					CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight,
					CellAlignment.AlignRight};

				TableDataList tables=new TableDataList();
				TableData table=tables.AddTable();
				TableRow r=table.AddRow();
				r.AsHead=true;
				r.AddHeads(heads, aligns, true);

				r=table.AddRow();
				TableCell tmpCell=PimsReporting.CaseComparison.Util.StdUnderlineCell(r);

				StreamDataSrc streamDS;
				streamDS=(StreamDataSrc)dataSrcRefList[0];
				UnitOfMeasureInfo uomInfo;
				uomInfo=(UnitOfMeasureInfo)dataSrcRefList[1];

				lock (dataSet) {
					DataTable dt=dataSet.Tables["PrTransfer"];
					DataRow[] rows=null;
					DataRow row1=null;
					int fromNodeID;
					int streamID;
					int nodeFromID;
					int nodeToID;
					int nodeID;
					int modeID;
					int streamOutID=6, nodeFromOutID=7, streamInID=8, nodeToInID=9;
					bool isNodeDummy=false;
					// totalActivityCol is reset before each line, so its value never carries over
					// between lines.
					double totalActivityCol=0;
					for (int i=0; i<nodeIDs.Length; i++) {
						fromNodeID=nodeIDs[i];
						isNodeDummy=false;
						if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
							nodeID=fromNodeID;
						} else if (solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
							isNodeDummy=true;
							nodeID=0;
						} else {
							nodeID=globalModelID;
						}

						int reportOrder;
						ArrayList orderedRows=new ArrayList(100);
						ArrayList orderedIDs=new ArrayList(100);
						ArrayList orderedDJ_RowTable=new ArrayList();
						if (fromNodeID!=globalModelID) {
							streamDS.DoNodeFiltering(null, fromNodeID, null);
							rows=dt.Select("NodeFrom="+fromNodeID);
							for (int j=0; j<rows.Length; j++) {
								row1=rows[j];
								if (!row1.IsNull(streamOutID) && !row1.IsNull(nodeFromOutID)) {
									int fromStreamID=(int)row1[streamOutID];
									nodeToID=(int)row1[nodeFromOutID];
									modeID=(int)row1[nodeToInID];
									if (!streamDS.IsDummyStream(fromStreamID) && !solutionInfo.IsNodeDummy(solutionID, nodeToID) && !solutionInfo.IsModeDummy(solutionID, caseID, modeID)) {
										reportOrder=streamDS.GetReportOrder(fromStreamID);
										orderedIDs.Add(reportOrder);
										orderedRows.Add(row1);
									} else {
										orderedDJ_RowTable.Add(row1);
									}
								}
							}
							DataRow[] orderTransferRows=new DataRow[orderedRows.Count];
							int[] orderedIntIDs=new int[orderedIDs.Count];
							orderedRows.CopyTo(orderTransferRows);
							orderedIDs.CopyTo(orderedIntIDs);
							Array.Sort<int, DataRow>(orderedIntIDs, orderTransferRows);


							MultiIntHashtable seletedStreamIDs=new MultiIntHashtable(3); //key={streamID, nodeID, marketID}, value=DataRow
							StreamIdentity streamID_node_MarketID;
							ArrayList streamIdentityList=new ArrayList(100);
							ArrayList streamIdentityDJList=new ArrayList();
							// Only the first sorted row of each identity is stored, and
							// period-dependent lookups use the first period.
							int periodID=periodIDs[0];
							foreach (DataRow dataRow in orderTransferRows) {
								if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
									&& !dataRow.IsNull(9)) {
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
									MultipleIntegerKey streamNodeID_marketID=new MultipleIntegerKey(3);
									streamNodeID_marketID.SetValue(0, streamID);
									streamNodeID_marketID.SetValue(1, nodeToID);
									streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										seletedStreamIDs.Add(streamNodeID_marketID, dataRow);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										if (!isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
										} else if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(nodeToID, nodeFromID);
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityList.Add(streamID_node_MarketID);
									}
								}
							}
							foreach (DataRow dataRow in orderedDJ_RowTable) {
                                if (!dataRow.IsNull(2) && !dataRow.IsNull(streamOutID) && !dataRow.IsNull(nodeFromOutID) && !dataRow.IsNull(streamInID)
                                    && !dataRow.IsNull(9)) {
									streamID=(int)dataRow[streamOutID];
									modeID=(int)dataRow[9];
									nodeFromID=(int)dataRow[streamInID];
									nodeToID=(int)dataRow[nodeFromOutID];
                                    MultipleIntegerKey streamNodeID_marketID = new MultipleIntegerKey(3);
                                    streamNodeID_marketID.SetValue(0, streamID);
                                    streamNodeID_marketID.SetValue(1, nodeToID);
                                    streamNodeID_marketID.SetValue(2, modeID);
									if (!seletedStreamIDs.ContainsKey(streamNodeID_marketID)) {
										seletedStreamIDs.Add(streamNodeID_marketID, dataRow);
										streamID_node_MarketID=new StreamIdentity();
										streamID_node_MarketID.ID=streamID;
										streamID_node_MarketID.MarketID=modeID;
										streamID_node_MarketID.NodeID=nodeToID;
										if (!streamDS.IsDummyStream(streamID) && !isNodeDummy) {
											streamID_node_MarketID.Name=streamDS.GetStreamName(streamID);
											streamID_node_MarketID.Description=streamDS.GetStreamDescription(streamID);
										} else if (isNodeDummy) {
											if (!streamDS.IsDummyStream(nodeToID, nodeFromID)) {
												streamID_node_MarketID.Name=streamDS.GetStreamName(nodeToID, nodeFromID);
												streamID_node_MarketID.Description=streamID_node_MarketID.Description+" "+streamDS.GetStreamDescription(nodeToID, nodeFromID);
											} else {
												streamID_node_MarketID.Name="";
												streamID_node_MarketID.Description=GetResourceString("Total");
											}
										} else {
											streamID_node_MarketID.Name="";
											streamID_node_MarketID.Description=GetResourceString("Total");
										}
										if (!dataRow.IsNull(11))
											streamID_node_MarketID.VWBasisID=(short)dataRow[11];
										streamIdentityDJList.Add(streamID_node_MarketID);
									}
								}
							}
							double vtw=1;
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
								r.Bold=true;
								TableCell node1Cell=r.AddCell();
									node1Cell.Align=CellAlignment.AlignLeft;
									if (solutionInfo.IsModelID(solutionID, fromNodeID)) {
										// The heading is a single cell joining the upper-cased
										// label and the source node's name; a dummy node gets no
										// text.
										node1Cell.Text=(GetResourceString("Transferred From:")).ToUpper()+" "+solutionInfo.GetModelName(solutionID, fromNodeID);
									} else if (!solutionInfo.IsNodeDummy(solutionID, fromNodeID)) {
										node1Cell.Text=(GetResourceString("Transferred From:")).ToUpper()+" "+solutionInfo.GetDepotDescription(solutionID, fromNodeID);
									}
							}
							for (int j=0; j<streamIdentityList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityList[j];
								vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									DataRow dataRow=(DataRow)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											node1Cell.Text="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											node1Cell.Text=node1Cell.Text+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										totalActivityCol=0;
										// Activity sets both the cell value and the zero-line
										// check; a null activity leaves the cell empty and the
										// line removable.
										if (!dataRow.IsNull(10)) {
											double result=(double)dataRow[10];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
											totalActivityCol=result;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(12)) {
											double result=(double)dataRow[12];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(13)) {
											double result=(double)dataRow[13];
											// A bound outside (-SCI, SCI) leaves the value unset,
											// but the cell still gets the decimal setting.
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(14)) {
											double result=(double)dataRow[14];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(15)) {
											double result=(double)dataRow[15];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										if (zeroPSSectionOn==1 && totalActivityCol==0) {
											table.RemoveRow(table.Count-1);
										}
									}
								}
							// An empty row separates regular lines from dummy lines, as in the
							// across sheet.
							if (streamIdentityList.Count>0) {
								r=table.AddRow();
							}
							for (int j=0; j<streamIdentityDJList.Count; j++) {
								streamID_node_MarketID=(StreamIdentity)streamIdentityDJList[j];
								vtw=uomInfo.GetVTW(fromNodeID, periodID, streamID_node_MarketID.ID);
								MultipleIntegerKey streamID_node_Market=new MultipleIntegerKey(3);
								streamID_node_Market.SetValue(0, streamID_node_MarketID.ID);
								streamID_node_Market.SetValue(1, streamID_node_MarketID.NodeID);
								streamID_node_Market.SetValue(2, streamID_node_MarketID.MarketID);
								if (seletedStreamIDs.ContainsKey(streamID_node_Market)) {
									DataRow dataRow=(DataRow)seletedStreamIDs[streamID_node_Market];
									r=table.AddRow();

									TableCell node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Name;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										node1Cell.Text=streamID_node_MarketID.Description;
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignLeft;
										node1Cell.Bold=true;
										if (solutionInfo.IsModelID(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetModelName(solutionID, streamID_node_MarketID.NodeID);
										} else if(!solutionInfo.IsNodeDummy(solutionID, streamID_node_MarketID.NodeID)) {
											node1Cell.Text=GetResourceString("to")+" "+solutionInfo.GetDepotDescription(solutionID, streamID_node_MarketID.NodeID);
										} else {
											node1Cell.Text="";
										}
										if (!solutionInfo.IsModeDummy(solutionID, caseID, streamID_node_MarketID.MarketID)) {
											node1Cell.Text=node1Cell.Text+" "+GetResourceString("by")+" "+solutionInfo.GetModeDescription(solutionID, caseID, streamID_node_MarketID.MarketID);
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										totalActivityCol=0;
										if (!dataRow.IsNull(10)) {
											double result=(double)dataRow[10];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
											totalActivityCol=result;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(12)) {
											double result=(double)dataRow[12];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(13)) {
											double result=(double)dataRow[13];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(14)) {
											double result=(double)dataRow[14];
											if (result>-PimsDataSource.SCI && result<PimsDataSource.SCI)
												node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										node1Cell=r.AddCell();
										node1Cell.Align=CellAlignment.AlignRight;
										if (!dataRow.IsNull(15)) {
											double result=(double)dataRow[15];
											node1Cell.Value=result;
											node1Cell.DecimalPoint=4;
										}
										if (zeroPSSectionOn==1 && totalActivityCol==0) {
											table.RemoveRow(table.Count-1);
										}
									}
								}
							if (streamIdentityDJList.Count>0) {
								r=table.AddRow();
							}
						}
					}
					// The trailing empty row is removed, as in the across sheet; the head row
					// keeps the index valid.
					TableRow lastRow=(TableRow)table.Rows[table.Rows.Count - 1];
					if (lastRow != null && lastRow.Cells.Count==0) 
						table.RemoveRow(table.Rows.Count - 1);
					resManager.LookupOption=oldLookupOption;
					return tables;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Replaces the map with net transfer activity per period and stream for one model: rows
		/// into the model subtract, rows out of it add. Keys are (PeriodID, stream), where the
		/// stream is ToStreamID for incoming rows and FromStreamID for outgoing rows. For period 2
		/// and stream 9, with 4 in and 10 out, the value is 6. It always returns true.
		/// </summary>
		internal bool GetTransferDispositionValues (int modelID, ref MultiIntHashtable periodModelTransferValMap) {
			lock (this) {
				lock (dataSet) {
					// Both selections are taken before the map is replaced, under the data set
					// lock.
					DataRow [] transferToRows=dataSet.Tables["PrTransfer"].Select("NodeTo="+modelID);
					DataRow [] transferFromRows=dataSet.Tables["PrTransfer"].Select("NodeFrom="+modelID);
					periodModelTransferValMap=new MultiIntHashtable(2);
					MultipleIntegerKey periodModelID;
					DoubleValue periodModelTransferVal;
					foreach (DataRow transferRow in transferToRows) {
						// Rows with no PeriodID or no stream are skipped and create no entry.
						if (!transferRow.IsNull(2) && !transferRow.IsNull(8)) {
							int periodID=(int)transferRow[2];
							int streamID=(int)transferRow[8];
							int vwbasisID;
							if (!transferRow.IsNull(11))
								vwbasisID=(short)transferRow[11];
							else
								vwbasisID=1;
							periodModelID=new MultipleIntegerKey(2);
							periodModelID.SetValue(0, periodID);
							periodModelID.SetValue(1, streamID);
							// The first row for a key creates its entry and sets the basis, which
							// defaults to 1 when column 11 is null; later rows do not change the
							// basis.
							if (!periodModelTransferValMap.ContainsKey(periodModelID)) {
								periodModelTransferVal=new DoubleValue();
								periodModelTransferVal.Val=0;
								periodModelTransferVal.VWBasisID=vwbasisID;
								periodModelTransferValMap.Add(periodModelID, periodModelTransferVal);
							} else
								periodModelTransferVal=(DoubleValue)periodModelTransferValMap[periodModelID];
							// A null activity marks the entry bad. Once an entry is bad, no later
							// row changes its value.
							if (!transferRow.IsNull(10) && !periodModelTransferVal.BadValue) {
								periodModelTransferVal.Val=periodModelTransferVal.Val-(double)transferRow[10];
							} else {
								periodModelTransferVal.BadValue=true;
							}
						}
					}
					foreach (DataRow transferRow in transferFromRows) {
						if (!transferRow.IsNull(2) && !transferRow.IsNull(6)) {
							int periodID=(int)transferRow[2];
							int streamID=(int)transferRow[6];
							int vwbasisID;
							if (!transferRow.IsNull(11))
								vwbasisID=(short)transferRow[11];
							else
								vwbasisID=1;
							periodModelID=new MultipleIntegerKey(2);
							periodModelID.SetValue(0, periodID);
							periodModelID.SetValue(1, streamID);
							if (!periodModelTransferValMap.ContainsKey(periodModelID)) {
								periodModelTransferVal=new DoubleValue();
								periodModelTransferVal.Val=0;
								periodModelTransferVal.VWBasisID=vwbasisID;
								periodModelTransferValMap.Add(periodModelID, periodModelTransferVal);
							} else
								periodModelTransferVal=(DoubleValue)periodModelTransferValMap[periodModelID];
							if (!transferRow.IsNull(10) && !periodModelTransferVal.BadValue) {
								periodModelTransferVal.Val=periodModelTransferVal.Val+(double)transferRow[10];
							} else {
								periodModelTransferVal.BadValue=true;
							}
						}
					}
					return true;
				}//lock (dataSet)
			}//lock(this)
		}


		/// <summary>
		/// Like GetTransferDispositionValues, but for one direction, and every row adds.
		/// transferOut selects rows leaving nodeID, keyed on FromStreamID; otherwise rows entering
		/// it are used, keyed on ToStreamID. The map is replaced before reading, so it is empty
		/// when no row matches. It always returns true.
		/// </summary>
		internal bool GetTransferValues (int nodeID, bool transferOut, ref MultiIntHashtable periodModelTransferValMap) {
			lock (this) {
				periodModelTransferValMap=new MultiIntHashtable(2);
				lock (dataSet) {
					if (!transferOut) {
						DataRow [] transferToRows=dataSet.Tables["PrTransfer"].Select("NodeTo="+nodeID);
						MultipleIntegerKey periodModelID;
						DoubleValue periodModelTransferVal;
						foreach (DataRow transferRow in transferToRows) {
							if (!transferRow.IsNull(2) && !transferRow.IsNull(8)) {
								int periodID=(int)transferRow[2];
								int streamID=(int)transferRow[8];
								int vwbasisID;
								if (!transferRow.IsNull(11))
									vwbasisID=(short)transferRow[11];
								else
									vwbasisID=1;
								periodModelID=new MultipleIntegerKey(2);
								periodModelID.SetValue(0, periodID);
								periodModelID.SetValue(1, streamID);
								if (!periodModelTransferValMap.ContainsKey(periodModelID)) {
									periodModelTransferVal=new DoubleValue();
									periodModelTransferVal.Val=0;
									periodModelTransferVal.VWBasisID=vwbasisID;
									periodModelTransferValMap.Add(periodModelID, periodModelTransferVal);
								} else
									periodModelTransferVal=(DoubleValue)periodModelTransferValMap[periodModelID];
								// Activity adds into the entry until a null activity marks it bad;
								// after that its value stays frozen.
								if (!transferRow.IsNull(10) && !periodModelTransferVal.BadValue) {
									periodModelTransferVal.Val=periodModelTransferVal.Val+(double)transferRow[10];
								} else {
									periodModelTransferVal.BadValue=true;
								}
							}
						}
					} else {
						DataRow [] transferFromRows=dataSet.Tables["PrTransfer"].Select("NodeFrom="+nodeID);
						MultipleIntegerKey periodModelID;
						DoubleValue periodModelTransferVal;
						foreach (DataRow transferRow in transferFromRows) {
							if (!transferRow.IsNull(2) && !transferRow.IsNull(6)) {
								int periodID=(int)transferRow[2];
								int streamID=(int)transferRow[6];
								int vwbasisID;
								if (!transferRow.IsNull(11))
									vwbasisID=(short)transferRow[11];
								else
									vwbasisID=1;
								periodModelID=new MultipleIntegerKey(2);
								periodModelID.SetValue(0, periodID);
								periodModelID.SetValue(1, streamID);
								if (!periodModelTransferValMap.ContainsKey(periodModelID)) {
									periodModelTransferVal=new DoubleValue();
									periodModelTransferVal.Val=0;
									periodModelTransferVal.VWBasisID=vwbasisID;
									periodModelTransferValMap.Add(periodModelID, periodModelTransferVal);
								} else
									periodModelTransferVal=(DoubleValue)periodModelTransferValMap[periodModelID];
								if (!transferRow.IsNull(10) && !periodModelTransferVal.BadValue) {
									periodModelTransferVal.Val=periodModelTransferVal.Val+(double)transferRow[10];
								} else {
									periodModelTransferVal.BadValue=true;
								}
							}
						}
					}
					return true;
				}//lock (dataSet)
			}//lock(this)
		}

		/// <summary>
		/// Returns the live reference array, so writes through it skip the index check and lock of
		/// SetDataSourceRef.
		/// </summary>
		public IPimsDataSource[] DataSrcRefList {
			get { return dataSrcRefList;}
		}
	}
}
