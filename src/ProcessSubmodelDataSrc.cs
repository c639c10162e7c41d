using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Collections.Generic;
/**
	<summary>ProcessSubmodelDataSrc defines the data sources and relational linkage of the tables. This class is required by
	the Pims reporting engine.
	It provides a list of query name/types and the SQL query strings for these names. It
	also provides the stream disposition and utility disposition table data by using data
	being read in from DataSet object.
	</summary>
*/
namespace PimsReporting
{
	public class ProcessSubmodelDataSrc : PimsTableReportDataSrc	
	{
		//List of prime keys
		//PrUnit : Solution ID/Case ID/Model ID/Unit ID
		//PrGroupUnit : Solution ID/Case ID/Model ID/Group Unit ID
		//PrGroupUnitMember : Solution ID /Case ID/ Model ID/ Unit ID
		//PrUnitOperationMaterial: Solution ID /Case ID/ Model ID/ Period ID/ Stream ID/  Unit ID
		//PrGroupUnitMaterial: Solution ID /Case ID/ Model ID/ Period ID/ Stream ID/  Group Unit ID
		//PrUnitQuality : Solution ID/Case ID/Model ID/Unit ID/Quality ID
		//PrUnitOperationUtility : Solution ID/Case ID/Model ID/Period ID/Utility ID/Unit ID
		//PrGroupUnitUtility : Solution ID/Case ID/Model ID/Period ID/Utility ID/Group Unit ID
		//PrUnitOperationCapacity : Solution ID/Case ID/Model ID/Period ID/Capacity ID/ Unit ID
		//PrGroupUnitCapacity : Solution ID/Case ID/Model ID/Period ID/Capacity ID/ Group Unit ID
		//PrUnitProcessLimit : Solution ID/Case ID/Model ID/Period ID/Process Capacity ID/Unit ID
		//PrPRow : Solution ID/Case ID/Period ID/Model ID/Unit ID/PRow ID 

		protected int[] periodIDs;
		/// <summary>
		/// The array object is a PimsDataSource[], so storing a reference whose runtime type is not
		/// a PimsDataSource throws ArrayTypeMismatchException even though the field is typed
		/// IPimsDataSource. Slots start out null. DoQuery, GetUnitMaterials and both summary
		/// builders throw with the slot's class name in the message when a slot they need is still
		/// empty. The report code casts each slot to the concrete type listed here, so a wrong type
		/// in a slot fails with InvalidCastException when a report is built.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[5]; //0 : StreamQualityDataSrc; 1: UtilityPurchaseSaleDataSrc;	2: UnitOfMeasureInfo; 3 : StreamDataSrc; 4 : MaterialBalanceDataSrc

		/// <summary>
		/// Copies the case's period IDs once, in period-index order, so periodIDs[j] lines up with
		/// the index j passed to PeriodDescription, PeriodDays and PeriodTag in every report. A
		/// case with zero periods gives an empty array, and every per-period loop in this class
		/// then does nothing.
		/// </summary>
		public ProcessSubmodelDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) : base(solutionInfos, solutionID, caseID)
		{
			// just check the periods
			int pNum = solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[pNum];
			for(int periodInd = 0; periodInd < pNum; ++periodInd)
			{
				periodIDs[periodInd] = solutionInfo.PeriodID(solutionID, caseID, periodInd);
			}			
		}

		//query string to query in database.
		protected override string GetQueryString(string queryName)
		{
			// Each branch builds one fixed SELECT whose column positions are read by index
			// throughout this class (for example aRow[3], aRow[7], aRow[9]), so adding, removing
			// or reordering a selected column shifts every positional read for that query. Every
			// statement carries two ? placeholders, solution ID first and case ID second, so the
			// binder must supply values in that order.
			StringBuilder sqlSB = new StringBuilder(1500);

			// Positions: 0 SolutionID, 1 CaseID, 2 ModelID, 3 UnitID, 4 Tag, 5 Description, 6
			// ReportOrder, 7 ReportFlag, 8 MarginalFlag, 9 SpecialUnitFlag, 10 CrudeUnitFlag.
			// ReportFlag 0 hides a unit, MarginalFlag > 0 adds the PI Value column, and
			// SpecialUnitFlag 1 changes which text becomes the unit's tag.
			if(queryName == "PrUnit")
			{
				sqlSB.Append("SELECT PrUnit.SolutionID, PrUnit.CaseID, PrUnit.ModelID, PrUnit.UnitID,");
				sqlSB.Append(" PrUnit.Tag, PrUnit.Description, PrUnit.ReportOrder, PrUnit.ReportFlag,");
				sqlSB.Append(" PrUnit.MarginalFlag, PrUnit.SpecialUnitFlag, PrUnit.CrudeUnitFlag");
				sqlSB.Append(" FROM PrUnit");
				sqlSB.Append(" WHERE PrUnit.SolutionID=? AND PrUnit.CaseID=?");
				sqlSB.Append(" ORDER BY PrUnit.ReportOrder");	
			}
			else if(queryName == "PrGroupUnitMember")
			{
				// Inner join of groups to their members on solution, case, model and group ID,
				// giving one row per member: 3 GroupUnitID, 4 GroupNumber, 5 ReportTag, 6
				// Description, 7 member UnitID. A group with no member rows produces no row here,
				// so it never reaches the reports.
				sqlSB.Append("SELECT PrGroupUnit.SolutionID, PrGroupUnit.CaseID, PrGroupUnit.ModelID,");
				sqlSB.Append(" PrGroupUnit.GroupUnitID, PrGroupUnit.GroupNumber, PrGroupUnit.ReportTag,");
				sqlSB.Append(" PrGroupUnit.Description, PrGroupUnitMember.UnitID FROM PrGroupUnit, PrGroupUnitMember");
				sqlSB.Append(" WHERE PrGroupUnit.SolutionID = PrGroupUnitMember.SolutionID AND");
				sqlSB.Append(" PrGroupUnit.CaseID = PrGroupUnitMember.CaseID AND");
				sqlSB.Append(" PrGroupUnit.ModelID = PrGroupUnitMember.ModelID AND");
				sqlSB.Append(" PrGroupUnitMember.GroupUnitID = PrGroupUnit.GroupUnitID AND");
				sqlSB.Append(" PrGroupUnit.SolutionID=? AND PrGroupUnit.CaseID=?");
				sqlSB.Append(" ORDER BY PrGroupUnit.GroupNumber");
			}
			else if(queryName == "PrUnitOperationMaterial")
			{
				// Positions: 3 PeriodID, 4 StreamID, 5 stream ReportTag, 6 stream Description, 7
				// ReportOrder, 8 Activity, 9 FeedFlag, 10 UnitID, 11 MarginalValue, 12 stream Tag,
				// 13 VWBasisConverted, 14 unit Tag, 15 SpecialUnitFlag. PrStream is matched
				// through NodeID = ModelID. The inner joins to PrMaterialBalance and PrUnit drop
				// any operation row that has no balance row for its period and stream, or no unit
				// row.
				sqlSB.Append("SELECT PrUnitOperationMaterial.SolutionID, PrUnitOperationMaterial.CaseID,");
				sqlSB.Append(" PrUnitOperationMaterial.ModelID, PrUnitOperationMaterial.PeriodID, PrStream.StreamID,");
				sqlSB.Append(" PrStream.ReportTag, PrStream.Description, PrUnitOperationMaterial.ReportOrder, PrUnitOperationMaterial.Activity,");
				sqlSB.Append(" PrUnitOperationMaterial.FeedFlag, PrUnitOperationMaterial.UnitID, PrMaterialBalance.MarginalValue, PrStream.Tag, PrMaterialBalance.VWBasisConverted,");
				sqlSB.Append(" PrUnit.Tag, PrUnit.SpecialUnitFlag");
				sqlSB.Append(" FROM PrUnitOperationMaterial, PrStream, PrMaterialBalance, PrUnit WHERE");
				sqlSB.Append(" PrStream.SolutionID = PrUnitOperationMaterial.SolutionID AND");
				sqlSB.Append(" PrStream.CaseID=PrUnitOperationMaterial.CaseID AND PrStream.NodeID=PrUnitOperationMaterial.ModelID");
				sqlSB.Append(" AND PrStream.StreamID=PrUnitOperationMaterial.StreamID AND");
				sqlSB.Append(" PrMaterialBalance.SolutionID=PrUnitOperationMaterial.SolutionID AND");
				sqlSB.Append(" PrMaterialBalance.CaseID=PrUnitOperationMaterial.CaseID AND");
				sqlSB.Append(" PrMaterialBalance.ModelID=PrUnitOperationMaterial.ModelID AND");
				sqlSB.Append(" PrMaterialBalance.PeriodID=PrUnitOperationMaterial.PeriodID AND");
				sqlSB.Append(" PrMaterialBalance.StreamID=PrUnitOperationMaterial.StreamID AND");
				sqlSB.Append(" PrUnitOperationMaterial.SolutionID=PrUnit.SolutionID AND");
				sqlSB.Append(" PrUnitOperationMaterial.CaseID=PrUnit.CaseID AND");
				sqlSB.Append(" PrUnitOperationMaterial.ModelID=PrUnit.ModelID AND");
				sqlSB.Append(" PrUnitOperationMaterial.UnitID=PrUnit.UnitID AND");
				sqlSB.Append(" PrUnitOperationMaterial.SolutionID=? AND PrUnitOperationMaterial.CaseID=?");
				sqlSB.Append(" ORDER BY PrUnitOperationMaterial.UnitID, PrUnitOperationMaterial.ReportOrder");
			}
			else if(queryName == "PrGroupUnitMaterial")
			{
				// Keeps the same positions 0 to 13 as the unit material query, so the
				// UnitGroupInfo readers work on rows from either one. Column 10 is GroupUnitID
				// here, which matches the unitGroupMap keys. There are no unit Tag or
				// SpecialUnitFlag columns, so rows from this query must not be read at positions
				// 14 or 15.
				sqlSB.Append("SELECT PrGroupUnitMaterial.SolutionID, PrGroupUnitMaterial.CaseID,");
				sqlSB.Append(" PrGroupUnitMaterial.ModelID, PrGroupUnitMaterial.PeriodID, PrStream.StreamID,");
				sqlSB.Append(" PrStream.ReportTag, PrStream.Description, PrGroupUnitMaterial.ReportOrder,");
				sqlSB.Append(" PrGroupUnitMaterial.Activity, PrGroupUnitMaterial.FeedFlag, PrGroupUnitMaterial.GroupUnitID,");
				sqlSB.Append(" PrMaterialBalance.MarginalValue, PrStream.Tag, PrMaterialBalance.VWBasisConverted FROM PrGroupUnitMaterial, PrStream, PrMaterialBalance");
				sqlSB.Append(" WHERE PrStream.SolutionID = PrGroupUnitMaterial.SolutionID AND");
				sqlSB.Append(" PrStream.CaseID=PrGroupUnitMaterial.CaseID AND PrStream.NodeID=PrGroupUnitMaterial.ModelID");
				sqlSB.Append(" AND PrStream.StreamID=PrGroupUnitMaterial.StreamID AND");
				sqlSB.Append(" PrMaterialBalance.SolutionID = PrGroupUnitMaterial.SolutionID AND");
				sqlSB.Append(" PrMaterialBalance.CaseID = PrGroupUnitMaterial.CaseID AND");
				sqlSB.Append(" PrMaterialBalance.ModelID = PrGroupUnitMaterial.ModelID AND");
				sqlSB.Append(" PrMaterialBalance.PeriodID = PrGroupUnitMaterial.PeriodID AND");
				sqlSB.Append(" PrMaterialBalance.StreamID = PrGroupUnitMaterial.StreamID AND");
				sqlSB.Append(" PrGroupUnitMaterial.SolutionID=? AND PrGroupUnitMaterial.CaseID=?");
				sqlSB.Append(" ORDER BY PrGroupUnitMaterial.GroupUnitID, PrGroupUnitMaterial.ReportOrder");
			}
			else if(queryName == "PrUnitQuality")
			{
				// Positions: 3 UnitID, 4 QualityID, 5 QualityFlag, 6 MultiplierValue, 7
				// ReportOrder, 8 PrQuality.ReportTag, 9 VWBasisID. The ORDER BY on QualityID then
				// ReportOrder fixes the left-to-right order of property columns, because
				// GetUnitProperties appends labels in the order it sees them.
				sqlSB.Append("SELECT PrUnitQuality.SolutionID, PrUnitQuality.CaseID, PrUnitQuality.ModelID,");
				sqlSB.Append(" PrUnitQuality.UnitID, PrUnitQuality.QualityID, PrUnitQuality.QualityFlag,");
				sqlSB.Append(" PrUnitQuality.MultiplierValue, PrUnitQuality.ReportOrder, PrQuality.ReportTag,");
				sqlSB.Append(" PrQuality.VWBasisID FROM PrUnitQuality, PrQuality WHERE PrUnitQuality.SolutionID=PrQuality.SolutionID");
				sqlSB.Append(" AND PrUnitQuality.CaseID=PrQuality.CaseID AND PrUnitQuality.ModelID=PrQuality.ModelID");
				sqlSB.Append(" AND PrUnitQuality.QualityID=PrQuality.QualityID");
				sqlSB.Append(" AND PrUnitQuality.SolutionID=? AND PrUnitQuality.CaseID=?");
				sqlSB.Append(" ORDER By PrUnitQuality.QualityID, PrUnitQuality.ReportOrder");
			}
			else if(queryName == "PrUnitOperationUtility")
			{
				// Positions: 3 PeriodID, 4 UtilityID, 5 Tag, 6 Description, 7 ReportOrder, 8
				// Activity, 9 FeedFlag, 10 UnitID. The GetUtility* readers and the disposition
				// code depend on these indexes.
				sqlSB.Append("SELECT PrUnitOperationUtility.SolutionID, PrUnitOperationUtility.CaseID,");
				sqlSB.Append(" PrUnitOperationUtility.ModelID, PrUnitOperationUtility.PeriodID, PrUtility.UtilityID,");
				sqlSB.Append(" PrUtility.Tag, PrUtility.Description, PrUnitOperationUtility.ReportOrder,");
				sqlSB.Append(" PrUnitOperationUtility.Activity, PrUnitOperationUtility.FeedFlag,");
				sqlSB.Append(" PrUnitOperationUtility.UnitID FROM PrUnitOperationUtility, PrUtility");
				sqlSB.Append(" WHERE PrUtility.SolutionID = PrUnitOperationUtility.SolutionID AND");
				sqlSB.Append(" PrUtility.CaseID = PrUnitOperationUtility.CaseID AND");
				sqlSB.Append(" PrUtility.ModelID = PrUnitOperationUtility.ModelID AND");
				sqlSB.Append(" PrUtility.UtilityID = PrUnitOperationUtility.UtilityID AND");
				sqlSB.Append(" PrUnitOperationUtility.SolutionID = ? AND PrUnitOperationUtility.CaseID = ?");
				sqlSB.Append(" ORDER BY PrUnitOperationUtility.UnitID, PrUnitOperationUtility.ReportOrder");
			}
			else if(queryName == "PrGroupUnitUtility")
			{
				// Same positions as the unit utility query, with column 10 holding GroupUnitID so
				// that rows attach to group entries.
				sqlSB.Append("SELECT PrGroupUnitUtility.SolutionID, PrGroupUnitUtility.CaseID,");
				sqlSB.Append(" PrGroupUnitUtility.ModelID, PrGroupUnitUtility.PeriodID, PrUtility.UtilityID,");
				sqlSB.Append(" PrUtility.Tag, PrUtility.Description, PrGroupUnitUtility.ReportOrder,");
				sqlSB.Append(" PrGroupUnitUtility.Activity, PrGroupUnitUtility.FeedFlag, PrGroupUnitUtility.GroupUnitID");
				sqlSB.Append(" FROM PrGroupUnitUtility, PrUtility WHERE PrUtility.SolutionID=PrGroupUnitUtility.SolutionID");
				sqlSB.Append(" AND PrUtility.CaseID=PrGroupUnitUtility.CaseID AND PrUtility.ModelID = PrGroupUnitUtility.ModelID");
				sqlSB.Append(" AND PrUtility.UtilityID = PrGroupUnitUtility.UtilityID AND");
				sqlSB.Append(" PrGroupUnitUtility.SolutionID = ? AND PrGroupUnitUtility.CaseID = ?");
				sqlSB.Append(" ORDER BY PrGroupUnitUtility.GroupUnitID, PrGroupUnitUtility.ReportOrder");
			}
			else if(queryName == "PrUnitOperationCapacity")
			{
				// Positions: 3 PeriodID, 4 CapacityID, 5 Tag, 6 Description, 7 ReportOrder, 8
				// Activity, 9 FeedFlag, 10 UnitID, 11 MinValue, 12 MaxValue. The bounds come from
				// PrCapacityLimit matched on the same period, so an operation row with no limit
				// row for its period is dropped.
				sqlSB.Append("SELECT PrUnitOperationCapacity.SolutionID, PrUnitOperationCapacity.CaseID,");
				sqlSB.Append(" PrUnitOperationCapacity.ModelID, PrUnitOperationCapacity.PeriodID,");
				sqlSB.Append(" PrCapacity.CapacityID, PrCapacity.Tag, PrCapacity.Description, PrUnitOperationCapacity.ReportOrder,");
				sqlSB.Append(" PrUnitOperationCapacity.Activity, PrUnitOperationCapacity.FeedFlag,");
				sqlSB.Append(" PrUnitOperationCapacity.UnitID, PrCapacityLimit.MinValue, PrCapacityLimit.MaxValue");
				sqlSB.Append(" FROM PrUnitOperationCapacity, PrCapacity, PrCapacityLimit WHERE");
				sqlSB.Append(" PrCapacity.SolutionID = PrUnitOperationCapacity.SolutionID AND");
				sqlSB.Append(" PrCapacity.CaseID = PrUnitOperationCapacity.CaseID AND");
				sqlSB.Append(" PrCapacity.ModelID = PrUnitOperationCapacity.ModelID AND");
				sqlSB.Append(" PrCapacity.CapacityID = PrUnitOperationCapacity.CapacityID AND");
				sqlSB.Append(" PrCapacityLimit.SolutionID = PrUnitOperationCapacity.SolutionID AND");
				sqlSB.Append(" PrCapacityLimit.CaseID = PrUnitOperationCapacity.CaseID AND");
				sqlSB.Append(" PrCapacityLimit.ModelID = PrUnitOperationCapacity.ModelID AND");
				sqlSB.Append(" PrCapacityLimit.CapacityID = PrUnitOperationCapacity.CapacityID AND");
				sqlSB.Append(" PrCapacityLimit.PeriodID = PrUnitOperationCapacity.PeriodID AND");
				sqlSB.Append(" PrUnitOperationCapacity.SolutionID = ? AND PrUnitOperationCapacity.CaseID = ?");
				sqlSB.Append(" ORDER BY PrUnitOperationCapacity.UnitID, PrUnitOperationCapacity.ReportOrder");
			}
			else if(queryName == "PrGroupUnitCapacity")
			{
				// Same positions as the unit capacity query, with column 10 holding GroupUnitID.
				sqlSB.Append("SELECT PrGroupUnitCapacity.SolutionID, PrGroupUnitCapacity.CaseID,");
				sqlSB.Append(" PrGroupUnitCapacity.ModelID, PrGroupUnitCapacity.PeriodID, PrCapacity.CapacityID,");
				sqlSB.Append(" PrCapacity.Tag, PrCapacity.Description, PrGroupUnitCapacity.ReportOrder,");
				sqlSB.Append(" PrGroupUnitCapacity.Activity, PrGroupUnitCapacity.FeedFlag, PrGroupUnitCapacity.GroupUnitID,");
				sqlSB.Append(" PrCapacityLimit.MinValue, PrCapacityLimit.MaxValue FROM PrGroupUnitCapacity, PrCapacity,");
				sqlSB.Append(" PrCapacityLimit WHERE PrCapacity.SolutionID = PrGroupUnitCapacity.SolutionID AND");
				sqlSB.Append(" PrCapacity.CaseID = PrGroupUnitCapacity.CaseID AND");
				sqlSB.Append(" PrCapacity.ModelID = PrGroupUnitCapacity.ModelID AND");
				sqlSB.Append(" PrCapacity.CapacityID = PrGroupUnitCapacity.CapacityID AND");
				sqlSB.Append(" PrCapacityLimit.SolutionID = PrGroupUnitCapacity.SolutionID AND");
				sqlSB.Append(" PrCapacityLimit.CaseID = PrGroupUnitCapacity.CaseID AND");
				sqlSB.Append(" PrCapacityLimit.ModelID = PrGroupUnitCapacity.ModelID AND");
				sqlSB.Append(" PrCapacityLimit.CapacityID = PrGroupUnitCapacity.CapacityID AND");
				sqlSB.Append(" PrCapacityLimit.PeriodID = PrGroupUnitCapacity.PeriodID AND");
				sqlSB.Append(" PrGroupUnitCapacity.SolutionID = ? AND PrGroupUnitCapacity.CaseID = ?");
				sqlSB.Append(" ORDER BY PrGroupUnitCapacity.GroupUnitID, PrGroupUnitCapacity.ReportOrder");
			}
			else if(queryName == "PrUnitProcessLimit")
			{
				// The column order differs from the other period queries: 2 PeriodID and 3 ModelID
				// are swapped. The rest are 4 ProcessCapacityID, 5 Tag, 6 Description, 7 Activity,
				// 8 MinValue, 9 MaxValue, 10 MarginalValue, 11 ReportFlag, 12 UnitID, 13
				// QualityID. The period comes from PrProcessCapacityLimit and the join has no
				// period condition, so each unit-limit pair yields one row per limit period.
				sqlSB.Append("SELECT PrUnitProcessLimit.SolutionID, PrUnitProcessLimit.CaseID,");
				sqlSB.Append(" PrProcessCapacityLimit.PeriodID, PrUnitProcessLimit.ModelID,");
				sqlSB.Append(" PrUnitProcessLimit.ProcessCapacityID, PrProcessCapacity.Tag,");
				sqlSB.Append(" PrProcessCapacity.Description, PrProcessCapacityLimit.Activity,");
				sqlSB.Append(" PrProcessCapacityLimit.MinValue, PrProcessCapacityLimit.MaxValue,");
				sqlSB.Append(" PrProcessCapacityLimit.MarginalValue, PrProcessCapacity.ReportFlag,");
				sqlSB.Append(" PrUnitProcessLimit.UnitID, PrProcessCapacity.QualityID FROM PrUnitProcessLimit, PrProcessCapacity,");
				sqlSB.Append(" PrProcessCapacityLimit WHERE PrProcessCapacity.SolutionID=PrUnitProcessLimit.SolutionID");
				sqlSB.Append(" AND PrProcessCapacity.CaseID = PrUnitProcessLimit.CaseID AND");
				sqlSB.Append(" PrProcessCapacity.ModelID = PrUnitProcessLimit.ModelID AND");
				sqlSB.Append(" PrProcessCapacity.ProcessCapacityID = PrUnitProcessLimit.ProcessCapacityID AND");
				sqlSB.Append(" PrProcessCapacityLimit.SolutionID = PrUnitProcessLimit.SolutionID AND");
				sqlSB.Append(" PrProcessCapacityLimit.CaseID = PrUnitProcessLimit.CaseID AND");
				sqlSB.Append(" PrProcessCapacityLimit.ModelID = PrUnitProcessLimit.ModelID AND");
				sqlSB.Append(" PrProcessCapacityLimit.ProcessCapacityID = PrUnitProcessLimit.ProcessCapacityID AND");
				sqlSB.Append(" PrUnitProcessLimit.SolutionID = ? AND PrUnitProcessLimit.CaseID = ?");
				sqlSB.Append(" ORDER BY PrUnitProcessLimit.UnitID, PrUnitProcessLimit.ReportOrder");
			}
			else if(queryName == "PrPRow")
			{
				// Single-table query with unqualified names. Positions: 2 PeriodID, 3 ModelID, 4
				// UnitID, 5 PRowID, 6 PRowTypeID, 7 Activity, 8 NumberofDecimals, 9 PRowText, 10
				// Tag.
				sqlSB.Append("SELECT SolutionID, CaseID, PeriodID, ModelID, UnitID, PRowID, PRowTypeID, Activity,");
				sqlSB.Append(" NumberofDecimals, PRowText, Tag FROM PrPRow");
				sqlSB.Append(" WHERE SolutionID=? And CaseID=?");
				sqlSB.Append(" ORDER BY UnitID, PRowID");
			}
			else		
			{
				// Any other name gets null instead of SQL text.
				return null;
			}

			return sqlSB.ToString();
		}

		//need some other sources to query first.
		public override bool DoQuery(string queryName)
		{
			// Runs the queries that report building later reads through other sources, in a fixed
			// order: stream qualities, utility purchases and sales, the three unit-of-measure
			// queries, then gas streams. Only after all of them succeed does it run this source's
			// own query. The first false result is returned at once, and later dependencies and
			// the own query are left unrun.
			bool isOk = false;
			lock (this)
			{
				// Once the name is recorded as queried, the whole dependency chain is skipped as
				// well, so later calls cost only this lookup.
				if ( hasBeenQueriedList.ContainsKey(queryName) )
					return true;	

				//need other data to query first
				if(dataSrcRefList[0] == null)
				{
					// A missing reference throws instead of returning false, so a wiring mistake
					// is reported with the name of the class that should fill the slot.
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
				}

				isOk = dataSrcRefList[0].DoQuery("PrStreamQuality");

				if(!isOk)
					return isOk;

				if(dataSrcRefList[1] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "UtilityPurchaseSaleDataSrc"));
				}

