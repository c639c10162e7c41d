/*
 * Supplies the SQL text and per-node row filtering for a family of blend tables (blends, recipes,
 * targets, quantities, qualities, susceptibilities, group members, RFG descriptions, bonus
 * interactions and inventories), each read for one solution and case. Before any of its own
 * queries run, DoQuery makes the referenced stream quality, utility purchase/sale, group and
 * penalty sources query their tables, so SetDataSourceRef must fill those slots first. Results are
 * cached by query name in the inherited hasBeenQueriedList, and DoNodeFiltering then narrows a
 * cached table to one node with DataTable.Select. GetTableDataList picks a table builder from the
 * report's type and the section name. Public entry points lock on the instance, so the reference
 * list and data set are not changed under a running call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

namespace PimsReporting
{
    /// <summary>
    /// Specification Blend data source class.
    /// </summary>
    public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
    {
        #region Protected Variables
        /// <summary>
        /// Period IDs for the solution and case, stored by period index; the constructor fills it
        /// once from the first solution info entry.
        /// </summary>
        protected int[] periodIDs;
        /// <summary>
        /// One slot per data source reference, indexed by SpecificationBlendDataSource values;
        /// every slot starts null until SetDataSourceRef fills it. The array object is a
        /// PimsDataSource[], so by array covariance any reference stored in it must be a
        /// PimsDataSource or the store throws ArrayTypeMismatchException.
        /// </summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[
                                                        (int)SpecificationBlendDataSource.DataSourceRefCount];
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="solutionInfos">A list of solution information instances.</param>
        /// <param name="solutionID">The solution ID.</param>
        /// <param name="caseID">The case ID.</param>
        public SpecificationBlendDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) :
            base(solutionInfos, solutionID, caseID)
        {
            // Only the first solution info entry is consulted for period lookup; indexing an empty
            // list throws ArgumentOutOfRangeException.
            PimsSolutionInfo pimsSolutionInfo = solutionInfos[0];
            // A period count of zero leaves periodIDs as an empty array, and the loop below does
            // not run.
            int periodNum = pimsSolutionInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[periodNum];
            // Each index maps to the ID at the same position; for example, a count of 3 stores
            // PeriodID(solutionID, caseID, 0), then 1, then 2 in slots 0 to 2.
            for (int i = 0; i < periodNum; i++)
                periodIDs[i] = pimsSolutionInfo.PeriodID(solutionID, caseID, i);
        }
        #endregion
        #region Override Protected Methods
        /// <summary>
        /// Generate a query string from a given name.
        /// </summary>
        /// <param name="queryName">The specified query string name.</param>
        /// <returns>A string representing a query.</returns>
        protected override string GetQueryString(string queryName)
        {
            // Initial capacity covers the longer queries without regrowing; the builder still
            // grows if a query exceeds it.
            StringBuilder builder = new StringBuilder(1024);

            // In every branch the last two conditions are positional ? placeholders, SolutionID
            // first and CaseID second, so whatever binds them must supply the values in that
            // order. Joins are written as WHERE conditions, which makes them inner joins: a blend
            // with no matching PrStream row (StreamID equal to BlendID) is dropped from the
            // result.
            if (queryName == "PrBlend")
            {
                builder.Append("SELECT PrBlend.SolutionID, PrBlend.CaseID, PrBlend.NodeID, PrStream.ReportTag,");
                builder.Append(" PrBlend.BlendID, PrStream.Description, PrBlend.BlendTypeID FROM PrBlend, PrStream WHERE");
                builder.Append(" PrStream.SolutionID=PrBlend.SolutionID AND PrStream.CaseID=PrBlend.CaseID AND");
                builder.Append(" PrStream.NodeID=PrBlend.NodeID AND PrStream.StreamID=PrBlend.BlendID AND");
                builder.Append(" PrBlend.SolutionID=? AND PrBlend.CaseID=?");
                // Blends come back in their own ReportOrder, which fixes the row order of anything
                // built from this table.
                builder.Append(" ORDER BY PrBlend.ReportOrder");
            }
            else if (queryName == "PrBlendRecipe")
            {
                // Recipe rows give the volume and weight activity of each component stream per
                // period, with the component's tag and description taken from PrStream matched on
                // StreamID.
                builder.Append("SELECT PrBlendRecipe.SolutionID, PrBlendRecipe.CaseID, PrBlendRecipe.NodeID, PrBlendRecipe.PeriodID,");
                builder.Append(" PrBlendRecipe.BlendID, PrBlendRecipe.StreamID, PrBlendRecipe.VolActivity, PrBlendRecipe.WgtActivity,");
                builder.Append(" PrBlendRecipe.VolMarginalValue, PrStream.ReportTag, PrStream.Description FROM PrBlendRecipe, PrStream");
                builder.Append(" WHERE PrBlendRecipe.SolutionID=PrStream.SolutionID AND PrBlendRecipe.NodeID=PrStream.NodeID AND");
                builder.Append(" PrBlendRecipe.CaseID=PrStream.CaseID AND PrBlendRecipe.StreamID=PrStream.StreamID");
                builder.Append(" AND PrBlendRecipe.SolutionID=? AND PrBlendRecipe.CaseID=?");
                // Ordered by the component stream's ReportOrder, not the blend's, so components of
                // one blend appear in stream report order.
                builder.Append(" ORDER BY PrStream.ReportOrder");
            }
            else if (queryName == "PrBlendTarget")
            {
                // A single-table query with no join; its node column is ModelID rather than
                // NodeID, which is why DoNodeFiltering filters this table on ModelID.
                builder.Append("SELECT PrBlendTarget.SolutionID, PrBlendTarget.CaseID, PrBlendTarget.ModelID, PrBlendTarget.BlendID,");
                builder.Append(" PrBlendTarget.StreamID, PrBlendTarget.Value FROM PrBlendTarget");
                builder.Append(" WHERE PrBlendTarget.SolutionID=? AND PrBlendTarget.CaseID=?");
            }
            else if (queryName == "PrBlendQuantity")
            {
                // Column names are unqualified because only one table is read.
                builder.Append("SELECT SolutionID, CaseID, PeriodID, NodeID, BlendID, VolActivity, WgtActivity");
                builder.Append(" FROM PrBlendQuantity");
                builder.Append(" WHERE SolutionID=? AND CaseID=?");
            }
            else if (queryName == "PrBlendQuality")
            {
                // Blend quality values are paired with the quality's tag, description, report
                // order and VWBasisID; the blend's NodeID is matched against PrQuality.ModelID.
                builder.Append("SELECT PrBlendQuality.SolutionID, PrBlendQuality.CaseID, PrBlendQuality.PeriodID,");
                builder.Append(" PrBlendQuality.NodeID, PrBlendQuality.BlendID, PrBlendQuality.QualityID, PrBlendQuality.BlendValue,");
                builder.Append(" PrBlendQuality.Value, PrBlendQuality.InitialValue, PrBlendQuality.MinValue, PrBlendQuality.MaxValue,");
                builder.Append(" PrBlendQuality.MarginalValue, PrBlendQuality.OriginID, PrQuality.ReportTag, PrQuality.Description,");
                builder.Append(" PrQuality.ReportOrder, PrQuality.VWBasisID FROM PrBlendQuality, PrQuality WHERE PrBlendQuality.SolutionID=PrQuality.SolutionID");
                builder.Append(" AND PrBlendQuality.CaseID=PrQuality.CaseID AND PrBlendQuality.NodeID=PrQuality.ModelID AND");
                builder.Append(" PrBlendQuality.QualityID=PrQuality.QualityID AND " );
                builder.Append(" PrBlendQuality.SolutionID=? AND PrBlendQuality.CaseID=?");
                builder.Append(" ORDER BY PrBlendQuality.ReportOrder");
            }
            else if (queryName == "PrBlendQualityRecursedValue")
            {
                // Same column set as PrBlendQuality, except Value and InitialValue come from
                // PrStreamQuality, matched on node, period, quality and the blend as the stream.
                // Blend qualities with no stream quality row for that period drop out of this
                // result.
                builder.Append("SELECT PrBlendQuality.SolutionID, PrBlendQuality.CaseID, PrBlendQuality.PeriodID,");
                builder.Append(" PrBlendQuality.NodeID, PrBlendQuality.BlendID, PrBlendQuality.QualityID, PrBlendQuality.BlendValue,");
                builder.Append(" PrStreamQuality.Value, PrStreamQuality.InitialValue, PrBlendQuality.MinValue, PrBlendQuality.MaxValue,");
                builder.Append(" PrBlendQuality.MarginalValue, PrBlendQuality.OriginID, PrQuality.ReportTag, PrQuality.Description,");
                builder.Append(" PrQuality.ReportOrder, PrQuality.VWBasisID FROM PrBlendQuality, PrQuality, PrStreamQuality");
                builder.Append(" WHERE PrBlendQuality.SolutionID=PrQuality.SolutionID AND PrBlendQuality.SolutionID=PrStreamQuality.SolutionID AND");
                builder.Append(" PrBlendQuality.CaseID=PrQuality.CaseID AND PrBlendQuality.NodeID=PrQuality.ModelID AND");
                builder.Append(" PrBlendQuality.CaseID=PrStreamQuality.CaseID AND PrBlendQuality.NodeID=PrStreamQuality.NodeID AND");
                builder.Append(" PrBlendQuality.PeriodID=PrStreamQuality.PeriodID AND PrBlendQuality.BlendID=PrStreamQuality.StreamID AND");
                builder.Append(" PrBlendQuality.QualityID=PrQuality.QualityID AND PrBlendQuality.QualityID=PrStreamQuality.QualityID AND");
                builder.Append(" PrBlendQuality.SolutionID=? AND PrBlendQuality.CaseID=?");
                builder.Append(" ORDER BY PrBlendQuality.ReportOrder");
            }
            else if (queryName == "PrGroupQuality")
            {
                // Group-level quality results, joined to PrQuality the same way as blend qualities
                // (NodeID to ModelID) and ordered by the quality's ReportOrder.
                builder.Append("SELECT PrGroupQuality.SolutionID, PrGroupQuality.CaseID, PrGroupQuality.NodeID, PrGroupQuality.PeriodID,");
                builder.Append(" PrGroupQuality.GroupID, PrGroupQuality.QualityID, PrGroupQuality.Value, PrGroupQuality.MinValue,");
                builder.Append(" PrGroupQuality.MaxValue, PrGroupQuality.MarginalValue, PrQuality.ReportTag, PrQuality.Description, PrQuality.VWBasisID FROM");
                builder.Append(" PrGroupQuality, PrQuality WHERE PrGroupQuality.SolutionID=PrQuality.SolutionID AND");
                builder.Append(" PrGroupQuality.CaseID=PrQuality.CaseID AND PrGroupQuality.NodeID=PrQuality.ModelID AND");
                builder.Append(" PrGroupQuality.QualityID=PrQuality.QualityID AND");
                builder.Append(" PrGroupQuality.SolutionID=? AND PrGroupQuality.CaseID=?");
                builder.Append(" ORDER BY PrQuality.ReportOrder");
            }
            else if (queryName == "PrSusceptibility")
            {
                // Susceptibility values per blend, quality and utility, labelled from PrUtility by
                // Tag rather than ReportTag, and ordered by the utility's ReportOrder.
                builder.Append("SELECT PrSusceptibility.SolutionID, PrSusceptibility.CaseID, PrSusceptibility.PeriodID,");
                builder.Append(" PrSusceptibility.NodeID, PrSusceptibility.BlendID, PrSusceptibility.QualityID,");
                builder.Append(" PrSusceptibility.UtilityID, PrSusceptibility.Value, PrSusceptibility.InitialValue,");
                builder.Append(" PrUtility.Tag, PrUtility.Description, PrUtility.ReportOrder FROM PrSusceptibility,");
                builder.Append(" PrUtility WHERE PrSusceptibility.SolutionID=PrUtility.SolutionID AND");
                builder.Append(" PrSusceptibility.CaseID=PrUtility.CaseID AND PrSusceptibility.NodeID=PrUtility.ModelID");
                builder.Append(" AND PrSusceptibility.UtilityID=PrUtility.UtilityID");
                builder.Append(" AND PrSusceptibility.SolutionID=? AND PrSusceptibility.CaseID=?");
                builder.Append(" ORDER BY PrUtility.ReportOrder");
            }
            else if (queryName == "BlendGroupMember")
            {
                // Lists each member blend's volume and weight activity under its group's node,
                // period and ID: the PrBlendQuantity row is found through the member columns,
                // while the output keeps the group columns. DoNodeFiltering therefore filters this
                // table on GroupNodeID.
                builder.Append("SELECT PrBlendQuantity.SolutionID, PrBlendQuantity.CaseID, PrGroupMember.GroupNodeID,");
                builder.Append(" PrGroupMember.GroupPeriodID, PrGroupMember.GroupID, PrBlendQuantity.BlendID,");
                builder.Append(" PrBlendQuantity.VolActivity, PrBlendQuantity.WgtActivity FROM PrBlendQuantity, PrGroupMember ");
                builder.Append(" WHERE PrBlendQuantity.SolutionID=PrGroupMember.SolutionID AND PrBlendQuantity.CaseID=PrGroupMember.CaseID");
                builder.Append(" AND PrBlendQuantity.NodeID=PrGroupMember.MemberNodeID AND PrBlendQuantity.PeriodID=PrGroupMember.MemberPeriodID");
                builder.Append(" AND PrBlendQuantity.BlendID=PrGroupMember.MemberID");
                // Solution and case are bound on PrGroupMember here; the join keeps them equal to
                // PrBlendQuantity's values.
                builder.Append(" AND PrGroupMember.SolutionID=? AND PrGroupMember.CaseID=?");
            }
            else if (queryName == "PrRFGDescription")
            {
                // Resolves each RFG blend's type, equation, area, phase and season IDs to
                // descriptions, renamed with AS aliases. Only PrRFGBlend is restricted by solution
                // and case; the five lookup tables are joined on their ID columns alone.
                builder.Append("SELECT PrRFGBlend.SolutionID, PrRFGBlend.CaseID, PrRFGBlend.NodeID, PrRFGBlend.BlendID,");
                builder.Append(" PrRFGBlend.RFGBlendTypeID, PrRFGBlend.RFGAreaID, PrRFGBlend.RFGPhaseID, PrRFGBlend.RFGSeasonID,");
                builder.Append(" PrRFGBlend.RFGEquationID, PrRFGBlendType.Description AS BlendType,");
                builder.Append(" PrRFGEquation.Description AS EquationDescription, PrRFGArea.Description AS AreaDescription,");
                builder.Append(" PrRFGPhase.Description AS PhaseDescription, PrRFGSeason.Description AS Season,");
                builder.Append(" PrRFGBlend.PeriodID");
                builder.Append(" FROM PrRFGBlend, PrRFGBlendType, PrRFGEquation, PrRFGArea, PrRFGPhase, PrRFGSeason");
                builder.Append(" WHERE PrRFGBlend.RFGBlendTypeID = PrRFGBlendType.RFGBlendTypeID AND");
                builder.Append(" PrRFGBlend.RFGEquationID = PrRFGEquation.RFGEquationID AND");
                builder.Append(" PrRFGBlend.RFGAreaID = PrRFGArea.RFGAreaID AND");
                builder.Append(" PrRFGBlend.RFGPhaseID = PrRFGPhase.RFGPhaseID AND");
                builder.Append(" PrRFGBlend.RFGSeasonID = PrRFGSeason.RFGSeasonID AND");
                builder.Append(" PrRFGBlend.SolutionID = ? AND PrRFGBlend.CaseID = ?");
            }
            else if (queryName == "PrBonusInteraction")
            {
                // Single-table query with no ordering clause, so row order is whatever the
                // database returns.
                builder.Append("SELECT PrBonusInteraction.SolutionID, PrBonusInteraction.CaseID, PrBonusInteraction.PeriodID,");
                builder.Append(" PrBonusInteraction.NodeID, PrBonusInteraction.BlendID, PrBonusInteraction.QualityID,");
                builder.Append(" PrBonusInteraction.StreamID, PrBonusInteraction.Activity, PrBonusInteraction.InteractionTypeID");
                builder.Append(" FROM PrBonusInteraction");
                builder.Append(" WHERE PrBonusInteraction.SolutionID=? AND PrBonusInteraction.CaseID=?");
            }
            else if (queryName == "PrInventory")
            {
                // Inventory rows per period with opening, closing, target and bounds, labelled
                // from PrStream and ordered by PrInventory.ReportOrder.
                builder.Append("SELECT PrInventory.SolutionID, PrInventory.CaseID, PrInventory.PeriodID,");
                builder.Append(" PrInventory.NodeID, PrInventory.StreamID, PrInventory.Opening, PrInventory.Closing,");
                builder.Append(" PrInventory.Target, PrInventory.VWBasisID, PrInventory.MinValue, PrInventory.MaxValue,");
                builder.Append(" PrInventory.MarginalValue, PrStream.ReportTag, PrStream.Description FROM");
                builder.Append(" PrInventory, PrStream WHERE PrInventory.SolutionID=PrStream.SolutionID AND");
                builder.Append(" PrInventory.CaseID=PrStream.CaseID AND PrInventory.NodeID=PrStream.NodeID AND");
                builder.Append(" PrInventory.StreamID=PrStream.StreamID");
                builder.Append(" AND PrInventory.SolutionID=? AND PrInventory.CaseID=?");
                builder.Append(" ORDER BY PrInventory.ReportOrder");
            }
            else if (queryName == "PrOpenInventoryQuality")
            {
                // Opening inventory qualities carry two labels, the quality's tag and the stream's
                // tag and description, so three tables are matched on solution, case, node and
                // their IDs.
                builder.Append("SELECT PrOpenInventoryQuality.SolutionID, PrOpenInventoryQuality.CaseID,");
                builder.Append(" PrOpenInventoryQuality.NodeID, PrOpenInventoryQuality.StreamID, PrOpenInventoryQuality.QualityID,");
                builder.Append(" PrQuality.ReportTag, PrStream.ReportTag, PrStream.Description, PrOpenInventoryQuality.Value FROM");
                builder.Append(" PrOpenInventoryQuality, PrStream, PrQuality");
                builder.Append(" WHERE PrOpenInventoryQuality.SolutionID=PrStream.SolutionID AND");
                builder.Append(" PrOpenInventoryQuality.SolutionID=PrQuality.SolutionID AND PrOpenInventoryQuality.CaseID=PrStream.CaseID AND");
                builder.Append(" PrOpenInventoryQuality.CaseID=PrQuality.CaseID AND PrOpenInventoryQuality.NodeID=PrStream.NodeID AND");
                builder.Append(" PrOpenInventoryQuality.NodeID=PrQuality.ModelID AND PrOpenInventoryQuality.StreamID=PrStream.StreamID AND");
                builder.Append(" PrOpenInventoryQuality.QualityID=PrQuality.QualityID AND " );
                builder.Append(" PrOpenInventoryQuality.SolutionID=? AND PrOpenInventoryQuality.CaseID=?");
            }
            else
                return null;

            // Only recognised names reach this point; any other name has already returned null, so
            // callers get null rather than an empty string for an unknown query.
            return builder.ToString();
        }

        /// <summary>
        /// Query a data source with a specified query name.
        /// </summary>
        /// <param name="queryName">The name represent a binding query string</param>
        /// <returns>True if successful; otherwise false.</returns>
        public override bool DoQuery(string queryName)
        {
            // Holds the result of the most recent step; each step overwrites it, and the first
            // failure is returned as is.
            bool isSuccess = false;
            // Serialises this call with filtering, reference setting and table building on the
            // same instance, so the reference list cannot change mid-sequence.
            lock (this)
            {
                // A name already present in hasBeenQueriedList returns true at once, skipping both
                // the referenced sources and the base query.
                if (hasBeenQueriedList.ContainsKey(queryName))
                    return true;

                // The referenced sources are queried in a fixed order: stream quality, utility
                // purchase, group, penalty, and only then this source's own query. The first one
                // that returns false ends the call with false, and the later ones do not run.
                IPimsDataSource streamQualityDataSrc = dataSrcRefList[(int)SpecificationBlendDataSource.StreamQualityDataSrc];
                IPimsDataSource utilityPurchaseSaleDataSrc = dataSrcRefList[
                                                (int)SpecificationBlendDataSource.UtilityPsDataSrc];
                // A null slot means SetDataSourceRef was not called for this index; the call
                // throws, with a message naming the reference, instead of returning false.
                if (streamQualityDataSrc == null)
                    throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
                isSuccess = streamQualityDataSrc.DoQuery("PrStreamQuality");
                if (!isSuccess)
                    return isSuccess;
                if (utilityPurchaseSaleDataSrc == null)
                    throw new Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "UtilityPurchaseSaleDataSrc"));
                isSuccess = utilityPurchaseSaleDataSrc.DoQuery("PrUtilityPurchase");
                if (!isSuccess)
                    return isSuccess;
                // This slot is indexed directly, so SetDataSourceRef must already have filled it.
                isSuccess = dataSrcRefList[(int)SpecificationBlendDataSource.GroupDataSrc].DoQuery("PrGroup");
                if (!isSuccess)
                    return isSuccess;
                isSuccess = dataSrcRefList[(int)SpecificationBlendDataSource.PenaltyDataSrc].DoQuery("PrPenalty");
                if (!isSuccess)
                    return isSuccess;
                // Reached only after all four referenced queries succeed; the base
                // implementation's result becomes the return value.
                isSuccess = base.DoQuery(queryName);
            }
            return isSuccess;
        }

        /// <summary>
        /// Do node filtering from a data set on a specified query name.
        /// </summary>
        /// <param name="queryName">The specified query name.</param>
        /// <param name="nodeID">The index of a node ID used to filter a data set.</param>
        /// <param name="extraFilter">Extra filter, a query string used to filter a data set.</param>
        /// <returns>A filtered data rows.</returns>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            // Locks the instance first and the data set second, the same order as any other path
            // that takes both here, so the two locks are not taken in opposite orders.
            lock (this)
            {
                // The base call runs for its own effects only; its returned rows are discarded,
                // and the rows handed back come from the Select below.
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                lock (dataSet)
                {
                    // The table is looked up by query name before the name is checked, so DoQuery
                    // for that name must already have filled the data set. An unknown name returns
                    // null without using the table. For a known name whose table is absent, the
                    // lookup returns null and the Select call throws NullReferenceException.
                    DataTable table = dataSet.Tables[queryName];
                    string queryStr;
                    // The filter is "NodeID=" followed by the node ID, with " AND " and
                    // extraFilter appended when extraFilter is not null. For example, nodeID 7 and
                    // extraFilter "PeriodID=2" give "NodeID=7 AND PeriodID=2". An empty
                    // extraFilter is not treated as absent and leaves a dangling AND, which Select
                    // rejects as a syntax error.
                    if (queryName == "PrBlend")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        // Select returns an empty array, not null, when no row matches.
                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBlendRecipe")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBlendTarget")
                    {
                        // This table's node column is ModelID, so the node ID is compared against
                        // ModelID.
                        if (extraFilter != null)
                            queryStr = "ModelID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "ModelID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBlendQuantity")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBlendQuality")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBlendQualityRecursedValue")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrSusceptibility")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "BlendGroupMember")
                    {
                        // Filters on the group's node, not the member blend's node, so a group's
                        // members are found even when they sit on other nodes.
                        if (extraFilter != null)
                            queryStr = "GroupNodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "GroupNodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrGroupQuality")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrRFGDescription")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrBonusInteraction")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrInventory")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else if (queryName == "PrOpenInventoryQuality")
                    {
                        if (extraFilter != null)
                            queryStr = "NodeID=" + nodeID + " AND " + extraFilter;
                        else
                            queryStr = "NodeID=" + nodeID;

                        return table.Select(queryStr);
                    }
                    else
                        return null;
                }
            }
        }

        #endregion
        #region Override Public Properties
        /// <summary>
        /// A count of data source references.
        /// </summary>
        public override int DataSourceRefCount
        {
            // Equals the DataSourceRefCount member of SpecificationBlendDataSource, because the
            // array was sized from it.
            get { return dataSrcRefList.Length; }
        }
        #endregion
        #region Override Public Methods
        /// <summary>
        /// Given an index, get the data source reference type.
        /// </summary>
        /// <param name="index">The enumeration value of the data source reference.</param>
        /// <returns>The data set type of a data source.</returns>
        public override Type GetDataSourceRefType(int index)
        {
            // Tells callers which concrete type belongs in each slot passed to SetDataSourceRef.
            // The UnitOfMeasureInfo slot has a type here, but DoQuery does not query it. Any index
            // without a branch, including an out-of-range one, returns null.
            if (index == (int)SpecificationBlendDataSource.StreamQualityDataSrc)
                return typeof(StreamQualityDataSrc);
            else if (index == (int)SpecificationBlendDataSource.UtilityPsDataSrc)
                return typeof(UtilityPurchaseSaleDataSrc);
            else if (index == (int)SpecificationBlendDataSource.GroupDataSrc)
                return typeof(GroupDataSrc);
            else if (index == (int)SpecificationBlendDataSource.PenaltyDataSrc)
                return typeof(PenaltyDataSrc);
            else if (index == (int)SpecificationBlendDataSource.UnitOfMeasureInfo)
                return typeof(UnitOfMeasureInfo);
            else
                return null;
        }

        /// <summary>
        /// Given an index and a data source reference add it to data source reference list.
        /// </summary>
        /// <param name="index">The index of this data source reference in the list</param>
        /// <param name="dataSourceRef">The data source reference which will be added to list (a reference). The type of data source
        /// reference must be the one returned by GetDataSourceRefType()</param>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            // Shares the instance lock with DoQuery, so a reference cannot be swapped while the
            // referenced queries are running.
            lock (this)
            {
                // Only the upper bound is checked; a negative index surfaces as
                // IndexOutOfRangeException from the array store below.
                if (index >= dataSrcRefList.Length)
                    throw new ArgumentException(Strings.IndexIsOutOfBounds);
                // Replaces any earlier reference in the slot; storing null empties it, which makes
                // DoQuery throw for the first two slots.
                dataSrcRefList[index] = dataSourceRef;
            }
        }

        /// <summary>
        /// Get table data list from Pims report instance.
        /// </summary>
        /// <param name="pimsReport">The PIMS report instance.</param>
        /// <param name="sectionName">The section name used to select a specified section.</param>
        /// <returns>A list of table data list.</returns>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
        {
            // Monitor locks are reentrant, so code on this thread can still call DoQuery or
            // DoNodeFiltering on this instance while the builders run under the lock.
            lock (this)
            {
                // Down and across reports use separate section names. The across names carry a
                // -Rate or -PeriodTotal suffix that chooses the AcrossReportType passed on, and
                // every builder receives the report's ModelID as the node to report on.
                if (pimsReport is DownReport || pimsReport is DownTextReport)
                {
                    // BlendTarget exists only for down reports; across reports have no matching
                    // section.
                    if (sectionName == "SpecificationBlend")
                        return GetDownSpecificationBlendTables(pimsReport, pimsReport.ModelID);
                    else if (sectionName == "SpecificationGroup")
                        return GetDownSpecificationGroupTables(pimsReport, pimsReport.ModelID);
                    else if (sectionName == "FormulaBlend")
                        return GetDownFormulaBlendTables(pimsReport, pimsReport.ModelID);
                    else if (sectionName == "BlendTarget")
                        return GetDownBlendTargetTables(pimsReport, pimsReport.ModelID);
                }
                else if (pimsReport is AcrossReport || pimsReport is AcrossTextReport)
                {
                    // SpecificationBlend-Rate passes RShowBlendSpecRateReport, while the other
                    // -Rate sections pass plain Rate.
                    if (sectionName == "SpecificationBlend-Rate")
                        return GetAcrossSpecificationBlendTables(pimsReport, pimsReport.ModelID, AcrossReportType.RShowBlendSpecRateReport);
                    else if (sectionName == "SpecificationBlend-PeriodTotal")
                        return GetAcrossSpecificationBlendTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal);
                    else if (sectionName == "SpecificationGroup-Rate")
                        return GetAcrossSpecificationGroupTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate);
                    else if (sectionName == "SpecificationGroup-PeriodTotal")
                        return GetAcrossSpecificationGroupTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal);
                    else if (sectionName == "FormulaBlend-Rate")
                        return GetAcrossFormulaBlendTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate);
                    else if (sectionName == "FormulaBlend-PeriodTotal")
                        return GetAcrossFormulaBlendTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal);
                }
                else if (pimsReport is BlendMapExcelSheet)
                    return GetBlendMapSheets(pimsReport, pimsReport.ModelID);
                // Reached for any report type or section name with no match, including an unknown
                // section on a recognised report type, so callers must handle null.
                return null;
            }
        }
        #endregion
    }
}
