/*
 * Describes one stream by ID, name, description and VWBasisID, plus the group, node and market it
 * belongs to, all as plain read-write properties.
 */
namespace PimsReporting{
	internal class StreamIdentity{
		private int    id             = 0;
		private string name;
		/// <summary>
		/// Description starts empty rather than null, while Name stays null until set.
		/// </summary>
		private string description    = "";
		private int    vwBasisID      = 1;

		private int    groupID;
		private int    nodeID;
		/// <summary>
		/// MarketID defaults to -1, unlike ID, GroupID and NodeID, which start at 0.
		/// </summary>
		private int    marketID       = -1;

		public int ID{
			get {return id;}
			set { id = value;}
		}
		public string Name{
			get { return name;}
			set { name = value;}
		}
		public string Description{
			get { return description;}
			set { description = value;}
		}
		public int VWBasisID{
			get { return vwBasisID;}
			set { vwBasisID = value;}
		}
		public int NodeID{
			get { return nodeID; }
			set { nodeID = value; }
		}
		public int GroupID{
			get { return groupID; }
			set { groupID = value; }
		}
		public int MarketID{
			get { return marketID; }
			set { marketID = value; }
		}
	}
}
