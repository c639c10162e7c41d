using System;
using System.Collections;
using System.Data;

namespace PimsReporting
{
	/// <summary>
	/// Summary description for SpecificationBlendDataSrc.
	/// </summary>
	public partial class SpecificationBlendDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// Get the column data of all blends in section on a specification blending spreadsheet
		/// </summary>
		/// <param name="pimsReport">Report design loading this data</param>
		/// <param name="modelID">node id of model being loaded</param>
		/// <returns></returns>
		protected TableDataList GetBlendMapSheets(IPimsTableReport pimsReport, int modelID)
		{
			// Locks on this instance so concurrent report loads do not see resManager's lookup
			// option set to uppercase mid-run.
			lock (this)
			{
				// The previous lookup option is saved and restored before return. An exception
				// thrown in between leaves UPPERCASE_CONVERTER set.
				StringLookupOptionType oldSetting = resManager.LookupOption;
				resManager.LookupOption = StringLookupOptionType.UPPERCASE_CONVERTER;

				ArrayList processBlendIDList = new ArrayList(30);
                ArrayList processBlendGroupIDList = new ArrayList(20);
				
				Hashtable processBlendMap = new Hashtable(30);
				Hashtable processBlendGroupMap = new Hashtable(20);
				MultiIntHashtable periodBlendQuantityMap = new MultiIntHashtable(2);
				MultiIntHashtable processBlendQualityMap = new MultiIntHashtable(3);
				MultiIntHashtable processBlendGroupQualityMap = new MultiIntHashtable(3);
				MultiIntHashtable processFeedQuantityMap = new MultiIntHashtable(3);
				Hashtable usedOrderedFeedMap = new Hashtable(100);
				Hashtable usedQualityMap = new Hashtable(300);
                Hashtable usedBlendGroupMap = new Hashtable(20);
				Hashtable usedGroupQualityMap = new Hashtable(20);

				ArrayList orderedFeedList = new ArrayList(100);
				ArrayList orderedStreamQualList = new ArrayList(100);


				DataRow[] blendRows = DoNodeFiltering("PrBlend", modelID, null);
				DataRow[] blendQuantityRows = DoNodeFiltering("PrBlendQuantity", modelID, null);
				DataRow[] blendRecipeRows = DoNodeFiltering("PrBlendRecipe", modelID, null);
				DataRow[] blendQualityRows = DoNodeFiltering("PrBlendQuality", modelID, null);
                DataRow[] blendGroupMemberRows = DoNodeFiltering("BlendGroupMember", modelID, null);
                DataRow[] blendGroupQualityRows = DoNodeFiltering("PrGroupQuality", modelID, null);
                // Assumes the third referenced data source is a GroupDataSrc; anything else throws
                // InvalidCastException.
                GroupDataSrc groupSrc = (GroupDataSrc)dataSrcRefList[2];
				int[] periodIDs = this.periodIDs;

				int periodCount = periodIDs.Length;
				
				int periodID, blendID, valBlendID, qualID;
				int feedID, otherBlendID;
				int groupID;
				string streamDesc;
				double val;
                string keyStr;
				string qualPrefix;
				bool isPeriodic = solutionInfo.IsPeriodic(solutionID);
				TableDataList dataListLocal = new TableDataList();

        #region Populate hashtable with PrBlendQuantity (all periods for this node)

        foreach (DataRow blendQuantityRow in blendQuantityRows)
				{
					if (!blendQuantityRow.IsNull(2) && !blendQuantityRow.IsNull(4))
					{
						periodID = (int)blendQuantityRow[2];
						
						blendID = (int)blendQuantityRow[4];

						MultipleIntegerKey key = new MultipleIntegerKey(2);
						key.SetValue(0, periodID);
						key.SetValue(1, blendID);

						// This map is filled but never read in this method.
						periodBlendQuantityMap.Add(key, blendQuantityRow);
					}
				}
				#endregion
				
				#region Populate array of Feed ID for this node

				// A blend is kept only if it has both a name and an ID. The first row per blend ID
				// fixes its column position.
				foreach (DataRow blendRow in blendRows)
					if (!blendRow.IsNull(3) && !blendRow.IsNull(4))
					{
						blendID = (int)blendRow[4];

						if (!processBlendMap.ContainsKey(blendID))
						{
							processBlendIDList.Add(blendID);
							processBlendMap.Add(blendID, blendRow);
						}
					}

				#endregion
				
				#region Load ProcessFeedQuantityList (Flattened Blend Mixes only)

				foreach (DataRow blendRecipeRow in blendRecipeRows)
				{
					if ((!blendRecipeRow.IsNull(3) && !blendRecipeRow.IsNull(4))
						&& !blendRecipeRow.IsNull(5) && !blendRecipeRow.IsNull(6)
						&& !blendRecipeRow.IsNull(9))
					{
						periodID = (int)blendRecipeRow[3];
						blendID = (int)blendRecipeRow[4];
						feedID = (int)blendRecipeRow[5];
						val = (double)blendRecipeRow[6];

						MultipleIntegerKey key = new MultipleIntegerKey(3);
						key.SetValue(0, periodID);
						key.SetValue(1, blendID);
						key.SetValue(2, feedID);

						processFeedQuantityMap.Add(key, blendRecipeRow);
						// Feed row order follows the first recipe row seen for each feed in any
						// period. That row also supplies the feed's description and unit in every
						// period's table.
						if (!usedOrderedFeedMap.ContainsKey(feedID))
						{
							usedOrderedFeedMap.Add(feedID, feedID);
							orderedFeedList.Add(blendRecipeRow);
						}
					}
				}
				#endregion
				
				#region Populate Process Blend Quality Hashtable for this Node (all periods)
				
				// The ":" prefix is added only for Athena Excel sheets. It becomes part of the
				// keys in usedQualityMap as well as the row labels, so every key builder below
				// must add it the same way.
				qualPrefix = String.Empty;
                if (pimsReport is ExcelReportSheet fer2 && fer2.User == Apps.Athena)
                {
                    qualPrefix = ":";
                }

                foreach (DataRow blendQualityRow in blendQualityRows)
				{
					if ((!blendQualityRow.IsNull(2) && !blendQualityRow.IsNull(4))
						&& !blendQualityRow.IsNull(5) && !blendQualityRow.IsNull(13))
					{
						periodID = (int)blendQualityRow[2];
						blendID = (int)blendQualityRow[4];
						qualID = (int)blendQualityRow[5];
						
						MultipleIntegerKey key = new MultipleIntegerKey(3);
						key.SetValue(0, periodID);
						key.SetValue(1, blendID);
						key.SetValue(2, qualID);
						
						processBlendQualityMap.Add(key, blendQualityRow);
						
						// get minimum val
						if (!blendQualityRow.IsNull(9))
						{
							keyStr = "N" + qualPrefix + (string)blendQualityRow[13];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, blendQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}

						// get maximum val
						if (!blendQualityRow.IsNull(10))
						{
							keyStr = "X" + qualPrefix + (string)blendQualityRow[13];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, blendQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}
						
						// get rights to the quality value if min and max are null - ex Names, Ratings, etc.
						if (blendQualityRow.IsNull(9) && blendQualityRow.IsNull(10))
						{
							keyStr = "P" + qualPrefix + (string)blendQualityRow[13];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, blendQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}
						
					}
				}
				#endregion
				
				#region Populate Process Group Quality Hashtable for this Node (all periods)
				
				foreach (DataRow groupQualityRow in blendGroupQualityRows)
				{
					if ((!groupQualityRow.IsNull(3) && !groupQualityRow.IsNull(4))
						&& !groupQualityRow.IsNull(5) && !groupQualityRow.IsNull(10))
					{
						periodID = (int)groupQualityRow[3];
						groupID = (int)groupQualityRow[4];
						qualID = (int)groupQualityRow[5];
						
						// Only groups that have at least one quality row are collected. The member
						// loop below skips groups that are not in this map.
						if (!usedBlendGroupMap.ContainsKey(groupID))
						{
							usedBlendGroupMap.Add(groupID, groupID);
						}
						
						MultipleIntegerKey key = new MultipleIntegerKey(3);
						key.SetValue(0, periodID);
						key.SetValue(1, groupID);
						key.SetValue(2, qualID);
						
						processBlendGroupQualityMap.Add(key, groupQualityRow);
						
						// get minimum val
						if (!groupQualityRow.IsNull(7))
						{
							keyStr = "N" + qualPrefix  + (string)groupQualityRow[10];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, groupQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}

						// get maximum val
						if (!groupQualityRow.IsNull(8))
						{
							keyStr = "X" + qualPrefix  + (string)groupQualityRow[10];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, groupQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}
						
						// get rights to the quality value if min and max are null - ex Names, Ratings, etc.
						if (groupQualityRow.IsNull(7) && groupQualityRow.IsNull(8))
						{
							keyStr = "P" + qualPrefix + (string)groupQualityRow[10];
							if (!usedQualityMap.ContainsKey(keyStr))
							{
								usedQualityMap.Add(keyStr, groupQualityRow);
								orderedStreamQualList.Add(keyStr);
							}
						}
						
					}
				}
				#endregion
				
				#region Populate Process Group list for this Node (all periods)
				
				// The group quality loop above must run first, because this loop depends on
				// usedBlendGroupMap. Group column order is the order of first appearance in
				// BlendGroupMember.
				foreach (DataRow groupMemberRow in blendGroupMemberRows)
				{
					if (!groupMemberRow.IsNull(4) && !groupMemberRow.IsNull(5))
					{
						otherBlendID = (int)groupMemberRow[4];
						valBlendID = (int)groupMemberRow[5];
						
						if (usedBlendGroupMap.ContainsKey(otherBlendID))
						{
							if (!processBlendGroupMap.ContainsKey(otherBlendID))
							{
								processBlendGroupMap.Add(otherBlendID, groupMemberRow);
								processBlendGroupIDList.Add(otherBlendID);
							}

							Hashtable htTemp;
							
							if (!usedGroupQualityMap.ContainsKey(otherBlendID))
							{
								htTemp = new Hashtable(20);
								usedGroupQualityMap.Add(otherBlendID, htTemp);
							}
							else
							{
								htTemp = (Hashtable)usedGroupQualityMap[otherBlendID];
							}
							
							// A blend listed twice under one group is stored once, so its recipe
							// amounts are not added twice into the group total.
							if (!htTemp.ContainsKey(valBlendID))
								htTemp.Add(valBlendID, groupMemberRow);
						}
					}
				}

				#endregion
				
				#region Load data into Array
				
				// Loop through the periods calculating the blend percents
				for (int i = 0; i < periodCount; i++ )
				{
					periodID = periodIDs[i];
					
					// set up table
					TableData table = dataListLocal.AddTable();
					// Only periodic solutions get a title; single-period tables have none.
					if (isPeriodic)
					{
						keyStr = GetResourceString("Period");
						keyStr += "      ";
						keyStr += solutionInfo.PeriodDescription(solutionID,caseID,i);
						table.Title = keyStr;
					}

					// The header row is two leading cells, then two cells per blend or group, so
					// it lines up with the Vol/Wgt and Qual/Spec pairs below.
					TableRow headerRow = table.AddRow();
					headerRow.AddCell();
					headerRow.AddCell();
                    foreach (int blendIDVar in processBlendIDList)
					{
                        DataRow streamRow = (DataRow)processBlendMap[blendIDVar];
                        keyStr = (string)streamRow[3];
						headerRow.AddCell(keyStr,CellAlignment.AlignLeft);
						headerRow.AddCell();
					}
					foreach (int groupID_Var in processBlendGroupIDList)
					{
                        keyStr = groupSrc.GetGroupNameByGroupID(modelID,groupID_Var);
                        headerRow.AddCell(keyStr,CellAlignment.AlignLeft);
                        headerRow.AddCell();
                    }

					TableRow valHeaderRow = table.AddRow();
					TableCell dataCell, dataCellVal, dataCellWgt, descCell, unitCell;
					descCell = valHeaderRow.AddCell(GetResourceString("Blend Stock"),CellAlignment.AlignLeft);
					valHeaderRow.AddCell();
					for (int j=0; j < processBlendIDList.Count; j++)
					{
						valHeaderRow.AddCell(GetResourceString("Vol"),CellAlignment.AlignRight);
						valHeaderRow.AddCell(GetResourceString("Wgt"),CellAlignment.AlignRight);
					}
					for (int j=0; j < processBlendGroupIDList.Count; j++)
					{
						valHeaderRow.AddCell(GetResourceString("Vol"),CellAlignment.AlignRight);
						valHeaderRow.AddCell(GetResourceString("Wgt"),CellAlignment.AlignRight);
					}
					
					// fill stream values in table data for each fuels model for this period

					foreach (DataRow feedRow in orderedFeedList)
					{
						feedID = (int)feedRow[5];

						valHeaderRow = table.AddRow();
						streamDesc = (string)feedRow[9];
						valHeaderRow.AddCell(streamDesc,CellAlignment.AlignLeft);

						if (!feedRow.IsNull(10))
							keyStr = (string)feedRow[10];
						else
							keyStr = "";
						valHeaderRow.AddCell(keyStr,CellAlignment.AlignLeft);

                        
                        // assign status and volume for each stream
                        foreach (int blendIDVar in processBlendIDList)
						{
							dataCellVal = valHeaderRow.AddCell();
							dataCellVal.Align = CellAlignment.AlignRight;
							dataCellVal.DecimalPoint = 1;
							dataCellWgt = valHeaderRow.AddCell();
							dataCellWgt.Align = CellAlignment.AlignRight;
							dataCellWgt.DecimalPoint = 1;
							
							MultipleIntegerKey key = new MultipleIntegerKey(3);
							key.SetValue(0, periodID);
							key.SetValue(1, blendIDVar);
							key.SetValue(2, feedID);
							if (processFeedQuantityMap.ContainsKey(key))
							{
								DataRow tempRow = (DataRow)processFeedQuantityMap[key];
								if (!tempRow.IsNull(6))
								    dataCellVal.Value = (double)tempRow[6];
								if (!tempRow.IsNull(7))
								    dataCellWgt.Value = (double)tempRow[7];
							}
						}
						foreach (int groupID_Var in processBlendGroupIDList)
						{
							dataCellVal = valHeaderRow.AddCell();
							dataCellVal.Align = CellAlignment.AlignRight;
							dataCellVal.DecimalPoint = 1;
							dataCellWgt = valHeaderRow.AddCell();
							dataCellWgt.Align = CellAlignment.AlignRight;
							dataCellWgt.DecimalPoint = 1;
							
							if (usedGroupQualityMap.ContainsKey(groupID_Var))
							{
								Hashtable htTemp = (Hashtable)usedGroupQualityMap[groupID_Var];
								
								// Group volume and weight are sums over every member blend that
								// has a recipe row for this period and feed. A null volume or
								// weight on any member marks that whole sum as unknown and leaves
								// the cell empty.
								double vTemp = 0.0f;
                                bool bvTemp = false;
                                double wTemp = 0.0f;
                                bool bwTemp = false;
								
								foreach (int blendIDKey in htTemp.Keys)
								{
									MultipleIntegerKey key = new MultipleIntegerKey(3);
									key.SetValue(0, periodID);
									key.SetValue(1, blendIDKey);
									key.SetValue(2, feedID);
									if (processFeedQuantityMap.ContainsKey(key))
									{
										DataRow tempRow = (DataRow)processFeedQuantityMap[key];
										if (!tempRow.IsNull(6))
											vTemp += (double)tempRow[6];
										else
											bvTemp = true;
										if (!tempRow.IsNull(7))
											wTemp += (double)tempRow[7];
										else
											bwTemp = true;
									}
								}
								
								// Totals within DEFAULT_PRECISION of zero are left blank, so
								// groups that do not use this feed show empty cells rather than
								// 0.0.
								if (!bvTemp && Math.Abs(vTemp)>PimsDataSource.DEFAULT_PRECISION)
									dataCellVal.Value = vTemp;

								if (!bwTemp && Math.Abs(wTemp)>PimsDataSource.DEFAULT_PRECISION)
									dataCellWgt.Value = wTemp;
							}

						}
					}

					// The first added row is left empty on purpose, giving a blank separator
					// before the quality section.
					valHeaderRow = table.AddRow();

					valHeaderRow = table.AddRow();
					valHeaderRow.AddCell(GetResourceString("Blend Qualities"),CellAlignment.AlignLeft);

					valHeaderRow.AddCell();
					for (int j=0; j < processBlendIDList.Count; j++)
					{
						valHeaderRow.AddCell(GetResourceString("Qual"),CellAlignment.AlignRight);
						valHeaderRow.AddCell(GetResourceString("Spec"),CellAlignment.AlignRight);
                    }
					for (int j=0; j < processBlendGroupIDList.Count; j++)
					{
						valHeaderRow.AddCell(GetResourceString("Qual"),CellAlignment.AlignRight);
						valHeaderRow.AddCell(GetResourceString("Spec"),CellAlignment.AlignRight);
					}
					
					
					// fill streams quality values in table data for each fuels model for this period
					foreach (string qualKey in orderedStreamQualList)
					{
						DataRow qualityRow = (DataRow)usedQualityMap[qualKey];
						// The quality ID comes from the first row that registered this key. The
						// same ID is used to look up every blend and group in the period, so one
						// key stands for one quality across all columns.
						qualID = (int)qualityRow["QualityID"];

						valHeaderRow = table.AddRow();
						valHeaderRow.AddCell(qualKey,CellAlignment.AlignLeft);
						if (!qualityRow.IsNull("Description"))
							keyStr = (string)qualityRow["Description"];
						else
							keyStr = "";
						valHeaderRow.AddCell(keyStr,CellAlignment.AlignLeft);

                        // assign min/max/constraint val for each stream
                        foreach (int blendIDVar in processBlendIDList)
						{
							dataCell = valHeaderRow.AddCell();
							dataCell.Align = CellAlignment.AlignRight;
							dataCell.DecimalPoint = 3;
							descCell = valHeaderRow.AddCell();
							descCell.Align = CellAlignment.AlignRight;
							descCell.DecimalPoint = 3;
							
							MultipleIntegerKey key = new MultipleIntegerKey(3);
							key.SetValue(0, periodID);
							key.SetValue(1, blendIDVar);
							key.SetValue(2, qualID);
							if (processBlendQualityMap.ContainsKey(key))
							{
								DataRow tempRow = (DataRow)processBlendQualityMap[key];
								// Min rows show the blend value (column 6) beside the minimum
								// (column 9). Max rows show it beside the maximum (column 10). P
								// rows show only column 7.
								if (qualKey.StartsWith("N"))
								{
									if (!tempRow.IsNull(6))
										dataCell.Value = (double)tempRow[6];
									if (!tempRow.IsNull(9))
										descCell.Value = (double)tempRow[9];
								}
								else if (qualKey.StartsWith("X"))
								{
									if (!tempRow.IsNull(6))
										dataCell.Value = (double)tempRow[6];
									if (!tempRow.IsNull(10))
										descCell.Value = (double)tempRow[10];
								}
								else
								{
									if (!tempRow.IsNull(7))
										dataCell.Value = (double)tempRow[7];
								}
							}

						}
						foreach (int groupID_Var in processBlendGroupIDList)
						{
							dataCell = valHeaderRow.AddCell();
							dataCell.Align = CellAlignment.AlignRight;
							dataCell.DecimalPoint = 3;
							descCell = valHeaderRow.AddCell();
							descCell.Align = CellAlignment.AlignRight;
							descCell.DecimalPoint = 3;
							
							MultipleIntegerKey key = new MultipleIntegerKey(3);
							key.SetValue(0, periodID);
							key.SetValue(1, groupID_Var);
							key.SetValue(2, qualID);
							if (processBlendGroupQualityMap.ContainsKey(key))
							{
								DataRow tempRow = (DataRow)processBlendGroupQualityMap[key];
								// Group quality rows use a different layout from blend quality
								// rows: minimum in column 7, maximum in column 8, and for P rows
								// the value comes from column 6.
								if (qualKey.StartsWith("N"))
								{
									if (!tempRow.IsNull(6))
										dataCell.Value = (double)tempRow[6];
									if (!tempRow.IsNull(7))
										descCell.Value = (double)tempRow[7];
								}
								else if (qualKey.StartsWith("X"))
								{
									if (!tempRow.IsNull(6))
										dataCell.Value = (double)tempRow[6];
									if (!tempRow.IsNull(8))
										descCell.Value = (double)tempRow[8];
								}
								else
								{
									if (!tempRow.IsNull(6))
										dataCell.Value = (double)tempRow[6];
								}
							}
						}
					}
                }
				#endregion

				resManager.LookupOption = oldSetting;
				return dataListLocal;
			}
		}

			
		/// <summary>
		/// Gets info from the PrBlendQuantity and PrBlendRecipe tables creating a map from
		/// period/blending stream to the blending disposition for the stream
		/// WHich is sum of the feeds for the streams minus the sum of recipe components
		/// </summary>
		/// <param name="modelID">id of node for which to retrieve data</param>
		/// <param name="periodBlendValMap">Map of blending stream volumes indexed by period/stream id</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetBlendingDispositionInfo(int modelID, ref MultiIntHashtable periodBlendValMap)
		{
			lock (this)
			{
				System.Data.DataRow[] blendQuantityRows = DoNodeFiltering("PrBlendQuantity",modelID,null);
				System.Data.DataRow[] blendRecipeRows = DoNodeFiltering("PrBlendRecipe",modelID,null);
				int periodID;
				int blendID;
				double val;
				//first loop through blend quantity table to determine the sum of the feeds minus
				//the sum of the blend recipes from the PrBlendRecipe table
				periodBlendValMap = new MultiIntHashtable(2);
				// Result per period/blend = recipe total consumed minus quantity produced.
				// Example: produced 100 and consumed 30+20 gives -50. Once a null value is hit,
				// BadValue stays set and no further amounts are added.
				MultipleIntegerKey key=null;
				DoubleValue val_obj=null;
				foreach (System.Data.DataRow row in blendQuantityRows)
				{
					if (!row.IsNull(2) && !row.IsNull(4))
					{
						periodID = (int)row[2];
						blendID = (int)row[4];
						key = new MultipleIntegerKey(2);
						key.SetValue(0,periodID);
						key.SetValue(1,blendID);
						if(!periodBlendValMap.ContainsKey(key)) 
						{
							//didn't already have a value under this key
							//so create a new val object and init it to zero
							val_obj = new DoubleValue();
							val_obj.Val = 0.0;
							periodBlendValMap.Add(key,val_obj);
						}
						else
						{
							//already had a value place holder object for this key so
							//just get the val object
							val_obj = (DoubleValue)periodBlendValMap[key];
						}
						if (!row.IsNull(5) && !val_obj.BadValue)
						{
							val = (double)row[5];
							val_obj.Val -= val;
						}
						else
						{
							val_obj.BadValue = true;
						}
					}
				}
				foreach (System.Data.DataRow row in blendRecipeRows)
				{
					// Key is the blend in column 5 (the consumed component), not the recipe's own
					// blend in column 4. So consumption is charged to the stream used as a feed.
					if (!row.IsNull(3) && !row.IsNull(5))
					{
						periodID = (int)row[3];
						blendID = (int)row[5];
						key = new MultipleIntegerKey(2);
						key.SetValue(0,periodID);
						key.SetValue(1,blendID);
						if(!periodBlendValMap.ContainsKey(key)) 
						{
							//didn't already have a value under this key
							//so create a new val object and init it to zero
							val_obj = new DoubleValue();
							val_obj.Val = 0.0;
							periodBlendValMap.Add(key,val_obj);
						}
						else
						{
							//already had a value place holder object for this key so
							//just get the val object
							val_obj = (DoubleValue)periodBlendValMap[key];
						}

						if (!row.IsNull(6) && !val_obj.BadValue)
						{
							val = (double)row[6];
							val_obj.Val += val;
						}
						else
						{
							val_obj.BadValue = true;
						}

					}
				}
				
				return true;
			}
		}
		
		
		/// <summary>
		/// Gets info from the PrBlendQuantity or PrBlendRecipe table creating maps from
		/// period/blending stream to the produced or consumed volume and weight of the stream
		/// </summary>
		/// <param name="modelID">id of node for which to retrieve data</param>
		/// <param name="forConsume">true to collect consumed quantities, false to collect produced quantities</param>
		/// <param name="periodBlendVolMap">Map of blending stream volumes indexed by period/stream id</param>
		/// <param name="periodBlendWgtMap">Map of blending stream weights indexed by period/stream id</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetBlendingProduceConsumeInfo(int modelID, bool forConsume, ref MultiIntHashtable periodBlendVolMap, ref MultiIntHashtable periodBlendWgtMap)
		{
			lock (this)
			{
				periodBlendVolMap = new MultiIntHashtable(2);
				periodBlendWgtMap = new MultiIntHashtable(2);
				MultipleIntegerKey key=null;
				DoubleValue val_obj=null, wgt_obj=null;
                int periodID, blendID;
				// The produce path sums PrBlendQuantity (volume column 5, weight column 6) per
				// period/blend. Both maps always get the same keys, because entries are created in
				// pairs.
				if(!forConsume) //PRODUCE
				{
					System.Data.DataRow[] blendQuantityRows = DoNodeFiltering("PrBlendQuantity",modelID,null);
					foreach (System.Data.DataRow row in blendQuantityRows)
					{
						if (!row.IsNull(2) && !row.IsNull(4))
						{
							periodID = (int)row[2];
							blendID = (int)row[4];
							key = new MultipleIntegerKey(2);
							key.SetValue(0,periodID);
							key.SetValue(1,blendID);
							if(!periodBlendVolMap.ContainsKey(key)) 
							{
								//didn't already have a value under this key
								//so create a new val object and init it to zero
								val_obj = new DoubleValue();
								val_obj.Val = 0.0;
								periodBlendVolMap.Add(key,val_obj);
								wgt_obj = new DoubleValue();
								wgt_obj.Val = 0.0;
								periodBlendWgtMap.Add(key,wgt_obj);
							}
							else
							{
								//already had a value place holder object for this key so
								//just get the val object
								val_obj = (DoubleValue)periodBlendVolMap[key];
								wgt_obj = (DoubleValue)periodBlendWgtMap[key];
							}
							if (!row.IsNull(5) && !val_obj.BadValue)
								val_obj.Val += (double)row[5];
							else
								val_obj.BadValue = true;

							if (!row.IsNull(6) && !wgt_obj.BadValue)
								wgt_obj.Val += (double)row[6];
							else
								wgt_obj.BadValue = true;

						}
					}

				}
				else //CONSUME
				{
					// The consume path keys on the component in column 5 and sums recipe volume
					// (column 6) and weight (column 7).
					System.Data.DataRow[] blendRecipeRows = DoNodeFiltering("PrBlendRecipe",modelID,null);
					
					foreach (System.Data.DataRow row in blendRecipeRows)
					{
						if (!row.IsNull(3) && !row.IsNull(5))
						{
							periodID = (int)row[3];
							blendID = (int)row[5];
							key = new MultipleIntegerKey(2);
							key.SetValue(0,periodID);
							key.SetValue(1,blendID);
							if(!periodBlendVolMap.ContainsKey(key)) 
							{
								//didn't already have a value under this key
								//so create a new val object and init it to zero
								val_obj = new DoubleValue();
								val_obj.Val = 0.0;
								periodBlendVolMap.Add(key,val_obj);
								wgt_obj = new DoubleValue();
								wgt_obj.Val = 0.0;
								periodBlendWgtMap.Add(key,wgt_obj);
							}
							else
							{
								//already had a value place holder object for this key so
								//just get the val object
								val_obj = (DoubleValue) periodBlendVolMap[key];
								wgt_obj = (DoubleValue)periodBlendWgtMap[key];
							}
							if (!row.IsNull(6) && !val_obj.BadValue)
								val_obj.Val += (double)row[6];
							else
								val_obj.BadValue = true;

							if (!row.IsNull(7) && !wgt_obj.BadValue)
								wgt_obj.Val += (double)row[7];
							else
								wgt_obj.BadValue = true;

						}
						
					}
				}
				return true;
			}
		}

