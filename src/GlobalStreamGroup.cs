/*
 * Collects local StreamIdentity objects under one global stream that has its own ID, name,
 * description and a VWBasisID defaulting to 1.
 */
using System.Collections;

namespace PimsReporting{
	internal class GlobalStreamGroup{

		private int globalStreamID;
		private string name;
		private string description;
		
		private int    vwBasisID      = 1;
		
		/// <summary>
		/// Capacity 20 only presizes the list, which still grows past it; LocalStreamList hands out
		/// this same list, so callers can change it directly.
		/// </summary>
		private ArrayList localStreamList = new ArrayList(20);

		public int GlobalStreamID{
			get { return globalStreamID ; }
			set { globalStreamID = value ; }
		}

		public string Name{
			get { return name ; }
			set { name = value ; }
		}

		public string Description{
			get { return description ; }
			set { description = value ; }
		}
		public int VWBasisID{
			get { return vwBasisID ; }
			set { vwBasisID = value ; }
		}

		/// <summary>
		/// Appends without checking for null or duplicates.
		/// </summary>
		public void AddLocalStream(StreamIdentity localStream){
			localStreamList.Add(localStream);
		}

		public ArrayList LocalStreamList{
			get { return localStreamList ; }
		}
	}
}
