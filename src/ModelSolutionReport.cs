/*
 * Abstract base for the HTML model solution report. It picks the report title from the solution's
 * model type. It writes a banner page with solution notes and warnings for active penalties,
 * quality limits, and out-of-balance utilities and streams. It also writes each page's header
 * table. Every query goes to the first entry of SolutionInfoList, using the solutionID, caseID and
 * modelID passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace PimsReporting
{
	public abstract class ModelSolutionReport : HtmlReport
	{
		public ModelSolutionReport( int solutionID, int modelID, 
			int caseID, List<PimsSolutionInfo> solutionInfos ) : 
			base( solutionID, modelID, caseID, solutionInfos ) 
		{ 
			// The contents start at page 2, after the banner page, which increments page when it
			// finishes.
			tocPageStart = 2;
		}
		public ModelSolutionReport( int solutionID, int modelID, 
			int[] caseIDs, List<PimsSolutionInfo> solutionInfos ) : 
			base( solutionID, modelID, caseIDs, solutionInfos ) 
		{ 
			tocPageStart = 2;
		}
		
		public override string GetTitleText()
		{
			PimsSolutionInfo firstInfo = SolutionInfoList[0];
			// Any model type other than the three multi-period or multi-plant types gets the
			// default title string.
			switch( firstInfo.GetModelType(
			                               solutionID ))
			{
				case ModelType.MultiPeriod:
					return GetResourceString(
					                         "PPIMS MODEL SOLUTION REPORT" );

				case ModelType.MultiPlant:
					return GetResourceString(
					                         "MPIMS MODEL SOLUTION REPORT" );

				case ModelType.MultiPeriodPlant:
					return GetResourceString(
					                         "XPIMS MODEL SOLUTION REPORT" );

				default:
					return GetResourceString(
					                         "PIMS MODEL SOLUTION REPORT" );
			}
		}
		public override void WriteBannerPage( IHtmlWriter htmlWriter ) 
		{ 
			base.WriteBannerPage( htmlWriter );

			htmlWriter.WriteString( "<table align=center border=0 cellpadding=0 cellspacing=0>" );
			htmlWriter.WriteString( "<tr valign=top>" );
			htmlWriter.WriteString( "<td class=bl><strong>" + resManager.GetString( "IDS_NOTES_COLON" )
			                       + "&nbsp;&nbsp;&nbsp;</strong></td>" );
			htmlWriter.WriteString( "<td class=bl><strong>" ); 
 
			

			PimsSolutionInfo firstInfo = SolutionInfoList[0];
			// Notes are numbered from 1 up to the count, inclusive. Empty notes are skipped, and
			// each note's text is written as-is, followed by a line break.
			for ( int i = 1; i <= firstInfo.GetSolutionNoteCount();i++ )
			{
				string solNote = firstInfo.GetSolutionNote(
				                                           solutionID, caseID, i );
				if ( solNote != "" )
				{
					htmlWriter.WriteString( solNote + "<br>" );
				}
			}
            htmlWriter.WriteString( "</strong></td></tr></table>" );

			

			// When modelID is the global model, the check covers every model and depot of the
			// solution and stops at the first one with a penalty. Any other model checks only
			// itself.
			bool hasPenalty = false;
			if ( firstInfo.IsGlobal( solutionID, modelID )) 
			{
				if ( modelID == firstInfo.GetGlobalModelID( solutionID ))
				{
					int[] models = firstInfo.GetSolutionModelIDs( solutionID );
					int[] depots = firstInfo.GetSolutionDepotIDs( solutionID );
					int[] nodesList = new int[models.Length + depots.Length];
					Array.Copy( models, nodesList, models.Length );
					Array.Copy( depots, 0, nodesList, models.Length, depots.Length );

					foreach( int candidateNodeID in nodesList )
					{
						if ( firstInfo.HasPenalty( solutionID, caseID, candidateNodeID ))
						{
							hasPenalty = true;
							break;
						}
					}
				}
				else
					hasPenalty = firstInfo.HasPenalty( solutionID, caseID, modelID );
			}
			else  
				hasPenalty = firstInfo.HasPenalty( solutionID, caseID, modelID );

			if ( hasPenalty == true )
			{
				// The warning links to the penalty_link anchor on this page.
				htmlWriter.WriteString( "<p class=c0>*** <a href=\"#penalty_link\">" );
				htmlWriter.WriteString( resManager.GetString( "IDS_MODEL_HAS_ACTIVE_PENALTIES" )
				                       + "</a> ***</p>" );
			}

			if ( firstInfo.HasQualityLimitByMinMax( solutionID, caseID ))
			{
				htmlWriter.WriteString( "<p class=c0>*** " 
				                       + resManager.GetString( "IDS_LIMIT_BY_MIN_MAX" )
				                       + " ***</p>" );
			}

			// The count line comes first, then the utility table written by
			// WriteLocalOutOfBalanceUtilities. Both show nothing for a null or empty list.
			ArrayList oobUtilList = firstInfo.GetOutofBalanceUtilList( solutionID, caseID, modelID );
			if (( oobUtilList != null  ) && ( oobUtilList.Count > 0 ))
			{
				htmlWriter.WriteString( String.Format( "<p class=c0>*** {0} *** </p>", 
				                                      ( String.Format( resManager.GetString( "IDS_UTILITY_BALANCE" ), oobUtilList.Count ))));
			}
			WriteLocalOutOfBalanceUtilities( htmlWriter );

			ArrayList oobList = firstInfo.GetOutofBalanceMatList( solutionID, caseID,
			                                                     modelID );
			if (( oobList != null  ) && ( oobList.Count > 0 ))
			{
				// The paragraph's name attribute and the stream links share the IDS_OUTOFBALANCE
				// string as their prefix.
				htmlWriter.WriteString( "<p class=c0 name=\"" + resManager.GetString( "IDS_OUTOFBALANCE" )
				                       + "\">*** ");
				string imsg = resManager.GetString( "IDS_NUM_STREAMS_OUTOFBAL" );
				string q = String.Format( imsg, oobList.Count );
				htmlWriter.WriteString( q + " ***</p>" );
			}
			WriteLocalOutOfBalanceStreams( htmlWriter );

			// Counts the banner as a page, so numbering continues from here.
			page ++;
		}
		
		public virtual void WriteLocalOutOfBalanceStreams( IHtmlWriter htmlWriter )
		{
			ArrayList oobList = SolutionInfoList[0].GetOutofBalanceMatList( solutionID, caseID,
			                                                               modelID );
			string pName = "";
			string pLabel = "";
			double pDays = 0.0;
			string line;

			if (( oobList != null  ) && ( oobList.Count > 0 ))
			{
				htmlWriter.WriteString( "<p class=c0><table>" );
				foreach ( OutOfBalanceMaterial oob in oobList )
				{
					
					// pName, pLabel and pDays are reused on each pass. Only the period label is
					// shown.
					SolutionInfoList[0].GetPeriodInfoByPeriodID( solutionID, caseID,
					                                            oob.PeriodID, ref pName, ref pLabel,
					                                            ref pDays );

					line = "<tr><td class=l0><a href=\"#" + resManager.GetString( "IDS_OUTOFBALANCE" );
					// The link target is the prefix, stream ID and period ID joined by
					// underscores. Example: stream 12 in period 3 gives "<prefix>_12_3".
					line += "_" + oob.StreamID + "_" + oob.PeriodID + "\">";
					line += oob.StreamName + "</a></td><td class=l0>" + oob.StreamDesc + "</td><td class=l0>";
					line += pLabel + "</td></tr>";
					htmlWriter.WriteString( line );
				}
				htmlWriter.WriteString( "</table></p>" );
			}
		}
		
		public virtual void WriteLocalOutOfBalanceUtilities( IHtmlWriter htmlWriter )
		{
			ArrayList oobList = SolutionInfoList[0].GetOutofBalanceUtilList( solutionID, caseID, modelID );
			string pName = "";
			string pLabel = "";
			double pDays = 0.0;
			string line;

			if (( oobList != null  ) && ( oobList.Count > 0 ))
			{
				htmlWriter.WriteString( "<p class=c0><table>" );
				foreach ( OutOfBalanceUtility oob in oobList )
				{
					
					
					SolutionInfoList[0].GetPeriodInfoByPeriodID( solutionID, caseID,
						oob.PeriodID, ref pName, ref pLabel,
						ref pDays );

					line = "<tr><td class=l0>" + oob.UtilityName + "</td><td class=l0>" +
						oob.UtilityDesc + "</td><td class=l0>";
					// The utility's slack is printed with default ToString formatting after three
					// non-breaking spaces.
					line += pLabel + "</td><td class=l0>&nbsp;&nbsp;&nbsp;" 
						+ oob.Slack.ToString() + "</td></tr>";

					htmlWriter.WriteString( line );
				}
				htmlWriter.WriteString( "</table></p>" );
			}
		}
		public virtual void WritePenaltyAnchor( ) { }
		


		protected override void WritePageStart( IHtmlWriter htmlWriter )
		{
			base.WritePageStart( htmlWriter );

			string appName;
			PimsSolutionInfo firstInfo = SolutionInfoList[0];

			// The default application name depends on User. The three named model types use fixed
			// names.
			switch ( firstInfo.GetModelType( solutionID ) )
			{
				case ModelType.MultiPeriod:
					appName = "PPIMS";
					break;
				case ModelType.MultiPlant:
					 appName = "MPIMS";
					break;
				case ModelType.MultiPeriodPlant:
					appName = "XPIMS";
					break;
				default:
					appName = User == Apps.Athena ? 
						resManager.GetString( "IDS_STR_UNIFIEDPIMS" ) :
						resManager.GetString( "IDS_STR_PIMS" );
					break;
			}

			htmlWriter.WriteString( "<table width=\"100%\" border=0><tr>" );
			htmlWriter.WriteString( "<td class=bl>" + firstInfo.GetSolutionDateTime( solutionID ) +
				"<br>" + appName + " " + firstInfo.GetSystemVersion( solutionID ) + "</td>" );
			htmlWriter.WriteString( "<td class=bc>" );
			htmlWriter.WriteString( firstInfo.GetCompanyName( solutionID ) + "<br>" );
			// A case description that is blank after trimming is omitted. The model name then
			// follows the colon label with no space added.
			if ((firstInfo.GetCaseDescription( solutionID, caseID )).Trim().Length >0 )
			{
				htmlWriter.WriteString( resManager.GetString( "IDS_MODEL_NAME_COLON" ) + " " + 
					firstInfo.GetModelName( solutionID, modelID ) + "&nbsp;&nbsp;" + 
					resManager.GetString( "IDS_CASE_COLON" ) + " " +
					firstInfo.GetCaseDescription( solutionID, caseID ) + "<br>" );
			}
			else
				htmlWriter.WriteString( resManager.GetString( "IDS_MODEL_NAME_COLON" ) + firstInfo.GetModelName( solutionID, modelID ) + "<br>" );

			// ExtraPageHeader is appended under the model line in the middle cell. The right cell
			// holds the page navigator.
			htmlWriter.WriteString( ExtraPageHeader + "</td>" );
			htmlWriter.WriteString( "<td class=br>" );
			htmlWriter.WriteString( GetPageNavigatorString() + "</td></tr></table>" );
		}
	}
}
