/*
 * Sends each report section request to the builder for that report kind and section, and builds
 * the down-style group purchase tables itself. GetTableDataList checks the report's runtime type
 * in a fixed order, then compares the section name exactly, and returns null when nothing matches.
 * GetDownGrpPurchaseTables picks the model whose settings apply and reads its scale, currency,
 * time and zero-suppression settings. For each period it then lays out one fixed-column table:
 * group member rows, each group followed by a bold total row. Both methods lock on the instance,
 * and the builder re-enters that lock when the dispatcher calls it. They share solutionID, caseID,
 * periodIDs and dataSrcRefList.
 */
using System;
using System.Data;

namespace PimsReporting
{
	public partial class MaterialPurchaseSaleDataSrc : PimsTableReportDataSrc
	{
		/// <summary>
		/// IsInstanceOfType is tested branch by branch, so a report that fits more than one listed
		/// type takes the first branch that matches. Section names are compared with ==, which is
		/// ordinal and case-sensitive. A known report type with an unknown section falls through to
		/// the final null, just as an unknown type does, so callers must handle null.
		/// </summary>
		public override TableDataList GetTableDataList(IPimsTableReport pimsReport, string sectionName)
		{
			// The lock has no braces and guards the single if/else-if chain that follows, which
			// spans the whole method body up to the return of null.
			lock (this)
				if (typeof(DownReport).IsInstanceOfType(pimsReport) || typeof(DownTextReport).IsInstanceOfType(pimsReport))
				{
					if (sectionName == "MaterialPurchases")
					{
						// For down reports the last argument is false. The global full-solution
						// branch below calls the same two builders with true.
						return this.GetDownMatPurchaseTables(pimsReport, pimsReport.ModelID, false);
					}
					if (sectionName == "GroupPurchases")
					{
						return this.GetDownGrpPurchaseTables(pimsReport, pimsReport.ModelID, false);
					}
					if (sectionName == "MaterialSales")
					{
						return this.GetDownMatSaleTables(pimsReport, pimsReport.ModelID);
					}
					if (sectionName == "GroupSales")
					{
						return this.GetDownGrpSaleTables(pimsReport, pimsReport.ModelID);
					}
				}
				else if (typeof(AcrossReport).IsInstanceOfType(pimsReport) || typeof(AcrossTextReport).IsInstanceOfType(pimsReport))
				{
					// In across reports the part of the name after the dash chooses the
					// AcrossReportType, and the Material/Group prefix chooses the builder. The
					// first boolean is true for Sales sections and false for Purchases ones. The
					// next flag is false here and true only in the global periodic branch. The
					// last material flag is false in every call in this method.
					if (sectionName == "MaterialPurchases-Rate")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							false,
							false,
							false);
					}
					if (sectionName == "GroupPurchases-Rate")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							false,
							false);
					}
					if (sectionName == "MaterialSales-Rate")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							true,
							false,
							false);
					}
					if (sectionName == "GroupSales-Rate")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							true,
							false);
					}
					if (sectionName == "MaterialPurchases-PeriodTotal")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							false,
							false,
							false);
					}
					if (sectionName == "GroupPurchases-PeriodTotal")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							false,
							false);
					}
					if (sectionName == "MaterialSales-PeriodTotal")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							true,
							false,
							false);
					}
					if (sectionName == "GroupSales-PeriodTotal")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							true,
							false);
					}
					if (sectionName == "MaterialPurchases-DollarRate")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarRate,
							false,
							false,
							false);
					}
					if (sectionName == "GroupPurchases-DollarRate")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarRate,
							false,
							false);
					}
					if (sectionName == "MaterialSales-DollarRate")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarRate,
							true,
							false,
							false);
					}
					if (sectionName == "GroupSales-DollarRate")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarRate,
							true,
							false);
					}
					if (sectionName == "MaterialPurchases-DollarTotal")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarTotal,
							false,
							false,
							false);
					}
					if (sectionName == "GroupPurchases-DollarTotal")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarTotal,
							false,
							false);
					}
					if (sectionName == "MaterialSales-DollarTotal")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarTotal,
							true,
							false,
							false);
					}
					if (sectionName == "GroupSales-DollarTotal")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.DollarTotal,
							true,
							false);
					}
					// Expanded sections pass only forSale and take no AcrossReportType.
					if (sectionName == "MaterialPurchases-Expanded")
					{
						return GetAcrossMatExpandedTables(pimsReport, pimsReport.ModelID, forSale: false);
					}
					if (sectionName == "GroupPurchases-Expanded")
					{
						return GetAcrossGrpExpandedTables(pimsReport, pimsReport.ModelID, forSale: false);
					}
					if (sectionName == "MaterialSales-Expanded")
					{
						return GetAcrossMatExpandedTables(pimsReport, pimsReport.ModelID, forSale: true);
					}
					if (sectionName == "GroupSales-Expanded")
					{
						return GetAcrossGrpExpandedTables(pimsReport, pimsReport.ModelID, forSale: true);
					}
					// Feedstock cost and product price share one builder, and forPrice chooses
					// between them.
					if (sectionName == "Feedstock-Cost")
					{
						return GetAcrossMatCostPriceTables(pimsReport, pimsReport.ModelID, forPrice: false);
					}
					if (sectionName == "Product-Price")
					{
						return GetAcrossMatCostPriceTables(pimsReport, pimsReport.ModelID, forPrice: true);
					}
				}
				else if (typeof(GlobalPeriodicFullSolutionReport).IsInstanceOfType(pimsReport)
					|| typeof(GlobalPeriodicFullSolutionTextReport).IsInstanceOfType(pimsReport))
				{
					// The global periodic branch reuses the across material and group builders
					// with the second flag set to true. Only Rate and PeriodTotal variants exist
					// here, with no dollar variants.
					if (sectionName == "GlobalPurchases-Rate")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							false,
							true,
							false);
					}
					if (sectionName == "GlobalGroupPurchases-Rate")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.Rate,
							false,
							true);
					}
					if (sectionName == "GlobalPurchases-PeriodTotal")
					{
						return this.GetAcrossMatPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							false,
							true,
							false);
					}
					if (sectionName == "GlobalGroupPurchases-PeriodTotal")
					{
						return this.GetAcrossGrpPurchaseSaleTables(
							pimsReport,
							pimsReport.ModelID,
							AcrossReportType.PeriodTotal,
							false,
							true);
					}
					// The local, market and plant builders get only the report and take no ModelID
					// argument.
					if (sectionName == "LocalPurchases-Rate")
					{
						return GetAcrossLocalPurchaseTables(pimsReport, AcrossReportType.Rate, forGroup: false);
					}
					if (sectionName == "LocalPurchases-PeriodTotal")
					{
						return GetAcrossLocalPurchaseTables(pimsReport, AcrossReportType.PeriodTotal, forGroup: false);
					}
					if (sectionName == "LocalGroupPurchases-Rate")
					{
						return GetAcrossLocalPurchaseTables(pimsReport, AcrossReportType.Rate, forGroup: true);
					}
					if (sectionName == "LocalGroupPurchases-PeriodTotal")
					{
						return GetAcrossLocalPurchaseTables(pimsReport, AcrossReportType.PeriodTotal, forGroup: true);
					}
					if (sectionName == "ProductSales-Rate")
					{
						return this.GetAcrossMarketSaleTables(pimsReport, AcrossReportType.Rate);
					}
					if (sectionName == "ProductSales-PeriodTotal")
					{
						return this.GetAcrossMarketSaleTables(pimsReport, AcrossReportType.PeriodTotal);
					}
					if (sectionName == "FeedstockPurchases-Expanded")
					{
						return GetGlobalPurchaseExpandedTables(pimsReport);
					}
					if (sectionName == "ProductSales-Expanded")
					{
						return GetMarketSaleExtendedTables(pimsReport);
					}
					if (sectionName == "MarketGroups-Rate")
					{
						return GetAcrossMarketGroupsTable(pimsReport, AcrossReportType.Rate);
					}
					if (sectionName == "PlantGroups-Rate")
					{
						return GetAcrossPlantGroupsTable(pimsReport, AcrossReportType.Rate);
					}
					if (sectionName == "MarketGroups-PeriodTotal")
					{
						return GetAcrossMarketGroupsTable(pimsReport, AcrossReportType.PeriodTotal);
					}
					if (sectionName == "PlantGroups-PeriodTotal")
					{
						return GetAcrossPlantGroupsTable(pimsReport, AcrossReportType.PeriodTotal);
					}
				}
				else if (typeof(GlobalFullSolutionReport).IsInstanceOfType(pimsReport) || typeof(GlobalFullSolutionTextReport).IsInstanceOfType(pimsReport))
				{
					// Global non-periodic reports reuse the down builders with the global flag
					// true, which gives them the "Global" titles and anchors.
					if (sectionName == "GlobalPurchases")
					{
						return this.GetDownMatPurchaseTables(pimsReport, pimsReport.ModelID, true);
					}
					if (sectionName == "GlobalGroupPurchases")
					{
						return this.GetDownGrpPurchaseTables(pimsReport, pimsReport.ModelID, true);
					}
					if (sectionName == "LocalPurchases")
					{
						return this.GetDownLocalPurchaseTables(pimsReport, false);
					}
					if (sectionName == "LocalGroupPurchases")
					{
						return this.GetDownLocalPurchaseTables(pimsReport, true);
					}
					if (sectionName == "ProductSales")
					{
						return this.GetDownMarketSaleTables(pimsReport);
					}
					if (sectionName == "ProductSalesSummary")
					{
						return GetSaleSummaryTables(pimsReport);
					}
					if (sectionName == "MarketGroups")
					{
						return this.GetDownMarketGroupsTable(pimsReport);
					}
					if (sectionName == "PlantGroups")
					{
						return this.GetDownPlantGroupsTable(pimsReport);
					}
				}
				else if (typeof(SummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					// The solution's periodicity decides between the across (periodic) and down
					// sheet builders. Of the four booleans, the first is true for sales, the
					// second true for the global sheet, the third true only for
					// SummarySolutionReport, and the fourth true for pricing sections.
					bool isPeriodic = this.solutionInfo.IsPeriodic(this.solutionID);

					if (sectionName == "MaterialPurchases")
					{
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, false, false, false);
						}
						return GetDownPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, false, false, false);
					}
					if (sectionName == "ProductSales")
					{
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, true, false, false, false);
						}
						return GetDownPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, true, false, false, false);
					}
					else if (sectionName == "MaterialPurchases-Pricing")
					{
						// Pricing sections always use the across builder, whether or not the
						// solution is periodic.
						return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, false, false, true);
					}
					else if (sectionName == "ProductSales-Pricing")
					{
						return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, true, false, false, true);
					}
					else if (sectionName == "PricingTitle")
					{
						// The pricing title is built inline as one table of two left-aligned rows:
						// the localized heading, then a rule of equals signs.
						TableDataList theDataList = new TableDataList();
						TableData theData = theDataList.AddTable();
						TableRow theRow = theData.AddRow();
						theRow.AddCell(GetResourceString("Costs & Prices"), CellAlignment.AlignLeft);
						theRow = theData.AddRow();
						theRow.AddCell("====================", CellAlignment.AlignLeft);
						return theDataList;
					}
				}
				else if (typeof(GlobalSummarySolutionExcelSheet).IsInstanceOfType(pimsReport))
				{
					// Same dispatch as above for the global summary sheet, except that group,
					// local and market sections have builders of their own.
					bool isPeriodic = this.solutionInfo.IsPeriodic(this.solutionID);

					if (sectionName == "GlobalPurchases")
					{
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, true, false, false);
						}

						return GetDownPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, true, false, false);
					}
					if (sectionName == "GlobalGroupPurchases")
					{
						if (isPeriodic)
						{
							return GetAcrossGrpPurchaseSheets(pimsReport, pimsReport.ModelID, AcrossReportType.Rate, false, true);
						}
						return GetDownGrpPurchaseSheets(pimsReport, pimsReport.ModelID, true);
					}
					if (sectionName == "LocalPurchases")
					{
						// Plain local purchases pass false here, and the LocalPurchases-Pricing
						// section passes true in the same position.
						bool isGrouped = false;

						return GetLocalPurchaseSheets(pimsReport, isPeriodic, isGrouped);
					}
					if (sectionName == "ProductSales")
					{
						if (isPeriodic)
						{
							return GetAcrossMarketSaleSheets(pimsReport, false);
						}
						return GetDownMarketSaleSheets(pimsReport);
					}
					else if (sectionName == "GlobalPurchases-Pricing")
					{
						// Both branches make the same call. The only difference is that on a
						// non-periodic solution any exception from the builder becomes an empty
						// TableDataList instead of propagating. The same pattern appears in the
						// pricing cases that follow.
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, true, false, true);
						}
						try
						{
							bool tmpPricingSheet = false;
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, true, tmpPricingSheet, true);
						}
						catch (Exception)
						{
							return new TableDataList();
						}
					}
					else if (sectionName == "LocalPurchases-Pricing")
					{
						if (isPeriodic)
						{
							return GetLocalPurchaseSheets(pimsReport, isPeriodic, true);
						}
						try
						{
							return GetLocalPurchaseSheets(pimsReport, isPeriodic, true);
						}
						catch (Exception)
						{
							return new TableDataList();
						}
					}
					else if (sectionName == "ProductSales-Pricing")
					{
						if (isPeriodic)
						{
							return GetAcrossMarketSaleSheets(pimsReport, true);
						}
						try
						{
							return GetAcrossMarketSaleSheets(pimsReport, true);
						}
						catch (Exception)
						{
							return new TableDataList();
						}
					}
					else if (sectionName == "PricingTitle")
					{
						if (isPeriodic)
						{
							TableDataList theDataList = new TableDataList();
							TableData theData = theDataList.AddTable();
							TableRow theRow = theData.AddRow();
							theRow.AddCell(GetResourceString("Costs & Prices"), CellAlignment.AlignLeft);
							theRow = theData.AddRow();
							theRow.AddCell("====================", CellAlignment.AlignLeft);
							return theDataList;
						}
						try
						{
							TableDataList theDataList = new TableDataList();
							TableData theData = theDataList.AddTable();
							TableRow theRow = theData.AddRow();
							theRow.AddCell(GetResourceString("Costs & Prices"), CellAlignment.AlignLeft);
							theRow = theData.AddRow();
							theRow.AddCell("====================", CellAlignment.AlignLeft);
							return theDataList;
						}
						catch (Exception)
						{
							return new TableDataList();
						}
					}
				}
				else if (typeof(SummarySolutionReport).IsInstanceOfType(pimsReport) || typeof(SummarySolutionTextReport).IsInstanceOfType(pimsReport))
				{
					// Summary reports use the same sheet builders as the Excel summary sheet, but
					// with the third flag set to true.
					bool isPeriodic = this.solutionInfo.IsPeriodic(this.solutionID);

					if (sectionName == "MaterialPurchases")
					{
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, false, true, false);
						}
						return GetDownPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, false, false, true, false);
					}
					else if (sectionName == "ProductSales")
					{
						if (isPeriodic)
						{
							return GetAcrossPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, true, false, true, false);
						}
						return GetDownPurchaseSaleSheets(pimsReport, sectionName, pimsReport.ModelID, true, false, true, false);
					}
				}
				// This is reached when the report type or the section name matched no case.
				return null;
		}

		/// <summary>
		/// nodeID may be a model or some other node. Settings always come from a model ID, while
		/// the rows are filtered by nodeID. The method returns one table per period, and clears the
		/// list when the first table holds only its heading row.
		/// </summary>
		protected TableDataList GetDownGrpPurchaseTables(IPimsTableReport pimsReport, int nodeID, bool forGlobal)
		{
			lock (this)
			{
				// When nodeID is not itself a model, settings are read from the solution's global
				// model, but the purchase rows are still filtered by the original nodeID.
				bool isModel = this.solutionInfo.IsModelID(this.solutionID, nodeID);
				int modelID;
				if (isModel == false)
				{
					modelID = solutionInfo.GetGlobalModelID(this.solutionID);
				}
				else
				{
					modelID = nodeID;
				}

				// A value of 1 turns on zero suppression: member rows with a zero rate and group
				// totals whose rate and weight sums are both 0 are removed after they are added.
				int zeroPSOn = this.solutionInfo.GetIntegerSetting(this.solutionID, this.caseID, modelID, "ZeroPSSectionOn");

				// vtw is used only as a multiplier when a member's own VTW comes back as 0.
				double vtw = this.solutionInfo.GetDoubleSetting(this.solutionID, this.caseID, modelID, "VTW");

				// get the currency
				string curText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "MONEY");
				// get time text
				string timeText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "TIME");
				// get mscale factor
				double msFact = this.solutionInfo.GetDoubleSetting(this.solutionID, this.caseID, modelID, "MSCALE");
				// get mscale text
				string msText = this.solutionInfo.GetTextSetting(this.solutionID, this.caseID, modelID, "MSCALETEXT");

				// With no scaling (factor 1), the cost column header shows the currency instead of
				// the scale text.
				if (msFact == 1)
				{
					msText = curText;
				}

				// There are ten headers for the ten columns. headAligns is indexed in parallel,
				// and the spacer row spans headTexts.Length, so all three must change together.
				string[] headTexts = new string[]
					{
						this.GetResourceString("Group Purchases"),
						this.GetResourceString("Group Purchases"),
						this.GetResourceString("Units"),
						this.GetResourceString("Units") + "/" + timeText,
						this.GetResourceString("Minimum"),
						this.GetResourceString("Maximum"),
						curText + "/" + this.GetResourceString("Unit"),
						msText + "/" + timeText,
						this.GetResourceString("Marg Val"),
						this.GetResourceString("Weight")
					};

				CellAlignment[] headAligns = new CellAlignment[]
					{
						CellAlignment.AlignLeft,
						CellAlignment.AlignLeft,
						CellAlignment.AlignLeft,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight,
						CellAlignment.AlignRight
					};

				// Cloning lets the decimal digits be changed without altering the report's own
				// NumberFormat. nfi0 formats quantities and costs scaled by 1000 as whole numbers,
				// and nfi3 formats prices and marginal values to three decimals.
				System.Globalization.NumberFormatInfo nfi0 = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi0.NumberDecimalDigits = 0;
				System.Globalization.NumberFormatInfo nfi3 = (System.Globalization.NumberFormatInfo)((IHasNumberFormat)pimsReport).NumberFormat.Clone();
				nfi3.NumberDecimalDigits = 3;

				bool isPeriodic = this.solutionInfo.IsPeriodic(this.solutionID);
				// periodNumber sets how many tables are built. periodIDs must hold at least that
				// many entries.
				int periodNumber = this.solutionInfo.PeriodNumber(this.solutionID, this.caseID);

				string tableTitle;
				TocItem tocItem;
				int periodID;
				TableDataList dataList = new TableDataList();
				TableData data;
				TableRow row;
				TableCell cell, cell1, cell2, cell3;

				// Slots 1 and 5 of dataSrcRefList are cast to the unit-of-measure and
				// stream-quality sources, so that list's order must keep those positions.
				UnitOfMeasureInfo uomInfo = (UnitOfMeasureInfo)(object)this.dataSrcRefList[1];
				StreamQualityDataSrc sqInfo = (StreamQualityDataSrc) (object)this.dataSrcRefList[5];
				// The model's unit at index 0 is later compared with each member's standard unit
				// to choose how the weight is converted.
				string baseUOM = uomInfo.GetUOM(modelID, 0);

				for (int i = 0; i < periodNumber; i++)
				{
					// Only the local periodic title includes the period description. Global tables
					// carry the same title for every period.
					if (forGlobal == false)
					{
						if (isPeriodic)
						{
							tableTitle = GetResourceString("Group Purchases") + " -- " + GetResourceString("Period:") + " " + this.solutionInfo.PeriodDescription(this.solutionID, this.caseID, i);
						}
						else
						{
							tableTitle = GetResourceString("Group Purchases");
						}
					}
					else
					{
						tableTitle = GetResourceString("Global Group Purchases");
					}

					// Columns start at 2 (width 4), 7 (width 21) and 29 (width 10). The seven
					// numeric columns start at 40 + 12·j with width 11: 40, 52, 64, 76, 88, 100,
					// 112, so the last one ends at column 122.
					FixPositionColumnSpec[] colSpecs = new FixPositionColumnSpec[10];
					colSpecs[0] = new FixPositionColumnSpec(2, 4);
					colSpecs[1] = new FixPositionColumnSpec(7, 21);
					colSpecs[2] = new FixPositionColumnSpec(29, 10);
					int columnStart = 40;
					for (int j = 0; j < 7; j++)
					{
						colSpecs[3 + j] = new FixPositionColumnSpec(columnStart + j * 12, 11);
					}

					data = pimsReport.CreateTableData(colSpecs);
					// The table joins the list before it has any rows, so every period contributes
					// a table even when it ends up empty.
					dataList.AddExistedTable(data);
					data.Title = tableTitle;

					// Only the first period's table carries the table-of-contents anchor. Its page
					// number is the paging position at the moment the table is built.
					if (i == 0)
					{
						tocItem = new TocItem();
						if (forGlobal == false)
						{
							tocItem.AnchorName = "Group_Purchases";
							tocItem.TextName = GetResourceString("Group Purchases");
						}
						else
						{
							tocItem.AnchorName = "Global_Group_Purchases";
							tocItem.TextName = GetResourceString("Global Group Purchases");
						}
						tocItem.PageNumber = ((IPagingReport)pimsReport).GetCurrentPage();
						data.Anchor = tocItem;
					}

					// The heading is row 0, which is why a count of 1 later means the table has no
					// data rows.
					row = data.AddRow();
					row.AsHead = true;
					row.AddHeads(headTexts, headAligns, true);

					periodID = periodIDs[i];
					// This gets the group-level rows for this node and period. Each non-null group
					// ID then drives a second lookup for its members.
					DataRow[] result = DoNodeFiltering("PrGroupPurchase", nodeID, "PeriodID=" + periodID);

					// The sums, the all* flags and the reference unit are cleared after each
					// group, so a flag suppresses the matching total of its own group only.
					double rate = 0;
					int rateUom = 1;
					double vtw1 = 1; //CONV
					string rateUomText = "";
					string stdUom = "";
					double stdConv = 1; //STDCONV
					double gross = 0;
					double cost = 0;
					double margVal = 0;
					// Each flag hides one group total. allStDRatesZero hides the Rate total when
					// any member lacks a market, unit or rate, or has a positive rate in a unit
					// different from the first one. allReqsZero hides the cost total when any
					// member lacks a rate or price. allReqsQVMiss hides the weight total when any
					// member lacks a rate or unit.
					bool allReqsZero = false;
					bool allReqsQVMiss = false;
					bool allStDRatesZero = false;
					// This is false only when the previous group's total row was removed. In that
					// case no spacer row is put in front of the next group.
					bool shouldIncludeGroupTotal = true;

					DataRow r = null;
					for (int j = 0; j < result.Length; j++)
					{
						r = result[j];

						// Group rows whose ID column is null produce no rows at all.
						if (r.IsNull(4) == false)
						{
							// A full-width blank spacer goes before each group except the one at
							// result index 0, and only when the previous group's total row was
							// kept.
							if (j != 0)
							{
								if (shouldIncludeGroupTotal == true)
								{
									row = data.AddRow();
									cell = row.AddCell();
									cell.Span = headTexts.Length;
								}
							}

							int groupID = (int)r[4];
							// Members are matched on both group ID and the period, so each
							// period's table lists only that period's members.
							DataRow[] match = DoNodeFiltering("PrGroupMemberPurch", nodeID, "GroupID=" + groupID + " AND GroupPeriodID=" + periodID);
							foreach (DataRow r1 in match)
							{
								row = data.AddRow();

								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								if (r1.IsNull(11) == false)
								{
									cell.Text = (string)r1[11];
								}

								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								if (r1.IsNull(12) == false)
								{
									cell.Text = (string)r1[12];
								}

								//Rate UOM
								cell = row.AddCell();
								cell.Bold = true;
								cell.Align = CellAlignment.AlignLeft;
								// The conversion factors are reset for each member, so a member
								// without a market or unit never inherits the previous member's
								// factors.
								vtw1 = 1;
								stdConv = 1;
								if (r1.IsNull(4) == false && r1.IsNull(6) == false)
								{
									int marketID = (int)r1[4];

									vtw1 = uomInfo.GetVTW(nodeID, periodID, marketID);

									// When the unit source reports a VTW of 0, the fallback is vtw
									// times a quality value, used only when the lookup succeeds
									// and its invalid flag stays false. For example, vtw 2 and
									// quality value 0.5 give vtw1 = 1. Otherwise vtw1 stays 0, and
									// the weight of a rate-unit 1 member becomes 0.
									if (vtw1 == 0)
									{
										bool sulfInv = false;
										bool sulfVMiss = false;
										double sulfValue = 0;
										double sulfSqm = 0;

										if (sqInfo.GetQualityValue(nodeID, marketID, sqInfo.GetSPGID(), periodID, ref sulfValue, ref sulfInv, ref sulfSqm, ref sulfVMiss))
										{
											if (sulfInv == false)
											{
												vtw1 = vtw * sulfValue;
											}
										}
									}

									// Column 6 is unboxed as short, so it must hold a boxed short.
									// Unboxing any other boxed type throws InvalidCastException.
									rateUom = (short)r1[6];
									// tableTitle is reused to hold the unit text. data.Title
									// already refers to the earlier string, so this does not
									// change the table's title.
									tableTitle = uomInfo.GetUOM(nodeID, marketID, rateUom);
									cell.Text = tableTitle;
									stdUom = uomInfo.GetUOM(nodeID, marketID, 0);
									stdConv = uomInfo.GetSTDCONV(modelID, marketID, 0);

									// The first member UOM seen in the group becomes the
									// reference unit.
									if (rateUomText == "")
									{
										rateUomText = tableTitle;
									}

									// Rates in a different unit from the group's first member are
									// not added into one figure: a positive rate of that kind
									// blocks the Rate total.
									if (tableTitle != rateUomText)
									{
										if (r1.IsNull(5) == false && (double)r1[5] > 0)
										{
											allStDRatesZero = true;
										}
									}
								}
								else
								{
									allStDRatesZero = true;
								}

								//Rate
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// The rate is reset so that a null rate counts as 0 for zero
								// suppression and for the weight.
								rate = 0;
								if (r1.IsNull(5) == false)
								{
									double tempRate = (double)r1[5];
									rate = tempRate;

									// margVal holds the sum of member rates, which goes into the
									// total row's Rate column, not its Marg Val column. It stops
									// growing once the flag is set.
									if (allStDRatesZero == false)
									{
										margVal += tempRate;
									}

									// Rates are shown times 1000 with no decimals: 0.012 shows as
									// 12, and 1.234 shows as 1,234 with the report's group
									// separator.
									cell.Text = (tempRate * 1000).ToString("N", nfi0);
								}
								else
								{
									allStDRatesZero = true;
								}

								//Minimum
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (r1.IsNull(8) == false)
								{
									double tempMin = (double)r1[8];
									cell.Text = (tempMin * 1000).ToString("N", nfi0);
								}

								//Maximum
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (r1.IsNull(9) == false)
								{
									double tempMax = (double)r1[9];
									cell.Text = (tempMax * 1000).ToString("N", nfi0);
								}

								//Price
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (r1.IsNull(7) == false)
								{
									double tempPrice = (double)r1[7];
									cell.Text = tempPrice.ToString("F", nfi3);
								}

								//Calculated Cost
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								if (r1.IsNull(5) == false && r1.IsNull(7) == false)
								{
									// Cost is rate × price × scale factor. For example, rate 0.5,
									// price 20 and factor 0.001 give 0.01, shown as 10. gross adds
									// up the unrounded values.
									double tempValue = (double)r1[5] * (double)r1[7] * msFact;
									gross += tempValue;
									cell.Text = (tempValue * 1000).ToString("N", nfi0);
								}
								else
								{
									allReqsZero = true;
								}

								//Marg Value
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// A marginal value of exactly 0 leaves the cell blank, and the
								// same holds in the total row.
								if (r1.IsNull(10) == false)
								{
									double tempMargValue = (double)r1[10];
									if (tempMargValue != 0)
									{
										cell.Text = tempMargValue.ToString("F", nfi3);
									}
								}

								//Weight
								cell = row.AddCell();
								cell.Align = CellAlignment.AlignRight;
								// The weight conversion depends on the unit. Rate unit 1 uses
								// vtw1. Otherwise the rate is multiplied by stdConv when the
								// member's standard unit differs from the model base unit, and
								// shown as is when they match. Example: rate 0.2 with vtw1 0.8
								// gives 0.16, shown as 160.
								if (r1.IsNull(5) == false && r1.IsNull(6) == false)
								{
									if (rateUom == 1)
									{
										cell.Text = (rate * vtw1 * 1000).ToString("N", nfi0);
										cost += rate * vtw1;
									}
									else if (baseUOM != stdUom)
									{
										cell.Text = (rate * stdConv * 1000).ToString("N", nfi0);
										cost += rate * stdConv;
									}
									else
									{
										cell.Text = (rate * 1000).ToString("N", nfi0);
										cost += rate;
									}
								}
								else
								{
									allReqsQVMiss = true;
								}

								// The member row just added is removed. Its flag settings, and any
								// contribution to gross or cost (0 at a zero rate), still count
								// toward the group total.
								if (zeroPSOn == 1 && rate == 0)
								{
									data.RemoveRow(data.Count - 1);
								}
							}

							// The total row takes its two name cells from group columns 9 and 8,
							// in that order. Its Price and unit cells stay empty.
							row = data.AddRow();
							row.Bold = true;

							cell = row.AddCell();
							cell.Bold = true;
							cell.Align = CellAlignment.AlignLeft;
							if (r.IsNull(9) == false)
							{
								cell.Text = (string)r[9];
							}

							cell = row.AddCell();
							cell.Bold = true;
							cell.Align = CellAlignment.AlignLeft;
							if (r.IsNull(8) == false)
							{
								cell.Text = (string)r[8];
							}

							//Rate UOM
							cell = row.AddCell();

							//Rate
							cell1 = row.AddCell();
							cell1.Align = CellAlignment.AlignRight;

							//Minimum
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (r.IsNull(5) == false)
							{
								double tempMin = (double)r[5];
								cell.Text = (tempMin * 1000).ToString("N", nfi0);
							}

							//Maximum
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (r.IsNull(6) == false)
							{
								double tempMax = (double)r[6];
								cell.Text = (tempMax * 1000).ToString("N", nfi0);
							}

							//Price
							cell = row.AddCell();

							//Calculated Cost
							cell2 = row.AddCell();
							cell2.Align = CellAlignment.AlignRight;

							//Marg Value
							cell = row.AddCell();
							cell.Align = CellAlignment.AlignRight;
							if (r.IsNull(7) == false)
							{
								double tempMargValue = (double)r[7];
								if (tempMargValue != 0)
								{
									cell.Text = tempMargValue.ToString("F", nfi3);
								}
							}

							//Weight
							cell3 = row.AddCell();
							cell3.Align = CellAlignment.AlignRight;

							// Each total is written only when no member in this group set its
							// flag, so any blocking member leaves that cell blank.
							if (allStDRatesZero == false)
							{
								cell1.Text = (margVal * 1000).ToString("N", nfi0);
							}

							if (allReqsQVMiss == false)
							{
								cell3.Text = (cost * 1000).ToString("N", nfi0);
							}

							if (allReqsZero == false)
							{
								cell2.Text = (gross * 1000).ToString("N", nfi0);
							}

							shouldIncludeGroupTotal = true;
							// When suppression is on and both the rate sum and the weight sum are
							// 0, the total row is removed. Member rows with non-zero rates already
							// added stay in the table.
							if (zeroPSOn == 1 && margVal == 0 && cost == 0)
							{
								shouldIncludeGroupTotal = false;
								data.RemoveRow(data.Count - 1);
							}

							//reinitialize
							margVal = 0;
							cost = 0;
							gross = 0;
							allReqsZero = false;
							allReqsQVMiss = false;
							allStDRatesZero = false;
							rateUomText = "";
						}
					}

					// The scale-factor note is attached only to tables that have data rows and a
					// factor other than 1.
					if (data.Count > 1 && msFact != 1)
					{
						string factNote = resManager.GetString("IDS_MSCALE_FACTOR");
						string noteStr = GetResourceString("Note:") + " " + factNote;
						data.AddNote("!", noteStr);
						data.AddActiveFlag("!");
					}
				}

				// Only the first period's table is checked. If it holds nothing but its heading,
				// the whole list is cleared, later periods included.
				if (dataList.GetTable(0).Count == 1)
				{
					dataList.Clear();
				}

				return dataList;
			}
		}
	}
}
