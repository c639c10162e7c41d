/*
 * Table reports write each section's tables from a data source, which builds its TableDataList for
 * a given report and section.
 */
using System;
using PimsReporting;

namespace PimsReporting
{
    /// <summary>
    /// Interface of PimsReport.
    /// </summary>
    public interface IPimsTableReport : IPimsReport
    {
        void WriteSectionTables(String sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter);

        TableData CreateTableData(FixPositionColumnSpec[] columnSpecList);
    }

    public interface IPimsTableReportDataSrc : IPimsDataSource
    {
        TableDataList GetTableDataList(IPimsTableReport pimsReport, String sectionName); 
    }
}
