namespace PimsReporting
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Text;

	/// <summary>
	/// This class should be the only part of the reporting system that has any knowledge of how
	/// DataSource references are set and how they are inter-related. In particular, the DoQuery
	/// and DoNodeFiltering methods need to call on other references to check things.
	/// </summary>
	public class UnitOfMeasureInfo : PimsDataSource
	{
		/// <summary>
		/// Holds a single reference, the StreamDataSrc, which must be set before DoQuery or the
		/// lookups are called.
		/// </summary>
		protected IPimsDataSource[] dataSrcRefList = new PimsDataSource[1];

		// Maps modelID to a hash table of UOMTYPE rows. Each table is mapped from UOMTypeID to a DataRow.
		private Hashtable modelUomTypeRows = new Hashtable(50);

		// Maps modelID to hashtable, where hashtable is mapped from streamID to another hashtable.
		// second-level hashtable is mapped from vwBasisID to PrUnitOfMeasure table rows (DataRows)
		private Hashtable modelUomList = new Hashtable(50);

		// holds rows from PrVTW - maps modelID to vtw tables, which are mapped from streamID to
		// a value table of hashtables, mapped from periodID to PrVTW rows
		private Hashtable modelVtwList = new Hashtable(300);

		/// <summary>
		/// Lookup tables stay empty until DoQuery has run for PrUOMType, PrUnitOfMeasure and PrVTW.
		/// </summary>
		public UnitOfMeasureInfo(System.Collections.Generic.List<PimsSolutionInfo> solutionInfos, int solutionID, int caseID)
			: base(solutionInfos, solutionID, caseID)
		{}

		#region IPimsDataSource
		public override int DataSourceRefCount
		{
			get { return dataSrcRefList.Length; }
		}

		public override Type GetDataSourceRefType(int index)
		{
			if (index == 0)
				return typeof(StreamDataSrc);
			
			return null;
		}

		public override void SetDataSourceRef(int index, IPimsDataSource dataSourceRef)
		{
			if (index >= dataSrcRefList.Length)
			{
				throw new ArgumentException(Strings.IndexIsOutOfBounds);
			}

			dataSrcRefList[index] = dataSourceRef;
		}

		protected override string GetQueryString(string queryName)
		{
			StringBuilder queryString = new StringBuilder(150);

			if (queryName == "PrUnitOfMeasure")
			{
				queryString.Append("SELECT SolutionID, CaseID, ModelID, StreamID, VWBasisID, UOMTypeID");
				queryString.Append(" FROM PrUnitOfMeasure");
				queryString.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else if (queryName == "PrUOMType")
			{
				queryString.Append("SELECT SolutionID, CaseID, ModelID, UOMTypeID, Description, STDCONV");
				queryString.Append(" FROM PrUOMType");
				queryString.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else if (queryName == "PrVTW")
			{
				queryString.Append("SELECT SolutionID, CaseID, PeriodID, NodeID, StreamID, Value");
				queryString.Append(" FROM PrVTW");
				queryString.Append(" WHERE SolutionID=? AND CaseID=?");
			}
			else
			{
				return null;
			}

			return queryString.ToString();
		}

		public override DataRow[] DoNodeFiltering(string queryName, int nodeID, string extraFilter)
		{
			lock(this)
			{
				// The base call runs first for its own handling of the query; only the table is
				// read afterwards.
				base.DoNodeFiltering(queryName, nodeID, extraFilter);

				lock(dataSet)
				{
					DataTable dataTable = dataSet.Tables[queryName];

					if (queryName == "PrUnitOfMeasure")
					{
						if (extraFilter == null)
							return dataTable.Select("ModelID=" + nodeID);  // This table is what this class *is*: filter it.
						else
							return dataTable.Select("ModelID=" + nodeID + " AND " + extraFilter);  // This table is what this class *is*: filter it.
					}
					else if (queryName == "PrUOMType")
					{
						if (extraFilter == null)
							return dataTable.Select("ModelID=" + nodeID);  // This table is what this class *is*: filter it.
						else
							return dataTable.Select("ModelID=" + nodeID + " AND " + extraFilter);  // This table is what this class *is*: filter it.
					}
					else if (queryName == "PrVTW")
					{
						if (extraFilter == null)
							return dataTable.Select("NodeID=" + nodeID);  // This table is what this class *is*: filter it.
						else
							return dataTable.Select("NodeID=" + nodeID + " AND " + extraFilter);  // This table is what this class *is*: filter it.
					}

					return null;
				}
			}
		}

		public override bool DoQuery(string queryName)
		{
			lock(this)
			{
				// A query already run returns true at once, so the lookup tables are built only
				// once per query name.
				bool retVal = false;

				// Check if we've already queried this list, and return if found
				if (hasBeenQueriedList.ContainsKey(queryName))
					return true;

				if (dataSrcRefList[0] == null)
				{
					throw new System.Exception(String.Format(Strings.FmtCallSetDataSourceRefToReference, "StreamDataSrc"));
				}
				// Gas stream data is loaded first because GetUOM and GetUOMID consult it before
				// any unit lookup.
				retVal = dataSrcRefList[0].DoQuery("PrGasStream");

				if (!retVal)
					return retVal;

				retVal = base.DoQuery(queryName);

				// If the above worked, we need to do some additional processing
				// Success
				if (retVal)
				{
					lock(dataSet)
					{
						if (queryName == "PrUOMType")
						{
							Hashtable uomType;

							// Rebuilt from scratch on each successful query so stale rows from an
							// earlier load are not kept.
							modelUomTypeRows.Clear();
							DataTable dataTable = dataSet.Tables[queryName];

							foreach (DataRow uomTypeRow in dataTable.Rows)
							{
								// Column indexes follow the SELECT list in GetQueryString;
								// reordering that list breaks these reads and casts.
								if (uomTypeRow.IsNull(3) || uomTypeRow.IsNull(2))
									continue;

								int modelIDValue = (int)uomTypeRow[2];
								// UOMTypeID is read as a short, so the column must come back as
								// Int16 or the unbox throws.
								int uomTypeIDValue = (short)uomTypeRow[3];

								if (!modelUomTypeRows.ContainsKey(modelIDValue))
								{
									// Add a (hopefully small) table of uomTypes for this model
									uomType = new Hashtable(20);
									modelUomTypeRows.Add(modelIDValue, uomType);
								}
								else
								{
									uomType = (Hashtable)modelUomTypeRows[modelIDValue];
								}

								// Store this uomType row under its id
								if (!uomType.ContainsKey(uomTypeIDValue))
									uomType.Add(uomTypeIDValue, uomTypeRow);
							}
						}
						else if (queryName == "PrUnitOfMeasure")
						{
							modelUomList.Clear();
							DataTable dataTable = dataSet.Tables[queryName];

							foreach (DataRow unitOfMeasure in dataTable.Rows)
							{
								if (unitOfMeasure.IsNull(3) || unitOfMeasure.IsNull(4) || unitOfMeasure.IsNull(2))
									continue;

								int streamIDValue = (int)unitOfMeasure[3];
								// VWBasisID is stored as a short and widened to int so keys match
								// int lookups; a boxed short key would not match an int key in a
								// Hashtable.
								int vwBasisValue = (short)unitOfMeasure[4];
								int modelIDValue = (int)unitOfMeasure[2];

								Hashtable modelUOM;

								if (!modelUomList.ContainsKey(modelIDValue))
								{
									// Add a (hopefully small) table of unitOfMeasures for this model
									modelUOM = new Hashtable(300);
									modelUomList.Add(modelIDValue, modelUOM);
								}
								else
								{
									modelUOM = (Hashtable)modelUomList[modelIDValue];
								}

								Hashtable streamUOM;
								if (!modelUOM.ContainsKey(streamIDValue))
								{
									streamUOM = new Hashtable(4);
									modelUOM.Add(streamIDValue, streamUOM);
								}
								else
								{
									streamUOM = (Hashtable)modelUOM[streamIDValue];
								}							

								// Store this uom row under its id
								if (!streamUOM.ContainsKey(vwBasisValue))
									streamUOM.Add(vwBasisValue, unitOfMeasure);
							}
						}
						else if (queryName == "PrVTW")
						{

							modelVtwList.Clear();
							DataTable dataTable = dataSet.Tables[queryName];

							foreach (DataRow vtwRow in dataTable.Rows)
							{
								// Rows lacking a period, node or stream cannot be placed in the
								// model, stream, period tables and are skipped.
								if (vtwRow.IsNull(2) || vtwRow.IsNull(4) || vtwRow.IsNull(3))
									continue;

								int streamIDValue = (int)vtwRow[4];
								int periodIDValue = (int)vtwRow[2];
								// The NodeID column is used as the model key, so GetVTW takes a
								// node id.
								int modelIDValue = (int)vtwRow[3];

								Hashtable modelVtw;

								if (!modelVtwList.ContainsKey(modelIDValue))
								{
									// Add a (hopefully small) table of vtw for this model
									modelVtw = new Hashtable(300);
									modelVtwList.Add(modelIDValue, modelVtw);
								}
								else
								{
									modelVtw = (Hashtable)modelVtwList[modelIDValue];
								}

								Hashtable streamVtw;
								if (!modelVtw.ContainsKey(streamIDValue))
								{
									streamVtw = new Hashtable(4);
									modelVtw.Add(streamIDValue, streamVtw);
								}
								else
								{
									streamVtw = (Hashtable)modelVtw[streamIDValue];
								}							

								// Store this vtw row under its id
								if (!streamVtw.ContainsKey(periodIDValue))
									streamVtw.Add(periodIDValue, vtwRow);
							}
						}
						else
							return false;
			
					} // lock
				} // relation query T/F
			
				return retVal;
			}
			
		}

		#endregion IPimsDataSource

		/// <summary>
		/// Resolves the description text for a stream on a volume or weight basis: stream row gives
		/// the UOM type id, then the model's UOM type row gives the description; any missing step
		/// returns an empty string.
		/// </summary>
		public string GetUOM(int modelID, int streamID, int vwBasisID)
		{
			lock(this)
			{
				Hashtable uomTypeTable;
				Hashtable vbTable;

				StreamDataSrc streamSrc = (StreamDataSrc)dataSrcRefList[0];

				// check for gas stream issue
				if (streamSrc.IsStreamGas(modelID, streamID) && vwBasisID == (int)VolumeBasisRef.Volumetric)
				{
					return solutionInfo.GetTextSetting(solutionID, caseID, modelID, "GVOL");
				}

				if (!modelUomList.ContainsKey(modelID))
					return "";

				vbTable = (Hashtable)modelUomList[modelID];

				if (!vbTable.ContainsKey(streamID))
					return "";
			
				uomTypeTable = (Hashtable)vbTable[streamID];

				if (!uomTypeTable.ContainsKey(vwBasisID))
					return "";

				DataRow uomTypeRow = (DataRow)uomTypeTable[vwBasisID];

				// Column 5 of a PrUnitOfMeasure row is UOMTypeID; in a PrUOMType row column 4 is
				// Description and column 5 is STDCONV.
				if (uomTypeRow.IsNull(5))  // Get the UOMTypeID value first - Column #5
					return "";

				int maxIndexVal = (short)uomTypeRow[5];
			
				if (!modelUomTypeRows.ContainsKey(modelID))
					return "";

				Hashtable uomTable = (Hashtable)modelUomTypeRows[modelID];
			
				if (!uomTable.ContainsKey(maxIndexVal))
					return "";

				uomTypeRow = (DataRow)uomTable[maxIndexVal];

				if (uomTypeRow.IsNull(4))
					return "";

				return (string)uomTypeRow[4];
			}
		}

		public string GetUOM(int modelID, int uomTypeID)
		{
			lock(this)
			{
				if (!modelUomTypeRows.ContainsKey(modelID))
					return "";

				Hashtable uomTable = (Hashtable)modelUomTypeRows[modelID];
			
				if (!uomTable.ContainsKey(uomTypeID))
					return "";

				DataRow uomTypeRow = (DataRow)uomTable[uomTypeID];

				if (uomTypeRow.IsNull(4))
					return "";

				return (string)uomTypeRow[4];
			}
		}

		/// <summary>
		/// Returns -1 when no id is found and also for gas streams on a volumetric basis, whose
		/// unit comes from a setting rather than a UOM type.
		/// </summary>
		public int GetUOMID(int modelID, int streamID, int vwBasisID)
		{
			lock(this)
			{
				Hashtable uomTypeTable;
				Hashtable vbTable;

				StreamDataSrc streamSrc = (StreamDataSrc)dataSrcRefList[0];

				// gas stream vol basis can point to variable uom table
				if (streamSrc.IsStreamGas(modelID, streamID) && vwBasisID == (int)VolumeBasisRef.Volumetric)
				{
					return -1;
				}

				if (!modelUomList.ContainsKey(modelID))
					return -1;

				vbTable = (Hashtable)modelUomList[modelID];

				if (!vbTable.ContainsKey(streamID))
					return -1;
			
				uomTypeTable = (Hashtable)vbTable[streamID];

				if (!uomTypeTable.ContainsKey(vwBasisID))
					return -1;

				DataRow uomTypeRow = (DataRow)uomTypeTable[vwBasisID];

				if (uomTypeRow.IsNull(5))  // Get the UOMTypeID value first - Column #5
					return -1;

				int maxIndexVal = (short)uomTypeRow[5];

				return maxIndexVal;
			}
		}
		
		/// <summary>
		/// BBL and engineering units always convert at 1.0, and every missing row or null value
		/// also falls back to 1.0, so callers cannot tell a real factor of 1 from a missing one.
		/// </summary>
		public double GetSTDCONV(int modelID, int uomTypeID)
		{
			lock(this)
			{
				if (uomTypeID == (int)UOMTypeRef.BBL || uomTypeID == (int)UOMTypeRef.EngrUnits)
					return (double) 1.0;

				if (!modelUomTypeRows.ContainsKey(modelID))
					return (double) 1.0;

				Hashtable uomTable = (Hashtable)modelUomTypeRows[modelID];
			
				if (!uomTable.ContainsKey(uomTypeID))
					return (double) 1.0;

				DataRow uomTypeRow = (DataRow)uomTable[uomTypeID];

				if (uomTypeRow.IsNull(5))
					return (double) 1.0;

				// STDCONV must come back as a double; another numeric type would make this unbox
				// throw.
				return (double)uomTypeRow[5];
			}
		}

		/// <summary>
		/// Unlike GetUOM, this overload does not special-case gas streams, so it follows the table
		/// rows for every basis.
		/// </summary>
		public double GetSTDCONV(int modelID, int streamID, int vwBasisID)
		{
			lock(this)
			{
				Hashtable uomTypeTable;
				Hashtable vbTable;

				if (!modelUomList.ContainsKey(modelID))
					return (double) 1.0;

				vbTable = (Hashtable)modelUomList[modelID];

				if (!vbTable.ContainsKey(streamID))
					return (double) 1.0;
			
				uomTypeTable = (Hashtable)vbTable[streamID];

				if (!uomTypeTable.ContainsKey(vwBasisID))
					return (double) 1.0;

				DataRow uomTypeRow = (DataRow)uomTypeTable[vwBasisID];

				if (uomTypeRow.IsNull(5))  // Get the UOMTypeID value first - Column #5
					return (double) 1.0;

				int maxIndexVal = (short)uomTypeRow[5];

				if (!modelUomTypeRows.ContainsKey(modelID))
					return (double) 1.0;

				Hashtable uomTable = (Hashtable)modelUomTypeRows[modelID];

				if (maxIndexVal == (int)UOMTypeRef.BBL || maxIndexVal == (int)UOMTypeRef.EngrUnits)
					return (double) 1.0;

				if (!uomTable.ContainsKey(maxIndexVal))
					return (double) 1.0;

				uomTypeRow = (DataRow)uomTable[maxIndexVal];

				if (uomTypeRow.IsNull(5))
					return (double) 1.0;

				return (double)uomTypeRow[5];
			}
		}


		/// <summary>
		/// Returns 0.0 whenever no value-to-weight entry exists, so a zero may mean missing data.
		/// </summary>
		public  double GetVTW(int nodeID, int periodID, int streamID)
		{
			lock(this)
			{
				if (!modelVtwList.ContainsKey(nodeID))
					return (double)0.0;

				Hashtable streamTable = (Hashtable)modelVtwList[nodeID];
			
				if (!streamTable.ContainsKey(streamID))
					return (double)0.0;

				Hashtable vtwTable = (Hashtable)streamTable[streamID];

				if (!vtwTable.ContainsKey(periodID))
					return (double)0.0;

				DataRow vtwRow = (DataRow)vtwTable[periodID];

				if (vtwRow.IsNull(5))
					return (double)0.0;

				return (double)vtwRow[5];
			}
		}

		// data members
		public IPimsDataSource[] DataSrcRefList {get {return dataSrcRefList;}}
	}
}
