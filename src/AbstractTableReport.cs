using System;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Base of the table reports: the solution, model and case reported, the solution
    /// information, the string lookup, the progress callback and the report file names.
    /// </summary>
    public abstract class AbstractTableReport : IPimsTableReport
    {
        protected int solutionID;
        protected int modelID;
        protected int caseID;
        protected StringLookupManager resManager = new StringLookupManager();
        private NotifyProgressDelegate notifyDelegate;

        public AbstractTableReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos)
        {
            this.solutionID = solutionID;
            this.modelID = modelID;
            this.caseID = caseID;
            SolutionInfoList = solutionInfos;
        }

        /// <summary>
        /// A report over several cases; -99 marks that it has no single case, as in
        /// PimsDataSource.
        /// </summary>
        public AbstractTableReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos)
            : this(solutionID, modelID, -99, solutionInfos)
        {
        }

        public List<PimsSolutionInfo> SolutionInfoList { get; private set; }

        public int SolutionID
        {
            get { return solutionID; }
            set { solutionID = value; }
        }

        public int ModelID
        {
            get { return modelID; }
            set { modelID = value; }
        }

        public int CaseID
        {
            get { return caseID; }
            set { caseID = value; }
        }

        public NotifyProgressDelegate NotifyDelegate
        {
            set { notifyDelegate = value; }
        }

        /// <summary>
        /// Sends a progress message (status 1) to the caller, if one listens.
        /// </summary>
        public void NotifyCaller(string message)
        {
            if (notifyDelegate != null)
                notifyDelegate(1, message);
        }

        /// <summary>
        /// The copyright line of the banners and sheet headers (at most 55 characters).
        /// </summary>
        public string Copyright
        {
            get { return Strings.Copyright; }
        }

        /// <summary>
        /// The report's name in the settings and in its file name; subclasses append their own.
        /// </summary>
        public virtual string SettingReportName
        {
            get { return ""; }
        }

        /// <summary>
        /// The file of a report section: the report's file in the model folder, with "_" and the
        /// section name appended when one is given, and the report's extension.
        /// </summary>
        public string FormReportSectionFile(string sectionName)
        {
            string fileName = SolutionInfoList[0].GetReportFilePathNoExt(solutionID, modelID, caseID, SettingReportName, false);
            if (!String.IsNullOrEmpty(sectionName))
                fileName += "_" + sectionName;
            return fileName + "." + FileExtension;
        }

        protected string GetResourceString(string key)
        {
            return resManager.GetString(key);
        }

        /// <summary>
        /// Lets a report rework the tables of a section before they are written; the list,
        /// null included, is returned as it is.
        /// </summary>
        protected virtual TableDataList FormatTableList(TableDataList tableList)
        {
            return tableList;
        }

        public abstract string FileExtension { get; }
        public abstract Type GetDataSourceType(string reportSection);
        public abstract string GetTitleText();
        public abstract void InitReport(IReportWriter reportWriter);
        public abstract void EndReport(IReportWriter reportWriter);
        public abstract void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter);
        public abstract TableData CreateTableData(FixPositionColumnSpec[] columnSpecList);
    }
}
