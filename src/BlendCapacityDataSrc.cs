using System;
using System.Text;
using System.Data;
using System.Data.OleDb;       // for Net Framework version
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using PimsReporting;

namespace PimsReporting
{
	/// <summary>
    /// The data source of tables to store information of blending capacity summaries
	/// </summary>
    internal class BlendCapacityDataSrc : PimsTableReportDataSrc
    {
		// store data needed for this report's filtering.
        protected int[] periodIDs;
        protected double[] periodDays;

        // the information should be send to this data source by derived class.
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[1];
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="solutionInfos">The data base solutions' information
        /// needed to display the report data</param>
        /// <param name="solutionID">The ID of solution this report is for</param>
        /// <param name="caseID">The ID of case in solution this report is for</param>
        public BlendCapacityDataSrc(List<PimsSolutionInfo> solutionInfos,
            int solutionID, int caseID)
            : 
            base(solutionInfos, solutionID, caseID)
        {
            // Period IDs and day counts come from the first solution info, in period-index order.
            // Every output loop relies on this order.
            PimsSolutionInfo solutionInfo = solutionInfos[0];
            int nPeriodNum = solutionInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[nPeriodNum];
            periodDays = new double[nPeriodNum];
            for (int i = 0; i < nPeriodNum; i++)
            {
                periodIDs[i] = solutionInfo.PeriodID(solutionID, caseID, i);
                periodDays[i] = solutionInfo.PeriodDays(solutionID, caseID, i);
            }
        }

        /// <summary>
        /// Get the query string maped to queryName.
        /// </summary>
        /// <param name="queryName">The name of a query</param>
        /// <returns>the query string.</returns>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder sbQueryString = new StringBuilder(1000);
            // Each query takes two positional OleDb parameters, SolutionID then CaseID, in that
            // order.
            if (queryName == "PrBlenderCapacity")
            {
                sbQueryString.Append("SELECT PrBlenderCapacity.SolutionID, PrBlenderCapacity.CaseID,");
                sbQueryString.Append(" PrBlenderCapacity.ModelID, PrBlenderCapacityLimit.PeriodID,");
                sbQueryString.Append(" PrBlenderCapacity.BlenderCapacityID, PrBlenderCapacity.Tag,");
                sbQueryString.Append(" PrBlenderCapacity.Description, PrBlenderCapacity.ReportOrder,");
                sbQueryString.Append(" PrBlenderCapacityLimit.Activity, PrBlenderCapacityLimit.MinValue,");
                sbQueryString.Append(" PrBlenderCapacityLimit.MaxValue, PrBlenderCapacityLimit.MarginalValue,");
                // The columns are read by index later: 3 PeriodID, 4 BlenderCapacityID, 5 Tag, 6
                // Description, 8 Activity, 9 MinValue, 10 MaxValue, 11 MarginalValue, 12
                // UOMTypeID.
                sbQueryString.Append(" PrBlenderCapacityLimit.UOMTypeID FROM PrBlenderCapacity, PrBlenderCapacityLimit");
                sbQueryString.Append(" WHERE PrBlenderCapacity.SolutionID = PrBlenderCapacityLimit.SolutionID AND");
                sbQueryString.Append(" PrBlenderCapacity.CaseID = PrBlenderCapacityLimit.CaseID AND"); 
				sbQueryString.Append(" PrBlenderCapacity.ModelID = PrBlenderCapacityLimit.ModelID AND");
                sbQueryString.Append(" PrBlenderCapacity.BlenderCapacityID = PrBlenderCapacityLimit.BlenderCapacityID AND");
                sbQueryString.Append(" PrBlenderCapacity.SolutionID=? AND PrBlenderCapacity.CaseID=?");
                sbQueryString.Append(" ORDER BY PrBlenderCapacity.ReportOrder");
            }
            else if (queryName == "PrBlenderBlendCapacity")
            {
                sbQueryString.Append("SELECT PrBlenderBlendQuantity.SolutionID, PrBlenderBlendQuantity.CaseID, PrBlenderBlendQuantity.PeriodID,");
                sbQueryString.Append(" PrBlenderBlendQuantity.ModelID, PrBlenderBlendQuantity.BlenderCapacityID, PrBlenderBlendQuantity.BlendID,");
                // The columns are read by index later: 2 PeriodID, 4 BlenderCapacityID, 5 BlendID,
                // 6 Activity, 7 ReportTag, 8 Description.
                sbQueryString.Append(" PrBlenderBlendQuantity.Activity, PrStream.ReportTag, PrStream.Description FROM PrBlenderBlendQuantity, PrStream");
                sbQueryString.Append(" WHERE PrBlenderBlendQuantity.SolutionID = PrStream.SolutionID AND");
                sbQueryString.Append(" PrBlenderBlendQuantity.CaseID = PrStream.CaseID AND");
                sbQueryString.Append(" PrBlenderBlendQuantity.ModelID = PrStream.NodeID AND");
                sbQueryString.Append(" PrBlenderBlendQuantity.BlendID = PrStream.StreamID AND");
                sbQueryString.Append(" PrBlenderBlendQuantity.SolutionID =? AND PrBlenderBlendQuantity.CaseID =?");
                sbQueryString.Append(" ORDER BY PrStream.ReportOrder");
            }
            else if (queryName == "PrPumpCapacityLimit")
            {
                sbQueryString.Append("SELECT PrPumpCapacityLimit.SolutionID, PrPumpCapacityLimit.CaseID, PrPumpCapacityLimit.PeriodID,");
                sbQueryString.Append(" PrPumpCapacityLimit.ModelID, PrPumpCapacityLimit.StreamID, PrStream.ReportTag, PrStream.Description,");
                sbQueryString.Append(" PrPumpCapacityLimit.Activity, PrPumpCapacityLimit.MinValue, PrPumpCapacityLimit.MaxValue,");
                // The columns are read by index later: 2 PeriodID, 4 StreamID, 5 ReportTag, 6
                // Description, 7 Activity, 8 MinValue, 9 MaxValue, 10 MarginalValue.
                sbQueryString.Append(" PrPumpCapacityLimit.MarginalValue FROM PrPumpCapacityLimit, PrStream");
                sbQueryString.Append(" WHERE PrPumpCapacityLimit.SolutionID = PrStream.SolutionID AND");
                sbQueryString.Append(" PrPumpCapacityLimit.CaseID = PrStream.CaseID AND PrPumpCapacityLimit.ModelID = PrStream.NodeID AND");
                sbQueryString.Append(" PrPumpCapacityLimit.StreamID = PrStream.StreamID AND ");
				sbQueryString.Append(" PrPumpCapacityLimit.SolutionID=? AND PrPumpCapacityLimit.CaseID=?");
                sbQueryString.Append(" ORDER BY PrStream.ReportOrder ");
            }
            else
            	return null;
            return sbQueryString.ToString();
        }

		/// <summary>
		/// Send query messages to database
		/// </summary>
		/// <param name="queryName">The name of query</param>
		/// <returns>true: if the database works properly.
		/// false: if the database is not connected.</returns>
		public override bool DoQuery(
			string queryName)
		{
			bool boRet = false;
            lock (this)
            {
                // A query already run is not repeated, and its result is reported as success.
                if (hasBeenQueriedList.ContainsKey(queryName))
                    return true;
                // The unit-of-measure source must be set through SetDataSourceRef before any
                // query, because its PrUOMType query runs first.
                if (dataSrcRefList[0] == null)
                {
                    throw new Exception(PimsReporting.Strings.CallSetDataSourceRefToSetUnitOfMeasureInfoReference);
                }
                // If the unit query fails, the table query is skipped and false is returned.
                boRet = dataSrcRefList[0].DoQuery("PrUOMType");
                if (boRet == false)
                    return boRet;
                boRet = base.DoQuery(queryName);
            }
			return boRet;
		}