				// Purchases and sales both come from slot 1 and are loaded one after the other.
				// The utility table's price column later reads from both.
				isOk = dataSrcRefList[1].DoQuery("PrUtilityPurchase");
				if(!isOk)
					return isOk;

				isOk = dataSrcRefList[1].DoQuery("PrUtilitySale");
				if(!isOk)
					return isOk;		
				
				if(dataSrcRefList[2] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc"));
				}

				// Slot 2 supplies units of measure and volume-to-weight factors (GetUOM, GetVTW),
				// and the down and across reports read them for every stream.
				isOk = dataSrcRefList[2].DoQuery("PrUnitOfMeasure");
				if(!isOk)
					return isOk;		

				isOk = dataSrcRefList[2].DoQuery("PrUOMType");
				if(!isOk)
					return isOk;		

				isOk = dataSrcRefList[2].DoQuery("PrVTW");
				if(!isOk)
					return isOk;		

				if(dataSrcRefList[3] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc"));
				}

				// Slot 3 supplies IsStreamGas, which separates gas and non-gas rows and totals
				// everywhere in this class.
				isOk = dataSrcRefList[3].DoQuery("PrGasStream");
				if(!isOk)
					return isOk;		

				// Slot 4 (material balance) is not loaded here. GetUnitMaterials and the two
				// summary builders query it on demand and give up if that query fails.
				isOk = base.DoQuery(queryName);
			}
			return isOk;
		}
       
		//Disposition report could be got from unit opertion material table or unit group material table, but for different model id.
		public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			// Runs the base filtering step, discards its result, and then selects rows for one
			// model from the cached table of the same name. The filter is "ModelID=" plus nodeID,
			// joined with extraFilter by AND when one is given: nodeID 12 with "UnitID=5" becomes
			// "ModelID=12 AND UnitID=5". All eleven query names use the same pattern, and any
			// other name returns null.
			lock (this)
			{
				base.DoNodeFiltering(queryName, nodeID, extraFilter);

				// Lock order is this instance first, then the DataSet, the same order the
				// disposition methods use. A path that took them the other way round while another
				// thread held this instance could deadlock.
				lock (dataSet)
				{
					// extraFilter is pasted into the DataTable expression unchanged, so it must be
					// valid DataColumn expression syntax that uses column names from this query's
					// result.
					DataTable dataTable = dataSet.Tables[queryName];

					string finalFilter;

					if(queryName == "PrUnit")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrGroupUnitMember")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrUnitOperationMaterial")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrGroupUnitMaterial")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrUnitQuality")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrUnitOperationUtility")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrGroupUnitUtility")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrUnitOperationCapacity")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrGroupUnitCapacity")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrUnitProcessLimit")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}
					else if(queryName == "PrPRow")
					{
						if(extraFilter != null)
						{
							finalFilter = "ModelID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							finalFilter = "ModelID=" + nodeID;
						}

						return dataTable.Select(finalFilter);
					}

					return null;
				}
			}
		}

		/// <summary>
		/// Reports the fixed slot count of 5, so a caller that loops from 0 to this value can fill
		/// every slot through GetDataSourceRefType and SetDataSourceRef.
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Gives the concrete type each slot must hold, matching the casts in the report builders:
		/// 0 stream quality, 1 utility purchase/sale, 2 unit of measure, 3 stream, 4 material
		/// balance. Any other index returns null.
		/// </summary>
		public override Type GetDataSourceRefType(int index)
		{
			if(index == 0)
			{
				return typeof(StreamQualityDataSrc);
			}
			else if(index == 1)
			{
				return typeof(UtilityPurchaseSaleDataSrc);
			}
			else if(index == 2)
			{
				return typeof(UnitOfMeasureInfo);
			}
			else if(index == 3)
			{
				return typeof(StreamDataSrc);
			}
			else if(index == 4)
			{
				return typeof(MaterialBalanceDataSrc);
			}
			else
			{
				return null;
			}
		}

		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			// Only an index past the end is rejected here. A negative index reaches the array and
			// throws IndexOutOfRangeException. Passing null empties the slot, which makes later
			// DoQuery or report calls throw.
			lock (this)
			{
				if(index >= dataSrcRefList.Length)
				{
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				}

				dataSrcRefList[index] = dataSourceRef;
			}
		}

		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			lock (this)
			{
				// Picks the builder from the report's class and the section name:
				// "ProcessSubmodel" for down reports, the "-Rate" and "-PeriodTotal" sections for
				// across reports, and "ProcessParameter" for the parameter sheet. Every other
				// combination returns null, so the engine gets no tables for that section. The
				// model always comes from the report's ModelID.
				if((typeof(DownReport).IsInstanceOfType(pimsReport)) ||
					(typeof(DownTextReport).IsInstanceOfType(pimsReport)))
				{
					if(sectionName == "ProcessSubmodel")
					{
						return GetDownProcessSubmodelTables(pimsReport, pimsReport.ModelID);
					}
				}
				else if((typeof(AcrossReport).IsInstanceOfType(pimsReport)) ||
					(typeof(AcrossTextReport).IsInstanceOfType(pimsReport)))
				{
					if(sectionName == "ProcessSubmodel-Rate")
					{
						return GetAcrossProcessSubmodelTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate);
					}
					else if(sectionName == "ProcessSubmodel-PeriodTotal")
					{
						return GetAcrossProcessSubmodelTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal);
					}
				}
				else if(typeof(ProcessParameterExcelSheet).IsInstanceOfType(pimsReport))
				{
					if(sectionName == "ProcessParameter")
					{
						return GetProcessParameterSheet(pimsReport, pimsReport.ModelID);
					}
				}

				return null;
			}
		}

		protected TableDataList GetDownProcessSubmodelTables(IPimsTableReport pimsReport, int modelID)
		{
			lock (this)
			{
				// TIME and MONEY feed the heading text. VOL, WGT and GVOL are the standard volume,
				// weight and gas-volume units; a stream in any other unit is flagged "*" and left
				// out of the matching total.
				string timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string moneyUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID , "MONEY");

				string volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string wgtUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
				string gasVolUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "GVOL");

				int vwBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
				// SubmodelReportValueFilter is compared with absolute stream values before the
				// ×1000 display scaling, so a filter of 0.001 hides streams below 1 displayed
				// unit.
				double reportValueFilter = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "SubmodelReportValueFilter");

				// Each clone of the report's NumberFormat fixes one precision and leaves the
				// report's own format unchanged. nf has 0 decimals for quantities shown ×1000,
				// formatterVal 2 for percentages, formatterProp 1 for quantity-type properties,
				// formatterPropA 4 for average-type properties and marginal values, and
				// formatterLimit 3 for prices and process limits. formatterLimit2 is reset to each
				// P-row's own decimal count.
				System.Globalization.NumberFormatInfo nf = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();

				nf.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo formatterVal = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				formatterVal.NumberDecimalDigits = 2;
				System.Globalization.NumberFormatInfo formatterProp = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				formatterProp.NumberDecimalDigits = 1;
				System.Globalization.NumberFormatInfo formatterPropA = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				formatterPropA.NumberDecimalDigits = 4;
				System.Globalization.NumberFormatInfo formatterLimit = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				formatterLimit.NumberDecimalDigits = 3;
				System.Globalization.NumberFormatInfo formatterLimit2 = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();

				// SUBREP chooses volume columns, weight columns or both. hasBothBaseRep implies
				// the other two flags are set. With neither flag set the method returns null
				// before doing any work.
				ReportBaseType reportBaseType = (ReportBaseType)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "SUBREP");

				bool hasVolBaseRep = (reportBaseType == ReportBaseType.Volumn || reportBaseType == ReportBaseType.Both)? true: false;
				bool hasWgtBaseRep = (reportBaseType == ReportBaseType.Weight || reportBaseType == ReportBaseType.Both)? true: false;
				bool hasBothBaseRep = (reportBaseType == ReportBaseType.Both)? true: false;

				if(!hasVolBaseRep && !hasWgtBaseRep)
				{
					return null;
				}
				//group unit ids already put into the order list
				Hashtable duplicateMap = new Hashtable(30);
				//group unit id / unitgroupinfo
				Hashtable unitGroupMap = new Hashtable(30);
				//units and group units in report order
				ArrayList orderUnitInfoList = new ArrayList(100);
				//all units of current model ids
				Hashtable unitMap = new Hashtable(100);
				//member unit id / group unit id
				Hashtable updateUnitIDMap = new Hashtable(100);
				//unit id / unit tag and description map
				Hashtable uName = new Hashtable(100);
				//period id / (utility id / price)
				Hashtable purchaseShadowPriceMap = new Hashtable(50);
				Hashtable purtchaseConstPriceMap = new Hashtable(50);
				UnitGroupInfo tempUGI;

				int unitID = 0;
				int reportFlag = 0;

				//get group unit member
				DataRow[] groupUnitMemberRows = DoNodeFiltering("PrGroupUnitMember", modelID, null);

				// First pass over group membership. It needs GroupUnitID, member UnitID and the
				// group ReportTag, creates one UnitGroupInfo per group and records members in
				// unitMembers. updateUnitIDMap maps each member to the first group that lists it,
				// so a unit listed in two groups is reported only under the first.
				foreach(DataRow aRow in groupUnitMemberRows)
				{
					int groupUnitID;
					int memberUnitID;
					string description;

					if((!aRow.IsNull(3)) && (!aRow.IsNull(7)) && (!aRow.IsNull(5)))
					{
						groupUnitID = (int) aRow[3];
						memberUnitID = (int) aRow[7];

						if(!unitGroupMap.ContainsKey(groupUnitID))
						{
							tempUGI = new UnitGroupInfo();
							tempUGI.tag = (string) aRow[5];
							if(!aRow.IsNull(6))
							{
								description = (string) aRow[6];
							}
							else
							{
								description = "";
							}
							tempUGI.description = description;
							tempUGI.margFlag = 0;
							unitGroupMap.Add(groupUnitID, tempUGI);
						}
						else
						{
							tempUGI = (UnitGroupInfo) unitGroupMap[groupUnitID];
						}
						//It's from, group unit member table
						if(!tempUGI.unitMembers.ContainsKey(memberUnitID))
						{
							tempUGI.unitMembers.Add(memberUnitID, memberUnitID);		
						}
						if(!updateUnitIDMap.ContainsKey(memberUnitID))
						{
							updateUnitIDMap.Add(memberUnitID, groupUnitID);
						}
					}
				}

				//get all units that belong to group and those in model
				DataRow[] unitRows = DoNodeFiltering("PrUnit", modelID, null);
				// Second pass over units, in the order the filtered rows come back. Units with
				// ReportFlag 0 are dropped entirely. A unit outside any group becomes its own
				// entry in orderUnitInfoList. A member unit instead puts its group into the list
				// at the position of the first reported member, guarded by duplicateMap: A alone,
				// then B and C both in group G, gives [A, G].
				foreach(DataRow aRow in unitRows)
				{
					string tag;
					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(7)))
					{
						unitID = (int) aRow[3];
						reportFlag = (short) aRow[7];

						if(reportFlag == 0)
							continue;

						if(!updateUnitIDMap.ContainsKey(unitID))
						{
							if(!unitMap.ContainsKey(unitID))
							{
								tempUGI = new UnitGroupInfo();

								// With SpecialUnitFlag 1 the unit's Description becomes its tag
								// and description stays empty. Otherwise the Tag is the tag and
								// the Description is the description.
								if((!aRow.IsNull(9)) && ((short) aRow[9] == 1))
								{
									if(!aRow.IsNull(5))
									{
										tag = (string) aRow[5];
									}
									else
									{
										tag = "";
									}
									tempUGI.tag = tag;
								}
								else
								{
									//from unit table
									tempUGI.tag = (string) aRow[4];
									if(!aRow.IsNull(5))
									{
										tag = (string) aRow[5];
									}
									else
									{
										tag = "";
									}
									tempUGI.description = tag;
								}
								tempUGI.margFlag = 0;
								// A nonzero MarginalFlag makes the feed/yield table carry an extra
								// PI Value column for this entry.
								if(!aRow.IsNull(8))
								{
									tempUGI.margFlag = (short) aRow[8];
								}
								//report flags is from unit table
								tempUGI.reportFlag = reportFlag;

								unitMap.Add(unitID, tempUGI);
								orderUnitInfoList.Add(tempUGI);
							}
						}
						else
						{
							// A group takes the first nonzero MarginalFlag among its members.
							// reportFlag is overwritten by every member, so the last reported
							// member's flag decides whether the group's inactive pages are removed
							// or kept.
							int updatedID = (int) updateUnitIDMap[unitID];
							if(unitGroupMap.ContainsKey(updatedID))
							{
								tempUGI = (UnitGroupInfo) unitGroupMap[updatedID];

								if(!aRow.IsNull(8))
								{
									//from unit table
									if(tempUGI.margFlag == 0)
										tempUGI.margFlag = (short) aRow[8];
								}
								tempUGI.reportFlag = reportFlag;

								if(!duplicateMap.ContainsKey(updatedID))
								{
									orderUnitInfoList.Add(tempUGI);
									duplicateMap.Add(updatedID, updatedID);
								}
							}
						}

						// uName holds "Tag  Description" (two spaces) for every reported unit,
						// including stand-alone ones. Only group members are printed from it, as
						// subtitle lines under their group's heading.
						if(!uName.ContainsKey(unitID))
						{
							tag = (string)aRow[4];
							if (!aRow.IsNull(5))
							{
								tag += "  ";
								tag += (string)aRow[5];
							}
							uName.Add(unitID, tag);
						}
					}
				}
				// Unit-level material, utility and capacity rows fill only stand-alone units in
				// unitMap, because member units are not keys there. Group-level rows fill groups
				// keyed by GroupUnitID. Properties, process limits and P-rows exist only at unit
				// level and are sent to a member's group through updateUnitIDMap. All of these
				// loads must finish before the layout loop, which reads only the filled
				// UnitGroupInfo objects.
				GetUnitMaterials(modelID, ref unitMap, false);
				GetUnitMaterials(modelID, ref unitGroupMap, true);
				GetUnitProperties(modelID, ref unitMap, ref unitGroupMap, updateUnitIDMap);
				GetUnitUtilities(modelID, ref unitMap, false);
				GetUnitUtilities(modelID, ref unitGroupMap, true);
				GetUnitCapacities(modelID, ref unitMap, false);
				GetUnitCapacities(modelID, ref unitGroupMap, true);
				GetUnitProcessLimits(modelID, ref unitMap, ref unitGroupMap, updateUnitIDMap);
				GetUnitParameters(modelID, ref unitMap, ref unitGroupMap, updateUnitIDMap);

				//used to get purchase shadow price according to period/unit
				UtilityPurchaseSaleDataSrc unitPurchSaleDataSrcRef = (UtilityPurchaseSaleDataSrc) dataSrcRefList[1];

				// Both maps are keyed by period ID and then by utility ID, holding DoubleValue
				// entries. The first holds shadow prices and the second holds costs or prices.
				// Both are read in the utility table's price column.
				unitPurchSaleDataSrcRef.GetUtilityPurchaseShadowPrice(modelID, ref purchaseShadowPriceMap);
				unitPurchSaleDataSrcRef.GetUtilityCostOrPrice(modelID, ref purtchaseConstPriceMap, true);

				//used to get unit material balance right.
				if(dataSrcRefList[4] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialBalanceDataSrc"));
				}

				// Material balance is loaded on demand here. If that query fails, the whole
				// section returns null instead of a partial report.
				bool hasQueried = dataSrcRefList[4].DoQuery("PrMaterialBalance");
				if(!hasQueried)
					return null;

				TableDataList tables = new TableDataList();
				TableData table;
				TableRow row;
				TableCell cd;

				bool hasPeriods = solutionInfo.IsPeriodic(solutionID);

				UnitOfMeasureInfo uomDataSrcRef = (UnitOfMeasureInfo) dataSrcRefList[2];
				// streamQualityDATASrcRef and qualityDataSrcRef are both cast from slot 0 and
				// refer to the same object.
				StreamQualityDataSrc streamQualityDATASrcRef = (StreamQualityDataSrc) dataSrcRefList[0];

				StreamDataSrc streamDataSrcRef = (StreamDataSrc) dataSrcRefList[3];
				StreamQualityDataSrc qualityDataSrcRef = (StreamQualityDataSrc) dataSrcRefList[0];
				MaterialBalanceDataSrc materialBalanceDataSrcRef = (MaterialBalanceDataSrc) dataSrcRefList[4];

				Hashtable idNameMap = null;
				// idNameMap maps quality ID to a GeneralProperty and is used only to name
				// quality-based process limits. spg is the quality ID whose presence on a LOS
				// stream decides whether that stream is taken at face value.
				qualityDataSrcRef.GetQualityIDTagMap(modelID, ref idNameMap);
				int spg = qualityDataSrcRef.GetSPGID();
				int periodCount = periodIDs.Length;

				string title = GetResourceString("Process Submodel Summary");
				string bottomTitle = "Submodel_";
				string tag2;
				string temp;
				TocItem tableToc;

				// Page numbers in the table of contents are counted rather than measured: one page
				// per unit-period feed/yield table, starting from the report's current page when
				// the first table is made.
				int tocPageNum = 1;

				int streamID = -1;
				int utilID = -1;
				int capID = -1;
				int prowID = -1;
				int pcID = -1;
				int qualityID = -1;
				int periodID;
				int feedFlag = 0;
				int deciNum = -1;
				int typeID = 1;
				int countOil = 0;
				int countGas = 0;
				bool badDeciNum = false;

				double activity = 0;
				bool badActivity = false;
				double actVal = 0;
				double utilVal = 0;
				bool badActVal = false;
				bool badUtilVal = false;
				bool vwBasisConverted = false;

				double margVal = 0;
				bool badMargVal = false;

				double minVal = 0;
				double maxVal = 0;
				bool badMinVal = false;
				bool badMaxVal = false;

				double conversFactor = 1.0;

				string streamName = "";
				string utilName = "";
				string propName = "";
				string capName = "";
				string prowName = "";
				string pcName = "";
				string streamDesc = "";
				string utilDesc = "";
				string capDesc = "";
				string prowDesc = "";
				string pcDesc = "";
				bool isLos = false;

				double qualValue= 0;
				double qualDeciNum = 0;
				bool badQualValue = false;
				bool badQualDeciNum = false;

				// Utility table heading: the first text fills both the name and description
				// columns, and the last three columns are quantity per time, money per unit and
				// money per time.
				string[] firstHeadColNames = { GetResourceString("Utilities Used/Produced"), GetResourceString("Utilities Used/Produced"),	
												 GetResourceString("Units")+"/" + timeUnit, moneyUnit+"/"+GetResourceString("Units"), moneyUnit+"/"+timeUnit };
				CellAlignment[] firstHeadColAlign = {	CellAlignment.AlignLeft, CellAlignment.AlignLeft, 
														   CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight };

				string [] outputFirstHeadColName = { GetResourceString("Process Capacity Used"), GetResourceString("Process Capacity Used"),
													   GetResourceString("Minimum"),
													   GetResourceString("Units") + "/" + timeUnit, GetResourceString("Maximum") };
				CellAlignment [] outputFirstHeadColAlign = { CellAlignment.AlignLeft, CellAlignment.AlignLeft,
																CellAlignment.AlignRight, CellAlignment.AlignRight,  
																CellAlignment.AlignRight};

				string [] prHeadColNames = { GetResourceString("Process Limit"), GetResourceString("Process Limit"),
											   GetResourceString("Minimum"),
											   GetResourceString("Units"), GetResourceString("Maximum") };
				CellAlignment [] prHeadColAlign = { CellAlignment.AlignLeft, CellAlignment.AlignLeft, 
													   CellAlignment.AlignRight, CellAlignment.AlignRight, 
													   CellAlignment.AlignRight };
				string [] disHeadColNames = { GetResourceString("Process Parameters"), GetResourceString("Value") };
				CellAlignment [] disHeadColAlign = { CellAlignment.AlignLeft, CellAlignment.AlignRight };
				
				// For each entry in report order and each period, builds one feed/yield table,
				// then optional utility, capacity, process-limit and P-row tables with
				// StartNewPage false, so they follow on the same page. oldCount records where this
				// unit-period's tables begin, so that they can be dropped or emptied at the end if
				// the entry has no activity.
				for(int uindex = 0; uindex < orderUnitInfoList.Count; ++uindex)
				{
					UnitGroupInfo ugInfo = (UnitGroupInfo)orderUnitInfoList[uindex];

					if (ugInfo.unitMembers.Count > 0)
					{
						tag2 = GetResourceString("Group:");
					}
					else
					{
						tag2 = GetResourceString("Submodel:");
					}

					bool sameUnitFirstPage = true;
					for (int periodInd = 0; periodInd < periodCount; ++periodInd)
					{
						periodID = periodIDs[periodInd];

						// column widths depend on report bases, properties and marginal value column.
						int nc = 0;
						if (hasVolBaseRep)
						{
							nc += 3;
						}
						if (hasWgtBaseRep)
						{
							nc += 3;
						}
						nc += ugInfo.propList.Count;
						if (ugInfo.margFlag > 0)
						{
							++nc;
						}
						FixPositionColumnSpec[] specs = new FixPositionColumnSpec[2+nc];
						specs[0] = new FixPositionColumnSpec(2,4);
						specs[1] = new FixPositionColumnSpec(7,21);
						// Columns are placed left to right from position 29, each step adding the
						// width plus 1. For the example above, volume sits at 29, 39 and 52,
						// weight at 60, 70 and 83, the properties at 91 and 102, and PI Value at
						// 113.
						int x = 0, xpos = 29;
						if (hasVolBaseRep)
						{
							specs[2+x] = new FixPositionColumnSpec(xpos,9);
							xpos += 10;
							specs[2+x+1] = new FixPositionColumnSpec(xpos,12);
							xpos += 13;
							specs[2+x+2] = new FixPositionColumnSpec(xpos,7);
							xpos += 8;
							x += 3;
						}
						if (hasWgtBaseRep)
						{
							specs[2+x] = new FixPositionColumnSpec(xpos,9);
							xpos += 10;
							specs[2+x+1] = new FixPositionColumnSpec(xpos,12);
							xpos += 13;
							specs[2+x+2] = new FixPositionColumnSpec(xpos,7);
							xpos += 8;
							x += 3;
						}
						for (int propInd = 0; propInd < ugInfo.propList.Count; ++propInd)
						{
							specs[2+x] = new FixPositionColumnSpec(xpos,10);
							xpos += 11;
							x += 1;
						}			
						if (ugInfo.margFlag > 0)
						{
							specs[2+x] = new FixPositionColumnSpec(xpos,11);
							x += 1;
						}

						table = pimsReport.CreateTableData(specs);
						int  oldCount = tables.Count;

						tables.AddExistedTable(table);

						// The test is on tables.Count rather than a flag. If the first entry's
						// tables are later removed for having no activity, the next table built
						// becomes first again and gets the top anchor and a freshly read page
						// number.
						if (tables.Count == 1)
						{
							tableToc = new TocItem();
							tableToc.TextName = title;
							tableToc.AnchorName = "Process_Submodel_Summary";
							tocPageNum = ((IPagingReport)pimsReport).GetCurrentPage();
							tableToc.PageNumber = tocPageNum;
							table.Anchor = tableToc;
						}
						
						// Only the first period's table of each entry gets the indented sub-anchor
						// "Submodel_" plus tag. Later periods of the same entry carry no TOC item.
						if (sameUnitFirstPage)
						{
							tableToc = new TocItem();
							temp = ugInfo.tag + " " + ugInfo.description;
							tableToc.TextName = temp;

							temp = bottomTitle;
							temp += ugInfo.tag;
							tableToc.AnchorName = temp;
							tableToc.PageNumber = tocPageNum;
							tableToc.Indent = 4;
							table.SubAnchor = tableToc;
							sameUnitFirstPage = false;
						}
						tocPageNum++;

						if (hasPeriods)
						{
							temp = title + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodInd);
						}
						else
						{
							temp = title;
						}

						table.Title = temp;

						temp = tag2 + " " + ugInfo.tag + " " + ugInfo.description ;
						table.AddSubTitle(temp);

						foreach (int unitID2 in ugInfo.unitMembers.Keys)
						{
							if (uName.ContainsKey(unitID2))
							{
								table.AddSubTitle(GetResourceString("Submodel:") + " " + uName[unitID2]);
							}
						}

						// These totals are declared per period and stay set across the two passes.
						// The yield pass reads the feed totals and the any* flags set during the
						// feed pass, so feeds must be processed first.
						TotalStreamValue totalFeed = null;
						TotalStreamValue totalGasFeed = null;
						TotalStreamValue totalYield = null;
						TotalStreamValue feedBaseForYield = null;

						bool anyStdVolFeed = false;
						bool anyNonStdVolFeed = false;
						bool anyStdGasVolFeed = false;
						bool anyNonStdGasVolFeed = false;
						bool anyStdVolYield = false;
						bool anyNonStdVolYield = false;
						bool anyStdWgtFeed = false;
						bool anyNonStdWgtFeed = false;
						bool anyStdWgtYield = false;
						bool anyNonStdWgtYield = false;

						countOil = 0;
						countGas = 0;

						for (int streamDirInd = 0; streamDirInd < 2; streamDirInd++)
						{
							if(streamDirInd == 0)
							{
								// Gas and non-gas feed totals for this period, built by
								// GetUnitMaterials. Either one is null when the entry has no feed
								// rows in this period, and every later use is guarded by an any*
								// flag or a null test.
								totalGasFeed = (TotalStreamValue) ugInfo.periodFeedGasTotalMap[periodID];
								totalFeed = (TotalStreamValue) ugInfo.periodFeedTotalMap[periodID];

								// The any* flags record whether a standard or non-standard total
								// is nonzero. When a standard total exists it wins: percentages,
								// "*" flags and total rows use the standard unit, and they fall
								// back to the non-standard unit only when no standard activity
								// exists.
								if(hasVolBaseRep && totalFeed != null && totalFeed.volActivity != 0)
									anyStdVolFeed = true;
								if(hasVolBaseRep && totalFeed != null && totalFeed.nonStdVolActivity != 0)
									anyNonStdVolFeed = true;
								if(hasVolBaseRep && totalGasFeed != null && totalGasFeed.volActivity != 0)
									anyStdGasVolFeed = true;
								if(hasVolBaseRep && totalGasFeed != null && totalGasFeed.nonStdVolActivity != 0)
									anyNonStdGasVolFeed = true;
								if(hasWgtBaseRep && totalFeed != null && totalFeed.wgtActivity != 0)
									anyStdWgtFeed = true;
								if(hasWgtBaseRep && totalFeed != null && totalFeed.nonStdWgtActivity != 0)
									anyNonStdWgtFeed = true;
							}
							else
							{
								// When every yield is a gas stream, the gas yield total is used;
								// otherwise the combined yield total is used.
								if(ugInfo.allGasYield == true)
								{
									totalYield = (TotalStreamValue) ugInfo.periodYieldGasTotalMap[periodID];
								}
								else
								{
									totalYield = (TotalStreamValue) ugInfo.periodYieldTotalMap[periodID];
								}

								// Yield percentages are shares of feed. feedBaseForYield is the
								// gas feed total only when every feed is gas. An entry with no
								// feed rows keeps allGasFeed true, so the base is then the (null)
								// gas total and yield percentages stay blank.
								if(ugInfo.allGasFeed == true)
								{
									feedBaseForYield = totalGasFeed;
								}
								else
								{
									feedBaseForYield = totalFeed;
								}

								if(hasVolBaseRep && totalYield != null && totalYield.volActivity != 0)
									anyStdVolYield = true;
								if(hasVolBaseRep && totalYield != null && totalYield.nonStdVolActivity != 0)
									anyNonStdVolYield = true;
								if(hasWgtBaseRep && totalYield != null && totalYield.wgtActivity != 0)
									anyStdWgtYield = true;
								if(hasWgtBaseRep && totalYield != null && totalYield.nonStdWgtActivity != 0)
									anyNonStdWgtYield = true;
							}

							// Heading row: the section name spans both name columns, followed by
							// unit, quantity-per-time and percentage headings for each reported
							// base, one heading per property label and PI Value when marginal
							// values are on.
							row = table.AddRow();
							row.AsHead = true;
							row.Bold = true;

							if(streamDirInd == 0)
								temp = GetResourceString("Process Feeds");
							else
								temp = GetResourceString("Process Yields");

							row.AddCell(temp, CellAlignment.AlignLeft, 2);

							if (hasVolBaseRep || hasBothBaseRep)
							{
								row.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft, 1);
								row.AddCell(GetResourceString("Units") + "/" + timeUnit, CellAlignment.AlignRight);
								row.AddCell(GetResourceString("Vol%"), CellAlignment.AlignRight);
							}

							if (hasWgtBaseRep)
							{
								row.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft, 1);
								row.AddCell(GetResourceString("Units") + "/" + timeUnit, CellAlignment.AlignRight);
								row.AddCell(GetResourceString("Wt%"), CellAlignment.AlignRight);
							}

							for (int qual = 0; qual < ugInfo.propList.Count; ++qual)
							{
								propName = (string)ugInfo.propList[qual];
								row.AddCell(propName, CellAlignment.AlignRight);
							}

							if (ugInfo.margFlag > 0)
							{
								row.AddCell(GetResourceString("PI Value"), CellAlignment.AlignRight);
							}

							//blank column
							int blankPosition = row.Count + 1;

							//gas rows and non gas rows are listed separately
							ArrayList rowGasList = new ArrayList();
							ArrayList rowNonGasList = new ArrayList();

							string streamUnit = "";
							// Property totals are kept per label. Gas feeds accumulate separately
							// so that gas and non-gas feed blocks each get their own property
							// total; yields always use the non-gas array.
							double[] tempQualityTotal = new double[ugInfo.propList.Count];
							double[] tempGasQualityTotal = new double[ugInfo.propList.Count];

							// These sums are declared inside the pass loop, so they restart at
							// zero for yields. In the yield pass, feedVolTotal and feedTotalPart
							// hold the yield shares of feed.
							double feedVolTotal = 0;
							double feedGasVolTotal = 0;
							double feedTotalPart = 0;
							double feedGasTotalPart = 0;
							double feedWgtTotal = 0;
							double feedGasWgtTotal = 0;
							double gasAndNongas = 0;
							double margValue = 0;
							double stdMargVal = 0;
							double unitMargVal = 0;
							bool badUnitMargVal = false;
							bool badStdMargVal = false;
							bool fromBack = false;
							bool badMarginalValue = false;
							int streamVWBasisID = 1;
							int spgID = 0;
							bool excludedFromTotal = false;
							int streamCount;

							for(int j = 0; j < ugInfo.propList.Count; ++j)
							{
								tempQualityTotal[j] = 0;
								tempGasQualityTotal[j] = 0;
							}

							if (streamDirInd == 0)
							{
								streamCount = ugInfo.GetFeedStreamCount();
							}
							else
							{
								streamCount = ugInfo.GetYieldStreamCount();
							}
							//cycle through feed/yield rows
							for (int streamInd = 0; streamInd < streamCount; ++streamInd)
							{
								excludedFromTotal = false;
								if (streamDirInd == 0)
								{
									// The description lookup throws if the stored row lacks a
									// stream ID or ReportTag. If the value lookup finds no row for
									// this period, it sets badActivity, so the stream is skipped
									// below.
									ugInfo.GetFeedStreamDescription(streamInd, ref streamID, ref streamName, ref streamDesc);
									ugInfo.GetFeedStreamValue(streamID, periodID, ref activity, ref badActivity,
																ref margVal, ref badMargVal, ref vwBasisConverted);
								}
								else
								{
									ugInfo.GetYieldStreamDescription(streamInd, ref streamID, ref streamName, ref streamDesc, ref isLos);
									ugInfo.GetYieldStreamValue(streamID, periodID, ref activity, ref badActivity,
																ref margVal, ref badMargVal, ref vwBasisConverted);
								}

								// VTW is the factor that turns a volume activity into weight; the
								// reverse conversion divides by it.
								conversFactor = uomDataSrcRef.GetVTW(modelID, periodID, streamID);

								// Of the values this lookup returns, only streamVWBasisID is read
								// below. It says whether the stored activity is volume-based (1)
								// or weight-based.
								materialBalanceDataSrcRef.GetMaterialBalanceData(periodID, modelID, streamID, 
															ref unitMargVal, ref fromBack, ref margValue,
															ref badUnitMargVal, ref streamVWBasisID, ref stdMargVal, 
															ref badStdMargVal, ref spgID, ref badMarginalValue);

								bool qualityExists = false;
								// A LOS stream that has an SPG quality value is treated like any
								// other stream. Without one, its value is derived from the
								// feed/yield balance.
								if(qualityDataSrcRef.GetQualityValue(modelID, streamID, spg, 
																	periodID, ref qualValue, ref badQualValue,
																	ref qualDeciNum, ref badQualDeciNum))
									qualityExists = true;

								// Volume-based activity fills actVal directly and converts to
								// weight through VTW: activity 2.5 with factor 0.85 gives utilVal
								// 2.125, shown as 2,500 and 2,125.
								if(streamVWBasisID == 1)
								{
									actVal = activity;
									badActVal = badActivity;

									// For a LOS yield without SPG, the weight is the feed weight
									// minus the yield weight, which left this stream out: feed
									// 10.0 and yields 9.6 give 0.4. It is marked bad unless both
									// sides have valid standard weight totals.
									if(isLos && (streamDirInd == 1) && !qualityExists)
									{
										if(anyStdWgtFeed && anyStdWgtYield && !totalFeed.badWgtActivity && !totalYield.badWgtActivity)
										{
											utilVal = totalFeed.wgtActivity - totalYield.wgtActivity;
										}
										else
										{
											badUtilVal = true;
										}
									}
									else
									{
										utilVal = actVal * conversFactor;
										badUtilVal = badActivity;
									}
								}
								else
								{
									utilVal = activity;
									badUtilVal = badActivity;

									// For a weight-based LOS yield without SPG, the volume is the
									// balance of feed volume over yield volume, under the same
									// validity rule as the weight case.
									if(isLos && (streamDirInd == 1) && !qualityExists)
									{
										if(anyStdVolFeed && anyStdVolYield && !totalFeed.badVolActivity && !totalYield.badVolActivity)
										{
											actVal = totalFeed.volActivity - totalYield.volActivity;
										}
										else
										{
											badActVal = true;
										}
									}
									else if(conversFactor != 0)
									{
										actVal = activity / conversFactor;
										badActVal = badActivity;
									}
									else
									{
										badActVal = true;
									}
								}

								//skip streams whose values are below the report filter
								bool belowFilter = (hasVolBaseRep && !hasWgtBaseRep && Math.Abs(actVal) < reportValueFilter)
									|| (hasWgtBaseRep && !hasVolBaseRep && Math.Abs(utilVal) < reportValueFilter)
									|| (hasVolBaseRep && hasWgtBaseRep && Math.Abs(actVal) < reportValueFilter && Math.Abs(utilVal) < reportValueFilter);

								// Rows with bad activity are dropped as well. Dropping a LOS yield
								// that has no SPG value sets yieldLosFlag to -1, which removes the
								// "+" note that would say a loss was left out of a total.
								if(belowFilter || badActivity)
								{
									if((streamDirInd == 1) && isLos && !qualityExists)
									{
										ugInfo.yieldLosFlag = -1;
									}
									continue;
								}

								bool isGasStream = streamDataSrcRef.IsStreamGas(modelID, streamID);
								// gasKindMismatch is true when this stream's gas status differs
								// from the all-gas state of the yields. Yield rows that mismatch
								// stay out of the yield percentage and are flagged "*".
								bool gasKindMismatch = (!ugInfo.allGasYield && isGasStream) || (ugInfo.allGasYield && !isGasStream);

								row = new TableRow();
								row.AddCell(streamName, CellAlignment.AlignLeft, 1, true); // name
								cd = row.AddCell(streamDesc, CellAlignment.AlignLeft, 1, true); // tag

								if (hasVolBaseRep || hasBothBaseRep)
								{
									streamUnit = uomDataSrcRef.GetUOM(modelID, streamID, 1); // volume

									cd = row.AddCell(streamUnit, CellAlignment.AlignLeft, 1, true);
										
									// "*" marks a stream whose unit is not the one its total is
									// kept in, and the row is then left out of the summed
									// percentages and averages. For feeds the unit is compared
									// with VOL (non-gas) or GVOL (gas), or with the non-standard
									// unit when there is no standard activity. For yields the unit
									// is compared with the yield total's unit, and a matching unit
									// with the wrong gas kind is also flagged.
									if((streamDirInd == 0 && ((anyStdVolFeed && !volUnit.Equals(streamUnit) && !isGasStream)
										|| (!anyStdVolFeed && anyNonStdVolFeed && !totalFeed.nonStdVolUnits.Equals(streamUnit) && !isGasStream)
										|| (anyStdGasVolFeed && !gasVolUnit.Equals(streamUnit) && isGasStream)
										|| (!anyStdGasVolFeed && anyNonStdGasVolFeed && !totalGasFeed.nonStdVolUnits.Equals(streamUnit) && isGasStream)))
										|| (streamDirInd == 1 && ((anyStdVolYield && (!totalYield.volUnits.Equals(streamUnit) || (totalYield.volUnits.Equals(streamUnit) && gasKindMismatch)))
										|| (!anyStdVolYield && anyNonStdVolYield && (!totalYield.nonStdVolUnits.Equals(streamUnit) || (totalYield.nonStdVolUnits.Equals(streamUnit) && gasKindMismatch))))))
									{
										cd.FlagText = "*";
										table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
										excludedFromTotal = true;
									}

									// Quantities are shown ×1000 with no decimals: 0.4 becomes
									// 400.
									if(!badActVal)
										temp = (actVal * 1000).ToString("N", nf);
									else
										temp = "";

									row.AddCell(temp, CellAlignment.AlignRight);
									cd = row.AddCell();

									// Feed volume percentage is the share of this stream in its
									// own total: 3.0 of a 12.0 standard total shows 25.00. The
									// fraction is also added to feedVolTotal or feedGasVolTotal
									// for the total row. Streams in another unit get an empty
									// cell.
									if (streamDirInd == 0)
									{
										if (!isGasStream)
										{
											if(!badActVal && anyStdVolFeed && streamUnit.Equals(volUnit))
											{
												temp = (actVal / totalFeed.volActivity * 100).ToString("F", formatterVal);
												feedVolTotal += actVal / totalFeed.volActivity;
												cd.Align = CellAlignment.AlignRight;
												cd.Text = temp;
											}
											else if(!badActVal && !anyStdVolFeed && anyNonStdVolFeed && streamUnit.Equals(totalFeed.nonStdVolUnits))
											{
												temp = (actVal / totalFeed.nonStdVolActivity * 100).ToString("F", formatterVal);
												feedVolTotal += actVal / totalFeed.nonStdVolActivity;
												cd.Align = CellAlignment.AlignRight;
												cd.Text = temp;
											}
										}
										else if(!badActVal && anyStdGasVolFeed && streamUnit.Equals(gasVolUnit))
										{
											temp = (actVal / totalGasFeed.volActivity * 100).ToString("F", formatterVal);
											feedGasVolTotal += actVal / totalGasFeed.volActivity;
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
										else if(!badActVal && !anyStdGasVolFeed && anyNonStdGasVolFeed && streamUnit.Equals(totalGasFeed.nonStdVolUnits))
										{
											temp = (actVal / totalGasFeed.nonStdVolActivity * 100).ToString("F", formatterVal);
											feedGasVolTotal += actVal / totalGasFeed.nonStdVolActivity;
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
									}
									else if(!badActVal && feedBaseForYield != null && feedBaseForYield.volActivity != 0 && totalYield != null && streamUnit.Equals(volUnit))
									{
										if(!gasKindMismatch)
										{
											temp = (actVal / feedBaseForYield.volActivity * 100).ToString("F", formatterVal);
											feedVolTotal += actVal / feedBaseForYield.volActivity;
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
									}
									else if(!badActVal && feedBaseForYield != null && feedBaseForYield.volActivity == 0 && feedBaseForYield.nonStdVolActivity != 0
										&& totalYield != null && streamUnit.Equals(feedBaseForYield.nonStdVolUnits))
									{
										if(!gasKindMismatch)
										{
											temp = (actVal / feedBaseForYield.nonStdVolActivity * 100).ToString("F", formatterVal);
											feedVolTotal += actVal / feedBaseForYield.nonStdVolActivity;
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
									}
								}

								if (hasWgtBaseRep)
								{
									streamUnit = uomDataSrcRef.GetUOM(modelID, streamID, 0); // weight
									cd = row.AddCell(streamUnit, CellAlignment.AlignLeft, 1, true);

									// Weight uses the same "*" rule, against WGT or the
									// non-standard weight unit, without any gas distinction.
									if((streamDirInd == 0 && ((anyStdWgtFeed && !wgtUnit.Equals(streamUnit)) || (!anyStdWgtFeed && anyNonStdWgtFeed && !totalFeed.nonStdWgtUnits.Equals(streamUnit))))
										|| (streamDirInd == 1 && ((anyStdWgtYield && !wgtUnit.Equals(streamUnit)) || (!anyStdWgtYield && anyNonStdWgtYield && !totalYield.nonStdWgtUnits.Equals(streamUnit)))))
									{
										cd.FlagText = "*";
										table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
										excludedFromTotal = true;
									}

									if (!badUtilVal)
										temp = (utilVal * 1000).ToString("N", nf);
									else
										temp = "";

									row.AddCell(temp, CellAlignment.AlignRight);

									cd = row.AddCell();

									if (streamDirInd == 0)
									{
										// Feed weight percentages of gas and non-gas streams both
										// divide by the combined feed weight. They accumulate into
										// separate parts, which the gas, non-gas and Total Weight
										// rows later show. The summed weights, not the
										// TotalStreamValue, become the feed weight totals.
										if(!badUtilVal && anyStdWgtFeed && streamUnit.Equals(wgtUnit))
										{
											temp = (utilVal / totalFeed.wgtActivity * 100).ToString("F", formatterVal);
											if(!isGasStream)
											{
												feedWgtTotal += utilVal;
												feedTotalPart += utilVal / totalFeed.wgtActivity;
											}
											else
											{
												feedGasWgtTotal += utilVal;
												feedGasTotalPart += utilVal / totalFeed.wgtActivity;
											}
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
										else if(!badUtilVal && !anyStdWgtFeed && anyNonStdWgtFeed && streamUnit.Equals(totalFeed.nonStdWgtUnits))
										{
											temp = (utilVal / totalFeed.nonStdWgtActivity * 100).ToString("F", formatterVal);
											if(!isGasStream)
											{
												feedWgtTotal += utilVal;
												feedTotalPart += utilVal / totalFeed.nonStdWgtActivity;
											}
											else
											{
												feedGasWgtTotal += utilVal;
												feedGasTotalPart += utilVal / totalFeed.nonStdWgtActivity;
											}
											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
									}
									else if(!badUtilVal && feedBaseForYield != null && feedBaseForYield.wgtActivity != 0 && totalYield != null && streamUnit.Equals(wgtUnit))
									{
										temp = (utilVal / feedBaseForYield.wgtActivity * 100).ToString("F", formatterVal);
										feedTotalPart += utilVal / feedBaseForYield.wgtActivity;
										cd.Align = CellAlignment.AlignRight;
										cd.Text = temp;
									}
									else if(!badUtilVal && feedBaseForYield != null && feedBaseForYield.wgtActivity == 0 && feedBaseForYield.nonStdWgtActivity != 0
										&& totalYield != null && streamUnit.Equals(feedBaseForYield.nonStdWgtUnits))
									{
										temp = (utilVal / feedBaseForYield.nonStdWgtActivity * 100).ToString("F", formatterVal);
										feedTotalPart += utilVal / feedBaseForYield.nonStdWgtActivity;
										cd.Align = CellAlignment.AlignRight;
										cd.Text = temp;
									}
								}

								for (int qualityInd = 0; qualityInd < ugInfo.propList.Count; ++qualityInd)
								{
									int propQualityID = 0;
									int qualityFlag = 0;
									int propVWBasisID = 0;
									double qualityMultiplier = 0;
									bool badMultiplier = false;
									bool badPropVWBasisID = false;
									double scaledAct = 1000;
									double fraction = 0;
									double propValue = 0;
									double propDeciNum = 0;
									bool badPropValue = false;
									bool badPropDeciNum = false;

									propName = (string)ugInfo.propList[qualityInd];
									// Looks up the property by its label ("T Qty" or "Avg T"). The
									// lookup throws if the label is unknown, which cannot happen
									// for labels taken from propList.
									ugInfo.GetUnitQualityID(propName, ref propQualityID, ref qualityFlag, ref qualityMultiplier, 
														ref badMultiplier, ref propVWBasisID, ref badPropVWBasisID);

									// A missing property basis is treated as volume (1).
									if(badPropVWBasisID)
									{
										propVWBasisID = 1;
									}

									// QualityFlag 0 is a quantity-type property: the cell shows
									// value × multiplier × quantity × 1000, using volume or weight
									// as the property's basis says. A value of 0.02 with
									// multiplier 1 on a 3.0 volume stream shows 60.0. A bad
									// multiplier or quantity makes the scale 0.
									if(qualityFlag == 0)
									{
										if(!badMultiplier)
										{
											if((propVWBasisID == 1) && !badActVal)
											{
												scaledAct = qualityMultiplier * actVal * 1000;
											}
											else if((propVWBasisID == 0) && !badUtilVal)
											{
												scaledAct = qualityMultiplier * utilVal * 1000;
											}
											else
											{
												scaledAct = 0;
											}
										}
										else
										{
											scaledAct = 0;
										}
									}
									else if(streamDirInd == 0)
									{
										if(!isGasStream)
										{
											fraction = 0;
											if(!excludedFromTotal)
											{
												if((propVWBasisID == 1) && !badActVal)
												{
													if(totalFeed.volActivity != 0)
													{
														fraction = actVal / totalFeed.volActivity;
													}
													else if(totalFeed.nonStdVolActivity != 0)
													{
														fraction = actVal / totalFeed.nonStdVolActivity;
													}
												}
												else if((propVWBasisID == 0) && !badUtilVal)
												{
													if(totalFeed.wgtActivity != 0)
													{
														fraction = utilVal / totalFeed.wgtActivity;
													}
													else if(totalFeed.nonStdWgtActivity != 0)
													{
														fraction = utilVal / totalFeed.nonStdWgtActivity;
													}
												}
											}
										}
										else
										{
											fraction = 0;
											if(!excludedFromTotal)
											{
												if((propVWBasisID == 1) && !badActVal)
												{
													if(totalGasFeed.volActivity != 0)
													{
														fraction = actVal / totalGasFeed.volActivity;
													}
													else if(totalGasFeed.nonStdVolActivity != 0)
													{
														fraction = actVal / totalGasFeed.nonStdVolActivity;
													}
												}
												else if((propVWBasisID == 0) && !badUtilVal && anyStdWgtFeed)
												{
													if(totalFeed.wgtActivity != 0)
													{
														fraction = utilVal / totalFeed.wgtActivity;
													}
													else if(totalFeed.nonStdWgtActivity != 0)
													{
														fraction = utilVal / totalFeed.nonStdWgtActivity;
													}
												}
											}
										}
									}
									else
									{
										fraction = 0;
										if(!excludedFromTotal)
										{
											if((propVWBasisID == 1) && !badActVal)
											{
												if(totalYield.volActivity != 0)
												{
													fraction = actVal / totalYield.volActivity;
												}
												else if(totalYield.nonStdVolActivity != 0)
												{
													fraction = actVal / totalYield.nonStdVolActivity;
												}
											}
											else if((propVWBasisID == 0) && !badUtilVal)
											{
												if(totalYield.wgtActivity != 0)
												{
													fraction = utilVal / totalYield.wgtActivity;
												}
												else if(totalYield.nonStdWgtActivity != 0)
												{
													fraction = utilVal / totalYield.nonStdWgtActivity;
												}
											}
										}
									}
		
									cd = row.AddCell();

									// The property value comes from the shared quality source for
									// this stream, quality and period. A bad value leaves the cell
									// blank and adds nothing to the totals.
									streamQualityDATASrcRef.GetQualityValue(modelID, streamID, propQualityID, periodID, 
																ref propValue, ref badPropValue, ref propDeciNum,
																ref badPropDeciNum);
									temp = "";
									
									// Quantity-type cells add their scaled value to the total.
									// Average-type cells show the raw value with 4 decimals and
									// add value × fraction: feeds of 4.0 and 6.0 with values 0.8
									// and 0.9 give 0.32 + 0.54 = 0.86.
									if (!badPropValue)
									{
										if(qualityFlag == 0)
										{
											temp = (propValue * scaledAct).ToString("F", formatterProp);
											if((streamDirInd == 0) && isGasStream)
											{
												tempGasQualityTotal[qualityInd] += propValue * scaledAct;
											}
											else
											{
												tempQualityTotal[qualityInd] += propValue * scaledAct;
											}
										}
										else
										{
											temp = propValue.ToString("F", formatterPropA);
											if((streamDirInd == 0) && isGasStream)
											{
												tempGasQualityTotal[qualityInd] += propValue * fraction;
											}
											else
											{
												tempQualityTotal[qualityInd] += propValue * fraction;
											}
										}
									}

									cd.Text = temp;
									cd.Align = CellAlignment.AlignRight;
								}

								// The marginal value comes from the material row. "**" marks rows
								// whose marginal value the stored flag says was converted to a
								// volume basis.
								if (ugInfo.margFlag > 0)
								{
									cd = row.AddCell();
									if (vwBasisConverted)
									{
										cd.FlagText = "**";
										table.AddNote("**","Denotes Marginal Value Calculated Based on Volume");
									}
									if (!badMargVal)
									{
										temp = margVal.ToString("F", formatterPropA);
									}
									else
									{
										temp = "";
									}
									cd.Text = temp;
									cd.Align = CellAlignment.AlignRight;
								}

								//gas and nongas is different.
								if(!isGasStream)
								{
									rowNonGasList.Add(row);

									if (streamDirInd == 0)
									{
										countOil++;
									}
								}
								else
								{
									rowGasList.Add(row);

									if(streamDirInd == 0)
									{
										countGas++;
									}
								}
							}

							int innerCount;
							//gas first for feeds
							for(innerCount = 0; innerCount < 2; ++innerCount)
							{
								if(streamDirInd == 0)
								{
									if((innerCount == 0) && (rowGasList.Count > 0))
									{
										int sz = rowGasList.Count;
										
										for (int idx = 0; idx < sz; idx++)
										{
											table.AddRow((TableRow) rowGasList[idx]);
										}
									}
									else if((innerCount == 1) && (rowNonGasList.Count > 0))
									{
										int sz = rowNonGasList.Count;

										for (int idx = 0; idx < sz; idx++)
										{
											table.AddRow((TableRow) rowNonGasList[idx]);
										}
									}
									else if(innerCount != 1)
										continue;
								}
								else
								{
									if(innerCount == 0)
										continue;
									else
									{
										if(rowGasList.Count > 0)
										{
											int sz = rowGasList.Count;

											for (int idx = 0; idx < sz; idx++)
											{
												table.AddRow((TableRow) rowGasList[idx]);
											}
										}

										if(rowNonGasList.Count > 0 )
										{
											int sz = rowNonGasList.Count;

											for (int idx = 0; idx < sz; idx++)
											{
												table.AddRow((TableRow) rowNonGasList[idx]);
											}
										}
									}
								}

								// && binds tighter than ||, so a total row is written for a feed
								// block with rows or for a yield section with any rows.
								if(( streamDirInd == 0) && (innerCount == 0) && (rowGasList.Count > 0)||
									(( streamDirInd == 0) && (innerCount == 1) && (rowNonGasList.Count > 0)||
									(( streamDirInd == 1) && (rowGasList.Count + rowNonGasList.Count > 0))))
								{
									row = table.AddRow();
									row.Bold = true;
									row.AddCell();
									row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
	
									if (hasVolBaseRep || hasBothBaseRep)
									{
										row.AddCell();
										cd = row.AddCell();
										temp = "";

										if (streamDirInd == 0)
										{
											// The gas feed block shows the gas total and the
											// non-gas block shows the combined feed total, each
											// standard if any standard activity exists and
											// non-standard otherwise. The total comes from
											// TotalStreamValue, so it includes streams hidden by
											// the filter.
											if(innerCount == 0)
											{
												if(anyStdGasVolFeed)
													temp = (totalGasFeed.volActivity * 1000).ToString("N", nf);
												else if(anyNonStdGasVolFeed)
													temp = (totalGasFeed.nonStdVolActivity * 1000).ToString("N", nf);
											}
											else
											{
												if(anyStdVolFeed)
													temp = (totalFeed.volActivity * 1000).ToString("N", nf);
												else if(anyNonStdVolFeed)
													temp = (totalFeed.nonStdVolActivity * 1000).ToString("N", nf);
											}
										}
										else
										{
											// The yield volume total uses the standard figure when
											// standard activity exists or all yields are gas;
											// otherwise it uses the non-standard figure.
											if((anyStdVolYield || ugInfo.allGasYield) && (totalYield != null))
											{
												temp = (totalYield.volActivity * 1000).ToString("N", nf);
											}
											else if (!anyStdVolYield && (totalYield != null))
											{
												temp = (totalYield.nonStdVolActivity * 1000).ToString("N", nf);
											}
										}

										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;

										// yieldLosFlag 1 means a weight-based LOS yield without
										// SPG was left out of the volume totals, so the volume
										// total is marked "+".
										if((streamDirInd == 1) && (ugInfo.yieldLosFlag == 1))
										{
											cd.FlagText = "+";
											table.AddNote("+","IDS_LOS_NOT_INCLUDE");
										}

										// The percentage total is the sum of the per-row fractions
										// shown above, so rows flagged "*" or hidden by the filter
										// are not in it: two rows at 25% and 50% give 75.00.
										cd = row.AddCell();
										if (streamDirInd == 0)
										{
											if(innerCount == 0)
											{
												temp = (feedGasVolTotal * 100).ToString("F", formatterVal);
											}
											else
											{
												temp = (feedVolTotal * 100).ToString("F", formatterVal);
											}
										}
										else
										{
											temp = (feedVolTotal * 100).ToString("F", formatterVal);
										}

										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;
									}

									if (hasWgtBaseRep)
									{
										row.AddCell();
										cd = row.AddCell();
										temp = "";

										if (streamDirInd == 0)
										{
											if(innerCount == 0)
											{
												// Feed weight totals are the sums of displayed
												// stream weights, kept separately for gas and
												// non-gas. The yield weight total comes from the
												// TotalStreamValue.
												temp = (feedGasWgtTotal * 1000).ToString("N", nf);
											}
											else
											{
												temp = (feedWgtTotal * 1000).ToString("N", nf);
											}
										}
										else if(totalYield != null)
										{
											temp = (totalYield.wgtActivity * 1000).ToString("N", nf);
										}

										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;

										// yieldLosFlag 0 means a volume-based LOS yield without
										// SPG was left out of the weight totals, so the weight
										// total is marked "+".
										if((streamDirInd == 1) && (ugInfo.yieldLosFlag == 0))
										{
											cd.FlagText = "+";
											table.AddNote("+","IDS_LOS_NOT_INCLUDE");
										}

										cd = row.AddCell();

										if (streamDirInd == 0)
										{
											if(innerCount == 0)
											{
												temp = (feedGasTotalPart * 100).ToString("F", formatterVal);
											}
											else
											{
												temp = (feedTotalPart * 100).ToString("F", formatterVal);
											}
										}
										else
										{
											temp = (feedTotalPart * 100).ToString("F", formatterVal);
										}

										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;
									}

									for (int qualityInd = 0; qualityInd < ugInfo.propList.Count; ++qualityInd)
									{
										int myQualID = 0;
										int myFlag = 0;
										int myVwBasis = 0;
										double myQualMulti = 0; 
										bool myBadQualMultiplier = false;
										bool myBasisBad = false;

										cd = row.AddCell();
										propName = (string)ugInfo.propList[qualityInd];

										ugInfo.GetUnitQualityID(propName, ref myQualID, ref myFlag, ref myQualMulti,
											ref myBadQualMultiplier, ref myVwBasis, ref myBasisBad);

										// Quantity-type totals are plain sums, shown with 1
										// decimal. Average-type totals are the fraction-weighted
										// blends, shown with 4 decimals. The gas array serves the
										// gas feed block, and the other array serves non-gas feeds
										// and all yields.
										if (myFlag == 0)
										{
											if(innerCount == 0)
											{
												temp = tempGasQualityTotal[qualityInd].ToString("F", formatterProp);
											}
											else
											{
												temp = tempQualityTotal[qualityInd].ToString("F", formatterProp);
											}
										}
										else if (innerCount == 0)
										{
											temp = tempGasQualityTotal[qualityInd].ToString("F", formatterPropA);
										}
										else
										{
											temp = tempQualityTotal[qualityInd].ToString("F", formatterPropA);
										}

										cd.Align = CellAlignment.AlignRight;
										cd.Text = temp;
									}

									if (ugInfo.margFlag > 0)
									{
										cd = row.AddCell();
									}

									// With weight columns and both gas and non-gas feeds, one more
									// row combines them: the total feed weight, the sum of both
									// weight shares, and gas plus non-gas property totals.
									if (hasWgtBaseRep && streamDirInd == 0 && innerCount == 1 && rowGasList.Count > 0 && rowNonGasList.Count > 0)
									{
										row = table.AddRow();
										row.Bold = true;
										// The lone empty cell fills the first unit column. With
										// both bases, three more empty cells skip the rest of the
										// volume group and the weight unit column, so the weight
										// value and percentage land under their headings.
										row.AddCell();
										row.AddCell("Total Weight", CellAlignment.AlignLeft);
										row.AddCell();
										if (hasBothBaseRep)
										{
											cd = row.AddCell();
											cd = row.AddCell();
											cd = row.AddCell();
										}
										cd = row.AddCell();
										temp = "";
									
										if(anyStdWgtFeed)
											temp = (totalFeed.wgtActivity * 1000).ToString("N", nf);
										else if(anyNonStdWgtFeed)
											temp = (totalFeed.nonStdWgtActivity * 1000).ToString("N", nf);
										
										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;

										cd = row.AddCell();
										temp = ((feedTotalPart + feedGasTotalPart) * 100).ToString("F", formatterVal);
										cd.Text = temp;
										cd.Align = CellAlignment.AlignRight;
								
										for (int qualityInd = 0; qualityInd < ugInfo.propList.Count; ++qualityInd)
										{
											int myQualID = 0;
											int myFlag = 0;
											int myVwBasis = 0;
											double myQualMulti = 0; 
											bool myBadQualMultiplier = false;
											bool myBasisBad = false;

											cd = row.AddCell();

											propName = (string)ugInfo.propList[qualityInd];

											ugInfo.GetUnitQualityID(propName, ref myQualID, ref myFlag, ref myQualMulti,
													ref myBadQualMultiplier, ref myVwBasis, ref myBasisBad);

											gasAndNongas = tempGasQualityTotal[qualityInd] + tempQualityTotal[qualityInd];

											if (myFlag == 0)
											{
												temp = gasAndNongas.ToString("F", formatterProp);
											}
											else
											{
												temp = gasAndNongas.ToString("F", formatterPropA);
											}

											cd.Align = CellAlignment.AlignRight;
											cd.Text = temp;
										}
									}
								}

								// Each feed block ends with an empty row spanning every column,
								// which separates feeds from yields.
								if(streamDirInd == 0)
								{//empty row 
									row = table.AddRow();
									cd = row.AddCell();
									cd.Span = blankPosition;
								}
							}
						}

						//utilities.
						if (ugInfo.GetUtilityCount() > 0)
						{
							// Utility table: name, description, quantity per time, price and cost
							// per time, on the same page as the feed/yield table.
							specs = new FixPositionColumnSpec[5];
							specs[0] = new FixPositionColumnSpec(2,4);
							specs[1] = new FixPositionColumnSpec(7,31);
							specs[2] = new FixPositionColumnSpec(39,12);
							specs[3] = new FixPositionColumnSpec(52,10);
							specs[4] = new FixPositionColumnSpec(63,11);

							table = pimsReport.CreateTableData(specs);
							tables.AddExistedTable(table);
							table.StartNewPage = false;

							row = table.AddRow();
							row.AsHead = true;

							row.AddHeads(firstHeadColNames, firstHeadColAlign, true);

							double utilSum = 0;
							bool utilBadCost = false;
							for (int utilInd = 0; utilInd < ugInfo.GetUtilityCount(); ++utilInd)
							{
								ugInfo.GetUtilityDescription(utilInd, ref utilID, ref utilName, ref utilDesc);
								row = table.AddRow();
								row.AddCell(utilName, CellAlignment.AlignLeft, 1, true);
								row.AddCell(utilDesc, CellAlignment.AlignLeft, 1, true);
								cd = row.AddCell();

								// Used utilities (FeedFlag 1) show as positive and produced ones
								// as negative. A missing row leaves the quantity blank and marks
								// the cost bad.
								ugInfo.GetUtilityValue(utilID, periodID, ref feedFlag, ref activity, ref badActivity);
								if (!badActivity)
								{
									cd.Align = CellAlignment.AlignRight;
									if (feedFlag == 1)
									{
										cd.Text = (activity * 1000).ToString("N", nf);
									}
									else
									{
										cd.Text = (-activity * 1000).ToString("N", nf);
									}
								}

								Hashtable shadowValMap = null;
								DoubleValue purData;
								double shadowPrice = 0;
								bool errBadCost = false;
								string costText = "";
								cd = row.AddCell();

								// Used utilities take the period's shadow-price map when there is
								// one, and otherwise the cost/price map. If the chosen map lacks
								// the utility, the cost/price map is tried. The price is shown as
								// an absolute value with 3 decimals, and cost = price × quantity:
								// 0.5 at 20 shows 500, 20.000 and 10,000.
								if (feedFlag == 1)
								{
									if (purchaseShadowPriceMap.ContainsKey(periodID) || purtchaseConstPriceMap.ContainsKey(periodID))
									{
										if (purchaseShadowPriceMap.ContainsKey(periodID))
										{
											shadowValMap = (Hashtable) purchaseShadowPriceMap[periodID];
										}
										else
										{
											shadowValMap = (Hashtable) purtchaseConstPriceMap[periodID];
										}

										purData = null;
										if (shadowValMap.ContainsKey(utilID))
										{
											purData = (DoubleValue) shadowValMap[utilID];
										}
										else if (purtchaseConstPriceMap.ContainsKey(periodID))
										{
											shadowValMap = (Hashtable) purtchaseConstPriceMap[periodID];
											if (shadowValMap.ContainsKey(utilID))
											{
												purData = (DoubleValue) shadowValMap[utilID];
											}
										}
										else
										{
											errBadCost = true;
										}

										if (purData != null)
										{
											if (!purData.BadValue)
											{
												shadowPrice = Math.Abs(purData.Val);
												cd.Align = CellAlignment.AlignRight;
												cd.Text = shadowPrice.ToString("F", formatterLimit);

												if (!badActivity)
												{
													costText = (shadowPrice * activity * 1000).ToString("N", nf);
													utilSum += shadowPrice * activity;
												}
											}
											else
											{
												errBadCost = true;
											}
										}
										else
										{
											errBadCost = true;
										}
									}
									else
									{
										errBadCost = true;
									}
								}
								else
								{
									// Produced utilities reverse the preference, cost/price map
									// first and shadow prices as the fallback, and their cost
									// counts negative: 0.2 at 20 gives −4,000, so with the example
									// above the total would be 6,000.
									if (purchaseShadowPriceMap.ContainsKey(periodID) || purtchaseConstPriceMap.ContainsKey(periodID))
									{
										if (purtchaseConstPriceMap.ContainsKey(periodID))
										{
											shadowValMap = (Hashtable) purtchaseConstPriceMap[periodID];
										}
										else
										{
											shadowValMap = (Hashtable) purchaseShadowPriceMap[periodID];
										}

										purData = null;
										if (shadowValMap.ContainsKey(utilID))
										{
											purData = (DoubleValue) shadowValMap[utilID];
										}
										else if (purchaseShadowPriceMap.ContainsKey(periodID))
										{
											shadowValMap = (Hashtable) purchaseShadowPriceMap[periodID];
											if (shadowValMap.ContainsKey(utilID))
											{
												purData = (DoubleValue) shadowValMap[utilID];
											}
										}
										else
										{
											errBadCost = true;
										}

										if (purData != null)
										{
											if (!purData.BadValue)
											{
												shadowPrice = Math.Abs(purData.Val);
												cd.Align = CellAlignment.AlignRight;
												cd.Text = shadowPrice.ToString("F", formatterLimit);

												if (!badActivity)
												{
													costText = (-shadowPrice * activity * 1000).ToString("N", nf);
													utilSum += -shadowPrice * activity;
												}
											}
											else
											{
												errBadCost = true;
											}
										}
										else
										{
											errBadCost = true;
										}
									}
									else
									{
										errBadCost = true;
									}
								}
								row.AddCell(costText, CellAlignment.AlignRight);
								// One bad price or quantity blanks the utility total, because a
								// partial sum would be misleading.
								if (errBadCost || badActivity)
								{
									utilBadCost = true;
								}
							}
							row = table.AddRow();
							row.Bold = true;
							row.AddCell();
							row.AddCell(GetResourceString("Total"), CellAlignment.AlignLeft);
							row.AddCell();
							row.AddCell();
							cd = row.AddCell();
							if (!utilBadCost)
							{
								cd.Align = CellAlignment.AlignRight;
								cd.Text = (utilSum * 1000).ToString("N", nf);
							}
						}

						//capacities.
						if (ugInfo.GetCapacityCount() > 0)
						{
							// Capacity table: minimum, used and maximum, all ×1000. Used capacity
							// is negated when the row's FeedFlag is not 1. Missing bounds leave
							// their cells blank.
							specs = new FixPositionColumnSpec[5];
							specs[0] = new FixPositionColumnSpec(2,4);
							specs[1] = new FixPositionColumnSpec(7,21);
							specs[2] = new FixPositionColumnSpec(39,11);
							specs[3] = new FixPositionColumnSpec(52,11);
							specs[4] = new FixPositionColumnSpec(64,11);

							table = pimsReport.CreateTableData(specs);
							tables.AddExistedTable(table);
							table.StartNewPage = false;

							row = table.AddRow();
							row.AsHead = true;

							row.AddHeads(outputFirstHeadColName, outputFirstHeadColAlign, true);

							for (int capInd = 0; capInd < ugInfo.GetCapacityCount(); ++capInd)
							{
								ugInfo.GetCapacityDescription(capInd, ref capID, ref capName, ref capDesc);
								row = table.AddRow();
								row.AddCell(capName, CellAlignment.AlignLeft, 1, true);
								row.AddCell(capDesc, CellAlignment.AlignLeft, 1, true);

								ugInfo.GetCapacityValue(capID, periodID, ref feedFlag, ref activity, 
															ref badActivity, ref minVal, ref badMinVal, 
															ref maxVal, ref badMaxVal);

								cd = row.AddCell();
								if (!badMinVal)
								{
									cd.Text = (minVal * 1000).ToString("N", nf);
									cd.Align = CellAlignment.AlignRight;
								}
								cd = row.AddCell();
								if (!badActivity)
								{
									if (feedFlag == 1)
									{
										cd.Text = (activity * 1000).ToString("N", nf);
									}
									else
									{
										cd.Text = (-activity * 1000).ToString("N", nf);
									}
									cd.Align = CellAlignment.AlignRight;
								}
								cd = row.AddCell();
								if (!badMaxVal)
								{
									cd.Text = (maxVal * 1000).ToString("N", nf);
									cd.Align = CellAlignment.AlignRight;
								}
							}
						}

						//process limits.
						if (ugInfo.GetProcessLimitCount() > 0)
						{
							specs = new FixPositionColumnSpec[5];
							specs[0] = new FixPositionColumnSpec(2,11);
							specs[1] = new FixPositionColumnSpec(14,21);
							specs[2] = new FixPositionColumnSpec(39,11);
							specs[3] = new FixPositionColumnSpec(52,11);
							specs[4] = new FixPositionColumnSpec(64,11);
							table = pimsReport.CreateTableData(specs);
							tables.AddExistedTable(table);
							table.StartNewPage = false;

							row = table.AddRow();
							row.AsHead = true;

							row.AddHeads(prHeadColNames, prHeadColAlign, true);

							for (int prInd = 0; prInd < ugInfo.GetProcessLimitCount(); ++prInd)
							{
								// A process limit tied to a quality is named "<property> in <limit
								// tag>" using idNameMap. An unknown quality ID leaves the property
								// part empty, giving " in <tag>".
								ugInfo.GetProcessLimitDescription(prInd, ref pcID, ref pcName, ref pcDesc, ref qualityID);
								row = table.AddRow();

								string limitName = pcName;
								if (qualityID != -1)
								{
									if (idNameMap.ContainsKey(qualityID))
									{
										limitName = ((GeneralProperty)idNameMap[qualityID]).PropertyName;
									}
									else
									{
										limitName = "";
									}

									limitName = limitName + " " + GetResourceString("in") + " " + pcName;
								}

								row.AddCell(limitName, CellAlignment.AlignLeft, 1, true);//process capacity
								row.AddCell(pcDesc, CellAlignment.AlignLeft, 1, true);//unit tag

								ugInfo.GetProcessLimitValue(pcID, periodID, ref reportFlag, ref activity, 
																ref badActivity, ref minVal, ref badMinVal, 
																ref maxVal, ref badMaxVal);

								cd = row.AddCell();
								// Values are shown only when the limit's ReportFlag is 1 (a
								// missing flag counts as 1). They are unscaled, with 3 decimals.
								if ((reportFlag == 1) && !badMinVal)
								{
									cd.Text = minVal.ToString("F", formatterLimit);
									cd.Align = CellAlignment.AlignRight;
								}
								cd = row.AddCell();
								if ((reportFlag == 1) && !badActivity)
								{
									cd.Text = activity.ToString("F", formatterLimit);
									cd.Align = CellAlignment.AlignRight;
								}
								cd = row.AddCell();
								if ((reportFlag == 1) && !badMaxVal)
								{
									cd.Text = maxVal.ToString("F", formatterLimit);
									cd.Align = CellAlignment.AlignRight;
								}
							}
						}

						//p rows.
						if (ugInfo.GetPRowCount() > 0)
						{
							// Parameter table: the P-row text and its value.
							specs = new FixPositionColumnSpec[2];
							specs[0] = new FixPositionColumnSpec(2,21);
							specs[1] = new FixPositionColumnSpec(24,13);
							table = pimsReport.CreateTableData(specs);
							tables.AddExistedTable(table);
							table.StartNewPage = false;

							row = table.AddRow();
							row.AsHead = true;

							row.AddHeads(disHeadColNames, disHeadColAlign, true);

							for (int j = 0; j < ugInfo.GetPRowCount(); ++j)
							{
								ugInfo.GetPRowDescription(j, ref unitID, ref prowID, ref prowName, ref prowDesc);
								row = table.AddRow();
								row.AddCell(prowDesc, CellAlignment.AlignLeft, 1, true);

								ugInfo.GetPRowValue(unitID, prowID, periodID, ref typeID, ref activity, 
																	ref badActivity, ref deciNum, ref badDeciNum);
								cd = row.AddCell();
								// Only P-rows with type above 1 and a valid value and decimal
								// count are shown; they use the row's own decimal count. The
								// shared formatter is reset on every row, so its digits always
								// belong to the row just written.
								if (typeID > 1 && !badActivity && !badDeciNum)
								{
									formatterLimit2.NumberDecimalDigits = deciNum;
									cd.Text = activity.ToString("N", formatterLimit2);
									cd.Align = CellAlignment.AlignRight;
								}
							}
						}
						// remove all pages for submodel unit if no activity
						if (hasVolBaseRep && ((totalFeed == null || (Math.Abs(totalFeed.volActivity / 1000) < PimsDataSource.DEFAULT_PRECISION &&
							Math.Abs(totalFeed.nonStdVolActivity / 1000) < PimsDataSource.DEFAULT_PRECISION)) &&
							(totalGasFeed == null || (Math.Abs(totalGasFeed.volActivity / 1000) < PimsDataSource.DEFAULT_PRECISION &&
							Math.Abs(totalGasFeed.nonStdVolActivity / 1000) < PimsDataSource.DEFAULT_PRECISION)) &&
							(totalYield == null || (Math.Abs(totalYield.volActivity / 1000) < PimsDataSource.DEFAULT_PRECISION && 
							Math.Abs(totalYield.nonStdVolActivity / 1000) < PimsDataSource.DEFAULT_PRECISION))) ||
							(hasWgtBaseRep && !hasVolBaseRep &&
							(totalFeed == null || (Math.Abs(totalFeed.wgtActivity / 1000) < PimsDataSource.DEFAULT_PRECISION &&
							Math.Abs(totalFeed.nonStdWgtActivity / 1000) < PimsDataSource.DEFAULT_PRECISION)) &&
							(totalYield == null || (Math.Abs(totalYield.wgtActivity / 1000) < PimsDataSource.DEFAULT_PRECISION && 
							Math.Abs(totalYield.nonStdWgtActivity / 1000) < PimsDataSource.DEFAULT_PRECISION))))
						{
							// ReportFlag 2 keeps an inactive entry's page but empties the
							// feed/yield table, leaving the later tables in place. Any other flag
							// removes every table added for this unit-period, counting down from
							// the end to oldCount.
							if (ugInfo.reportFlag != 2)
							{
								for (int idx = tables.Count - 1; idx >= oldCount; idx--)
								{
									tables.RemoveTable(idx);
								}
							}
							else if (tables.Count > oldCount)
							{
								tables.GetTable(oldCount).Clear();
							}
						}
					}
				}
				return tables;
			}
		}

		protected TableDataList GetAcrossProcessSubmodelTables(IPimsTableReport pimsReport, int modelID, 
																	AcrossReportType acrossReportType)
		{
			lock (this)
			{
				// The across report shows one base only, lays out periods as columns and ends with
				// an average (Rate) or a total (PeriodTotal). Units, groups and loading follow the
				// down report, except that properties and the utility price maps are not loaded.
				string timeUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");
				string volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string wgtUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");

				int vwBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
				double reportValueFilter = solutionInfo.GetDoubleSetting(solutionID, caseID, modelID, "SubmodelReportValueFilter");

				System.Globalization.NumberFormatInfo nf = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nf.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo formatterVal = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				formatterVal.NumberDecimalDigits = 2;
				System.Globalization.NumberFormatInfo formatterDeci = (System.Globalization.NumberFormatInfo) ((IHasNumberFormat)pimsReport).NumberFormat.Clone();

				ReportBaseType reportBaseType = (ReportBaseType)solutionInfo.GetIntegerSetting(solutionID, caseID, modelID, "SUBREP");

				// "Both" is reduced to one base using the model's VW basis: 1 picks volume, and
				// anything else picks weight.
				if(reportBaseType == ReportBaseType.Both)
				{
					if(vwBasisID == 1)
					{
						reportBaseType = ReportBaseType.Volumn;    
					}
					else
					{
						reportBaseType = ReportBaseType.Weight;
					}
				}

				//group unit ids already put into the order list
				Hashtable duplicateMap = new Hashtable(30);
				//group unit id / unitgroupinfo
				Hashtable unitGroupMap = new Hashtable(30);
				//to handle report order
				ArrayList orderUnitInfoList = new ArrayList(100);
				//unit id / unitgroupinfo
				Hashtable recordedUnitMap = new Hashtable(100);
				//member unit id / group unit id
				Hashtable updateUnitIDMap = new Hashtable(100);
				//unit id / unit tag and description
				Hashtable uName = new Hashtable(100);

				DataRow[] groupUnitMemberRows;
				DataRow[] unitRows;
				UnitGroupInfo tempUGI;

				int unitID = 0;
				int reportFlag = 0;

				//get group unit member
				groupUnitMemberRows = DoNodeFiltering("PrGroupUnitMember", modelID, null);
				// Same group-membership pass as in the down report: a member maps to its first
				// group, and groups are placed in the order of their first reported member.
				foreach(DataRow aRow in groupUnitMemberRows)
				{
					int groupUnitID;
					int memberUnitID;
					string description;

					if((!aRow.IsNull(3)) && (!aRow.IsNull(7)) && (!aRow.IsNull(5)))
					{
						groupUnitID = (int) aRow[3];
						memberUnitID = (int) aRow[7];

						if(!unitGroupMap.ContainsKey(groupUnitID))
						{
							tempUGI = new UnitGroupInfo();
							tempUGI.tag = (string) aRow[5];
							if(!aRow.IsNull(6))
							{
								description = (string) aRow[6];
							}
							else
							{
								description = "";
							}
							tempUGI.description = description;
							tempUGI.margFlag = 0;
							unitGroupMap.Add(groupUnitID, tempUGI);
						}
						else
						{
							tempUGI = (UnitGroupInfo) unitGroupMap[groupUnitID];
						}
						//It's from, group unit member table
						if(!tempUGI.unitMembers.ContainsKey(memberUnitID))
						{
							tempUGI.unitMembers.Add(memberUnitID, memberUnitID);		
						}
						if(!updateUnitIDMap.ContainsKey(memberUnitID))
						{
							updateUnitIDMap.Add(memberUnitID, groupUnitID);
						}
					}
				}

				unitRows = DoNodeFiltering("PrUnit", modelID, null);
				// Same unit pass as in the down report, except that a group's reportFlag is not
				// updated from its members, so groups keep the default of 1.
				foreach(DataRow aRow in unitRows)
				{
					string tag;

					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(7)))
					{
						unitID = (int) aRow[3];
						reportFlag = (short) aRow[7];

						if(reportFlag == 0)
							continue;
					
						if(!updateUnitIDMap.ContainsKey(unitID))
						{
							if(!recordedUnitMap.ContainsKey(unitID))
							{
								tempUGI = new UnitGroupInfo();

								if((!aRow.IsNull(9)) && ((short) aRow[9] == 1))
								{
									if(!aRow.IsNull(5))
									{
										tag = (string) aRow[5];
									}
									else
									{
										tag = "";
									}
									tempUGI.tag = tag;
								}
								else
								{//From unit table
									tempUGI.tag = (string) aRow[4];
									if(!aRow.IsNull(5))
									{
										tag = (string) aRow[5];
									}
									else
									{
										tag = "";
									}
									tempUGI.description = tag;
								}
								tempUGI.margFlag = 0;
								if(!aRow.IsNull(8))
								{
									tempUGI.margFlag = (short) aRow[8];
								}
								//report flags is from unit table
								tempUGI.reportFlag = reportFlag;

								recordedUnitMap.Add(unitID, tempUGI);
								orderUnitInfoList.Add(tempUGI);
							}
						}
						else
						{
							int updatedID = (int) updateUnitIDMap[unitID];
							if(unitGroupMap.ContainsKey(updatedID))
							{
								tempUGI = (UnitGroupInfo) unitGroupMap[updatedID];

								if(!aRow.IsNull(8))
								{
									//from unit table
									if(tempUGI.margFlag == 0)
										tempUGI.margFlag = (short) aRow[8];
								}
								if(!duplicateMap.ContainsKey(updatedID))
								{
									orderUnitInfoList.Add(tempUGI);
									duplicateMap.Add(updatedID, updatedID);
								}
							}
						}
						if(!uName.ContainsKey(unitID))
						{
							tag = (string)aRow[4];
							if (!aRow.IsNull(5))
							{
								tag += "  ";
								tag += (string)aRow[5];
							}
							uName.Add(unitID, tag);
						}
					}
				}
				// Same split as in the down report: unit-level rows fill stand-alone units only,
				// and limits and P-rows are sent through updateUnitIDMap.
				GetUnitMaterials(modelID, ref recordedUnitMap, false);
				GetUnitMaterials(modelID, ref unitGroupMap, true);
				GetUnitUtilities(modelID, ref recordedUnitMap, false);
				GetUnitUtilities(modelID, ref unitGroupMap, true);
				GetUnitCapacities(modelID, ref recordedUnitMap, false);
				GetUnitCapacities(modelID, ref unitGroupMap, true);
				GetUnitProcessLimits(modelID, ref recordedUnitMap, ref unitGroupMap, updateUnitIDMap);
				GetUnitParameters(modelID, ref recordedUnitMap, ref unitGroupMap, updateUnitIDMap);

				if(dataSrcRefList[4] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialBalanceDataSrc"));
				}

				// If the material-balance query fails, the whole section returns null.
				bool hasQueried = dataSrcRefList[4].DoQuery("PrMaterialBalance");
				if(!hasQueried)
					return null;

				TableDataList tables = new TableDataList();
				TableData table;
				TableRow row;
				TableCell cd;

				UnitOfMeasureInfo uomInfoDataSrcRef = (UnitOfMeasureInfo) dataSrcRefList[2];
				StreamDataSrc streamDataSrcRef = (StreamDataSrc) dataSrcRefList[3];
				StreamQualityDataSrc streamQualityDATASrcRef = (StreamQualityDataSrc) dataSrcRefList[0];
				MaterialBalanceDataSrc materialBalanceDataSrcRef = (MaterialBalanceDataSrc) dataSrcRefList[4];

				Hashtable idNameMap = null;
				streamQualityDATASrcRef.GetQualityIDTagMap(modelID, ref idNameMap);
				int spg = streamQualityDATASrcRef.GetSPGID();
				int numOfPeriods = periodIDs.Length;

				string title = GetResourceString("Process Submodel Summary");
				string anchorName = "Process_Submodel_Summary";
				string bottomTitle2;
				// The heading, anchor and sub-anchor suffix depend on the mode, so Rate and
				// PeriodTotal sections get distinct TOC targets.
				if (acrossReportType == AcrossReportType.Rate)
				{
					title = title + " -- " + GetResourceString("Units") + "/" + timeUnit;
					anchorName += "_Rate";
					bottomTitle2 = "_Rate";
				}
				else
				{
					title = title + " -- " + GetResourceString("Period Total");
					anchorName += "_PeriodTotal";
					bottomTitle2 = "_PeriodTotal";
				}
				string bottomTitle = "Submodel_";
				string groupType;
				string temp = "";
				TocItem tableToc;

				int pageNumber = 1;
				int streamID = -1;
				int utilID = -1;
				int capID = -1;
				int prowID = -1;
				int pcID = -1;
				int qualityID = -1;
				int periodID;
				int feedFlag = 0;
				int deciNum = -1;
				int typeID = 1;
				bool badDeciNum = false;
				double activity = 0;
				bool badActivity = false;
				double margVal = 0;
				bool badMargVal = false;
				double minVal = 0;
				double maxVal = 0;
				bool badMinVal = false;
				bool badMaxVal = false;
				double conversFactor = 1.0;

				string streamName = "";
				string utilName = "";
				string capName = "";
				string prowName = "";
				string pcName = "";
				string streamDesc = "";
				string utilDesc = "";
				string capDesc = "";
				string prowDesc = "";
				string pcDesc = "";
				bool isLos = false;
				double qualVal = 0;
				double qualDeciNum = 0;
				bool bQualBad = false;
				bool bQualDeciBad = false;

				// The feed/yield table has name, name, unit, one column per period and a final
				// column, so 4 + periods columns. The other tables drop the unit column, so the em
				// arrays have 3 + periods entries. s and s2 are the first period column in each
				// layout.
				string[] firstHeadColNames = new string[4+numOfPeriods];
				string[] firstHeadColUnits = new string[4+numOfPeriods];
				CellAlignment[] firstHeadColAlign = new CellAlignment[4+numOfPeriods];
				string[] emFirstHeadColNames = new string[3+numOfPeriods];
				string[] emFirstHeadColUnits = new string[3+numOfPeriods];
				CellAlignment[] emFirstHeadColAlign = new CellAlignment[3+numOfPeriods];
				firstHeadColNames[0] = firstHeadColNames[1] = GetResourceString("Process Feeds");
				firstHeadColUnits[0] = firstHeadColUnits[1] = firstHeadColUnits[2] = "";
				firstHeadColNames[2] =  GetResourceString("Units");
				firstHeadColAlign[0] = firstHeadColAlign[1] = firstHeadColAlign[2] = CellAlignment.AlignLeft;
				emFirstHeadColAlign[0] = emFirstHeadColAlign[1] =  CellAlignment.AlignLeft;
				int s = 3;
				int s2 = 2;
				double totalDays = 0;
				double[] daysArray = new double[numOfPeriods];
				for (int j = 0; j < numOfPeriods; j++)
				{
					firstHeadColAlign[s + j] = CellAlignment.AlignRight;
					emFirstHeadColAlign[s2 + j] = CellAlignment.AlignRight;
					// Day counts are summed into totalDays, which weights the averages. In
					// PeriodTotal mode each heading shows the days cut to an integer: 30.5 days is
					// shown as "30 " followed by the time unit.
					daysArray[j] = solutionInfo.PeriodDays(solutionID, caseID, j);
					totalDays += daysArray[j];
					firstHeadColNames[s + j] = solutionInfo.PeriodDescription(solutionID, caseID, j);
					firstHeadColUnits[s + j] = "";
					emFirstHeadColNames[s2 + j] = solutionInfo.PeriodDescription(solutionID, caseID, j);
					emFirstHeadColUnits[s2 + j] = "";
					if (acrossReportType == AcrossReportType.PeriodTotal)
					{
						firstHeadColUnits[s + j] =  ((int)daysArray[j]).ToString() + " " + timeUnit;
						emFirstHeadColUnits[s2 + j] = ((int)daysArray[j]).ToString() + " " + timeUnit;
					}
				}
				// The last column is "Average" for Rate, and "Total" with the summed days for
				// PeriodTotal.
				if (acrossReportType == AcrossReportType.Rate)
				{
					firstHeadColNames[s + numOfPeriods] = GetResourceString("Average");
					firstHeadColUnits[s + numOfPeriods] = "";
					emFirstHeadColNames[s2 + numOfPeriods] = GetResourceString("Average");
					emFirstHeadColUnits[s2 + numOfPeriods] = "";
				}
				else if (acrossReportType == AcrossReportType.PeriodTotal)
				{
					firstHeadColNames[s + numOfPeriods] = GetResourceString("Total");
					firstHeadColUnits[s + numOfPeriods] = ((int)totalDays).ToString() + " " + timeUnit;
					emFirstHeadColNames[s2 + numOfPeriods] = GetResourceString("Total");
					emFirstHeadColUnits[s2 + numOfPeriods] = ((int)totalDays).ToString() + " " + timeUnit;
				}
				else
				{
					firstHeadColNames[s + numOfPeriods] = "";
					firstHeadColUnits[s + numOfPeriods] = "";
					emFirstHeadColNames[s2 + numOfPeriods] = "";
					emFirstHeadColUnits[s2 + numOfPeriods] = "";
				}
				firstHeadColAlign[s + numOfPeriods] = CellAlignment.AlignRight;
				emFirstHeadColAlign[s2 + numOfPeriods] = CellAlignment.AlignRight;
				bool first = true;
		
				//loop each unit
				for (int idx = 0; idx < orderUnitInfoList.Count; idx++)
				{
					tempUGI = (UnitGroupInfo) orderUnitInfoList[idx];
					if (tempUGI.unitMembers.Count > 0)
					{
						groupType = GetResourceString("Group:"); 
					}
					else
					{
						groupType = GetResourceString("Submodel:");
					}

					// Fixed columns at 1, 6 and 28, then periods every 12 positions from 39, each
					// 11 wide: with 3 periods they sit at 39, 51 and 63, and the final column at
					// 75.
					FixPositionColumnSpec[] specs = new FixPositionColumnSpec[4 + numOfPeriods];

					specs[0] = new FixPositionColumnSpec(1,4);
					specs[1] = new FixPositionColumnSpec(6,21);
					specs[2] = new FixPositionColumnSpec(28,10);

					int primer = 39;
					for (int j = 0; j < numOfPeriods; j++)
					{			
						specs[3 + j] = new FixPositionColumnSpec(primer + j*12, 11);
					}
					specs[3 + numOfPeriods] = new FixPositionColumnSpec(primer + numOfPeriods*12,11);

					table = pimsReport.CreateTableData(specs);
					tables.AddExistedTable(table);

					// Only the very first table gets the section anchor. Every entry gets an
					// indented sub-anchor "Submodel_" + tag + mode suffix, with page numbers
					// counted one per entry.
					if (first)
					{
						tableToc = new TocItem();
						tableToc.TextName = title;
						tableToc.AnchorName = anchorName;
						pageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						tableToc.PageNumber = pageNumber;
						table.Anchor = tableToc;

						first = false;
					}

					tableToc = new TocItem();

					temp = tempUGI.tag + " " + tempUGI.description;
					tableToc.TextName = temp;

					temp = bottomTitle;
					temp = temp + tempUGI.tag + bottomTitle2;
					tableToc.AnchorName = temp;
					tableToc.PageNumber = pageNumber;
					tableToc.Indent = 4;
					table.SubAnchor = tableToc;

					pageNumber++;
					table.Title = title;
					temp = groupType + " "  + tempUGI.tag + " " + tempUGI.description;
					table.AddSubTitle(temp);

					// Each member unit of a group is listed as an extra subtitle line using its
					// "Tag  Description" text.
					foreach(int tuID in tempUGI.unitMembers.Keys)
					{
						if(uName.ContainsKey(tuID))
						{
							table.AddSubTitle(GetResourceString("Submodel:") + " " + uName[tuID]);
						}
					}
					TotalStreamValue totalFeed = null;

					//loop all feed and yield rows
					for (int pass = 0; pass < 2; ++pass)
					{
						TotalStreamValue totalVal = null;
	
						if (pass == 1)
						{
							// The shared heading array is rewritten for each pass, so its first
							// two entries must be set before every AddHeads call.
							firstHeadColNames[0] = firstHeadColNames[1] = GetResourceString("Process Yields");
							firstHeadColUnits[0] = firstHeadColUnits[1] = "";
						}
						else
						{
							firstHeadColNames[0] = firstHeadColNames[1] = GetResourceString("Process Feeds");
							firstHeadColUnits[0] = firstHeadColUnits[1] = "";
						}

						row = table.AddRow();
						row.AsHead = true;
						row.AddHeads(firstHeadColNames, firstHeadColUnits, firstHeadColAlign, true);
						string units = "";
						string unitsFirstNote = "";
						string baseUnits = "";
						bool anyStdActivity = false;

						int streamCount;
						if (pass == 0)
						{
							streamCount = tempUGI.GetFeedStreamCount();
						}
						else
						{
							streamCount = tempUGI.GetYieldStreamCount();
						}
						// These sums collect day-weighted row totals. Standard holds rows in the
						// base unit and non-standard holds the rest; the final column of the total
						// row shows one of them.
						double totalStdTotal = 0;
						double totalNonStdTotal = 0;
						for (int streamInd = 0; streamInd < streamCount; ++streamInd)
						{
							if (pass == 0)
							{
								tempUGI.GetFeedStreamDescription(streamInd, ref streamID, ref streamName, ref streamDesc);
							}
							else
							{
								tempUGI.GetYieldStreamDescription(streamInd, ref streamID, ref streamName, ref streamDesc, ref isLos);
							}
							row = table.AddRow();
							row.AddCell(streamName, CellAlignment.AlignLeft, 1, true);
							row.AddCell(streamDesc, CellAlignment.AlignLeft, 1, true);

							// The unit shown is the stream's volume or weight unit, and baseUnits
							// is VOL or WGT to match.
							if(reportBaseType == ReportBaseType.Volumn)
							{
								units = uomInfoDataSrcRef.GetUOM(modelID, streamID, 1);
								baseUnits = volUnit;
							}
							else
							{
								units = uomInfoDataSrcRef.GetUOM(modelID, streamID, 0);
								baseUnits = wgtUnit;
							}
							
							cd = row.AddCell(units, CellAlignment.AlignLeft, 1, true);

							// anyStdActivity turns true once any non-gas stream in this section is
							// in the base unit. That choice then decides between standard and
							// non-standard figures in the total row.
							if(!streamDataSrcRef.IsStreamGas(modelID, streamID) && units.Equals(baseUnits))
							{
								anyStdActivity = true;
							}

							// A stream whose unit differs from the base, or whose gas status
							// differs from the yields' all-gas state, is flagged "*", in both
							// passes. The first such unit is remembered in unitsFirstNote.
							if((baseUnits != units) || ((baseUnits == units) && ((!tempUGI.allGasYield && streamDataSrcRef.IsStreamGas(modelID, streamID)) 
								|| (tempUGI.allGasYield && !streamDataSrcRef.IsStreamGas(modelID, streamID)))))
							{
								cd.FlagText = "*";
								table.AddNote("*", "IDS_NOT_INCLUDED_TOTAL");
								if(unitsFirstNote == "")
								{
									unitsFirstNote = units;
								}
							}

							bool anyAboveFilter = false;
							bool anyBadValue = false;
							bool vwBasisConverted = false;
							double rowtotal = 0.0;
							for (int periodInd = 0; periodInd < numOfPeriods; ++periodInd)
							{
								periodID = periodIDs[periodInd];
								if (pass == 0)
								{
									tempUGI.GetFeedStreamValue(streamID, periodID, ref activity, ref badActivity,
										ref margVal, ref badMargVal, ref vwBasisConverted);
								}
								else
								{
									tempUGI.GetYieldStreamValue(streamID, periodID, ref activity, ref badActivity,
										ref margVal, ref badMargVal, ref vwBasisConverted);
								}

								// The filter is tested on the raw activity before any conversion,
								// with a strict comparison: a row is kept only if some period
								// exceeds the filter, and a value exactly equal to it does not
								// count.
								if(Math.Abs(activity) > reportValueFilter)
									anyAboveFilter = true;

								bool qualityExists = false;
								// The SPG check is made only for LOS streams. Other streams leave
								// qualityExists false, but the LOS branches below ignore it for
								// them.
								if (isLos && streamQualityDATASrcRef.GetQualityValue(modelID, streamID, spg, periodID,
									ref qualVal, ref bQualBad, ref qualDeciNum, ref bQualDeciBad))
								{
									qualityExists = true;
								}

								double margValue = 0;
								double stdMargVal = 0;
								double unitMargVal = 0;
								bool unitMargValBad = false;
								bool badStdMargVal = false;
								bool fromBack = false;
								bool badMarginalValue = false;
								int streamVWBasisID = 1;
								int spgID = 0;
								materialBalanceDataSrcRef.GetMaterialBalanceData(periodID, modelID, streamID,
									ref unitMargVal, ref fromBack, ref margValue, 
									ref unitMargValBad, ref streamVWBasisID, ref stdMargVal,
									ref badStdMargVal, ref spgID, ref badMarginalValue);

								// Converts only when the stream's basis differs from the report
								// base. A weight-based stream in a volume report is divided by
								// VTW, and a zero factor marks it bad. A LOS yield without SPG
								// instead takes feed volume minus yield volume from the period
								// totals.
								if(reportBaseType == ReportBaseType.Volumn)
								{
									if((streamVWBasisID != 1) && !badActivity)
									{
										if(isLos && (pass == 1) && !qualityExists)
										{
											totalFeed = (TotalStreamValue) tempUGI.periodFeedTotalMap[periodID];
											totalVal = (TotalStreamValue) tempUGI.periodYieldTotalMap[periodID];
											if((totalFeed != null) && !totalFeed.badVolActivity && (totalVal != null) && !totalVal.badVolActivity)
											{
												activity = totalFeed.volActivity - totalVal.volActivity;
											}
											else
											{
												badActivity = true;
											}
										}
										else
										{
											conversFactor = uomInfoDataSrcRef.GetVTW(modelID, periodID, streamID);
											if(conversFactor != 0)
											{
												activity /= conversFactor;
											}
											else
											{
												badActivity = true;
											}
										}
									}
								}
								else if((reportBaseType == ReportBaseType.Weight) && (streamVWBasisID == 1) && !badActivity)
								{
									// A volume-based stream in a weight report is multiplied by
									// VTW, so a zero factor yields 0 rather than a bad cell. A LOS
									// yield without SPG takes feed weight minus yield weight.
									if(isLos && (pass == 1) && !qualityExists)
									{
										totalFeed = (TotalStreamValue) tempUGI.periodFeedTotalMap[periodID];
										totalVal = (TotalStreamValue) tempUGI.periodYieldTotalMap[periodID];
										if((totalFeed != null) && !totalFeed.badWgtActivity && (totalVal != null) && !totalVal.badWgtActivity)
										{
											activity = totalFeed.wgtActivity - totalVal.wgtActivity;
										}
										else
										{
											badActivity = true;
										}
									}
									else
									{
										conversFactor = uomInfoDataSrcRef.GetVTW(modelID, periodID, streamID);
										activity *= conversFactor;
									}
								}

								// Rate cells show activity × 1000, and PeriodTotal cells multiply
								// by the period's days as well. The day-weighted amount
								// accumulates for the final column either way.
								if (!badActivity)
								{
									if (acrossReportType == AcrossReportType.Rate)
									{
										temp = (activity * 1000).ToString("N", nf);
									}
									else if (acrossReportType == AcrossReportType.PeriodTotal)
									{
										temp = (activity * daysArray[periodInd] * 1000).ToString("N", nf);
									}

									rowtotal += activity * daysArray[periodInd];
								}
								else
								{
									temp = "";
									anyBadValue = true;
								}
								row.AddCell(temp, CellAlignment.AlignRight);
							}

							cd = row.AddCell();
							cd.Align = CellAlignment.AlignRight;
							// Rate shows the day-weighted average and PeriodTotal shows the sum:
							// 2.0 over 30 days and 3.0 over 31 days give 153 in total, so the
							// average is 153/61 ≈ 2.508, shown as 2,508, and the total is 153,000.
							// One bad period blanks this cell and keeps the row out of the section
							// totals.
							if (!anyBadValue)
							{
								if (acrossReportType == AcrossReportType.Rate)
								{
									cd.Text = (rowtotal / totalDays * 1000).ToString("N", nf);
								}
								else if(acrossReportType == AcrossReportType.PeriodTotal)
								{
									cd.Text = (rowtotal * 1000).ToString("N", nf);
								}

								// The row joins the standard sum when its unit equals the base,
								// even for a gas stream that was flagged "*".
								if(baseUnits == units)
								{
									totalStdTotal += rowtotal;
								}
								else
								{
									totalNonStdTotal += rowtotal;
								}
							}

							// A row with no period above the filter is removed after being built,
							// so its values never reached the section sums, but any "*" note it
							// added to the table stays.
							if (!anyAboveFilter)
							{
								table.RemoveRow(table.Count - 1);
							}
						}
						
						//total row.
						row = table.AddRow();
						row.Bold = true;
						row.AddCell();
						row.AddCell("Total", CellAlignment.AlignLeft);
						row.AddCell();

						for (int i = 0; i < numOfPeriods; ++i)
						{
							periodID = periodIDs[i];
							if (pass == 0)
							{
								totalVal = (TotalStreamValue) tempUGI.periodFeedTotalMap[periodID];
								totalFeed = totalVal;
							}
							else
							{
								totalVal = (TotalStreamValue) tempUGI.periodYieldTotalMap[periodID];
								totalFeed = (TotalStreamValue) tempUGI.periodFeedTotalMap[periodID];
							}

							cd = row.AddCell();

							// In a volume report the yield section shows the yield totals only
							// when the model's basis is volume, and otherwise shows the feed
							// totals. The weight branch mirrors this for basis 0. Standard or
							// non-standard figures follow anyStdActivity.
							if(reportBaseType == ReportBaseType.Volumn)
							{
								TotalStreamValue shownTotal = (vwBasisID == 1) ? totalVal : totalFeed;
								if (shownTotal != null)
								{
									if (anyStdActivity)
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											temp = (shownTotal.volActivity * 1000).ToString("N", nf);
										}
										else
										{
											temp = (shownTotal.volActivity * daysArray[i] * 1000).ToString("N", nf);
										}
									}
									else if (acrossReportType == AcrossReportType.Rate)
									{
										temp = (shownTotal.nonStdVolActivity * 1000).ToString("N", nf);
									}
									else
									{
										temp = (shownTotal.nonStdVolActivity * daysArray[i] * 1000).ToString("N", nf);
									}
								}
								else
								{
									temp = "";
								}
							}
							else
							{
								TotalStreamValue shownTotal = (vwBasisID == 0) ? totalVal : totalFeed;
								if (shownTotal != null)
								{
									if (anyStdActivity)
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											temp = (shownTotal.wgtActivity * 1000).ToString("N", nf);
										}
										else
										{
											temp = (shownTotal.wgtActivity * daysArray[i] * 1000).ToString("N", nf);
										}
									}
									else if (acrossReportType == AcrossReportType.Rate)
									{
										temp = (shownTotal.nonStdWgtActivity * 1000).ToString("N", nf);
									}
									else
									{
										temp = (shownTotal.nonStdWgtActivity * daysArray[i] * 1000).ToString("N", nf);
									}
								}
								else
								{
									temp = "";
								}
							}

							cd.Text = temp;
							cd.Align = CellAlignment.AlignRight;
							// With no standard activity, the non-standard total counts rows in the
							// first flagged unit, so their "*" is cleared by walking up from the
							// last row to the heading row. The walk repeats for every period but
							// changes nothing after the first time.
							if (!anyStdActivity)
							{//rows in the first non standard unit are included in the total
								int unitColumn = 2;
								for (int rowInd = table.Count; rowInd > 0; rowInd--)
								{
									TableRow tempRow = table.GetRow(rowInd - 1);
									TableCell tempCell = tempRow.GetCell(unitColumn);
									if (tempCell.FlagText == "*" && unitsFirstNote == tempCell.Text)
									{
										tempCell.FlagText = "";
									}
									if (tempRow.AsHead)
									{
										break;
									}
								}
							}
						}

						cd = row.AddCell();
						cd.Align = CellAlignment.AlignRight;

						// The final total comes from the row sums collected above, so it covers
						// only rows shown without bad values, unlike the per-period cells, which
						// come from TotalStreamValue.
						if(anyStdActivity)
						{
							if(acrossReportType == AcrossReportType.Rate)
							{
								cd.Text = (totalStdTotal / totalDays * 1000).ToString("N", nf);
							}
							else if(acrossReportType == AcrossReportType.PeriodTotal)
							{
								cd.Text = (totalStdTotal * 1000).ToString("N", nf);
							}
						}
						else if(acrossReportType == AcrossReportType.Rate)
						{
							cd.Text = (totalNonStdTotal / totalDays * 1000).ToString("N", nf);
						}
						else if(acrossReportType == AcrossReportType.PeriodTotal)
						{
							cd.Text = (totalNonStdTotal * 1000).ToString("N", nf);
						}

						// This test uses totalVal and totalFeed as the period loop left them,
						// which is the last period's entries. If either is missing there, the
						// whole total row is removed; with no periods at all it is always removed.
						if(totalVal == null || totalFeed == null)
						{
							table.RemoveRow(table.Count - 1);
						}
	
						//blank row after feeds.
						if (pass == 0)
						{
							// A blank row spanning all 4 + periods columns separates feeds from
							// yields.
							row = table.AddRow();
							cd = row.AddCell();
							cd.Span = 4 + numOfPeriods;
						}
					}

					//utilities.
					if (tempUGI.GetUtilityCount() > 0)
					{
						// Utility table: name, description, one column per period and a final
						// column. Produced utilities count negative, and bad periods leave blank
						// cells that add nothing to the row total.
						specs = new FixPositionColumnSpec[3+numOfPeriods];

						specs[0] = new FixPositionColumnSpec(1,4);
						specs[1] = new FixPositionColumnSpec(6,24);
						primer = 39;
						for (int j = 0; j < numOfPeriods; j++)
						{			
							specs[2 + j] = new FixPositionColumnSpec(primer + j*12, 11);
						}
						specs[2 + numOfPeriods] = new FixPositionColumnSpec(primer + numOfPeriods * 12, 11);

						table = pimsReport.CreateTableData(specs);
						tables.AddExistedTable(table);
						table.StartNewPage = false;

						emFirstHeadColNames[0] = emFirstHeadColNames[1] = GetResourceString("Utilities Used/Produced");
						emFirstHeadColUnits[0] = emFirstHeadColUnits[1] = "";

						row = table.AddRow();
						row.AsHead = true;
						row.AddHeads(emFirstHeadColNames, emFirstHeadColUnits, emFirstHeadColAlign, true);
						
						for (int j = 0; j < tempUGI.GetUtilityCount(); ++j)
						{
							tempUGI.GetUtilityDescription(j, ref utilID, ref utilName, ref utilDesc);
							row = table.AddRow();
							row.AddCell(utilName, CellAlignment.AlignLeft, 1, true);
							row.AddCell(utilDesc, CellAlignment.AlignLeft, 1, true);

							double rowtotal = 0.0;
							for (int i = 0; i < numOfPeriods; ++i)
							{
								periodID = periodIDs[i];

								cd = row.AddCell();
								tempUGI.GetUtilityValue(utilID, periodID, ref feedFlag, ref activity, ref badActivity);

								if (!badActivity)
								{
									cd.Align = CellAlignment.AlignRight;
									if (feedFlag == 1)
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											cd.Text = (activity * 1000).ToString("N", nf);
										}
										else if (acrossReportType == AcrossReportType.PeriodTotal)
										{
											cd.Text = (activity * daysArray[i] * 1000).ToString("N", nf);
										}
										rowtotal += activity * daysArray[i];
									}
									else
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											cd.Text = (-activity * 1000).ToString("N", nf);
										}
										else if (acrossReportType == AcrossReportType.PeriodTotal)
										{
											cd.Text = (-activity * daysArray[i] * 1000).ToString("N", nf);
										}
										rowtotal -= activity * daysArray[i];
									}
								}
							}

							cd = row.AddCell();
							cd.Align = CellAlignment.AlignRight;
							if (acrossReportType == AcrossReportType.Rate)
							{
								cd.Text = (rowtotal / totalDays * 1000).ToString("N", nf);
							}
							else if (acrossReportType == AcrossReportType.PeriodTotal)
							{
								cd.Text = (rowtotal * 1000).ToString("N", nf);
							}
						}
					}

					//capacities.
					if (tempUGI.GetCapacityCount() > 0)
					{
						specs = new FixPositionColumnSpec[3+numOfPeriods];
						specs[0] = new FixPositionColumnSpec(1,4);
						specs[1] = new FixPositionColumnSpec(6,22);
						primer = 39;
						for (int j = 0; j < numOfPeriods; j++)
						{			
							specs[2 + j] = new FixPositionColumnSpec(primer + j*12, 11);
						}
						specs[2 + numOfPeriods] = new FixPositionColumnSpec(primer + numOfPeriods*12,11);

						table = pimsReport.CreateTableData(specs);
						tables.AddExistedTable(table);
						table.StartNewPage = false;

						emFirstHeadColNames[0] = emFirstHeadColNames[1] = GetResourceString("Process Capacity Used");
						emFirstHeadColUnits[0] = emFirstHeadColUnits[1] = "";

						row = table.AddRow();
						row.AsHead = true;
						row.AddHeads(emFirstHeadColNames, emFirstHeadColUnits, emFirstHeadColAlign, true);

						for (int j = 0; j < tempUGI.GetCapacityCount(); ++j)
						{
							tempUGI.GetCapacityDescription(j, ref capID, ref capName, ref capDesc);
							row = table.AddRow();
							row.AddCell(capName, CellAlignment.AlignLeft, 1, true);
							row.AddCell(capDesc, CellAlignment.AlignLeft, 1, true);

							double rowtotal = 0.0;
							for (int i = 0; i < numOfPeriods; ++i)
							{
								periodID = periodIDs[i];

								tempUGI.GetCapacityValue(capID, periodID, ref feedFlag, ref activity, ref badActivity,
									ref minVal, ref badMinVal, ref maxVal, ref badMaxVal);

								cd = row.AddCell();
								if (!badActivity)
								{
									if (feedFlag == 1)
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											cd.Text = (activity * 1000).ToString("N", nf);
										}
										else if (acrossReportType == AcrossReportType.PeriodTotal)
										{
											cd.Text = (activity * daysArray[i] * 1000).ToString("N", nf);
										}
										rowtotal += activity * daysArray[i];
									}
									else
									{
										if (acrossReportType == AcrossReportType.Rate)
										{
											cd.Text = (-activity * 1000).ToString("N", nf);
										}
										else if (acrossReportType == AcrossReportType.PeriodTotal)
										{
											cd.Text = (-activity * daysArray[i] * 1000).ToString("N", nf);
										}
										rowtotal -= activity * daysArray[i];
									}
									cd.Align = CellAlignment.AlignRight;
								}

								// The comparison uses the raw activity, not the sign-adjusted
								// value shown for rows whose FeedFlag is not 1.
								if (!badMinVal && (Math.Abs(activity - minVal) < PimsDataSource.DEFAULT_PRECISION))
								{
									cd.FlagText = ">";
									table.AddNote(">", "IDS_AT_LOWER_LIMIT");
								}

								if (!badMaxVal && (Math.Abs(activity - maxVal) < PimsDataSource.DEFAULT_PRECISION))
								{
									cd.FlagText = "<";
									table.AddNote("<", "IDS_AT_UPPER_LIMIT");
								}
							}

							cd = row.AddCell();
							cd.Align = CellAlignment.AlignRight;

							if (acrossReportType == AcrossReportType.Rate)
							{
								cd.Text = (rowtotal / totalDays * 1000).ToString("N", nf);
							}
							else if (acrossReportType == AcrossReportType.PeriodTotal)
							{
								cd.Text = (rowtotal * 1000).ToString("N", nf);
							}
						}
					}

					//process limits.
					if (tempUGI.GetProcessLimitCount() > 0)
					{
						specs = new FixPositionColumnSpec[3+numOfPeriods];
						specs[0] = new FixPositionColumnSpec(1,11);
						specs[1] = new FixPositionColumnSpec(14,21);

						primer = 39;
						for (int j = 0; j < numOfPeriods; j++)
						{			
							specs[2 + j] = new FixPositionColumnSpec(primer + j * 12, 11);
						}
						specs[2 + numOfPeriods] = new FixPositionColumnSpec(primer + numOfPeriods * 12, 11);

						table = pimsReport.CreateTableData(specs);
						tables.AddExistedTable(table);
						table.StartNewPage = false;

						emFirstHeadColNames[0] = emFirstHeadColNames[1] =  GetResourceString("Process Capacity Limit");
						emFirstHeadColUnits[0] = emFirstHeadColUnits[1] = "";

						row = table.AddRow();
						row.AsHead = true;

						row.AddHeads(emFirstHeadColNames, emFirstHeadColUnits, emFirstHeadColAlign, true);

						for (int j = 0; j < tempUGI.GetProcessLimitCount() ; ++j)
						{
							tempUGI.GetProcessLimitDescription(j, ref pcID, ref pcName, ref pcDesc, ref qualityID);
							row = table.AddRow();
							string limitName = pcName;

							if (qualityID != -1)
							{
								if (idNameMap.ContainsKey(qualityID))
								{
									limitName = ((GeneralProperty)idNameMap[qualityID]).PropertyName;
								}
								else
								{
									limitName = "";
								}

								limitName = limitName + " " + GetResourceString("in") + " " + pcName;
							}	

							row.AddCell(limitName, CellAlignment.AlignLeft, 1, true);
							row.AddCell(pcDesc, CellAlignment.AlignLeft, 1, true);

							double rowtotal = 0.0;

							for (int i = 0; i < numOfPeriods; ++i)
							{
								periodID = periodIDs[i];

								tempUGI.GetProcessLimitValue(pcID, periodID, ref reportFlag, ref activity, ref badActivity, 
									ref minVal, ref badMinVal, ref maxVal, ref badMaxVal);
							
								cd = row.AddCell();
								if (reportFlag == 1 && !badActivity)
								{
									cd.Text = activity.ToString("F", formatterVal);
									rowtotal += activity * daysArray[i];
									cd.Align = CellAlignment.AlignRight;
								}

								if (reportFlag == 1 && !badMinVal && (Math.Abs(activity - minVal) < PimsDataSource.DEFAULT_PRECISION))
								{
									cd.FlagText = ">";
									table.AddNote(">", "IDS_AT_LOWER_LIMIT");
								}

								if (reportFlag == 1 && !badMaxVal && (Math.Abs(activity - maxVal) < PimsDataSource.DEFAULT_PRECISION))
								{
									cd.FlagText = "<";
									table.AddNote("<", "IDS_AT_UPPER_LIMIT");
								}
							}

							cd = row.AddCell();
							cd.Align = CellAlignment.AlignRight;

							if (acrossReportType == AcrossReportType.Rate)
							{
								cd.Text = (rowtotal / totalDays).ToString("F", formatterVal);
							}
						}
					}

					//p rows
					if (tempUGI.GetPRowCount() > 0)
					{
						specs = new FixPositionColumnSpec[2+numOfPeriods];
						specs[0] = new FixPositionColumnSpec(1,4);
						specs[1] = new FixPositionColumnSpec(6,22);
						primer = 39;
						for (int j = 0; j < numOfPeriods; j++)
						{			
							specs[2 + j] = new FixPositionColumnSpec(primer + j * 12, 11);
						}

						table = pimsReport.CreateTableData(specs);
						tables.AddExistedTable(table);
						table.StartNewPage = false;

						emFirstHeadColNames[0] = emFirstHeadColNames[1] = GetResourceString("Process Parameters");
						emFirstHeadColUnits[0] = emFirstHeadColUnits[1] = "";

						row = table.AddRow();
						row.AsHead = true;

						row.AddHeads(emFirstHeadColNames, emFirstHeadColUnits, emFirstHeadColAlign, true);

						for (int j = 0; j < tempUGI.GetPRowCount(); ++j)
						{
							tempUGI.GetPRowDescription(j, ref unitID, ref prowID, ref prowName, ref prowDesc);
							row = table.AddRow();
							row.AddCell();
							row.AddCell(prowDesc, CellAlignment.AlignLeft, 1, true);

							bool anyBadValue = false;
							double rowtotal = 0.0;

							for (int i = 0; i < numOfPeriods; ++i)
							{
								periodID = periodIDs[i];

								tempUGI.GetPRowValue(unitID, prowID, periodID, ref typeID, ref activity, 
									ref badActivity, ref deciNum, ref badDeciNum);

								cd = row.AddCell();
								// A period is shown only when the type is above 1 and the value
								// and decimals are valid. Any other case, type 1 included, blanks
								// the cell and suppresses the row's average.
								if (typeID > 1 && !badActivity && !badDeciNum)
								{
									rowtotal += activity * daysArray[i];
									formatterDeci.NumberDecimalDigits = deciNum;
									cd.Text = activity.ToString("F", formatterDeci);
									cd.Align = CellAlignment.AlignRight;
								}
								else
								{
									anyBadValue = true;
								}
							}

							cd = row.AddCell();
							cd.Align = CellAlignment.AlignRight;

							// The Rate average is unscaled and formatted with nf, so it has no
							// decimals; PeriodTotal leaves the cell empty.
							if (!anyBadValue && acrossReportType == AcrossReportType.Rate)
							{
								cd.Text = (rowtotal / totalDays).ToString("N", nf);
							}
						}
					}
				}

				return tables;
			}
		}

		/// <summary>
		/// Files material rows from the unit or group material query under the matching entries of
		/// unitMap, keyed by UnitID or GroupUnitID. Each stream's first row per period is kept,
		/// streams are ordered by first appearance, the all-gas flags are cleared by any non-gas
		/// stream, and per-period feed and yield TotalStreamValue objects are built for all streams
		/// and for the gas view. If the material-balance query fails, the method returns without
		/// filling anything.
		/// </summary>
		private void GetUnitMaterials(int modelID, ref Hashtable unitMap, bool forUnitGroup)
		{
			lock (this)
			{
				UnitGroupInfo tempUGI;
				int uid;
				int periodID;
				int stmid;
				int feedFlag;
				Hashtable periodMatMap = null;
				TotalStreamValue tempTSV;
				TotalStreamValue tempGasTSV;
				double vwmult;
				string streamTag;
				string units;
				string weightUnits;
				double qualValue = 0;
				double qualDeciNum = 0;
				bool badQualValue = false;
				bool badQualDeciNum = false;
				double margVal = 0;
				double stdMargVal = 0;
				double unitMargVal = 0;
				bool unitMargValBad = false;
				bool badStdMargVal = false;
				bool fromBack = false;
				bool badMarginalValue = false;
				int streamVWBasisID = 1;
				int spgID = 0;

				string volUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "VOL");
				string wgtUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "WGT");
				string gasVolUnit = solutionInfo.GetTextSetting(solutionID, caseID, modelID, "GVOL");

				int vwBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);

				UnitOfMeasureInfo uomInfoDataSrcRef = (UnitOfMeasureInfo) dataSrcRefList[2];
				StreamDataSrc streamDataSrcRef = (StreamDataSrc) dataSrcRefList[3];
				StreamQualityDataSrc streamQualityDATASrcRef = (StreamQualityDataSrc) dataSrcRefList[0];
				MaterialBalanceDataSrc myMaterialBalanceDataSrcRef = (MaterialBalanceDataSrc) dataSrcRefList[4];

				if(myMaterialBalanceDataSrcRef == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "MaterialBalanceDataSrc"));
				}

				bool isOk = myMaterialBalanceDataSrcRef.DoQuery("PrMaterialBalance");

				if(!isOk)
					return;
				
				int spg = streamQualityDATASrcRef.GetSPGID();

				DataRow[] materialRows = null;
				if(!forUnitGroup)
				{
					materialRows = DoNodeFiltering("PrUnitOperationMaterial", modelID, null);
				}
				else
				{
					materialRows = DoNodeFiltering("PrGroupUnitMaterial", modelID, null);
				}

				foreach(DataRow aRow in materialRows)
				{
					// A row needs period, stream, activity, feed flag, owner ID and stream Tag. A
					// row with a null activity is ignored entirely, so that stream never appears
					// for that period.
					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (!aRow.IsNull(10)) && (!aRow.IsNull(8))
						&& (!aRow.IsNull(12)))
					{
						periodID = (int) aRow[3];
						stmid = (int) aRow[4];
						uid = (int) aRow[10];
						feedFlag = (short) aRow[9];
						streamTag = (string)aRow[12];
						vwmult = uomInfoDataSrcRef.GetVTW(modelID, periodID, stmid);
						units = uomInfoDataSrcRef.GetUOM(modelID, stmid, 1);
						weightUnits = uomInfoDataSrcRef.GetUOM(modelID, stmid, 0);

						// Rows whose owner is not in the map are ignored. For unit rows this drops
						// units that belong to a group, whose material is expected from the group
						// material query.
						if(unitMap.ContainsKey(uid))
						{
							tempUGI = (UnitGroupInfo) unitMap[uid];

							// FeedFlag 1 files the row as a feed, and any other value files it as
							// a yield, each with its own per-period stream map and totals.
							if (feedFlag == 1)
							{
								if(!(tempUGI.periodFeedMatMap.ContainsKey(periodID)))
								{
									periodMatMap = new Hashtable(50);
									tempUGI.periodFeedMatMap.Add(periodID, periodMatMap);
								}
								else
								{
									periodMatMap = (Hashtable) tempUGI.periodFeedMatMap[periodID];
								}

								if(!(tempUGI.periodFeedTotalMap.ContainsKey(periodID)))
								{
									tempTSV = new TotalStreamValue();
									tempUGI.periodFeedTotalMap.Add(periodID, tempTSV);
								}
								else
								{
									tempTSV = (TotalStreamValue)tempUGI.periodFeedTotalMap[periodID];
								}

								if(!(tempUGI.periodFeedGasTotalMap.ContainsKey(periodID)))
								{
									tempGasTSV = new TotalStreamValue();
									tempUGI.periodFeedGasTotalMap.Add(periodID, tempGasTSV);
								}
								else
								{
									tempGasTSV = (TotalStreamValue) tempUGI.periodFeedGasTotalMap[periodID];
								}

								// The stream list keeps the first row seen for each stream across
								// all periods; it is read only for the stream's ID, names and Tag.
								if(!(tempUGI.feedStreamIDMap.ContainsKey(stmid)))
								{
									tempUGI.feedStreamIDMap.Add(stmid, stmid);
									tempUGI.feedStreamList.Add(aRow);
								}

								if(!streamDataSrcRef.IsStreamGas(modelID, stmid))
								{
									tempUGI.allGasFeed = false;
								}
							}
							else
							{
								if(!(tempUGI.periodYieldMatMap.ContainsKey(periodID)))
								{
									periodMatMap = new Hashtable(50);
									tempUGI.periodYieldMatMap.Add(periodID, periodMatMap);
								}
								else
								{
									periodMatMap = (Hashtable) tempUGI.periodYieldMatMap[periodID];
								}

								if(!(tempUGI.periodYieldTotalMap.ContainsKey(periodID)))
								{
									tempTSV = new TotalStreamValue();
									tempUGI.periodYieldTotalMap.Add(periodID, tempTSV);
								}
								else
								{
									tempTSV = (TotalStreamValue) tempUGI.periodYieldTotalMap[periodID];
								}

								if(!(tempUGI.periodYieldGasTotalMap.ContainsKey(periodID)))
								{
									tempGasTSV = new TotalStreamValue();
									tempUGI.periodYieldGasTotalMap.Add(periodID, tempGasTSV);
								}
								else
								{
									tempGasTSV = (TotalStreamValue) tempUGI.periodYieldGasTotalMap[periodID];
								}

								if(!(tempUGI.yieldStreamIDMap.ContainsKey(stmid)))
								{
									tempUGI.yieldStreamIDMap.Add(stmid, stmid);
									tempUGI.yieldStreamList.Add(aRow);
								}

								if(!streamDataSrcRef.IsStreamGas(modelID, stmid))
								{
									tempUGI.allGasYield = false;
								}
							}

							if (!(periodMatMap.ContainsKey(stmid)))
							{
								periodMatMap.Add(stmid, aRow);
							}

							// A total's standard units are VOL or WGT (GVOL for the gas view
							// volume). The first non-gas stream in another volume unit sets
							// badVolActivity and records that unit as the non-standard one.
							// Example: 1.0 in VOL and then 0.5 in a second unit give volActivity
							// 1.0 and nonStdVolActivity 0.5, with the flag set; a third unit is
							// added to neither.
							if(tempTSV.volUnits == null)
							{
								tempTSV.volUnits = volUnit;
							}

							if(!tempTSV.badVolActivity && !streamDataSrcRef.IsStreamGas(modelID, stmid) && 
								(tempTSV.volUnits != units))
							{
								tempTSV.badVolActivity = true;

								if(tempTSV.nonStdVolUnits == null)
								{
									tempTSV.nonStdVolUnits = units;
								}
							}

							if(tempTSV.wgtUnits == null)
							{
								tempTSV.wgtUnits = wgtUnit;
							}

							// Weight uses the same rule without a gas check, so one stream in
							// another weight unit marks the combined total's weight as
							// non-standard.
							if(!tempTSV.badWgtActivity && (tempTSV.wgtUnits != weightUnits))
							{
								tempTSV.badWgtActivity = true;
								if(tempTSV.nonStdWgtUnits == null)
								{
									tempTSV.nonStdWgtUnits = weightUnits;
								}
							}

							if(tempGasTSV.volUnits == null)
							{
								tempGasTSV.volUnits = gasVolUnit;
							}

							if(!tempGasTSV.badVolActivity && streamDataSrcRef.IsStreamGas(modelID, stmid) && 
								(tempGasTSV.volUnits != units))
							{
								tempGasTSV.badVolActivity = true;
								
								if(tempGasTSV.nonStdVolUnits == null)
								{
									tempGasTSV.nonStdVolUnits = units;
								}
							}

							if(tempGasTSV.wgtUnits == null)
							{
								tempGasTSV.wgtUnits = wgtUnit;
							}

							if(!tempGasTSV.badWgtActivity && (tempGasTSV.wgtUnits != weightUnits))
							{
								tempGasTSV.badWgtActivity = true;
								
								if(tempGasTSV.nonStdWgtUnits == null)
								{
									tempGasTSV.nonStdWgtUnits = weightUnits;
								}
							}

							// A LOS stream that has an SPG quality value is summed normally.
							// Without one, its quantity is kept out of the converted total and
							// yieldLosFlag records which total lacks it.
							bool losQualityExists = false;

							if((streamTag == "LOS") && streamQualityDATASrcRef.GetQualityValue(modelID, stmid, spg, periodID,
									ref qualValue, ref badQualValue, ref qualDeciNum, ref badQualDeciNum))
							{
								losQualityExists = true;
							}

							// Only streamVWBasisID is read from this lookup; it decides whether
							// the activity is a volume to convert to weight or a weight to convert
							// to volume.
							myMaterialBalanceDataSrcRef.GetMaterialBalanceData(periodID, modelID, stmid, 
																ref unitMargVal, ref fromBack, ref margVal, 
																ref unitMargValBad, ref streamVWBasisID, ref stdMargVal, 
																ref badStdMargVal, ref spgID, ref badMarginalValue);

							// A volume-based activity goes to the standard or recorded
							// non-standard volume of the combined total (non-gas) or of the gas
							// total (gas). A unit matching neither is not summed.
							if(streamVWBasisID == 1)
							{
								if (!streamDataSrcRef.IsStreamGas(modelID, stmid))
								{
									if(tempTSV.volUnits.Equals(units))
									{
										tempTSV.volActivity += (double) aRow[8];
									}
									else if((tempTSV.nonStdVolUnits != null) && (tempTSV.nonStdVolUnits.Equals(units)))
									{
										tempTSV.nonStdVolActivity += (double) aRow[8];
									}
								}
								else if(tempGasTSV.volUnits.Equals(units))
								{
									tempGasTSV.volActivity += (double) aRow[8];
								}
								else if((tempGasTSV.nonStdVolUnits != null) && (tempGasTSV.nonStdVolUnits.Equals(units)))
								{
									tempGasTSV.nonStdVolActivity += (double) aRow[8];
								}

								// A LOS yield without SPG is not given a weight and yieldLosFlag
								// becomes 0, which later puts a "+" on the weight total. Every
								// other row adds activity × VTW to the weight of both the combined
								// and the gas totals.
								if((streamTag == "LOS") && (feedFlag == 0) && !losQualityExists)
								{
									tempUGI.yieldLosFlag = 0;
								}
								else
								{
									tempTSV.wgtActivity += (double)aRow[8] * vwmult;
									tempGasTSV.wgtActivity += (double) aRow[8] * vwmult;
								}
							}
							else
							{
								// A weight-based activity adds to the combined weight total, or to
								// the non-standard weight when its unit matches that one. Gas
								// streams also add to the gas total.
								if(tempTSV.wgtUnits.Equals(weightUnits))
								{
									if(streamDataSrcRef.IsStreamGas(modelID, stmid))
									{
										tempGasTSV.wgtActivity += (double) aRow[8];
									}

									tempTSV.wgtActivity += (double) aRow[8];
								}
								else if(tempTSV.nonStdWgtUnits.Equals(weightUnits))
								{
									if(streamDataSrcRef.IsStreamGas(modelID, stmid))
									{
										tempGasTSV.nonStdWgtActivity += (double) aRow[8];
									}
									
									tempTSV.nonStdWgtActivity += (double) aRow[8];
								}

								// Volume is derived by dividing by VTW. A non-gas LOS yield
								// without SPG is left out and sets yieldLosFlag to 1. With a zero
								// factor, gas streams add the raw amount and non-gas streams mark
								// the volume total bad.
								if(vwmult != 0)
								{
									if(!streamDataSrcRef.IsStreamGas(modelID, stmid))
									{
										if((streamTag == "LOS") && (feedFlag == 0) && !losQualityExists)
										{
											tempUGI.yieldLosFlag = 1;
										}
										else
										{
											tempTSV.volActivity += (double) aRow[8] / vwmult;
										}
									}
									else
									{
										tempGasTSV.volActivity += (double) aRow[8] / vwmult;
									}
								}
								else if(streamDataSrcRef.IsStreamGas(modelID, stmid))
								{
									tempGasTSV.volActivity += (double) aRow[8];
								}
								else
								{
									tempTSV.badVolActivity = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds property labels for unit-level quality rows. Stand-alone units receive their own
		/// rows, and members of a group add to their group through unitIDMap. The label is "T Qty"
		/// for flag 0 and "Avg T" for flag 1, where T is the quality's ReportTag; other flags leave
		/// T alone. The first row per label is kept, and labels are listed in query order, which
		/// fixes the property column order.
		/// </summary>
		private void GetUnitProperties(int modelID, ref Hashtable unitMap, ref Hashtable unitGroupMap, Hashtable unitIDMap)
		{
			lock (this)
			{
				DataRow[] unitPropRows = DoNodeFiltering("PrUnitQuality", modelID, null);
				foreach(DataRow aRow in unitPropRows)
				{
					int uid;
					int qualityID;
					int flagID;
					int dummy;
					string unitProps = "";

					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(5)))
					{
						uid = (int) aRow[3];
						qualityID = (int) aRow[4];
						flagID = (short) aRow[5];

						UnitGroupInfo tempUGI = null;

						if(!unitMap.ContainsKey(uid))
						{
							if(unitIDMap.ContainsKey(uid))
							{
								dummy = (int) unitIDMap[uid];
								if(unitGroupMap.ContainsKey(dummy))
								{
									tempUGI = (UnitGroupInfo) unitGroupMap[dummy];
								}
							}
						}
						else
						{
							tempUGI = (UnitGroupInfo) unitMap[uid];
						}

						if(tempUGI != null)
						{
							if(!aRow.IsNull(8))
							{
								unitProps = (string) aRow[8];
							}
							else
							{
								unitProps = "";
							}

							if(flagID == 0)
							{
								unitProps = unitProps + " " + GetResourceString("Qty");
							}
							else if(flagID == 1)
							{
								unitProps = GetResourceString("Avg") + " " + unitProps;
							}

							if(!tempUGI.propMap.ContainsKey(unitProps))
							{
								tempUGI.propMap.Add(unitProps, aRow);
								tempUGI.propList.Add(unitProps);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Files utility rows from the unit or group query under entries in unitMap. Each entry
		/// keeps the first row per period and utility for values, and the first row per utility
		/// across periods for names and list order. A row with a null activity is still filed and
		/// shows as a bad value.
		/// </summary>
		private void GetUnitUtilities(int modelID, ref Hashtable unitMap, bool forUnitGroup)
		{
			lock (this)
			{
				DataRow[] utilityRows = null;

				if(!forUnitGroup)
				{
					utilityRows = DoNodeFiltering("PrUnitOperationUtility", modelID, null);
				}
				else
				{
					utilityRows = DoNodeFiltering("PrGroupUnitUtility", modelID, null);
				}

				foreach(DataRow aRow in utilityRows)
				{
					int periodID;
					int utilID;
					int uid;
					int flagID;
					
					Hashtable periodUnitMap;

					UnitGroupInfo tempUGI = null;

					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (!aRow.IsNull(10)))
					{
						uid = (int) aRow[10];
						periodID = (int) aRow[3];
						utilID = (int) aRow[4];
						flagID = (short) aRow[9];

						if(unitMap.ContainsKey(uid))
						{
							tempUGI = (UnitGroupInfo) unitMap[uid];

							if(!tempUGI.periodUtilMap.ContainsKey(periodID))
							{
								periodUnitMap = new Hashtable(50);
								tempUGI.periodUtilMap.Add(periodID, periodUnitMap);
							}
							else
							{
								periodUnitMap = (Hashtable) tempUGI.periodUtilMap[periodID];
							}

							if(!periodUnitMap.ContainsKey(utilID))
							{
								periodUnitMap.Add(utilID, aRow);
							}

							if(!tempUGI.utilityMap.ContainsKey(utilID))
							{
								tempUGI.utilityMap.Add(utilID, aRow);
								tempUGI.utilityList.Add(aRow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Files capacity rows the same way as utilities. Each row carries its period's MinValue
		/// and MaxValue for the capacity table and the at-limit flags.
		/// </summary>
		private void GetUnitCapacities(int modelID, ref Hashtable unitMap, bool forUnitGroup)
		{
			lock (this)
			{
				DataRow[] capacityRows;
				Hashtable periodUnitMap;

				if(!forUnitGroup)
				{
					capacityRows = DoNodeFiltering("PrUnitOperationCapacity", modelID, null);
				}
				else
				{
					capacityRows = DoNodeFiltering("PrGroupUnitCapacity", modelID, null);
				}

				foreach(DataRow aRow in capacityRows)
				{
					int periodID;
					int capID;
					int uid;
					int flagID;

					UnitGroupInfo tempUGI;
					
					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9))
						&& (!aRow.IsNull(3)) && (!aRow.IsNull(10)))
					{
						periodID = (int) aRow[3];
						capID = (int) aRow[4];
						flagID = (short) aRow[9];
						uid = (int) aRow[10];

						if(unitMap.ContainsKey(uid))
						{
							tempUGI = (UnitGroupInfo) unitMap[uid];

							if(!tempUGI.periodCapMap.ContainsKey(periodID))
							{
								periodUnitMap = new Hashtable(20);
								tempUGI.periodCapMap.Add(periodID, periodUnitMap);
							}
							else
							{
								periodUnitMap = (Hashtable) tempUGI.periodCapMap[periodID];
							}

							if(!periodUnitMap.ContainsKey(capID))
							{
								periodUnitMap.Add(capID, aRow);
							}

							if(!tempUGI.capacityMap.ContainsKey(capID))
							{
								tempUGI.capacityMap.Add(capID, aRow);
								tempUGI.capacityList.Add(aRow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Files process-limit rows, routing member units to their group as properties do. A row
		/// needs PeriodID, ProcessCapacityID, UnitID and Tag. It is keyed per period by limit ID,
		/// so when two members of a group share a limit ID, only the first member's row is kept.
		/// </summary>
		private void GetUnitProcessLimits(int modelID, ref Hashtable unitMap, ref Hashtable unitGroupMap, Hashtable unitIDMap)
		{
			lock (this)
			{
				DataRow[] processRows = DoNodeFiltering("PrUnitProcessLimit", modelID, null);
				foreach(DataRow aRow in processRows)
				{
					int periodID;
					int pcID;
					int uID;
					int dummy;

					Hashtable periodUnitMap;

					UnitGroupInfo tempUGI = null;
					if((!aRow.IsNull(2)) && (!aRow.IsNull(4)) && (!aRow.IsNull(12)) &&
						(!aRow.IsNull(5)))
					{
						periodID = (int) aRow[2];
						pcID = (int) aRow[4];
						uID = (int) aRow[12];

						if(!unitMap.ContainsKey(uID))
						{
							if(unitIDMap.ContainsKey(uID))
							{
								dummy = (int) unitIDMap[uID];
								if(unitGroupMap.ContainsKey(dummy))
								{
									tempUGI = (UnitGroupInfo) unitGroupMap[dummy];
								}
							}
						}
						else
						{
							tempUGI = (UnitGroupInfo) unitMap[uID];
						}

						if(tempUGI != null)
						{
							if(!tempUGI.periodProcLimitMap.ContainsKey(periodID))
							{
								periodUnitMap = new Hashtable(20);
								tempUGI.periodProcLimitMap.Add(periodID, periodUnitMap);
							}
							else
							{
								periodUnitMap = (Hashtable) tempUGI.periodProcLimitMap[periodID];
							}

							if(!periodUnitMap.ContainsKey(pcID))
							{
								periodUnitMap.Add(pcID, aRow);
							}

							if(!tempUGI.procLimitMap.ContainsKey(pcID))
							{
								tempUGI.procLimitMap.Add(pcID, aRow);
								tempUGI.procLimitList.Add(aRow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Files P-rows keyed by the pair (UnitID, PRowID), because a group can gather P-rows from
		/// several members that reuse the same ID. Stand-alone units receive their own rows, and
		/// members reach their group through unitIDMap. The first row per key is kept per period
		/// and once overall for list order.
		/// </summary>
		private void GetUnitParameters(int modelID, ref Hashtable unitMap, ref Hashtable unitGroupMap, Hashtable unitIDMap)
		{
			lock (this)
			{
				int rowID;
				int uid;
				int periodID;
				int dummy;

				MultipleIntegerKey tempKey;

				MultiIntHashtable periodUnitMap;

				UnitGroupInfo tempUGI;

				DataRow[] prowRows = DoNodeFiltering("PrPRow", modelID, null);
				foreach(DataRow aRow in prowRows)
				{
					if((!aRow.IsNull(2)) && (!aRow.IsNull(4)) && (!aRow.IsNull(5)))
					{
						periodID = (int) aRow[2];
						uid = (int) aRow[4];
						rowID = (int) aRow[5];
						tempUGI = null;

						if(!unitMap.ContainsKey(uid))
						{
							if(unitIDMap.ContainsKey(uid))
							{
								dummy = (int) unitIDMap[uid];
								if(unitGroupMap.ContainsKey(dummy))
								{
									tempUGI = (UnitGroupInfo) unitGroupMap[dummy];
								}
							}
						}
						else
						{
							tempUGI = (UnitGroupInfo) unitMap[uid];
						}

						if(tempUGI != null)
						{
							if(!tempUGI.periodPRowMap.ContainsKey(periodID))
							{
								periodUnitMap = new MultiIntHashtable(2);
								tempUGI.periodPRowMap.Add(periodID, periodUnitMap);
							}
							else
							{
								periodUnitMap = (MultiIntHashtable) tempUGI.periodPRowMap[periodID];
							}

							tempKey = new MultipleIntegerKey(2);
							tempKey.SetValue(0, uid);
							tempKey.SetValue(1, rowID);
							if(!(periodUnitMap.ContainsKey(tempKey)))
							{
								periodUnitMap.Add(tempKey, aRow);
							}

							if(!(tempUGI.prowMap.ContainsKey(tempKey)))
							{
								tempUGI.prowMap.Add(tempKey, aRow);
								tempUGI.prowList.Add(aRow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds all five ref outputs for one model from unit-level material rows in
		/// ReportOrder. It records each (period, unit, stream) signed activity and each (period,
		/// stream) net across units. Feeds count positive and other rows negative: a stream fed to
		/// one unit at 2.0 and yielded by another at 1.5 nets 0.5. It always returns true.
		/// </summary>
		internal bool GetStreamDispositionInfo(int modelID, ref MultiIntHashtable periodUnitStreamValueMap, 
				ref ArrayList orderStreamList, ref ArrayList orderUnitList, ref Hashtable unitNameMap, 
				ref MultiIntHashtable periodStreamSubmodTotalMap)
		{
			lock (this)
			{
				Hashtable validUnitMap = new Hashtable(50);
				Hashtable orderStreamMap = new Hashtable(100);
				Hashtable UnitMap2 = new Hashtable(50);

				unitNameMap = new Hashtable(50);

				orderStreamList = new ArrayList(100);
				orderUnitList = new ArrayList(50);
				
				//used to test if valid
				periodUnitStreamValueMap = new MultiIntHashtable(3);
				periodStreamSubmodTotalMap = new MultiIntHashtable(2);

				DataRow[] opMaterialRows;
				DataRow[] unitRows;

				lock(dataSet)
				{
					opMaterialRows = dataSet.Tables["PrUnitOperationMaterial"].Select("ModelID="+modelID, "ReportOrder");
					unitRows = DoNodeFiltering("PrUnit", modelID, null);

					foreach(DataRow aRow in unitRows)
					{
						// A unit qualifies only when its Tag and SpecialUnitFlag are present and
						// the flag is not 1, so units with SpecialUnitFlag 1 or a null flag are
						// excluded from every output.
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (((short) aRow[9]) != 1))
						{
							int unitID = (int) aRow[3];
							if(!validUnitMap.ContainsKey(unitID))
							{
								validUnitMap.Add(unitID, unitID);
							}
						}
					}	

					foreach(DataRow aRow in opMaterialRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(5)) && 
							(!aRow.IsNull(9)) && (!aRow.IsNull(10)))
						{
							MultipleIntegerKey tempKey;
							int periodID = (int)aRow[3];
							int streamID = (int)aRow[4];
							int unitID = (int)aRow[10];
							int tempInt = (short) aRow[9];//stream type

							if(validUnitMap.ContainsKey(unitID) == false)
								continue;

							tempKey = new MultipleIntegerKey(3);
							tempKey.SetValue(0, periodID);
							tempKey.SetValue(1, unitID);
							tempKey.SetValue(2, streamID);
							
							DoubleValue tempDouble;

							// The first row for a (period, unit, stream) key wins. A null activity
							// stores a DoubleValue marked bad instead of a number.
							if(!periodUnitStreamValueMap.ContainsKey(tempKey))
							{
								tempDouble = new DoubleValue();

								if(tempInt == 1) // feed = 1, yield = 0
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val = (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
								else
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val = - (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}

								periodUnitStreamValueMap.Add(tempKey, tempDouble);
							}

							// Streams are listed once, in the ReportOrder of their first
							// qualifying row, with the stream ReportTag as name and an empty
							// description when that is null.
							if(!orderStreamMap.ContainsKey(streamID))
							{
								StreamIdentity tempStreamIdentity = new StreamIdentity();
								tempStreamIdentity.ID = streamID;
								tempStreamIdentity.Name = (string) aRow[5];
								if(!aRow.IsNull(6))
								{
									tempStreamIdentity.Description = (string) aRow[6];
								}
								else
								{
									tempStreamIdentity.Description = "";
								}
								orderStreamList.Add(tempStreamIdentity);

								orderStreamMap.Add(streamID, streamID);
							}

							if(!UnitMap2.ContainsKey(unitID))
							{
								UnitMap2.Add(unitID, unitID);
							}
							
							tempKey = new MultipleIntegerKey(2);
							tempKey.SetValue(0, periodID);
							tempKey.SetValue(1, streamID);
							if(!periodStreamSubmodTotalMap.ContainsKey(tempKey))
							{
								tempDouble = new DoubleValue();
								tempDouble.Val = 0;

								periodStreamSubmodTotalMap.Add(tempKey, tempDouble);
							}
							else
							{
								tempDouble = (DoubleValue) periodStreamSubmodTotalMap[tempKey];
							}

							// Once a null activity marks a net value bad, later rows for that
							// period and stream stop adding to it, so the value stays bad.
							if(!tempDouble.BadValue)
							{
								if(tempInt == 1)
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val += (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
								else
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val -= (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
							}
						}
					}

					// orderUnitList receives plain integer IDs in unit-table order, only for
					// qualifying units that had material rows, and unitNameMap maps each of them
					// to its Tag.
					foreach(DataRow aRow in unitRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (((short) aRow[9]) != 1))
						{
							int unitID = (int) aRow[3];
							string name = (string) aRow[4];
							if(!unitNameMap.ContainsKey(unitID))
							{
								if(UnitMap2.ContainsKey(unitID))
								{
									orderUnitList.Add((int) unitID);
									unitNameMap.Add(unitID, name);
								}
							}
						}
					}
					return true;
				}
			}
		}

		/// <summary>
		/// Mirrors the stream disposition for unit-level utility rows. It gives signed per (period,
		/// unit, utility) values, signed per (period, utility) nets, and utilities listed with
		/// their Tag in utilityNameMap. Here orderUnitList holds UnitIdentity objects (ID, Tag,
		/// Description) instead of integer IDs. It always returns true.
		/// </summary>
		internal bool GetUtilityDispositionInfo(int modelID, ref MultiIntHashtable periodUnitUtilityValueMap, 
					ref ArrayList orderUtilityList, ref Hashtable utilityNameMap, 
					ref ArrayList orderUnitList, ref MultiIntHashtable periodUtilityTotalSubmodMap)
		{
			lock (this)
			{
				Hashtable validUnitMap = new Hashtable(50);
				Hashtable orderUtilityMap = new Hashtable(50);
				Hashtable unitMap = new Hashtable(50);
				Hashtable UnitMap2 = new Hashtable(50);

				utilityNameMap = new Hashtable(50);
				orderUtilityList = new ArrayList(50);
				orderUnitList = new ArrayList(50);
				
				periodUnitUtilityValueMap = new MultiIntHashtable(3);
				periodUtilityTotalSubmodMap = new MultiIntHashtable(2);

				lock(dataSet)
				{
					DataRow[] opUtilityRows = dataSet.Tables["PrUnitOperationUtility"].Select("ModelID="+modelID, "ReportOrder");
					DataRow[] unitRows = DoNodeFiltering("PrUnit", modelID, null);

					foreach(DataRow aRow in unitRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (((short) aRow[9]) != 1))
						{
							int unitID = (int) aRow[3];
							if(!validUnitMap.ContainsKey(unitID))
							{
								validUnitMap.Add(unitID, unitID);
							}
						}
					}	

					foreach(DataRow aRow in opUtilityRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(5)) && 
							(!aRow.IsNull(9)) && (!aRow.IsNull(10)))
						{
							MultipleIntegerKey tempKey;

							int periodID = (int)aRow[3];
							int utilityID = (int)aRow[4];
							int unitID = (int)aRow[10];
							int tempInt = (short) aRow[9];
							string name = (string) aRow[5];

							if(validUnitMap.ContainsKey(unitID) == false)
								continue;

							tempKey = new MultipleIntegerKey(3);
							tempKey.SetValue(0, periodID);
							tempKey.SetValue(1, unitID);
							tempKey.SetValue(2, utilityID);

							DoubleValue tempDouble;

							if(!periodUnitUtilityValueMap.ContainsKey(tempKey))
							{
								tempDouble = new DoubleValue();

								if(tempInt == 1)
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val = (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
								else
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val = - (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
								periodUnitUtilityValueMap.Add(tempKey, tempDouble);
							}

							if(!orderUtilityMap.ContainsKey(utilityID))
							{
								orderUtilityList.Add((int) utilityID);
								orderUtilityMap.Add(utilityID, utilityID);
								utilityNameMap.Add(utilityID, name);
							}

							tempKey = new MultipleIntegerKey(2);
							tempKey.SetValue(0, periodID);
							tempKey.SetValue(1, utilityID);
							if(!periodUtilityTotalSubmodMap.ContainsKey(tempKey))
							{
								tempDouble = new DoubleValue();
								tempDouble.Val = 0;

								periodUtilityTotalSubmodMap.Add(tempKey, tempDouble);
							}
							else
							{
								tempDouble = (DoubleValue) periodUtilityTotalSubmodMap[tempKey];
							}

							if(!tempDouble.BadValue)
							{
								if(tempInt == 1)
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val += (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
								else
								{
									if(!aRow.IsNull(8))
									{
										tempDouble.Val -= (double) aRow[8];
									}
									else
									{
										tempDouble.BadValue = true;
									}
								}
							}
							if(!UnitMap2.ContainsKey(unitID))
							{
								UnitMap2.Add(unitID, unitID);
							}
						}
					}

					foreach(DataRow aRow in unitRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(9)) && (((short) aRow[9]) != 1))
						{
							int unitID = (int) aRow[3];
							if(!unitMap.ContainsKey(unitID))
							{
								if(UnitMap2.ContainsKey(unitID))
								{
									UnitIdentity tempUnit = new UnitIdentity();
									tempUnit.ID = unitID;
									tempUnit.Name = (string) aRow[4];
									if(!aRow.IsNull(5))
									{
										tempUnit.Description = (string) aRow[5];
									}
									else
									{
										tempUnit.Description = "";
									}
									orderUnitList.Add(tempUnit);
									unitMap.Add(unitID, unitID);
								}
							}
						}
					}
					return true;
				}
			}
		}

		/// <summary>
		/// Sums unsigned unit-level material activity per (period, stream). With forConsume only
		/// rows not flagged 0 count, and without it only rows not flagged 1 count, so rows with any
		/// other flag value count in both. Rows whose unit has SpecialUnitFlag 1 are skipped, and a
		/// null activity marks the sum bad for good. It always returns true.
		/// </summary>
		internal bool GetStreamProduceComsumeInfo(int modelID, bool forConsume, ref MultiIntHashtable periodStreamSubmodTotalMap)
		{
			lock (this)
			{
				periodStreamSubmodTotalMap = new MultiIntHashtable(2);
				
				lock(dataSet)
				{
					DataRow[] opMaterialRows = dataSet.Tables["PrUnitOperationMaterial"].Select("ModelID="+modelID, "ReportOrder");

					foreach(DataRow aRow in opMaterialRows)
					{
						if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(5)) && 
							(!aRow.IsNull(9)) && (!aRow.IsNull(10)))
						{
							MultipleIntegerKey tempKey;
							int periodID = (int)aRow[3];
							int streamID = (int)aRow[4];
							int unitID = (int) aRow[10];
							int tempInt = (short) aRow[9];
							int crudeFlag = aRow.IsNull(15) ? 0 : (short) aRow[15];

							// A null column 15 of the material query counts as 0.
							if(crudeFlag == 1)
								continue;

							if((forConsume) && (tempInt == 0))
								continue;

							if((!forConsume) && (tempInt == 1))
								continue;

							tempKey = new MultipleIntegerKey(2);
							tempKey.SetValue(0, periodID);
							tempKey.SetValue(1, streamID);
							
							DoubleValue tempDouble;

							if(!periodStreamSubmodTotalMap.ContainsKey(tempKey))
							{
								tempDouble = new DoubleValue();
								tempDouble.Val = 0;

								periodStreamSubmodTotalMap.Add(tempKey, tempDouble);
							}
							else
							{
								tempDouble = (DoubleValue) periodStreamSubmodTotalMap[tempKey];
							}

							if(!tempDouble.BadValue)
							{
								if(!aRow.IsNull(8))
								{
									tempDouble.Val += (double) aRow[8];
								}
								else
								{
									tempDouble.BadValue = true;
								}
							}
						}
					}
					return true;
				}
			}
		}

		protected TableDataList GetProcessParameterSheet(IPimsTableReport pimsReport, int modelID)
		{
			lock (this)
			{
				// Resource lookups switch to the uppercase converter while this sheet is built.
				// The previous option is put back just before returning.
				StringLookupOptionType oldLookupOption = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

				DataRow[] unitRows = DoNodeFiltering("PrUnit", modelID, null);

				bool hasPeriods = solutionInfo.IsPeriodic(solutionID);

				int unitID = 0;
				int UnitFlag = 0;
				int period;

				Hashtable groupUnitMap = new Hashtable(100);
				Hashtable unitIDMap = new Hashtable(100);
				//arraylist of units
				ArrayList groupUnitList = new ArrayList(100);

				Hashtable tempHashtable = new Hashtable(30);

				// Every unit with a nonzero ReportFlag becomes its own entry, using the same tag
				// rule as the summaries, with no grouping. Because the maps passed to
				// GetUnitParameters are empty, only the unit's own P-rows are loaded.
				foreach(DataRow aRow in unitRows)
				{
					if((!aRow.IsNull(3)) && (!aRow.IsNull(4)) && (!aRow.IsNull(7)))
					{
						unitID = (int) aRow[3];
						UnitFlag = (short) aRow[7];

						if(UnitFlag == 0)
							continue;

						if(!(groupUnitMap.ContainsKey(unitID)))
						{
							UnitGroupInfo tempUGI = new UnitGroupInfo();
							string tag;

							if((!aRow.IsNull(9)) && ((short) aRow[9] == 1))
							{
								if(!aRow.IsNull(5))
								{
									tag = (string) aRow[5];
								}
								else
								{
									tag = "";
								}
								tempUGI.tag = tag;
							}
							else
							{
								//From unit table
								tempUGI.tag = (string) aRow[4];
								if(!aRow.IsNull(5))
								{
									tag = (string) aRow[5];
								}
								else
								{
									tag = "";
								}
								tempUGI.description = tag;
							}
							tempUGI.margFlag = 0;
							if(!aRow.IsNull(8))
							{
								tempUGI.margFlag = (short) aRow[8];
							}
							groupUnitMap.Add(unitID, tempUGI);
							groupUnitList.Add(tempUGI);
						}
					}
				}
				GetUnitParameters(modelID, ref groupUnitMap, ref tempHashtable, unitIDMap);

				TableDataList tables = new TableDataList();
				TableData table;
				TableRow tableRow;
				TableCell tableCell;
				int distinctFlag = 0;
				string unitTag = "";
				string description = "";
				int typeID = 0;
				double exactValue = 0;
				bool badValue = false;
				bool badDecimals = false;
				int decimals = 0;

				// One table for the whole sheet: submodel tag and description, parameter tag and
				// text, value, and a Period column only for periodic solutions.
				table = tables.AddTable();

				tableRow = table.AddRow();
				tableRow.AsHead = true;

				tableRow.AddCell(GetResourceString("Submodel"), CellAlignment.AlignLeft);
				tableRow.AddCell("", CellAlignment.AlignLeft);
				tableRow.AddCell(GetResourceString("Process Parameters"), CellAlignment.AlignLeft);
				tableRow.AddCell("", CellAlignment.AlignLeft);
				tableRow.AddCell(GetResourceString("Value"), CellAlignment.AlignRight);
				if (hasPeriods)
				{
					tableRow.AddCell(GetResourceString("Period"), CellAlignment.AlignRight);
				}

				string lastTag = "";

				foreach(UnitGroupInfo ugi in groupUnitList)
				{
					for (int periodInd = 0; periodInd < periodIDs.Length; ++periodInd)
					{
						period = periodIDs[periodInd];

						for (int prowInd = 0; prowInd < ugi.GetPRowCount(); ++prowInd) 
						{
							// A "*" marker row starts each unit's block when the tag changes.
							// Units with no P-rows get no marker, and two consecutive units with
							// the same tag share one.
							if (lastTag != ugi.tag)
							{
								tableRow = table.AddRow();
								tableRow.AddCell("*",CellAlignment.AlignLeft);
								lastTag = ugi.tag;
							}

							// The second output is the P-row ID, which the value lookup needs
							// together with the unit ID. The third receives the row's Tag and the
							// fourth its text.
							ugi.GetPRowDescription(prowInd, ref unitID, ref distinctFlag, ref unitTag, ref description);

							tableRow = table.AddRow();
							tableRow.AddCell(ugi.tag, CellAlignment.AlignLeft);
							tableRow.AddCell(ugi.description, CellAlignment.AlignLeft);
							tableRow.AddCell(unitTag, CellAlignment.AlignLeft, 1, true);
							tableRow.AddCell(description, CellAlignment.AlignLeft, 1, true);
							ugi.GetPRowValue(unitID, distinctFlag, period, ref typeID, ref exactValue, ref badValue, ref decimals, ref badDecimals);
						
							tableCell = tableRow.AddCell();
							// The cell holds the numeric value with the row's decimal count, or 0
							// decimals when that is missing. A bad value leaves the cell without a
							// value.
							if (!badValue)
							{
								tableCell.Value = exactValue;
							}
							if (!badDecimals)
							{
								tableCell.DecimalPoint = decimals;
							}
							else
							{
								tableCell.DecimalPoint = 0;
							}
							if (hasPeriods)
							{
								tableCell = tableRow.AddCell();
								tableCell.Text = solutionInfo.PeriodTag(solutionID, caseID, periodInd);
								tableCell.Align = CellAlignment.AlignRight;
							}
						}
					}
				}
				resManager.LookupOption = oldLookupOption;
				return tables;
			}
		}


		/// <summary>
		/// Reads GroupUnitID and member UnitID from a group-member row (columns 3 and 7). It
		/// returns false and leaves the outputs untouched when either is null.
		/// </summary>
		internal bool GetGroupUnitMemberInfo(DataRow row, ref int groupUnitID, ref int memberUnitID)
		{
			lock (this)
			{
				if(!row.IsNull(3) && !row.IsNull(7))
				{
					groupUnitID = (int) row[3];
					memberUnitID = (int) row[7];

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Reads a unit row: ID, Tag, ReportFlag and CrudeUnitFlag must all be present or it
		/// returns false with the outputs untouched. A null description becomes empty.
		/// </summary>
		internal bool GetUnitInfo(DataRow row, ref int unitID, ref string unitName, ref string description, 
				ref int reportFlag, ref int crudeFlag)
		{
			lock (this)
			{
				if(!row.IsNull(3) && !row.IsNull(4) && !row.IsNull(7) && !row.IsNull(10))
				{
					reportFlag = (short) row[7];
					unitID = (int) row[3];
					unitName = (string) row[4];
					if(!row.IsNull(5))
					{
						description = (string) row[5];
					}
					else
					{
						description = "";
					}

					crudeFlag = (short) row[10];
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Reads a P-row: unit, P-row and type IDs are required. Text defaults to empty, and the
		/// value and decimal count report bad flags instead of failing; a bad value or decimal
		/// count leaves its output unchanged.
		/// </summary>
		internal bool GetPRowRowData(DataRow row, ref int unitID, ref int prowID, ref int prowTypeID, 
				ref string prowText, ref double val, ref bool badVal, ref int numberDecimals, ref bool badNumDeci)
		{
			lock (this)
			{
				if(!row.IsNull(4) && !row.IsNull(5) && !row.IsNull(6))
				{
					unitID = (int) row[4];
					prowID = (int) row[5];
					prowTypeID = (short) row[6];
					if(!row.IsNull(9))
					{
						prowText = (string) row[9];
					}
					else
					{
						prowText = "";
					}

					if(!row.IsNull(7))
					{
						val = (double) row[7];
						badVal = false;
					}
					else
					{
						badVal = true;
					}

					if(!row.IsNull(8))
					{
						numberDecimals = (short) row[8];
						badNumDeci = false;
					}
					else
					{
						badNumDeci = true;
					}

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Unpacks a material-query row by position. A null row returns false. Missing fields fall
		/// back to null strings, NaN activity and marginal value, zero order, flag and unit, and 1
		/// for the value read from the VWBasisConverted column.
		/// </summary>
		public bool GetUnitOperationRowData(DataRow unitDataRow, ref int nodeID, ref int periodID, ref int streamID, 
							ref string reportTag, ref string desc, ref int reportOrder, ref double activity,
							ref int feedFlag, ref int unitID, ref double marginalVal, ref string streamTag,
							ref int vwBasisID)
		{
			lock (this)
			{
				if(unitDataRow == null)
				{
					return false;
				}

				if(!unitDataRow.IsNull(2) || !unitDataRow.IsNull(3) || !unitDataRow.IsNull(4))
				{
					periodID = (int) unitDataRow[3];
					nodeID = (int) unitDataRow[2];
					streamID = (int) unitDataRow[4];
					if(!unitDataRow.IsNull(5))
					{
						reportTag = (string) unitDataRow[5];
					}
					else
					{
						reportTag = null;
					}

					if(!unitDataRow.IsNull(6))
					{
						desc = (string) unitDataRow[6];
					}
					else
					{
						desc = null;
					}

					if(!unitDataRow.IsNull(7))
					{
						reportOrder = (short) unitDataRow[7];
					}
					else
					{
						reportOrder = 0;
					}

					if(!unitDataRow.IsNull(8))
					{
						activity = (double) unitDataRow[8];
					}
					else
					{
						activity = double.NaN;
					}

					if(!unitDataRow.IsNull(9))
					{
						feedFlag = (short) unitDataRow[9];
					}
					else
					{
						feedFlag = 0;
					}

					if(!unitDataRow.IsNull(10))
					{
						unitID = (int) unitDataRow[10];
					}
					else
					{
						unitID = 0;
					}

					if(!unitDataRow.IsNull(11))
					{
						marginalVal = (double) unitDataRow[11];
					}
					else
					{
						marginalVal = double.NaN;
					}

					if(!unitDataRow.IsNull(12))
					{
						streamTag = (string) unitDataRow[12];
					}
					else
					{
						streamTag = null;
					}

					if(!unitDataRow.IsNull(13))
					{
						vwBasisID = (short) unitDataRow[13];
					}
					else
					{
						vwBasisID = 1;
					}

					return true;
				}

				return false;
			}
		}	

		/// <summary>
		/// Per stand-alone unit or group, the rows and totals one report entry needs, keyed by
		/// period. Lists keep first-seen order for display and the matching maps prevent
		/// duplicates; the Get* methods read values back by fixed column position and report
		/// missing data through bad flags.
		/// </summary>
		private class UnitGroupInfo
		{
			public string tag = "";
			public string description = "";
			/// <summary>
			/// Defaults to 1, so entries built without a unit row, or groups in the across report,
			/// count as normally reported.
			/// </summary>
			public int reportFlag = 1;
			public int margFlag = 0;
			/// <summary>
			/// Member unit IDs (key and value alike). A nonzero count is what makes an entry a
			/// group, both for its heading and for member subtitles.
			/// </summary>
			public Hashtable unitMembers = new Hashtable(10);
			/// <summary>
			/// Period ID to a table of stream ID to material row. The yield, utility, capacity and
			/// limit maps follow the same layout, and periodPRowMap uses (unit, P-row) keys.
			/// </summary>
			public Hashtable periodFeedMatMap = new Hashtable(200);
			public Hashtable feedStreamIDMap = new Hashtable(50);
			public ArrayList feedStreamList = new ArrayList(50);
			/// <summary>
			/// Period ID to TotalStreamValue covering all feeds. The gas map below covers the gas
			/// view.
			/// </summary>
			public Hashtable periodFeedTotalMap = new Hashtable(20);
			public Hashtable periodYieldMatMap = new Hashtable(200);
			public Hashtable yieldStreamIDMap = new Hashtable(50);
			public ArrayList yieldStreamList = new ArrayList(50);
			public Hashtable periodYieldTotalMap = new Hashtable(20);

			public Hashtable periodUtilMap = new Hashtable(50);
			public Hashtable utilityMap = new Hashtable(30);
			public ArrayList utilityList = new ArrayList(30);
			public Hashtable periodCapMap = new Hashtable(30);
			public Hashtable capacityMap = new Hashtable(30);
			public ArrayList capacityList = new ArrayList(30);
			public Hashtable periodProcLimitMap = new Hashtable(30);
			public Hashtable procLimitMap = new Hashtable(30);
			public ArrayList procLimitList = new ArrayList(30);
			public Hashtable periodPRowMap = new Hashtable(50);
			public Hashtable prowMap = new Hashtable(30);
			public ArrayList prowList = new ArrayList(30);
			/// <summary>
			/// Property label to its first quality row; propList keeps the labels in column order.
			/// </summary>
			public Hashtable propMap = new Hashtable(50);
			public ArrayList propList = new ArrayList(50);

			//marks whether a loss yield is left out of the totals
			public int yieldLosFlag = -1;

			/// <summary>
			/// Both flags start true and are cleared by any non-gas stream of that kind, so an
			/// entry with no feed or no yield rows stays "all gas" for that side.
			/// </summary>
			public bool allGasFeed = true;
			public bool allGasYield = true;
			public Hashtable periodFeedGasTotalMap = new Hashtable(20);
			public Hashtable periodYieldGasTotalMap = new Hashtable(20);

			public int GetFeedStreamCount()
			{
				lock (this)
				{
					return feedStreamList.Count;
				}
			}

			public int GetYieldStreamCount()
			{
				lock (this)
				{
					return yieldStreamList.Count;
				}
			}

			public void GetFeedStreamDescription(int index, ref int id, ref string name, ref string description)
			{
				lock (this)
				{
					// Only an index past the end is rejected here; a negative index makes the list
					// throw ArgumentOutOfRangeException. A row lacking a stream ID or ReportTag
					// throws.
					if(index >= feedStreamList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}

					DataRow temp = (DataRow) feedStreamList[index];

					if((temp != null) 	&& (!temp.IsNull(4)) && (!temp.IsNull(5)))
					{
						id = (int) temp[4];
						name = (string) temp[5];
						if(!temp.IsNull(6))
						{
							description = (string) temp[6];
						}
						else
						{
							description = "";
						}
					}
					else
					{
						throw new Exception(Strings.UnexpectedError);
					}
				}
			}

			/// <summary>
			/// Also requires the stream Tag and sets isLos when it is exactly "LOS", which drives
			/// the balance-derived LOS values in both summaries.
			/// </summary>
			public void GetYieldStreamDescription(int index, ref int id, ref string name, ref string description, ref bool isLos)
			{
				lock (this)
				{
					if(index >= yieldStreamList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}

					DataRow temp = (DataRow) yieldStreamList[index];

					isLos = false;

					if((temp != null) 	&& (!temp.IsNull(4)) && (!temp.IsNull(5)) && (!temp.IsNull(12)))
					{
						id = (int) temp[4];
						name = (string) temp[5];
						string tempStr = (string)temp[12];
						
						if(!temp.IsNull(6))
						{
							description = (string) temp[6];
						}
						else
						{
							description = "";
						}

						if(tempStr == "LOS")
						{
							isLos = true;
						}
					}
					else
					{
						throw new Exception(Strings.ProgrammingLogicError);
					}
				}
			}

			/// <summary>
			/// When the period or stream has no row, only the bad flags are set, and activity and
			/// margVal keep whatever the caller passed in. Callers must test badActivity before
			/// using them. The VWBasisConverted column set to 1 sets the conversion flag.
			/// </summary>
			public void GetFeedStreamValue(int streamID, int periodID, ref double activity, ref bool badActivity,
												ref double margVal, ref bool badMarginal, ref bool VWBasisConverted)
			{
				lock (this)
				{
					VWBasisConverted = false;

					if(periodFeedMatMap.ContainsKey(periodID))
					{
						Hashtable streamMap = (Hashtable) periodFeedMatMap[periodID];

						if(streamMap.ContainsKey(streamID))
						{
							activity = 0;
							badActivity = false;

							margVal = 0;
							badMarginal = false;

							DataRow temp = (DataRow) streamMap[streamID];
							if(!temp.IsNull(8))
							{
								activity = (double) temp[8];
							}
							else
							{
								badActivity = true;
							}

							if(!temp.IsNull(11))
							{
								margVal = (double) temp[11];
							}
							else
							{
								badMarginal = true;
							}

							if(!temp.IsNull(13))
							{
								if((short) temp[13] == 1)
								{
									VWBasisConverted = true;
								}
							}
						}
						else
						{
							badActivity = true;
							badMarginal = true;
						}
					}
					else
					{
						badActivity = true;
						badMarginal = true;
					}
				}
			}

			/// <summary>
			/// Same lookup and fallbacks as for feeds, reading the yield maps.
			/// </summary>
			public void GetYieldStreamValue(int streamID, int periodID, ref double activity, ref bool badActivity,
												ref double margVal, ref bool badMarginal, ref bool VWBasisConverted)
			{
				lock (this)
				{
					VWBasisConverted = false;

					if(periodYieldMatMap.ContainsKey(periodID))
					{
						Hashtable streamMap = (Hashtable) periodYieldMatMap[periodID];

						if(streamMap.ContainsKey(streamID))
						{
							activity = 0;
							badActivity = false;

							margVal = 0;
							badMarginal = false;

							DataRow temp = (DataRow) streamMap[streamID];
							if(!temp.IsNull(8))
							{
								activity = (double) temp[8];
							}
							else
							{
								badActivity = true;
							}

							if(!temp.IsNull(11))
							{
								margVal = (double) temp[11];
							}
							else
							{
								badMarginal = true;
							}

							if(!temp.IsNull(13))
							{
								if((short) temp[13] == 1)
								{
									VWBasisConverted = true;
								}
							}
						}
						else
						{
							badActivity = true;
							badMarginal = true;
						}
					}
					else
					{
						badActivity = true;
						badMarginal = true;
					}
				}
			}

			/// <summary>
			/// Reads the property's quality ID, flag, multiplier and basis from its row. A missing
			/// multiplier or basis sets its bad flag and leaves the output unchanged, and an
			/// unknown label throws.
			/// </summary>
			public void GetUnitQualityID(string qualityName, ref int id, ref int qualityFlag,
									ref double multiplier, ref bool badMultiplier, ref int vwBasisID, ref bool badVWBasisID)
			{
				lock (this)
				{
					if(propMap.ContainsKey(qualityName))
					{
						badMultiplier = false;
						badVWBasisID = false;

						DataRow tempRow = (DataRow) propMap[qualityName];

						id = (int) tempRow[4];
						qualityFlag = (short) tempRow[5];
						if(!tempRow.IsNull(6))
						{
							multiplier = (double) tempRow[6];
						}
						else
						{
							badMultiplier = true;
						}

						if(!tempRow.IsNull(9))
						{
							vwBasisID = (short) tempRow[9];
						}
						else
						{
							badVWBasisID = true;
						}
					}
					else
					{
						throw new Exception(Strings.ProgrammingLogicError);
					}
				}
			}

			public int GetUtilityCount()
			{
				lock (this)
				{
					return utilityList.Count;
				}
			}

			public void GetUtilityDescription(int index, ref int id, ref string name, ref string description)
			{
				lock (this)
				{
					if(index >= utilityList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}
					
					DataRow temp = (DataRow) utilityList[index];

					if((temp != null) 	&& (!temp.IsNull(4)) && (!temp.IsNull(5)))
					{
						id = (int) temp[4];
						name = (string) temp[5];
						if(!temp.IsNull(6))
						{
							description = (string) temp[6];
						}
						else
						{
							description = "";
						}
					}
					else
					{
						throw new Exception(Strings.UnexpectedError);
					}
				}
			}
	
			/// <summary>
			/// FeedFlag is read without a null check. When the period or utility is missing, only
			/// badActivity is set, and feedFlag and activity keep the caller's values.
			/// </summary>
			public void GetUtilityValue(int utilID, int periodID, ref int feedFlag, ref double activity, ref bool badActivity)
			{
				lock (this)
				{
					if(periodUtilMap.ContainsKey(periodID))
					{
						Hashtable utilMap = (Hashtable)periodUtilMap[periodID];

						if(utilMap.ContainsKey(utilID))
						{
							DataRow temp = (DataRow) utilMap[utilID];
							feedFlag = (short) temp[9];

							if(!temp.IsNull(8))
							{
								activity = (double) temp[8];
								badActivity = false;
							}
							else
							{
								badActivity = true;
							}
						}
						else
						{
							badActivity = true;
						}
					}
					else
					{
						badActivity = true;
					}
				}
			}

			public int GetCapacityCount()
			{
				lock (this)
				{
					return capacityList.Count;
				}
			}

			public void GetCapacityDescription(int index, ref int id, ref string name, ref string description)
			{
				lock (this)
				{
					if(index >= capacityList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}

					DataRow temp = (DataRow) capacityList[index];

					if((temp != null) 	&& (!temp.IsNull(4)) && (!temp.IsNull(5)))
					{
						id = (int) temp[4];
						name = (string) temp[5];
						if(!temp.IsNull(6))
						{
							description = (string) temp[6];
						}
						else
						{
							description = "";
						}
					}
					else
					{
						throw new Exception(Strings.UnexpectedError);
					}
				}
			}

			/// <summary>
			/// Reads activity, FeedFlag and the period's bounds. A missing period or capacity sets
			/// only badActivity, so the bound flags keep the caller's previous values.
			/// </summary>
			public void GetCapacityValue(int capacityID, int periodID, ref int feedFlag, ref double activity, 
											ref bool badActivity, ref double minVal, ref bool badMinVal,
											ref double maxVal, ref bool badMaxVal)
			{
				lock (this)
				{
					if(periodCapMap.ContainsKey(periodID))
					{
						Hashtable dummyMap = (Hashtable)periodCapMap[periodID];

						if(dummyMap.ContainsKey(capacityID))
						{
							DataRow temp = (DataRow) dummyMap[capacityID];
							feedFlag = (short) temp[9];

							if(!temp.IsNull(8))
							{
								activity = (double) temp[8];
								badActivity = false;
							}
							else
							{
								badActivity = true;
							}

							if(!temp.IsNull(11))
							{
								minVal = (double) temp[11];
								badMinVal = false;
							}
							else
							{
								badMinVal = true;
							}

							if(!temp.IsNull(12))
							{
								maxVal = (double) temp[12];
								badMaxVal = false;
							}
							else
							{
								badMaxVal = true;
							}
						}
						else
						{
							badActivity = true;
						}
					}
					else
					{
						badActivity = true;
					}
				}
			}

			public int GetProcessLimitCount()
			{
				lock (this)
				{
					return procLimitList.Count;
				}
			}

			/// <summary>
			/// The quality ID is -1 when the limit is not tied to a quality.
			/// </summary>
			public void GetProcessLimitDescription(int index, ref int id, ref string name, ref string description, ref int qualityID)
			{
				lock(this)
				{
					if(index >= procLimitList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}

					DataRow temp = (DataRow)this.procLimitList[index];

					if((temp != null) && (!temp.IsNull(4)) && (!temp.IsNull(5)))
					{
						id = (int) temp[4];
						name = (string) temp[5];
						if(!temp.IsNull(6))
						{
							description = (string) temp[6];
						}
						else
						{
							description = "";
						}

						if(!temp.IsNull(13))
						{
							qualityID = (int) temp[13];
						}
						else
						{
							qualityID = -1;
						}
					}
					else
					{
						throw new Exception(Strings.UnexpectedError);
					}
				}
			}

			/// <summary>
			/// ReportFlag defaults to 1 when null. Activity, minimum and maximum come from columns
			/// 7, 8 and 9, each with its own bad flag.
			/// </summary>
			public void GetProcessLimitValue(int procLimitID, int periodID, ref int reportFlag, ref double activity, 
											ref bool badActivity, ref double minVal, ref bool badMinVal,
											ref double maxVal, ref bool badMaxVal)
			{
				lock (this)
				{
					if(periodProcLimitMap.ContainsKey(periodID))
					{
						Hashtable dummyMap = (Hashtable)periodProcLimitMap[periodID];

						if(dummyMap.ContainsKey(procLimitID))
						{
							DataRow temp = (DataRow) dummyMap[procLimitID];
							if(!temp.IsNull(11))
							{
								reportFlag = (short) temp[11];
							}
							else
							{
								reportFlag = 1;
							}

							if(!temp.IsNull(7))
							{
								activity = (double) temp[7];
								badActivity = false;
							}
							else
							{
								badActivity = true;
							}

							if(!temp.IsNull(8))
							{
								minVal = (double) temp[8];
								badMinVal = false;
							}
							else
							{
								badMinVal = true;
							}

							if(!temp.IsNull(9))
							{
								maxVal = (double) temp[9];
								badMaxVal = false;
							}
							else
							{
								badMaxVal = true;
							}
						}
						else
						{
							badActivity = true;
						}
					}
					else
					{
						badActivity = true;
					}
				}
			}

			public int GetPRowCount()
			{
				lock (this)
				{
					return prowList.Count;
				}
			}

			/// <summary>
			/// The description is the P-row text and the name is its Tag, each empty when null.
			/// </summary>
			public void GetPRowDescription(int index, ref int unitID, ref int prowID, ref string name, ref string description)
			{
				lock(this)
				{
					if(index >= prowList.Count)
					{
						throw new ArgumentException(Strings.IndexIsOutOfBounds);
					}

					DataRow temp = (DataRow) prowList[index];

					if(temp != null)
					{
						unitID = (int) temp[4];
						prowID = (int) temp[5];
						if(!temp.IsNull(9))
						{
							description = (string) temp[9];
						}
						else
						{
							description = "";
						}

						if(!temp.IsNull(10))
						{
							name = (string) temp[10];
						}
						else
						{
							name = "";
						}
					}
					else
					{
						throw new Exception(Strings.UnexpectedError);
					}
				}
			}

			/// <summary>
			/// Looks up by (unit, P-row). The type defaults to 1 when null, which the reports treat
			/// as not shown. A missing period or key sets only badActivity.
			/// </summary>
			public void GetPRowValue(int unitID, int prowID, int periodID, ref int typeID, ref double activity, 
											ref bool badActivity, ref int deciNum, ref bool badDeciNum)
			{
				lock (this)
				{
					if(periodPRowMap.ContainsKey(periodID))
					{
						MultiIntHashtable dummyMap = (MultiIntHashtable)periodPRowMap[periodID];

						MultipleIntegerKey tempKey = new MultipleIntegerKey(2);
						tempKey.SetValue(0, unitID);
						tempKey.SetValue(1, prowID);

						if(dummyMap.ContainsKey(tempKey))
						{
							DataRow temp = (DataRow) dummyMap[tempKey];

							if(!temp.IsNull(6))
							{
								typeID = (short) temp[6];
							}
							else
							{
								typeID = 1;
							}

							if(!temp.IsNull(7))
							{
								activity = (double) temp[7];
								badActivity = false;
							}
							else
							{
								badActivity = true;
							}

							if(!temp.IsNull(8))
							{
								deciNum = (short) temp[8];
								badDeciNum = false;
							}
							else
							{
								badDeciNum = true;
							}
						}
						else
						{
							badActivity = true;
						}
					}
					else
					{
						badActivity = true;
					}
				}
			}
		}

		/// <summary>
		/// One period's total for feeds or yields in one view, combined or gas. It holds the
		/// standard unit and amount, plus one non-standard unit and amount for streams in the first
		/// other unit seen.
		/// </summary>
		private class TotalStreamValue
		{
			public string volUnits;
			public string wgtUnits;
			public string nonStdVolUnits;
			public string nonStdWgtUnits;

			/// <summary>
			/// Set once a stream in another unit is seen (or a volume cannot be derived), meaning
			/// the standard figure does not cover every stream. LOS balance values are derived only
			/// from totals where this flag is clear.
			/// </summary>
			public bool badVolActivity;
			public double volActivity;
			public double nonStdVolActivity;
			public bool badWgtActivity;
			public double wgtActivity;
			public double nonStdWgtActivity;
		}
	}
}
