/*
 * Loads local stream cost and price rows for one solution and case, and serves them by model,
 * period and stream. DoQuery runs the base query, then files each row in a three-level Hashtable
 * held in modelPeriodStreamCostPrice: model ID, then period ID, then stream ID, leading to the
 * DataRow. GetLocalStreamCost and GetLocalStreamPrice walk that index, so they return 0 for
 * everything until DoQuery("PrLocalCostPrice") has succeeded. Building the index and reading it
 * both lock on this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;

namespace PimsReporting
{
	public class LocalCostPriceDataSrc : PimsDataSource
	{
		// modelID -> periodID mapping
		private Hashtable modelPeriodStreamCostPrice = new Hashtable(50);

		public LocalCostPriceDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			: base(solutionInfos, solutionID, caseID)
		{
		}

		/// <summary>
		/// Reports no referenced data sources; GetDataSourceRefType returns null to match.
		/// </summary>
		public override int DataSourceRefCount
		{
			get
			{
				return 0;
			}
		}

		public override Type GetDataSourceRefType(int index)
		{
			return null;
		}

		protected override string GetQueryString(string queryName)
		{
			StringBuilder queryString = new StringBuilder(150);

			// Only "PrLocalCostPrice" has SQL, and the column order of this SELECT fixes the
			// indexes used later: 2 PeriodID, 3 ModelID, 4 StreamID, 5 LocalCost, 6 LocalPrice.
			if (queryName == "PrLocalCostPrice")
			{
				queryString.Append("SELECT SolutionID, CaseID, PeriodID, ModelID, StreamID, LocalCost, LocalPrice");
				queryString.Append(" FROM PrLocalCostPrice");
				queryString.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else
			{
				return null;
			}

			return queryString.ToString();
		}

		public override bool DoQuery(string queryName)
		{
			int periodID;
			int modelID;
			int streamID;

			bool ok = false;

			lock (this)
			{
				// A query name already in hasBeenQueriedList returns true at once and leaves the
				// existing index as it is.
				if (hasBeenQueriedList.ContainsKey(queryName))
				{
					return true;
				}
				ok = base.DoQuery(queryName);
				if (!ok)
				{
					return ok;
				}

				Hashtable periodIDTable;
				Hashtable streamIDTable;

				if (queryName == "PrLocalCostPrice")
				{
					// The index is rebuilt from scratch, so no rows from an earlier load remain.
					modelPeriodStreamCostPrice.Clear();

					lock (this.dataSet)
					{
						DataTable modelSelectedData = this.dataSet.Tables[queryName];
						foreach (DataRow dataRow in modelSelectedData.Rows)
						{
							// A row missing any of the three keys is skipped and can never be
							// looked up.
							if (!dataRow.IsNull(2) && !dataRow.IsNull(3) && !dataRow.IsNull(4))
							{
								periodID = (int)dataRow[2];
								modelID = (int)dataRow[3];
								streamID = (int)dataRow[4];

								if (!modelPeriodStreamCostPrice.ContainsKey(modelID))
								{
									periodIDTable = new Hashtable(50);
									modelPeriodStreamCostPrice.Add(modelID, periodIDTable);
								}
								else
								{
									periodIDTable = (Hashtable)modelPeriodStreamCostPrice[modelID];
								}

								if (!periodIDTable.ContainsKey(periodID))
								{
									streamIDTable = new Hashtable(100);
									periodIDTable.Add(periodID, streamIDTable);
								}
								else
								{
									streamIDTable = (Hashtable)periodIDTable[periodID];
								}

								// When two rows share model, period and stream, the first one read
								// is kept and the later ones are ignored.
								if (!streamIDTable.ContainsKey(streamID))
								{
									streamIDTable.Add(streamID, dataRow);
								}
							}
						}
					}
				}
				else
				{
					// Any other query name gives false, even when the base query succeeded.
					return false;
				}
			}

			return ok;
		}

		public double GetLocalStreamCost(int modelID, int periodID, int streamID)
		{
			lock (this)
			{
				// A missing level and a null LocalCost both return 0, so a 0 cannot tell an absent
				// row from a zero cost.
				if (!modelPeriodStreamCostPrice.ContainsKey(modelID))
				{
					return 0;
				}
				Hashtable periodIDTable = (Hashtable)modelPeriodStreamCostPrice[modelID];
				if (!periodIDTable.ContainsKey(periodID))
				{
					return 0;
				}
				Hashtable streamIDTable = (Hashtable)periodIDTable[periodID];
				if (!streamIDTable.ContainsKey(streamID))
				{
					return 0;
				}
				DataRow dr = (DataRow)streamIDTable[streamID];
				if (dr.IsNull(5))
					return 0;
				else
					return (double)dr[5];
			}
		}

		public double GetLocalStreamPrice(int modelID, int periodID, int streamID)
		{
			lock (this)
			{
				// Walks the index the same way as GetLocalStreamCost, but reads column 6,
				// LocalPrice.
				if (!modelPeriodStreamCostPrice.ContainsKey(modelID))
				{
					return 0;
				}
				Hashtable periodIDTable = (Hashtable)modelPeriodStreamCostPrice[modelID];
				if (!periodIDTable.ContainsKey(periodID))
				{
					return 0;
				}
				Hashtable streamIDTable = (Hashtable)periodIDTable[periodID];
				if (!streamIDTable.ContainsKey(streamID))
				{
					return 0;
				}
				DataRow dr = (DataRow)streamIDTable[streamID];
				if (dr.IsNull(6))
					return 0;
				else
					return (double)dr[6];
			}
		}


	}
}