		internal bool GetRecursionLogSuscepList(int nodeID, ref ArrayList orderSuscepList, ref MultiIntHashtable periodValueMap, ref MultiIntHashtable periodInitValueMap)
		{
			lock (this)
			{
				orderSuscepList = new ArrayList(50);
				periodValueMap = new MultiIntHashtable(3);
				periodInitValueMap = new MultiIntHashtable(3);
				
				DataRow[] suscepRows = DoNodeFiltering("PrSusceptibility",nodeID,null);
				
				int periodID;
				int blendID;
				int qualityID;
				int utilityID;
				double value;
				double initialValue;
				MultipleIntegerKey suscepKey;
				DoubleValue value_obj;
				MultiIntHashtable orderedKeyMap = new MultiIntHashtable(2);
                SuscepInfoID id;

                foreach (DataRow suscepRow in suscepRows)
				{
					if ((!suscepRow.IsNull(2) && !suscepRow.IsNull(4))
						&&
						(!suscepRow.IsNull(5) && !suscepRow.IsNull(6)))
					{
						periodID = (int)suscepRow[2];
						blendID = (int)suscepRow[4];
						qualityID = (int)suscepRow[5];
						utilityID = (int)suscepRow[6];
						
						// List order follows first appearance of each blend/quality pair. The
						// utility ID recorded is the one from that first row; later rows with
						// another utility do not add entries.
						suscepKey = new MultipleIntegerKey(2);
						suscepKey.SetValue(0, blendID);
						suscepKey.SetValue(1, qualityID);
						
						//check to see if this combination has already been added to the order list
						if (!orderedKeyMap.ContainsKey(suscepKey))
						{
                            //add this sortSuscep key to the ordered list
                            id = new SuscepInfoID();
                            id.BlendID = blendID;
                            id.QualityID = qualityID;
                            id.UtilityID = utilityID;
                            orderSuscepList.Add(id);

							orderedKeyMap.Add(suscepKey,suscepKey);
						}

						//get the sensitivity value for this period/blend/quality combination
						suscepKey = new MultipleIntegerKey(3);
						suscepKey.SetValue(0, periodID);
						suscepKey.SetValue(1, blendID);
						suscepKey.SetValue(2, qualityID);
						
						//only update the period value if its not already set
						if (!suscepRow.IsNull(7) && !periodValueMap.ContainsKey(suscepKey))
						{
							//add a new value collector for this sortSuscep ID
							value_obj = new DoubleValue();
							value_obj.Val = (double)suscepRow[7];
							periodValueMap.Add(suscepKey,value_obj);
						}

						//only update the initial value if its not already set
						if (!suscepRow.IsNull(8) && !periodInitValueMap.ContainsKey(suscepKey))
						{
							//add a new value collector for this initial sortSuscep ID
							initialValue = (double)suscepRow[8];
							value_obj = new DoubleValue();
							value_obj.Val = initialValue;
							periodInitValueMap.Add(suscepKey,value_obj);
						}
					}
				}

				return true;
			}
		}

