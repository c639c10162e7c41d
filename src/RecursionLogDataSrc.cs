/*
 * Builds the recursion log report for one solution case. Three SQL queries load the recursion log,
 * its per-model tolerance counts and the general recursion coefficients, and GetRecursionLogTables
 * turns those rows into fixed-position tables. The source depends on three other data sources,
 * stored by SetDataSourceRef in slots 0 to 2 (stream quality, specification blend and stream),
 * whose types GetDataSourceRefType reports. DoQuery must succeed on all three before this source
 * runs its own query, and the table builder casts each slot to its concrete type. The public
 * methods shown lock this object, and table building also locks the shared data set.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace PimsReporting
{
    /// <summary>
    /// Summary description for RecursionLogDataSrc
    /// </summary>
    public class RecursionLogDataSrc : PimsTableReportDataSrc
    {
        /// <summary>
        /// Slot order must match GetDataSourceRefType: 0 stream quality, 1 specification blend, 2
        /// stream. The array's runtime element type is PimsDataSource, so storing any
        /// IPimsDataSource not derived from it throws ArrayTypeMismatchException.
        /// </summary>
        protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[3];
        /// <summary>
        /// Holds the period IDs in period order. Its length sets the number of Original/Recursed
        /// column pairs in the second table, and GetRecursionLogTables reads element 0, so at least
        /// one period is needed there.
        /// </summary>
        protected int[] periodIDs;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RecursionLogDataSrc(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) 
            : base(solutionInfos, solutionID, caseID)
        {
            // Only the first solution info is consulted, so an empty list throws
            // ArgumentOutOfRangeException here.
            PimsSolutionInfo solutionInfo = solutionInfos[0];
            int periodNumber = solutionInfo.PeriodNumber(solutionID, caseID);
            periodIDs = new int[periodNumber];
            for (int i = 0; i < periodNumber; i++)
            {
                // Element i is the ID of period index i, so later loops over i line up period
                // descriptions, column pairs and lookup keys.
                periodIDs[i] = solutionInfo.PeriodID(solutionID, caseID, i);
            }
        }

        /// <summary>
        /// Returns the SQL text for one of the three query names, or null for any other name. Each
        /// query has two positional ? placeholders, SolutionID first and then CaseID, which must be
        /// supplied in that order.
        /// </summary>
        protected override string GetQueryString(string queryName)
        {
            StringBuilder strBuf = new StringBuilder(600);
            if (queryName == "PrRecursionLog")
            {
                strBuf.Append("SELECT PrRecursionLog.SolutionID, PrRecursionLog.CaseID, PrRecursionLog.SequenceID,");
                strBuf.Append(" PrRecursionLog.ObjectiveFunction, PrRecursionLog.SolutionStatus, PrSolutionStatus.Description,");
                strBuf.Append(" PrRecursionLog.RecursionTypeID, PrRecursionLog.LPIterations, PrRecursionLog.PropOutofTolerance,");
                // The WHERE join with PrSolutionStatus supplies the status Description text. A log
                // row whose SolutionStatus has no matching StatusID is therefore left out.
                strBuf.Append(" PrRecursionLog.DistrOutofTolerance FROM PrRecursionLog, PrSolutionStatus WHERE");
                strBuf.Append(" PrSolutionStatus.StatusID=PrRecursionLog.SolutionStatus");
                strBuf.Append(" AND PrRecursionLog.SolutionID=? AND PrRecursionLog.CaseID=?");
                strBuf.Append(" ORDER BY PrRecursionLog.SequenceID");
            }
            else if (queryName == "PrRecursionLogModel")
            {
                strBuf.Append("SELECT PrRecursionLogModel.SolutionID, PrRecursionLogModel.CaseID, PrRecursionLogModel.ModelID,");
                strBuf.Append(" PrRecursionLogModel.SequenceID, PrRecursionLogModel.PropOutofTolerance,");
                strBuf.Append(" PrRecursionLogModel.DistrOutofTolerance FROM PrRecursionLogModel WHERE");
                // Rows for every model are returned; DoNodeFiltering later narrows them to one
                // ModelID.
                strBuf.Append(" PrRecursionLogModel.SolutionID=? AND PrRecursionLogModel.CaseID=?");
                strBuf.Append(" ORDER BY PrRecursionLogModel.SequenceID");
            }
            else if (queryName == "PrGeneralRecursion")
            {
                strBuf.Append("SELECT PrGeneralRecursion.SolutionID, PrGeneralRecursion.CaseID, PrGeneralRecursion.PeriodID,");
                strBuf.Append(" PrGeneralRecursion.ModelID, PrGeneralRecursion.SequenceID, PrGeneralRecursion.IndependentVar,");
                strBuf.Append(" PrGeneralRecursion.DependentVar, PrGeneralRecursion.CoefficientValue, PrGeneralRecursion.InitialValue");
                strBuf.Append(" FROM PrGeneralRecursion");
                strBuf.Append(" WHERE PrGeneralRecursion.SolutionID=? AND PrGeneralRecursion.CaseID=?");
                // The SequenceID ordering matters: general recursion rows are grouped per period
                // in this order, and rows of different periods are paired by their position in
                // those groups.
                strBuf.Append(" ORDER BY PrGeneralRecursion.SequenceID");
            }
            else
            {
                return null;
            }
            return strBuf.ToString();
        }

        /// <summary>
        /// Return data set of query.
        /// </summary>
        public override bool DoQuery(string queryName)
        {
            bool hasData = false;
            lock (this)
            {
                // A query already run returns true at once, without re-querying the referenced
                // sources.
                if (hasBeenQueriedList.ContainsKey(queryName))
                {
                    return true;
                }
                // A missing reference throws, naming the expected source type, while a query that
                // returns no data makes the method return false without running this source's
                // query.
                if (dataSrcRefList[0] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamQualityDataSrc"));
                }
                // Dependencies are queried in slot order: stream quality (two queries),
                // specification blend, then stream. The first one without data stops the chain.
                hasData = dataSrcRefList[0].DoQuery("PrStreamQuality2");
                if (!hasData)
                {
                    return hasData;
                }
                hasData = dataSrcRefList[0].DoQuery("PrQuality");
                if (!hasData)
                {
                    return hasData;
                }
                if (dataSrcRefList[1] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "SpecificationBlendDataSrc"));
                }
                hasData = dataSrcRefList[1].DoQuery("PrSusceptibility");
                if (!hasData)
                {
                    return hasData;
                }
                if (dataSrcRefList[2] == null)
                {
                    throw new Exception(string.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc"));
                }
                hasData = dataSrcRefList[2].DoQuery("PrStream");
                if (!hasData)
                {
                    return hasData;
                }
                // Runs this source's own query only after every dependency has reported data.
                hasData = base.DoQuery(queryName);
            }
            return hasData;
        }

        /// <summary>
        /// If extraFilter!=null, then return DataRows which satisfy nodeID and extraFilter.
        /// Else Return DataRows associated with given nodeID.
        /// </summary>
        public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
        {
            lock (this)
            {
                // The base result is not used; the rows returned come from the Select below.
                base.DoNodeFiltering(queryName, nodeID, extraFilter);
                lock (dataSet)
                {
                    DataTable dt = dataSet.Tables[queryName];
                    string filter;
                    if (queryName == "PrRecursionLogModel")
                    {
                        if (extraFilter != null)
                        {
                            // For example, nodeID 5 and extraFilter "SequenceID>2" give the filter
                            // "ModelID=5 AND SequenceID>2".
                            filter = "ModelID=" + nodeID + " AND " + extraFilter;
                        }
                        else
                        {
                            filter = "ModelID=" + nodeID;
                        }
                        return dt.Select(filter);
                    }
                    else if (queryName == "PrGeneralRecursion")
                    {
                        if (extraFilter != null)
                        {
                            filter = "ModelID=" + nodeID + " AND " + extraFilter;
                        }
                        else
                        {
                            filter = "ModelID=" + nodeID;
                        }
                        return dt.Select(filter);
                    }
                    // Any other query name yields null, even after the base filtering has run.
                    return null;
                }
            }
        }

        /// <summary>
        /// Reports three, the length of the reference slot array.
        /// </summary>
        public override int DataSourceRefCount
        { 
            get
            {
                return dataSrcRefList.Length;
            }
        }

        /// <summary>
        /// Return the type of expected data source reference by index.
        /// </summary>
        public override Type GetDataSourceRefType(int index)
        {
            // The types here must agree with the casts in GetRecursionLogTables and the names in
            // DoQuery's error messages.
            if (index == 0)
            {
                return typeof(StreamQualityDataSrc);
            }
            else if (index == 1)
            {
                return typeof(SpecificationBlendDataSrc);
            }
            else if (index == 2)
            {
                return typeof(StreamDataSrc);
            }
            return null;
        }

        /// <summary>
        /// Set data source reference
        /// </summary>
        public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
        {
            lock (this)
            {
                // Only the upper bound is checked; a negative index throws
                // IndexOutOfRangeException from the array store.
                if (index >= dataSrcRefList.Length)
                {
                    throw new ArgumentException(Strings.IndexIsOutOfBounds);
                }
                dataSrcRefList[index] = dataSourceRef;
            }
        }

        /// <summary>
        /// Return tables for given report on given section.
        /// </summary>
        public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
        {
            lock (this)
            {
                // Both report families get the same tables, but only for the "RecursionLogReport"
                // section; every other section or report type yields null.
                if (typeof(DownReport).IsInstanceOfType(pimsReport) ||
                    typeof(DownTextReport).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "RecursionLogReport")
                    {
                        return GetRecursionLogTables(pimsReport, pimsReport.ModelID);
                    }
                    return null;
                }
                else if (typeof(AcrossReport).IsInstanceOfType(pimsReport) ||
                    typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
                {
                    if (sectionName == "RecursionLogReport")
                    {
                        return GetRecursionLogTables(pimsReport, pimsReport.ModelID);
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Builds up to two tables. The first lists one row per recursion pass. The second lists
        /// recursed stream properties, general recursion pairs and susceptibilities, with an
        /// Original/Recursed column pair per period. A table left with only its heading rows is
        /// dropped. pimsReport must also implement IPagingReport and IHasNumberFormat, or the casts
        /// below throw InvalidCastException.
        /// </summary>
        protected TableDataList GetRecursionLogTables(IPimsTableReport pimsReport, int modelID)
        {
            lock (this)
            {
                lock (dataSet)
                {
                    // The recursion log is not filtered by model; every pass loaded for the
                    // solution and case is listed.
                    DataTable recLogTable = dataSet.Tables["PrRecursionLog"];
                    DataRow[] recLogMdlRows = DoNodeFiltering("PrRecursionLogModel", modelID, null);
                    DataRow aRow;
                    bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
                    Hashtable recLogMdlHasht = new Hashtable(100);
                    int idVal;
                    int sequeceID;
                    double val = 0.0;
                    double value = 0.0;
                    bool isNotAvail = false;
                    bool isNotFeas = false;
                    // Maps SequenceID (column 3) to the model row, keeping the first row seen for
                    // a sequence. Unboxing with (int) requires the column to hold Int32 values
                    // exactly.
                    foreach (DataRow aMdlRow in recLogMdlRows)
                    {
                        if (!aMdlRow.IsNull(3))
                        {
                            idVal = (int)aMdlRow[3];
                            if (!recLogMdlHasht.ContainsKey(idVal))
                            {
                                recLogMdlHasht.Add(idVal, aMdlRow);
                            }
                        }
                    }

                    TableDataList tblDataList = new TableDataList();
                    TableData tblData;
                    TableRow tblRow;
                    TableCell tblCell1, tblCell2, tblCell3, tblCell4, tblCell5;
                    TocItem toc;
                    string title;
                    title = GetResourceString("Recursion Log Report");
                    string anchorName = "Recursion_Log_Report";
                    // Each column starts one character after the previous one ends: 2+9+1=12,
                    // 12+13+1=26, and so on up to 59+10+1=70.
                    FixPositionColumnSpec[] cols = new FixPositionColumnSpec[6];
                    cols[0] = new FixPositionColumnSpec(2, 9);
                    cols[1] = new FixPositionColumnSpec(12, 13);
                    cols[2] = new FixPositionColumnSpec(26, 14);
                    cols[3] = new FixPositionColumnSpec(41, 17);
                    cols[4] = new FixPositionColumnSpec(59, 10);
                    cols[5] = new FixPositionColumnSpec(70, 20);
                    tblData = pimsReport.CreateTableData(cols);
                    tblDataList.AddExistedTable(tblData);
                    tblData.Title = title;
                    toc = new TocItem();
                    toc.TextName = title;
                    toc.AnchorName = anchorName;
                    // Only this first table gets a table-of-contents anchor, carrying the page
                    // current at build time.
                    toc.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
                    tblData.Anchor = toc;

                    string[] heads1 = new string[]{GetResourceString("Recursion"), GetResourceString("Objective"),
                                          GetResourceString("Properties Out"), GetResourceString("Distributions Out"),
                                          GetResourceString("LP"), GetResourceString("Problem")};
                    string[] heads2 = new string[]{GetResourceString("Pass"), GetResourceString("Value"),
                                          GetResourceString("of Tolerance"),    GetResourceString("of Tolerance"),
                                          GetResourceString("Iterations"),      GetResourceString("Status")};
                    CellAlignment[] aligns = new CellAlignment[] {CellAlignment.AlignRight ,CellAlignment.AlignRight, 
                                      CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight, CellAlignment.AlignRight};
                    tblRow = tblData.AddRow();
                    tblRow.AsHead = true;
                    tblRow.AddHeads(heads1, heads2, aligns, true);
                    // Cloning keeps the report's own number format unchanged when the digit count
                    // is set to 4. "F" without a precision then prints 12.3 as "12.3000".
                    NumberFormatInfo numFormat = (System.Globalization.NumberFormatInfo)
                        ((IHasNumberFormat)pimsReport).NumberFormat.Clone();
                    numFormat.NumberDecimalDigits = 4;
                    foreach (DataRow aRow1 in recLogTable.Rows)
                    {
                        if (!aRow1.IsNull(2))
                        {
                            // Column 2 is SequenceID, shown as the pass number. Rows without it
                            // are skipped entirely.
                            idVal = (int)aRow1[2];
                            tblRow = tblData.AddRow();
                            tblRow.AddCell(idVal.ToString(), CellAlignment.AlignRight);
                            tblCell2 = tblRow.AddCell();
                            tblCell2.Align = CellAlignment.AlignRight;
                            if (!aRow1.IsNull(3))
                            {
                                val = (double)aRow1[3];
                                tblCell2.Text = val.ToString("F", numFormat);
                            }
                            tblCell3 = tblRow.AddCell();
                            tblCell3.Align = CellAlignment.AlignRight;
                            tblCell4 = tblRow.AddCell();
                            tblCell4.Align = CellAlignment.AlignRight;
                            // The tolerance cells stay empty when this model has no row for the
                            // pass.
                            if (recLogMdlHasht.ContainsKey(idVal))
                            {
                                aRow = (DataRow)recLogMdlHasht[idVal];
                                if (!aRow.IsNull(4))
                                {
                                    // sequeceID here holds the model's PropOutofTolerance (column
                                    // 4) and, below, its DistrOutofTolerance (column 5), printed
                                    // as integers.
                                    sequeceID = (int)aRow[4];
                                    tblCell3.Text = sequeceID.ToString();
                                }
                                if (!aRow.IsNull(5))
                                {
                                    sequeceID = (int)aRow[5];
                                    tblCell4.Text = sequeceID.ToString();
                                }
                            }
                            tblCell2 = tblRow.AddCell();
                            tblCell2.Align = CellAlignment.AlignRight;
                            if (!aRow1.IsNull(7))
                            {
                                // Column 7 is LPIterations, which must be stored as Int16 for this
                                // unboxing to succeed.
                                short shortVal = (short)aRow1[7];
                                tblCell2.Text = shortVal.ToString();
                            }
                            tblCell2 = tblRow.AddCell();
                            tblCell2.Align = CellAlignment.AlignRight;
                            // Column 5 is the status Description from the joined status table.
                            if (!aRow1.IsNull(5))
                            {
                                string stringVal = (string)aRow1[5];
                                tblCell2.Text = stringVal;
                            }
                        }
                    }
                    // A single table with one row holds only the heading, so the empty pass table
                    // is dropped.
                    if (tblDataList.Count == 1 && tblDataList.GetTable(0).Count == 1)
                    {
                        tblDataList.Clear();
                    }
                    #region General recursion
                    DataRow[] dr = DoNodeFiltering("PrGeneralRecursion", modelID, null);
                    Hashtable htblGeneralRecur = new Hashtable(50);
                    ArrayList arlGeneraRecur;
                    // Groups the model's general recursion rows by PeriodID (column 2), keeping
                    // SequenceID order within each period's list.
                    foreach (DataRow aRow1 in dr)
                    {
                        if (!aRow1.IsNull(2))
                        {
                            idVal = (int)aRow1[2];
                            if (!htblGeneralRecur.ContainsKey(idVal))
                            {
                                arlGeneraRecur = new ArrayList(16);
                                htblGeneralRecur.Add(idVal, arlGeneraRecur);
                            }
                            else
                            {
                                arlGeneraRecur = (ArrayList)htblGeneralRecur[idVal];
                            }
                            arlGeneraRecur.Add(aRow1);
                        }
                    }
                    //General recursion table
                    StreamQualityDataSrc streamQaSrc = (StreamQualityDataSrc)dataSrcRefList[0];
                    // One name column plus two per period. With three periods, six value columns
                    // start at 24, 36, 48, 60, 72 and 84, each 11 wide.
                    cols = new FixPositionColumnSpec[1 + periodIDs.Length * 2];
                    cols[0] = new FixPositionColumnSpec(2, 21);
                    int left = 24;
                    for (int i = 0; i < periodIDs.Length * 2; i++)
                    {
                        cols[1 + i] = new FixPositionColumnSpec(left + i * 12, 11);
                    }
                    tblData = pimsReport.CreateTableData(cols);
                    tblDataList.AddExistedTable(tblData);
                    tblData.Title = title;
                    tblRow = tblData.AddRow();
                    tblRow.AsHead = true;
                    tblRow.AddCell(GetResourceString("Recursed Property"), CellAlignment.AlignCenter, 1);
                    for (int i = 0; i < periodIDs.Length; i++)
                    {
                        // Periodic solutions label each column pair with the period description;
                        // otherwise every pair reads "Property Value".
                        if (isPeriodic)
                        {
                            title = solutionInfo.PeriodDescription(solutionID, caseID, i);
                        }
                        else
                        {
                            title = GetResourceString("Property Value");
                        }
                        tblRow.AddCell(title, CellAlignment.AlignCenter, 2);
                    }
                    tblRow = tblData.AddRow();
                    tblRow.AsHead = true;
                    tblRow.AddCell(GetResourceString("Property In Stream"), CellAlignment.AlignLeft, 1);
                    for (int i = 0; i < periodIDs.Length; i++)
                    {
                        title = GetResourceString("Original");
                        tblRow.AddCell(title, CellAlignment.AlignRight);
                        title = GetResourceString("Recursed");
                        tblRow.AddCell(title, CellAlignment.AlignRight);
                    }
                    ArrayList arlRecursed = null;
                    // Fills arlRecursed from the stream quality source. The property rows are
                    // added only when that call returns true.
                    if (streamQaSrc.GetRecursedStreamPropertyList(modelID, ref arlRecursed))
                    {
                        int propertyID = -1;
                        foreach (StreamProperty aStreamProp in arlRecursed)
                        {
                            // A blank full-width row separates runs of the same PropertyID, but
                            // none precedes the first entry because propertyID starts at -1.
                            if (propertyID != -1 && propertyID != aStreamProp.PropertyID)
                            {
                                tblRow = tblData.AddRow();
                                tblRow.AddCell(String.Empty, CellAlignment.AlignLeft, 1 + periodIDs.Length * 2);
                            }
                            tblRow = tblData.AddRow();
                            tblRow.AddCell(aStreamProp.PropertyName + " " + GetResourceString("in") 
                                + " " + aStreamProp.StreamName, CellAlignment.AlignLeft, 1, true);
                            for (int i = 0; i < periodIDs.Length; i++)
                            {
                                idVal = periodIDs[i];
                                tblCell2 = tblRow.AddCell();
                                tblCell2.Align = CellAlignment.AlignRight;
                                tblCell3 = tblRow.AddCell();
                                tblCell3.Align = CellAlignment.AlignRight;
                                // For each period, val fills the Original cell unless isNotFeas is
                                // set, and value fills the Recursed cell unless isNotAvail is set.
                                if (streamQaSrc.GetCompleteQualityValue(modelID, aStreamProp.StreamID, aStreamProp.PropertyID, 
                                    idVal, ref value, ref isNotAvail, ref val, ref isNotFeas ))
                                {
                                    if (!isNotFeas)
                                    {
                                        tblCell2.Text = val.ToString("F", numFormat);
                                    }
                                    if (!isNotAvail)
                                    {
                                        tblCell3.Text = value.ToString("F", numFormat);
                                    }
                                }
                            }
                            propertyID = aStreamProp.PropertyID;
                        }
                    }
                    // The first period's rows decide which pairs are listed; later periods
                    // contribute values only.
                    if (htblGeneralRecur.ContainsKey(periodIDs[0]))
                    {
                        arlGeneraRecur = (ArrayList)htblGeneralRecur[periodIDs[0]];
                        int claimIndex = 0;
                        foreach (DataRow aRow1 in arlGeneraRecur)
                        {
                            // claimIndex is the row's position in the period's full list, so
                            // it advances for rows with null names too.
                            if (!aRow1.IsNull(5) && !aRow1.IsNull(6))
                            {
                                tblRow = tblData.AddRow();
                                tblRow.AddCell(String.Empty, CellAlignment.AlignLeft, 1 + periodIDs.Length * 2);
                                // Labels the pair as DependentVar (column 6) / IndependentVar
                                // (column 5).
                                title = ((string)aRow1[6]) + "/" + ((string)aRow1[5]);
                                tblRow = tblData.AddRow();
                                tblRow.AddCell(title, CellAlignment.AlignLeft, 1, true);
                                for (int i = 0; i < periodIDs.Length; i++)
                                {
                                    idVal = periodIDs[i];
                                    tblCell2 = tblRow.AddCell();
                                    tblCell2.Align = CellAlignment.AlignRight;
                                    tblCell3 = tblRow.AddCell();
                                    tblCell3.Align = CellAlignment.AlignRight;
                                    ArrayList arlGeneraRecur2 = null;
                                    if (htblGeneralRecur.ContainsKey(idVal))
                                    {
                                        arlGeneraRecur2 = (ArrayList)htblGeneralRecur[idVal];
                                        // Rows are matched across periods by position, so every
                                        // period's list must hold at least as many rows as the
                                        // first period's, or ArgumentOutOfRangeException is
                                        // thrown.
                                        DataRow bRow = (DataRow)arlGeneraRecur2[claimIndex];

                                        // InitialValue (column 8) goes to Original and
                                        // CoefficientValue (column 7) to Recursed.
                                        if (!bRow.IsNull(8))
                                        {
                                            val = (double)bRow[8];
                                            tblCell2.Text = val.ToString("F", numFormat);
                                        }
                                        if (!bRow.IsNull(7))
                                        {
                                            value = (double)bRow[7];
                                            tblCell3.Text = value.ToString("F", numFormat);
                                        }
                                    }
                                }
                            }
                            ++claimIndex;
                        }
                    }
                    #endregion

                    #region Recursed quality property.
                    ArrayList arlSuscepInfo = null;
                    ArrayList arlQualityValues = null;
                    MultiIntHashtable htblSuscepVals = null;
                    MultiIntHashtable htblQualityVals = null;
                    Hashtable htblQualityID = null;
                    SpecificationBlendDataSrc specBlendSrc = (SpecificationBlendDataSrc)dataSrcRefList[1];
                    StreamDataSrc streamSrc = (StreamDataSrc)dataSrcRefList[2];
                    // Its returned rows are not used here; it runs before the GetStreamName
                    // lookups below.
                    streamSrc.DoNodeFiltering("PrStream", modelID, null);
                    // Fills htblQualityID, mapping a quality ID to the GeneralProperty whose name
                    // labels the row.
                    streamQaSrc.GetQualityIDTagMap(modelID, ref htblQualityID);
                    //get recur suscep value
                    if (specBlendSrc.GetRecursionLogSuscepList(modelID, ref arlSuscepInfo, ref htblSuscepVals, ref htblQualityVals))
                    {
                        foreach (SuscepInfoID aSuscepInfo in arlSuscepInfo)
                        {
                            string streamName = streamSrc.GetStreamName(aSuscepInfo.BlendID);
                            // Entries with no stream name or no known quality are skipped without
                            // adding a separator or row.
                            if (streamName == String.Empty || !htblQualityID.ContainsKey(aSuscepInfo.QualityID))
                            {
                                continue;
                            }
                            GeneralProperty aGenProp = (GeneralProperty)htblQualityID[aSuscepInfo.QualityID];
                            tblRow = tblData.AddRow();
                            tblRow.AddCell(String.Empty, CellAlignment.AlignLeft, 1 + periodIDs.Length * 2);
                            tblRow = tblData.AddRow();
                            tblRow.AddCell(GetResourceString("Suscep") + " " + aGenProp.PropertyName + " " + GetResourceString("in") + " " + streamName, 
                                CellAlignment.AlignLeft, 1, true);
                            for (int i = 0; i < periodIDs.Length; i++)
                            {
                                idVal = periodIDs[i];
                                tblCell2 = tblRow.AddCell();
                                tblCell2.Align = CellAlignment.AlignRight;
                                tblCell3 = tblRow.AddCell();
                                tblCell3.Align = CellAlignment.AlignRight;
                                // The key is (period ID, blend ID, quality ID), the same key for
                                // both value tables.
                                MultipleIntegerKey key = new MultipleIntegerKey(3);
                                key.SetValue(0, idVal);
                                key.SetValue(1, aSuscepInfo.BlendID);
                                key.SetValue(2, aSuscepInfo.QualityID);
                                // The susceptibility value goes to Recursed, and the quality value
                                // below goes to Original. A value flagged BadValue leaves its cell
                                // empty.
                                if (htblSuscepVals.ContainsKey(key))
                                {
                                    DoubleValue dblVal = (DoubleValue)htblSuscepVals[key];
                                    if (!dblVal.BadValue)
                                    {
                                        tblCell3.Text = dblVal.Val.ToString("F", numFormat);
                                    }
                                }
                                if (htblQualityVals.ContainsKey(key))
                                {
                                    DoubleValue dblVal = (DoubleValue)htblQualityVals[key];
                                    if (!dblVal.BadValue)
                                    {
                                        tblCell2.Text = dblVal.Val.ToString("F", numFormat);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // The second table always has two heading rows, so a count of 2 means it
                    // received no data rows and is removed.
                    if (tblDataList.Count > 1)
                    {
                        if (tblDataList.GetTable(1).Count == 2)
                        {
                            tblDataList.RemoveTable(1);
                        }
                    }
                    else if (tblDataList.Count == 1 && tblDataList.GetTable(0).Count == 2)
                    {
                        tblDataList.Clear();
                    }
                    return tblDataList;
                }
            }
        }
    }
}