        /// <summary>
        /// Do the node filtering for each query.
        /// For each query, the records must have the specified model ID.
        /// </summary>
        /// <param name="queryName">The name of the query</param>
        /// <param name="nodeID">The model ID the records must have</param>
        /// <param name="extraFilter">An additional filter expression, or null</param>
        /// <returns>The filterd records.</returns>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            lock (this)
            {
                // The base call is made for its effect on dataSet. Its return value is replaced by
                // the ModelID selection below.
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                lock (dataSet)
                {
                    DataTable dTable = dataSet.Tables[queryName];
                    string strFilter;
                    if (queryName == "PrBlenderCapacity")
                    {
                        // extraFilter is joined with AND, so it must be a complete
                        // DataTable.Select expression by itself.
                        if (extraFilter != null)
                            strFilter = "ModelID=" + nodeID + " AND " + extraFilter;
                        else
                            strFilter = "ModelID=" + nodeID;
                        return dTable.Select(strFilter);
                    }
                    if (queryName == "PrBlenderBlendCapacity")
                    {
                        if (extraFilter != null)
                            strFilter = "ModelID=" + nodeID + " AND " + extraFilter;
                        else
                            strFilter = "ModelID=" + nodeID;
                        return dTable.Select(strFilter);
                    }
                    if (queryName == "PrPumpCapacityLimit")
                    {
                        if (extraFilter != null)
                            strFilter = "ModelID=" + nodeID + " AND " + extraFilter;
                        else
                            strFilter = "ModelID=" + nodeID;
                        return dTable.Select(strFilter);
                    } 
                    // Unknown query names give null, not an empty array.
                    return null;
                }
            }
        }

        /// <summary>
        /// Get the references of data sources referred by this data source to get needed information.
        /// </summary>
        public IPimsDataSource[] DataSrcRefList
        {
            get
            {
              return (IPimsDataSource[])dataSrcRefList;
            }
        }

        /// <summary>
        /// Get the number of references of data sources referred by this data source to get needed information.
        /// </summary>
        public override int DataSourceRefCount
        {
            get
            {
                return dataSrcRefList.Length;
            }
        }

        /// <summary>
        /// Get the type of data source's reference indexed at index.
        /// </summary>
        /// <param name="index">The index of reference's type to retrieve.</param>
        /// <returns>The Type of data source's reference. </returns>
        public override Type GetDataSourceRefType(int index)
        {
            switch (index)
            {
                case 0:
                    return typeof(UnitOfMeasureInfo);
            }
            return null;
        }

        /// <summary>
        /// Set the references of data sources referred by this data source to get needed information.
        /// </summary>
        /// <param name="index">The index of the reference to be set.</param>
        /// <param name="dataSourceRef">The data source which is referred by this data source to get needed information.</param>
        public override void SetDataSourceRef(
            int index,
            IPimsDataSource dataSourceRef)
        {
            lock (this)
            {
                // Only index 0 exists. A negative index is not caught here and fails on the array
                // access.
                if (index >= dataSrcRefList.Length)
                    throw new ArgumentException(PimsReporting.Strings.IndexIsOutOfBounds);
                dataSrcRefList[index] = dataSourceRef;
            }
        }

        /// <summary>
        /// Get a list of TableData objects which relate to a given
        /// report, a given model, and a given sheet. 
        /// </summary>
        /// <param name="pimsReport">Pims report</param>
        /// <param name="sectionName">Name of the section to be placed</param>
        /// <returns>
        /// A list of TableData objects which are built for a certain report on a certain model,
        /// or null if the report type or section is not handled by this data source.
        /// </returns>
        public override TableDataList GetTableDataList(
            IPimsTableReport pimsReport,
            string sectionName)
        {
            lock (this)
            {
                // Any report type or section name not listed falls through and returns null.
                if ((pimsReport is DownReport) || (pimsReport is DownTextReport))
                {
                    if (sectionName == "BlendingCapacitySummary")
                        return GetDownBlendCapacityTables(pimsReport, pimsReport.ModelID);
                }
                else if ((pimsReport is AcrossReport) || (pimsReport is AcrossTextReport))
                {
                    if (sectionName == "BlendingCapacitySummary-Rate")
                        return GetAcrossBlendCapacityTables(pimsReport, pimsReport.ModelID, AcrossReportType.Rate);
                    else if (sectionName == "BlendingCapacitySummary-PeriodTotal")
                        return GetAcrossBlendCapacityTables(pimsReport, pimsReport.ModelID, AcrossReportType.PeriodTotal);
                }
                else if (pimsReport is SummarySolutionExcelSheet)
                {
                    if (sectionName == "BlendingCapacitySummary")   
                    {
                        // A periodic solution goes to the single table with one column per period.
                        // Otherwise, one table per period is made.
                        if (solutionInfo.IsPeriodic(solutionID))
                            return GetBlendCapacitySheetsAcross(pimsReport, pimsReport.ModelID);
                        else
                            return GetBlendCapacitySheets(pimsReport, pimsReport.ModelID);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Create a list of blend capacity tables applying to the pimsReport
        /// </summary>
        /// <param name="pimsReport">To define the output format and page layout.</param>
        /// <param name="modelID">Any query result whose ModelID doesn't equal to this value 
        /// is not put in</param>
        /// <returns>A TableDataList object holding one table for each period.
        /// If the query result doesn't have any blender record applying to the modelID,
        /// the returned table list is empty.</returns>
        /// <remarks>
        /// <para>No extra information will be added to a TableData objects. </para>
        /// <para>Forms and fonts of texts in TableData objects are defined by the given report.</para>
        /// </remarks>
        protected TableDataList GetBlendCapacitySheets(
            IPimsTableReport pimsReport,
            int modelID)
        {
            lock (this)
            {
				StringLookupOptionType saveOption = resManager.LookupOption;
                // Resource strings are looked up in upper case for the spreadsheet. The previous
                // option is restored on both return paths.
                resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
                #region Variables for creating output nodes
                // the list object to be returned by this function.
                TableDataList dataList = new TableDataList();
                // The following objects are used to create output.
                TableData table;
                TableRow row;
                TableCell cell;
                string strValueString;
                #endregion
                #region Table headings
                string strBlendingCapacitySummary = GetResourceString("Blending Capacity Summary");
                string[] heads = { strBlendingCapacitySummary, "", GetResourceString("Activity"), GetResourceString("Minimum"),
                    GetResourceString("Maximum"), GetResourceString("Marg Val")};
                CellAlignment[] cellAlignment = new CellAlignment[6];
                #endregion

               DataRow[] blenderRows = DoNodeFiltering("PrBlenderCapacity", modelID, null);
               DataRow[] blenderBlendRows = DoNodeFiltering("PrBlenderBlendCapacity", modelID, null);
                DataRow row1;
                int nModelID;
                // blender and blender-blend lookup tables
                // the key is the combination of PeriodID, BlenderCapacityID.
                int nBlendCapacityID;
                #region Build the lookup tables of blender capacities and their blends
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                int nPeriodNumber = this.periodIDs.Length;
                MultiIntHashtable blendCapacityLookup = new MultiIntHashtable(2);
                ArrayList blendCapacityIDList = new ArrayList(20);
                Hashtable blendLookup = new Hashtable(20);
                MultipleIntegerKey mKey;
                ArrayList blendList;

                foreach (DataRow desrow in blenderRows)
                {
                    if (desrow.IsNull(3) || desrow.IsNull(4))
                        continue;
					// Column 3 of the PrBlenderCapacity query is PrBlenderCapacityLimit.PeriodID,
					// so the first key part is the period. This matches the period key used in the
					// output loop.
					nModelID = (int)(desrow[3]);
                    nBlendCapacityID = (int)(desrow[4]);
					mKey = new MultipleIntegerKey(2);
                    mKey.SetValue(0, nModelID);
                    mKey.SetValue(1, nBlendCapacityID);
                    blendCapacityLookup.Add(mKey, desrow);
                    // blendCapacityIDList keeps each blender capacity once, in query order
                    // (ReportOrder), so every period table lists blenders in the same order.
                    if (!blendLookup.ContainsKey(nBlendCapacityID))
                    {
                        blendLookup.Add(nBlendCapacityID, desrow);
                        blendCapacityIDList.Add(nBlendCapacityID);
                    }
                }

                MultiIntHashtable blenderBlendLookup = new MultiIntHashtable(2);
                foreach (DataRow desrow in blenderBlendRows)
                {
                    // Rows without a period, blender, blend or report tag are skipped, so the tag
                    // cast below never meets DBNull.
                    if (desrow.IsNull(2) ||
                        desrow.IsNull(4) ||
                        desrow.IsNull(5) ||
                        desrow.IsNull(7))
                        continue;
                    // Column 2 of the PrBlenderBlendCapacity query is PeriodID, so blends are
                    // grouped by (period, blender capacity). This matches the lookup key built
                    // from nPeriodID.
                    nModelID = (int)(desrow[2]);
                    nBlendCapacityID = (int)(desrow[4]);
                    int nBlendID = (int)(desrow[5]);
                    mKey = new MultipleIntegerKey(2);
                    mKey.SetValue(0, nModelID);
                    mKey.SetValue(1, nBlendCapacityID);
                    if (!blenderBlendLookup.ContainsKey(mKey))
                    {
                        blendList = new ArrayList(20);
                        blenderBlendLookup.Add(mKey, blendList);
                    }
                    else
                        blendList = (ArrayList)blenderBlendLookup[mKey];
                    blendList.Add(desrow);
                }
                #endregion
                #region Output the blend capacity summary.
                // ----------------------------
                // output the Blend Capacity Summary
                if (blenderRows.Length == 0)
                {
                    // The lookup option must be restored before this early return, because it was
                    // changed above.
                    resManager.LookupOption = saveOption;
                    return new TableDataList();
                }

                int nModelVWBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);

                for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
                {
                    // nPeriodID is used only to retrieve the rows having specified PeriodID.
                    int nPeriodID = this.periodIDs[periodIndex];

                    #region Create a TableData object for the period.

                    // The columns are: tag at 2 (width 4), description at 7 (width 21), a third at
                    // 29 (width 10), then four value columns at 40, 52, 64 and 76, each 11 wide.
                    FixPositionColumnSpec[] fixPositionColumnSpecs = new FixPositionColumnSpec[4 + 6];
                    fixPositionColumnSpecs[0] = new FixPositionColumnSpec(2, 4);
                    fixPositionColumnSpecs[1] = new FixPositionColumnSpec(7, 21);
                    fixPositionColumnSpecs[2] = new FixPositionColumnSpec(29, 10);
                    int propertyOffset = 40;
                    for (int columnIndex = 0; columnIndex < 4; columnIndex++)
                    {
                        fixPositionColumnSpecs[3 + columnIndex] =
                            new FixPositionColumnSpec(propertyOffset + columnIndex * 12, 11);
                    }
                    table = pimsReport.CreateTableData(fixPositionColumnSpecs);
                    dataList.AddExistedTable(table);
                    #endregion

                    if (isPeriodic)
                    {
                        // In a periodic solution, the period description is added to the first
                        // heading. The array is reused and overwritten for each period.
                        heads[0] = strBlendingCapacitySummary + " -- " + GetResourceString("Period:") + " " +
                            solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                    }
                    // add heads
                    row = table.AddRow();
                    row.AsHead = true;
                    row.AddHeads(heads, cellAlignment, true);

                    row = table.AddRow();
                    row.AddCell("====================", CellAlignment.AlignLeft);

                    foreach (int nBlendCapID in blendCapacityIDList)
                    {
                        mKey = new MultipleIntegerKey(2);
                        mKey.SetValue(0, nPeriodID);
                        mKey.SetValue(1, nBlendCapID);

                        if (blendCapacityLookup.ContainsKey(mKey))
                        {
                            row1 = (DataRow)blendCapacityLookup[mKey];
                            // output the blends of the blender
                            if (blenderBlendLookup.ContainsKey(mKey))
                            {
                                blendList = (ArrayList)
                                    blenderBlendLookup[mKey];

                                foreach (DataRow row2 in blendList)
                                {
                                    row = table.AddRow();

                                    // Column 7 is known to be non-null because such rows were
                                    // skipped while building the lookup.
                                    strValueString = (string)row2[7];
                                    row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);
                                    if (!row2.IsNull(8))
                                        strValueString = (string)(row2)[8];
                                    else
                                        strValueString = "";
                                    row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

                                    cell = row.AddCell();
                                    cell.Align = CellAlignment.AlignRight;
                                    cell.DecimalPoint = 4;
                                    if (!row2.IsNull(6))
                                        cell.Value = (double)(row2)[6];
                                    row.AddCell();
                                    row.AddCell();
                                    row.AddCell();
                                }
                            }

                            // output the blender capacity:
                            // Tag, Description, Activity, limits and marginal value

                            row = table.AddRow();
                            row.Bold = true;

                            // Tag
                            if (!row1.IsNull(5))
                                strValueString = (string)row1[5];
                            else
                                strValueString = "";
                            row.AddCell(strValueString, CellAlignment.AlignLeft);
                            // Description of the blender capacity
                            if (!row1.IsNull(6))
                                strValueString = (string)row1[6];
                            else
                                strValueString = "";
                            row.AddCell(strValueString, CellAlignment.AlignLeft);

                            // X of current period
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.DecimalPoint = 4;
                            if (!row1.IsNull(8))
                                cell.Value = (double)(row1)[8];

                            // Li of the current period
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.DecimalPoint = 4;
                            if (!row1.IsNull(9))
                                cell.Value = (double)(row1)[9];

                            // Ui of the current period
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.DecimalPoint = 4;
                            if (!row1.IsNull(10))
                                cell.Value = (double)(row1)[10];
                            cell = row.AddCell();
                            cell.Align = CellAlignment.AlignRight;
                            cell.DecimalPoint = 4;
                            // A marginal value of exactly zero is left blank so that only binding
                            // limits show a value.
                            if (!row1.IsNull(11) && ((double)row1[11]) != 0.00)
                            {
                                cell.Value = (double)(row1)[11];
                            }
                        }
                        // add an empty row 
                        row = table.AddRow();
                        row.AddCell("", CellAlignment.AlignLeft);
                    }
                }
                #endregion

                resManager.LookupOption = saveOption;
                return dataList;
            }
        }

		/// <summary>
		/// Create a blend capacity table applying to the pimsReport in which
		/// every period's activity is put in its own column.
		/// </summary>
		/// <param name="pimsReport">To define the output format and page layout.</param>
		/// <param name="modelID">Any query result whose ModelID doesn't equal to this value 
		/// is not put in</param>
		/// <returns>A TableDataList object holding one table for all periods.
		/// If the query result doesn't have any blender record applying to the modelID,
		/// the returned table list is empty.</returns>
		protected TableDataList GetBlendCapacitySheetsAcross(
			IPimsTableReport pimsReport,
			int modelID)
		{
			lock(this)
			{
				StringLookupOptionType saveOption = resManager.LookupOption;
				// The lookup option is switched for this sheet and restored before each return.
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;
				#region Variables for creating output nodes
				// the list object to be returned by this function.
				TableDataList dataList = new TableDataList();
				// The following objects are used to create output.
				TableData table;
				TableRow row;
				TableCell cell;
				string strValueString;
				#endregion
				string strBlendingCapacitySummary = GetResourceString("Blending Capacity Summary");
				DataRow[] blenderRows = DoNodeFiltering("PrBlenderCapacity", modelID, null);
				DataRow[] blenderBlendRows = DoNodeFiltering("PrBlenderBlendCapacity", modelID, null);

				DataRow row1;
				int nModelID;
				// blender and blender-blend lookup tables
				// the key is the combination of PeriodID, BlenderCapacityID.
				int nBlendCapacityID;
				#region Build the lookup tables of blender capacities and their blends
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				int nPeriodNumber = this.periodIDs.Length;
				MultiIntHashtable blendCapacityLookup = new MultiIntHashtable(2);
				ArrayList blendCapacityIDList = new ArrayList(20);
				Hashtable blendLookup = new Hashtable(20);
				MultipleIntegerKey mKey;
				ArrayList blendList;

				foreach (DataRow desrow in blenderRows)
				{
					if (desrow.IsNull(3) || desrow.IsNull(4))
						continue;
					nModelID = (int)(desrow[3]);
					nBlendCapacityID = (int)(desrow[4]);
					mKey = new MultipleIntegerKey(2);
					mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
					blendCapacityLookup.Add(mKey, desrow);
					if (!blendLookup.ContainsKey(nBlendCapacityID))
					{
						blendLookup.Add(nBlendCapacityID, desrow);
						blendCapacityIDList.Add(nBlendCapacityID);
					}
				}

				MultiIntHashtable blenderBlendLookup = new MultiIntHashtable(2);
				foreach (DataRow desrow in blenderBlendRows)
				{
					if (desrow.IsNull(2) ||
						desrow.IsNull(4) || 
						desrow.IsNull(5) ||
						desrow.IsNull(7))
						continue;
					nModelID = (int)(desrow[2]);
					nBlendCapacityID = (int)(desrow[4]);
					int nBlendID = (int)(desrow[5]);
					mKey = new MultipleIntegerKey(2);
					mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
					if (!blenderBlendLookup.ContainsKey(mKey))
					{
						blendList = new ArrayList(20);
						blenderBlendLookup.Add(mKey, blendList);
					}
					else
						blendList = (ArrayList)blenderBlendLookup[mKey];
					blendList.Add(desrow);
				}
				#endregion
				#region Output the blend capacity summary.
				// ----------------------------
				// output the Blend Capacity Summary
				if (blenderRows.Length == 0)
				{
					resManager.LookupOption = saveOption;
					return new TableDataList();
				}

				int nModelVWBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);

				#region Create a TableData object for all periods
				FixPositionColumnSpec[] fixPositionColumnSpecs = new FixPositionColumnSpec[4 + 6];
				fixPositionColumnSpecs[0] = new FixPositionColumnSpec(2, 4);
				fixPositionColumnSpecs[1] = new FixPositionColumnSpec(7, 21);
				fixPositionColumnSpecs[2] = new FixPositionColumnSpec(29, 10);
				int propertyOffset = 40;
				for (int columnIndex = 0; columnIndex < 4; columnIndex++)
				{
					fixPositionColumnSpecs[3 + columnIndex] =
						new FixPositionColumnSpec(propertyOffset + columnIndex * 12, 11);
				}
				table = pimsReport.CreateTableData(fixPositionColumnSpecs);
				dataList.AddExistedTable(table);

				row = table.AddRow();
				row.AddCell(strBlendingCapacitySummary, CellAlignment.AlignLeft);
				row = table.AddRow();
				row.AddCell("====================", CellAlignment.AlignLeft);
				#endregion

				// The first period adds the rows; the later periods append their values
				// to the rows added by the first period.
				int rowIndex;
				for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
				{
					int nPeriodID = this.periodIDs[periodIndex];
					// the rows of the blenders start after the title and the separator line.
					rowIndex = 2;
					foreach (int nBlendCapID in blendCapacityIDList)
					{
						mKey = new MultipleIntegerKey(2);
						mKey.SetValue(0, nPeriodID);
						mKey.SetValue(1, nBlendCapID);

						if (blendCapacityLookup.ContainsKey(mKey))
						{
							row1 = (DataRow)blendCapacityLookup[mKey];
							// output the blends of the blender
							if (blenderBlendLookup.ContainsKey(mKey))
							{
								blendList = (ArrayList)blenderBlendLookup[mKey];
								foreach (DataRow row2 in blendList)
								{
									// Period 0 creates every row. Later periods look up the same
									// rows by index and add one value cell each. This only lines
									// up if each period has the same blenders and blends as period
									// 0.
									if (periodIndex == 0)
										row = table.AddRow();
									else
										row = table[rowIndex];
									// rowIndex must advance exactly as rows were added in period
									// 0, including the blank spacer row below. Otherwise later
									// values land on the wrong row.
									rowIndex++;
									if (periodIndex == 0)
									{
										// Tag of the blend
										strValueString = (string)row2[7];
										row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);
										// Description of the blend
										if (!row2.IsNull(8))
											strValueString = (string)(row2)[8];
										else
											strValueString = "";
										row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);
									}
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									cell.DecimalPoint = 4;
									if (!row2.IsNull(6))
										cell.Value = (double)(row2)[6];
								}
							}

							// output the blender capacity
							if (periodIndex == 0)
								row = table.AddRow();
							else
								row = table[rowIndex];
							row.Bold = true;
							rowIndex++;
							if (periodIndex == 0)
							{
								// Tag
								if (!row1.IsNull(5))
									strValueString = (string)row1[5];
								else
									strValueString = "";
								row.AddCell(strValueString, CellAlignment.AlignLeft);
								// Description of the blender capacity
								if (!row1.IsNull(6))
									strValueString = (string)row1[6];
								else
									strValueString = "";
								row.AddCell(strValueString, CellAlignment.AlignLeft);
							}
							// activity of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							cell.DecimalPoint = 4;
							if (!row1.IsNull(8))
								cell.Value = (double)(row1)[8];
						}
						// add an empty row 
						if (periodIndex == 0)
						{
							row = table.AddRow();
							row.AddCell("", CellAlignment.AlignLeft);
						}
						// The spacer row is counted in every period, even when it is added only in
						// period 0.
						rowIndex++;
					}
				}
				#endregion

				resManager.LookupOption = saveOption;
				return dataList;
			}
		}

		/// <summary>
		/// Create a list of blend capacity tables applying to the pimsReport
		/// </summary>
		/// <param name="pimsReport">To define the output format and page layout.</param>
		/// <param name="modelID">Any query result whose ModelID doesn't equal to this value 
		/// is not put in</param>
		/// <returns>A TableDataList object containing the information of the
		/// blend capacity summary. If the query result doesn't have any record
		/// applying to the modelID, nothing is put in the returned table list.</returns>
		/// <remarks>
		/// <para>No extra information will be added to a TableData objects. </para>
		/// <para>Forms and fonts of texts in TableData objects are defined by the given report.</para>
		/// </remarks>
        protected TableDataList GetDownBlendCapacityTables(
            IPimsTableReport pimsReport,
            int modelID)
        {
            lock (this)
            {
                #region Variables for creating output nodes
                NumberFormatInfo numberFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormatInfo.NumberDecimalDigits = 0;
                NumberFormatInfo numberFormatInfo2 = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormatInfo2.NumberDecimalDigits = 3;
                // the list object to be returned by this function.
                TableDataList dataList = new TableDataList();
                // The following objects are used to create output.
                TableData table;
                TableRow row;
                TableCell cell;
                TocItem anchor;
                int nPage;
                string strValueString;
                #endregion
                #region Table headings
				string strUOM = "";
                string strBlendingCapacitySummary = GetResourceString("Blending Capacity Summary");
                string sheetName = "Blending_Capacity_Summary";
                string[] heads = { GetResourceString("Blender Capacity"), GetResourceString("Blender Capacity"), GetResourceString("Units"), GetResourceString("Activity"),
                         GetResourceString("Minimum"), GetResourceString("Maximum"), GetResourceString("Marg Val")};
                CellAlignment[] cellAlignment = new CellAlignment[7];
				cellAlignment[0] = CellAlignment.AlignLeft;
				cellAlignment[1] = CellAlignment.AlignLeft;
				cellAlignment[2] = CellAlignment.AlignLeft;
				cellAlignment[3] = CellAlignment.AlignRight;
				cellAlignment[4] = CellAlignment.AlignRight;
				cellAlignment[5] = CellAlignment.AlignRight;
				cellAlignment[6] = CellAlignment.AlignRight;
                string[] pumpHeads = { GetResourceString("Component Pumping"), GetResourceString("Component Pumping"), GetResourceString("Units"), GetResourceString("Activity"), GetResourceString("Minimum"),
                    GetResourceString("Maximum"), GetResourceString("Marg Val")};
                #endregion
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[0];
                DataRow[] blenderRows = DoNodeFiltering("PrBlenderCapacity", modelID, null);
                DataRow[] blenderBlendRows = DoNodeFiltering("PrBlenderBlendCapacity", modelID, null);
                DataRow[] pumpQuantityRows = DoNodeFiltering("PrPumpCapacityLimit", modelID, null);
                DataRow row1;
                int nModelID;
                // blender and blender-blend lookup tables
                // the key is the combination of PeriodID, BlenderCapacityID.
                int nBlendCapacityID;
                #region Build the lookup tables of blender capacities, blends and pumped components
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                int nPeriodNumber = this.periodIDs.Length;
                MultiIntHashtable blendCapacityLookup = new MultiIntHashtable(2);
                ArrayList blendCapacityIDList = new ArrayList(20);
                Hashtable blendLookup = new Hashtable(20);
                MultipleIntegerKey mKey;
                ArrayList blendList;
                ArrayList compList;

                foreach (DataRow desrow in blenderRows)
                {
                    if (desrow.IsNull(3) || desrow.IsNull(4))
                        continue;
					nModelID = (int)(desrow[3]);
                    nBlendCapacityID = (int)(desrow[4]);
					mKey = new MultipleIntegerKey(2);
                    mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
                    blendCapacityLookup.Add(mKey, desrow);
					if (!blendLookup.ContainsKey(nBlendCapacityID))
					{
						blendLookup.Add(nBlendCapacityID, desrow);
						blendCapacityIDList.Add(nBlendCapacityID);
					}
                }

                MultiIntHashtable blenderBlendLookup = new MultiIntHashtable(2);
                foreach (DataRow desrow in blenderBlendRows)
                {
                    if (desrow.IsNull(2) ||
                        desrow.IsNull(4) ||
                        desrow.IsNull(5) ||
                        desrow.IsNull(7))
                        continue;
					nModelID = (int)(desrow[2]);
                    nBlendCapacityID = (int)(desrow[4]);
                    int nBlendID = (int)(desrow[5]);
					mKey = new MultipleIntegerKey(2);
					mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
                    if (!blenderBlendLookup.ContainsKey(mKey))
                    {
                        blendList = new ArrayList(20);
                        blenderBlendLookup.Add(mKey, blendList);
                    }
                    else
                        blendList = (ArrayList)blenderBlendLookup[mKey];
                    blendList.Add(desrow);
				}

				// pumped components of every period, the key is the PeriodID.
				Hashtable compLookup = new Hashtable(10);
				foreach (DataRow desrow in pumpQuantityRows)
				{
					if (desrow.IsNull(2) ||
						desrow.IsNull(5) ||
						desrow.IsNull(4))
						continue;
					// Column 2 of the PrPumpCapacityLimit query is PeriodID, so compLookup groups
					// pumped streams per period.
					nModelID = (int)(desrow[2]);
					if (!compLookup.ContainsKey(nModelID))
					{
						compList = new ArrayList(50);
						compLookup.Add(nModelID, compList);
					}
					else
						compList = (ArrayList)compLookup[nModelID];
					compList.Add(desrow);
				}
                #endregion
                #region Output the blend capacity summary.
                // ----------------------------
                // output the Blend Capacity Summary
                if (blenderRows.Length == 0 && pumpQuantityRows.Length == 0)
                {
                    return new TableDataList();
                }

				int nModelVWBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
				// print title for the first table only.
				bool isFirstBlendCapacityTable = true;

				for(int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
				{
					// nPeriodID is used only to retrieve the rows having specified PeriodID.
					int nPeriodID = this.periodIDs[periodIndex];

					#region Create a TableData object for the period.

					FixPositionColumnSpec[] fixPositionColumnSpecs = new FixPositionColumnSpec[4 + 6];
					fixPositionColumnSpecs[0] = new FixPositionColumnSpec(2, 4);
					fixPositionColumnSpecs[1] = new FixPositionColumnSpec(7, 21);
					// The same fixed layout as the sheet output is used: three text columns, then
					// value columns 12 apart starting at 40.
					fixPositionColumnSpecs[2] = new FixPositionColumnSpec(29, 10);
					int propertyOffset = 40;
					int columnIndex;
                    for (columnIndex = 0; columnIndex < 4; columnIndex++)
                    {
                        fixPositionColumnSpecs[3 + columnIndex] =
                            new FixPositionColumnSpec(propertyOffset + columnIndex * 12, 11);
                    }
					table = pimsReport.CreateTableData(fixPositionColumnSpecs);
					dataList.AddExistedTable(table);
					#endregion

                    if (isPeriodic)
                    {
                        strValueString = strBlendingCapacitySummary + " -- " + GetResourceString("Period:") + " " +
                            solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                    }
                    else
                        strValueString = strBlendingCapacitySummary;
					
					table.Title = strValueString;

					// We use this boolean var because we only want to add one target for
					// multiple period blenders.
					if(isFirstBlendCapacityTable)
					{
						anchor = new TocItem();
						anchor.TextName = strBlendingCapacitySummary;
						anchor.AnchorName = sheetName;
						// The anchor records the page current when the table is built, before any
						// rows are added.
						nPage = ((IPagingReport)pimsReport).GetCurrentPage();
						anchor.PageNumber = nPage;
						table.Anchor = anchor;
						isFirstBlendCapacityTable = false;
					}		
					// add heads
					row = table.AddRow();
					row.AsHead = true;
					row.AddHeads(heads, cellAlignment, true);

					foreach (int nBlendCapID in blendCapacityIDList)
					{
						mKey = new MultipleIntegerKey(2);
						mKey.SetValue(0, nPeriodID);
						mKey.SetValue(1, nBlendCapID);
						if (blendCapacityLookup.ContainsKey(mKey))
						{
							row1 = (DataRow)blendCapacityLookup[mKey];
							if (!row1.IsNull(12))
							{
								// UOMTypeID is read as a boxed short. Unboxing straight to int
								// would throw, so it is unboxed as short first.
								strUOM = uomInfo.GetUOM(modelID, (int)(short)row1[12]);
								if (isPeriodic && !string.IsNullOrEmpty(strUOM))
									strUOM = strUOM + "/" + Strings.UnitDay;
							}
							else
								strUOM = "";

							// output the blends of the blender
							if (blenderBlendLookup.ContainsKey(mKey))
							{
								blendList = (ArrayList) blenderBlendLookup[mKey];

								foreach (DataRow row2 in blendList)
								{
									row = table.AddRow();
									// print the blend tag
									strValueString = (string)row2[7];
									row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

									//print the blend description. This one is optional to the user.
									if (!row2.IsNull(8))
										strValueString = (string)(row2)[8];
									else
										strValueString = "";
									row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

									// print the blend unit
									row.AddCell(strUOM, CellAlignment.AlignLeft, 1, true);   
									
									//print the blend value
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									if (!row2.IsNull(6))
										cell.Text = (((double)(row2)[6]) * 1000.0).ToString("N", numberFormatInfo);

									row.AddCell();
									row.AddCell();
									row.AddCell();
								}
							}

							// output the blender capacity:
							// Tag, Description, Units, activity, limits and marginal value

							row = table.AddRow();
							row.Bold = true;
							// print the tag of the blender
							if (!row1.IsNull(5))
								strValueString = (string) row1[5];
							else
								strValueString = "";
							row.AddCell(strValueString, CellAlignment.AlignLeft);

							// print the blender description. This one is optional
							if (!row1.IsNull(6))
								strValueString = (string)row1[6];
							else
								strValueString = "";
							row.AddCell(strValueString, CellAlignment.AlignLeft);
							
							//print the blender unit. This is the same unit as the blends.
							row.AddCell(strUOM, CellAlignment.AlignLeft, 1, true);
							
							// X of current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!row1.IsNull(8))
								cell.Text = (((double)(row1)[8]) * 1000.0).ToString("N", numberFormatInfo);
							
							// Li of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!row1.IsNull(9))
								cell.Text = (((double)(row1)[9]) * 1000.0).ToString("N", numberFormatInfo);

							// Ui of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							//print upper limit
							if (!row1.IsNull(10))
								cell.Text = (((double) (row1)[10]) * 1000.0).ToString("N", numberFormatInfo);
					
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!row1.IsNull(11) && ((double) row1[11]) != 0.00)
								cell.Text = ((double) (row1)[11]).ToString("F", numberFormatInfo2);
						}

						// add an empty row 
						row = table.AddRow();
						// The blank row spans all heading columns so it separates the blenders
						// across the full width.
						row.AddCell("", CellAlignment.AlignLeft, heads.Length);
					}


                    #region Output the component pumping limits
                    //output headers
                    row = table.AddRow();
					row.AsHead = true;
					row.AddHeads(pumpHeads, cellAlignment, true);
					
					// Get the list for the current period
					if (compLookup.ContainsKey(nPeriodID))
					{
						ArrayList propertyList = (ArrayList)compLookup[nPeriodID];
						foreach(DataRow proprow in propertyList)
						{
							// StreamID (column 4) selects the units. Columns 5 and 6 are the
							// stream's report tag and description.
							int nStreamID = (int)(proprow[4]);
							row = table.AddRow();
							strValueString = (string)proprow[5];
							row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

							if(!proprow.IsNull(6))
								strValueString = (string)proprow[6];
							else
								strValueString = "";
							row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

							strValueString = uomInfo.GetUOM(modelID, nStreamID, nModelVWBasisID);
							if (isPeriodic && !string.IsNullOrEmpty(strValueString))
								strValueString = strValueString + "/" + Strings.UnitDay;
							row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

							// activity of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!proprow.IsNull(7))
								cell.Text = (((double) (proprow)[7]) * 1000.0).ToString("N", numberFormatInfo);

							// lower limit of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!proprow.IsNull(8))
								cell.Text = (((double) (proprow)[8]) * 1000.0).ToString("N", numberFormatInfo);
							
							// upper limit of the current period
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!proprow.IsNull(9))
								cell.Text = (((double) (proprow)[9]) * 1000.0).ToString("N", numberFormatInfo);

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (!proprow.IsNull(10) && ((double) proprow[10]) != 0.0000)
							{
								cell.Text = ((double) (proprow)[10]).ToString("F", numberFormatInfo2);
							}
						}
					}
                    #endregion
                }

                #endregion

                return dataList;
            }
        }

		/// <summary>
		/// Create a list of blend capacity tables applying to the pimsReport
		/// </summary>
		/// <param name="pimsReport">To define the output format and page layout.</param>
		/// <param name="modelID">Any query result whose ModelID doesn't equal to this value 
		/// is not put in</param>
		/// <param name="acrossReportType">Whether rates or period totals are shown.</param>
		/// <returns>A TableDataList object holding one table in which every period has its own column,
		/// followed by an average or total column. If there is neither a blender capacity nor a
		/// pumped component, the returned table list is empty.</returns>
		/// <remarks>
		/// <para>No extra information will be added to a TableData objects. </para>
		/// <para>Forms and fonts of texts in TableData objects are defined by the given report.</para>
		/// </remarks>
        protected TableDataList GetAcrossBlendCapacityTables(
            IPimsTableReport pimsReport,
            int modelID,
            AcrossReportType acrossReportType)
        {
            lock (this)
            {
                #region Variables for creating output nodes

                NumberFormatInfo numberFormatInfo = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                numberFormatInfo.NumberDecimalDigits = 0;
                UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)dataSrcRefList[0];
                DataRow[] blenderRows = DoNodeFiltering("PrBlenderCapacity", modelID, null);
                DataRow[] blenderBlendRows = DoNodeFiltering("PrBlenderBlendCapacity", modelID, null);
                DataRow[] pumpQuantityRows = DoNodeFiltering("PrPumpCapacityLimit", modelID, null);

                DataRow row1;
                DataRow row2;
                DataRow row3;
                int nModelID;
                // the number of periods
                int nPeriodNumber = this.periodIDs.Length;
                bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                ArrayList blendList;
                #endregion

                #region Get blend capacity limit lookup tables
                MultiIntHashtable blendCapacityLookup = new MultiIntHashtable(2);
                Hashtable blendLookup = new Hashtable(20);
                ArrayList blendCapacityIDList = new ArrayList(20);
                foreach (DataRow desrow in blenderRows)
                {
                    if (desrow.IsNull(3) || desrow.IsNull(4))
                        continue;
                    nModelID = (int)(desrow[3]);
					int nBlendCapacityID = (int)(desrow[4]);
					MultipleIntegerKey mKey = new MultipleIntegerKey(2);
					mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
					blendCapacityLookup.Add(mKey, desrow);
					if (!blendLookup.ContainsKey(nBlendCapacityID))
					{
						blendLookup.Add(nBlendCapacityID, desrow);
						blendCapacityIDList.Add(nBlendCapacityID);
					}
                }
                // blends of every blender capacity, keyed by PeriodID, BlenderCapacityID and BlendID
				MultiIntHashtable blenderBlendLookup = new MultiIntHashtable(3);
				Hashtable bendToBlendCapLookup = new Hashtable(20);
				MultiIntHashtable BlendBlendCapLookup = new MultiIntHashtable(2);
				foreach (DataRow desrow in blenderBlendRows)
				{
					if (desrow.IsNull(2) ||
						desrow.IsNull(4) || 
						desrow.IsNull(5) ||
						desrow.IsNull(7))
						continue;
					nModelID = (int)(desrow[2]);
					int nBlendCapacityID = (int)(desrow[4]);
					int nBlendID = (int)(desrow[5]);
					MultipleIntegerKey mKey = new MultipleIntegerKey(3);
					mKey.SetValue(0, nModelID);
					mKey.SetValue(1, nBlendCapacityID);
					mKey.SetValue(2, nBlendID);
					blenderBlendLookup.Add(mKey, desrow);
					// The (blender capacity, blend) pair, taken without the period, decides which
					// blends get a row. The first row seen for each pair supplies the tag and
					// description for all periods.
					MultipleIntegerKey blendCapKey = new MultipleIntegerKey(2);
					blendCapKey.SetValue(0, nBlendCapacityID);
					blendCapKey.SetValue(1, nBlendID);
					if (!BlendBlendCapLookup.ContainsKey(blendCapKey))
					{
						BlendBlendCapLookup.Add(blendCapKey, blendCapKey);
						if (!bendToBlendCapLookup.ContainsKey(nBlendCapacityID))
						{
							// Each blender capacity gets a list of its distinct blends, in query
							// order (stream ReportOrder).
							blendList = new ArrayList(50);
							bendToBlendCapLookup.Add(nBlendCapacityID, blendList);
						}
						else
							blendList = (ArrayList)bendToBlendCapLookup[nBlendCapacityID];
						blendList.Add(desrow);
					}
				}

				Hashtable pumpBlendCapLookup = new Hashtable(50);
				MultiIntHashtable pumpBlendQuantityLokup = new MultiIntHashtable(2);
				ArrayList pumpBlendCapList = new ArrayList(50);
				foreach (DataRow desrow in pumpQuantityRows)
				{
					if (desrow.IsNull(2) ||
						desrow.IsNull(5) ||
						desrow.IsNull(4))
						continue;
					nModelID = (int)(desrow[2]);
					// Column 4 of the pump query is StreamID, so this key is (period, stream).
					// pumpBlendCapList keeps the first row seen for each stream and fixes the row
					// order of the pumping section.
					int nBlendCapacityID = (int)(desrow[4]);
					MultipleIntegerKey bcKey = new MultipleIntegerKey(2);
					bcKey.SetValue(0, nModelID);
					bcKey.SetValue(1, nBlendCapacityID);
					// A second row with the same period and stream goes to MultiIntHashtable.Add
					// again; the shown code gives no handling for that case.
					pumpBlendQuantityLokup.Add(bcKey, desrow);
					if (!pumpBlendCapLookup.ContainsKey(nBlendCapacityID))
					{
						pumpBlendCapLookup.Add(nBlendCapacityID, nBlendCapacityID);
						pumpBlendCapList.Add(desrow);
					}
				}
                #endregion

                #region Create a TableDataList to retrieve query results

                #region the objects for creating output nodes

                // the list object to be returned by this function.
                TableDataList dataList = new TableDataList();
                // The following objects are used to create output.
                TableData table;
                TableRow row;
                TableCell cell;
                TocItem anchor;
                string strValueString;
                #endregion

                string strUOM = "";
                string strBlendingCapacitySummary = GetResourceString("Blending Capacity Summary");
                string sheetName = "Blending_Capacity_Summary";
                string strTime = this.solutionInfo.GetTextSetting(solutionID, caseID, modelID, "TIME");

                int nModelVWBasisID = solutionInfo.GetVWBasisID(solutionID, modelID);
				// Create a TableData object for display 
				{
					// The layout has three label columns, one column per period, and a final
					// average or total column. With 3 periods, the value columns start at 39, 51
					// and 63 and the last one at 75, each 11 wide.
					FixPositionColumnSpec[] fixPositionColumnSpecs = new FixPositionColumnSpec[4 + nPeriodNumber];
					fixPositionColumnSpecs[0] = new FixPositionColumnSpec(1, 4);
					fixPositionColumnSpecs[1] = new FixPositionColumnSpec(6, 21);
					fixPositionColumnSpecs[2] = new FixPositionColumnSpec(28, 10);
					int propertyOffset = 39;
					for (int columnIndex = 0; columnIndex < nPeriodNumber; columnIndex++)
					{
						fixPositionColumnSpecs[3 + columnIndex] =
							new FixPositionColumnSpec(propertyOffset + columnIndex * 12, 11);
					}
					fixPositionColumnSpecs[3 + nPeriodNumber] =
						new FixPositionColumnSpec(propertyOffset + nPeriodNumber * 12, 11);

					table = pimsReport.CreateTableData(fixPositionColumnSpecs);
					dataList.AddExistedTable(table);

					// ----------------------------
					// output the Blend Capacity Summary
					if (blendCapacityIDList.Count == 0 && pumpBlendCapList.Count == 0)
					{
						return new TableDataList();
					}

					// get the anchor for this source
					anchor = new TocItem();
					if (acrossReportType == AcrossReportType.Rate)
					{
						table.Title = strBlendingCapacitySummary + " -- " + GetResourceString("Units") + "/" + strTime;
						anchor.AnchorName = sheetName + "_Rate";
					}
					else
					{
						table.Title = strBlendingCapacitySummary + " -- " + GetResourceString("Period Totals");
						anchor.AnchorName = sheetName+ "_PeriodTotal";
					}
					anchor.TextName = table.Title;

					int nPage = ((IPagingReport)pimsReport).GetCurrentPage();
					anchor.PageNumber = nPage;
					table.Anchor = anchor;
					// Create Table Headers
					row = table.AddRow();
					row.AsHead = true;
					row.AddCell(GetResourceString("Blender Capacity"), CellAlignment.AlignLeft, 2);
					row.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);

                    double totalDays = 0;
                    for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
                    {
                        totalDays += this.periodDays[periodIndex];
                        strValueString = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
                        cell = row.AddCell(strValueString, CellAlignment.AlignRight);
                        if (acrossReportType == AcrossReportType.PeriodTotal)
                        {
                            // The day count is truncated to an integer for the second heading
                            // line, while the total heading below prints totalDays unrounded.
                            cell.SecondRowText = ((int)(this.periodDays[periodIndex])).ToString() + " " + strTime;
                        }
                    }
                    if (acrossReportType == AcrossReportType.Rate)
                    {
                        cell = row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
                    }
                    else
                    {
                        cell = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
                        cell.SecondRowText = totalDays.ToString() + " " + strTime;
                    }


					foreach(int nBlendCapID in blendCapacityIDList)
					{
						// blendLookup holds the first row seen for each blender capacity, which
						// may belong to any period. The units shown here come from that row.
						row1 = (DataRow)blendLookup[nBlendCapID];
						if (!row1.IsNull(12))
						{
							strUOM = uomInfo.GetUOM(modelID, (int)(short)row1[12]);
							if (acrossReportType == AcrossReportType.Rate)
							{
								if (isPeriodic && !string.IsNullOrEmpty(strUOM))
									strUOM += "/" + Strings.UnitDay;
							}
						}
						else
							strUOM = "";

						// output the blends of the blender
						if (bendToBlendCapLookup.ContainsKey(nBlendCapID))
						{
							blendList = (ArrayList)bendToBlendCapLookup[nBlendCapID];
							int nBlendID;
							foreach (DataRow blendRow in blendList)
							{
								nBlendID = (int)blendRow[5];
								row = table.AddRow();

								// Tag of Blend fraction
								strValueString = (string)blendRow[7];
								row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

								// Description of the blend fraction.
								if (!blendRow.IsNull(8))
									strValueString = (string)(blendRow)[8];
								else
									strValueString = "";
								row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

								// Uint of the blend fraction.
								row.AddCell(strUOM, CellAlignment.AlignLeft, 1, true);
								double totalCapacity = 0.0;
								bool isMissed = false;
								for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
								{
									int nPeriodID = periodIDs[periodIndex];
									cell = row.AddCell();
									cell.Align = CellAlignment.AlignRight;
									MultipleIntegerKey mKey = new MultipleIntegerKey(3);
									mKey.SetValue(0, nPeriodID);
									mKey.SetValue(1, nBlendCapID);
									mKey.SetValue(2, nBlendID);
									if (blenderBlendLookup.ContainsKey(mKey))
									{
										row3 = (DataRow)blenderBlendLookup[mKey];
										if (!row3.IsNull(6))
										{
											double quantity = (double)row3[6];
											// The running total sums rate times period days, so
											// the average column is weighted by period length. Two
											// periods of 30 and 31 days at rates 2 and 3 give 60 +
											// 93 = 153; 153 / 61 days = 2.508, shown as 2,508.
											totalCapacity += quantity * periodDays[periodIndex];
											if (acrossReportType == AcrossReportType.Rate)
												cell.Text = ((double)(quantity) * 1000.0).ToString("N",
													numberFormatInfo);
											else
												cell.Text = ((double)(quantity * periodDays[periodIndex]) * 1000.0).ToString("N",
													numberFormatInfo);									
										}
										else
											isMissed = true;
									}
									else
										isMissed = true;
								}
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// If any period lacks a row or an activity, the average or total
								// cell is left blank rather than showing a partial sum.
								if (!isMissed)
								{
									if (acrossReportType == AcrossReportType.Rate)
										cell.Text = ((double)(totalCapacity / totalDays) * 1000.0).ToString("N", numberFormatInfo);
									else if (acrossReportType == AcrossReportType.PeriodTotal)
										cell.Text = ((double)(totalCapacity) * 1000.0).ToString("N", numberFormatInfo);
								}
							}
						}

						// output the blender capacity:
						// Tag, Description, Units and activities

						row = table.AddRow();
						row.Bold = true;

						// blender capacity tag
						if (!row1.IsNull(5))
							strValueString = (string)row1[5];
						else
							strValueString = "";
						row.AddCell(strValueString, CellAlignment.AlignLeft);
						// the Description of the blender capacity
						if (!row1.IsNull(6))
							strValueString = (string)row1[6];
						else
							strValueString = "";
						row.AddCell(strValueString, CellAlignment.AlignLeft);
						// the UOM of the blender capacity.
						row.AddCell(strUOM, CellAlignment.AlignLeft, 1, true);

						// output the blender capacity for every period
						double totalCapacity2= 0.0;
						bool isMissing = false;
						for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
						{
							int nPeriodID = periodIDs[periodIndex];

							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							MultipleIntegerKey mKey = new MultipleIntegerKey(2);
							mKey.SetValue(0, nPeriodID);
							mKey.SetValue(1, nBlendCapID);

							if (blendCapacityLookup.ContainsKey(mKey))
							{
								// row1 is reassigned to the current period's row. From here on,
								// only the limits and activity of each period are read.
								row1 = (DataRow)blendCapacityLookup[mKey];
								if (!row1.IsNull(8))
								{
									double quantity = (double)row1[8];
									totalCapacity2 += quantity * periodDays[periodIndex];
									if (acrossReportType == AcrossReportType.Rate)
										cell.Text = ((double)(quantity) * 1000.0).ToString("N", numberFormatInfo);
									else
										cell.Text = ((double)(quantity * periodDays[periodIndex]) * 1000.0).ToString("N", numberFormatInfo);
									// Only an exact floating-point match with a limit sets a flag.
									// When activity equals both limits, the "<" set after this
									// replaces ">".
									if (!row1.IsNull(9) && quantity == (double)row1[9])
									{
										cell.FlagText = ">";
										// The note is added every time a cell is flagged, so the
										// table receives the same note key many times.
										table.AddNote(">", "IDS_AT_LOWER_LIMIT");
									}
									if (!row1.IsNull(10) && quantity == (double)row1[10])
									{
										cell.FlagText = "<";
										table.AddNote("<", "IDS_AT_UPPER_LIMIT");
									}
								}
								else
									isMissing = true;
							}
							else
								isMissing = true;
						}
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// As for the blends, a single missing period leaves the average or total
						// cell of the blender blank.
						if (!isMissing)
						{
							if (acrossReportType == AcrossReportType.Rate)
								cell.Text = ((double)(totalCapacity2/ totalDays) * 1000.0).ToString("N", numberFormatInfo);
							else if (acrossReportType == AcrossReportType.PeriodTotal)
								cell.Text = ((double)(totalCapacity2) * 1000.0).ToString("N", numberFormatInfo);
						}
						// add an empty row 
						row = table.AddRow();
						row.AddCell("", CellAlignment.AlignLeft, 4+nPeriodNumber);
					}

					// Add Heading for second sub-section
					row = table.AddRow();
					row.AsHead = true;
					row.AddCell(GetResourceString("Component Pumping"), CellAlignment.AlignLeft, 2);
					row.AddCell(GetResourceString("Units"), CellAlignment.AlignLeft);

					for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
					{
						strValueString = solutionInfo.PeriodDescription(solutionID, caseID, periodIndex);
						cell = row.AddCell(strValueString, CellAlignment.AlignRight);
						if (acrossReportType == AcrossReportType.PeriodTotal)
						{
							cell.SecondRowText = ((int)(this.periodDays[periodIndex])).ToString() + " " + strTime;
						}
					}
					if (acrossReportType == AcrossReportType.Rate)
					{
						cell = row.AddCell(GetResourceString("Average"), CellAlignment.AlignRight);
					}
					else
					{
						cell = row.AddCell(GetResourceString("Total"), CellAlignment.AlignRight);
						cell.SecondRowText = totalDays.ToString() + " " + strTime;
					}

					foreach(DataRow pumpcaprow in pumpBlendCapList)
					{
						int nBlendCapacityID = (int)(pumpcaprow[4]);
						row = table.AddRow();
						// Tag of the pumped component
						strValueString = (string)pumpcaprow[5];
						row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

						// Description of the pumped component.
						if (!pumpcaprow.IsNull(6))
							strValueString = (string)(pumpcaprow)[6];
						else
							strValueString = "";
						row.AddCell(strValueString, CellAlignment.AlignLeft, 1, true);

						// Unit of the pumped component.
						strUOM = uomInfo.GetUOM(modelID, nBlendCapacityID, nModelVWBasisID);
						// "/day" is added only to rates. Period totals keep the plain unit.
						if (acrossReportType == AcrossReportType.Rate)
						{
							if (isPeriodic && !string.IsNullOrEmpty(strUOM))
								strUOM += "/" + Strings.UnitDay;
						}
						row.AddCell(strUOM, CellAlignment.AlignLeft, 1, true);
						double totalCapacity = 0.0;
						bool isMissed = false;
						for (int periodIndex = 0; periodIndex < nPeriodNumber; periodIndex++)
						{
							int nPeriodID = periodIDs[periodIndex];
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							MultipleIntegerKey mKey = new MultipleIntegerKey(2);
							mKey.SetValue(0, nPeriodID);
							mKey.SetValue(1, nBlendCapacityID);
							if (pumpBlendQuantityLokup.ContainsKey(mKey))
							{
								row2 = (DataRow)pumpBlendQuantityLokup[mKey];
								if (!row2.IsNull(7))
								{
									double quantity = (double)row2[7];
									totalCapacity += quantity * periodDays[periodIndex];
									if (acrossReportType == AcrossReportType.Rate)
										cell.Text = ((double)(quantity) * 1000.0).ToString("N",
											numberFormatInfo);
									else
										cell.Text = ((double)(quantity * periodDays[periodIndex]) * 1000.0).ToString("N",
											numberFormatInfo);

									// Column 8 is the lower limit and column 9 the upper limit.
									// When both equal the activity, the "<" flag replaces ">".
									if (!row2.IsNull(8) && quantity == (double)row2[8])
									{
										cell.FlagText = ">";
										table.AddNote(">", "IDS_AT_LOWER_LIMIT");
									}
									if (!row2.IsNull(9) && quantity == (double)row2[9])
									{
										cell.FlagText = "<";
										table.AddNote("<", "IDS_AT_UPPER_LIMIT");
									}
								}
								else
									isMissed = true;
							}
							else
								isMissed = true;
						}
						cell = row.AddCell();
						cell.Align = CellAlignment.AlignRight;
						// If any period has no pumping row or no activity, the average or total
						// cell is left blank.
						if (!isMissed)
						{
							if (acrossReportType == AcrossReportType.Rate)
								cell.Text = ((double)(totalCapacity / totalDays) * 1000.0).ToString("N", numberFormatInfo);
							else if (acrossReportType == AcrossReportType.PeriodTotal)
								cell.Text = ((double)(totalCapacity) * 1000.0).ToString("N", numberFormatInfo);
						}
					}
				}
                #endregion

                return dataList;
            }
        }
    }
}