		private class RFGDescription : System.ICloneable , IEquatable<RFGDescription>
		{
			public int blendTypeID;
			public int equationID;
			public int areaID;
			public int phaseID;
			public int seasonID;
			public int periodID;
			public int blendID;
			public string blendType = "Unknown";
			public string equation = "Unknown";
			public string area = "Unknown";
			public string phase = "Unknown";
			public string season = "Unknown";

			private RFGDescription(RFGDescription copy)
			{
				blendTypeID = copy.blendTypeID; 
				equationID = copy.equationID;
				areaID = copy.areaID;
				phaseID = copy.phaseID;
				seasonID = copy.seasonID;
				periodID = copy.periodID;
				blendID = copy.blendID;
				// Fresh string copies are made so the clone holds its own instances rather than
				// references to the source strings.
				blendType = String.Copy(copy.blendType);
				equation = String.Copy(copy.equation);
				area = String.Copy(copy.area);
				phase = String.Copy(copy.phase);;
				season = String.Copy(copy.season);;
			}

			public RFGDescription()
			{
			}


			#region ICloneable Members

			public object Clone()
			{
				return new RFGDescription(this);
			}

			#endregion

			#region IEquatable<RFGDescription> Members

			public bool Equals(RFGDescription other)
			{
				// Reference check comes first so comparing an instance to itself skips the
				// field-by-field comparison. A null argument falls through to field access on
				// other.
				if ((object)this == (object)other)
					return true;

				if (this.blendTypeID == other.blendTypeID
					&& this.equationID == other.equationID
					&& this.areaID == other.areaID
					&& this.phaseID == other.phaseID
					&& this.seasonID == other.seasonID 
					&& this.periodID == other.periodID 
					&& this.blendID == other.blendID 
					&& this.blendType.CompareTo(other.blendType) == 0
					&& this.equation.CompareTo(other.equation) == 0
					&& this.area.CompareTo(other.area) == 0
					&& this.phase.CompareTo(other.phase) == 0
					&& this.season.CompareTo(other.season) == 0
					)
					return true;
				else
					return false;
			}

