#region Using directives

using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

#endregion

namespace PimsReporting
{
	/// <summary>
	/// Holds one solution case's groups and group members. Group rows are indexed two ways: by node
	/// and group number, and by node and group ID.
	/// </summary>
	public class GroupDataSrc : PimsDataSource
	{
		//----Module-level variables.

		//	Hashtable of model group information by group node id.
		private System.Collections.Hashtable modelGroupInfoList = new System.Collections.Hashtable(50);

		//	MultiKeyHashtable that maps a row of model-group information
		//	from the PrGroup table by NodeID+GroupID.
		private MultiIntHashtable modelGroupTagMap = new MultiIntHashtable(2);

		//----Interface (construction).
		
		public GroupDataSrc(List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID) : base(solutionInfos, solutionID, caseID) {}

		//----Interface (properties).

		///<summary> <c>True</c> if this data source could potentially list PrRef entries in the PrSavedScenario table <br />
		/// that reference in turn data in this data source, and should thus allow destructive operations when this data <br />
		/// is out of date; otherwise this operation will be disallowed since the user might delete referenced data read <br />
		/// in by another data source.</summary>
		public override int DataSourceRefCount {get {return 0;}}
		
		//----Interface (methods).

		///<summary>Get the .Net type of the column at position <c>index</c>, for use when filling a <c>DataTable</c>  <br />
		///that holds data from this data source.</summary>
		public override System.Type GetDataSourceRefType(int index)
		{
			// not needed for group data
			return null;
		}
		
