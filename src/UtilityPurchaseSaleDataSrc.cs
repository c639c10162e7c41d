/*
 * Supplies utility purchase and sale data for one solution and case to report tables, charts and
 * sheets, and builds value maps for other data sources. DoQuery first has the alternate-utility
 * and group sources run their own queries, then loads the SQL text from GetQueryString into
 * dataSet; for the two group queries it also indexes rows into nodeGroupPurchases or
 * nodeGroupSales. GetTableDataList picks a builder by report type and section name. Each builder
 * pulls rows through DoNodeFiltering, keys them by utility or group ID and period ID, and lays out
 * header, detail, subtotal and total rows. Column positions in the SELECT lists are read by index
 * everywhere, so the SELECT order and those indexes must change together.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;


namespace PimsReporting
{
	/// <summary>
	/// summary description for PrUtilityPurchaseSaleDataSrc.
	/// </summary>
	public class UtilityPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		//hashtables to manage Utility and Group heirarchy
		//nodeGroupPurchases and nodeGroupsales are three level hashtables:
		// First level - Key is ID of node
		// Second level - Key is ID of group
		// Third level - Key is ID of period
		// Value is data row.
		protected int[] periodIDs;
		/// <summary>
		/// Reference slots filled by SetDataSourceRef: slot 0 holds the alternate-utility source
		/// and slot 1 the group source, and DoQuery throws if either is still null. The array
		/// object is a PimsDataSource[], so by array covariance every reference stored into it must
		/// be a PimsDataSource, or the store throws ArrayTypeMismatchException.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[2];
		/// <summary>
		/// Filled only by DoQuery("PrGroupUtilityPurchase"). GetDownUtilPurchSaleTables reads it
		/// for the minimum, maximum and marginal value of its group subtotal rows, so those cells
		/// stay blank unless that query has run. The 50 is an initial capacity, not a limit.
		/// </summary>
		protected Hashtable nodeGroupPurchases = new Hashtable(50);
		/// <summary>
		/// Sale counterpart of nodeGroupPurchases. It is filled only by
		/// DoQuery("PrGroupUtilitySale") and read for the subtotal rows of the sales down table.
		/// </summary>
		protected Hashtable nodeGroupSales = new Hashtable(50);

		/// <summary>
		/// Caches the period IDs of the requested solution and case so that every builder can turn
		/// a period position into the PeriodID stored in the rows.
		/// </summary>
		public UtilityPurchaseSaleDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			: base(solutionInfos, solutionID, caseID)
		{
			// Only the first solution info is used to read the periods. An empty list makes this
			// index throw ArgumentOutOfRangeException before the base state is of any use.
			PimsSolutionInfo sSol = solutionInfos[0];
			int periodCount = sSol.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodCount];
			// periodIDs[i] is the ID of the period at position i. For example, periods whose IDs
			// are 7 and 9 give {7, 9}, and the first period column of every across table then
			// shows rows whose PeriodID is 7. Builders index this array with positions that run
			// from 0 up to solutionInfo.PeriodNumber, so that count must agree with the one read
			// here.
			for (int i = 0; i < periodCount; i++)
				periodIDs[i] = sSol.PeriodID(solutionID, caseID, i);
		}

		/// <summary>
		/// Returns the SQL text for one of six query names, or null for any other name. Rows
		/// produced from this text are read by column position, so the indexes noted below are
		/// relied on by every builder.
		/// </summary>
		protected override string GetQueryString(String queryName)
		{
			StringBuilder queryBuf = new StringBuilder(1024);

			// Purchase row positions used later: 2 PeriodID, 3 NodeID, 4 UtilityID, 5 Activity, 6
			// Cost, 7 MinValue, 8 MaxValue, 9 MarginalValue, 10 Tag, 11 Description, 12
			// ReportGroup, 13 ShadowPrice.
			if (queryName == "PrUtilityPurchase") {
				queryBuf.Append("SELECT PrUtilityPurchase.SolutionID, PrUtilityPurchase.CaseID,");
				queryBuf.Append(" PrUtilityPurchase.PeriodID, PrUtilityPurchase.NodeID, PrUtilityPurchase.UtilityID,");
				queryBuf.Append(" PrUtilityPurchase.Activity, PrUtilityPurchase.Cost, PrUtilityPurchase.MinValue,");
				queryBuf.Append(" PrUtilityPurchase.MaxValue, PrUtilityPurchase.MarginalValue, PrUtility.Tag,");
				// The implicit join matches the row's NodeID against PrUtility.ModelID, so Tag and
				// Description come from the utility definition of the same model, solution and
				// case.
				queryBuf.Append(" PrUtility.Description, PrUtilityPurchase.ReportGroup, PrUtilityPurchase.ShadowPrice FROM PrUtilityPurchase, PrUtility WHERE");
				queryBuf.Append(" PrUtilityPurchase.SolutionID=PrUtility.SolutionID AND PrUtilityPurchase.CaseID=PrUtility.CaseID");
				queryBuf.Append(" AND PrUtilityPurchase.NodeID=PrUtility.ModelID AND PrUtilityPurchase.UtilityID=PrUtility.UtilityID");
				// Both parameters are positional ? markers, SolutionID first and CaseID second, so
				// whatever binds them must supply values in that order.
				queryBuf.Append(" AND PrUtilityPurchase.SolutionID=? AND PrUtilityPurchase.CaseID=?");
				// Sorting by ReportGroup and then ReportOrder keeps each group's utilities next to
				// each other. The down builder closes a subtotal whenever column 12 differs
				// between neighbouring rows, and the across builders list utilities in first-seen
				// order, so both depend on this ordering.
				queryBuf.Append(" ORDER BY PrUtilityPurchase.ReportGroup, PrUtilityPurchase.ReportOrder");
			}
			else if (queryName == "PrUtilitySale") {
				// Same positions as the purchase query, except that position 6 is Price and no
				// ShadowPrice follows ReportGroup. Index 13 therefore exists only in purchase
				// rows, and only GetUtilityPurchaseShadowPrice reads it.
				queryBuf.Append("SELECT PrUtilitySale.SolutionID, PrUtilitySale.CaseID,");
				queryBuf.Append(" PrUtilitySale.PeriodID, PrUtilitySale.NodeID, PrUtilitySale.UtilityID,");
				queryBuf.Append(" PrUtilitySale.Activity, PrUtilitySale.Price, PrUtilitySale.MinValue,");
				queryBuf.Append(" PrUtilitySale.MaxValue, PrUtilitySale.MarginalValue, PrUtility.Tag,");
				queryBuf.Append(" PrUtility.Description, PrUtilitySale.ReportGroup FROM PrUtilitySale, PrUtility WHERE");
				queryBuf.Append(" PrUtilitySale.SolutionID=PrUtility.SolutionID AND PrUtilitySale.CaseID=PrUtility.CaseID");
				queryBuf.Append(" AND PrUtilitySale.NodeID=PrUtility.ModelID AND PrUtilitySale.UtilityID=PrUtility.UtilityID");
				queryBuf.Append(" AND PrUtilitySale.SolutionID=? AND PrUtilitySale.CaseID=?");
				queryBuf.Append(" ORDER BY PrUtilitySale.ReportGroup, PrUtilitySale.ReportOrder");
			}
			else if (queryName == "PrGroupUtilityPurchase") {
				// Group row positions: 2 PeriodID, 3 NodeID, 4 GroupID, 5 MinValue, 6 MaxValue, 7
				// MarginalValue, 8 Description, 9 ReportTag. The group builders read Tag from 9
				// and Description from 8, the reverse of the utility queries.
				queryBuf.Append("SELECT PrGroupUtilityPurchase.SolutionID, PrGroupUtilityPurchase.CaseID, PrGroupUtilityPurchase.PeriodID,");
				queryBuf.Append(" PrGroupUtilityPurchase.NodeID, PrGroupUtilityPurchase.GroupID, PrGroupUtilityPurchase.MinValue,");
				queryBuf.Append(" PrGroupUtilityPurchase.MaxValue, PrGroupUtilityPurchase.MarginalValue, PrGroup.Description,");
				queryBuf.Append(" PrGroup.ReportTag FROM PrGroupUtilityPurchase, PrGroup WHERE");
				queryBuf.Append(" PrGroupUtilityPurchase.NodeID=PrGroup.NodeID AND PrGroupUtilityPurchase.SolutionID=PrGroup.SolutionID AND");
				queryBuf.Append(" PrGroupUtilityPurchase.CaseID=PrGroup.CaseID AND PrGroupUtilityPurchase.GroupID=PrGroup.GroupID AND");
				queryBuf.Append(" PrGroupUtilityPurchase.SolutionID=? AND PrGroupUtilityPurchase.CaseID=?");
				// Ordering by GroupID makes the group builders emit groups in ascending ID order,
				// because they keep groups in first-seen order.
				queryBuf.Append(" Order By PrGroupUtilityPurchase.GroupID");
			}
			else if (queryName == "PrGroupUtilitySale") {
				// Mirror of the group purchase query for sales, with identical column positions.
				queryBuf.Append("SELECT PrGroupUtilitySale.SolutionID, PrGroupUtilitySale.CaseID, PrGroupUtilitySale.PeriodID, PrGroupUtilitySale.NodeID,");
				queryBuf.Append(" PrGroupUtilitySale.GroupID, PrGroupUtilitySale.MinValue, PrGroupUtilitySale.MaxValue, PrGroupUtilitySale.MarginalValue,");
				queryBuf.Append(" PrGroup.Description, PrGroup.ReportTag FROM PrGroupUtilitySale, PrGroup WHERE");
				queryBuf.Append(" PrGroupUtilitySale.NodeID=PrGroup.NodeID AND PrGroupUtilitySale.SolutionID=PrGroup.SolutionID AND");
				queryBuf.Append(" PrGroupUtilitySale.CaseID=PrGroup.CaseID AND PrGroupUtilitySale.GroupID=PrGroup.GroupID AND");
				queryBuf.Append(" PrGroupUtilitySale.SolutionID=? AND PrGroupUtilitySale.CaseID=?");
				queryBuf.Append(" Order By PrGroupUtilitySale.GroupID");
			}
			else if (queryName == "PrGroupUtilityMemberPurch") {
				// Member rows reuse the utility purchase positions 0 to 11, so the member code
				// reads them with the same indexes. GroupID sits at 12, and PeriodID is selected
				// again at 13. The builders filter these rows with "GroupID=" and "PeriodID="
				// expressions.
				queryBuf.Append("SELECT PrUtilityPurchase.SolutionID, PrUtilityPurchase.CaseID, PrUtilityPurchase.PeriodID, PrUtilityPurchase.NodeID,");
				queryBuf.Append(" PrUtilityPurchase.UtilityID, PrUtilityPurchase.Activity, PrUtilityPurchase.Cost,");
				queryBuf.Append(" PrUtilityPurchase.MinValue, PrUtilityPurchase.MaxValue, PrUtilityPurchase.MarginalValue, PrUtility.Tag,");
				queryBuf.Append(" PrUtility.Description, PrGroupUtilityMember.GroupID, PrUtilityPurchase.PeriodID FROM PrUtility,");
				// The three-way join passes through PrGroupUtilityMember, so a utility yields one
				// row for each group it belongs to. The same utility can therefore show up under
				// several groups in the group reports.
				queryBuf.Append(" PrUtilityPurchase, PrGroupUtilityMember Where PrUtility.SolutionID=PrGroupUtilityMember.SolutionID AND");
				queryBuf.Append(" PrUtility.CaseID=PrGroupUtilityMember.CaseID AND PrUtility.ModelID=PrGroupUtilityMember.ModelID AND");
				queryBuf.Append(" PrUtility.UtilityID=PrGroupUtilityMember.UtilityID AND PrUtilityPurchase.SolutionID=PrGroupUtilityMember.SolutionID");
				queryBuf.Append(" AND PrUtilityPurchase.CaseID=PrGroupUtilityMember.CaseID AND PrUtilityPurchase.NodeID=PrGroupUtilityMember.ModelID");
				queryBuf.Append(" AND PrUtilityPurchase.UtilityID=PrGroupUtilityMember.UtilityID");
				queryBuf.Append(" AND PrGroupUtilityMember.SolutionID=? AND PrGroupUtilityMember.CaseID=?");
				// Only ReportOrder orders member rows, so within one group and period the members
				// appear in that order.
				queryBuf.Append(" ORDER BY PrUtilityPurchase.ReportOrder");
			}
			else if (queryName == "PrGroupUtilityMemberSale") {
				// Sale counterpart of the member purchase query, with Price at position 6 and the
				// same remaining positions.
				queryBuf.Append("SELECT PrUtilitySale.SolutionID, PrUtilitySale.CaseID, PrUtilitySale.PeriodID, PrUtilitySale.NodeID,");
				queryBuf.Append(" PrUtilitySale.UtilityID, PrUtilitySale.Activity, PrUtilitySale.Price,");
				queryBuf.Append(" PrUtilitySale.MinValue, PrUtilitySale.MaxValue, PrUtilitySale.MarginalValue, PrUtility.Tag,");
				queryBuf.Append(" PrUtility.Description, PrGroupUtilityMember.GroupID, PrUtilitySale.PeriodID");
				queryBuf.Append(" FROM PrUtility, PrUtilitySale, PrGroupUtilityMember Where PrUtility.SolutionID=PrGroupUtilityMember.SolutionID AND");
				queryBuf.Append(" PrUtility.CaseID=PrGroupUtilityMember.CaseID AND PrUtility.ModelID=PrGroupUtilityMember.ModelID AND");
				queryBuf.Append(" PrUtility.UtilityID=PrGroupUtilityMember.UtilityID AND PrUtilitySale.SolutionID=PrGroupUtilityMember.SolutionID");
				queryBuf.Append(" AND PrUtilitySale.CaseID=PrGroupUtilityMember.CaseID AND PrUtilitySale.NodeID=PrGroupUtilityMember.ModelID");
				queryBuf.Append(" AND PrUtilitySale.UtilityID=PrGroupUtilityMember.UtilityID");
				queryBuf.Append(" AND PrGroupUtilityMember.SolutionID=? AND PrGroupUtilityMember.CaseID=?");
				queryBuf.Append(" ORDER BY PrUtilitySale.ReportOrder");
			}
			else
				return null;

			// Reached only for the six known names; every other name has already returned null.
			return queryBuf.ToString();
		}

		/// <summary>
		/// Loads the named table once per name. Every uncached call first requires both reference
		/// sources and has them run their own queries. A false result from any step is returned at
		/// once and no maps are built. For the two group tables it then rebuilds the
		/// node→group→period lookup.
		/// </summary>
		public override bool DoQuery(String queryName)
		{
			bool retVal = false;

			// The same lock is taken by every builder and accessor here. C# locks are re-entrant
			// on one thread, so a builder that already holds it can call DoNodeFiltering without
			// blocking.
			lock (this) {
				// hasBeenQueriedList comes from the base class. A name already in it returns true
				// straight away, so the dependency queries and the map rebuild below run only on
				// the first successful call for that name.
				if (hasBeenQueriedList.ContainsKey(queryName))
					return true;

				// SetDataSourceRef(0, ...) must have been called first. The message names the type
				// expected in that slot.
				if (dataSrcRefList[0] == null)	
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "AlternateUtilityDataSrc"));

				// The dependency source is queried before this class's own table on each uncached
				// call. If it fails, its false result is returned and this table is not loaded.
				retVal = dataSrcRefList[0].DoQuery("PrAlternateUtility");
				if (!retVal)
					return retVal;

				// Slot 1, the group source, must also be set. The down builders use it for group
				// descriptions and group-number checks.
				if (dataSrcRefList[1] == null)	
					throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc"));

				// The group source's table must load before this one, so that GetGroupDescription
				// and IsGroupNumberValid have data when the tables are built.
				retVal = dataSrcRefList[1].DoQuery("PrGroup");
				if (!retVal)
					return retVal;

				// Loads this class's own table into dataSet under queryName. Only a true result
				// goes on to the map building below.
				retVal = base.DoQuery(queryName);
				if (!retVal)
					return retVal;

				// The locks are always taken in the same order, this and then dataSet, which is
				// also the order DoNodeFiltering uses. Keeping one order avoids lock-order
				// deadlocks between the two.
				lock (dataSet) {				//create all maps and hashs
					Hashtable groupHash, utilityHash, utilHash;
					int groupID, utilityID, periodID;

					// Only the two group queries feed the hashtables; the other four names just
					// load their table.
					if (queryName == "PrGroupUtilityPurchase") {
						// The map is cleared before it is rebuilt, so it reflects only the table
						// just loaded and holds no rows from an earlier load.
						nodeGroupPurchases.Clear();
						DataTable table = dataSet.Tables[queryName];
						foreach (DataRow row in table.Rows) {
							// Rows missing PeriodID (2), NodeID (3) or GroupID (4) cannot be keyed
							// and are skipped.
							if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(3)) {
								// The outer key is column 3, the middle key column 4 and the inner
								// key column 2, which match the node, group and period levels
								// described on the fields, whatever the local variable names say.
								utilityID = (int)row[4]; //GroupID
								periodID = (int)row[2]; //PeriodID
								groupID = (int)row[3]; //NodeID
								if (!nodeGroupPurchases.ContainsKey(groupID)) {
									groupHash = new Hashtable(50);
									nodeGroupPurchases.Add(groupID, groupHash);
								}
								else
									groupHash = (Hashtable)nodeGroupPurchases[groupID];

								if (!groupHash.ContainsKey(utilityID)) {
									utilHash = new Hashtable(50);
									groupHash.Add(utilityID, utilHash);
								}
								else
									utilHash = (Hashtable)groupHash[utilityID];

								// The first row for a node, group and period is kept and later
								// duplicates are ignored. With two rows for node 5, group 2,
								// period 7, only the first one reaches the subtotal row.
								if (!utilHash.ContainsKey(periodID))
									utilHash.Add(periodID, row);
							}
						}
					}
					else if (queryName == "PrGroupUtilitySale") {
						// Same three-level build as above, over the group sale table.
						nodeGroupSales.Clear();
						DataTable table = dataSet.Tables[queryName];
						foreach (DataRow row in table.Rows) {
							// Rows missing period, node or group are skipped, as for purchases.
							if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(3)) {
								utilityID = (int)row[4]; //GroupID
								periodID = (int)row[2]; //PeriodID
								groupID = (int)row[3]; //NodeID
								if (!nodeGroupSales.ContainsKey(groupID)) {
									utilityHash = new Hashtable(50);
									nodeGroupSales.Add(groupID, utilityHash);
								}
								else
									utilityHash = (Hashtable)nodeGroupSales[groupID];

								if (!utilityHash.ContainsKey(utilityID)) {
									utilHash = new Hashtable(50);
									utilityHash.Add(utilityID, utilHash);
								}
								else
									utilHash = (Hashtable)utilityHash[utilityID];

								// The first row per node, group and period wins here as well.
								if (!utilHash.ContainsKey(periodID))
									utilHash.Add(periodID, row);
							}
						}
					}
				} // lock	

			} //lock this
		
			// True only when the dependency queries and this table's own query all succeeded.
			return retVal;
		}

		/// <summary>
		/// Returns the rows of a loaded table for one node, optionally narrowed by an extra
		/// DataTable filter expression. It returns null for names other than the six query names.
		/// </summary>
		public override DataRow[] DoNodeFiltering(String queryName, int nodeID, String extraFilter)
		{
			lock (this) {
				// The base call's return value is not used. The rows returned below come from
				// Select on this class's own dataset table.
				base.DoNodeFiltering(queryName, nodeID, extraFilter);

				lock (dataSet) {
					// The named table must already be in dataSet. The DataTableCollection indexer
					// gives null for a missing name, and the Select call below would then throw
					// NullReferenceException.
					DataTable table = dataSet.Tables[queryName];
					String filter;
					// All six branches build the same filter. With nodeID 5 and extraFilter
					// "PeriodID=7" it becomes "NodeID=5 AND PeriodID=7". A null extraFilter leaves
					// just "NodeID=5".
					if (queryName == "PrUtilityPurchase") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						// Select returns a new array, which is empty when no row matches, so
						// callers can loop over it without a null check for known names.
						return table.Select(filter);
					}
					else if (queryName == "PrUtilitySale") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						return table.Select(filter);
					}
					else if (queryName == "PrGroupUtilityPurchase") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						return table.Select(filter);
					}
					else if (queryName == "PrGroupUtilitySale") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						return table.Select(filter);
					}
					else if (queryName == "PrGroupUtilityMemberPurch") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						return table.Select(filter);
					}
					else if (queryName == "PrGroupUtilityMemberSale") {
						if (extraFilter != null)
							filter = "NodeID=" + nodeID + " AND " + extraFilter;
						else
							filter = "NodeID=" + nodeID;
						return table.Select(filter);
					}
					// Only unknown names reach here. Callers that loop over the result would throw
					// on this null.
					return null;
				}

			} //lock this
		}


/// overide Srcrequired Methods
		public override int DataSourceRefCount 
			{	get {return dataSrcRefList.Length;}
			}

		/// <summary>
		/// Tells the host which source type belongs in each reference slot: slot 0 takes
		/// AlternateUtilityDataSrc and slot 1 takes GroupDataSrc.
		/// </summary>
		public override System.Type GetDataSourceRefType(int index)
			{
				// Only 0 and 1 are valid while the array has two slots. Anything else throws
				// ArgumentException, so the return below is never reached.
				if ((index >= dataSrcRefList.Length) || (index < 0))
					throw new ArgumentException(Strings.IndexIsOutOfBounds);

				// AlternateUtilityDataSrc used only to lookup utility Ids

				if (index == 0)
					return typeof(AlternateUtilityDataSrc);
				if (index == 1)
					return typeof(GroupDataSrc);
				return null;
			}

		/// <summary>
		/// Stores a dependency reference under the instance lock, so it cannot change while DoQuery
		/// or a builder is reading the slots.
		/// </summary>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
			{
				lock (this) {
					// The same bounds rule as GetDataSourceRefType: only indexes 0 and 1 are
					// accepted.
					if ((index >= dataSrcRefList.Length) || (index < 0))
						throw new ArgumentException(Strings.IndexIsOutOfBounds);

					dataSrcRefList[index] =  dataSourceRef;
				}
			}


		/// <summary>
		/// Dispatches on the concrete report type and then on the section name. A combination that
		/// matches no branch returns null, so callers must treat null as meaning the section is not
		/// supplied here.
		/// </summary>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, String sectionName)
		{
			lock (this) {
				// Down reports have four sections: the utility tables share one builder with a
				// sale flag, and group purchases and group sales have separate builders.
				if (pimsReport is DownReport || pimsReport is DownTextReport)
				{ // this covers charts generated by down reports
					if (sectionName == "UtilityPurchases")
						return GetDownUtilPurchSaleTables(pimsReport, pimsReport.ModelID, false);
					if (sectionName == "GroupUtilityPurchases")
						return GetDownGrpUtilPurchaseTables(pimsReport, pimsReport.ModelID);
					if (sectionName == "UtilitySales")
						return GetDownUtilPurchSaleTables(pimsReport, pimsReport.ModelID, true);
					if (sectionName == "GroupUtilitySales")
						return GetDownGrpUtilSaleTables(pimsReport, pimsReport.ModelID);
				}
				else if (pimsReport is AcrossReport || pimsReport is AcrossTextReport)
				{ // this covers charts generated by across reports
					// For across reports the name's prefix picks the builder and the purchase or
					// sale flag, and the suffix after the dash picks the AcrossReportType. For
					// example, "GroupUtilitySales-DollarTotal" goes to the group builder with
					// DollarTotal and forSale true.
					if (sectionName == "UtilityPurchases-Rate") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, false);
					if (sectionName == "GroupUtilityPurchases-Rate") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, false);
					if (sectionName == "UtilitySales-Rate") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, true);
					if (sectionName == "GroupUtilitySales-Rate") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, true);

					if (sectionName == "UtilityPurchases-PeriodTotal") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, false);
					if (sectionName == "GroupUtilityPurchases-PeriodTotal") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, false);
					if (sectionName == "UtilitySales-PeriodTotal") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, true);
					if (sectionName == "GroupUtilitySales-PeriodTotal") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal, true);

					if (sectionName == "UtilityPurchases-DollarRate")
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate, false);
					if (sectionName == "GroupUtilityPurchases-DollarRate") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate, false);
					if (sectionName == "UtilitySales-DollarRate") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate, true);
					if (sectionName == "GroupUtilitySales-DollarRate") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarRate, true);

					if (sectionName == "UtilityPurchases-DollarTotal")
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal, false);
					if (sectionName == "GroupUtilityPurchases-DollarTotal") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal, false);
					if (sectionName == "UtilitySales-DollarTotal") 
						return GetAcrossUtilPurchSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal, true);
					if (sectionName == "GroupUtilitySales-DollarTotal") 
						return GetAcrossGrpUtilPurchaseSaleTables(pimsReport, pimsReport.ModelID, AcrossReportType.DollarTotal, true);

					// The Expanded sections use their own builders, which show all measures per
					// utility instead of one measure per AcrossReportType.
					if (sectionName == "UtilityPurchases-Expanded") 
						return GetAcrossUtilExpandedTables(pimsReport, pimsReport.ModelID, false);
					if (sectionName == "GroupUtilityPurchases-Expanded") 
						return GetAcrossGrpUtilExpandedTables(pimsReport, pimsReport.ModelID, false);
					if (sectionName == "UtilitySales-Expanded") 
						return GetAcrossUtilExpandedTables(pimsReport, pimsReport.ModelID, true);
					if (sectionName == "GroupUtilitySales-Expanded") 
						return GetAcrossGrpUtilExpandedTables(pimsReport, pimsReport.ModelID, true);

					// Cost reads purchase rows and Price reads sale rows. Both show column 6 per
					// period.
					if (sectionName == "Utility-Cost")
						return GetAcrossUtilCostPriceTables(pimsReport, pimsReport.ModelID, false);
					if (sectionName == "Utility-Price")
						return GetAcrossUtilCostPriceTables(pimsReport, pimsReport.ModelID, true);
				}
				else if (pimsReport is SummarySolutionReport || pimsReport is SummarySolutionTextReport)
				{
					// Periodic solutions get the across sheet with one column per period, and
					// single-period ones get the down sheet. forHtml is true here, so values are
					// formatted as text.
					bool periodicSol = solutionInfo.IsPeriodic(solutionID);
					if (sectionName == "UtilityPurchases") 
					{
						if (periodicSol)
							return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, false, true, false);
						else
							return GetDownUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, false, true);
					}
					if (sectionName == "UtilitySales") 
					{
						if (periodicSol)
							return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, true, true, false);
						else
							return GetDownUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, true, true);
					}
				}
				else if (pimsReport is SummarySolutionExcelSheet)
				{
					// The Excel path passes forHtml false, so cells receive numeric values and
					// headers are looked up in upper case.
					bool periodicSol = solutionInfo.IsPeriodic(solutionID);
					if (sectionName == "UtilityPurchases") 
					{
						if (periodicSol)
							return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, false, false, false);
						else
							return GetDownUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, false, false);
					}
					if (sectionName == "UtilitySales") 
					{
						if (periodicSol)
							return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, true, false, false);
						else
							return GetDownUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, true, false);
					}

					// Pricing sections always use the across layout, whether or not the solution
					// is periodic, and show column 6 instead of activity.
					if (sectionName == "UtilityPurchases-Pricing")
						return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, false, false, true);
					if (sectionName == "UtilitySales-Pricing") 
						return GetAcrossUtilPurchSaleSheets(pimsReport, pimsReport.ModelID, true, false, true);
				}
				// Reached by any report type or section name not matched above.
				return null;
			} //lock
		}

		/// <summary>
		/// Builds one eight-column table per period for a node. Each utility gets a detail row,
		/// each report group gets a subtotal row and spacer, and a grand total of value follows the
		/// last row. Everything is scaled by 1000 for display.
		/// </summary>
		protected TableDataList GetDownUtilPurchSaleTables(IPimsTableReport pimsReport, int nodeID, bool forSale)
		{
			lock (this) {
				// Unit and scale settings are read for this node. The text settings feed the
				// header labels and MSCALE multiplies every value figure.
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, nodeID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MSCALETEXT");
				// With no scaling, the value column is headed in the plain money unit instead of
				// the scale text.
				if (modelScale == 1.0)
					modelScaleText = moneyText;

				// A setting of 1 turns on zero suppression: detail, subtotal and total rows whose
				// activity or value is zero are removed after they are built.
				int aktzer = solutionInfo.GetIntegerSetting(solutionID, caseID, nodeID, "ZeroPSSectionOn");
		
				String title = GetResourceString("Utility Purchases");
				if (forSale)
 					title = GetResourceString("Utility Sales");
				
				// Eight labels, in the same order the cells are added to each detail row: tag,
				// description, activity per time, minimum, maximum, money per unit, scaled value
				// per time, marginal value. The title appears in both of the first two slots.
				String[] headerLabels = 
					new String[] {title, title, GetResourceString("Units") + "/" + timeText, GetResourceString("Minimum"),
					GetResourceString("Maximum"), moneyText + "/" + GetResourceString("Unit"), modelScaleText + "/" + timeText, GetResourceString("Marg Val")};
				CellAlignment[] headerAligns = new CellAlignment[]
					{CellAlignment.AlignLeft, CellAlignment.AlignLeft, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, 
					 CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};

				// Both formats are clones, so changing NumberDecimalDigits does not alter the
				// report's own NumberFormatInfo. zeroDec drives the "N" figures and threeDec the
				// "F" figures.
				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;

				String dataTag = "PrUtilityPurchase";
				if (forSale)
					dataTag = "PrUtilitySale";

				// periodic only affects the titles. One table is still built for each period, and
				// a non-periodic solution just gets one table with the plain title.
				bool periodic = solutionInfo.IsPeriodic(solutionID);
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String tableTitle;
				GroupDataSrc groupSrc = (GroupDataSrc)dataSrcRefList[1];
				TableDataList retList = new TableDataList();
				// Each pass adds its own TableData to retList, so the list holds one table per
				// period in period order.
				for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
					if (periodic)
						tableTitle = title + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
					else
						tableTitle = title;

					// Eight fixed columns. The six numeric ones start at 30 and step by 12 (30,
					// 42, 54, 66, 78, 90), each with 11 as the second argument.
					FixPositionColumnSpec[] retCols = new FixPositionColumnSpec[8];
					retCols[0] = new FixPositionColumnSpec(2, 4);
					retCols[1] = new FixPositionColumnSpec(7, 22);
					int col = 30;
					for (int colIndex = 0; colIndex < 6; colIndex++)
						retCols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);

					TableData retTable = pimsReport.CreateTableData(retCols);
					// The table is added to the list before it is filled, so an early exit would
					// still return it with only its header.
					retList.AddExistedTable(retTable);
					retTable.Title = tableTitle;
					// Only the first period's table carries the table-of-contents anchor, so the
					// section has a single entry whatever the number of periods.
					if (periodIndex == 0) {
						TocItem item = new TocItem();
						if (forSale) {
							item.AnchorName = "Utility_Sales";
							item.TextName = GetResourceString("Utility Sales");
						}
						else {
							item.AnchorName = "Utility_Purchases";
							item.TextName = GetResourceString("Utility Purchases");
						}
						item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						retTable.Anchor = item;
					}
	
					TableRow row = retTable.AddRow();
					row.AsHead = true;
					row.AddHeads(headerLabels, headerAligns, true);
		
					// The position is turned into the stored period ID before filtering, because
					// rows carry IDs and not positions.
					int periodID = this.periodIDs[periodIndex];
					// Purchase or sale rows for this node and period, in query order, with each
					// report group contiguous.
					DataRow[] records = this.DoNodeFiltering(dataTag, nodeID, "PeriodID=" + periodID);
					// keepCost is the grand total of group values. totalActivity and valDollar are
					// per-group sums that are reset at each subtotal. badActivity and badMaxVal
					// blank the matching subtotal cells, and badActivityGroup blanks the grand
					// total.
					double keepCost = 0;
					int groupID = -1, lastGroupID = -1;
					double totalActivity = 0;
					bool badActivity = false, badActivityGroup = false;
					double valDollar = 0;
					bool badMaxVal = false;
					DataRow tempRecord = null;
					for (int crsnt = 0; crsnt < records.Length; crsnt++) {
						tempRecord = records[crsnt];
						// A row without a Tag (column 10) produces no cells and adds nothing to
						// any sum. If it is the last row, no closing subtotal or grand total is
						// written either.
						if (tempRecord.IsNull(10))	// if this is here then all is null, so skip
							continue;

						row = retTable.AddRow();
						TableCell cell = row.AddCell();
						cell.Bold = true;
						cell.Align = CellAlignment.AlignLeft;
						if (!tempRecord.IsNull(10))
							cell.Text = (String)tempRecord[10];

						cell = row.AddCell();
						cell.Bold = true;
						cell.Align = CellAlignment.AlignLeft;
						if (!tempRecord.IsNull(11))
							cell.Text = (String)tempRecord[11];

						double record5 = 0.0;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Activity (column 5) is shown times 1000 with no decimals; 0.01234 shows
						// as 12. A null activity leaves the cell blank and blocks the group's
						// activity subtotal.
						if (!tempRecord.IsNull(5)) {
							record5 = (double)tempRecord[5];
							cell.Text = (record5 * 1000).ToString("N", zeroDec);
							totalActivity += record5;
						}
						else
							badActivity = true;

						double record7 = 0.0;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Minimum (column 7) and maximum (column 8) use the same times-1000,
						// no-decimal format as activity.
						if (!tempRecord.IsNull(7)) {
							record7 = (double)tempRecord[7];
							cell.Text = (record7 * 1000).ToString("N", zeroDec);
						}

						double record8 = 0.0;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						if (!tempRecord.IsNull(8)) {
							record8 = (double)tempRecord[8];
							cell.Text = (record8 * 1000).ToString("N", zeroDec);
						}

						double record6 = 0.0;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Cost or price (column 6) is shown unscaled with three decimals; 1.23456
						// shows as 1.235.
						if (!tempRecord.IsNull(6)) {
							record6 = (double)tempRecord[6];
							cell.Text = record6.ToString("F", threeDec);
						}

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Value is activity × cost × MSCALE. With activity 0.5, cost 2 and scale 1
						// it is 1.0, shown as 1000 and added to valDollar. If either input is null
						// the cell stays blank and badMaxVal hides the group's value subtotal.
						if (!tempRecord.IsNull(5) && !tempRecord.IsNull(6)) {
							record6 = (double)tempRecord[5] * (double)tempRecord[6] * modelScale;
							valDollar += record6;
							cell.Text = (record6 * 1000).ToString("N", zeroDec);
						}
						else
							badMaxVal = true;

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Marginal value comes from column 9. A value of exactly zero is left
						// blank instead of printed as 0.000.
						if (!tempRecord.IsNull(9)) {
							record6 = (double)tempRecord[9];
							if (record6 != 0)
								cell.Text = record6.ToString("F", threeDec);

						}

						// The row just added is removed after its figures were summed. record5
						// stays 0.0 when activity is null, so null-activity rows are also removed,
						// and a zero activity adds nothing to either sum.
						if ((aktzer == 1) && (record5 == 0.0))
							retTable.RemoveRow(retTable.Count - 1);

						// ReportGroup (column 12) is unboxed as short, so that column must arrive
						// typed as Int16 or this cast throws InvalidCastException. A null here
						// also throws.
						groupID = (short)tempRecord[12];
						// Looks ahead one row. A null group on the next row leaves lastGroupID
						// equal to groupID, so no subtotal is written at that boundary.
						if (crsnt < (records.Length - 1)) {
							DataRow temp2Record;
							temp2Record = records[crsnt + 1];
							if (temp2Record.IsNull(12))
								lastGroupID = groupID;
							else
								lastGroupID = (short)temp2Record[12];
						}

						// A subtotal closes the group on the last row or when the next row's group
						// differs. For groups 1, 1, 2 it comes after the second row (next is 2)
						// and after the third (last).
						if ((crsnt == records.Length - 1) || (lastGroupID != groupID)) {
							row = retTable.AddRow();
							row.Bold = true;
							cell = row.AddCell();		//first column is blank
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							// The group name comes from the group source, which must already have
							// run its PrGroup query.
							cell.Text = groupSrc.GetGroupDescription(nodeID, groupID);

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// The activity subtotal is shown only when every row in the group had
							// an activity and the group source accepts the group number for this
							// node.
							if (!badActivity && groupSrc.IsGroupNumberValid(nodeID, groupID))
								cell.Text = (totalActivity * 1000).ToString("N", zeroDec);

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							DataRow tempPurchases = null;
							// Minimum, maximum and marginal value for the subtotal come from the
							// group row that DoQuery indexed under node, group and period. If the
							// group query was never run, the lookups miss and those cells stay
							// blank.
							if (!forSale)
							{
								Hashtable groupUtils;
								if (nodeGroupPurchases.ContainsKey(nodeID)) 
								{
									groupUtils = (Hashtable)nodeGroupPurchases[nodeID];
									if (groupUtils.ContainsKey(groupID)) {
										Hashtable utils = (Hashtable)groupUtils[groupID];
										if (utils.ContainsKey(periodID)) {
											tempPurchases = (DataRow)utils[periodID];
											if (!tempPurchases.IsNull(5))
												cell.Text = (((double)tempPurchases[5]) * 1000).ToString("N", zeroDec);
										}
									}
								}
							}
							else if (nodeGroupSales.ContainsKey(nodeID))
							{
								Hashtable groupUtils = (Hashtable)nodeGroupSales[nodeID];
								if (groupUtils.ContainsKey(groupID)) {
									Hashtable utils = (Hashtable)groupUtils[groupID];
									if (utils.ContainsKey(periodID)) {
										tempPurchases = (DataRow)utils[periodID];
										if (!tempPurchases.IsNull(5))
											cell.Text = (((double)tempPurchases[5]) * 1000).ToString("N", zeroDec);
									}
								}
							}

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if ((tempPurchases != null) && !tempPurchases.IsNull(6))
								cell.Text = (((double)tempPurchases[6]) * 1000).ToString("N", zeroDec);

							// The money-per-unit column is left empty on subtotal rows; the next
							// cell holds the summed value.
							cell = row.AddCell();
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!badMaxVal)
								cell.Text = (valDollar * 1000).ToString("N", zeroDec);

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// Group marginal value (group column 7) is printed only when it is
							// present and non-zero.
							if ((tempPurchases != null) && !tempPurchases.IsNull(7) && ((double)tempPurchases[7]) != 0)
								cell.Text = ((double)tempPurchases[7]).ToString("F", threeDec);

							// Zero suppression removes the subtotal row when the group's activity
							// sum is exactly zero.
							if ((aktzer == 1) && (totalActivity == 0))
								retTable.RemoveRow(retTable.Count - 1);

							// A group with any missing value is left out of keepCost and marks the
							// grand total as unknown. Complete groups add their value sum.
							if (badMaxVal)
								badActivityGroup = true;
							else
								keepCost += valDollar;
							// The per-group sums and flags are reset so the next group starts from
							// zero.
							totalActivity = 0;
							valDollar = 0;
							badActivity = false;
							badMaxVal = false;
							// An empty spacer row with one cell spanning all eight columns
							// separates groups.
							row = retTable.AddRow();
							cell = row.AddCell();
							cell.Span = headerLabels.Length;
						}

						// The grand total row appears once, after the last record's subtotal. Only
						// the value column (the seventh cell) is filled.
						if (crsnt == (records.Length - 1)) {
							row = retTable.AddRow();
							row.Bold = true;
							cell = row.AddCell();	//first column is blank
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							if (forSale)
								cell.Text = "Total Utilities Sales";
							else
								cell.Text = "Total Utilities";

							cell = row.AddCell();
							cell = row.AddCell();
							cell = row.AddCell();
							cell = row.AddCell();
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// The grand total is blank when any group had a missing value, because
							// keepCost would then be incomplete.
							if (!badActivityGroup)
								cell.Text = (keepCost * 1000).ToString("N", zeroDec);

							cell = row.AddCell();
							if (aktzer == 1 && keepCost == 0)
								retTable.RemoveRow(retTable.Count - 1);
						}
					} //for rows
					// Count above 1 means the table has rows beyond its header. The scale footnote
					// and "!" flag are added only when MSCALE is not 1.
					if ((retTable.Count > 1) && (modelScale != 1)) {
						String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
						String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
						retTable.AddNote("!", bangMarkText);
						retTable.AddActiveFlag("!");
					}

				} //for periodCount
				// Only the first table is checked. When it holds just its header row, the whole
				// list is cleared, including the tables for later periods.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds a single table with one row per utility, one column per period and an average or
		/// total column. The acrossReportType chooses between activity and money and between a rate
		/// and a period total, and group subtotal rows are inserted where the report group changes.
		/// </summary>
		protected TableDataList GetAcrossUtilPurchSaleTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType, bool forSale)
		{
			lock (this) {
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, nodeID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MSCALETEXT");
				if (modelScale == 1.0)
						modelScaleText = moneyText;

				int aktzer = solutionInfo.GetIntegerSetting(solutionID, caseID, nodeID, "ZeroPSSectionOn");
		
				// Only a no-decimal format is needed, because every figure in this table is scaled
				// by 1000 and printed with "N".
				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;

				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String tableTitle = "";

				TableDataList retList = new TableDataList();
				// Tag, description, one column per period and a final average or total column.
				// With three periods the numeric columns start at 28, 40 and 52, and the last one
				// at 64.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[3 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				int col = 28;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);
				cols[2 + periodCount] = new FixPositionColumnSpec(col + periodCount * 12, 11);

				TableData retTable = pimsReport.CreateTableData(cols);
				retList.AddExistedTable(retTable);

				// Titles combine the section name with the unit of the chosen type: units per
				// time, period totals, scaled money per time, or totals.
				if (!forSale) {
					if (acrossReportType == AcrossReportType.Rate)
						tableTitle = GetResourceString("Utility Purchases") + " -- " + GetResourceString("Units") + "/" + timeText;
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						tableTitle = GetResourceString("Utility Purchases") + " -- " + GetResourceString("Period Totals");
					else if (acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Utility Purchases") + " -- " + modelScaleText + "/" + timeText;
					else if (acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Utility Purchases") + " -- " + GetResourceString("Totals");
				}
				else {
					if (acrossReportType == AcrossReportType.Rate)
						tableTitle = GetResourceString("Utility Sales") + " -- " + GetResourceString("Units") + "/" + timeText;
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						tableTitle = GetResourceString("Utility Sales") + " -- " + GetResourceString("Period Totals");
					else if (acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Utility Sales") + " -- " + modelScaleText + "/" + timeText;
					else if (acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Utility Sales") + " -- " + GetResourceString("Totals");
				}
	
				retTable.Title = tableTitle;

				GroupDataSrc gSrc = (GroupDataSrc)dataSrcRefList[1];

				// Each type has its own anchor name, so all four across tables of one section can
				// appear in the same contents list.
				TocItem item = new TocItem();
				item.TextName = tableTitle;
				if (!forSale) {				//"Utility Purchases - Rate"
					if (acrossReportType == AcrossReportType.Rate)
						item.AnchorName = "Utility_Purchases_Rate";
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						item.AnchorName = "Utility_Purchases_PeriodTotal";
					else if (acrossReportType == AcrossReportType.DollarRate)
						item.AnchorName = "Utility_Purchases_DollarRate";
					else if (acrossReportType == AcrossReportType.DollarTotal)
						item.AnchorName = "Utility_Purchases_DollarTotal";
				}
				else {				//"Utility Sales - Rate"
					if (acrossReportType == AcrossReportType.Rate)
						item.AnchorName = "Utility_Sales_Rate";
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						item.AnchorName = "Utility_Sales_PeriodTotal";
					else if (acrossReportType == AcrossReportType.DollarRate)
						item.AnchorName = "Utility_Sales_DollarRate";
					else if (acrossReportType == AcrossReportType.DollarTotal)
						item.AnchorName = "Utility_Sales_DollarTotal";
				}
				item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				retTable.Anchor = item;
				
				// The first header cell spans the tag and description columns, which the 2 passed
				// as the last argument sets.
				TableRow row = retTable.AddRow();
				row.AsHead = true;
				if (!forSale) {
					if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
						row.AddCell(GetResourceString("Utility Purchases Cost"), CellAlignment.AlignLeft, 2);
					else
						row.AddCell(GetResourceString("Utility Purchases"), CellAlignment.AlignLeft, 2);
				}
				else {
					if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal)
						row.AddCell(GetResourceString("Utility Sales Price"), CellAlignment.AlignLeft, 2);
					else
						row.AddCell(GetResourceString("Utility Sales"), CellAlignment.AlignLeft, 2);
				}

				int columnCount = 2;
				double totalDays = 0;
				double[] periodDays = new double[periodCount];
				// Period days are cached per position for the day weighting below, and totalDays
				// is their sum, used as the divisor for averages.
				for (int index = 0; index < periodCount; index++) {
					periodDays[index] = solutionInfo.PeriodDays(solutionID, caseID, index);
					totalDays += periodDays[index];
					TableCell cell;
					cell = row.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, index), CellAlignment.AlignRight);
					// In total modes each period header gets a second line with the whole number
					// of days. The int cast truncates, so 30.5 shows as 30.
					if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
						cell.SecondRowText = ((int)periodDays[index]).ToString() + " " + timeText;
				}

				TableCell title;
				// Rate modes end with an Average column and total modes with a Total column that
				// also shows the summed days.
				if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
					title = row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
				{
					title = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					title.SecondRowText = ((int)totalDays).ToString() + " " + timeText;
				}
				else
					title = row.AddCell("", CellAlignment.AlignRight);

				DataRow[] records;
				if (!forSale)
					records = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", nodeID, null);

				// utilUtilID maps utility ID to a map from period ID to row, and utilIDs keeps
				// utilities in first-seen order, which follows the query's ReportGroup and
				// ReportOrder sort. Rows without period, utility or Tag are skipped, and the first
				// row per utility and period wins.
				Hashtable utilUtilID = new Hashtable(100);
				ArrayList utilIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(10)) {
						int periodID = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilPeriodMap;
						if (!utilUtilID.ContainsKey(utilityID)) {
							utilPeriodMap = new Hashtable(50);
							utilUtilID.Add(utilityID, utilPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = utilityID;
							current.Name = (String)rec[10];
							if (!rec.IsNull(11))
								current.Description = (String)rec[11];
							// The group number travels with the utility so the next utility's
							// group can be compared when deciding on a subtotal.
							if (!rec.IsNull(12))
								current.GroupID = (short)rec[12];
							utilIDs.Add(current);
						}
						else
							utilPeriodMap = (Hashtable)utilUtilID[utilityID];

						if (!utilPeriodMap.ContainsKey(periodID))
							utilPeriodMap.Add(periodID, rec);
					}
				}

				// groupActivity holds the current group's sums per period and is cleared when its
				// subtotal is written. groupValue keeps a running sum across all groups for the
				// grand total row.
				int groupID = -1, prevGroupID = -1;
				double[] groupActivity = new double[periodCount];
				double[] groupValue = new double[periodCount];
				for (int index = 0; index < periodCount; index++) {
					groupActivity[index] = 0;
					groupValue[index] = 0;
				}

				for (int index = 0; index < utilIDs.Count; index++) {
					StreamIdentity current = (StreamIdentity)utilIDs[index];
					if (utilUtilID.ContainsKey(current.ID)) {
						Hashtable utilPeriodIDMap = (Hashtable)utilUtilID[current.ID];
						row = retTable.AddRow();
						TableCell cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = current.Name;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = current.Description;
						// totalCost is a day-weighted sum, and badCost blanks the utility's last
						// cell when any period's figure could not be weighted.
						double totalCost = 0;
						bool badCost = false;
						double modelMinValue = 1;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// A period with no row for this utility leaves an empty cell and does
							// not set badCost.
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPrUtilityPurchase = (DataRow)utilPeriodIDMap[periodID];
								// A period with a null cost adds nothing to the money.
								modelMinValue = tempPrUtilityPurchase.IsNull(6) ? 0 : (double)tempPrUtilityPurchase[6];
								if (!tempPrUtilityPurchase.IsNull(5)) {
									double tempRecord5;
									// Rate and PeriodTotal use the activity itself. The two dollar
									// types use activity × column 6 × MSCALE, so a null column 6
									// yields 0 through the line above.
									if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
										tempRecord5 = (double)tempPrUtilityPurchase[5];
									else
										tempRecord5 = (double)tempPrUtilityPurchase[5] * modelMinValue * modelScale;

									// The figure is added to the group sum before display and
									// suppression, so a row removed later still counts toward its
									// group.
									groupActivity[periodIndex] += tempRecord5;
									if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate) {
										// In dollar modes the cell stays blank when column 6 is
										// null, even though the 0 it produced was still summed.
										if ((acrossReportType == AcrossReportType.Rate) || ((!tempPrUtilityPurchase.IsNull(6)) && (acrossReportType == AcrossReportType.DollarRate)))
											cell.Text = (tempRecord5 * 1000).ToString("N", zeroDec);
									}
									else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal) {
										// Total modes print the rate times the period's days: 0.2
										// over 31 days shows as 6200.
										if ((acrossReportType == AcrossReportType.PeriodTotal) || ((!tempPrUtilityPurchase.IsNull(6)) && (acrossReportType == AcrossReportType.DollarTotal)))
										cell.Text = (tempRecord5 * periodDays[periodIndex] * 1000).ToString("N", zeroDec);
									}

									// <'at lower limit' flag
									if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
									{
										// The ">" flag is set when the activity equals MinValue
										// (column 7) exactly. It is tested only in the two
										// activity modes, so money figures are never compared with
										// limits.
										if ((!tempPrUtilityPurchase.IsNull(7)) && (tempRecord5 == (double)tempPrUtilityPurchase[7])) {
											cell.FlagText = ">";
											retTable.AddNote(">", "IDS_AT_LOWER_LIMIT");
										}
									}

									// >'at upper limit' flag
									if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.PeriodTotal)
									{
										// The "<" flag is set when the activity equals MaxValue
										// (column 8) exactly. Because this test runs after the
										// minimum test, "<" replaces ">" when both limits are
										// equal.
										if ((!tempPrUtilityPurchase.IsNull(8)) && (tempRecord5 == (double)tempPrUtilityPurchase[8])) {
											cell.FlagText = "<";
											retTable.AddNote("<", "IDS_AT_UPPER_LIMIT");
										}
									}

									// Day weighting: rates 0.1 over 30 days and 0.2 over 31 days
									// give 3 + 6.2 = 9.2. A period with zero or negative days
									// marks the utility's final cell as unknown.
									if (periodDays[periodIndex] > 0)
										totalCost += tempRecord5 * periodDays[periodIndex];
									else
										badCost = true;
								}
								else
									badCost = true;

								// The utility's group is taken from its rows. When several periods
								// carry it, the last period's value stands.
								if (!tempPrUtilityPurchase.IsNull(12))
									groupID = (short)tempPrUtilityPurchase[12];

							} // if utility exists in a period
						} // for each period

						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// Rate modes divide the weighted sum by totalDays: 9.2 / 61 ≈ 0.1508,
						// shown as 151. Total modes show 9.2 × 1000 = 9200.
						if (!badCost) {
							if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								cell.Text = (totalCost / totalDays * 1000).ToString("N", zeroDec);
							else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								cell.Text = (totalCost * 1000).ToString("N", zeroDec);
						}

						// Zero suppression tests the weighted sum, which is zero when every
						// period's figure was zero.
						if ((aktzer == 1) && (totalCost == 0))
							retTable.RemoveRow(retTable.Count - 1);

						// prevGroupID is loaded with the next utility's group number. It is left
						// unchanged on the last utility, whose subtotal is forced by the index
						// test below.
						if (index < (utilIDs.Count - 1))
							prevGroupID = ((StreamIdentity)utilIDs[index + 1]).GroupID;

						// A subtotal row follows the last utility and each utility whose next
						// neighbour belongs to another group.
						if ((index == utilIDs.Count - 1) || (prevGroupID != groupID)) {
							row = retTable.AddRow();
							row.Bold = true;
							cell = row.AddCell();	//first column is blank
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							cell.Text = gSrc.GetGroupDescription(nodeID, groupID);
							double totalGroupCost = 0;
							for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// && binds tighter than ||, so this reads (Rate and a valid group)
								// or DollarRate. Dollar rows print whatever the group's validity,
								// and PeriodTotal and DollarTotal fall through to the next test.
								if ((acrossReportType == AcrossReportType.Rate) && (gSrc.IsGroupNumberValid(nodeID, groupID)) || (acrossReportType == AcrossReportType.DollarRate))
									cell.Text = ((groupActivity[periodIndex]) * 1000).ToString("N", zeroDec);
								else if ((acrossReportType == AcrossReportType.PeriodTotal) && (gSrc.IsGroupNumberValid(nodeID, groupID)) || (acrossReportType == AcrossReportType.DollarTotal))
									cell.Text = ((groupActivity[periodIndex]) * periodDays[periodIndex] * 1000).ToString("N", zeroDec);

								// The group's day-weighted sum skips periods without positive days
								// instead of marking the subtotal unknown.
								if (periodDays[periodIndex] > 0)
									totalGroupCost += groupActivity[periodIndex] * periodDays[periodIndex];

								// The group's per-period sums move into groupValue and are then
								// cleared, ready for the next group.
								groupValue[periodIndex] += groupActivity[periodIndex];
								groupActivity[periodIndex] = 0;
							}

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// The last subtotal cell uses the same precedence as above: an average
							// over totalDays in rate modes, or the weighted sum in total modes.
							if ((acrossReportType == AcrossReportType.Rate) && (gSrc.IsGroupNumberValid(nodeID, groupID)) || (acrossReportType == AcrossReportType.DollarRate))
								cell.Text = ((totalGroupCost) / totalDays * 1000).ToString("N", zeroDec);
							else if ((acrossReportType == AcrossReportType.PeriodTotal) && (gSrc.IsGroupNumberValid(nodeID, groupID)) || (acrossReportType == AcrossReportType.DollarTotal))
								cell.Text = ((totalGroupCost) * 1000).ToString("N", zeroDec);
  							if ((aktzer == 1) && (totalGroupCost == 0))
								retTable.RemoveRow(retTable.Count - 1);

							// Spacer row between groups, made of a single spanning cell.
							row = retTable.AddRow();
							cell = row.AddCell();
							cell.Span = columnCount + periodCount;
						}
						// Only the two money types get a grand total row, written once after the
						// last utility has been processed.
						if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal) {
							if (index == utilIDs.Count - 1) {
								row = retTable.AddRow();
								row.Bold = true;
								cell = row.AddCell();	//first column is blank
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignLeft;
								cell.Text = GetResourceString("Total Utilities");
								double totalFinalCost = 0;
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.DollarRate))
										cell.Text = ((groupValue[periodIndex]) * 1000).ToString("N", zeroDec);
									else if ((acrossReportType == AcrossReportType.PeriodTotal) || (acrossReportType == AcrossReportType.DollarTotal))
										cell.Text = ((groupValue[periodIndex]) * periodDays[periodIndex] * 1000).ToString("N", zeroDec);

									// The grand total is weighted by days the same way as the
									// group subtotals, so its last column agrees with them.
									if (periodDays[periodIndex] > 0)
										totalFinalCost += groupValue[periodIndex] * periodDays[periodIndex];
								} // for each period
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.DollarRate))
									cell.Text = ((totalFinalCost) / totalDays * 1000).ToString("N", zeroDec);
								else if ((acrossReportType == AcrossReportType.PeriodTotal) || (acrossReportType == AcrossReportType.DollarTotal))
									cell.Text = ((totalFinalCost) * 1000).ToString("N", zeroDec);

								if ((aktzer == 1) && (totalFinalCost == 0))
									retTable.RemoveRow(retTable.Count - 1);

							} //index== utilIDs.Count -1
						} // <DOLLAR TOTALS>
					} // matched utility ID
				} // for utilIDs
				// The scale footnote is only relevant to money figures, so it is added only in the
				// dollar modes and only when the table has more than its header.
				if ((retTable.Count > 1) && (modelScale != 1)) {
					if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal) {
						String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
						String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
						retTable.AddNote("!", bangMarkText);
						retTable.AddActiveFlag("!");
					}
				}
				// A table holding only its header row is dropped, and an empty list is returned.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds one across table of report groups. Each group's row shows the per-period sum of
		/// its member utilities, with the member utility rows listed beneath it.
		/// </summary>
		protected TableDataList GetAcrossGrpUtilPurchaseSaleTables(IPimsTableReport pimsReport, int nodeID, AcrossReportType acrossReportType, bool forSale)
		{
			lock (this) {
				int glbModelID;
				// When nodeID is not a model ID, unit and scale settings come from the solution's
				// global model; otherwise they come from the node itself.
				bool anyGroup = !solutionInfo.IsModelID(solutionID, nodeID);
				if (anyGroup)
					glbModelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					glbModelID = nodeID;
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, glbModelID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MSCALETEXT");
				if (modelScale == 1.0)
						modelScaleText = moneyText;

				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;

				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String tableTitle = "";
				TableDataList retList = new TableDataList();
				// The description column is wider here, 36 against 21, so the period columns start
				// at 43 and step by 12.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[3 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 36);
				int col = 43;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);
				cols[2 + periodCount] = new FixPositionColumnSpec(col + periodCount * 12, 11);
				TableData retTable = pimsReport.CreateTableData(cols);
				retList.AddExistedTable(retTable);
				if (!forSale) {
					if (acrossReportType == AcrossReportType.Rate)
						tableTitle = GetResourceString("Group Utility Purchases") + " -- " + GetResourceString("Units") + "/" + timeText;
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						tableTitle = GetResourceString("Group Utility Purchases") + " -- " + GetResourceString("Period Totals");
					else if (acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Group Utility Purchases") + " -- " + modelScaleText + "/" + timeText;
					else if (acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Group Utility Purchases") + " -- " + GetResourceString("Totals");

				}
				else {
					if (acrossReportType == AcrossReportType.Rate)
						tableTitle = GetResourceString("Group Utility Sales") + " -- " + GetResourceString("Units") + "/" + timeText;
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						tableTitle = GetResourceString("Group Utility Sales") + " -- " + GetResourceString("Period Totals");
					else if (acrossReportType == AcrossReportType.DollarRate)
						tableTitle = GetResourceString("Group Utility Sales") + " -- " + modelScaleText + "/" + timeText;
					else if (acrossReportType == AcrossReportType.DollarTotal)
						tableTitle = GetResourceString("Group Utility Sales") + " -- " + GetResourceString("Totals");
				}
					
				retTable.Title = tableTitle;

				TocItem item = new TocItem();
				item.TextName = tableTitle;
				if (!forSale) {				//"Group Utility Purchases - Rate"
					if (acrossReportType == AcrossReportType.Rate)
						item.AnchorName = "Group_Utility_Purchases_Rate";
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						item.AnchorName = "Group_Utility_Purchases_PeriodTotal";
					else if (acrossReportType == AcrossReportType.DollarRate)
						item.AnchorName = "Group_Utility_Purchases_DollarRate";
					else if (acrossReportType == AcrossReportType.DollarTotal)
						item.AnchorName = "Group_Utility_Purchases_DollarTotal";
				}
				else { //"Group Utility Sales - Rate"
					if (acrossReportType == AcrossReportType.Rate)
						item.AnchorName = "Group_Utility_Sales_Rate";
					else if (acrossReportType == AcrossReportType.PeriodTotal)
						item.AnchorName = "Group_Utility_Sales_PeriodTotal";
					else if (acrossReportType == AcrossReportType.DollarRate)
						item.AnchorName = "Group_Utility_Sales_DollarRate";
					else if (acrossReportType == AcrossReportType.DollarTotal)
						item.AnchorName = "Group_Utility_Sales_DollarTotal";
				}
				item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				retTable.Anchor = item;

				TableRow row = retTable.AddRow();
				row.AsHead = true;
				if (!forSale)
					row.AddCell(GetResourceString("Group Utility Purchases"), CellAlignment.AlignLeft, 2);
				else
					row.AddCell(GetResourceString("Group Utility Sales"), CellAlignment.AlignLeft, 2);
				
				int columnCount = 2;
				double totalDays = 0;
				double[] periodDays = new double[periodCount];
				for (int index = 0; index < periodCount; index++) {
					periodDays[index] = solutionInfo.PeriodDays(solutionID, caseID, index);
					totalDays += periodDays[index];
					TableCell cell;
					cell = row.AddCell(solutionInfo.PeriodDescription(solutionID, caseID, index), CellAlignment.AlignRight);
					if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
						cell.SecondRowText = ((int)periodDays[index]).ToString() + " " + timeText;
				}

				TableCell title;
				if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
					title = row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
				else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
				{
					title = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
					title.SecondRowText = ((int)totalDays).ToString() + " " + timeText;
				}
				else
					title = row.AddCell("", CellAlignment.AlignRight);

				// Group rows drive the table. memberGrpDataTag names the member query used to
				// fetch each group's utilities per period.
				DataRow[] records;
				String memberGrpDataTag;
				if (!forSale) {
					records = DoNodeFiltering("PrGroupUtilityPurchase", nodeID, null);
					memberGrpDataTag = "PrGroupUtilityMemberPurch";
				}
				else {
					records = DoNodeFiltering("PrGroupUtilitySale", nodeID, null);
					memberGrpDataTag = "PrGroupUtilityMemberSale";
				}

				// groupIDRow maps group ID to period ID to group row. groupIDMemberRows keeps each
				// group's member utilities in first-seen order. groupIDMembers maps group ID to
				// utility ID to period ID to member row.
				Hashtable groupIDRow = new Hashtable(100);
				Hashtable groupIDMemberRows = new Hashtable(100);			//for members
				Hashtable groupIDMembers = new Hashtable(100);		//to hold alt utils
				ArrayList indexMembers;

				ArrayList groupIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					// A group row needs a period, a group ID and a ReportTag (column 9), which
					// becomes the group's name.
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(9))
					{
						int periodID = (int)rec[2];
						int groupID = (int)rec[4];
						Hashtable groupPeriodMap;
						if (!groupIDRow.ContainsKey(groupID))
						{
							groupPeriodMap = new Hashtable(50);
							groupIDRow.Add(groupID, groupPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = groupID;
							current.Name = (String)rec[9];
							if (!rec.IsNull(8))
								current.Description = (String)rec[8];
							groupIDs.Add(current);
						}
						else
							groupPeriodMap = (Hashtable)groupIDRow[groupID];

						if (!groupPeriodMap.ContainsKey(periodID))
							groupPeriodMap.Add(periodID, rec);

						// The member list and map are created on the group's first row and reused
						// for its other periods. The local groupPeriodMap now refers to the member
						// map, not the group's period map.
						if (!groupIDMembers.ContainsKey(groupID)) {
							indexMembers = new ArrayList(100);
							groupIDMemberRows.Add(groupID, indexMembers);
							groupPeriodMap = new Hashtable(100);				//for index members
							groupIDMembers.Add(groupID, groupPeriodMap);
						}
						else {
							indexMembers = (ArrayList)groupIDMemberRows[groupID];
							groupPeriodMap = (Hashtable)groupIDMembers[groupID];
						}

						// One filter call runs per group row. For group 4 in period 7 the extra
						// filter is "GroupID=4 AND PeriodID=7".
						DataRow[] memberRecords = DoNodeFiltering(memberGrpDataTag, nodeID, "GroupID=" + groupID + " AND PeriodID=" + periodID);
						foreach (DataRow memberRec in memberRecords) 
						{
							// A member needs a UtilityID (column 4) and a Tag (column 10). Its
							// identity is recorded the first time it appears in the group, and the
							// first row per period is kept.
							if (!memberRec.IsNull(4) && !memberRec.IsNull(10))
							{
								int memberGroupID = (int)memberRec[4];
								Hashtable memberGroupMap;

								if (!groupPeriodMap.ContainsKey(memberGroupID))
								{
									memberGroupMap = new Hashtable(50);
									groupPeriodMap.Add(memberGroupID, memberGroupMap);

									StreamIdentity current = new StreamIdentity();
									current.ID = memberGroupID;
									current.Name = (String)memberRec[10];
									if (!memberRec.IsNull(11))
										current.Description = (String)memberRec[11];
									indexMembers.Add(current);
								}
								else
									memberGroupMap = (Hashtable)groupPeriodMap[memberGroupID];

								if (!memberGroupMap.ContainsKey(periodID))
									memberGroupMap.Add(periodID, memberRec);
							}
						}
					}
				}
				// Per-period sums for the group whose member rows are being written. They are
				// cleared as the group's own row is filled.
				double[] groupActivity = new double[periodCount];

				for (int index = 0; index < periodCount; index++)
					groupActivity[index] = 0;

				for (int groupIndex = 0; groupIndex < groupIDs.Count; groupIndex++) {
					StreamIdentity current = (StreamIdentity)groupIDs[groupIndex];
					if (groupIDRow.ContainsKey(current.ID)) {
						Hashtable periodIDGroupMap = (Hashtable)groupIDRow[current.ID];
						TableCell cell;
						// Every group except the first is preceded by a spacer row.
						if (groupIndex > 0)
						{
							row = retTable.AddRow();
							cell = row.AddCell();
							cell.Span = columnCount + 1 + periodCount;
						}
						// The group row is added before its members so that it appears above them.
						// Its cells are filled only after the member loop, because its figures are
						// the members' sums.
						TableRow groupRow = retTable.AddRow();
						groupRow.Bold = true;
						TableCell cell1;
						if (groupIDMemberRows.ContainsKey(current.ID))
						{
							indexMembers = (ArrayList)groupIDMemberRows[current.ID];
							Hashtable periodIDMembersMap = (Hashtable)groupIDMembers[current.ID];		//for members
							foreach (StreamIdentity id in indexMembers) {
								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = id.Name;
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = id.Description;
								double totalCost = 0;
								bool badCost = false;
								Hashtable groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];		//for members

								for (int periodIDIndex = 0; periodIDIndex < periodCount; periodIDIndex++) {
									int periodID = this.periodIDs[periodIDIndex];
									cell1 = row.AddCell();
									cell1.Align = CellAlignment.AlignRight;
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtilityMemberPurch = (DataRow)groupPeriodIDMap[periodID];
										// Column 6 is the member's cost or price. A null value
										// counts as 0, so dollar figures become 0 while the cell
										// below stays blank.
										double modelMinValue = 0;
										if (!tempPrGroupUtilityMemberPurch.IsNull(6))
											modelMinValue = (double)tempPrGroupUtilityMemberPurch[6];

										if (!tempPrGroupUtilityMemberPurch.IsNull(5)) {
											double tempRecord5;
											if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.PeriodTotal))
												tempRecord5 = (double)tempPrGroupUtilityMemberPurch[5];
											else
												tempRecord5 = (double)tempPrGroupUtilityMemberPurch[5] * modelMinValue * modelScale;

											// Every member figure joins the group's sum for its
											// period, so the group row shows the total of its
											// members.
											groupActivity[periodIDIndex] += tempRecord5;
											if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.DollarRate)) {
												if ((acrossReportType == AcrossReportType.Rate) || ((!tempPrGroupUtilityMemberPurch.IsNull(6)) && (acrossReportType == AcrossReportType.DollarRate)))
													cell1.Text = (tempRecord5 * 1000).ToString("N", zeroDec);
											}
											else if ((acrossReportType == AcrossReportType.PeriodTotal) || (acrossReportType == AcrossReportType.DollarTotal)) {
												if ((acrossReportType == AcrossReportType.PeriodTotal) || ((!tempPrGroupUtilityMemberPurch.IsNull(6)) && (acrossReportType == AcrossReportType.DollarTotal)))
													cell1.Text = (tempRecord5 * periodDays[periodIDIndex] * 1000).ToString("N", zeroDec);
											}

											if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.PeriodTotal))
											{
												// <Printing '*' for at lower limit>
												if ((!tempPrGroupUtilityMemberPurch.IsNull(7)) && (tempRecord5 == (double)tempPrGroupUtilityMemberPurch[7])) {
													cell1.FlagText = ">";
													retTable.AddNote(">", "IDS_AT_LOWER_LIMIT");
												}
											}

											if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.PeriodTotal))
											{
												// <Printing '^' for at upper limit>
												if ((!tempPrGroupUtilityMemberPurch.IsNull(8)) && (tempRecord5 == (double)tempPrGroupUtilityMemberPurch[8])) {
													cell1.FlagText = "<";
													retTable.AddNote("<", "IDS_AT_UPPER_LIMIT");
												}
											}

											// The member's own day-weighted total is built the
											// same way as in the utility across table: the
											// weighted sum over totalDays for rates, or the sum
											// itself for totals.
											if (periodDays[periodIDIndex] > 0)
												totalCost += tempRecord5 * periodDays[periodIDIndex];
											else
												badCost = true;
										}
									}	// if: utility exists in a period
								} // for periodIDIndex

								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignRight;
								if (!badCost) {
									if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
										cell1.Text = ((totalCost / totalDays) * 1000).ToString("N", zeroDec);
									else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
										cell1.Text = (totalCost * 1000).ToString("N", zeroDec);
								}
							}
						} // for each group's utilities

						// Filling the group row placed above its members: name from ReportTag,
						// then description.
						cell = groupRow.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Text = current.Name;
						cell = groupRow.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Text = current.Description;

						double totalGroupCost = 0;
						bool badTotalGroupCost = false;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							// A period without a group row gets no cell in the group row.
							if (periodIDGroupMap.ContainsKey(periodID)) {
								DataRow tempPrGroupUtilityPurchase = (DataRow)periodIDGroupMap[periodID];
								cell = groupRow.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.DollarRate))
									cell.Text = ((groupActivity[periodIndex]) * 1000).ToString("N", zeroDec);
								else if ((acrossReportType == AcrossReportType.PeriodTotal) || (acrossReportType == AcrossReportType.DollarTotal))
									cell.Text = ((groupActivity[periodIndex]) * periodDays[periodIndex] * 1000).ToString("N", zeroDec);

								if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.PeriodTotal))
								{
									// <Printing '*' for at lower limit>
									if ((!tempPrGroupUtilityPurchase.IsNull(5)) && (groupActivity[periodIndex] == (double)tempPrGroupUtilityPurchase[5])) {
										cell.FlagText = ">";
										retTable.AddNote(">", "IDS_AT_LOWER_LIMIT");
									}
								}
								if ((acrossReportType == AcrossReportType.Rate) || (acrossReportType == AcrossReportType.PeriodTotal))
								{
									// <Printing '^' for at upper limit>
									if ((!tempPrGroupUtilityPurchase.IsNull(6)) && (groupActivity[periodIndex] == (double)tempPrGroupUtilityPurchase[6])) {
										cell.FlagText = "<";
										retTable.AddNote("<", "IDS_AT_UPPER_LIMIT");
									}
								}

								if (periodDays[periodIndex] > 0)
									totalGroupCost += groupActivity[periodIndex] * periodDays[periodIndex];
								else
									badTotalGroupCost = true;

								// The period's sum is cleared only when the group had a row for
								// that period.
								groupActivity[periodIndex] = 0;
							}
						}
						cell = groupRow.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// The group's average or total is blank if any of its periods had no
						// positive days.
						if (!badTotalGroupCost) {
							if (acrossReportType == AcrossReportType.Rate || acrossReportType == AcrossReportType.DollarRate)
								cell.Text = (totalGroupCost / totalDays * 1000).ToString("N", zeroDec);
							else if (acrossReportType == AcrossReportType.PeriodTotal || acrossReportType == AcrossReportType.DollarTotal)
								cell.Text = (totalGroupCost * 1000).ToString("N", zeroDec);
						}
					}
				}
				// The scale footnote is added only for money types and only when the table has
				// rows beyond its header.
				if (retTable.Count > 1 && modelScale != 1) {
					if (acrossReportType == AcrossReportType.DollarRate || acrossReportType == AcrossReportType.DollarTotal) {
						String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
						String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
						retTable.AddNote("!", bangMarkText);
						retTable.AddActiveFlag("!");
					}
				}
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds the periodic summary sheet: one row per utility and one column per period,
		/// showing activity or, when forPricing is set, price or cost. HTML output gets formatted
		/// text, a title and a contents anchor, while sheet output gets numeric values and
		/// upper-case labels.
		/// </summary>
		protected TableDataList GetAcrossUtilPurchSaleSheets(IPimsTableReport pimsReport, int nodeID, bool forSale, bool forHtml, bool forPricing)
		{
			lock (this) {
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String[] headerLabels = new String[periodCount + 2];
				CellAlignment[] headerAlign = new CellAlignment[periodCount + 2];
				int aktzer = solutionInfo.GetIntegerSetting(solutionID, caseID, nodeID, "ZeroPSSectionOn");
				System.Globalization.NumberFormatInfo threeDec = null;
				// The resource manager's lookup option is shared, so it is saved here and restored
				// before the normal return below.
				StringLookupOptionType lookupOptionSave = resManager.LookupOption;
				// For sheets the option is switched to upper case, so every GetResourceString call
				// below returns upper-case text until it is restored.
				if (forHtml) {
					threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					threeDec.NumberDecimalDigits = 3;
				}
				else
					resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

				TableDataList retList = new TableDataList();
				// No average or total column here: two text columns plus one column per period,
				// starting at 29.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[2 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				int col = 29;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);


				TableData retTable = pimsReport.CreateTableData(cols);

				retList.AddExistedTable(retTable);

				String title;
				if (forSale) 
					title = GetResourceString("Utility Sales");
				else
					title = GetResourceString("Utility Purchases");

				TocItem item = null;

				// Sheets put the title in the first header cell. HTML leaves the header label
				// blank and uses the table title and contents anchor instead.
				if (!forHtml) {
					headerLabels[0] = title;
					headerLabels[1] = "";
				}
				else {
					headerLabels[0] = "";
					headerLabels[1] = "";
					retTable.Title = title;

					item = new TocItem();
					if (!forSale)
						item.AnchorName = "Utility_Purchases";
					else
						item.AnchorName = "Utility_Sales";
					item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
					item.TextName = title;
					retTable.Anchor = item;
				}

				headerAlign[0] = CellAlignment.AlignLeft;
				headerAlign[1] = CellAlignment.AlignLeft;

				int columnCount = 2;
				for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
					headerAlign[columnCount + periodIndex] = CellAlignment.AlignRight;
					if (forHtml)
						headerLabels[columnCount + periodIndex] = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
				}
		
				TableRow row = retTable.AddRow();
				row.AsHead = true;

				row.AddHeads(headerLabels, headerAlign, true);

				// Sheets get an extra underline row under the header, made by StdUnderlineCell.
				if (!forHtml) {	//for FCSheets only print underline
					row = retTable.AddRow();
					TableCell cell = CaseComparison.Util.StdUnderlineCell(row);
				}

				DataRow[] records;
				if (!forSale)
					records = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", nodeID, null);

				// Same utility → period → row index as the across tables. Rows without period,
				// utility or Tag are skipped and the first row per pair wins.
				Hashtable utilUtilID = new Hashtable(100);
				ArrayList utilIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(10))
					{
						int periodID = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilPeriodMap;
						if (!utilUtilID.ContainsKey(utilityID)) {
							utilPeriodMap = new Hashtable(50);
							utilUtilID.Add(utilityID, utilPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = utilityID;
							current.Name = (String)rec[10];
							if (!rec.IsNull(11))
								current.Description = (String)rec[11];
							utilIDs.Add(current);

						}
						else
							utilPeriodMap = (Hashtable)utilUtilID[utilityID];

						if (!utilPeriodMap.ContainsKey(periodID))
							utilPeriodMap.Add(periodID, rec);
					}
				}

				double totalActivity = 0;
				// Column 5 is activity and column 6 is cost for purchases or price for sales.
				int chosenCol = 5;					// activity
				if (forPricing)
					chosenCol = 6;						// price
				for (int index = 0; index < utilIDs.Count; index++) {
					StreamIdentity id = (StreamIdentity)utilIDs[index];
					if (utilUtilID.ContainsKey(id.ID)) {
						Hashtable utilPeriodIDMap = (Hashtable)utilUtilID[id.ID];
						totalActivity = 0;
						row = retTable.AddRow();
						TableCell cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Name;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Description;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempCell = (DataRow)utilPeriodIDMap[periodID];
								// A cell is filled only when the chosen column has a value.
								// totalActivity still sums column 5 even in pricing mode, so zero
								// suppression always follows activity.
								if (!tempCell.IsNull(chosenCol)) {
									if (!tempCell.IsNull(5))
										totalActivity += (double)tempCell[5];
									if (!forHtml) {
										// Sheet cells take the raw double with four decimal
										// places, and HTML cells take text with three decimals.
										cell.Value = (double)tempCell[chosenCol];
										cell.DecimalPoint = 4;
									}
									else
										cell.Text = ((double)tempCell[chosenCol]).ToString("F", threeDec);
								}
							}
						}
					}
					// A utility whose activity sums to exactly zero over all periods is removed
					// when zero suppression is on.
					if ((aktzer == 1) && (totalActivity == 0))
						retTable.RemoveRow(retTable.Count - 1);
				} // for utilIDs
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				// Restores the lookup option saved at the start, so later lookups by other
				// builders return their usual case.
				resManager.LookupOption = lookupOptionSave;
				return retList;
			} //lock
		}

		/// <summary>
		/// Builds the single-period summary sheet: one row per utility with activity, cost or
		/// price, minimum, maximum and marginal value. It has the same HTML and sheet split as the
		/// across sheet.
		/// </summary>
		protected TableDataList GetDownUtilPurchSaleSheets(IPimsTableReport pimsReport, int nodeID, bool forSale, bool forHtml)
		{
			lock (this) {
				// The shared lookup option is saved before being changed for sheet output, and
				// restored at the end.
				StringLookupOptionType lookupOptionSave = resManager.LookupOption;
				if (!forHtml)
					resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

				String colDesc = GetResourceString("Cost");
				if (forSale)
					colDesc = GetResourceString("Price");

				// Seven labels: the first is replaced by the title or by "" below, then activity,
				// cost or price, min, max, and the marginal value column under the label given
				// here.
				String[] headerLabels = new String[]
					{GetResourceString("Utility Purchases"), "", GetResourceString("Activity"), colDesc, GetResourceString("Min"), 
					GetResourceString("Max"), GetResourceString("DJ")};
				CellAlignment[] headerAlign = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft, 
					CellAlignment.AlignRight, CellAlignment.AlignRight, 
					 CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};
				int aktzer = solutionInfo.GetIntegerSetting(solutionID, caseID, nodeID, "ZeroPSSectionOn");

				System.Globalization.NumberFormatInfo threeDec = null;
				if (forHtml) {
					threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
					threeDec.NumberDecimalDigits = 3;
				}

				TableDataList retList = new TableDataList();
				// Two text columns plus five numeric columns, which start at 29 and step by 12.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[2 + 5];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				int col = 29;
				for (int colIndex = 0; colIndex < 5; colIndex++)
					cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);


				TableData retTable = pimsReport.CreateTableData(cols);

				retList.AddExistedTable(retTable);

				String title;
				if (forSale) 
					title = GetResourceString("Utility Sales");
				else
					title = GetResourceString("Utility Purchases");

				TocItem item = null;

				if (!forHtml) {
					headerLabels[0] = title;
					headerLabels[1] = "";
				}
				else {
					headerLabels[0] = "";
					headerLabels[1] = "";
					retTable.Title = title;

					item = new TocItem();
					if (!forSale)
						item.AnchorName = "Utility_Purchases";
					else
						item.AnchorName = "Utility_Sales";
					item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
					item.TextName = title;
					retTable.Anchor = item;
				}

				TableRow row = retTable.AddRow();
				row.AsHead = true;

				row.AddHeads(headerLabels, headerAlign, true);
				if (!forHtml) {	//for FCSheets only print underline
					row = retTable.AddRow();
					TableCell cell = CaseComparison.Util.StdUnderlineCell(row);
				}

				DataRow[] records;
				if (!forSale)
					records = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", nodeID, null);

				Hashtable utilUtilID = new Hashtable(100);
				ArrayList utilIDs = new ArrayList(100);

				// assume that filtering will be the same next time since it is deterministic 
				// and based only on the nodeID in a monoperiod solution
				int periodID = this.periodIDs[0];
				double totalActivity = 0, totalCost = 0;
				foreach (DataRow rec in records) 
				{
					// Period is not checked. Every row is filed under periodIDs[0], so with
					// several rows for one utility only the first is shown.
					if (!rec.IsNull(4) && !rec.IsNull(10))
					{
						int utilityID = (int)rec[4];
						Hashtable utilPeriodMap;
						if (!utilUtilID.ContainsKey(utilityID)) {
							utilPeriodMap = new Hashtable(50);
							utilUtilID.Add(utilityID, utilPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = utilityID;
							current.Name = (String)rec[10];
							if (!rec.IsNull(11))
								current.Description = (String)rec[11];
							utilIDs.Add(current);
						}
						else
							utilPeriodMap = (Hashtable)utilUtilID[utilityID];

						if (!utilPeriodMap.ContainsKey(periodID))
							utilPeriodMap.Add(periodID, rec);
					}
				}
				DataRow tempPurchaseSale = null;
				// MSCALE scales only the cost or price column of this sheet.
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, nodeID, "MSCALE");
				for (int index = 0; index < utilIDs.Count; index++) {
					StreamIdentity id = (StreamIdentity)utilIDs[index];
					if (utilUtilID.ContainsKey(id.ID)) {
						Hashtable utilPeriodIDMap = (Hashtable)utilUtilID[id.ID];
						if (utilPeriodIDMap.ContainsKey(periodID)) {
							tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
							totalCost = 0;
							row = retTable.AddRow();
							TableCell cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							cell.Bold = true;
							cell.Text = id.Name;
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignLeft;
							cell.Bold = true;
							cell.Text = id.Description;
							totalActivity = 0;
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							// Activity is written as is, without the ×1000 scaling the report
							// tables use, and it also drives zero suppression.
							if (!tempPurchaseSale.IsNull(5)) {
								totalActivity = (double)tempPurchaseSale[5];
								if (!forHtml) {
									cell.Value = totalActivity;
									cell.DecimalPoint = 4;
								}
								else
									cell.Text = totalActivity.ToString("F", threeDec);
							}

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							cell.DecimalPoint = 4;
							if (!tempPurchaseSale.IsNull(6)) {
								// The cost is scaled and negated for purchases, while sale prices
								// stay positive. A cost of 2.5 at scale 1 shows as -2.5, and a
								// price of 2.5 as 2.5.
								totalCost = (double)tempPurchaseSale[6] * modelScale;
								if (!forSale) totalCost = - totalCost;

								if (!forHtml)
									cell.Value = totalCost;
								else
									cell.Text = totalCost.ToString("F", threeDec);
							}

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							cell.DecimalPoint = 4;
							// Minimum (7), maximum (8) and marginal value (9) are copied unscaled,
							// in the same value-or-text form as the other cells.
							if (!tempPurchaseSale.IsNull(7)) {
								if (!forHtml)
									cell.Value = (double)tempPurchaseSale[7];
								else
									cell.Text = ((double)tempPurchaseSale[7]).ToString("F", threeDec);
							}
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							cell.DecimalPoint = 4;
							if (!tempPurchaseSale.IsNull(8)) {
								if (!forHtml)
									cell.Value = (double)tempPurchaseSale[8];
								else
									cell.Text = ((double)tempPurchaseSale[8]).ToString("F", threeDec);
							}
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							cell.DecimalPoint = 4;
							if (!tempPurchaseSale.IsNull(9)) {
								if (!forHtml)
									cell.Value = (double)tempPurchaseSale[9];
								else
									cell.Text = ((double)tempPurchaseSale[9]).ToString("F", threeDec);
							}
							// With zero suppression on, a utility with zero or null activity is
							// removed.
							if ((aktzer == 1) && (totalActivity == 0.0))
								retTable.RemoveRow(retTable.Count - 1);
						}
					}
				} // for utilities
				// This sheet marks the scale note with "*", where the report tables use "!".
				if ((retTable.Count > 1) && (modelScale != 1)) {
					String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
					String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
					retTable.AddNote("*", bangMarkText);
					retTable.AddActiveFlag("*");
				}

		
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				// Restores the lookup option before returning.
				resManager.LookupOption = lookupOptionSave;
				return retList;
			} //lock
		}

		/// <summary>
		/// Builds one down table per period for group utility purchases. Each group row is followed
		/// by its member utilities, and its activity and value cells are filled with the members'
		/// sums after they are listed.
		/// </summary>
		protected TableDataList GetDownGrpUtilPurchaseTables(IPimsTableReport pimsReport, int nodeID)
		{
			lock (this) {
				// Settings come from the global model when nodeID is not a model ID, as in the
				// other group builders.
				bool anyGroup = !solutionInfo.IsModelID(solutionID, nodeID);
				int glbModelID;
				if (anyGroup)
					glbModelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					glbModelID = nodeID;
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, glbModelID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MSCALETEXT");
				if (modelScale == 1.0)
						modelScaleText = moneyText;
				
				String minHeader = GetResourceString("Minimum");
				String maxHeader = GetResourceString("Maximum");
				String rateHeader = moneyText + "/" + GetResourceString("Unit");
				String activityHeader = GetResourceString("Units") + "/" + timeText;
				String priceHeader = modelScaleText + "/" + timeText;
				String marginalValHeader = GetResourceString("Marg Val");
				// Eight labels in the cell order of both group and member rows: tag, description,
				// activity, minimum, maximum, money per unit, scaled value, marginal value.
				String[] headerLabels = new String[]
					{GetResourceString("Group Utility Purchases"), GetResourceString("Group Utility Purchases"), activityHeader, minHeader,
					maxHeader, rateHeader, priceHeader, marginalValHeader};
				CellAlignment[] headerAligns = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft, 
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, 
					CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};
				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;

				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;

				bool periodic = solutionInfo.IsPeriodic(solutionID);
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String title;
				TableDataList retList = new TableDataList();
 				{
					// One table per period, with the period appended to the title only for
					// periodic solutions.
					for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
						if (periodic)
							title = GetResourceString("Group Utility Purchases") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
						else
							title = GetResourceString("Group Utility Purchases");
						
						FixPositionColumnSpec[] cols = new FixPositionColumnSpec[8];
						cols[0] = new FixPositionColumnSpec(2, 4);
						cols[1] = new FixPositionColumnSpec(7, 21);
						int col = 29;
						for (int colIndex = 0; colIndex < 6; colIndex++)
							cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);

						TableData retTable = pimsReport.CreateTableData(cols);

						retList.AddExistedTable(retTable);
						retTable.Title = title;

						// Only the first period's table gets the contents anchor.
						if (periodIndex == 0) {
							TocItem item = new TocItem();
							item.AnchorName = "Group_Utility_Purchases";
							item.TextName = GetResourceString("Group Utility Purchases");
							item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							retTable.Anchor = item;
						}

						TableRow row = retTable.AddRow();
						row.AsHead = true;
						row.AddHeads(headerLabels, headerAligns, true);

						int periodID = this.periodIDs[periodIndex];
						// The group rows for this node and period, in ascending GroupID order from
						// the query.
						DataRow[] records = this.DoNodeFiltering("PrGroupUtilityPurchase", nodeID, "PeriodID=" + periodID);
						double totalActivity = 0;
						double totalGroupCost = 0; 
						// badMinActivity stops activity summing at the first null activity and
						// blanks the group's activity. badActivity blanks the group's value when
						// any member lacks activity or cost.
						bool badMinActivity = false;
						bool badActivity = false;

						DataRow tempRecord = null;
						for (int crsnt = 0; crsnt < records.Length; crsnt++) {
							tempRecord = records[crsnt];
							// A row without a GroupID (column 4) gets no output at all.
							if (!tempRecord.IsNull(4)) {
								TableCell cell;
								// A spacer row comes before every group row except the one from
								// the first record.
								if (crsnt != 0) {
									row = retTable.AddRow();
									cell = row.AddCell();
									cell.Span = headerLabels.Length;
								}
								row = retTable.AddRow();
								row.Bold = true;		//Group row
								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								// The group's tag comes from ReportTag (column 9) and its
								// description from column 8.
								if (!tempRecord.IsNull(9)) 
									cell.Text = (String)tempRecord[9];

								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								if (!tempRecord.IsNull(8))
									cell.Text = (String)tempRecord[8];

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// The activity cell is kept so it can be filled with the member
								// sum after the member rows are added.
								TableCell activityCell = cell;	//save to fill data later

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// The group's own minimum (column 5) and maximum (column 6) are
								// shown ×1000 with no decimals.
								if (!tempRecord.IsNull(5)) {
									double record5 = (double)tempRecord[5];
									cell.Text = (record5 * 1000).ToString("N", zeroDec);
								}
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (!tempRecord.IsNull(6)) {
									double record6 = (double)tempRecord[6];
									cell.Text = (record6 * 1000).ToString("N", zeroDec);
								}

								// The money-per-unit column is skipped for groups. keepCell holds
								// the value cell, which gets the member value sum later.
								cell = row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								TableCell keepCell = cell; //to fill later with sum of utilities in group

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// Group marginal value (column 7) is shown only when non-zero.
								if (!tempRecord.IsNull(7)) {
									double record7 = (double)tempRecord[7];
									if (record7 != 0)
										cell.Text = record7.ToString("F", threeDec);
								}
			
								int groupIndex = (int)tempRecord[4];
								// Member utilities of this group in this period, in ReportOrder
								// order.
								DataRow[] groupMembers = this.DoNodeFiltering("PrGroupUtilityMemberPurch", nodeID, "GroupID=" + groupIndex + 
									" AND PeriodID=" + periodID);
								foreach(DataRow rcrd in groupMembers) 
								{
									row = retTable.AddRow();
									cell = row.AddCell();
									cell.Bold = true;
									cell.Align = CellAlignment.AlignLeft;
									if (!rcrd.IsNull(10))
										cell.Text = (String)rcrd[10];

									cell = row.AddCell();
									cell.Bold = true;
									cell.Align = CellAlignment.AlignLeft;
									if (!rcrd.IsNull(11))
										cell.Text = (String)rcrd[11];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(5))
									{
										double tempRecord5 = (double)rcrd[5];
										// Once one member's activity is null, later activities are
										// no longer summed, and the group's activity cell stays
										// blank below.
										if (!badMinActivity) 
											totalActivity += tempRecord5;
										cell.Text = (tempRecord5 * 1000).ToString("N", zeroDec);
									}
									else
										badMinActivity = true;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									// Member minimum (7) and maximum (8) are shown ×1000, and cost
									// (6) with three decimals.
									if (!rcrd.IsNull(7))
									{
										double tempRecord7 = (double)rcrd[7];
										cell.Text = (tempRecord7 * 1000).ToString("N", zeroDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(8))
									{
										double tempRecord8 = (double)rcrd[8];
										cell.Text = (tempRecord8 * 1000).ToString("N", zeroDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(6))
									{
										double tempRecord6 = (double)rcrd[6];
										cell.Text = tempRecord6.ToString("F", threeDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									// Member value is activity × cost × MSCALE. With 0.4, 3 and 1
									// it is 1.2, shown as 1200 and added to the group's value sum.
									if (!rcrd.IsNull(5) && !rcrd.IsNull(6)) {
										double valueDollars = (double)rcrd[5] * (double)rcrd[6] * modelScale;
										totalGroupCost += valueDollars;
										cell.Text = (valueDollars * 1000).ToString("N", zeroDec);
									}
									else
										badActivity = true;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(9))
									{
										double tempRecord9 = (double)rcrd[9];
										if (tempRecord9 != 0)
											cell.Text = tempRecord9.ToString("F", threeDec);
									}
								} //end for each  group member
								// The saved group cells are filled now that every member is
								// summed: activity and value, each ×1000.
								if (!badMinActivity) 
									activityCell.Text = (totalActivity * 1000).ToString("N", zeroDec);

								if (!badActivity) 
									keepCell.Text = (totalGroupCost * 1000).ToString("N", zeroDec);

								// The sums and the two flags are reset per group.
								totalActivity = 0;
								totalGroupCost = 0;	
								badMinActivity = false;
								badActivity = false;
							} //end if group number is not null
						}  //end for each group
						// The scale footnote is added per table, only when it has rows beyond the
						// header.
						if ((retTable.Count > 1) && (modelScale != 1)) {
							String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
							String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
							retTable.AddNote("!", bangMarkText);
							retTable.AddActiveFlag("!");
						}

					} //for periodCount
				}
				// Only the first period's table is checked. If it holds just its header, the whole
				// list is cleared.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Sale counterpart of GetDownGrpUtilPurchaseTables: one table per period, each group row
		/// followed by its member utilities from the member sale query, with the group's activity
		/// and value filled from the members' sums.
		/// </summary>
		protected TableDataList GetDownGrpUtilSaleTables(IPimsTableReport pimsReport, int nodeID)
		{
			lock (this) {
				bool anyGroup = !solutionInfo.IsModelID(solutionID, nodeID);
				int glbModelID;
				if (anyGroup)
					glbModelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					glbModelID = nodeID;
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, glbModelID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MSCALETEXT");
				if (modelScale == 1.0)
					modelScaleText = moneyText;

				String minHeader = GetResourceString("Minimum");
				String maxHeader = GetResourceString("Maximum");
				String rateHeader = moneyText + "/" + GetResourceString("Unit");
				String activityHeader = GetResourceString("Units") + "/" + timeText;
				String priceHeader = modelScaleText + "/" + timeText;
				String marginalValHeader = GetResourceString("Marg Val");
				String[] headerLabels = new String[]
					{GetResourceString("Group Utility Sales"), GetResourceString("Group Utility Sales"), activityHeader, minHeader,
					maxHeader, rateHeader, priceHeader, marginalValHeader};
				CellAlignment[] headerAligns = new CellAlignment[]{CellAlignment.AlignLeft, CellAlignment.AlignLeft, 
					 CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, 
					 CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};
				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;

				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;

				bool periodic = solutionInfo.IsPeriodic(solutionID);
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String title;
				TableDataList retList = new TableDataList();
				{
					for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
						if (periodic)
							title = GetResourceString("Group Utility Sales") + " -- " + GetResourceString("Period:") + " " + solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
						else
							title = GetResourceString("Group Utility Sales");
						
						FixPositionColumnSpec[] cols = new FixPositionColumnSpec[8];
						cols[0] = new FixPositionColumnSpec(2, 4);
						cols[1] = new FixPositionColumnSpec(7, 21);
						int col = 29;
						for (int colIndex = 0; colIndex < 6; colIndex++)
							cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);

						TableData retTable = pimsReport.CreateTableData(cols);

						retList.AddExistedTable(retTable);
						retTable.Title = title;

						if (periodIndex == 0) {
							TocItem item = new TocItem();
							item.AnchorName = "Group_Utility_Sales";
							item.TextName = GetResourceString("Group Utility Sales");
							item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
							retTable.Anchor = item;
						}

						TableRow row = retTable.AddRow();
						row.AsHead = true;
						row.AddHeads(headerLabels, headerAligns, true);

						int periodID = this.periodIDs[periodIndex];
						// Group sale rows for this node and period, in GroupID order.
						DataRow[] records = this.DoNodeFiltering("PrGroupUtilitySale", nodeID, "PeriodID=" + periodID);
						double totalActivity = 0;
						double totalGroupCost = 0; 
						bool badMinActivity = false;
						bool badActivity = false;

						DataRow tempRecord = null;
						for (int crsnt = 0; crsnt < records.Length; crsnt++) {
							tempRecord = records[crsnt];
							if (!tempRecord.IsNull(4)) {
								TableCell cell;
								if (crsnt != 0) {
									row = retTable.AddRow();
									cell = row.AddCell();
									cell.Span = headerLabels.Length;
								}
								row = retTable.AddRow();
								row.Bold = true;		//Group row
								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								if (!tempRecord.IsNull(9)) 
									cell.Text = (String)tempRecord[9];

								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								if (!tempRecord.IsNull(8))
									cell.Text = (String)tempRecord[8];

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// Placeholder for the group activity sum, filled after the member
								// loop.
								TableCell activityCell = cell;	//save to fill data later

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (!tempRecord.IsNull(5)) {
									double record5 = (double)tempRecord[5];
									cell.Text = (record5 * 1000).ToString("N", zeroDec);
								}
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (!tempRecord.IsNull(6)) {
									double record6 = (double)tempRecord[6];
									cell.Text = (record6 * 1000).ToString("N", zeroDec);
								}

								cell = row.AddCell();
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// Placeholder for the group value sum; the cell before it, money
								// per unit, stays empty.
								TableCell keepCell = cell; //to fill later with sum of utilities in group

								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (!tempRecord.IsNull(7)) {
									double record7 = (double)tempRecord[7];
									if (record7 != 0)
										cell.Text = record7.ToString("F", threeDec);
								}
			
								// GroupID (column 4) selects this group's member sale rows for the
								// same period.
								int groupIndex = (int)tempRecord[4];
								DataRow[] groupMembers = this.DoNodeFiltering("PrGroupUtilityMemberSale", nodeID, "GroupID=" + groupIndex + 
									" AND PeriodID=" + periodID);
								foreach(DataRow rcrd in groupMembers) 
								{
									row = retTable.AddRow();
									cell = row.AddCell();
									cell.Bold = true;
									cell.Align = CellAlignment.AlignLeft;
									if (!rcrd.IsNull(10))
										cell.Text = (String)rcrd[10];

									cell = row.AddCell();
									cell.Bold = true;
									cell.Align = CellAlignment.AlignLeft;
									if (!rcrd.IsNull(11))
										cell.Text = (String)rcrd[11];

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(5))
									{
										double tempRecord5 = (double)rcrd[5];
										// Summing stops at the first null member activity, and the
										// group activity cell then stays blank.
										if (!badMinActivity) 
											totalActivity += tempRecord5;

										cell.Text = (tempRecord5 * 1000).ToString("N", zeroDec);
									}
									else
										badMinActivity = true;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(7))
									{
										double tempRecord7 = (double)rcrd[7];
										cell.Text = (tempRecord7 * 1000).ToString("N", zeroDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(8))
									{
										double tempRecord8 = (double)rcrd[8];
										cell.Text = (tempRecord8 * 1000).ToString("N", zeroDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(6))
									{
										double tempRecord6 = (double)rcrd[6];
										cell.Text = tempRecord6.ToString("F", threeDec);
									}

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(5) && !rcrd.IsNull(6)) {
										// Member value is activity × price × MSCALE, added to the
										// group value sum.
										double valueDollars = (double)rcrd[5] * (double)rcrd[6] * modelScale;
										totalGroupCost += valueDollars;
										cell.Text = (valueDollars * 1000).ToString("N", zeroDec);
									}
									else
										badActivity = true;

									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!rcrd.IsNull(9))
									{
										double tempRecord9 = (double)rcrd[9];
										if (tempRecord9 != 0)
											cell.Text = tempRecord9.ToString("F", threeDec);
									}
								} //end for each  group member
								// The group cells saved earlier are filled with the member sums,
								// ×1000 with no decimals.
								if (!badMinActivity) 
									activityCell.Text = (totalActivity * 1000).ToString("N", zeroDec);

								if (!badActivity) 
									keepCell.Text = (totalGroupCost * 1000).ToString("N", zeroDec);

								totalActivity = 0;
								totalGroupCost = 0;	
							} //end if group number is not null
						}  //end for each group
						// Scale footnote per table, when MSCALE is not 1 and the table has rows.
						if ((retTable.Count > 1) && (modelScale != 1)) {
							String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
							String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
							retTable.AddNote("!", bangMarkText);
							retTable.AddActiveFlag("!");
						}

					} //for periodCount
				}
				// The list is emptied when the first table has only its header.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds one across table of per-unit cost (purchase rows) or price (sale rows) for each
		/// utility and period, with three decimals and no totals, zero suppression or scale note.
		/// </summary>
		protected TableDataList GetAcrossUtilCostPriceTables(IPimsTableReport pimsReport, int nodeID, bool forPrice)
		{
			lock (this) {
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MONEY");
				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String[] headerLabels = new String[periodCount + 2];
				CellAlignment[] headerAligns = new CellAlignment[periodCount + 2];
				String tableTitle = "";
				TocItem item;

				TableDataList retList = new TableDataList();
				// Two text columns plus one column per period, starting at 28.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[2 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				int col = 28;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[2 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);

				TableData retTable = pimsReport.CreateTableData(cols);
				retList.AddExistedTable(retTable);

				// The title's unit is money per unit, because column 6 is not scaled or multiplied
				// by activity here.
				if (!forPrice)
					tableTitle = GetResourceString("Utility Cost") + " -- " + moneyText + "/" + GetResourceString("Unit");
				else
					tableTitle = GetResourceString("Utility Price") + " -- " + moneyText + "/" + GetResourceString("Unit");
	
				retTable.Title = tableTitle;
				item = new TocItem();
				item.TextName = tableTitle;
				if (!forPrice)
					item.AnchorName = "Utility_Cost";
				else
					item.AnchorName = "Utility_Price";
				item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				retTable.Anchor = item;

				headerLabels[0] = "";
				headerLabels[1] = "";
				headerAligns[0] = CellAlignment.AlignLeft;
				headerAligns[1] = CellAlignment.AlignLeft;

				int columnCount = 2;			//for header stuff
				for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
					headerAligns[columnCount + periodIndex] = CellAlignment.AlignRight;
					headerLabels[columnCount + periodIndex] = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
				}

				TableRow row = retTable.AddRow();
				row.AsHead = true;

				row.AddHeads(headerLabels, headerAligns, true);

				DataRow[] records;
				if (!forPrice)
					records = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", nodeID, null);

				// Same utility → period → row index as the other across builders, with the first
				// row per pair kept.
				Hashtable utilUtilID = new Hashtable(100);
				ArrayList utilIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(10))
					{
						int periodID = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilPeriodMap;
						if (!utilUtilID.ContainsKey(utilityID)) {
							utilPeriodMap = new Hashtable(50);
							utilUtilID.Add(utilityID, utilPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = utilityID;
							current.Name = (String)rec[10];
							if (!rec.IsNull(11))
								current.Description = (String)rec[11];
							utilIDs.Add(current);

						}
						else
							utilPeriodMap = (Hashtable)utilUtilID[utilityID];

						if (!utilPeriodMap.ContainsKey(periodID))
							utilPeriodMap.Add(periodID, rec);
					}
				}


				for (int index = 0; index < utilIDs.Count; index++) {
					StreamIdentity id = (StreamIdentity)utilIDs[index];
					if (utilUtilID.ContainsKey(id.ID)) {
						Hashtable utilPeriodIDMap = (Hashtable)utilUtilID[id.ID];
						row = retTable.AddRow();
						TableCell cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Name;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Description;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempCell = (DataRow)utilPeriodIDMap[periodID];
								// Column 6 is printed unscaled with three decimals. A missing
								// period or a null value leaves the cell blank.
								if (!tempCell.IsNull(6)) {
									double temp = (double)tempCell[6];
									cell.Text = temp.ToString("F", threeDec);
								}
							}
						}
					}
				}

				// A table with only its header row is dropped.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds an across table that gives each utility six labelled rows (activity, minimum,
		/// maximum, money per unit, scaled value and marginal value) with one column per period,
		/// followed by a spacer.
		/// </summary>
		protected TableDataList GetAcrossUtilExpandedTables(IPimsTableReport pimsReport, int nodeID, bool forSale)
		{
			lock (this) {
				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, nodeID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, nodeID, "MSCALETEXT");
				if (modelScale == 1.0)
					modelScaleText = moneyText;

				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String[] headerLabels = new String[periodCount + 3];
				CellAlignment[] headerAligns = new CellAlignment[periodCount + 3];
				String tableTitle = "";
				TocItem item;
				TableDataList retList = new TableDataList();
				// A third column holds the measure label, so the period columns start at 41.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[3 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				cols[2] = new FixPositionColumnSpec(28, 12);
				int col = 41;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[3 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);

				TableData retTable = pimsReport.CreateTableData(cols);

				retList.AddExistedTable(retTable);

				if (!forSale)
					tableTitle = GetResourceString("Expanded Utility Purchases");
				else
					tableTitle = GetResourceString("Expanded Utility Sales");

				retTable.Title = tableTitle;

				item = new TocItem();
				item.TextName = tableTitle;
				if (!forSale)
					item.AnchorName = "Expanded_Utility_Purchases";
				else
					item.AnchorName = "Expanded_Utility_Sales";

				item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				retTable.Anchor = item;

				if (!forSale) {
					headerLabels[0] = GetResourceString("Utility Purchases");
					headerLabels[1] = GetResourceString("Utility Purchases");
				}
				else {
					headerLabels[0] = GetResourceString("Utility Sales");
					headerLabels[1] = GetResourceString("Utility Sales");
				}
				headerAligns[0] = CellAlignment.AlignLeft;
				headerAligns[1] = CellAlignment.AlignLeft;
				int columnCount = 3;
				headerLabels[2] = "";
				headerAligns[2] = CellAlignment.AlignLeft;
				for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
					headerAligns[columnCount + periodIndex] = CellAlignment.AlignRight;
					headerLabels[columnCount + periodIndex] = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
				}

				TableRow row = retTable.AddRow();
				row.AsHead = true;

				row.AddHeads(headerLabels, headerAligns, true);

				DataRow[] records;
				if (!forSale)
					records = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", nodeID, null);

				// Same utility → period → row index as the other across builders.
				Hashtable utilUtilID = new Hashtable(100);
				ArrayList utilIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(10))
					{
						int periodID = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilPeriodMap;
						if (!utilUtilID.ContainsKey(utilityID)) {
							utilPeriodMap = new Hashtable(50);
							utilUtilID.Add(utilityID, utilPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = utilityID;
							current.Name = (String)rec[10];
							if (!rec.IsNull(11))
								current.Description = (String)rec[11];
							utilIDs.Add(current);

						}
						else
							utilPeriodMap = (Hashtable)utilUtilID[utilityID];

						if (!utilPeriodMap.ContainsKey(periodID))
							utilPeriodMap.Add(periodID, rec);
					}
				}

				for (int index = 0; index < utilIDs.Count; index++) {
					StreamIdentity id = (StreamIdentity)utilIDs[index];
					if (utilUtilID.ContainsKey(id.ID)) {
						Hashtable utilPeriodIDMap = (Hashtable)utilUtilID[id.ID];
						row = retTable.AddRow();
						TableCell cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Name;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = id.Description;
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						// The first row shows activity (column 5) ×1000 and is labelled with units
						// per time.
						cell.Text = GetResourceString("Units") + "/" + timeText;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(5)) {
									double temp = (double)tempPurchaseSale[5];
									cell.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}

						// The minimum row (column 7) leaves the tag and description cells blank.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell = row.AddCell();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = GetResourceString("Minimum");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(7)) {
									double temp = (double)tempPurchaseSale[7];
									cell.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}

						// The maximum row (column 8), ×1000.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell = row.AddCell();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = GetResourceString("Maximum");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(8)) {
									double temp = (double)tempPurchaseSale[8];
									cell.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}

						// The money-per-unit row shows cost or price (column 6) unscaled with
						// three decimals.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell = row.AddCell();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = moneyText + "/" + GetResourceString("Unit");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(6)) {
									double temp = (double)tempPurchaseSale[6];
									cell.Text = temp.ToString("F", threeDec);
								}
							}
						}

						// The scaled value row is activity × column 6 × MSCALE. With 0.5, 2 and 1
						// that is 1.0, shown as 1000.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell = row.AddCell();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = modelScaleText + "/" + timeText;
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(5) && !tempPurchaseSale.IsNull(6)) {
									double temp = (double)tempPurchaseSale[5] * (double)tempPurchaseSale[6] * modelScale;
									cell.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}
						// The marginal value row (column 9) uses three decimals and prints zero
						// values too.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell = row.AddCell();
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignLeft;
						cell.Bold = true;
						cell.Text = GetResourceString("Marg Value");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (utilPeriodIDMap.ContainsKey(periodID)) {
								DataRow tempPurchaseSale = (DataRow)utilPeriodIDMap[periodID];
								if (!tempPurchaseSale.IsNull(9)) {
									double temp = (double)tempPurchaseSale[9];
									cell.Text = temp.ToString("F", threeDec);
								}
							}
						}
						// The spacer spans the label column and every period column.
						row = retTable.AddRow();
						cell = row.AddCell();
						cell.Span = periodCount + 3;
					}
				}
				// A scale footnote is added when MSCALE is not 1, since the value rows are scaled.
				if ((retTable.Count > 1) && (modelScale != 1)) {
					String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
					String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
					retTable.AddNote("!", bangMarkText);
					retTable.AddActiveFlag("!");
				}

				// A table with only its header row is dropped.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		/// <summary>
		/// Builds an expanded across table of report groups. Each group gets minimum, maximum and
		/// marginal value rows from its group rows, followed by the six labelled rows of every
		/// member utility.
		/// </summary>
		protected TableDataList GetAcrossGrpUtilExpandedTables(IPimsTableReport pimsReport, int nodeID, bool forSale)
		{
			lock (this) {	
				// Settings come from the global model when nodeID is not a model ID.
				bool anyGroup = !solutionInfo.IsModelID(solutionID, nodeID);
				int glbModelID;
				if (anyGroup)
					glbModelID = solutionInfo.GetGlobalModelID(solutionID);
				else
					glbModelID = nodeID;

				String moneyText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MONEY");
				String timeText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "TIME");
				double modelScale = solutionInfo.GetDoubleSetting(solutionID, caseID, glbModelID, "MSCALE");
				String modelScaleText = solutionInfo.GetTextSetting(solutionID, caseID, glbModelID, "MSCALETEXT");
				if (modelScale == 1.0)
					modelScaleText = moneyText;

				System.Globalization.NumberFormatInfo zeroDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				zeroDec.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo threeDec = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				threeDec.NumberDecimalDigits = 3;
				int periodCount = solutionInfo.PeriodNumber(solutionID, caseID);
				String[] headerLabels = new String[periodCount + 3];
				CellAlignment[] headerAligns = new CellAlignment[periodCount + 3];
				String tableTitle = "";
				TocItem item;
				TableDataList retList = new TableDataList();
				// Label column at 28, then period columns from 41 stepping by 12.
				FixPositionColumnSpec[] cols = new FixPositionColumnSpec[3 + periodCount];
				cols[0] = new FixPositionColumnSpec(1, 4);
				cols[1] = new FixPositionColumnSpec(6, 21);
				cols[2] = new FixPositionColumnSpec(28, 12);
				int col = 41;
				for (int colIndex = 0; colIndex < periodCount; colIndex++)
					cols[3 + colIndex] = new FixPositionColumnSpec(col + colIndex * 12, 11);
				TableData retTable = pimsReport.CreateTableData(cols);
				retList.AddExistedTable(retTable);
				if (!forSale)
					tableTitle = GetResourceString("Expanded Group Utility Purchases");
				else
					tableTitle = GetResourceString("Expanded Group Utility Sales");
					
				retTable.Title = tableTitle;

				item = new TocItem();
				item.TextName = tableTitle;
				if (!forSale)
					item.AnchorName = "Expanded_Group_Utility_Purchases";
				else
					item.AnchorName = "Expanded_Group_Utility_Sales";

				item.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
				retTable.Anchor = item;
				
				if (!forSale) {
					headerLabels[0] = GetResourceString("Utility Purchases");
					headerLabels[1] = GetResourceString("Utility Purchases");
				}
				else {
					headerLabels[0] = GetResourceString("Utility Sales");
					headerLabels[1] = GetResourceString("Utility Sales");
				}
				headerAligns[0] = CellAlignment.AlignLeft;
				headerAligns[1] = CellAlignment.AlignLeft;
				int columnCount = 3;
				headerLabels[2] = "";
				headerAligns[2] = CellAlignment.AlignLeft;
				for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
					headerAligns[columnCount + periodIndex] = CellAlignment.AlignRight;
					headerLabels[columnCount + periodIndex] = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
				}

				TableRow row = retTable.AddRow();
				row.AsHead = true;

				row.AddHeads(headerLabels, headerAligns, true);

				DataRow[] records;
				String memberGrpDataTag;
				if (!forSale) {
					records = DoNodeFiltering("PrGroupUtilityPurchase", nodeID, null);
					memberGrpDataTag = "PrGroupUtilityMemberPurch";
				}
				else {
					records = DoNodeFiltering("PrGroupUtilitySale", nodeID, null);
					memberGrpDataTag = "PrGroupUtilityMemberSale";
				}

				// The same group and member maps as GetAcrossGrpUtilPurchaseSaleTables, built the
				// same way from the group rows and per-period member filters.
				Hashtable groupIDRow = new Hashtable(100);
				Hashtable groupIDMemberRows = new Hashtable(100);			//for members
				Hashtable groupIDMembers = new Hashtable(100);		//to hold alt utils
				ArrayList indexMembers;

				ArrayList groupIDs = new ArrayList(100);
				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4) && !rec.IsNull(9)) {
						int periodID = (int)rec[2];
						int groupID = (int)rec[4];
						Hashtable groupPeriodMap;
						if (!groupIDRow.ContainsKey(groupID)) {
							groupPeriodMap = new Hashtable(50);
							groupIDRow.Add(groupID, groupPeriodMap);
							StreamIdentity current = new StreamIdentity();
							current.ID = groupID;
							current.Name = (String)rec[9];
							if (!rec.IsNull(8))
								current.Description = (String)rec[8];
							groupIDs.Add(current);
						}
						else
							groupPeriodMap = (Hashtable)groupIDRow[groupID];

						if (!groupPeriodMap.ContainsKey(periodID))
							groupPeriodMap.Add(periodID, rec);

						if (!groupIDMembers.ContainsKey(groupID)) {
							indexMembers = new ArrayList(100);
							groupIDMemberRows.Add(groupID, indexMembers);
							groupPeriodMap = new Hashtable(100);				//for index members
							groupIDMembers.Add(groupID, groupPeriodMap);
						}	
						else {
							indexMembers = (ArrayList)groupIDMemberRows[groupID];
							groupPeriodMap = (Hashtable)groupIDMembers[groupID];
						}
						// The member rows of one group in one period, taken from the member query
						// for the same node.
						DataRow[] memberRecords = DoNodeFiltering(memberGrpDataTag, nodeID, "GroupID=" + groupID + " AND PeriodID=" + periodID);
						foreach (DataRow memberRec in memberRecords) 
						{
							if (!memberRec.IsNull(4) && !memberRec.IsNull(10))
							{
								int memberGroupID = (int)memberRec[4];
								Hashtable memberGroupMap;


								if (!groupPeriodMap.ContainsKey(memberGroupID))
								{
									memberGroupMap = new Hashtable(50);
									groupPeriodMap.Add(memberGroupID, memberGroupMap);

									StreamIdentity current = new StreamIdentity();
									current.ID = memberGroupID;
									current.Name = (String)memberRec[10];
									if (!memberRec.IsNull(11))
										current.Description = (String)memberRec[11];
									indexMembers.Add(current);
								}
								else
									memberGroupMap = (Hashtable)groupPeriodMap[memberGroupID];

								if (!memberGroupMap.ContainsKey(periodID))
									memberGroupMap.Add(periodID, memberRec);
							}
						}
					}
				}

				for (int groupIndex = 0; groupIndex < groupIDs.Count; groupIndex++) {
					StreamIdentity current = (StreamIdentity)groupIDs[groupIndex];
					if (groupIDRow.ContainsKey(current.ID)) {
						Hashtable periodIDGroupMap = (Hashtable)groupIDRow[current.ID];
						if (groupIndex > 0)
						{
							row = retTable.AddRow();
							TableCell cell = row.AddCell();
							cell.Span = periodCount + 3;
						}
						// The group's first row carries its name and description and shows the
						// group minimum (column 5) ×1000.
						row = retTable.AddRow();
						row.Bold = true;
						TableCell cell1 = row.AddCell();
						cell1.Align = CellAlignment.AlignLeft;
						cell1.Text = current.Name;
						cell1 = row.AddCell();
						cell1.Align = CellAlignment.AlignLeft;
						cell1.Text = current.Description;
						cell1 = row.AddCell();
						cell1.Align = CellAlignment.AlignLeft;
						cell1.Text = GetResourceString("Minimum");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							// A period without a group row gets no cell in these rows.
							if (periodIDGroupMap.ContainsKey(periodID)) {
								DataRow tempGroupPurchaseSale = (DataRow)periodIDGroupMap[periodID];
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignRight;
								if (!tempGroupPurchaseSale.IsNull(5)) {
									double temp = (double)tempGroupPurchaseSale[5];
									cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}
						// The group maximum (column 6) row, ×1000.
						row = retTable.AddRow();
						row.Bold = true;
						cell1 = row.AddCell();
						cell1 = row.AddCell();
						cell1 = row.AddCell();
						cell1.Align = CellAlignment.AlignLeft;
						cell1.Text = GetResourceString("Maximum");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							if (periodIDGroupMap.ContainsKey(periodID)) {
								DataRow tempGroupPurchaseSale = (DataRow)periodIDGroupMap[periodID];
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignRight;
								if (!tempGroupPurchaseSale.IsNull(6)) {
									double temp = (double)tempGroupPurchaseSale[6];
									cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
								}
							}
						}

						// The group marginal value (column 7) row, with three decimals.
						row = retTable.AddRow();
						row.Bold = true;
						cell1 = row.AddCell();
						cell1 = row.AddCell();
						cell1 = row.AddCell();
						cell1.Align = CellAlignment.AlignLeft;
						cell1.Text = GetResourceString("Marg Value");
						for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
							int periodID = this.periodIDs[periodIndex];
							if (periodIDGroupMap.ContainsKey(periodID)) {
								DataRow tempGroupPurchaseSale = (DataRow)periodIDGroupMap[periodID];
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignRight;
								if (!tempGroupPurchaseSale.IsNull(7)) {
									double temp = (double)tempGroupPurchaseSale[7];
									cell1.Text = temp.ToString("F", threeDec);
								}
							}
						}
						// A spacer separates the group's own rows from its members.
						row = retTable.AddRow();
						cell1 = row.AddCell();
						cell1.Span = periodCount + 3;
						// Each member then gets six rows in the order of the utility expanded
						// table, read from the member row stored for each period.
						if (groupIDMemberRows.ContainsKey(current.ID)) {
							indexMembers = (ArrayList)groupIDMemberRows[current.ID];
							Hashtable periodIDMembersMap = (Hashtable)groupIDMembers[current.ID];		//for members
							foreach (StreamIdentity id in indexMembers) {
								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = id.Name;
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = id.Description;
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = GetResourceString("Units") + "/" + timeText;
								// groupPeriodIDMap is the member's period → row map and is fetched
								// again before each measure row.
								Hashtable groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										if (!tempPrGroupUtility.IsNull(5)) {
											double temp = (double)tempPrGroupUtility[5];
											cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
										}
									}
								}

								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = GetResourceString("Minimum");
								groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										if (!tempPrGroupUtility.IsNull(7)) {
											double temp = (double)tempPrGroupUtility[7];
											cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
										}
									}
								}

								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = GetResourceString("Maximum");
								groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										if (!tempPrGroupUtility.IsNull(8)) {
											double temp = (double)tempPrGroupUtility[8];
											cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
										}
									}
								}

								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = moneyText + "/" + GetResourceString("Units");
								groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										if (!tempPrGroupUtility.IsNull(6)) {
											double temp = (double)tempPrGroupUtility[6];
											cell1.Text = temp.ToString("F", threeDec);
										}
									}
								}

								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = modelScaleText + "/" + timeText;
								groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										// The scaled value row is activity × column 6 × MSCALE,
										// ×1000.
										if (!tempPrGroupUtility.IsNull(5) && !tempPrGroupUtility.IsNull(6)) {
											double temp = (double)tempPrGroupUtility[5] * (double)tempPrGroupUtility[6] * modelScale;
											cell1.Text = ((temp) * 1000).ToString("N", zeroDec);
										}
									}
								}
								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1 = row.AddCell();
								cell1.Align = CellAlignment.AlignLeft;
								cell1.Bold = true;
								cell1.Text = GetResourceString("Marg Value");
								groupPeriodIDMap = (Hashtable)periodIDMembersMap[id.ID];
								for (int periodIndex = 0; periodIndex < periodCount; periodIndex++) {
									int periodID = this.periodIDs[periodIndex];
									if (groupPeriodIDMap.ContainsKey(periodID)) {
										DataRow tempPrGroupUtility = (DataRow)groupPeriodIDMap[periodID];
										cell1 = row.AddCell();
										cell1.Align = CellAlignment.AlignRight;
										if (!tempPrGroupUtility.IsNull(9)) {
											double temp = (double)tempPrGroupUtility[9];
											cell1.Text = temp.ToString("F", threeDec);
										}
									}
								}
								// A spacer after each member closes its block of rows.
								row = retTable.AddRow();
								cell1 = row.AddCell();
								cell1.Span = periodCount + 3;
							}
						}
					}
				}
				
				// A scale footnote is added when MSCALE is not 1.
				if ((retTable.Count > 1) && (modelScale != 1)) {
					String footnoteText = resManager.GetString("IDS_MSCALE_FACTOR");
					String bangMarkText = GetResourceString("Note:") + " " + footnoteText;
					retTable.AddNote("!", bangMarkText);
					retTable.AddActiveFlag("!");
				}

				// A table with only its header row is dropped.
				if ((retList.GetTable(0)).Count == 1)
					retList.Clear();

				return retList;
			} //lock
		}

		// I'm sure there is a better way to do this but for now we must query the data or go to it via the
		// node hierarchy
		public void GetUtilityCostOrPrice(int modelID, ref Hashtable periodCostMap, bool forPrice)
		{
			// Adds per-unit cost (purchase rows) or price (sale rows) for one model into the
			// caller's map, as period ID → utility ID → DoubleValue. The map is extended, not
			// replaced, so it must not be null, and entries already in it are kept.
			lock (this) {
				DataRow[] records = null;
				int periodID, utilityID;
				if (!forPrice)
					records = DoNodeFiltering("PrUtilityPurchase", modelID, null);
				else
					records = DoNodeFiltering("PrUtilitySale", modelID, null);

				foreach (DataRow rec in records) 
				{
					// Rows without a period or utility ID are skipped.
					if (!rec.IsNull(2) && !rec.IsNull(4)) {
						periodID = (int)rec[2];
						utilityID = (int)rec[4];
						Hashtable utilities;
						// Each period ID gets its own inner map the first time it appears.
						if (!periodCostMap.ContainsKey(periodID)) {
							utilities = new Hashtable(50);
							periodCostMap.Add(periodID, utilities);
						}
						else
							utilities = (Hashtable)periodCostMap[periodID];

						// The first value per period and utility wins. A null column 6 is recorded
						// as a bad value instead of being left out.
						if (!utilities.ContainsKey(utilityID)) {
							DoubleValue value = new DoubleValue();
							if (!rec.IsNull(6))
								value.Val = (double)rec[6];
							else
								value.BadValue = true;

							utilities.Add(utilityID, value);
						}
					}
				}
			} //lock
		}

		/// <summary>
		/// Adds the shadow price (column 13, present only in purchase rows) for one model into the
		/// caller's map, as period ID → utility ID → DoubleValue. Existing entries are kept.
		/// </summary>
		public void GetUtilityPurchaseShadowPrice(int modelID, ref Hashtable periodPriceMap)
		{
			lock (this) {
				DataRow[] records = DoNodeFiltering("PrUtilityPurchase", modelID, null);

				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4)) {
						// Despite its name, periodIndex holds column 2, the period ID, so the map
						// is keyed by ID and not by position.
						int periodIndex = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilities;
						if (!periodPriceMap.ContainsKey(periodIndex)) {
							utilities = new Hashtable(50);
							periodPriceMap.Add(periodIndex, utilities);
						}
						else
							utilities = (Hashtable)periodPriceMap[periodIndex];

						if (!utilities.ContainsKey(utilityID)) {
							DoubleValue value = new DoubleValue();
							// A null shadow price is stored as a bad value so callers can tell it
							// apart from zero.
							if (!rec.IsNull(13))
								value.Val = (double)rec[13];
							else
								value.BadValue = true;

							utilities.Add(utilityID, value);
						}
					}
				}
			} //lock
		}

		/// <summary>
		/// Collects purchase activity (column 5) for one model, as period ID → utility ID →
		/// DoubleValue, with the first row per pair kept.
		/// </summary>
		public void GetUtilityPurchaseActivity(int modelID, ref Hashtable periodActivityMap)
		{
			lock (this) {
				DataRow[] records = DoNodeFiltering("PrUtilityPurchase", modelID, null);
				// The caller's map is replaced by a new one through the ref parameter, so anything
				// it held before is discarded.
				periodActivityMap = new Hashtable(100);

				foreach (DataRow rec in records) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4)) {
						int periodID = (int)rec[2];
						int utilityID = (int)rec[4];
						Hashtable utilities;
						if (!periodActivityMap.ContainsKey(periodID)) {
							utilities = new Hashtable(50);
							periodActivityMap.Add(periodID, utilities);
						}
						else
							utilities = (Hashtable)periodActivityMap[periodID];

						if (!utilities.ContainsKey(utilityID)) {
							DoubleValue value = new DoubleValue();
							// A null activity is stored as a bad value, not as zero.
							if (!rec.IsNull(5))
								value.Val = (double)rec[5];
							else
								value.BadValue = true;
								
							utilities.Add(utilityID, value);
						}
					}
				}
			} //lock
		}

		/// <summary>
		/// Computes net sales per period and utility for one node: sales activity minus purchase
		/// activity, keyed by (period ID, utility ID). Each figure is also credited to the local
		/// alternate utility, when one exists. Always returns true.
		/// </summary>
		internal bool GetNetSaleDispositionValues(int nodeID, ref MultiIntHashtable periodUtilityNetSaleValMap)
		{
			lock (this) {
				DataRow[] purchRecords = DoNodeFiltering("PrUtilityPurchase", nodeID, null);
				DataRow[] saleRecords = DoNodeFiltering("PrUtilitySale", nodeID, null);
				// Slot 0 must hold an AlternateUtilityDataSrc, or this cast throws
				// InvalidCastException; a null slot fails at the first lookup below.
				AlternateUtilityDataSrc altUtilSrc = (AlternateUtilityDataSrc)dataSrcRefList[0];
				int altUtility = 0;

				// The caller's map is replaced with a new two-part key map, so earlier contents
				// are discarded.
				periodUtilityNetSaleValMap = new MultiIntHashtable(2);
				MultipleIntegerKey key;
				DoubleValue value;

				foreach (DataRow rec in purchRecords) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4)) {
						int periodIndex = (int)rec[2];
						int utilityID = (int)rec[4];
						// The key holds the period ID in slot 0 and the utility ID in slot 1. A
						// new entry starts at 0.
						key = new MultipleIntegerKey(2);
						key.SetValue(0, periodIndex);
						key.SetValue(1, utilityID);
						if (!periodUtilityNetSaleValMap.ContainsKey(key)) {
							value = new DoubleValue();
							value.Val = 0;
							periodUtilityNetSaleValMap.Add(key, value);
						}
						else
							value = (DoubleValue)periodUtilityNetSaleValMap[key];
						
						// Purchases subtract. With a purchase of 3 and a sale of 5 for one key,
						// the net is 2. After a null activity marks the key bad, later rows no
						// longer change its value.
						if (!rec.IsNull(5) && !value.BadValue)
							value.Val -= (double)rec[5];
						else
							value.BadValue = true;

						// add in alternate utilities
						if (altUtilSrc.GetLocalAlternateUtilityID(nodeID, utilityID, ref altUtility)) {
							// The same purchase is also subtracted under the alternate utility's
							// key. altUtility is reused across rows, and the code only reads it
							// when the lookup returns true.
							key = new MultipleIntegerKey(2);
							key.SetValue(0, periodIndex);
							key.SetValue(1, altUtility);
							if (!periodUtilityNetSaleValMap.ContainsKey(key)) {
								value = new DoubleValue();
								value.Val = 0;
								periodUtilityNetSaleValMap.Add(key, value);
							}
							else
								value = (DoubleValue)periodUtilityNetSaleValMap[key];						
						
							if (!rec.IsNull(5) && !value.BadValue)
								value.Val -= (double)rec[5];
							else
								value.BadValue = true;
						}
					}
				}

				// Sales run after purchases and add to the same keys, so one key can be touched by
				// both loops.
				foreach (DataRow rec in saleRecords) 
				{
					if (!rec.IsNull(2) && !rec.IsNull(4)) {
						int periodIndex = (int)rec[2];
						int utilityID = (int)rec[4];

						key = new MultipleIntegerKey(2);
						key.SetValue(0, periodIndex);
						key.SetValue(1, utilityID);
						if (!periodUtilityNetSaleValMap.ContainsKey(key)) {
							value = new DoubleValue();
							value.Val = 0;
							periodUtilityNetSaleValMap.Add(key, value);
						}
						else
							value = (DoubleValue)periodUtilityNetSaleValMap[key];
						
						// Sale activity adds to the net. A null activity marks the key bad and
						// freezes its value.
						if (!rec.IsNull(5) && !value.BadValue)
							value.Val += (double)rec[5];
						else
							value.BadValue = true;

						// add in alternate utilities

						if (altUtilSrc.GetLocalAlternateUtilityID(nodeID, utilityID, ref altUtility)) {
							// The same sale is also added under the alternate utility's key when
							// the lookup finds one.
							key = new MultipleIntegerKey(2);
							key.SetValue(0, periodIndex);
							key.SetValue(1, altUtility);
							if (!periodUtilityNetSaleValMap.ContainsKey(key)) {
								value = new DoubleValue();
								value.Val = 0;
								periodUtilityNetSaleValMap.Add(key, value);
							}
							else
								value = (DoubleValue)periodUtilityNetSaleValMap[key];						
						
							if (!rec.IsNull(5) && !value.BadValue)
								value.Val += (double)rec[5];
							else
								value.BadValue = true;
						}
					}
				}	
				
				// No path returns false; the data itself is returned through the ref map.
				return true;
			} //lock
		}
	} // class PrUtilityPurchaseSaleDataSrc
} // PimsReporting namespace
