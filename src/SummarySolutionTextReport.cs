/*
 * Builds the fixed-width text form of the solution summary report from nine named sections. For
 * each section it supplies the data source type and the queries that fill that source, and it
 * writes a page header with the date, title, version, company, model, case and objective value.
 * Section names reached by index through SectionCount and GetReportSectionName feed
 * GetDataSourceType and WriteSectionTables. The static helpers hold the per-section rules so they
 * can be used without an instance.
 */
using System;
using System.Runtime;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Text;

namespace PimsReporting
{
	public class SummarySolutionTextReport : TextTableReport
	{
		/// <summary>
		/// Both constructors pass everything to the base class and then set the inherited
		/// tocPageStart to 1. They differ only in taking one case ID or an array of them.
		/// </summary>
		public SummarySolutionTextReport(int solutionID, int modelID, int caseID, System.Collections.Generic.List<PimsSolutionInfo> solutionInfos)
			:base(solutionID, modelID, caseID, solutionInfos)
		{
			tocPageStart = 1;
		}

		public SummarySolutionTextReport(int solutionID, int modelID, int[] caseIDs, System.Collections.Generic.List<PimsSolutionInfo> solutionInfos)
			: base(solutionID, modelID, caseIDs, solutionInfos)
		{
			tocPageStart = 1;
		}

		public override string GetTitleText()
		{
			return TitleText(resManager, User);
		}

		/// <summary>
		/// The title, shared with SummarySolutionReport and the summary sheets.
		/// </summary>
		internal static string TitleText(StringLookupManager resManager, Apps user)
		{
			// Athena users get the unified product name resource and all others the standard one.
			// Either is followed by a space and the localized report title.
			return (user==Apps.Athena ? resManager.GetString("IDS_STR_UNIFIEDPIMS") : resManager.GetString("IDS_STR_PIMS")) + " " + resManager.GetString("Pims Model Solution Summary Report");
		}

		public override string SettingReportName
		{
			get 
			{
				return base.SettingReportName + "SummarySolutionReport";
			}
		}

		public override void WriteSectionTables( string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter )
		{
			// The queries run first so the data source already holds this section's rows when the
			// base class writes its tables.
			RunSectionQueries( sectionName, dataSource );
			base.WriteSectionTables(sectionName, dataSource, reportWriter);
		}

		/// <summary>
		/// The queries of a section, shared with SummarySolutionReport.
		/// </summary>
		internal static void RunSectionQueries( string sectionName, IPimsTableReportDataSrc dataSource )
		{
			// A section name not listed here runs no query and leaves the data source unchanged.
			// ProcessCapacity runs its limit query before its capacity query, and both economic
			// summary sections share the same three queries.
			switch( sectionName )
			{
				case "MaterialPurchases":
					dataSource.DoQuery( "PrPurchase" );
					break;
				case "UtilityPurchases":
					dataSource.DoQuery( "PrUtilityPurchase" );
					break;
				case "ProductSales":
					dataSource.DoQuery( "PrSale" );
					break;
				case "UtilitySales":
					dataSource.DoQuery( "PrUtilitySale" );
					break;
				case "CapacityUtilization":
					dataSource.DoQuery( "PrCapacityLimit" );
					break;
				case "ProcessCapacity":
				    dataSource.DoQuery( "PrProcessCapacityLimit" );
				    dataSource.DoQuery( "PrProcessCapacity" );
				    break;
				case "EconomicSummary-DollarRate":
				case "EconomicSummary-DollarTotal":
					dataSource.DoQuery( "PrEconomicSummary" );
					dataSource.DoQuery( "PrFixedCost" );
					dataSource.DoQuery( "PrTransfer" );
					break;
				case "MaterialOutOfBalance":
					dataSource.DoQuery( "PrMaterialBalance" );
					break;
			}
		}

