/*
 * Builds a case-comparison table of process capacity activity. GetQueryString selects capacity
 * limits with their tag, description, report flag and report order, sorted by report order, period
 * and case. PopulateTableData turns those rows into one table row per capacity tag through the
 * base class's AddCapacityRow. Tags whose report order follows on from the previous tag in the
 * first case are written as they are met; the rest are held back and written afterwards in the
 * order first seen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace PimsReporting.CaseComparison
{
  class CCCapacityUtilization : CaseComparisonDataSrcCommon
  {
    public CCCapacityUtilization(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs)
      : base(solutionInfos, solutionID, caseIDs)
    {
    }

    /// <summary>
    /// Joins each capacity limit to its capacity definition on solution, case, model and capacity
    /// ID. The solution and case restriction comes from SolnCaseClause for multiple solutions, and
    /// otherwise from a positional ? for the solution ID plus CaseIdClausePart. GROUP BY covers
    /// every selected column, so it only drops duplicate rows.
    /// </summary>
    protected override string GetQueryString(string queryName)
    {
      System.Text.StringBuilder queryStr = new System.Text.StringBuilder(string.Empty);

      queryStr.Append("SELECT ");
      queryStr.Append("PrCapacityLimit.SolutionID as SolutionID, ");
      queryStr.Append("PrCapacityLimit.ModelID as ModelID,  ");
      queryStr.Append("PrCapacityLimit.PeriodID as PeriodID,  ");
      queryStr.Append("PrCapacityLimit.CaseID as CaseID,  ");
      queryStr.Append("PrCapacity.Tag as Tag,  ");
      queryStr.Append("PrCapacity.Description as Description,  ");
      queryStr.Append("PrCapacityLimit.Activity as Activity,  ");
      queryStr.Append("PrCapacity.ReportFlag as ReportFlag, ");
      queryStr.Append("PrCapacity.ReportOrder as ReportOrder  ");
      queryStr.Append("\nFROM PrCapacityLimit, PrCapacity ");
      queryStr.Append("\nWHERE PrCapacityLimit.SolutionID=PrCapacity.SolutionID  ");
      queryStr.Append("AND PrCapacityLimit.CaseID=PrCapacity.CaseID  ");
      queryStr.Append("AND PrCapacityLimit.ModelID=PrCapacity.ModelID  ");
      queryStr.Append("AND PrCapacityLimit.CapacityID=PrCapacity.CapacityID  ");

      if (solutionInfo.IsMultipleSolution)
      {
        queryStr.Append(" AND ");
        queryStr.Append(SolnCaseClause("PrCapacityLimit", "PrCapacityLimit"));
      }
      else
      {
        queryStr.Append("AND PrCapacityLimit.SolutionID=?  ");
        queryStr.Append("AND PrCapacityLimit.CaseID in" + CaseIdClausePart(solutionID));
      }

      queryStr.Append("\nGROUP BY   ");
      queryStr.Append("PrCapacity.ReportOrder,  ");
      queryStr.Append("PrCapacityLimit.SolutionID,   ");
      queryStr.Append("PrCapacityLimit.ModelID,   ");
      queryStr.Append("PrCapacityLimit.PeriodID,   ");
      queryStr.Append("PrCapacityLimit.CaseID,   ");
      queryStr.Append("PrCapacity.Tag,   ");
      queryStr.Append("PrCapacity.Description,   ");
      queryStr.Append("PrCapacityLimit.Activity,   ");
      queryStr.Append("PrCapacity.ReportFlag   ");
      // Sorting by ReportOrder first lets PopulateTableData test whether each new tag's order is
      // one more than the last accepted tag's order.
      queryStr.Append("\nORDER BY   ");
      queryStr.Append("PrCapacity.ReportOrder,  ");
      queryStr.Append("PrCapacityLimit.PeriodID,  ");
      queryStr.Append("PrCapacityLimit.CaseID   ");
      string log = "[" + GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "]" +
                               (solutionInfo.IsPeriodic(solutionID) ? "PERIODIC" : "STD_PIMS") + "; qry: " + queryName + " ";
      return queryStr.ToString();
    }
    
    public override void PopulateTableData(IPimsTableReport pimsReport, string sectionName, ref TableDataList tableDataList)
    {
      TableData table = tableDataList.GetTable(0);
      if (table == null)
        return;

      solutionInfo = solutionInfoList[0];
      SolutionID = solutionInfo.SolutionID;

      // serie for activity of processes
      NumberFormatInfo numberFormatT = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
      numberFormatT.NumberDecimalDigits = 3;

      // serie for tags and descriptions of processes
      NumberFormatInfo numberFormatProcDescr = (NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
      numberFormatProcDescr.NumberDecimalDigits = 3;

      // tags holds capacities already written; pTags holds those deferred until after the main
      // loop.
      List<string> tags = new List<string>();
      List<string> pTags = new List<string>();
      int currentCase = 0;
      int currentReportOrder = 0;
      int numCases = 0;
      foreach (PimsSolutionInfo solnInfo in solutionInfoList)
      {
        numCases += solnInfo.SolutionCaseIds.Length;
      }

      DataTable dataTable = dataSet.Tables[GetTableName(sectionName)];
      if (dataTable != null)
      {
        dataTable.CaseSensitive = true;

        foreach (DataRow row in dataTable.Rows)
        {
          // currentCase is fixed from the first row with a non-zero, parsable CaseID, and only new
          // tags met in that case can be written inside the loop.
          if (currentCase == 0)
            int.TryParse(row["CaseID"].ToString(), out currentCase);

          int repOrder = 0;
          int.TryParse(row["ReportOrder"].ToString(), out repOrder);
          int reportFlag = 0;
          int.TryParse(row["ReportFlag"].ToString(), out reportFlag);
          int caseId = 0;
          int.TryParse(row["CaseID"].ToString(), out caseId);
          string tag = row["Tag"].ToString();

          if (!tags.Contains(tag))
          {
            // Example for one case: tags with ReportOrder 1, 2, 4, 5 are accepted, accepted,
            // deferred (4 is not 3) and deferred (5 is still compared with 2), so 4 and 5 are
            // written after the loop. A ReportOrder of 0, or one that fails to parse, leaves
            // currentReportOrder at 0, so the next new tag is accepted unconditionally.
            if ((currentReportOrder == 0) || ((repOrder == (currentReportOrder + 1)) && (currentCase == caseId)))
            {
              tags.Add(tag);
              currentReportOrder = repOrder;
              // A tag deferred earlier but accepted on a later row is taken off the pending list
              // so it is not written twice.
              if (pTags.Contains(tag))
                pTags.Remove(tag);
            }
            else
            {
              // A deferred tag is recorded once, however many period and case rows it has.
              if (pTags.Contains(tag))
                continue;
              //find all required tags
              pTags.Add(tag);
              continue;
            }
            AddCapacityRow(tag, row.IsNull("Description") ? "" : row["Description"].ToString(), reportFlag, string.Empty, ref dataTable, ref table, ref pimsReport, ref numberFormatT, numCases);
          }
        }

        //loop for the pending tags
        foreach (string ptag in pTags)
        {
          StringBuilder filterPTags = new StringBuilder("(Tag = '");
          filterPTags.Append(ptag);
          filterPTags.Append("')");

          DataRow[] rowsPTags = dataTable.Select(filterPTags.ToString());
          if (rowsPTags.Length > 0)
          {
            int reportFlag = 0;
            int.TryParse(rowsPTags[0]["ReportFlag"].ToString(), out reportFlag);

            AddCapacityRow(ptag, rowsPTags[0].IsNull("Description") ? "" : rowsPTags[0]["Description"].ToString(), reportFlag, string.Empty, ref dataTable, ref table, ref pimsReport, ref numberFormatT, numCases);
          }
        }
      }
    }
  }
}
