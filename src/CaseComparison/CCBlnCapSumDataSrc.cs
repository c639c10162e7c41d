/*
 * Builds a case-comparison table of blender capacity usage. It shows one bold row per blended
 * stream under each blender capacity, then a bold summary row for that capacity and a blank row.
 * GetQueryString supplies the SQL whose rows land in dataSet. PopulateTableData walks those rows
 * in query order and closes the previous group when GroupTag changes. Each data row has one cell
 * per period and per case, taking the cases of each entry of solutionInfoList in turn. Both
 * methods use the shared solutionInfo and solutionID fields, which PopulateTableData reassigns as
 * it steps across solutions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace PimsReporting.CaseComparison
{
  /// <summary>
  /// Cell values are looked up in the result table with DataTable.Select, one lookup per cell,
  /// rather than by position, so a row missing for a case or period just leaves a blank cell.
  /// </summary>
  class CCBlnCapSumDataSrc : CaseComparisonDataSrcCommon
  {
    public CCBlnCapSumDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
      : base(solutionInfos, solutionID, caseIDs)
    {
    }

    /// <summary>
    /// Fills the first table of tableDataList and does nothing when it is absent. It needs rows
    /// sorted by capacity and then by stream, as GetQueryString's ORDER BY gives, because a group
    /// is closed as soon as GroupTag differs from the previous row; a capacity whose rows were
    /// split up would get two summary rows.
    /// </summary>
    public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
    {
      TableData table = tableDataList.GetTable(0);
      if (table == null)
        return;

      // Starts from the first solution; isPeriodic below is read once from it and applied to the
      // cases of every solution.
      solutionInfo = solutionInfoList[0];
      SolutionID = solutionInfo.SolutionID;

      int modelID = pimsReport.ModelID;

      bool solutionHasModelId = solutionInfo.IsModelID(solutionID, modelID);
      int globalModelID = solutionHasModelId ? modelID : solutionInfo.GetGlobalModelID(solutionID);

      bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
      bool isSimpleReport = false;
      // A simple Excel report gets raw doubles in Value; any other report gets formatted text in
      // Text.
      if (pimsReport is CCSimpleExcelReport)
        isSimpleReport = true;

      string _activityColumnName = ActivityColumnName;
      int[][] _solutionCaseIds = solutionInfo.GetSolutionCaseIds();

      // serie for activity of processes
      NumberFormatInfo numberFormatT = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
      // The clone keeps the report's separators and forces three decimals without touching the
      // report's own NumberFormat; with "N" formatting, 375 becomes 375.000 plus the culture's
      // group separators.
      numberFormatT.NumberDecimalDigits = 3;

      // serie for tags and descriptions of processes
      NumberFormatInfo numberFormatProcDescr = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
      numberFormatProcDescr.NumberDecimalDigits = 3;

      TableRow tableRow;
      TableCell tableCell;
      // First suppresses the group summary on the first row, when there is no previous group to
      // close.
      bool First = true;
      string grouptag = string.Empty;
      string groupdesc = string.Empty;
      // Holds the stream tags already written in the current group and is cleared at each group
      // change. A stream that belongs to two capacities therefore appears under both, while its
      // repeated rows for other periods and cases are written only once.
      List<string> blndTags = new List<string>();

      int numCases = 0;
      // numCases counts SolutionCaseIds over all solutions and sets the number of case columns per
      // period. The column loops below walk GetSolnCaseIds of each solution, so the two totals
      // must agree for ++CurrentSolutionIdx to stay within solutionInfoList.
      foreach (PimsSolutionInfo solnInfo in solutionInfoList)
      {
        numCases += solnInfo.SolutionCaseIds.Length;
      }

      DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
      if (dataTable != null)
      {
        // Makes Select comparisons on tag and groupTag case-sensitive, which matches the
        // case-sensitive List.Contains used for blndTags.
        dataTable.CaseSensitive = true;

        foreach (DataRow row in dataTable.Rows)
        {
          string tag = row["Tag"].ToString();
          string groupTag = row["GroupTag"].ToString();
          // GroupTag changed, so the previous group's summary row is written before this row
          // starts the new group; grouptag and groupdesc still hold the previous group's values at
          // this point.
          if (!groupTag.Equals(grouptag) && !First)
          {
            blndTags.Clear();

            tableRow = table.AddRow();
            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = grouptag;
            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = groupdesc;

            // One block of columns per period, each block covering every case of every solution.
            // The bound is re-read on each pass and solutionInfo is reassigned inside, so later
            // passes use the NumberOfPeriods of the solution the inner loop last reached.
            for (int p = 0; p < solutionInfo.NumberOfPeriods; ++p)
            {
              // Each period block restarts at the first solution and its first case.
              CurrentSolutionIdx = 0;
              int caseSoln_IDX = 0;
              solutionInfo = solutionInfoList[CurrentSolutionIdx];
              solutionID = solutionInfo.SolutionID;
              _solutionCaseIds = solutionInfo.GetSolnCaseIds();

              for (int colnum = 0; colnum < numCases; ++colnum)
              {
                // Example: solutions with 2 and 3 cases give numCases 5. Columns 0 and 1 use
                // solution 0 at indexes 0 and 1. At column 2 the index reaches 2, so it resets to
                // 0 on solution 1, and columns 2 to 4 use its indexes 0 to 2.
                if (caseSoln_IDX >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                {
                  caseSoln_IDX = 0;
                  solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                  solutionID = solutionInfo.SolutionID;
                  _solutionCaseIds = solutionInfo.GetSolnCaseIds();
                }
                // In periodic solutions a case with no tag for period p gets no cell at all, so a
                // block can hold fewer than numCases cells; the index still advances so the next
                // column takes the next case. Each entry of _solutionCaseIds holds the case ID at
                // [0] and the solution ID at [1].
                if (isPeriodic && string.IsNullOrEmpty(solutionInfo.PeriodTag(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p)))
                {
                  caseSoln_IDX++;
                  continue;
                }

                double value = 0.0;
                tableCell = tableRow.AddCell();
                tableCell.Align = CellAlignment.AlignRight;
                tableCell.DecimalPoint = numberFormatT.NumberDecimalDigits;
                // Empty text is the default, so a missing row, a null value or an unparsable value
                // leaves the cell blank.
                tableCell.Text = string.Empty;
                // The summary filter has no tag term because every stream row of the group for
                // this case and period carries the same capacity-limit GroupActivity, so the first
                // match is enough.
                StringBuilder rowFilter = new StringBuilder("(groupTag = '" + grouptag + "')");
                rowFilter.Append(string.Format(" AND SolutionID = {0}", _solutionCaseIds[caseSoln_IDX][1]));
                rowFilter.Append(string.Format(" AND (CaseID    = {0})", _solutionCaseIds[caseSoln_IDX][0]));
                rowFilter.Append(string.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p)));
                DataRow[] rows = dataTable.Select(rowFilter.ToString());
                if (rows.Length > 0 && !rows[0].IsNull("GroupActivity"))
                {
                  string value2 = rows[0]["GroupActivity"].ToString();
                  if (double.TryParse(value2, out value))
                  {
                    // For periodic solutions compared with CaseComparisonType 0, the per-day
                    // activity is scaled to the whole period; for example, 12.5 over a 30-day
                    // period shows 375. A period with zero or negative days uses 1, which leaves
                    // the value unchanged.
                    if (isPeriodic && (solutionInfo.CaseComparisonType == 0))
                    {
                      double days = solutionInfo.PeriodDays(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p);
                      if (days <= 0) days = 1.0;
                      value *= days;
                    }

                    if (isSimpleReport)
                      tableCell.Value = value;
                    else
                      tableCell.Text = value.ToString("N", numberFormatT);
                  }
                }

                caseSoln_IDX++;
              }
            }
            // A blank row separates each closed group from the next one.
            AddEmptyRow(ref table);
          }

          First = false;
          // Remembers the current row's group so that the next group change, or the final block
          // after the loop, can write its summary.
          groupdesc = row.IsNull("GroupDescription") ? "" : row["GroupDescription"].ToString();
          grouptag = groupTag;

          // The query returns one row per stream, period and case, but each stream is written once
          // per group; the cells for all periods and cases are fetched by the filter below rather
          // than taken from this row.
          if (!blndTags.Contains(tag))
          {
            blndTags.Add(tag);

            tableRow = table.AddRow();
            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = tag;
            tableCell = tableRow.AddCell();
            tableCell.Bold = true;
            tableCell.Align = CellAlignment.AlignLeft;
            tableCell.Text = row.IsNull("Description") ? "" : row["Description"].ToString();

            // Same period and case walk as the summary row, with i as the index within the current
            // solution.
            for (int p = 0; p < solutionInfo.NumberOfPeriods; ++p)
            {
              CurrentSolutionIdx = 0;
              int i = 0;
              solutionInfo = solutionInfoList[CurrentSolutionIdx];
              solutionID = solutionInfo.SolutionID;
              _solutionCaseIds = solutionInfo.GetSolnCaseIds();

              for (int colnum = 0; colnum < numCases; ++colnum)
              {
                if (i >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
                {
                  i = 0;
                  solutionInfo = solutionInfoList[++CurrentSolutionIdx];
                  solutionID = solutionInfo.SolutionID;
                  _solutionCaseIds = solutionInfo.GetSolnCaseIds();
                }
                if (isPeriodic && string.IsNullOrEmpty(solutionInfo.PeriodTag(_solutionCaseIds[i][1], _solutionCaseIds[i][0], p)))
                {
                  i++;
                  continue;
                }

                double value = 0.0;

                tableCell = tableRow.AddCell();
                tableCell.Align = CellAlignment.AlignRight;
                tableCell.DecimalPoint = numberFormatT.NumberDecimalDigits;
                tableCell.Text = string.Empty;
                StringBuilder rowFilter = new StringBuilder("(groupTag = '" + grouptag + "')");
                // Adding the stream tag narrows the match to this stream's blend quantity instead
                // of the capacity total.
                rowFilter.Append(" AND tag = '" + tag + "'");
                rowFilter.Append(string.Format(" AND SolutionID = {0}", _solutionCaseIds[i][1]));
                rowFilter.Append(string.Format(" AND (CaseID    = {0})", _solutionCaseIds[i][0]));
                int periodId = solutionInfo.PeriodID(_solutionCaseIds[i][1], _solutionCaseIds[i][0], p);
                rowFilter.Append(string.Format(" AND (PeriodID  = {0})", periodId));
                DataRow[] rows = dataTable.Select(rowFilter.ToString());
                // The value column is whatever ActivityColumnName names, read once into
                // _activityColumnName before the loop.
                if ((rows.Length > 0) && !rows[0].IsNull(_activityColumnName))
                {
                  string value2 = rows[0][_activityColumnName].ToString();

                  if (double.TryParse(value2, out value))
                  {
                    // Same per-day to per-period scaling as the summary cells, with zero or
                    // negative days treated as 1.
                    if (isPeriodic && (solutionInfo.CaseComparisonType == 0))
                    {
                      double days = solutionInfo.PeriodDays(_solutionCaseIds[i][1], _solutionCaseIds[i][0], p);
                      if (days <= 0) days = 1.0;
                      value *= days;
                    }

                    if (isSimpleReport)
                      tableCell.Value = value;
                    else
                      tableCell.Text = value.ToString("N", numberFormatT);
                  }
                }

                i++;
              }
            }
          }
        }

        //finish last case
        tableRow = table.AddRow();
        // The loop closes a group only when the next group starts, so the last group's summary row
        // is written here. With no result rows this still writes one summary row with an empty tag
        // and description, and its cells are filtered on an empty groupTag.
        tableCell = tableRow.AddCell();
        tableCell.Bold = true;
        tableCell.Align = CellAlignment.AlignLeft;
        tableCell.Text = grouptag;
        tableCell = tableRow.AddCell();
        tableCell.Bold = true;
        tableCell.Align = CellAlignment.AlignLeft;
        tableCell.Text = groupdesc;

        // Same column walk as the summary row inside the loop.
        for (int p = 0; p < solutionInfo.NumberOfPeriods; ++p)
        {
          CurrentSolutionIdx = 0;
          int caseSoln_IDX = 0;
          solutionInfo = solutionInfoList[CurrentSolutionIdx];
          solutionID = solutionInfo.SolutionID;
          _solutionCaseIds = solutionInfo.GetSolnCaseIds();

          for (int colnum = 0; colnum < numCases; ++colnum)
          {
            if (caseSoln_IDX >= solutionInfoList[CurrentSolutionIdx].GetSolnCaseIds().Length)
            {
              caseSoln_IDX = 0;
              solutionInfo = solutionInfoList[++CurrentSolutionIdx];
              solutionID = solutionInfo.SolutionID;
              _solutionCaseIds = solutionInfo.GetSolnCaseIds();
            }
            if (isPeriodic && string.IsNullOrEmpty(solutionInfo.PeriodTag(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p)))
            {
              caseSoln_IDX++;
              continue;
            }

            double value = 0.0;
            tableCell = tableRow.AddCell();
            tableCell.Align = CellAlignment.AlignRight;
            tableCell.DecimalPoint = numberFormatT.NumberDecimalDigits;
            tableCell.Text = string.Empty;
            StringBuilder rowFilter = new StringBuilder("(groupTag = '" + grouptag + "')");
            rowFilter.Append(string.Format(" AND SolutionID = {0}", _solutionCaseIds[caseSoln_IDX][1]));
            rowFilter.Append(string.Format(" AND (CaseID    = {0})", _solutionCaseIds[caseSoln_IDX][0]));
            rowFilter.Append(string.Format(" AND (PeriodID  = {0})", solutionInfo.PeriodID(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p)));
            DataRow[] rows = dataTable.Select(rowFilter.ToString());
            if (rows.Length > 0 && !rows[0].IsNull("GroupActivity"))
            {
              string value2 = rows[0]["GroupActivity"].ToString();
              if (double.TryParse(value2, out value))
              {
                if (isPeriodic && (solutionInfo.CaseComparisonType == 0))
                {
                  double days = solutionInfo.PeriodDays(_solutionCaseIds[caseSoln_IDX][1], _solutionCaseIds[caseSoln_IDX][0], p);
                  if (days <= 0) days = 1.0;
                  value *= days;
                }

                if (isSimpleReport)
                  tableCell.Value = value;
                else
                  tableCell.Text = value.ToString("N", numberFormatT);
              }
            }

            caseSoln_IDX++;
          }
        }
        // Closes the last group with a blank row, as for every earlier group.
        AddEmptyRow(ref table);
      }


    }

    /// <summary>
    /// Joins each blend quantity to its stream (tag, description, report order), to its blender
    /// capacity (group tag and description), to the capacity limit for the same period
    /// (GroupActivity) and to the capacity member table, so that only blends belonging to that
    /// capacity are kept.
    /// </summary>
    protected override string GetQueryString(string queryName)
    {

      System.Text.StringBuilder queryStr = new System.Text.StringBuilder(string.Empty);

      queryStr.Append("SELECT  ");
      queryStr.Append("PrBlenderBlendQuantity.SolutionID as SolutionID,  ");
      queryStr.Append("PrBlenderBlendQuantity.CaseID as CaseID,    ");
      queryStr.Append("PrBlenderBlendQuantity.ModelID as ModelID,   ");
      queryStr.Append("PrBlenderBlendQuantity.PeriodID as PeriodID,   ");
      queryStr.Append("PrBlenderBlendQuantity.Activity as Activity,  ");
      queryStr.Append("PrStream.ReportTag as Tag, ");
      queryStr.Append("PrStream.Description as Description, ");
      queryStr.Append("PrStream.ReportOrder, ");
      queryStr.Append("PrBlenderCapacity.ReportOrder,   ");
      queryStr.Append("PrBlenderCapacity.Tag as GroupTag, ");
      queryStr.Append("PrBlenderCapacity.Description as GroupDescription, ");
      queryStr.Append("PrBlenderCapacityLimit.Activity as GroupActivity ");
      queryStr.Append("\nFROM ");
      queryStr.Append("PrBlenderBlendQuantity, PrStream, PrBlenderCapacity, PrBlenderCapacityMember, PrBlenderCapacityLimit ");
      queryStr.Append("\nWHERE  ");
      queryStr.Append("PrBlenderBlendQuantity.SolutionID=PrStream.SolutionID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.CaseID=PrStream.CaseID ");
      queryStr.Append("AND PrBlenderBlendQuantity.ModelID=PrStream.NodeID AND PrBlenderBlendQuantity.BlendID = PrStream.StreamID ");
      queryStr.Append("AND PrBlenderBlendQuantity.SolutionID=PrBlenderCapacity.SolutionID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.CaseID=PrBlenderCapacity.CaseID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.ModelID=PrBlenderCapacity.ModelID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.BlenderCapacityID=PrBlenderCapacity.BlenderCapacityID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.SolutionID=PrBlenderCapacityLimit.SolutionID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.CaseID=PrBlenderCapacityLimit.CaseID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.ModelID=PrBlenderCapacityLimit.ModelID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.PeriodID=PrBlenderCapacityLimit.PeriodID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.BlenderCapacityID=PrBlenderCapacityLimit.BlenderCapacityID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.SolutionID=PrBlenderCapacityMember.SolutionID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.CaseID=PrBlenderCapacityMember.CaseID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.ModelID=PrBlenderCapacityMember.ModelID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.BlenderCapacityID=PrBlenderCapacityMember.BlenderCapacityID  ");
      queryStr.Append("AND PrBlenderBlendQuantity.BlendID=PrBlenderCapacityMember.BlendID  ");

      // With several solutions, SolnCaseClause supplies the solution and case restriction.
      // Otherwise the text carries a positional ? for the single solution ID, so the command
      // running it must bind one parameter, and CaseIdClausePart supplies the case IDs inline.
      if (solutionInfo.IsMultipleSolution)
      {
        queryStr.Append(" AND ");
        queryStr.Append(SolnCaseClause("PrBlenderBlendQuantity", "PrBlenderBlendQuantity"));
      }
      else
      {
        queryStr.Append("AND PrBlenderBlendQuantity.SolutionID=?    ");
        queryStr.Append("AND PrBlenderBlendQuantity.CaseID in " + CaseIdClausePart(solutionID));
      }

      // GROUP BY lists every selected column, so it only collapses identical rows and sums
      // nothing.
      queryStr.Append("\nGROUP BY  PrBlenderBlendQuantity.SolutionID,    ");
      queryStr.Append("PrBlenderBlendQuantity.PeriodID,    ");
      queryStr.Append("PrBlenderBlendQuantity.CaseID,    ");
      queryStr.Append("PrBlenderBlendQuantity.ModelID,   ");
      queryStr.Append("PrStream.ReportTag,  ");
      queryStr.Append("PrStream.Description,  ");
      queryStr.Append("PrBlenderBlendQuantity.Activity,    ");
      queryStr.Append("PrStream.ReportOrder,  ");
      queryStr.Append("PrBlenderCapacity.Tag, ");
      queryStr.Append("PrBlenderCapacityLimit.Activity, ");
      queryStr.Append("PrBlenderCapacity.Description, ");
      queryStr.Append("PrBlenderCapacity.ReportOrder   ");
      // PopulateTableData depends on this order: sorting by capacity first keeps each group's rows
      // together, and the stream order inside it sets the order of the stream rows.
      queryStr.Append("\nORDER BY  ");
      queryStr.Append("PrBlenderCapacity.ReportOrder,    ");
      queryStr.Append("PrStream.ReportOrder,    ");
      queryStr.Append("PrBlenderBlendQuantity.PeriodID,  ");
      queryStr.Append("PrBlenderBlendQuantity.CaseID   ");


      string log = "[" + GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
                               (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";
      return queryStr.ToString();
    }
  }
}