		protected override string GetQueryString(string queryName)
		{
			StringBuilder fragment = new StringBuilder(160);

			if (queryName == "PrGroup")
			{
				// The two '?' markers are positional parameters, so the base class must bind
				// SolutionID first and CaseID second.
				fragment.Append("SELECT SolutionID, CaseID, NodeID, GroupID, ReportTag, Description, GroupNumber");
				fragment.Append(" FROM PrGroup");
				fragment.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else if (queryName == "PrGroupMember")
			{
				fragment.Append("SELECT SolutionID, CaseID, GroupNodeID, GroupID, GroupPeriodID, MemberNodeID, MemberID,");
				fragment.Append(" MemberPeriodID, MarketID");
				fragment.Append(" FROM PrGroupMember");
				fragment.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else
			{
				return null;
			}

			return fragment.ToString();
		}

		///<summary>Queries for and loads the data coming from the data source that has the query name <c>queryName</c>.</summary>
		public override bool DoQuery(string queryName)
		{
			int groupNumber, groupID, nodeID;

			bool ret = false;

			// Every method takes this lock before the dataSet lock. Keep that order everywhere so
			// two threads cannot deadlock.
			lock(this)
			{
			// A query name is loaded only once per instance. Later calls return true without going
			// back to the database.
			if (this.hasBeenQueriedList.ContainsKey(queryName))
			{
				return true;
			}

			// If the base query fails, nothing is indexed and false is returned.
			ret = base.DoQuery(queryName);

			if (ret)
			{
				if (queryName == "PrGroup")
				{
					//	Initialize module-level structures.
					this.modelGroupInfoList.Clear();

					lock(this.dataSet)
					{
						// Make query name a synonym for the real table name.  The PimsDataSource will make it correctly.
						System.Data.DataTable dt = this.dataSet.Tables[queryName];
						// Rows missing a group number, node ID or group ID are left out of both
						// indexes. Lookups on them return "" or -1.
						foreach(DataRow row in dt.Rows)
						{
							// only process rows that have a group number, node and group id
							if (!row.IsNull("GroupNumber") && !row.IsNull("NodeID") && !row.IsNull("GroupID"))
							{
								groupID = (int) row["GroupID"];	
								// Unboxing needs the exact stored type, so GroupNumber must come
								// back as a 16-bit integer, or this cast throws.
								groupNumber = (short)row["GroupNumber"];
								nodeID = (int)row["NodeID"];	

								Hashtable nodeHt;
								if (!this.modelGroupInfoList.ContainsKey(nodeID))
								{
									nodeHt = new Hashtable(100);
									this.modelGroupInfoList.Add(nodeID, nodeHt);
								}
								else
								{
									nodeHt = (Hashtable)this.modelGroupInfoList[nodeID];
								}
								// When one node has several rows with the same group number, the
								// first row read is kept and the rest are ignored.
								if (!nodeHt.ContainsKey(groupNumber))
								{
									nodeHt.Add(groupNumber, row);
								}

								// The key is the pair (nodeID, groupID). For example, node 3,
								// group 12 becomes the key {3, 12}.
								MultipleIntegerKey key = new MultipleIntegerKey(2);
								key.SetValue(0, nodeID);
								key.SetValue(1, groupID);
								this.modelGroupTagMap.Add(key, row);
							}
						}
					}
				}
				else if (queryName == "PrGroupMember")
				{
					// no additional actions required, DataSet has data in table
					return ret;
				}
				else
				{
					// A query name this class does not know reports failure, even if the base
					// query succeeded.
					return false;
				}
			}
			}
			return ret;
		}

		//	Gets the name of a group.
		public string GetGroupName(int nodeID, int groupNumber)
		{
			lock(this)
			{
			//	There is no group.
			if (!this.modelGroupInfoList.ContainsKey(nodeID))
			{
				// An unknown node or group number returns "" instead of throwing.
				return "";
			}

			//	Get the node group information.
			Hashtable groupInfoList = (Hashtable)this.modelGroupInfoList[nodeID];

			//	There is no group.
			if (!groupInfoList.ContainsKey(groupNumber))
			{
				return "";
			}

			//	Get the group information.
			DataRow groupInfo = (DataRow)groupInfoList[groupNumber];

			// A known group with no ReportTag is treated as bad data and throws. The lookup by
			// group ID returns "" in the same case.
			if (groupInfo.IsNull("ReportTag"))
			{
				throw new Exception(Strings.DatabaseError);
			}
			else
			{
				return (string)groupInfo["ReportTag"];
			}
			}
		}

		//	Gets the name of a group using a group ID.
		public string GetGroupNameByGroupID(int nodeID, int groupID)
		{
			lock(this)
			{
			MultipleIntegerKey key = new MultipleIntegerKey(2);
			key.SetValue(0, nodeID);
			key.SetValue(1, groupID);

			// A node and group ID pair that was never indexed returns "", so callers cannot tell
			// it apart from an empty tag.
			if (!this.modelGroupTagMap.ContainsKey(key))
			{
				return "";
			}

			System.Data.DataRow row = (System.Data.DataRow)this.modelGroupTagMap[key];

			if (row.IsNull("ReportTag"))
			{
				return "";
			}
			else
			{
				//	The group tag.
				return (string)row["ReportTag"];
			}
			}
		}

		//	Gets the description of a group using a group ID.
		public string GetGroupDescByGroupID(int nodeID, int groupID)
		{
			lock(this)
			{
			MultipleIntegerKey key = new MultipleIntegerKey(2);
			key.SetValue(0, nodeID);
			key.SetValue(1, groupID);

			if (!this.modelGroupTagMap.ContainsKey(key))
			{
				return "";
			}

			System.Data.DataRow row = (System.Data.DataRow)this.modelGroupTagMap[key];

			if (row.IsNull("Description"))
			{
				return "";
			}
			else
			{
				//	The group description.
				return (string)row["Description"];
			}
			}
		}

		//	Gets the description of a group.
		public string GetGroupDescription(int nodeID, int groupNumber)
		{
			lock(this)
			{
			//	There is no group.
			if (!this.modelGroupInfoList.ContainsKey(nodeID))
			{
				return "";
			}

			//	Get the node group information.
			Hashtable groupInfoList = (Hashtable)this.modelGroupInfoList[nodeID];

			//	There is no group.
			if (!groupInfoList.ContainsKey(groupNumber))
			{
				return "";
			}

			//	Get the group information.
			DataRow groupInfo = (DataRow)groupInfoList[groupNumber];

			//	The group description.
			return groupInfo.IsNull("Description") == true ? "" : (string)groupInfo["Description"];
			}
		}

		//	Determines whether a group number is valid.
		public bool IsGroupNumberValid(int nodeID, int groupNumber)
		{
			lock(this)
			{
			//	There is no group.
			if (!this.modelGroupInfoList.ContainsKey(nodeID))
			{
				return false;
			}

			//	Get the node group information.
			Hashtable groupInfoList = (Hashtable)this.modelGroupInfoList[nodeID];

			//	There is no group.
			if (!groupInfoList.ContainsKey(groupNumber))
			{
				return false;
			}

			//	It IS valid.
			return true;
			}
		}
		
		//	Loads node member IDs for a group ID or returns false if it is unable to.
		internal bool GetGroupMembers(int groupNodeID, int groupID, int memberNodeID, ref System.Collections.ArrayList groupMemberIDs)
		{
			lock(this)
			{
			//	Initialize the list of IDs.
			groupMemberIDs = new ArrayList(50);

			//	Intialize a hashtable of IDs in the list.  This is used to prevent the
			//	addition of duplicate entries.
			System.Collections.Hashtable ids = new Hashtable(50);

			//	Synchronize access to the dataset tables.
			lock(this.dataSet)
			{
				System.Data.DataTable groupMemberTable = this.dataSet.Tables["PrGroupMember"];

				// The table is absent until DoQuery("PrGroupMember") has succeeded, so callers
				// must run that query first.
				if (groupMemberTable == null)
				{
					return false;
				}

				// The filter is built from integers only, so no quoting is needed. Each MemberID
				// is returned once, in the order first found.
				DataRow[] rows = groupMemberTable.Select("GroupNodeID=" + groupNodeID + " AND GroupID=" + groupID + " AND MemberNodeID=" + memberNodeID);

				//	Iterate over rows.
				foreach (System.Data.DataRow row in rows)
				{
					//	Make sure there is an ID in this row.
					if (!row.IsNull("MemberID"))
					{
						//	Get the ID.
						int memberID = (int)row["MemberID"];

						//	Look up the id in the hashtable of ids.  This is to prevent adding duplicate IDs.
						if (!ids.ContainsKey(memberID))
						{
							//	Add to the list of IDs.
							groupMemberIDs.Add(memberID);

							//	Add to the hashtable of IDs.
							ids.Add(memberID, memberID);
						}
					}
				}
				return true;
			}
		}
		}

        internal bool GetPeriodSpanGroupMembers(int groupNodeID, int groupID, int groupPeriodID, bool sortByNode, ref ArrayList groupMemberList)
        {
        // Returns the member rows themselves rather than IDs. GetPeriodSpanGroupMemberRowInfo
        // reads the values out of each row.
        lock(this)
        {
            //  Initialize the group-member list.
            groupMemberList = new ArrayList(50);

            //  Synchronize access to the dataset tables.
            lock(this.dataSet)
            {
                //  Get the group-member table.
                System.Data.DataTable groupMemberTable = this.dataSet.Tables["PrGroupMember"];

                //  Make sure the group-member table is available.
                if (groupMemberTable == null)
                {
                    return false;
                }

                //  Get a list of rows from the group-member table.
                string sortOrderStr;

                // Both orders sort by MemberID first. The flag only picks the tie-breaker: member
                // node or member period.
                if (sortByNode)
                {
                    sortOrderStr = "MemberID, MemberNodeID";
                }
                else
                {
                    sortOrderStr = "MemberID, MemberPeriodID";
                }

                DataRow[] rows = groupMemberTable.Select("GroupNodeID=" + groupNodeID + " AND GroupID=" + groupID + " AND GroupPeriodID=" + groupPeriodID, sortOrderStr);

                //  Iterate over those rows.
                foreach (System.Data.DataRow groupMemberRow in rows)
                {
                    // Rows without a MemberID or MemberPeriodID are dropped, so those two casts in
                    // GetPeriodSpanGroupMemberRowInfo do not meet null.
                    if (! groupMemberRow.IsNull("MemberID") && ! groupMemberRow.IsNull("MemberPeriodID"))
                    {
                        //  Add the row.  Another method will extract the needed info.
                        groupMemberList.Add(groupMemberRow);
                    }
                }

                return true;
            }
        }
        }

        /// <summary>
        /// The row must come from GetPeriodSpanGroupMembers. This method always returns true.
        /// </summary>
        internal bool GetPeriodSpanGroupMemberRowInfo(DataRow row, ref int memberID, ref int memberPeriodID, ref int memberNodeID)
        {
        lock(this)
        {
            memberID        = (int)row["MemberID"];
            memberPeriodID  = (int)row["MemberPeriodID"];
            memberNodeID    = (int)row["MemberNodeID"];
            return true;
        }
        }

        //	Gets the ID value for a specific group
        public int GetGroupID(int nodeID, int groupNumber)
        {
        lock(this)
        {
            //	There is no group.
            if (!this.modelGroupInfoList.ContainsKey(nodeID))
            {
                // Returns -1 when the node or group number is unknown. A row with no GroupID
                // throws instead.
                return -1;
            }

            //	Get the node group information.
            Hashtable groupInfoList = (Hashtable)this.modelGroupInfoList[nodeID];

            //	There is no group.
            if (!groupInfoList.ContainsKey(groupNumber))
            {
                return -1;
            }

            //	Get the group information.
            DataRow groupInfo = (DataRow)groupInfoList[groupNumber];

            if (groupInfo.IsNull("GroupID"))
            {
                throw new Exception(Strings.DatabaseError);
            }
            else
            {
                return (int)groupInfo["GroupID"];
            }
        }
        }
    }
}