			public override bool Equals(object obj)
			{
				if (obj is RFGDescription)
					return Equals((RFGDescription)obj);
				else
					return false;
			}

			

			public override int GetHashCode()
			{
				// Hash is blendID raised to periodID, truncated to int. Example: blendID 3,
				// periodID 2 gives 9. Larger values overflow the int range. Equal descriptions
				// always share blendID and periodID, so they hash alike. Every other field is left
				// out of the hash.
				return (int)Math.Pow((double)this.blendID,(double)this.periodID);
			}

			/// <summary>
			/// Goes through object.Equals, so two nulls are equal and a null on one side is unequal
			/// without calling the typed Equals.
			/// </summary>
			public static bool operator==(RFGDescription thisOne, RFGDescription otherOne)
			{
				return object.Equals(thisOne, otherOne);
			}
			public static bool operator!=(RFGDescription thisOne, RFGDescription otherOne)
			{
				return !object.Equals(thisOne, otherOne);
			}

			#endregion
		}

		private enum RecInvSpValues 
		{ 
			DontIncInv,
			IncInv,
			IncInvInPoolAndBlendSpecs
		}

		/// <summary>
		/// Get information about a blending stream
		/// </summary>
		/// <param name="row">a row from the PrBlend table</param>
		/// <param name="id">id of blend</param>
		/// <param name="name">name of blend</param>
		/// <param name="description">Description of blend</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetBlendStreamName(DataRow row, ref int id, ref string name, ref string description)
		{
			lock (this)
			{
				// Returns false without touching the outputs when the name or ID is missing. A
				// missing description becomes an empty string.
				if (!row.IsNull(3) && !row.IsNull(4))
				{
					id = (int)row[4];
					name = (string)row[3]; 
					if (!row.IsNull(5))
						description = (string)row[5]; 
					else
						description = "";
					return true;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// Get a blend quality data row from the block data - Can be used to loop through all rows
		/// </summary>
		/// <param name="row">Collected data row for the process blend quality</param>
		/// <param name="blendID">id of blend</param>
		/// <param name="qualityID">id of quality</param>
		/// <param name="qualityName">name of quality</param>
		/// <param name="blendVal">stream blend value of quality</param>
		/// <param name="badBlendVal">true if blend val counter or period is bad</param>
		/// <param name="val">computed value of quality</param>
		/// <param name="badVal">true if counter or period of val is bad</param>
		/// <param name="minVal">specified minimum value of quality</param>
		/// <param name="badMinVal">true if counter or period of min val is bad</param>
		/// <param name="maxVal">specified maximum value of quality</param>
		/// <param name="badMaxVal">true if counter or period of max val is bad</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetBlendQualityRowData(DataRow row, ref int blendID, ref int qualityID, ref string qualityName, ref double blendVal, ref bool badBlendVal, 
		    ref double val, ref bool badVal, ref double minVal, ref bool badMinVal, ref double maxVal, ref bool badMaxVal)	
		{
			lock (this)
			{
				// The same columns the report requires (blend, quality, name) gate the row.
				// Numeric outputs are written only when present, with their bad flags set to
				// match.
				if (!row.IsNull(4) && !row.IsNull(5) && !row.IsNull(13))
				{
					blendID = (int)row[4];
					qualityID = (int)row[5];
					qualityName = (string)row[13];
					if (!row.IsNull(6))
					{
						blendVal = (double)row[6];
						badBlendVal = false;
					}
					else
					{
						badBlendVal = true;
					}
					if (!row.IsNull(7))
					{
						val = (double)row[7];
						badVal = false;
					}
					else
					{
						badVal = true;
					}
					if (!row.IsNull(9))
					{
						minVal = (double)row[9];
						badMinVal = false;
					}
					else
					{
						badMinVal = true;
					}
					if (!row.IsNull(10))
					{
						maxVal = (double)row[10];
						badMaxVal = false;
					}
					else
					{
						badMaxVal = true;
					}
					return true;
				}
				else
					return false;
			}
		}

		/// <summary>
		/// Set the primary key back to normal cause spanning periods messes it up
		/// </summary>
		/// <param name="unSet">false - put it back the way it was, true - set to no primary key.</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool SetPrimaryKeyForSpanningSpecBlend(bool unSet)
		{
			// Locks the data set as well as this instance, so a primary key change cannot overlap
			// a Rows.Find in GetBlendQuantityRowData.
			lock (this)
			{
				lock (dataSet)
				{
					DataTable table = dataSet.Tables["PrBlendQuantity"];
					
					try
					{
						// Restoring the key fails, and false is returned, if rows that now share
						// PeriodID/NodeID/BlendID are present.
						if (!unSet)
						{
							//set the original primary key back
							DataColumn[] pCols = new DataColumn[3];
							pCols[0] = table.Columns["PeriodID"];
							pCols[1] = table.Columns["NodeID"];
							pCols[2] = table.Columns["BlendID"];
							table.PrimaryKey = pCols;
						
						}
						else
							table.PrimaryKey = null;
					}
					catch
					{
						return false;
					}
					return true;
				}
			}
		}

		/// <summary>
		/// Gets the blend quantity row data for a given period/node/blend combo
		/// </summary>
		/// <param name="periodID">id of period</param>
		/// <param name="nodeID">id of node</param>
		/// <param name="blendID">id of blend</param>
		/// <param name="volActivity">computed blended volume</param>
		/// <param name="badVolActivity">true if counter or period of volume is bad</param>
		/// <param name="wgtActivity">computed blended weight</param>
		/// <param name="badWgtActivity">true if counter iff period of weight is bad</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetBlendQuantityRowData(int periodID, int nodeID, int blendID, ref double volActivity, ref bool badVolActivity, 
			ref double wgtActivity, ref bool badWgtActivity)			
		{
			lock (this)
			{
				lock (dataSet)
				{
					DataTable table = dataSet.Tables["PrBlendQuantity"];
					object[] keyVals = new object[3];
					keyVals[0] = periodID;
					keyVals[1] = nodeID;
					keyVals[2] = blendID;
					
					// Rows.Find needs the PeriodID/NodeID/BlendID primary key in place. With the
					// key removed by SetPrimaryKeyForSpanningSpecBlend(true), Find throws instead
					// of returning null.
					DataRow row = table.Rows.Find(keyVals);
					if (row == null)
						return false;
					
					// On a null column the out value is left unchanged and only the bad flag is
					// set. Callers must check the flag before using the value.
					badVolActivity = false;
					if (!row.IsNull(5))
					{
						volActivity = (double)row[5];
					}
					else
					{
						badVolActivity = true;
					}

					badWgtActivity = false;
					if (!row.IsNull(6))
					{
						wgtActivity = (double)row[6];
					}
					else
					{
						badWgtActivity = true;
					}
					
					return true;
				}
			}
		}

		/// <summary>
		/// Get the static quality data for a given node and period
		/// </summary>
		/// <param name="nodeID">id of node</param>
		/// <param name="periodID">id of period</param>
		/// <param name="groupQualityListMap">map of group id to a list of reference data rows</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetPeriodSpanGroupQualityListMap(int nodeID, int periodID, ref Hashtable groupQualityListMap)
		{
			lock (this)
			{
				// Only this period's rows are read. Each group's list keeps rows in table order,
				// duplicates included.
				DataRow[] blendGroupQualityRows = DoNodeFiltering("PrGroupQuality",nodeID,"PeriodID="+periodID.ToString());
				
				groupQualityListMap = new Hashtable(30);
                
                ArrayList qualList;
                int groupID, qualID;

                foreach (DataRow groupQualityRow in blendGroupQualityRows)
				{
					if (!groupQualityRow.IsNull(4)
						&& !groupQualityRow.IsNull(5) && !groupQualityRow.IsNull(10))
					{
						// get data
						groupID = (int)groupQualityRow[4];
						qualID = (int)groupQualityRow[5];

						// put into map
						if (!groupQualityListMap.ContainsKey(groupID))
						{
							qualList = new ArrayList(50);
							groupQualityListMap.Add(groupID,qualList);
						}
						else
						{
							qualList = (ArrayList)groupQualityListMap[groupID];
						}

						qualList.Add(groupQualityRow);		
					}
				}
				
				return true;
			}
		}

		/// <summary>
		/// Get data row for PrGroupQuality
		/// </summary>
		/// <param name="row">data row from table PrGroupQuality</param>
		/// <param name="qualityID">id of quality</param>
		/// <param name="name">name of quality</param>
		/// <param name="description">description of quality</param>
		/// <param name="val">specified quality value</param>
		/// <param name="badVal">true if count or period of val is bad</param>
		/// <param name="minVal">specified minimum quality value</param>
		/// <param name="badMinVal">true if count or period of minVal is bad</param>
		/// <param name="maxVal">specified maximum quality value</param>
		/// <param name="badMaxVal">true if count or period of maxVal is bad</param>
		/// <param name="margVal">marginal value</param>
		/// <param name="badMargVal">true if count or period of marginal value is bad</param>
		/// <returns>true if successful, false otherwise</returns>
		internal bool GetGroupQualityRowData(DataRow row, ref int qualityID, ref string name, ref string description, ref double val, ref bool badVal, ref double minVal,  
                    ref bool badMinVal, ref double maxVal, ref bool badMaxVal, ref double margVal, ref bool badMargVal)
		{
			lock (this)
			{
				badVal = false;
				badMinVal = false;
				badMaxVal = false;
				badMargVal = false;
				// Unlike the other row helpers, nothing is checked for null here. A null ID or
				// name throws, so callers must pass rows already filtered on columns 5 and 10.
				qualityID = (int)row[5];
				name = (string)row[10];

				if (!row.IsNull(11))
					description = (string)row[11];
				else
					description = "";

				if (!row.IsNull(6))
				{
					val = (double)row[6];
				}
				else
				{
					badVal = true;
				}
				
				if (!row.IsNull(7))
				{
					minVal = (double)row[7];
				}
				else
				{
					badMinVal = true;
				}

				if (!row.IsNull(8))
				{
					maxVal = (double)row[8];
				}
				else
				{
					badMaxVal = true;
				}

				if (!row.IsNull(9))
				{
					margVal = (double)row[9];
				}
				else
				{
					badMargVal = true;
				}

				return true;
			}
		}
	}
}
