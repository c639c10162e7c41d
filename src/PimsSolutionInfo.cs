/*
 * Loads the stored results for one or more solutions from the results database into in-memory
 * lookup tables, then answers reporting questions from those tables. GetQueryString builds the SQL
 * text for a named query. By default it filters by the current solution ID and its selected cases;
 * once SetSolnCaseIds has stored solution/case pairs, it filters by those pairs instead. DoQuery
 * runs the query through the inherited data source and indexes the rows of the resulting table
 * into hashtables keyed by solution, case, model, period, mode or setting type. The getters then
 * read columns from the cached DataRows by position. When a key is absent they return a default
 * such as an empty string, -1 or null, or they throw where a missing row means the database is
 * inconsistent. A query must have been run before its getters return anything but defaults, and
 * most members lock the instance while they read the caches.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.IO;


namespace PimsReporting
{
	/// <summary>
	/// A class to access solution information in the PIMS results database
	/// </summary>
	public class PimsSolutionInfo : PimsDataSource
	{
		#region Fields
		/// <summary>
		/// Optional directory that GetReportFilePathNoExt puts in place of a model's stored home
		/// directory. Only the constructors set it. When it is null, as after the default
		/// constructor, the stored model path is used unchanged.
		/// </summary>
		private string WorkingDirectory { set; get; }

        /// <summary>
        /// Chooses the application-specific branches in report path and report name building and in
        /// IsAthenaChildModel. For example, a "######" suffix is only replaced by a padded case ID
        /// when this is not Apps.Athena.
        /// </summary>
        public Apps User { get; set; } //default to PIMS
		
		/// <summary>
		/// Highest period count over all stored solution/case pairs. It is raised while the
		/// PrPeriod rows are indexed in multiple-solution mode. periodCaseID and periodSolutionID
		/// record the pair that first reached it. In single-solution mode it stays 0, which
		/// NumberOfPeriods then reports.
		/// </summary>
		private int largestNumOfPeriods = 0;
		private int periodCaseID = 0;
		private int periodSolutionID = 0;
		/// <summary>
		/// Maps a solution ID, boxed from PrSolution column 0, to its first PrSolution DataRow.
		/// Every PrSolution getter reads from this table, by column: 1 version, 2 date, 3
		/// description, 4 global model ID, 6 user, 7 machine.
		/// </summary>
		private System.Collections.Hashtable solutions = new System.Collections.Hashtable(20);
		/// <summary>
		/// Holds, for each solution ID already present in solutions, the last later row with that
		/// ID. The getters always read the first row from solutions, never this one.
		/// </summary>
		private System.Collections.Hashtable solutionsDuplicate = new System.Collections.Hashtable(20);
		/// <summary>
		/// Two levels: solution ID to a Hashtable of model ID to PrModel row. The row columns are 2
		/// name, 3 home directory, 4 type, 5 tag, 6 description and 7 report flag. Within a
		/// solution the first row for a model ID is kept.
		/// </summary>
		private System.Collections.Hashtable solModels = new System.Collections.Hashtable(20);
		/// <summary>
		/// Two levels: solution ID to a Hashtable of depot ID to PrDepot row, read for tag (column
		/// 2) and description (column 3). Within a solution the first row for a depot ID is kept.
		/// </summary>
		private System.Collections.Hashtable solDepots = new System.Collections.Hashtable(20);
		/// <summary>
		/// Two levels: solution ID to a Hashtable of case ID to PrCase row. GetSolutionCaseIDs
		/// lists the inner keys.
		/// </summary>
		private System.Collections.Hashtable solCases = new System.Collections.Hashtable(20);
		/// <summary>
		/// Two levels: solution ID to a Hashtable of case ID to an ArrayList of PrPeriod rows in
		/// PeriodID order. The position in that list is the index taken by PeriodID, PeriodTag,
		/// PeriodDescription and PeriodDays.
		/// </summary>
		private System.Collections.Hashtable solCasePeriods = new System.Collections.Hashtable(20);
		/// <summary>
		/// Threshold for treating a penalty activity as zero. An Activity of 0.000005 is ignored,
		/// while 0.00002 marks a penalty.
		/// </summary>
		static double penaltyPricision = 0.00001;
		/// <summary>
		/// Holds (solution, case, model) keys that have at least one nonzero penalty in a
		/// non-negative period. Only the presence of a key matters.
		/// </summary>
		private MultiIntHashtable penaltyColl = new MultiIntHashtable(3);
		/// <summary>
		/// Maps a (solution, case, model) key to an ArrayList of OutOfBalanceMaterial entries, in
		/// stream report order.
		/// </summary>
		private MultiIntHashtable outOfBalMatCol = new MultiIntHashtable(3);
		/// <summary>
		/// Maps a (solution, case, model) key to an ArrayList of OutOfBalanceUtility entries, in
		/// utility report order.
		/// </summary>
		private MultiIntHashtable outOfBalUtilCol = new MultiIntHashtable(3);
		/// <summary>
		/// Maps a four-part key (solution, case, model, setting type ID) to a PrSetting row. The
		/// row holds text, integer, double and date values in columns 4 to 7.
		/// </summary>
		private MultiIntHashtable settingColl = new MultiIntHashtable(4);
		/// <summary>
		/// Maps a setting keyword to its PrSettingType row, with the type ID in column 0 and the
		/// data type in column 2. The typed setting getters start here to turn a keyword into a
		/// type ID.
		/// </summary>
		private System.Collections.Hashtable settingTypeColl =
			new System.Collections.Hashtable(2000);
		/// <summary>
		/// Two levels: solution ID to a Hashtable of node ID to PrNode row, read for VWBasis
		/// (column 2) and the dummy flag (column 3).
		/// </summary>
		private System.Collections.Hashtable solNodeVWBasis = new System.Collections.Hashtable(50);
		/// <summary>
		/// Maps a (solution, case, mode) key to its PrMode row. The mode getters build the same
		/// three-part key in the same order to find it.
		/// </summary>
		private MultiIntHashtable solCaseModes = new MultiIntHashtable(3);
		/// <summary>
		/// Holds the same PrPeriod rows as solCasePeriods, but reached by period ID rather than by
		/// position; GetPeriodInfoByPeriodID reads it.
		/// </summary>
		private MultiIntHashtable solCasePeriodMap =	//multiple key of solutionid, caseid and periodid
			new MultiIntHashtable(3);
		/// <summary>
		/// Maps a solution ID to an ArrayList of every node ID seen in PrNode rows, in query order.
		/// GetNodeIDs copies it out.
		/// </summary>
		private System.Collections.Hashtable solNodeIDs = new System.Collections.Hashtable();

        /// <summary>
        /// Maps a (solution, case, model) key to an ArrayList of PrEconomicSummary rows across all
        /// of that model's periods and summary types.
        /// </summary>
        private MultiIntHashtable econSummaryDataCol = new MultiIntHashtable(3);
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor. This data source is in run mode.
        /// </summary>
        public PimsSolutionInfo()
        {
            // With WorkingDirectory null, neither substitution branch in GetReportFilePathNoExt
            // applies, so report paths come from the stored model path.
            User = Apps.PIMS;
            WorkingDirectory = null;
        }

        /// <summary>
        /// Constructor with a working directory and the calling application.
        /// </summary>
        public PimsSolutionInfo(string workingDirectory, Apps user)
        {
            this.WorkingDirectory = workingDirectory;
            this.User = user;
        }
        #endregion

        #region Access Methods
        /// <summary>
        /// Reports the inherited flag that SetSolnCaseIds turns on. The flag decides whether
        /// GetQueryString filters by stored solution/case pairs or by the single current solution.
        /// </summary>
        public bool IsMultipleSolutions()
		{
			return isMultipleSolution;
		}

		/// <summary>
		/// Returns the stored pair array itself, the same reference that GetSolnCaseIds returns.
		/// DoQuery reads each entry as {caseID, solutionID}, that is, case first.
		/// </summary>
		public int[][] GetSolutionCaseIds()
		{
			return solutionCaseIds;
		}

		/// <summary>
		/// Write-once value: the setter assigns only while the current value is NONE. The first
		/// non-NONE value sticks and later assignments are ignored. Assigning NONE keeps the value
		/// open for a later setting.
		/// </summary>
		CaseComparisonType caseComparisonType = CaseComparisonType.NONE;
		internal CaseComparisonType CaseComparisonType
		{
			get
			{
				return caseComparisonType;
			}
			set
			{
				if (caseComparisonType == CaseComparisonType.NONE)
				{
					caseComparisonType = value;
				}
			}
		}
		/// <summary>
		/// DoQuery sets this to true when the PrSolution query returns a solution ID in more than
		/// one row. Nothing in this class sets it back to false.
		/// </summary>
		public bool ExistDuplicateSolutionId { get;private set; }
		internal BasisType Basis { get; set; }

		internal string UomText { get; set; }
		internal string UomTextGas { get; set; }
		/// <summary>
		/// Builds a rate unit from UomText. With UomText "BBL" the result is "BBL/Day", or
		/// "BBL/Period" when CaseComparisonType is NAME_MODEL_COMP.
		/// </summary>
		internal string UomRateText
		{
			get
			{
				string per = "Day";
				if (CaseComparisonType == CaseComparisonType.NAME_MODEL_COMP)
				{
					per = "Period";
				}
				return UomText + "/" + per;
			}
		}

		/// <summary>
		/// Reads largestNumOfPeriods, which only the multiple-solution pass in DoQuery raises.
		/// </summary>
		public int NumberOfPeriods
		{
			get { return largestNumOfPeriods; }
		}
		#endregion

		#region Get Query
		/// <summary>
		/// Builds the SQL for one named query; a name not listed here yields an empty string. In
		/// multiple-solution mode the WHERE clause ends with SolnClause for tables filtered only by
		/// solution, or with SolnCaseClause for tables that also have a CaseID. Otherwise it ends
		/// with SolutionID equal to the current solutionID, plus CaseClause for the case tables.
		/// DoQuery and the getters read the SELECT columns by position, so changing their order
		/// changes what every getter returns.
		/// </summary>
		protected override string GetQueryString(string queryName)
		{
			StringBuilder query = new StringBuilder(700);

			#region query PrSolution
			if (queryName == "PrSolution")
			{
				// Positions used by the PrSolution getters: 1 SystemVersion, 2 DateTime, 3
				// Description, 4 ModelID (the global model), 6 UserName and 7 MachineName.
				query.Append("SELECT SolutionID, SystemVersion, DateTime, Description, ModelID,");
				query.Append(" CompanyName, UserName, MachineName FROM PrSolution WHERE ");

			    if (isMultipleSolution)
			    {
			        query.Append(SolnClause());
			    }
			    else
			    {
			        query.Append("SolutionID=" + solutionID);
			    }
			}
			#endregion quert PrSolution
			
			#region query PrModel
			if (queryName == "PrModel")
			{
				// Positions used by the model getters: 2 ModelName, 3 HomeDirectory, 4
				// ModelTypeID, 5 Tag, 6 Description and 7 ReportFlag.
				query.Append("SELECT SolutionID, ModelID, ModelName, HomeDirectory, ModelTypeID, Tag,");
				query.Append(" Description, ReportFlag FROM PrModel WHERE ");

			    if (isMultipleSolution)
			    {
			        query.Append(SolnClause());
			    }
			    else
			    {
			        query.Append("SolutionID=" + solutionID);
			    }
			}
			#endregion query PrModel
			
			#region query PrDepot
			if (queryName == "PrDepot")
			{
				query.Append("SELECT SolutionID, DepotID, Tag, Description FROM PrDepot WHERE ");

			    if (isMultipleSolution)
			    {
			        query.Append(SolnClause());
			    }
			    else
			    {
			        query.Append("SolutionID=" + solutionID);
			    }
			}
			#endregion query PrDepot
			
			#region query PrMode
			if (queryName == "PrMode")
			{
				query.Append("SELECT SolutionID, CaseID, ModeID, Tag, Description, DummyFlag FROM PrMode WHERE ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause());
                }
                else
                {
                    // PrMode rows belong to cases, so the single-solution filter also narrows the
                    // rows to the selected cases through CaseClause.
                    query.Append("SolutionID=" + solutionID);
                    query.Append(CaseClause());
                }
			}
			#endregion query PrMode
			
			#region query PrCase
			if (queryName == "PrCase")
			{
				// Positions read elsewhere: 3 ObjectiveFunction, 4 status ID, 8 OptimizerVersion,
				// 9 status description, 10 to 29 NOTE01 to NOTE20. LimitedByMinMax is read by
				// name.
				query.Append("SELECT PrCase.SolutionID, PrCase.CaseID, PrCase.Description,");
				query.Append(" PrCase.ObjectiveFunction, PrCase.SolutionStatus, PrCase.Passes,");
				query.Append(" PrCase.PropOutofTolerance, PrCase.DistrOutofTolerance, PrCase.OptimizerVersion,");
				query.Append(" PrSolutionStatus.Description, PrCase.NOTE01, PrCase.NOTE02,");
				query.Append(" PrCase.NOTE03, PrCase.NOTE04, PrCase.NOTE05, PrCase.NOTE06, PrCase.NOTE07,");
				query.Append(" PrCase.NOTE08, PrCase.NOTE09, PrCase.NOTE10, PrCase.NOTE11, PrCase.NOTE12, ");
				query.Append(" PrCase.NOTE13, PrCase.NOTE14, PrCase.NOTE15, PrCase.NOTE16, PrCase.NOTE17, ");
				query.Append(" PrCase.NOTE18, PrCase.NOTE19, PrCase.NOTE20, PrCase.LimitedByMinMax ");
				query.Append(" FROM PrCase, PrSolutionStatus");
				// The equality join with PrSolutionStatus supplies the status text in column 9. A
				// case whose status ID has no match in that table returns no row, and so drops out
				// of every case lookup.
				query.Append(" WHERE PrCase.SolutionStatus=PrSolutionStatus.StatusID AND ");
			    if (isMultipleSolution)
			    {
			        // The table name qualifies the solution and case columns because this
			        // statement reads from two tables.
			        query.Append(SolnCaseClause("PrCase", "PrCase"));
			    }
			    else
			    {
			        query.Append("PrCase.SolutionID=" + solutionID);
			        query.Append(CaseClause("PrCase"));
			    }
			}
			#endregion query PrCase
			
			#region query PrPeriod
			if (queryName == "PrPeriod")
			{
				query.Append("SELECT SolutionID, CaseID, PeriodID, Tag, Description, Days FROM PrPeriod");
				// Only periods flagged for reporting are read. The ORDER BY below fixes the
				// positional order that the index-based period getters depend on.
				query.Append(" WHERE ReportFlag > 0 AND ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause());
                }
                else
                {
                    query.Append("SolutionID=" + solutionID);
                    query.Append(CaseClause());
                }

				query.Append(" ORDER BY PeriodID");
			}
			#endregion query PrPeriod
			
			#region query SolutionPenalty
			if (queryName == "SolutionPenalty")
			{
				// PeriodID, PenaltyTypeID and the tags are selected, but DoQuery keys penalties
				// only by solution, case and model, after filtering on PeriodID and Activity.
				query.Append("SELECT SolutionID, CaseID, PeriodID, ModelID, PenaltyTypeID, Activity, Tag1, Tag2 FROM PrPenalty WHERE ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause());
                }
                else
                {
                    query.Append("SolutionID=" + solutionID);
                    query.Append(CaseClause());
                }
			}
			#endregion query SolutionPenalty
			
			#region query OutBalanceMaterial
			if (queryName == "OutBalanceMaterial")
			{
				query.Append("SELECT PrMaterialBalance.SolutionID, PrMaterialBalance.CaseID, PrMaterialBalance.PeriodID,");
				query.Append(" PrMaterialBalance.ModelID, PrMaterialBalance.StreamID, PrMaterialBalance.Activity,");
				query.Append(" PrMaterialBalance.Slack, PrMaterialBalance.MarginalValue, PrMaterialBalance.VWBasisID,");
				// Column 10 is the stream's ReportTag, which DoQuery requires to be non-null, and
				// column 11 is its Description, which may be null.
				query.Append(" PrMaterialBalance.OutofBalanceFlag, PrStream.ReportTag, PrStream.Description FROM");
				query.Append(" PrMaterialBalance, PrStream WHERE PrMaterialBalance.SolutionID=PrStream.SolutionID AND");
				query.Append(" PrMaterialBalance.CaseID=PrStream.CaseID AND PrMaterialBalance.ModelID=PrStream.NodeID AND");
				// The joins match each balance row to its stream within the same solution, case
				// and node. Only rows with a nonzero OutofBalanceFlag are returned.
				query.Append(" PrMaterialBalance.StreamID=PrStream.StreamID AND PrMaterialBalance.OutofBalanceFlag <> 0 AND ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause("PrMaterialBalance", "PrMaterialBalance")); 
                }
                else
                {
                    query.Append("PrMaterialBalance.SolutionID=" + solutionID);
                    query.Append(CaseClause("PrMaterialBalance"));
                }

                // Report order carries through to the per-model lists, because DoQuery appends in
                // row order.
                query.Append(" ORDER BY PrStream.ReportOrder");
			}
			#endregion query OutBalanceMaterial
			
			#region query OutBalanceUtility
			if (queryName == "OutBalanceUtility")
			{
				query.Append("SELECT PrUtilityBalance.SolutionID, PrUtilityBalance.CaseID, PrUtilityBalance.PeriodID,");
				query.Append(" PrUtilityBalance.ModelID, PrUtilityBalance.UtilityID, PrUtilityBalance.Activity,");
				query.Append(" PrUtilityBalance.Slack, PrUtilityBalance.MarginalValue, PrUtilityBalance.VWBasisID,");
				// Column 10 is the utility Tag and column 11 its Description. DoQuery reads the
				// slack by column name rather than by position.
				query.Append(" PrUtilityBalance.OutofBalanceFlag, PrUtility.Tag, PrUtility.Description, PrUtilityBalance.Slack FROM");
				query.Append(" PrUtilityBalance, PrUtility WHERE PrUtilityBalance.SolutionID=PrUtility.SolutionID AND");
				query.Append(" PrUtilityBalance.CaseID=PrUtility.CaseID AND PrUtilityBalance.ModelID=PrUtility.ModelID AND");
				query.Append(" PrUtilityBalance.UtilityID=PrUtility.UtilityID AND PrUtilityBalance.OutofBalanceFlag <> 0 AND ");

			    if (isMultipleSolution)
			    {
			        query.Append(SolnCaseClause("PrUtilityBalance", "PrUtilityBalance"));
			    }
			    else
			    {
			        query.Append("PrUtilityBalance.SolutionID=" + solutionID);
			        query.Append(CaseClause("PrUtilityBalance"));
			    }

			    // Each per-model utility list comes out in the utility's ReportOrder.
			    query.Append(" ORDER BY PrUtility.ReportOrder");
			}
			#endregion query OutBalanceUtility
			
			#region query PrSetting
			if (queryName == "PrSetting")
			{
				// Each typed setting getter reads one value column: TextValue (4), IntegerValue
				// (5), DoubleValue (6) or DateValue (7), according to the keyword's DataTypeID.
				query.Append("SELECT SolutionID, CaseID, ModelID, SettingTypeID, TextValue, IntegerValue,");
				query.Append(" DoubleValue, DateValue FROM PrSetting WHERE ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause());
                }
                else
                {
                    query.Append("SolutionID=" + solutionID);
                    query.Append(CaseClause());
                }
			}
			#endregion query PrSetting
			
			#region query PrSettingType
			if (queryName == "PrSettingType")
			{
				// Setting types do not depend on the solution, so this query has no WHERE clause.
				query.Append("SELECT SettingTypeID, Keyword, DataTypeID FROM PrSettingType");
			}
			#endregion query PrSettingType

			#region query PrNode
			if (queryName == "PrNode")
			{
				query.Append("SELECT SolutionID, NodeID, VWBasisID, DummyFlag FROM PrNode WHERE ");

			    if (isMultipleSolution)
			    {
			        query.Append(SolnClause());
			    }
			    else
			    {
			        query.Append("SolutionID=" + solutionID);
			    }

			    // Nodes with the lowest DummyFlag value come first, then nodes in NodeID order.
			    // GetNodeIDs returns IDs in this same order.
			    query.Append(" ORDER BY DummyFlag, NodeID");
			}
			#endregion query PrNode

            #region query PrEconomicSummary
            if (queryName == "PrEconomicSummary")
            {
                // The aliases name the columns, but DoQuery and GetEconomicSummaryObjFunction read
                // them by position: 2 PeriodID, 3 ModelID and 5 Activity.
                query.Append("SELECT PrEconomicSummary.SolutionID as SolutionID, PrEconomicSummary.CaseID as CaseID, PrEconomicSummary.PeriodID as PeriodID,");
                query.Append(" PrEconomicSummary.ModelID as ModelID, PrEconomicSummary.EconomicSummaryTypeID as TypeID, PrEconomicSummary.Activity as Activity,");
                query.Append(" PrEconomicSummaryType.Description as Description ");
                query.Append(" FROM PrEconomicSummary, PrEconomicSummaryType ");
                query.Append(" WHERE ");
                query.Append(" PrEconomicSummaryType.EconomicSummaryTypeID=PrEconomicSummary.EconomicSummaryTypeID AND ");

                if (isMultipleSolution)
                {
                    query.Append(SolnCaseClause("PrEconomicSummary", "PrEconomicSummary"));
                }
                else
                {
                    query.Append("PrEconomicSummary.SolutionID=" + solutionID);
                    query.Append(CaseClause("PrEconomicSummary"));
                }
            }
            #endregion
            return query.ToString();
		}

        #region Model Updates

        /// <summary>
        /// Returns an extra AND condition that limits CaseID to the selected cases, or an empty
        /// string when caseIDs is empty, so that every case of the solution is read. A non-empty
        /// tableName qualifies the column. For "PrCase" the text begins " AND PrCase.CaseID in" and
        /// continues with whatever CaseIdClausePart returns for the current solutionID.
        /// </summary>
        private string CaseClause(string tableName = null)
        {
            var result = String.Empty;

            if (caseIDs.Length > 0)
            {
                string dotTableName = String.IsNullOrEmpty(tableName) ? String.Empty : tableName + ".";
                result = " AND " + dotTableName + "CaseID in" + CaseIdClausePart(solutionID);
            }

            return result;

        }
        #endregion

        #endregion Get Query

        #region Get Data

        /// <summary>
        /// Runs the named query through the inherited data source. On success it rebuilds the
        /// matching cache from dataSet.Tables[queryName]. Each branch clears its own cache first,
        /// so running a query again replaces its entries rather than adding to them. Holding the
        /// instance lock makes getters, which also lock the instance, wait until a cache is fully
        /// rebuilt. The dataSet lock guards the shared DataSet while its rows are read. The base
        /// result is returned unchanged, so false means no cache was touched.
        /// </summary>
        public override bool DoQuery(string queryName)
		{
			bool r = false;
			lock (this)
			{
				r = base.DoQuery(queryName);
				if (r)
				{
					lock(dataSet)
					{
						#region query PrSolution
						if (queryName == "PrSolution")
						{
							solutions.Clear();
							solutionsDuplicate.Clear();
							// The table is looked up by the query name, so the table name and the
							// query name used in GetQueryString must match.
							DataTable solutionInfoTable = dataSet.Tables[queryName];
							foreach (DataRow dataRow in solutionInfoTable.Rows)
							{
								if (!dataRow.IsNull(0))
								{
								    // The first row for a solution ID is the one used by the
								    // getters. Later rows set the duplicate flag and go to a side
								    // table, which keeps the last later row for that ID.
								    if (!solutions.Contains(dataRow[0]))
								    {
								        solutions.Add(dataRow[0], dataRow);
								    }
							        else
							        {
							            ExistDuplicateSolutionId = true;
							            solutionsDuplicate[dataRow[0]] = dataRow;
							        }
								}
							}
						}
						#endregion query PrSolution
						
						#region query PrModel
						if (queryName == "PrModel")
						{
							solModels.Clear();
							DataTable solModelTable = dataSet.Tables[queryName];
							foreach (DataRow dataRow in solModelTable.Rows)
							{
								// Rows without a solution ID or model ID cannot be keyed and are
								// skipped.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1))
								{
									// These unboxing casts need the key columns to arrive as
									// Int32; a column of another numeric type throws
									// InvalidCastException here.
									int solutionID = (int)dataRow[0];
									if (!solModels.ContainsKey(solutionID))
									{
										System.Collections.Hashtable newModels =
											new System.Collections.Hashtable(50);
										solModels.Add(solutionID, newModels);
									}
									System.Collections.Hashtable models
										= (System.Collections.Hashtable)solModels[solutionID];
									int modelID = (int)dataRow[1];
									// Keeps the first row for a model ID within a solution; later
									// duplicates are ignored.
									if (!models.ContainsKey(modelID))
										models.Add(modelID, dataRow);
								}
							}
						}
						#endregion query PrModel
						
						#region query PrDepot
						if (queryName == "PrDepot")
						{
							solDepots.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1))
								{
									int solutionID = (int)dataRow[0];
									if (!solDepots.ContainsKey(solutionID))
									{
										System.Collections.Hashtable newDepots =
											new System.Collections.Hashtable(50);
										solDepots.Add(solutionID, newDepots);
									}
									System.Collections.Hashtable depots
										= (System.Collections.Hashtable)solDepots[solutionID];
									int depotID = (int)dataRow[1];
									// Keeps the first row for a depot ID within a solution; later
									// duplicates are ignored.
									if (!depots.ContainsKey(depotID))
										depots.Add(depotID, dataRow);
								}
							}
						}
						#endregion query PrDepot
						
						#region query PrMode
						if (queryName == "PrMode")
						{
							solCaseModes.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								// All three key parts must be present. The DummyFlag in column 5
								// is checked later, by the mode getters.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2))
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int modeID = (int)dataRow[2];
									// The key order (solution, case, mode) must match the keys
									// built in GetModeTag, GetModeDescription and IsModeDummy, or
									// their lookups fail.
									MultipleIntegerKey key = new MultipleIntegerKey(3);
									key.SetValue(0, solutionID);
									key.SetValue(1, caseID);
									key.SetValue(2, modeID);
									solCaseModes.Add(key, dataRow);
								}
							}
						}
						#endregion query PrMode
						
						#region query PrCase
						if (queryName == "PrCase")
						{
							solCases.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1))
								{
									int solutionID = (int)dataRow[0];
									if (!solCases.ContainsKey(solutionID))
									{
										System.Collections.Hashtable newCasePrimarys =
											new System.Collections.Hashtable(50);
										solCases.Add(solutionID, newCasePrimarys);
									}
									System.Collections.Hashtable casePrimarys
										= (System.Collections.Hashtable)solCases[solutionID];
									int caseID = (int)dataRow[1];
									// Keeps the first row for a case ID within a solution, so a
									// repeated case does not replace the stored row.
									if (!casePrimarys.ContainsKey(caseID))
										casePrimarys.Add(caseID, dataRow);
								}
							}
						}
						#endregion query PrCase
						
						#region query PrPeriod
						if (queryName == "PrPeriod")
						{
							// Both period indexes are cleared together so that position-based and
							// ID-based lookups describe the same rows.
							solCasePeriods.Clear();
							solCasePeriodMap.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2))
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int periodID = (int)dataRow[2];
									if (!solCasePeriods.ContainsKey(solutionID))
									{
										System.Collections.Hashtable newCasePeriodRs =
											new System.Collections.Hashtable(100);
										solCasePeriods.Add(solutionID, newCasePeriodRs);
									}
									System.Collections.Hashtable casePeriodRs
										= (System.Collections.Hashtable)solCasePeriods[solutionID];
									System.Collections.ArrayList periodRs =
										null;
									if (!casePeriodRs.ContainsKey(caseID))
									{
										periodRs = new System.Collections.ArrayList(100);
										casePeriodRs.Add(caseID, periodRs);
									}
									else
									{
										periodRs = (System.Collections.ArrayList)casePeriodRs[caseID];
									}
									// Rows arrive in PeriodID order, so appending keeps each
									// case's list ordered. Each row's position becomes its index
									// for the period getters.
									periodRs.Add(dataRow);
									MultipleIntegerKey mk = new MultipleIntegerKey(3);
									mk.SetValue(0, solutionID);
									mk.SetValue(1, caseID);
									mk.SetValue(2, periodID);
									solCasePeriodMap.Add(mk, dataRow);
								}
							}

							// Each stored pair is {caseID, solutionID}, so [i][1] is passed as the
							// solution and [i][0] as the case. For example, pairs {1,7} with 3
							// periods and {2,8} with 5 periods leave 5, case 2 and solution 8. A
							// pair with no periods gives -1 and never wins, and an equal count
							// does not replace an earlier pair.
							if (IsMultipleSolution)
							{
								for(int i = 0; i < solutionCaseIds.Length; i++)
								{
									int num = PeriodNumber(solutionCaseIds[i][1], solutionCaseIds[i][0]);
									if (num > largestNumOfPeriods)
									{
										largestNumOfPeriods = num;
										periodCaseID = solutionCaseIds[i][0];
										periodSolutionID = solutionCaseIds[i][1];
									}
								}
							}
						}
						#endregion query PrPeriod
						
						#region query SolutionPenalty
						if (queryName == "SolutionPenalty")
						{
							penaltyColl.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								// A row counts when its keys and Activity are present, its period
								// ID is zero or more, and the absolute Activity exceeds
								// penaltyPricision. For example, -0.002 counts, while 0.000001
								// does not.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2) &&
									!dataRow.IsNull(3) && !dataRow.IsNull(5) && ((int)dataRow[2])>=0 &&
									Math.Abs((double)dataRow[5]) > penaltyPricision)
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int modelID = (int)dataRow[3];
									// Period and penalty type are not part of the key, so any
									// qualifying row marks the whole solution, case and model.
									MultipleIntegerKey key = new MultipleIntegerKey(3);
									key.SetValue(0, solutionID);
									key.SetValue(1, caseID);
									key.SetValue(2, modelID);
									// The key is stored as its own value because HasPenalty only
									// tests whether the key is present.
									penaltyColl.Add(key, key);
								}
							}
						}
						#endregion query SolutionPenalty
						
						#region query OutBalanceMaterial
						if (queryName == "OutBalanceMaterial")
						{
							outOfBalMatCol.Clear();
							System.Collections.ArrayList byCase = null;
							OutOfBalanceMaterial outOfBal = null;
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								// Rows need their key columns, StreamID and ReportTag. Rows with a
								// negative period ID are left out.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2) &&
									!dataRow.IsNull(3) && !dataRow.IsNull(4) && !dataRow.IsNull(10)
									&& ((int)dataRow[2])>=0)
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int modelID = (int)dataRow[3];
									int periodID = (int)dataRow[2];
									MultipleIntegerKey key = new MultipleIntegerKey(3);
									key.SetValue(0, solutionID);
									key.SetValue(1, caseID);
									key.SetValue(2, modelID);
									// The first row for a key creates its list and later rows
									// append to it. A model's list therefore holds one entry per
									// out-of-balance stream and period, in report order.
									if (!outOfBalMatCol.ContainsKey(key))
									{
										byCase = new System.Collections.ArrayList(30);
										outOfBalMatCol.Add(key, byCase);
									}
									else
									{
										byCase = (System.Collections.ArrayList)outOfBalMatCol[key];
									}
									outOfBal = new OutOfBalanceMaterial();
									outOfBal.PeriodID = periodID;
									outOfBal.StreamID = (int)dataRow[4];
									outOfBal.StreamName = (string)dataRow[10];
									// A null stream description is stored as an empty string, so
									// readers need no null check.
									if (!dataRow.IsNull(11))
										outOfBal.StreamDesc = (string)dataRow[11];
									else
										outOfBal.StreamDesc = "";
									byCase.Add(outOfBal);
								}
							}
						}
						#endregion query OutBalanceMaterial
						
						#region query OutBalanceUtility
						if (queryName == "OutBalanceUtility")
						{
							outOfBalUtilCol.Clear();
							System.Collections.ArrayList byCase = null;
							OutOfBalanceUtility outOfBal = null;
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								// The same filter as for materials applies: key columns, UtilityID
								// and Tag must be present, and the period ID must not be negative.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2) &&
									!dataRow.IsNull(3) && !dataRow.IsNull(4) && !dataRow.IsNull(10)
									&& ((int)dataRow[2])>=0)
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int modelID = (int)dataRow[3];
									int periodID = (int)dataRow[2];
									MultipleIntegerKey key = new MultipleIntegerKey(3);
									key.SetValue(0, solutionID);
									key.SetValue(1, caseID);
									key.SetValue(2, modelID);
									if (!outOfBalUtilCol.ContainsKey(key))
									{
										byCase = new System.Collections.ArrayList(30);
										outOfBalUtilCol.Add(key, byCase);
									}
									else
									{
										byCase = (System.Collections.ArrayList)outOfBalUtilCol[key];
									}
									outOfBal = new OutOfBalanceUtility();
									outOfBal.PeriodID = periodID;
									outOfBal.UtilityID = (int)dataRow[4];
									outOfBal.UtilityName = (string)dataRow[10];
									if (!dataRow.IsNull(11))
										outOfBal.UtilityDesc = (string)dataRow[11];
									else
										outOfBal.UtilityDesc = "";
									// The slack is read by column name; a null slack is stored as
									// 0.
									if (!dataRow.IsNull("Slack"))
									{
										outOfBal.Slack = (double)dataRow["Slack"];
									}
									else
									{
										outOfBal.Slack = 0;
									}
									byCase.Add(outOfBal);
								}
							}
						}
						#endregion query OutBalanceUtility
						
						#region query PrSetting
						if (queryName == "PrSetting")
						{
							settingColl.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								// Settings are keyed by all four IDs; the whole row is kept so
								// that each typed getter can pick its value column.
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2) &&
									!dataRow.IsNull(3))
								{
									int solutionID = (int)dataRow[0];
									int caseID = (int)dataRow[1];
									int modelID = (int)dataRow[2];
									int settingTypeID = (int)dataRow[3];
									MultipleIntegerKey key =
										new MultipleIntegerKey(4);
									key.SetValue(0, solutionID);
									key.SetValue(1, caseID);
									key.SetValue(2, modelID);
									key.SetValue(3, settingTypeID);
									settingColl.Add(key, dataRow);
								}
							}
						}
						#endregion query PrSetting
						
						#region query PrSettingType
						if (queryName == "PrSettingType")
						{
							settingTypeColl.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							foreach (DataRow dataRow in tbl.Rows)
							{
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1))
								{
									string keyword = (string)dataRow[1];
									// When a keyword repeats, the first row is kept, so a keyword
									// always resolves to a single type ID.
									if (!settingTypeColl.ContainsKey(keyword))
									{
										settingTypeColl.Add(keyword, dataRow);
									}
								}
							}
						}
						#endregion query PrSettingType

						#region query PrNode
						if (queryName == "PrNode")
						{
							solNodeVWBasis.Clear();
							DataTable tbl = dataSet.Tables[queryName];
							System.Collections.Hashtable nodeVWBasis = null;
							foreach (DataRow dataRow in tbl.Rows)
							{
								if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2))
								{
									int solutionID = (int)dataRow[0];
									int nodeID = (int)dataRow[1];
									System.Collections.ArrayList allNodeIDs =
										null;
									// VWBasisID is unboxed as a short, so this column must arrive
									// as Int16.
									short vwBasisID = (short)dataRow[2];
									if (!solNodeVWBasis.ContainsKey(solutionID))
									{
										nodeVWBasis = new System.Collections.Hashtable(50);
										solNodeVWBasis.Add(solutionID, nodeVWBasis);
									}
									else
									{
										nodeVWBasis = (System.Collections.Hashtable)
											solNodeVWBasis[solutionID];
									}
									// Keeps the first row per node. IsNodeDummy and GetVWBasisID
									// read from this row.
									if (!nodeVWBasis.ContainsKey(nodeID))
									{
										nodeVWBasis.Add(nodeID, dataRow);
									}
									if (!solNodeIDs.Contains(solutionID))
									{
										allNodeIDs = new System.Collections.ArrayList();
										solNodeIDs.Add(solutionID, allNodeIDs);
									}
									else
									{
										allNodeIDs = (System.Collections.ArrayList)
											solNodeIDs[solutionID];
									}
									// Every qualifying row appends its node ID, in the
									// DummyFlag-then-NodeID order of the query.
									allNodeIDs.Add(nodeID);
								}
							}
						}
						#endregion query PrNode

                        #region query economic summary
                        if (queryName == "PrEconomicSummary")
                        {
                            econSummaryDataCol.Clear();
                            System.Collections.ArrayList byCase = null;
                            DataTable tbl = dataSet.Tables[queryName];
                            foreach (DataRow dataRow in tbl.Rows)
                            {
                                // Rows need all key columns, the summary type and Activity, and a
                                // period ID of zero or more.
                                if (!dataRow.IsNull(0) && !dataRow.IsNull(1) && !dataRow.IsNull(2) &&
                                    !dataRow.IsNull(3) && !dataRow.IsNull(4) && !dataRow.IsNull(5) && ((int)dataRow[2]) >= 0)
                                {
                                    int solutionID = (int)dataRow[0];
                                    int caseID = (int)dataRow[1];
                                    int modelID = (int)dataRow[3];
                                    MultipleIntegerKey key = new MultipleIntegerKey(3);
                                    key.SetValue(0, solutionID);
                                    key.SetValue(1, caseID);
                                    key.SetValue(2, modelID);
                                    if (!econSummaryDataCol.ContainsKey(key))
                                    {
                                        byCase = new System.Collections.ArrayList(30);
                                        econSummaryDataCol.Add(key, byCase);
                                    }
                                    else
                                    {
                                        byCase = (System.Collections.ArrayList)econSummaryDataCol[key];
                                    }
                                    // The whole row is kept so that GetEconomicSummaryObjFunction
                                    // can later read PeriodID (2) and Activity (5).
                                    byCase.Add(dataRow);
                                }
                            }
                        }
                        #endregion query economic summary
                    }
				}
			}
			return r;
		}
        #endregion get data

        #region PrCaseTable
        /// <summary>
        /// Gets PrCaseTable Row Count
        /// </summary>
        public override int DataSourceRefCount
		{
			// Always zero, and GetDataSourceRefType returns null for any index, so this source
			// exposes no references.
			get { return 0; }
		}
		/// <summary>
		/// Gets Data Source Reference at Index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override Type GetDataSourceRefType(int index)
		{
			return null;
        }
        #endregion PrCaseTable

        #region PrSolution
        /// <summary>
		/// The system version when the solution was stored. An empty string if no solution data is in
		/// the data store.
		/// </summary>
		/// <returns></returns>
		public string GetSystemVersion(int solutionID)
		{
			// Reads column 1 of the first PrSolution row for the ID. An unknown solution or a null
			// value gives an empty string.
			lock(this)
			{
                string systemVersion = "";
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];
					if (dataRow!=null && !dataRow.IsNull(1))
					{
                        systemVersion = (string)dataRow[1];
					}
				}
                return systemVersion;
            }
		}
		
		/// <summary>
		/// The date when the solution was stored. DateTime.Now if no solution exist.
		/// </summary>
		/// <returns></returns>
		public DateTime GetSolutionDateTime(int solutionID)
		{
			lock(this)
			{
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];

					if (dataRow!=null && !dataRow.IsNull(2))
					{
                        return (DateTime)dataRow[2];
                    }
				}
                // Falls back to the current time rather than a fixed marker, so the returned value
                // alone does not show that the solution is missing.
                return DateTime.Now;
			}
		}
		
		/// <summary>
		/// Retrieves the description in Solution Information. An empty string if not found
		/// or no solution exist.
		/// </summary>
		/// <returns></returns>
		public string GetSolutionDescription(int solutionID)
		{
			// Reads column 3 of the first PrSolution row. An unknown solution or a null
			// description gives an empty string.
			lock(this)
			{
				string desc = "";
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];

					if (dataRow!=null && !dataRow.IsNull(3))
					{
                        desc = (string)dataRow[3];
					}
				}
				return desc;
			}
		}



        /// <summary>
		/// Retrieves the company info in Solution Information. Always an empty string.
		/// </summary>
		/// <returns></returns>
        public string GetCompanyName(int solutionID)
        {
            // Returns an empty string for any solutionID; column 5 of the PrSolution row is not
            // consulted.
            lock (this)
            {
                string desc = "";
                return desc;
            }
        }
		/// <summary>
		/// Retrieves the computer name on which the data is set. An empty string if not found
		/// or no solution exist.
		/// </summary>
		/// <returns></returns>
		public string GetMachineName(int solutionID)
		{
			// Reads column 7 of the first PrSolution row, or returns an empty string.
			lock(this)
			{
				string desc = "";
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];

					if (dataRow!=null && !dataRow.IsNull(7))
					{
						desc = (string)dataRow[7];
					}
				}
				return desc;
			}
		}
		/// <summary>
		/// Retrieves user name associated with the data. An empty string if not found
		/// or no solution exist.
		/// </summary>
		/// <returns></returns>
		public string GetUserName(int solutionID)
		{
			// Reads column 6 of the first PrSolution row, or returns an empty string.
			lock(this)
			{
				string u = "";
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];

					if (dataRow!=null && !dataRow.IsNull(6))
					{
						u = (string)dataRow[6];
					}
				}
				return u;
			}
		}
		/// <summary>
		/// Retrieves global model ID. -1 if global model does not exist or no solution exist.
		/// </summary>
		/// <returns></returns>
		public int GetGlobalModelID(int solutionID)
		{
			// The global model ID comes from column 4 of the PrSolution row; -1 marks an unknown
			// solution or a null value. GetModelType, GetReportFileNameNoExt and
			// GetReportFilePathNoExt use this ID to find the global model's row and settings.
			lock(this)
			{
				int modelID = -1;
				if (solutions.ContainsKey(solutionID))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solutions[solutionID];

					if (dataRow!=null && !dataRow.IsNull(4))
					{
						modelID = (int)dataRow[4];
					}
				}
				return modelID;
			}
		}
		#endregion

		#region PrModel
		/// <summary>
		/// Gets a model propery of Model Name.
		/// </summary>
		/// <param name="solutionID">The Solution ID</param>
		public string GetModelName(int solutionID, int modelID)
		{
			// Looks the model up under its solution and reads ModelName (column 2). A missing
			// solution, model or value gives an empty string.
			lock(this)
			{
				string modelName = "";
				if (solModels.ContainsKey(solutionID))
				{
					System.Collections.Hashtable models =
						(System.Collections.Hashtable)solModels[solutionID];
					if (models!=null && models.ContainsKey(modelID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];

						if (dataRow!=null && !dataRow.IsNull(2))
						{
							modelName = (string)dataRow[2];
						}
					}
				}
                return modelName;
            }
		}

        /// <summary>
		/// Gets a model propery of Model Tag.
		/// </summary>
		/// <param name="solutionID">The Solution ID</param>
		public string GetModelTag(int solutionID, int modelID)
		{
			// Reads Tag (column 5) of the model row, or returns an empty string.
			lock(this)
			{
				string tag = "";
				if (solModels.ContainsKey(solutionID))
				{
					System.Collections.Hashtable models =
						(System.Collections.Hashtable)solModels[solutionID];
					if (models!=null && models.ContainsKey(modelID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];

						if (dataRow!=null && !dataRow.IsNull(5))
						{
							tag = (string)dataRow[5];
						}
					}
				}
				return tag;
			}
		}
		/// <summary>
		/// The model type.
		/// </summary>
		/// <param name="solutionID">Request model property from.</param>
		public ModelType GetModelType(int solutionID)
		{
			// Finds the PrModel row of the solution's global model and casts its Int16 ModelTypeID
			// to ModelType. Unlike the string getters, this one throws with
			// InconsistencyInResultsDatabase when the solution has no models or the global model
			// ID is not among them. IsPeriodic and IsLocal depend on it.
			lock(this)
			{
				int gModelID = GetGlobalModelID(solutionID);
				if (!solModels.ContainsKey(solutionID))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				if (!models.ContainsKey(gModelID))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				System.Data.DataRow dataRow = (System.Data.DataRow)models[gModelID];

				ModelType t = (ModelType)((short)dataRow[4]);
                return t;
			}
		}
		/// <summary>
		/// Gets a model's report flag.
		/// </summary>
		public int GetReportFlag(int solutionID, int modelID)
		{
			// Returns ReportFlag (column 7), widened from Int16 to int. An unknown solution or
			// model throws rather than returning a default.
			lock (this)
			{
				if (!solModels.ContainsKey(solutionID))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				if (!models.ContainsKey(modelID))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];

				return (int)((short)dataRow[7]);
			}
		}

        /// <summary>
        /// Global Model periodic or not
        /// </summary>
        public bool IsPeriodic(int solutionID)
        {
            // Looks only at the global model's type, so every model of a solution gets the same
            // answer. Exceptions from GetModelType pass through.
            lock (this)
            {
                ModelType t = GetModelType(solutionID);
                if (t == ModelType.MultiPeriod ||
                        t == ModelType.MultiPeriodPlant)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        
        #region PrPeriod
        /// <summary>
        /// Number of Periods reported for CaseID. 
        /// For single period, returns 1 for valid case.
		/// For invalid SolutionID or CaseID, -1 is returned. 
        /// </summary>
        public int PeriodNumber(int solutionID, int caseID)
        {
			// A case is added to solCasePeriods only together with its first period row, so a
			// known case returns 1 or more. -1 marks an unknown solution or case.
			lock (this)
			{
				if (!solCasePeriods.ContainsKey(solutionID))
				{
					return -1;
				}
				System.Collections.Hashtable casePeriodRs =
					(System.Collections.Hashtable)solCasePeriods[solutionID];

				if (!casePeriodRs.ContainsKey(caseID))
				{
					return -1;
				}
				System.Collections.ArrayList periodRs =
					(System.Collections.ArrayList)casePeriodRs[caseID];
			
				return periodRs.Count;
			}
		}
		/// <summary>
		/// Period ID of the given index. 
		/// If no period is found, -1 is returned.
		/// </summary>
		public int PeriodID(int solutionID, int caseID, int index)
		{
			lock (this)
			{
				// Returns the PeriodID (column 2) at the given position in the case's
				// PeriodID-ordered list.
				DataRow dataRow = GetPeriodDataRowByIndex(solutionID, caseID, index);
				if (dataRow == null)
				{
					return -1;
				}
				return (int)dataRow[2];
			}
		}
		/// <summary>
		/// Shared by the positional period getters. The index is a position in the ordered list:
		/// with reportable periods 3, 5 and 9, index 1 is period 5. An index outside the list makes
		/// the ArrayList indexer throw ArgumentOutOfRangeException rather than return null.
		/// </summary>
		private DataRow GetPeriodDataRowByIndex(int solutionID, int caseID, int index)
		{
			lock(this)
			{
				if (solCasePeriods.ContainsKey(solutionID))
				{
					System.Collections.Hashtable casePeriodRs =
						(System.Collections.Hashtable)solCasePeriods[solutionID];

					if (casePeriodRs.ContainsKey(caseID))
					{
						System.Collections.ArrayList periodRs =
							(System.Collections.ArrayList)casePeriodRs[caseID];
					
						DataRow dataRow = (DataRow)periodRs[index];

						if (dataRow!=null)
						{
							return dataRow;
						}
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Period description of the given index. 
		/// If no period is found, an empty string is returned.
		/// </summary>
		public string PeriodDescription(int solutionID, int caseID, int index)
		{
			lock (this)
			{
				// An unknown solution or case gives an empty string, and so does a null
				// Description (column 4).
				DataRow dataRow = GetPeriodDataRowByIndex(solutionID, caseID, index);
				if (dataRow == null)
				{
					return "";
				}
				if (!dataRow.IsNull(4))
				{
					return (string)dataRow[4];
				}
				return "";
			}
		}
		/// <summary>
		/// Period tag of the given index. 
		/// If no period is found, an empty string is returned.
		/// </summary>
		public string PeriodTag(int solutionID, int caseID, int index)
		{
			lock (this)
			{
				// Reads Tag (column 3), with the same empty-string defaults as PeriodDescription.
				DataRow dataRow = GetPeriodDataRowByIndex(solutionID, caseID, index);
				if (dataRow == null)
				{
					return "";
				}
				if (!dataRow.IsNull(3))
				{
					return (string)dataRow[3];
				}
				return "";
			}
		}
		/// <summary>
		/// Days in period of the given index. 
		/// If no period is found, -1 is returned.
		/// </summary>
		public double PeriodDays(int solutionID, int caseID, int index)
		{
			lock (this)
			{
				DataRow dataRow = GetPeriodDataRowByIndex(solutionID, caseID, index);
				if (dataRow == null)
				{
					// -1.0 means no period row, while a row whose Days value is null gives 0.0, so
					// the two cases stay distinguishable.
					return -1.0;
				}
				if (!dataRow.IsNull(5))
				{
					return (double)dataRow[5];
				}
				return 0.0;
			}
		}

		/// <summary>
		/// Time index by period ID. Returns the index that matches the given periodID.
		/// If not found, -1 is returned.
		/// </summary>
		public int GetIndexByPeriodID(int solutionID, int caseID, int periodID)
		{
			// Inverse of PeriodID, found by a linear search. With periods 3, 5 and 9, periodID 9
			// gives 2, and a periodID not in the list gives -1.
			lock (this)
			{
				if (solCasePeriods.ContainsKey(solutionID))
				{
					System.Collections.Hashtable casePeriodRs =
						(System.Collections.Hashtable)solCasePeriods[solutionID];

					if (casePeriodRs.ContainsKey(caseID))
					{
						System.Collections.ArrayList periodRs =
							(System.Collections.ArrayList)casePeriodRs[caseID];
						int i = 0;
						foreach(DataRow rw in periodRs)
						{
							if ((int)rw[2] == periodID)
							{
								return i;
							}
							i++;
						}
					}
				}
				return -1;
			}
		}
		#endregion
		
		#region PrDepot
		/// <summary>
		/// Model description.
		/// </summary>
		public string GetModelDescription(int solutionID, int modelID)
		{
			// Reads the model's Description (column 6) from solModels, not from the depot table,
			// despite the region it sits in.
			lock(this)
			{
				string d = "";
				if (solModels.ContainsKey(solutionID))
				{
					System.Collections.Hashtable models =
						(System.Collections.Hashtable)solModels[solutionID];
					if (models!=null && models.ContainsKey(modelID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];

						if (dataRow!=null && !dataRow.IsNull(6))
						{
							d =  (string)dataRow[6];
						}
					}
				}
                return d;
			}
		}

        /// <summary>
        /// Depot tag.
        /// </summary>
        public string GetDepotTag(int solutionID, int depotID)
        {
            // Reads the depot Tag (column 2), or returns an empty string.
            lock (this)
            {
                string tag = "";
                if (solDepots.ContainsKey(solutionID))
                {
                    System.Collections.Hashtable models =
                        (System.Collections.Hashtable)solDepots[solutionID];
                    if (models != null && models.ContainsKey(depotID))
                    {
                        System.Data.DataRow dataRow = (System.Data.DataRow)models[depotID];

                        if (dataRow != null && !dataRow.IsNull(2))
                        {
                            tag = (string)dataRow[2];
                        }
                    }
                }
                return tag;
            }
        }

        /// <summary>
        /// Depot description.
        /// </summary>
        public string GetDepotDescription(int solutionID, int depotID)
        {
			// Reads the depot Description (column 3), or returns an empty string.
			lock(this)
			{
				string d = "";
				if (solDepots.ContainsKey(solutionID))
				{
					System.Collections.Hashtable depots =
						(System.Collections.Hashtable)solDepots[solutionID];
					if (depots != null && depots.ContainsKey(depotID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)depots[depotID];

						if (dataRow!=null && !dataRow.IsNull(3))
						{
							d =  (string)dataRow[3];
						}
					}
				}
                return d;
			}
		}
		#endregion
		
		#region PrMode
		/// <summary>
		/// Gets a mode's property Tag. Returns null if dummy or failed.
		/// </summary>
		public string GetModeTag(int solutionID, int caseID, int modeID)
		{
			// Returns the tag only for a non-dummy mode: the Int16 DummyFlag must be present and
			// zero. A null flag is treated like a dummy, and so is an unknown mode, both giving
			// null.
			lock(this)
			{
				MultipleIntegerKey k = new MultipleIntegerKey(3);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modeID);
				if (solCaseModes.ContainsKey(k))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solCaseModes[k];

					if (dataRow!=null && !dataRow.IsNull(3) && !dataRow.IsNull(5) &&
						((short)dataRow[5])==0)
					{
                        return (string)dataRow[3];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a mode's property Description. Returns null if dummy or failed.
		/// </summary>
		public string GetModeDescription(int solutionID, int caseID, int modeID)
		{
			// Same rule as GetModeTag, but reads Description (column 4).
			lock(this)
			{
				MultipleIntegerKey k = new MultipleIntegerKey(3);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modeID);
				if (solCaseModes.ContainsKey(k))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solCaseModes[k];

					if (dataRow!=null && !dataRow.IsNull(4) && !dataRow.IsNull(5) &&
						((short)dataRow[5])==0)
					{
                        return (string)dataRow[4];
					}
				}
                return null;
			}
		}

		/// <summary>
		/// Gets a mode's property DummyFlag. 
		/// </summary>
		public bool IsModeDummy(int solutionID, int caseID, int modeID)
		{
			// An unknown mode reports false, while a known mode with a null flag reports true.
			// Only a stored flag of 0 means not dummy.
			lock(this)
			{
				MultipleIntegerKey k = new MultipleIntegerKey(3);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modeID);
				if (solCaseModes.ContainsKey(k))
				{
					System.Data.DataRow dataRow = (System.Data.DataRow)solCaseModes[k];

					if (dataRow!=null && !dataRow.IsNull(5))
					{
						if (((short)dataRow[5])==0)
						{
                            return false;
						}
						else
						{
                            return true;
						}
					}
					else
					{
                        return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Returns true if the ID is a model ID of the solution.
		/// </summary>
		/// <param name="nodeID">NodeID to check.</param> 
		public bool IsModelID(int solutionID, int nodeID)
		{
			// Only tests whether the ID is a key among the solution's PrModel rows; node IDs that
			// are not models give false.
			lock(this)
			{
				if (solModels.ContainsKey(solutionID))
				{
					System.Collections.Hashtable models =
						(System.Collections.Hashtable)solModels[solutionID];
					if (models!=null && models.ContainsKey(nodeID))
					{
						return true;
					}
				}
				return false;
			}
		}
		#endregion

		#region PrCase
		/// <summary>
		/// Gets a case's property Description.
		/// </summary>
		public string GetCaseDescription(int solutionID, int caseID)
		{
			// Reads the case Description (column 2), or returns an empty string.
			lock(this)
			{
				string d = "";
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];
					if (primaryRs!=null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];
						
						if (dataRow!=null && !dataRow.IsNull(2))
						{
                            d = (string)dataRow[2];
						}
					}
				}
				return d;
			}
		}
		/// <summary>
		/// Gets a case's property SolutionStatus.
		/// </summary>
		public int GetSolutionStatus(int solutionID, int caseID)
		{
			lock(this)
			{
				// The status defaults to 1 when the case or the value is missing, so callers get a
				// status code rather than an error.
				int sln = 1;
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];
					if (primaryRs != null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

						if (dataRow!=null && !dataRow.IsNull(4))
						{
                            sln = (short)dataRow[4];
						}
					}
				}
				return sln;
			}
		}
		/// <summary>
		/// Gets a case's description of SolutionStatus.
		/// </summary>
		public string GetSolutionStatusDesc(int solutionID, int caseID)
		{
			lock(this)
			{
				// Returns the status text joined from PrSolutionStatus (column 9), or an empty
				// string.
				string sln = "";
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];
					
					if (primaryRs!=null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

						if (dataRow!=null && !dataRow.IsNull(9))
						{
                            sln = (string)dataRow[9];
						}
					}
				}
				return sln;
			}
		}

        /// <summary>
        /// Adds up the Activity of every economic summary row stored for the main model of the
        /// solution and case. For a periodic global model, each row is first scaled by its period's
        /// Days. For example, activities 10 and 20 in periods of 30 and 31 days give 300 + 620 =
        /// 920. A period not found, or a non-periodic model, leaves the activity unscaled, and no
        /// rows give 0.0.
        /// </summary>
        public double GetEconomicSummaryObjFunction(int solutionID, int caseID)
        {
            lock (this)
            {
                double objFunc = 0.0;
                System.Collections.ArrayList arr = null;
                int gModelID = GetMainModelID(solutionID);
                MultipleIntegerKey key = new MultipleIntegerKey(3);
                key.SetValue(0, solutionID);
                key.SetValue(1, caseID);
                key.SetValue(2, gModelID);
                if (this.econSummaryDataCol.ContainsKey(key))
                {
                    arr = (System.Collections.ArrayList)this.econSummaryDataCol[key];
                    if (arr != null)
                    {
                        foreach (DataRow dr in arr)
                        {
                            double d = (double)dr[5];
                            // IsPeriodic is checked for each row; it can throw through
                            // GetModelType when the global model is missing.
                            if (IsPeriodic(solutionID))
                            {
                                string t = String.Empty;
                                string de = String.Empty;
                                double da = 1.0;
                                int id = (int)dr[2];
                                if (GetPeriodInfoByPeriodID(solutionID, caseID, id, ref t, ref de, ref da) == true)
                                {
                                    d *= da;
                                }
                            }
                            objFunc += d;
                        }
                    }
                }
                return objFunc;
            }
        }

		/// <summary>
		/// Gets a case's property ObjectiveFunction.
		/// </summary>
		public double GetSolutionObjFunction(int solutionID, int caseID, int modelID)
		{
			// Chooses between two sources for the objective value. When the integer setting
			// ESObjFnSectionOn is positive, the economic summary total is used; otherwise the
			// ObjectiveFunction value (column 3) of the PrCase row is used, defaulting to 0.0.
			lock(this)
			{
                double of = 0.0;
                    // GetIntegerSetting throws for an unknown keyword or a missing setting row, so
                    // this lookup must succeed before the PrCase value is ever reached.
                    int isSumFlag = this.GetIntegerSetting(solutionID, caseID, modelID, "ESObjFnSectionOn");
                    if (isSumFlag > 0)
                    {
                        of = this.GetEconomicSummaryObjFunction(solutionID, caseID);
                    }
                    else if (solCases.ContainsKey(solutionID))
                    {
                        System.Collections.Hashtable primaryRs =
                            (System.Collections.Hashtable)solCases[solutionID];

                        if (primaryRs != null && primaryRs.ContainsKey(caseID))
                        {
                            System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

                            if (dataRow != null && !dataRow.IsNull(3))
                            {
                                of = (double)dataRow[3];
                            }
                        }
                    }

				return of;
			}
		}
		/// <summary>
		/// Gets a case's property OptimizerVersion.
		/// </summary>
		public string GetSolutionVersion(int solutionID, int caseID)
		{
			lock(this)
			{
				string v = "";
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];
					
					if (primaryRs!=null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

						if (dataRow!=null && !dataRow.IsNull(8))
						{
                            v = (string)dataRow[8];
						}
					}
				}
				return v;
			}
		}
		/// <summary>
		/// Returns the solution note of the given ID. Option ID is from 1 to 20.
		/// </summary>
		public string GetSolutionNote(int solutionID, int caseID, int noteID)
		{
			// Valid noteIDs are 1 to 20; any other value returns an empty string before any lookup
			// is made.
			lock (this)
			{
				string note = "";
				if (noteID > 20 || noteID < 1)
				{
					return note;
				}
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];

					if (primaryRs!=null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

						// Note columns start at 10, so noteID 1 reads NOTE01 and noteID 20 reads
						// column 29, NOTE20.
						if (dataRow!=null && !dataRow.IsNull(9+noteID))
						{
                            note = (string)dataRow[9 + noteID];
						}
					}
				}
				return note;
			}
		}

		/// <summary>
		/// Returns true if a case is Quality-limited by Min \ Max value.
		/// </summary>
		public bool HasQualityLimitByMinMax(int solutionID, int caseID)
		{
			lock (this)
			{
				bool limitedByMinMax = false;
				if (solCases.ContainsKey(solutionID))
				{
					System.Collections.Hashtable primaryRs =
						(System.Collections.Hashtable)solCases[solutionID];

					if (primaryRs != null && primaryRs.ContainsKey(caseID))
					{
						System.Data.DataRow dataRow = (System.Data.DataRow)primaryRs[caseID];

						if (dataRow != null && !dataRow.IsNull("LimitedByMinMax"))
						{
							// The flag is read by name as an Int16; any nonzero value means
							// limited.
							limitedByMinMax = (short)dataRow["LimitedByMinMax"] != 0; 
						}
					}
				}
				return limitedByMinMax;
			}
		}
		/// <summary>
		/// Returns the total number of notes.
		/// </summary>
		/// <returns></returns>
		public int GetSolutionNoteCount()
		{
			// Matches the twenty NOTE columns and the 1-to-20 range that GetSolutionNote accepts.
			return 20;
		}
		#endregion

		#region SolutionPenalty
		/// <summary>
		/// Returns true if penal exists, false otherwise
		/// </summary>
		public bool HasPenalty(int solutionID, int caseID, int modelID)
		{
			// True when any penalty row for the solution, case and model passed the period and
			// precision filter in DoQuery.
			lock (this)
			{
				MultipleIntegerKey k =
					new MultipleIntegerKey(3);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modelID);
				if (penaltyColl.ContainsKey(k))
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		#region MaterialBalance
		/// <summary>
		/// Gets a list of OutOfBalanceMaterial objects that are out of balance.
		/// If none are out of balance or SolutionID is invalid, null is returned.
		/// ModelID can be found in the PrMaterialBalance table which contains 
		/// material balance for all models including global.
		/// </summary>
		public System.Collections.ArrayList GetOutofBalanceMatList(int solutionID, int caseID, int modelID)
		{
			lock (this)
			{
				System.Collections.ArrayList byCase = null;
				MultipleIntegerKey mk =
					new MultipleIntegerKey(3);
				mk.SetValue(0, solutionID);
				mk.SetValue(1, caseID);
				mk.SetValue(2, modelID);
				if (outOfBalMatCol.ContainsKey(mk))
				{
					// The cached list itself is returned, so a caller that changes it changes what
					// later calls see.
					byCase = (System.Collections.ArrayList)outOfBalMatCol[mk];
				}
				return byCase;
			}
		}

		/// <summary>
		/// Returns a list of OutOfBalanceUtility containing the node utility balance
		/// violation for a given solution \ case \ model.
		/// Returns null if list is empty, or specified solution, case and \ or node does
		/// not exist.
		/// </summary>
		public System.Collections.ArrayList GetOutofBalanceUtilList(int solutionID, int caseID, int modelID)
		{
			lock (this)
			{
				System.Collections.ArrayList byCase = null;
				MultipleIntegerKey mk =
					new MultipleIntegerKey(3);
				mk.SetValue(0, solutionID);
				mk.SetValue(1, caseID);
				mk.SetValue(2, modelID);
				if (outOfBalUtilCol.ContainsKey(mk))
				{
					// As with materials, the cached list is returned directly, and null when the
					// model has no violations.
					byCase = (System.Collections.ArrayList)outOfBalUtilCol[mk];
				}
				return byCase;
			}
		}
		#endregion
		#region Setting
		/// <summary>
		/// Gets a model's valid int setting by keyword. If a keyword is invalid,
		/// an exception is thrown. If data type is wrong for keyword, System.Exception
		/// is thrown. If the setting is not found for the solution \ case \ model,
		/// an exception is thrown. 
		/// </summary>
		public int GetIntegerSetting(int solutionID, int caseID, int modelID, string settingKeyword)
		{
			// Resolves the keyword to a type ID through settingTypeColl, checks that its data type
			// is Integer, and then looks up the four-part key. For example, "ESObjFnSectionOn"
			// gives its type ID T, and the key (solution, case, model, T) gives the row whose
			// IntegerValue is returned. Any failed step throws.
			lock (this)
			{
				if (!settingTypeColl.ContainsKey(settingKeyword))
				{
					throw new ArgumentException(Strings.InvalidKeyword + ": " + settingKeyword);
				}
				DataRow theSetting = (DataRow)settingTypeColl[settingKeyword];
				SettingDataType t = (SettingDataType)((short)theSetting[2]);
				if (t != SettingDataType.Integer)
				{
					throw new Exception(Strings.SettingOnKeywordIsNotInteger);
				}
				int typeID = Convert.ToInt32(theSetting[0]);
				MultipleIntegerKey k = new MultipleIntegerKey(4);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modelID);
				k.SetValue(3, typeID);
				if (!settingColl.ContainsKey(k))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				theSetting = (DataRow)settingColl[k];
				// A null IntegerValue makes this cast throw, because DBNull cannot be unboxed to
				// int.
				return (int)theSetting[5];
			}
		}
		/// <summary>
		/// Gets a model's valid double setting by keyword. If a keyword is invalid,
		/// an exception is thrown. If data type is wrong for keyword, an exception is thrown.
		/// </summary>
		public double GetDoubleSetting(int solutionID, int caseID, int modelID, string settingKeyword)
		{
			lock (this)
			{
				if (!settingTypeColl.ContainsKey(settingKeyword))
				{
					throw new ArgumentException(Strings.InvalidKeyword + ": " + settingKeyword);
				}

				DataRow theSetting = (DataRow)settingTypeColl[settingKeyword];
				SettingDataType t = (SettingDataType)((short)theSetting[2]);
				if (t != SettingDataType.Double)
				{
					throw new Exception(Strings.SettingOnKeywordIsNotDouble);
				}
				int typeID = Convert.ToInt32(theSetting[0]);
				MultipleIntegerKey k = new MultipleIntegerKey(4);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modelID);
				k.SetValue(3, typeID);
				if (!settingColl.ContainsKey(k))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				theSetting = (DataRow)settingColl[k];
				// A null DoubleValue is returned as NaN, so callers can tell it apart from a
				// stored 0.0.
				double v = double.NaN;
				if (!theSetting.IsNull(6))
				{
					v = (double)theSetting[6];
				}
				return v;
			}
		}
		/// <summary>
		/// Gets a model's valid text setting by keyword. If a keyword is invalid,
		/// or is not found, an empty string is returned.
		/// </summary>
		public string GetTextSetting(int solutionID, int caseID, int modelID, string settingKeyword)
		{
			// Soft lookup: an unknown keyword, a different data type, a missing setting row or a
			// null value all give an empty string rather than an exception. GetDefaultUOM,
			// GetOtherUOM and the report name builders rely on this.
			lock (this)
			{
				if (!settingTypeColl.ContainsKey(settingKeyword))
				{
					return "";
				}
				DataRow theSetting = (DataRow)settingTypeColl[settingKeyword];
				SettingDataType t = (SettingDataType)((short)theSetting[2]);
				if (t != SettingDataType.Text)
				{
					return "";
				}
				int typeID = Convert.ToInt32(theSetting[0]);
				MultipleIntegerKey k = new MultipleIntegerKey(4);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modelID);
				k.SetValue(3, typeID);
				if (!settingColl.ContainsKey(k))
				{
					return "";
				}
				theSetting = (DataRow)settingColl[k];
				if (theSetting.IsNull(4))
				{
					return "";
				}
				return (string)theSetting[4];
			}
		}
		/// <summary>
		/// Gets a model's valid date setting by keyword. If a keyword is invalid,
		/// an exception is thrown. If data type is wrong for keyword, an exception is thrown.
		/// </summary>
		public DateTime GetDateSetting(int solutionID, int caseID, int modelID, string settingKeyword)
		{
			lock (this)
			{
				if (!settingTypeColl.ContainsKey(settingKeyword))
				{
					throw new ArgumentException(Strings.InvalidKeyword + ": " + settingKeyword);
				}
				DataRow theSetting = (DataRow)settingTypeColl[settingKeyword];
				SettingDataType t = (SettingDataType)theSetting[2];
				if (t != SettingDataType.Date)
				{
					throw new Exception(Strings.SettingOnKeywordIsNotDate);
				}
				int typeID = Convert.ToInt32(theSetting[0]);
				MultipleIntegerKey k = new MultipleIntegerKey(4);
				k.SetValue(0, solutionID);
				k.SetValue(1, caseID);
				k.SetValue(2, modelID);
				k.SetValue(3, typeID);
				if (!settingColl.ContainsKey(k))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				theSetting = (DataRow)settingColl[k];
						
				// Returns DateValue (column 7).
				return (DateTime)theSetting[7];
			}
		}
		#endregion

		#region Misc.
		/// <summary>
		/// Returns the "main" model ID for a given solution.
		/// </summary>
		/// <returns></returns>
		public int GetMainModelID(int slnID)
		{
			// With several models, the first global one in ascending ID order is chosen, since
			// GetSolutionModelIDs sorts. With exactly one model, that model is used. For example,
			// models 1, 2 and 3 with model 2 multi-plant give 2. When several models exist but
			// none is global, the default 0 is returned.
			lock(this)
			{
				int defaultModelID = 0;
				int[] nodeIDs = GetSolutionModelIDs(slnID);
				if (nodeIDs != null)
				{
					if (nodeIDs.Length > 1)
					{
						foreach(int nodeID in nodeIDs)
						{
							if (IsGlobal(slnID, nodeID))
							{
								defaultModelID = nodeID;
								break;
							}
						}
					}
					else
					{
						defaultModelID = nodeIDs[0];
					}
				}
				return defaultModelID;
			}
		}

	    /// <summary>
	    /// Chooses the main model the same way as GetMainModelID, then returns its path.
	    /// GetModelPath throws ArgumentException when the chosen ID, such as the default 0, is not
	    /// a model of the solution.
	    /// </summary>
	    public string GetMainModelPath(int slnID)
	    {
            lock (this)
            {
                int defaultModelID = 0;
                int[] nodeIDs = GetSolutionModelIDs(slnID);
                if (nodeIDs != null)
                {
                    if (nodeIDs.Length > 1)
                    {
                        foreach (int nodeID in nodeIDs)
                        {
                            if (IsGlobal(slnID, nodeID))
                            {
                                defaultModelID = nodeID;
                                break;
                            }
                        }
                    }
                    else
                    {
                        defaultModelID = nodeIDs[0];
                    }
                }
                return GetModelPath(slnID, defaultModelID);
            }
        }

		/// <summary>
		/// Gets the model's path in which the DAT files for a given solution reside.
		/// </summary>
		/// <param name="solutionID">Request model property from.</param>
		public string GetModelPath(int solutionID, int modelID)
		{
			// Joins HomeDirectory (column 3) and ModelName (column 2) with a backslash; for
			// example "D:\Work" and "Refinery" give "D:\Work\Refinery". An unknown solution or
			// model throws ArgumentException, and a null in either column throws.
			lock(this)
			{
				if (!solModels.ContainsKey(solutionID))
				{
					throw new ArgumentException(Strings.InvalidSolutionID);
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				if (!models.ContainsKey(modelID))
				{
					throw new ArgumentException(Strings.InvalidModelID);
				}
				System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];
				if (dataRow.IsNull(3) || dataRow.IsNull(2))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				string path = (string)dataRow[3]+"\\"+(string)dataRow[2];
                return path;
            }
		}
		/// <summary>
		/// Gets the model's relative path in which the DAT files for a given solution reside.
		/// </summary>
		/// <param name="solutionID">Request model property from.</param>
		public string GetModelRelativePath(int solutionID, int modelID)
		{
			// Same checks as GetModelPath, but only the model name is returned, under the current
			// directory: ".\Refinery". The home directory must still be non-null.
			lock (this)
			{
				if (!solModels.ContainsKey(solutionID))
				{
					throw new ArgumentException(Strings.InvalidSolutionID);
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				if (!models.ContainsKey(modelID))
				{
					throw new ArgumentException(Strings.InvalidModelID);
				}
				System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];
				if (dataRow.IsNull(3) || dataRow.IsNull(2))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				return @".\" + (string)dataRow[2];
			}
		}

        /// <summary>
        /// True only when User is Apps.Athena, the model is not global, and the solution has more
        /// than one model. Unlike most members it takes no lock. IsGlobal throws ArgumentException
        /// for an unknown solution before the model table is read.
        /// </summary>
        public bool IsAthenaChildModel(int solutionID, int modelID)
        {
            if (User == Apps.Athena && IsGlobal(solutionID, modelID) == false)
            {
                Hashtable htable = (Hashtable)solModels[solutionID];
                if (htable.Count > 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a full report file path without extension.
        /// No extension is added.
        /// </summary>
        public string GetReportFilePathNoExt(int solutionID, int modelID, int caseID, string reportName, bool relativePath)
		{
			// Builds the directory and file name of a report without an extension. The directory
			// comes from the model's stored or relative path, and WorkingDirectory can take its
			// place. The name comes from a text setting keyed by reportName on the global model,
			// with a "######" suffix handled as below. Any exception on the way makes the method
			// return an empty string.
			lock (this)
			{
				string path, rName;
				try
				{
                    if (!relativePath)
					{
						path = GetModelPath(solutionID, modelID);
					}
					else
					{
						path = GetModelRelativePath(solutionID, modelID);
					}
					// For Apps.Athena with a working directory, the working directory replaces the
					// model path. For a child model of a multi-model solution, the model's
					// relative path is appended to it.
					if (User == Apps.Athena && this.WorkingDirectory != null)
					{
					    path = this.WorkingDirectory;
                        if (this.IsAthenaChildModel(solutionID, modelID))
                        {
                            path = Path.Combine(WorkingDirectory, this.GetModelRelativePath(solutionID, modelID));
                        }
					}
                    else if (User == Apps.PIMS && this.WorkingDirectory != null && !Directory.Exists(path))
                    {
                        // Apps.PIMS only falls back to the working directory when the stored model
                        // directory does not exist on this machine.
                        path = this.WorkingDirectory;
                    }
					int gm = GetGlobalModelID(solutionID);
					// The report name is looked up as a setting of the global model using
					// reportName as the keyword. When none is found, reportName itself becomes the
					// file name.
					rName = GetTextSetting(solutionID, caseID, gm, reportName);
					if (rName == "")
					{
						rName = reportName;
					}
					// A trailing "######" is replaced by the case ID padded to six digits; for
					// example "RPT######" with case 42 gives "RPT000042". Apps.Athena only strips
					// the six characters. Case IDs below 0 or above 999999 throw CaseIDOutOfRange.
					if (rName.EndsWith("######"))
					{
						if (User == Apps.Athena)
						{
							rName = rName.Remove(rName.Length - 6);
						}
						else
						{
							rName = rName.Substring(0, rName.Length - 6);
							if (caseID >= 0 && caseID < 10)
							{
								rName += "00000" + caseID.ToString();
							}
							else if (caseID >= 10 && caseID < 100)
							{
								rName += "0000" + caseID.ToString();
							}
							else if (caseID >= 100 && caseID < 1000)
							{
								rName += "000" + caseID.ToString();
							}
							else if (caseID >= 1000 && caseID < 10000)
							{
								rName += "00" + caseID.ToString();
							}
							else if (caseID >= 10000 && caseID < 100000)
							{
								rName += "0" + caseID.ToString();
							}
							else if (caseID >= 100000 && caseID < 1000000)
							{
								rName += caseID.ToString();
							}
							else
							{
								throw new Exception(Strings.CaseIDOutOfRange);
							}
						}
					}
				}
				catch
				{
					// Any failure, including an unknown solution or model or a case ID out of
					// range, returns an empty string instead of propagating.
					return "";
				}
				// Joined with a backslash, and no extension is added.
				return path + @"\" + rName;
			}
		}

        /// <summary>
        /// Gets a report file name without extension.
        /// No extension is added.
        /// </summary>
        public string GetReportFileNameNoExt(int solutionID, int modelID, int caseID, string reportName)
        {
            // Same name rule as GetReportFilePathNoExt, without the directory. Here an
            // out-of-range case ID is not caught, so CaseIDOutOfRange reaches the caller.
            lock (this)
            {
                var gm = GetGlobalModelID(solutionID);
                var rName = GetTextSetting(solutionID, caseID, gm, reportName);
                if (rName == "")
                {
                    rName = reportName;
                }
                if (rName.EndsWith("######"))
                {
                    if (User == Apps.Athena)
                    {
                        rName = rName.Remove(rName.Length - 6);
                    }
                    else
                    {
                        rName = rName.Substring(0, rName.Length - 6);
                        if (caseID >= 0 && caseID < 10)
                        {
                            rName += "00000" + caseID.ToString();
                        }
                        else if (caseID >= 10 && caseID < 100)
                        {
                            rName += "0000" + caseID.ToString();
                        }
                        else if (caseID >= 100 && caseID < 1000)
                        {
                            rName += "000" + caseID.ToString();
                        }
                        else if (caseID >= 1000 && caseID < 10000)
                        {
                            rName += "00" + caseID.ToString();
                        }
                        else if (caseID >= 10000 && caseID < 100000)
                        {
                            rName += "0" + caseID.ToString();
                        }
                        else if (caseID >= 100000 && caseID < 1000000)
                        {
                            rName += caseID.ToString();
                        }
                        else
                        {
                            throw new Exception(Strings.CaseIDOutOfRange);
                        }
                    }
                }
                return rName;
            }
        }

		/// <summary>
		/// If the model is a multi-plant global model.
		/// For models not in the solution, false will be returned.
		/// </summary>
		/// <param name="solutionID">Solution ID.</param>
		/// <param name="modelID">Model Node ID.</param>
		/// <returns>True if it is a global model. Otherwise false.</returns>
		public bool IsGlobal(int solutionID, int modelID)
		{
			// Global means a MultiPlant or MultiPeriodPlant model type. An unknown solution throws
			// ArgumentException, a model not in the solution gives false, and a null type throws.
			lock (this)
			{
				if (!solModels.ContainsKey(solutionID))
				{
					throw new ArgumentException(Strings.InvalidSolutionID);
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				if (!models.ContainsKey(modelID))
				{
                    return false;
				}
				System.Data.DataRow dataRow = (System.Data.DataRow)models[modelID];
				if (dataRow.IsNull(4))
				{
					throw new Exception(Strings.InconsistencyInResultsDatabase);
				}
				ModelType mt = (ModelType)((short)dataRow[4]);
				if (mt == ModelType.MultiPlant || mt == ModelType.MultiPeriodPlant)
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// If the model is a local model of a multi-plant solution.
		/// </summary>
		public bool IsLocal(int solutionID, int modelID)
		{
			// A model is local when it is not itself global but the solution's global model is of
			// a multi-plant type. Exceptions from GetModelType pass through.
			lock (this)
			{
				if (IsGlobal(solutionID, modelID))
				{
					return false;
				}
				ModelType mt = GetModelType(solutionID);
				if (mt == ModelType.MultiPlant || mt == ModelType.MultiPeriodPlant)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns all solution IDs that exist in PrSolution table.
		/// </summary>
		public int[] GetSolutionIDs()
		{
			// Lists the keys of solutions, one per distinct solution ID. Hashtable key order is
			// not defined, so callers that need an order must sort.
			lock (this)
			{
				int[] ids = new int[solutions.Keys.Count];
				solutions.Keys.CopyTo(ids, 0);
				return ids;
			}
		}
		/// <summary>
		/// Returns all the case IDs for a given solution. If the solution is empty or non-exist,
		/// it returns an array of size 0.
		/// </summary>		
		public int[] GetSolutionCaseIDs(int solutionID)
		{
			// Case IDs come from the PrCase cache and, unlike model and depot IDs, are returned
			// unsorted.
			lock (this)
			{
				if (!solCases.ContainsKey(solutionID))
				{
					return new int[0];
				}
				System.Collections.Hashtable casePrimarys =
					(System.Collections.Hashtable)solCases[solutionID];
				int[] ids = new int[casePrimarys.Keys.Count];
				casePrimarys.Keys.CopyTo(ids, 0);
				return ids;
			}
		}
		/// <summary>
		/// Returns all the local and global model IDs for a given solution. If the solution is
		/// empty or non-exist, it returns an array of size 0.
		/// </summary>		
		public int[] GetSolutionModelIDs(int solutionID)
		{
			// Sorted ascending; GetMainModelID's choice of the first global model depends on this
			// order.
			lock (this)
			{
				if (!solModels.ContainsKey(solutionID))
				{
					return new int[0];
				}
				System.Collections.Hashtable models =
					(System.Collections.Hashtable)solModels[solutionID];
				int[] ids = new int[models.Keys.Count];
				models.Keys.CopyTo(ids, 0);
				Array.Sort(ids);

				return ids;
			}
		}
		/// <summary>
		/// Returns all the depot IDs for a given solution. If the solution is
		/// empty or non-exist, it returns an array of size 0.
		/// </summary>		
		public int[] GetSolutionDepotIDs(int solutionID)
		{
			// Sorted ascending, and empty for an unknown solution.
			lock (this)
			{
				if (!solDepots.ContainsKey(solutionID))
				{
					return new int[0];
				}
				System.Collections.Hashtable depots =
					(System.Collections.Hashtable)solDepots[solutionID];
				int[] ids = new int[depots.Keys.Count];
				depots.Keys.CopyTo(ids, 0);
				Array.Sort(ids);

				return ids;
			}
		}
		/// <summary>
		/// Gets tag, description and days of a period for a given solution and case.
		/// If the period is not found, it returns false.
		/// </summary>
		public bool GetPeriodInfoByPeriodID(int solutionID, int caseID, int periodID,
			ref string periodTag, ref string periodDesc, ref double periodDays)
		{
			// Fills the three ref values from the period row found by period ID, using "" or 0.0
			// for null columns. When the period is not found, it returns false and leaves the ref
			// values as the caller passed them.
			lock (this)
			{
				MultipleIntegerKey key = new MultipleIntegerKey(3);
				key.SetValue(0, solutionID);
				key.SetValue(1, caseID);
				key.SetValue(2, periodID);
				if (solCasePeriodMap.ContainsKey(key))
				{
					DataRow theP = (DataRow)solCasePeriodMap[key];
					if (!theP.IsNull(3))
					{
						periodTag = (string)theP[3];
					}
					else
					{
						periodTag = "";
					}
					if (!theP.IsNull(4))
					{
						periodDesc = (string)theP[4];
					}
					else
					{
						periodDesc = "";
					}
					if (!theP.IsNull(5))
					{
						periodDays = (double)theP[5];
					}
					else
					{
						periodDays = 0.0;
					}
				}
				else
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Retrieves a node VWBasis (0 or 1). -1 is returned if invalid ID or no node exists.
		/// </summary>
		public int GetVWBasisID(int solutionID, int nodeID)
		{
			// Returns the node's Int16 VWBasisID widened to int, or -1 for an unknown solution or
			// node. The lock is released before the -1 return.
			lock (this)
			{
				if (solNodeVWBasis.ContainsKey(solutionID))
				{
					System.Collections.Hashtable nodeVWBasis =
						(System.Collections.Hashtable)solNodeVWBasis[solutionID];
					if (nodeVWBasis.ContainsKey(nodeID))
					{
						DataRow v = (DataRow)nodeVWBasis[nodeID];
						return (int)((short)v[2]);
					}
				}
			}
            return -1;
        }

		/// <summary>
		/// Retrieves a node's system default UOM name. Which side (weight or volume)
		/// depends on VWBasis.
		/// </summary>
		public string GetDefaultUOM(int solutionID, int modelID, int caseID)
		{
			// Picks the unit setting for the node's basis: 0 reads the "WGT" text setting, any
			// other value reads "VOL". For example, an unknown node (-1) is treated as 1 and reads
			// "VOL". An unset unit gives an empty string.
			lock (this)
			{
				string uomName = string.Empty;
				int vw = GetVWBasisID(solutionID, modelID);
				if (vw == -1)
				{
					vw = 1;//default to volume if node not found
				}
				string keyw = (vw == 0 ? "WGT" : "VOL");
				uomName = this.GetTextSetting(solutionID, caseID, modelID, keyw);
				return uomName;
			}
		}

		/// <summary>
		/// Mirror of GetDefaultUOM: basis 1, or an unknown node, reads "WGT", and any other basis
		/// reads "VOL".
		/// </summary>
		public string GetOtherUOM(int solutionID, int modelID, int caseID)
		{
			lock (this)
			{
				string uomName = string.Empty;
				int vw = GetVWBasisID(solutionID, modelID);
				if (vw == -1)
				{
					vw = 1;
				}
				string keyw = (vw == 1 ? "WGT" : "VOL");
				uomName = this.GetTextSetting(solutionID, caseID, modelID, keyw);
				return uomName;
			}
		}

		/// <summary>
		/// Retrieves a model's dummy flag. Returns false if no model exists.
		/// </summary>
		public bool IsNodeDummy(int solutionID, int nodeID)
		{
			// Reads DummyFlag (column 3) as an Int16; zero means not dummy. An unknown solution or
			// node gives false.
			lock (this)
			{
				if (solNodeVWBasis.ContainsKey(solutionID))
				{
					System.Collections.Hashtable nodeVWBasis =
						(System.Collections.Hashtable)solNodeVWBasis[solutionID];
					if (nodeVWBasis.ContainsKey(nodeID))
					{
						DataRow v = (DataRow)nodeVWBasis[nodeID];
						
						if ((short)(v[3]) == 0)
						{
							return false;
						}
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Retrieves all node IDs of the solution.
		/// </summary>
		public int[] GetNodeIDs(int solutionID)
		{
			// Returns a copy of the node ID list, in PrNode query order. An unknown solution gives
			// null rather than an empty array.
			lock (this)
			{
				ArrayList modelIDs = null;
				if (solNodeIDs.ContainsKey(solutionID))
				{
					modelIDs = (ArrayList)solNodeIDs[solutionID];
				}
				if (modelIDs != null)
				{
					int[] list = new int[modelIDs.Count];
					modelIDs.CopyTo(list);
					return list;
				}
				return null;
			}
		}
		#endregion

        /// <summary>
        /// Stores the pairs, each {caseID, solutionID}, and switches query building to
        /// multiple-solution mode when at least one pair is given. Passing null or an empty array
        /// stores it but leaves the mode flag as it was. Call this before DoQuery so that the
        /// filters and the period maximum use the pairs.
        /// </summary>
        public void SetSolnCaseIds(int[][] solnCaseIds)
        {
            lock (this)
            {
                solutionCaseIds = solnCaseIds;
                if (solnCaseIds != null && solnCaseIds.Length >= 1)
                {
                    isMultipleSolution = true;
                }
            }
        }

        /// <summary>
        /// Sets the current SolutionID and CaseID to the pair with the largest solution ID. A tie
        /// keeps the earlier pair. For example, {{3,10},{1,12},{5,12}} gives SolutionID 12 and
        /// CaseID 1. The array must hold at least one pair, since element 0 is read first.
        /// </summary>
        public void SetMaxSolnIDAndAssociatedCaseID(int[][] solnCaseIds)
        {
            SolutionID = solnCaseIds[0][1];
            CaseID = solnCaseIds[0][0];
            for (int i = 1; i < solnCaseIds.Length; i++)
            {
                if (SolutionID < solnCaseIds[i][1])
                {
                    SolutionID = solnCaseIds[i][1];
                    CaseID = solnCaseIds[i][0];
                }
            }
        }

        /// <summary>
        /// Returns the same stored array reference as GetSolutionCaseIds.
        /// </summary>
        public int[][] GetSolnCaseIds()
        {
            return solutionCaseIds;
        }
    }
}
