/*
 * Loads purchase, sale, market and group-constraint rows for one solution and case, and hands them
 * to reports either as whole tables or filtered per node. GetQueryString supplies the SQL text for
 * each query name. DoQuery first makes every referenced data source load the tables this one
 * depends on, then runs the named query through the base class. For group purchases, group sales
 * and markets, it also builds lookup hashtables from the result. DoNodeFiltering then selects a
 * loaded table's rows for one node, and the market helpers read from the market lookup; all of
 * these share state under lock(this) and lock(dataSet), and SetDataSourceRef must be called for
 * the referenced sources before DoQuery.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Period IDs of the solution and case in period-index order, so periodIDs[i] is the ID of
		/// the period at index i; filled once by the constructor.
		/// </summary>
		protected int[] periodIDs;

		/// <summary>
		/// Six slots for other data sources this one depends on, filled through SetDataSourceRef
		/// and read by DoQuery in fixed slot order. The runtime element type is PimsDataSource, so
		/// a stored reference must be a PimsDataSource instance even though the field is typed as
		/// the interface.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[6] {
               null, // PrGroup
               null, // PrUnitOfMeasure
               null, // PrTransfer
               null,  // PrGlobalStreamLookup
               null, // PrAlternateStream
               null // PrStreamQuality
		};

		/// <summary>
		/// Rebuilt by DoQuery("PrGroupPurchase") as nodeID -&gt; (column 4 value -&gt; (periodID
		/// -&gt; DataRow)); nodeGroupSales below has the same shape for PrGroupSale.
		/// </summary>
		protected Hashtable nodeGroupPurchases = new Hashtable(50);
		protected Hashtable nodeGroupSales = new Hashtable(50);
		protected Hashtable periodLiqInpTot = new Hashtable(50);
		/// <summary>
		/// MarketID -&gt; PrMarket row, used by GetMarketTag and GetMarketDescription; marketIDList
		/// keeps the same IDs in the query's MarketID order.
		/// </summary>
		protected Hashtable marketNames = new Hashtable(30);
		protected ArrayList marketIDList = new ArrayList();

		protected string columnWidthPct = "50%";

		public MaterialPurchaseSaleDataSrc(
		   System.Collections.Generic.List<PimsSolutionInfo> solutionInfos,
		   int solutionID, int caseID)
		   : base(solutionInfos, solutionID, caseID)
		{
			// Reads the period count and each period ID from solutionInfo once, so the array
			// matches the case at construction time.
			int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
			periodIDs = new int[periodNumber];

			for (int periodIndex = 0; periodIndex < periodNumber; periodIndex++)
			{
				periodIDs[periodIndex] = solutionInfo.PeriodID(solutionID, caseID, periodIndex);
			}
		}

		/// <summary>
		/// Returns null for any name not listed, so callers can tell an unknown query from an empty
		/// one. Every query ends its WHERE clause with two ? placeholders, SolutionID then CaseID,
		/// in that order. Column positions matter, because DoQuery reads some results by index
		/// rather than by name.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			// PimsFlexCel template-preprocessing parsing may depend on these names:
			StringBuilder queryString = new StringBuilder(1024);
			if (queryName == "PrPurchase")
			{
				queryString.Append("SELECT PrPurchase.SolutionID, PrPurchase.CaseID, PrPurchase.PeriodID, PrPurchase.NodeID,");
				queryString.Append(" PrPurchase.StreamID, PrPurchase.Activity, PrPurchase.VWBasisID, PrPurchase.Cost,");
				queryString.Append(" PrPurchase.MinValue, PrPurchase.MaxValue, PrPurchase.MarginalValue, PrPurchase.ReportGroup,");
				queryString.Append(" PrStream.ReportTag, PrPurchase.Description, PrStream.LiquidConversion, PrPurchase.ReportOrder, PrStream.Description FROM");
				queryString.Append(" PrPurchase, PrStream");
				queryString.Append(" WHERE PrPurchase.SolutionID=PrStream.SolutionID AND PrPurchase.CaseID=PrStream.CaseID");
				queryString.Append(" AND PrPurchase.NodeID=PrStream.NodeID AND PrPurchase.StreamID=PrStream.StreamID");
				queryString.Append(" AND PrPurchase.SolutionID=? AND PrPurchase.CaseID=?");
				// PrPurchase and PrPurchaseReportOrder select the same columns and differ only
				// here: this one groups by ReportGroup first, the other sorts by ReportOrder
				// alone.
				queryString.Append(" ORDER BY PrPurchase.ReportGroup, PrPurchase.ReportOrder");
			}
			else if (queryName == "PrPurchaseReportOrder")
			{
				queryString.Append("SELECT PrPurchase.SolutionID, PrPurchase.CaseID, PrPurchase.PeriodID, PrPurchase.NodeID,");
				queryString.Append(" PrPurchase.StreamID, PrPurchase.Activity, PrPurchase.VWBasisID, PrPurchase.Cost,");
				queryString.Append(" PrPurchase.MinValue, PrPurchase.MaxValue, PrPurchase.MarginalValue, PrPurchase.ReportGroup,");
				queryString.Append(" PrStream.ReportTag, PrPurchase.Description, PrStream.LiquidConversion, PrPurchase.ReportOrder, PrStream.Description FROM");
				queryString.Append(" PrPurchase, PrStream");
				queryString.Append(" WHERE PrPurchase.SolutionID=PrStream.SolutionID AND PrPurchase.CaseID=PrStream.CaseID");
				queryString.Append(" AND PrPurchase.NodeID=PrStream.NodeID AND PrPurchase.StreamID=PrStream.StreamID");
				queryString.Append(" AND PrPurchase.SolutionID=? AND PrPurchase.CaseID=?");
				queryString.Append(" ORDER BY PrPurchase.ReportOrder");
			}
			else if (queryName == "PrSale")
			{
				queryString.Append("SELECT PrSale.SolutionID, PrSale.CaseID, PrSale.PeriodID, PrSale.NodeID,");
				queryString.Append(" PrSale.StreamID, PrSale.Activity, PrSale.VWBasisID, PrSale.Price,");
				queryString.Append(" PrSale.MinValue, PrSale.MaxValue, PrSale.MarginalValue, PrSale.ReportGroup,");
				// Unlike PrPurchase, MarketID sits at index 14 here, which pushes LiquidConversion
				// to 15 and ReportOrder to 16, and a VPRICE column is added at the end.
				queryString.Append(" PrStream.ReportTag, PrSale.Description, PrSale.MarketID, PrStream.LiquidConversion,");
				queryString.Append(" PrSale.ReportOrder, PrSale.VPRICE FROM PrSale, PrStream");
				queryString.Append(" WHERE PrSale.SolutionID=PrStream.SolutionID AND");
				queryString.Append(" PrSale.CaseID=PrStream.CaseID AND PrSale.NodeID=PrStream.NodeID AND");
				queryString.Append(" PrSale.StreamID=PrStream.StreamID");
				queryString.Append(" AND PrSale.SolutionID=? AND PrSale.CaseID=?");
				queryString.Append(" ORDER BY PrSale.ReportGroup, PrSale.ReportOrder");
			}
			else if (queryName == "PrMarket")
			{
				queryString.Append("SELECT SolutionID, CaseID, MarketID, Tag, Description FROM PrMarket");
				// Rows with a nonzero DummyFlag are left out, so only these markets reach
				// marketNames in DoQuery.
				queryString.Append(" WHERE DummyFlag=0 AND");
				queryString.Append(" SolutionID=? AND CaseID=?");
				queryString.Append(" ORDER BY MarketID");
			}
			else if (queryName == "PrGroupPurchase")
			{
				// Result columns by index: 2 PeriodID, 3 NodeID, 4 GroupID; DoQuery keys
				// nodeGroupPurchases on exactly these positions.
				queryString.Append("SELECT PrGroupPurchase.SolutionID, PrGroupPurchase.CaseID, PrGroupPurchase.PeriodID,");
				queryString.Append(" PrGroupPurchase.NodeID, PrGroupPurchase.GroupID, PrGroupPurchase.MinValue,");
				queryString.Append(" PrGroupPurchase.MaxValue, PrGroupPurchase.MarginalValue, PrGroup.Description,");
				queryString.Append(" PrGroup.ReportTag FROM PrGroupPurchase, PrGroup");
				queryString.Append(" WHERE PrGroupPurchase.NodeID=PrGroup.NodeID AND PrGroupPurchase.SolutionID=PrGroup.SolutionID AND");
				queryString.Append(" PrGroupPurchase.CaseID=PrGroup.CaseID AND PrGroupPurchase.GroupID=PrGroup.GroupID AND");
				queryString.Append(" PrGroupPurchase.SolutionID=? AND PrGroupPurchase.CaseID=?");
				queryString.Append(" Order By PrGroupPurchase.GroupID");
			}
			else if (queryName == "PrGroupSale")
			{
				// Same column layout as PrGroupPurchase, so the PrGroupSale branch of DoQuery
				// reads the same indexes.
				queryString.Append("SELECT PrGroupSale.SolutionID, PrGroupSale.CaseID, PrGroupSale.PeriodID, PrGroupSale.NodeID,");
				queryString.Append(" PrGroupSale.GroupID, PrGroupSale.MinValue, PrGroupSale.MaxValue, PrGroupSale.MarginalValue,");
				queryString.Append(" PrGroup.Description, PrGroup.ReportTag FROM PrGroupSale, PrGroup");
				queryString.Append(" WHERE PrGroupSale.NodeID=PrGroup.NodeID AND PrGroupSale.SolutionID=PrGroup.SolutionID AND");
				queryString.Append(" PrGroupSale.CaseID=PrGroup.CaseID AND PrGroupSale.GroupID=PrGroup.GroupID AND");
				queryString.Append(" PrGroupSale.SolutionID=? AND PrGroupSale.CaseID=?");
				queryString.Append(" Order By PrGroupSale.GroupID");
			}
			else if (queryName == "PrGroupMemberPurch")
			{
				// Joins each group member to its purchase row through MemberNodeID, MemberID and
				// MemberPeriodID, so NodeID and PeriodID here are the member's, not the group's.
				queryString.Append("SELECT PrPurchase.SolutionID, PrPurchase.CaseID, PrPurchase.PeriodID, PrPurchase.NodeID,");
				queryString.Append(" PrPurchase.StreamID, PrPurchase.Activity, PrPurchase.VWBasisID, PrPurchase.Cost,");
				queryString.Append(" PrPurchase.MinValue, PrPurchase.MaxValue, PrPurchase.MarginalValue, PrStream.ReportTag,");
				queryString.Append(" PrStream.Description, PrGroupMember.GroupID, PrGroupMember.GroupPeriodID");
				queryString.Append(" FROM PrStream, PrPurchase, PrGroupMember");
				queryString.Append(" WHERE PrStream.SolutionID=PrGroupMember.SolutionID AND");
				queryString.Append(" PrStream.CaseID=PrGroupMember.CaseID AND PrStream.NodeID=PrGroupMember.MemberNodeID AND");
				queryString.Append(" PrStream.StreamID=PrGroupMember.MemberID AND PrPurchase.SolutionID=PrGroupMember.SolutionID");
				queryString.Append(" AND PrPurchase.CaseID=PrGroupMember.CaseID AND PrPurchase.NodeID=PrGroupMember.MemberNodeID");
				queryString.Append(" AND PrPurchase.PeriodID=PrGroupMember.MemberPeriodID AND PrPurchase.StreamID=PrGroupMember.MemberID");
				queryString.Append(" AND PrGroupMember.SolutionID=? AND PrGroupMember.CaseID=?");
				queryString.Append(" ORDER BY PrPurchase.ReportOrder");
			}
			else if (queryName == "PrGroupMemberSale")
			{
				queryString.Append("SELECT PrSale.SolutionID, PrSale.CaseID, PrSale.PeriodID, PrSale.NodeID,");
				queryString.Append(" PrSale.StreamID, PrSale.Activity, PrSale.VWBasisID, PrSale.Price,");
				queryString.Append(" PrSale.MinValue, PrSale.MaxValue, PrSale.MarginalValue, PrStream.ReportTag,");
				queryString.Append(" PrStream.Description, PrGroupMember.GroupID, PrGroupMember.GroupPeriodID");
				queryString.Append(" FROM PrStream, PrSale, PrGroupMember");
				queryString.Append(" Where PrStream.SolutionID=PrGroupMember.SolutionID AND");
				queryString.Append(" PrStream.CaseID=PrGroupMember.CaseID AND PrStream.NodeID=PrGroupMember.MemberNodeID AND");
				queryString.Append(" PrStream.StreamID=PrGroupMember.MemberID AND PrSale.SolutionID=PrGroupMember.SolutionID");
				queryString.Append(" AND PrSale.CaseID=PrGroupMember.CaseID AND PrSale.NodeID=PrGroupMember.MemberNodeID");
				queryString.Append(" AND PrSale.PeriodID=PrGroupMember.MemberPeriodID AND PrSale.StreamID=PrGroupMember.MemberID");
				queryString.Append(" AND PrGroupMember.SolutionID=? AND PrGroupMember.CaseID=?");
				queryString.Append(" ORDER BY PrSale.ReportOrder");
			}
			else if (queryName == "PrGroupDemandMarket")
			{
				queryString.Append("SELECT PrGroupDemandMarket.SolutionID, PrGroupDemandMarket.CaseID, PrGroupDemandMarket.NodeID,");
				queryString.Append(" PrGroupDemandMarket.GroupID FROM PrGroupDemandMarket");
				queryString.Append(" WHERE PrGroupDemandMarket.SolutionID=? AND PrGroupDemandMarket.CaseID=?");
				queryString.Append(" ORDER BY PrGroupDemandMarket.GroupID");
			}
			else if (queryName == "PrGroupDemandPlant")
			{
				queryString.Append("SELECT PrGroupDemandPlant.SolutionID, PrGroupDemandPlant.CaseID, PrGroupDemandPlant.NodeID,");
				queryString.Append(" PrGroupDemandPlant.GroupID FROM PrGroupDemandPlant");
				queryString.Append(" WHERE PrGroupDemandPlant.SolutionID=? AND PrGroupDemandPlant.CaseID=?");
				queryString.Append(" ORDER BY PrGroupDemandPlant.GroupID");
			}
			else if (queryName == "MarketGroupMemberDemand")
			{
				// Adds GroupNodeID to the member columns because DoNodeFiltering filters these
				// demand queries by the group's node. The extra PrSale.MarketID =
				// PrGroupMember.MarketID condition limits matches to the member's own market.
				queryString.Append("SELECT PrSale.SolutionID, PrSale.CaseID, PrSale.PeriodID, PrSale.NodeID,");
				queryString.Append(" PrSale.StreamID, PrSale.Activity, PrSale.VWBasisID, PrSale.Price,");
				queryString.Append(" PrSale.MinValue, PrSale.MaxValue, PrSale.MarginalValue, PrSale.MarketID, PrStream.ReportTag,");
				queryString.Append(" PrStream.Description, PrGroupMember.GroupID, PrGroupMember.GroupNodeID, PrGroupMember.GroupPeriodID");
				queryString.Append(" FROM PrStream, PrSale, PrGroupMember");
				queryString.Append(" Where PrStream.SolutionID=PrGroupMember.SolutionID AND");
				queryString.Append(" PrStream.CaseID=PrGroupMember.CaseID AND PrStream.NodeID=PrGroupMember.MemberNodeID AND");
				queryString.Append(" PrStream.StreamID=PrGroupMember.MemberID AND PrSale.SolutionID=PrGroupMember.SolutionID");
				queryString.Append(" AND PrSale.CaseID=PrGroupMember.CaseID AND PrSale.NodeID=PrGroupMember.MemberNodeID");
				queryString.Append(" AND PrSale.PeriodID=PrGroupMember.MemberPeriodID AND PrSale.StreamID=PrGroupMember.MemberID");
				queryString.Append(" AND PrSale.MarketID=PrGroupMember.MarketID");
				queryString.Append(" AND PrGroupMember.SolutionID=? AND PrGroupMember.CaseID=?");
				queryString.Append(" ORDER BY PrStream.ReportTag, PrSale.MarketID, PrSale.NodeID");
			}
			else if (queryName == "PlantGroupMemberDemand")
			{
				// Same as MarketGroupMemberDemand but without the market match, and ordered by
				// node before market.
				queryString.Append("SELECT PrSale.SolutionID, PrSale.CaseID, PrSale.PeriodID, PrSale.NodeID,");
				queryString.Append(" PrSale.StreamID, PrSale.Activity, PrSale.VWBasisID, PrSale.Price,");
				queryString.Append(" PrSale.MinValue, PrSale.MaxValue, PrSale.MarginalValue, PrSale.MarketID, PrStream.ReportTag,");
				queryString.Append(" PrStream.Description, PrGroupMember.GroupID, PrGroupMember.GroupNodeID, PrGroupMember.GroupPeriodID");
				queryString.Append(" FROM PrStream, PrSale, PrGroupMember");
				queryString.Append(" Where PrStream.SolutionID=PrGroupMember.SolutionID AND");
				queryString.Append(" PrStream.CaseID=PrGroupMember.CaseID AND PrStream.NodeID=PrGroupMember.MemberNodeID AND");
				queryString.Append(" PrStream.StreamID=PrGroupMember.MemberID AND PrSale.SolutionID=PrGroupMember.SolutionID");
				queryString.Append(" AND PrSale.CaseID=PrGroupMember.CaseID AND PrSale.NodeID=PrGroupMember.MemberNodeID");
				queryString.Append(" AND PrSale.PeriodID=PrGroupMember.MemberPeriodID AND PrSale.StreamID=PrGroupMember.MemberID");
				queryString.Append(" AND PrGroupMember.SolutionID=? AND PrGroupMember.CaseID=?");
				queryString.Append(" ORDER BY PrStream.ReportTag, PrSale.NodeID, PrSale.MarketID");
			}
			else
			{
				return null;
			}
			return queryString.ToString();
		}

		/// <summary>
		/// Keeps the base signature and forwards an empty sort string to the four-argument
		/// overload.
		/// </summary>
		public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			return DoNodeFiltering(queryName, nodeID, extraFilter, string.Empty);
		}
		/// <summary>
		/// Returns the rows of a table that DoQuery has already loaded for one node. NodeID is used
		/// for purchase and sale tables, and GroupNodeID for the two demand tables. Names with no
		/// branch return null, including PrMarket and the PrGroupDemand tables.
		/// </summary>
		public DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter, string sortFilter)
		{
			// It is up to the user application to confine this function within DoQuery()
			// & end of DoQuery() if it is wished to put locks at DoQuery(), so that while
			// DoQuery() locked, and DoNodeFiltering() attempts access, the result does not
			// become messed up.
			lock (this)
			{
				// The base call runs first and its result is discarded; only the local Select
				// below supplies the returned rows.
				base.DoNodeFiltering(queryName, nodeID, extraFilter);
				// Taken after lock(this), in the same order DoQuery uses, so the two methods take
				// the locks the same way.
				lock (dataSet)
				{
					System.Data.DataTable dataTable = dataSet.Tables[queryName];

					string selectString;

					if (queryName == "PrPurchase" || queryName == "PrPurchaseReportOrder")
					{
						// Null means no extra condition. Any non-null extraFilter, even an empty
						// one, is appended after " AND ", so it must be a complete DataColumn
						// expression. Example: nodeID 12 with "PeriodID=3" gives "NodeID=12 AND
						// PeriodID=3".
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PrSale")
					{
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PrGroupPurchase")
					{
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PrGroupSale")
					{
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PrGroupMemberPurch")
					{
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PrGroupMemberSale")
					{
						if (extraFilter != null)
						{
							selectString = "NodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "NodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "MarketGroupMemberDemand")
					{
						// The demand queries also carry the member's NodeID, so they are filtered
						// on GroupNodeID to return every member row of the group whose node is
						// nodeID.
						if (extraFilter != null)
						{
							selectString = "GroupNodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "GroupNodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else if (queryName == "PlantGroupMemberDemand")
					{
						if (extraFilter != null)
						{
							selectString = "GroupNodeID=" + nodeID + " AND " + extraFilter;
						}
						else
						{
							selectString = "GroupNodeID=" + nodeID;
						}

						return dataTable.Select(selectString, sortFilter);
					}
					else
					{
						return null;
					}
				} // dataSet

			} // lock
		} // DoNodeFiltering()

		/// <summary>
		/// Returns true at once for a name already in hasBeenQueriedList. Otherwise it loads each
		/// prerequisite in slot order and returns false at the first one that fails, before this
		/// source's own query runs. After a successful query it rebuilds the lookup tables that
		/// belong to that name.
		/// </summary>
		public override bool DoQuery(string queryName)
		{
			bool success = false;

			lock (this)
			{
				if (hasBeenQueriedList.ContainsKey(queryName))
				{
					return true;  // already done, no need to do more
				}

				// Only slots 0 and 1 get an explicit check with a message; slots 2 to 5 are used
				// directly below.
				if (dataSrcRefList[0] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "GroupDataSrc"));
				}
				success = dataSrcRefList[0].DoQuery("PrGroup");
				if (success == false)
				{
					return success;
				}

				if (dataSrcRefList[1] == null)
				{
					throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "UnitOfMeasureDataSrc"));
				}
				success = dataSrcRefList[1].DoQuery("PrUnitOfMeasure");
				if (success == false)
				{
					return success;
				}

				// Slot 1 loads three tables, PrUnitOfMeasure, PrUOMType and PrVTW, and slot 5
				// below loads two, PrStreamQuality and PrQuality.
				success = dataSrcRefList[1].DoQuery("PrUOMType");
				if (success == false)
				{
					return success;
				}

				success = dataSrcRefList[1].DoQuery("PrVTW");
				if (success == false)
				{
					return success;
				}

				success = dataSrcRefList[2].DoQuery("PrTransfer");
				if (success == false)
				{
					return success;
				}

				success = dataSrcRefList[3].DoQuery("PrGlobalStreamLookup");
				if (success == false)
				{
					return success;
				}

				success = dataSrcRefList[4].DoQuery("PrAlternateStream");
				if (success == false)
				{
					return success;
				}

				success = dataSrcRefList[5].DoQuery("PrStreamQuality");
				if (success == false)
				{
					return success;
				}
				success = dataSrcRefList[5].DoQuery("PrQuality");
				if (success == false)
				{
					return success;
				}

				// update PimsDataSrc with updated request
				success = base.DoQuery(queryName);

				// On failure the lookup tables are not touched, so they keep whatever an earlier
				// successful call built.
				if (success == true)
				{
					lock (dataSet)
					{
						if (queryName == "PrGroupPurchase")
						{
							// Cleared before refilling, so the map only reflects the latest
							// PrGroupPurchase result.
							nodeGroupPurchases.Clear();

							DataTable dataTable = dataSet.Tables[queryName];
							int refPeriodID, streamID, nodeID;
							Hashtable purchasesForPeriod; // hashed by nodeID, streamID, periodID
							Hashtable streamIDList;

							foreach (DataRow row in dataTable.Rows)
							{
								// Rows missing PeriodID, NodeID or GroupID (indexes 2, 3, 4) are
								// skipped. The (int) casts below require those columns to hold
								// Int32 values.
								if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(3))
								{
									// "PrGroupPurchase","SolutionID","CaseID","PeriodID","NodeID","GroupID","MinValue","MaxValue","MarginalValue","Description","ReportTag"
									streamID = (int)row[4];
									refPeriodID = (int)row[2];
									nodeID = (int)row[3];

									// Builds the nested maps on demand. Example: rows (node 5,
									// group 7, period 1) and (node 5, group 7, period 2) give
									// nodeGroupPurchases[5][7] = {1: row1, 2: row2}.
									if (!nodeGroupPurchases.ContainsKey(nodeID))
									{
										purchasesForPeriod = new Hashtable(50);
										nodeGroupPurchases.Add(nodeID, purchasesForPeriod);
									}
									else
									{
										purchasesForPeriod = (Hashtable)nodeGroupPurchases[nodeID];
									}
									if (!purchasesForPeriod.ContainsKey(streamID))
									{
										streamIDList = new Hashtable(50);
										purchasesForPeriod.Add(streamID, streamIDList);
									}
									else
									{
										streamIDList = (Hashtable)purchasesForPeriod[streamID];
									}
									// For a duplicate (node, group, period) key, the first row in
									// GroupID order is kept and later ones are ignored.
									if (!streamIDList.ContainsKey(refPeriodID))
									{
										streamIDList.Add(refPeriodID, row);
									}
								}
							} // foreach row
						} // PrGroupPurchase
						else if (queryName == "PrGroupSale")
						{
							nodeGroupSales.Clear();

							DataTable dataTable = dataSet.Tables[queryName];
							int streamID, refPeriodID, nodeID;
							Hashtable salesForPeriod; // hashed by nodeID, streamID, periodID
							Hashtable streamIDList;

							foreach (DataRow row in dataTable.Rows)
							{
								// Same indexing and null skipping as the PrGroupPurchase branch: 2
								// PeriodID, 3 NodeID, 4 GroupID.
								if (!row.IsNull(2) && !row.IsNull(4) && !row.IsNull(3))
								{
									// "PrGroupSale","SolutionID","CaseID","PeriodID","NodeID","GroupID","MinValue","MaxValue","MarginalValue","Description","ReportTag"
									streamID = (int)row[4];
									refPeriodID = (int)row[2];
									nodeID = (int)row[3];
									if (!nodeGroupSales.ContainsKey(nodeID))
									{
										salesForPeriod = new Hashtable(50);
										nodeGroupSales.Add(nodeID, salesForPeriod);
									}
									else
									{
										salesForPeriod = (Hashtable)nodeGroupSales[nodeID];
									}
									if (!salesForPeriod.ContainsKey(streamID))
									{
										streamIDList = new Hashtable(50);
										salesForPeriod.Add(streamID, streamIDList);
									}
									else
									{
										streamIDList = (Hashtable)salesForPeriod[streamID];
									}
									// The first row wins for a repeated (node, group, period) key,
									// as with purchases.
									if (!streamIDList.ContainsKey(refPeriodID))
									{
										streamIDList.Add(refPeriodID, row);
									}
								}
							} // foreach row
						} // PrGroupSale
						else if (queryName == "PrMarket")
						{
							marketNames.Clear();
							marketIDList.Clear();

							int marketID;
							DataTable dataTable = dataSet.Tables[queryName];
							foreach (DataRow row in dataTable.Rows)
							{
								// Rows with a null MarketID are skipped. Hashtable.Add throws
								// ArgumentException if the same MarketID arrives twice, which
								// aborts the rebuild partway.
								if (!row.IsNull(2))
								{
									marketID = (int)row[2];
									marketNames.Add(marketID, row);
									marketIDList.Add(marketID);
								}
							} // foreach row
						} // PrMarket

					} // dataSet

				} // DoQuery successful

			} // lock

			return success;
		}

		/// <summary>
		/// Returns column 3 (Tag) of the market row. It returns "" when the market is unknown, when
		/// PrMarket has not been loaded, or when the tag is null.
		/// </summary>
		protected string GetMarketTag(int marketID)
		{
			lock (this)
			{ // so does not clear() while DoQuery() in midst etc.

				if (!marketNames.ContainsKey(marketID))
				{
					return "";
				}
				System.Data.DataRow row = (System.Data.DataRow)marketNames[marketID];
				if (!row.IsNull(3))
				{
					return (string)row[3];
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Same lookup as GetMarketTag, but reads column 4 (Description) of the PrMarket row; it
		/// returns "" in the same cases.
		/// </summary>
		protected string GetMarketDescription(int marketID)
		{
			lock (this)
			{ // so does not clear() while DoQuery() in midst etc.

				if (!marketNames.ContainsKey(marketID))
				{
					return "";
				}
				System.Data.DataRow row = (System.Data.DataRow)marketNames[marketID];
				if (!row.IsNull(4))
				{
					return (string)row[4];
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Always 6, the fixed size of dataSrcRefList; valid indexes for the two methods below are
		/// 0 to 5.
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				return dataSrcRefList.Length;
			}
		}

		/// <summary>
		/// Return the system type of the datasource data to help
		/// in the template parsing and datafield binding process.
		/// </summary>
		/// <param name="index">refIndex of the PimsDataSource reference to be tested</param>
		public override Type GetDataSourceRefType(int index)
		{
			// Same bounds rule as SetDataSourceRef, so callers can probe every index from 0 to
			// DataSourceRefCount - 1.
			if (index >= dataSrcRefList.Length || index < 0)
			{
				throw new ArgumentException(Strings.IndexIsOutOfBounds);
			}

			// Each index maps to the type expected in that slot, matching the slot order DoQuery
			// uses, with index 0 for PrGroup and index 5 for stream quality.
			if (index == 0)
			{
				return typeof(GroupDataSrc);
			}
			else if (index == 1)
			{
				return typeof(UnitOfMeasureInfo);
			}
			else if (index == 2)
			{
				return typeof(TransferDataSrc);
			}
			else if (index == 3)
			{
				return typeof(StreamDataSrc);
			}
			else if (index == 4)
			{
				return typeof(AlternateStreamDataSrc);
			}
			else if (index == 5)
			{
				return typeof(StreamQualityDataSrc);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Set a dataSource reference for the data that is derived from
		/// </summary>
		/// <param name="index">refIndex of the dataSourceRef in array of elements</param>
		/// <param name="dataSourceRef">reference of type IPimsDataSource that is to be bound</param>
		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			// Taken so a reference cannot change while DoQuery, which holds the same lock, is
			// walking the slots.
			lock (this)
			{
				if (index >= dataSrcRefList.Length || index < 0)
				{
					throw new ArgumentException(Strings.IndexIsOutOfBounds);
				}

				// Replaces any earlier reference in that slot. DoQuery's hasBeenQueriedList check
				// can still return true for names already loaded through the previous reference.
				dataSrcRefList[index] = dataSourceRef;
			}
		}
	}
}
