using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Summary description for PimsTableReportDataSrc.
    /// </summary>
    public abstract class PimsTableReportDataSrc : PimsDataSource, IPimsTableReportDataSrc
    {
        public PimsTableReportDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) : base(solutionInfos, solutionID, caseID)
        {
        }

        public PimsTableReportDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int[] caseIDs) : base(solutionInfos, solutionID, caseIDs)
        {
        }

        /// <summary>
        /// If the DataSource is a derived type of IPimsTableReportDataSrc, this method
        /// must be implemented to setup the tables data records and table formatting info that
        /// will be used to produce the table report.
        /// </summary>
        /// <param name="pimsReport">The parent type</param>
        /// <param name="sectionName"></param>
        /// <returns>TableDataList</returns>
        public abstract TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName);
    }

    /// <summary>
    /// holds a material stream that is out of balance
    /// </summary>
    public class OutOfBalanceMaterial
    {
        private int periodID;
        private int streamID;
        private string tag;
        private string description;

        /// <summary>
        /// unique indentifier of the period data
        /// </summary>
        public int PeriodID
        {
            get
            {
                return this.periodID;
            }
            set
            {
                this.periodID = value;
            }
        }
        /// <summary>
        /// unique indentifier of the stream
        /// </summary>
        public int StreamID
        {
            get
            {
                return this.streamID;
            }
            set
            {
                this.streamID = value;
            }
        }
        /// <summary>
        /// name
        /// </summary>
        public string StreamName
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
        /// <summary>
        /// description
        /// </summary>
        public string StreamDesc
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }
    }

    /// <summary>
    /// holds a utility that is out of balance
    /// </summary>
    public class OutOfBalanceUtility
    {
        private int periodID;
        private int utilityID;
        private string tag;
        private string description;
        private double slack;

        /// <summary>
        /// unique indentifier of the period data
        /// </summary>
        public int PeriodID
        {
            get
            {
                return this.periodID;
            }
            set
            {
                this.periodID = value;
            }
        }
        /// <summary>
        /// unique indentifier of the utility
        /// </summary>
        public int UtilityID
        {
            get
            {
                return this.utilityID;
            }
            set
            {
                this.utilityID = value;
            }
        }
        /// <summary>
        /// name
        /// </summary>
        public string UtilityName
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
        /// <summary>
        /// description
        /// </summary>
        public string UtilityDesc
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }
        /// <summary>
        /// slack
        /// </summary>
        public double Slack
        {
            get
            {
                return this.slack;
            }
            set
            {
                this.slack = value;
            }
        }

    }
}
