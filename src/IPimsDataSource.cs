/*
 * Declares a data source that runs named queries and filters their results by node. It links to
 * other data sources by index, with GetDataSourceRefType giving the type expected at each slot.
 * Report sections register and unregister themselves, and ReferenceCount tracks them.
 */
using System;
using System.Data;
using System.Collections;

namespace PimsReporting
{
    public interface IPimsDataSource
    {
        IDataReader PimsDataReader { get; set; }

        bool DoQuery(String queryName);
        DataRow[] DoNodeFiltering(String queryName, int nodeID, String extraFilter);

        String LastErrorString { get; }

        int DataSourceRefCount { get; }
        Type GetDataSourceRefType(int index);
        void SetDataSourceRef(int index, IPimsDataSource dataSourceRef);
        void AddReportSectionReference(ReportSectionInfo reportSection);
        void RemoveReportSectionReference(ReportSectionInfo reportSection);
        int ReferenceCount { get; }

        void PopulateDataSourceList(Hashtable dataSrcList, ReportSectionInfo reportSection);

        void ClearDataSet();
    }
}