		protected override void WritePageStart( ITextWriter textWriter )
		{
			base.WritePageStart( textWriter );

			// Every header value comes from the first solution info entry, so the list needs at
			// least one element.
			PimsSolutionInfo solutionInfo = (PimsSolutionInfo ) SolutionInfoList[0]; 
			string dateTime = solutionInfo.GetSolutionDateTime(solutionID).ToString();
			textWriter.WriteString( dateTime );
			textWriter.WriteString( ' ', 5 );
			
			string titleStr = GetTitleText();
			textWriter.WriteString( titleStr );
			// The date, five spaces, the title and padding fill a fixed field so the page
			// navigator lines up. With a 19-character date and a 40-character title, 75-19-40 = 16
			// spaces are added and the navigator starts after 80 characters. A combined length
			// over 75 throws instead.
			if (dateTime.Length + titleStr.Length > 75 )
			{
				throw new Exception( Strings.TableTitleIsTooLong );
			} 
			else 
			{
				textWriter.WriteString( ' ', 75-dateTime.Length-titleStr.Length );
			}
			textWriter.WriteString( GetPageNavigatorString() );
			textWriter.WriteLineTerminator();
			textWriter.WriteSingleLine( " " + (User==Apps.Athena ? resManager.GetString("IDS_STR_UNIFIEDPIMS") : resManager.GetString("IDS_STR_PIMS")) + " " +  
				solutionInfo.GetSystemVersion(solutionID) + "        " + solutionInfo.GetCompanyName(solutionID) );

			textWriter.WriteSingleLine( " " + resManager.GetString("IDS_MODEL_NAME_COLON") + " " +
				solutionInfo.GetModelName(solutionID,modelID) + "  " + ExtraPageHeader);
			
			textWriter.WriteSingleLine( " " + resManager.GetString("IDS_CASE_COLON") + " " +
				solutionInfo.GetCaseDescription(solutionID,caseID) );
			textWriter.WriteSingleLine( "" );

			// The "F" format takes its precision from NumberDecimalDigits, so an objective of
			// 1234.5 prints as 1234.500. The setting stays on the inherited numberFormat object
			// after this method returns.
			numberFormat.NumberDecimalDigits = 3;
			string objValue = solutionInfo.GetSolutionObjFunction( solutionID, caseID, modelID ).ToString("F", numberFormat);
			textWriter.WriteSingleLine(" " + resManager.GetString("IDS_FUNCTION_VALUE_COLON") + " " + objValue);
			textWriter.WriteSingleLine( "" );
		}

		public override Type GetDataSourceType(string reportSection)
		{
			return SectionDataSourceType(reportSection);
		}

		/// <summary>
		/// The data source type of a section, shared with SummarySolutionReport.
		/// </summary>
		internal static Type SectionDataSourceType(string reportSection)
		{
			// Purchases and sales of the same kind share a data source type. An unknown section
			// returns null.
			switch( reportSection )
			{
				case "MaterialPurchases":
					return typeof(MaterialPurchaseSaleDataSrc);
				case "UtilityPurchases":
					return typeof(UtilityPurchaseSaleDataSrc);
				case "ProductSales":
					return typeof(MaterialPurchaseSaleDataSrc);
				case "UtilitySales":
					return typeof(UtilityPurchaseSaleDataSrc);
				case "CapacityUtilization":
					return typeof(CapacityDataSrc);
				case "ProcessCapacity":
				    return typeof(ProcessCapacityDataSrc);
				case "EconomicSummary-DollarRate":
				case "EconomicSummary-DollarTotal":
					return typeof(EconomicSummaryDataSrc);
				case "MaterialOutOfBalance":
					return typeof(MaterialBalanceDataSrc);
				default:
					return null;
			}

		}

		public static int SectionCount 
		{
			get 
			{
				return sectionList.Length;
			}
		}

		public static string GetReportSectionName(int index)
		{
			// Valid indexes run from 0 to SectionCount - 1; anything else throws
			// ArgumentException.
			if (index>=sectionList.Length || index<0)
			{
				throw new ArgumentException( Strings.IndexIsOutOfBounds );
			}
			return sectionList[index];
		}

		
		/// <summary>
		/// This order fixes each section's index. Each name must match a case in RunSectionQueries
		/// and SectionDataSourceType to get queries and a data source.
		/// </summary>
		protected static string[] sectionList = 
			{
				"MaterialPurchases", 
				"UtilityPurchases",
				"ProductSales", 
				"UtilitySales",
				"CapacityUtilization",
				"ProcessCapacity",
				"EconomicSummary-DollarRate",
				"EconomicSummary-DollarTotal",
				"MaterialOutOfBalance"
			};
	}

}
