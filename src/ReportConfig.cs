/*
 * Builds and reads the XML that chooses which reports, sheets and sections are produced.
 * CreateSampleXml writes a ReportConfiguration document with HtmlReports, TextReports,
 * ExcelSpreadSheets and sometimes FlowsheetFile groups. Each group holds one element per report
 * type, named by the type's full name, and one child per section, each with a 0/1 flag. The flags
 * are copied from a reference document loaded earlier by SetReportReferenceXML or
 * SetReportReferenceXMLFromString, and fall back to per-report defaults where it has no value.
 * LoadReportConfig walks a config file forward-only with an XmlReader and turns each enabled
 * report into a ReportInfo with its enabled sections, collected in the list GetPimsReports
 * returns. The global and periodic flags fixed at construction choose which report families a
 * sample contains; reading takes whatever elements the file holds.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;
using Microsoft.Win32;


namespace PimsReporting
{
	/// <summary>
	/// State is split two ways: m_xConfig feeds the writing of sample files, while pimsReports,
	/// m_strFilename, caseComparisonType and excelFileExtension are filled by reading and keep
	/// their values across calls.
	/// </summary>
	public class ReportConfig
	{
		/// <summary>
		/// Fixed at construction; when true the sample gets the global full-solution reports and
		/// the global summary sheet in place of the down, across and summary reports and the
		/// per-case map sheets.
		/// </summary>
		private bool isGlobalReport = false;
		/// <summary>
		/// When true the sample adds the across reports (HTML and text) and, for non-global
		/// configurations, the flow map sheet; for global configurations it selects the periodic
		/// full-solution report types.
		/// </summary>
		private bool isPeriodic	= false;
		private string currentVersion = "14.05";

        /// <summary>
        /// Filled only by the Deserialize methods, in document order; nothing in this class clears
        /// it, so reading a second file appends to the reports already held.
        /// </summary>
        private List<ReportInfo> pimsReports = new List<ReportInfo>(100);

		/// <summary>
		/// Last Filename attribute seen on any report element of the HtmlReports, TextReports or
		/// ExcelSpreadSheets groups. Because it is kept between elements and between groups, a
		/// report without its own Filename gets the name of the closest earlier report that had
		/// one, or an empty string if none did.
		/// </summary>
		private string m_strFilename = string.Empty;
        /// <summary>
        /// Set from the Type attribute of report elements; the last non-blank Type read wins, and
        /// any value other than PeriodTotals or Rates resets it to NONE.
        /// </summary>
        private CaseComparisonType caseComparisonType = PimsReporting.CaseComparisonType.NONE;
        /// <summary>
        /// Stays empty until an Excel element carries a non-blank FILEEXT attribute; see
        /// DeserializeExcelReports for how values map to xls or xlsx.
        /// </summary>
        private string excelFileExtension = string.Empty;

        /// <summary>
        /// ReportConfiguration element of the reference document. While it is null, every lookup
        /// through GetXElementByName returns null and the sample is written with default flags
        /// only.
        /// </summary>
        private XElement m_xConfig = null;

        internal CaseComparisonType CaseComparisonType
        {
            get { return caseComparisonType; }
        }
        public string ExcelFileExtension
        {
            get { return excelFileExtension; }
        }

        /// <summary>
        /// Only the two mode flags are set here; the other fields keep their initializers.
        /// </summary>
        public ReportConfig(bool isGlobalReport, bool isPeriodic)
		{
			this.isGlobalReport = isGlobalReport;
			this.isPeriodic = isPeriodic;
		}

        public ReportConfig(string currentVersion, bool isGlobalReport, bool isPeriodic)
        {
            this.currentVersion = currentVersion;
            this.isGlobalReport = isGlobalReport;
            this.isPeriodic = isPeriodic;
        }


        /// <summary>
        /// Writes the full sample (allOptions true) to the given path and returns that same path.
        /// The writer is created on the path, so an existing file there is replaced.
        /// </summary>
        public string GetSampleXml(string xmpFilePath)
        {
            XmlTextWriter writer = new XmlTextWriter(xmpFilePath, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;

            CreateSampleXml(writer, true);

            writer.Flush();
            writer.Close();

            return xmpFilePath;
        }

        
        /// <summary>
        /// Emits one ReportConfiguration element to an already open writer; the caller flushes and
        /// closes it. Every report block follows one pattern: look up the matching element under
        /// the reference group, start an element named by the report type's full name, write its
        /// ReportOn flag, then write one empty child per section with its ReportSectionOn flag,
        /// looking each section up by name under the reference report. allOptions adds extra Excel
        /// sheets and the flowsheet file that the minimal config leaves out.
        /// </summary>
        public void CreateSampleXml(XmlTextWriter writer, bool allOptions)
        {
			writer.WriteStartElement("ReportConfiguration");

			#region HtmlReports

			writer.WriteStartElement("HtmlReports");

            #region Down Reports

            // Null when no reference is loaded or it has no HtmlReports child; every child lookup
            // below then also yields null, so all flags fall back to the defaults of WriteReportOn
            // or WriteReportOff.
            XElement xReports = GetXElementByName("HtmlReports");

            if (!isGlobalReport)
            {
                // Element names are the types' full names, namespace included; when reading, the
                // same local name becomes ReportTypeName and marks the report's end tag.
                string tag = typeof(DownReport).FullName;
                XElement xElement = GetXElementByName(xReports, tag);

                writer.WriteStartElement(tag);

                // The return value is ignored in the non-global branch: each section reads its own
                // flag from the reference, independent of the report's flag.
                WriteReportOn(writer, xElement, "ReportOn");

                // Section count and names come from the report type itself, so the sample lists
                // every section the type defines, even ones absent from the reference.
                for (int i = 0; i < DownReport.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElement, DownReport.GetReportSectionName(i));
                    writer.WriteStartElement(DownReport.GetReportSectionName(i));
                    WriteReportOn(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                #region AcrossReport

                if (isPeriodic)
                {
                    writer.WriteStartElement(typeof(AcrossReport).FullName);

                    XElement xElementAcross = GetXElementByName(xReports, typeof(AcrossReport).FullName);
                    WriteReportOn(writer, xElementAcross, "ReportOn");
                    for (int i = 0; i < AcrossReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(AcrossReport.GetReportSectionName(i));

                        XElement xElementAcrossChild = GetXElementByName(xElementAcross, AcrossReport.GetReportSectionName(i));
                        WriteReportOn(writer, xElementAcrossChild, "ReportSectionOn");

                        writer.WriteEndElement();

                    }
                    writer.WriteEndElement();
                }

                #endregion

                #region USummaryReport

                // The summary solution report is written for every non-global configuration,
                // periodic or not, and defaults to on.
                XElement xElementUsummary = GetXElementByName(xReports, typeof(SummarySolutionReport).FullName);
                writer.WriteStartElement(typeof(SummarySolutionReport).FullName);
                WriteReportOn(writer, xElementUsummary, "ReportOn");
                for (int i = 0; i < SummarySolutionReport.SectionCount; i++)
                {
                    XElement xElementUusumChild = GetXElementByName(xElementUsummary, SummarySolutionReport.GetReportSectionName(i));
                    writer.WriteStartElement(SummarySolutionReport.GetReportSectionName(i));
                    WriteReportOn(writer, xElementUusumChild, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                #endregion
            }
            else
            {
                // Global reports take their section flags from the report's own flag instead of
                // from the reference sections.
                bool turnOn = true;

                if (isPeriodic)
                {
                    XElement xElementFull = GetXElementByName(xReports, typeof(GlobalPeriodicFullSolutionReport).FullName);
                    writer.WriteStartElement(typeof(GlobalPeriodicFullSolutionReport).FullName);
                    // E.g. a reference ReportOn="0" returns false, so every section below is
                    // written with ReportSectionOn="0" even if the reference marks some sections
                    // on; a missing element or attribute returns true and turns all sections on.
                    turnOn = WriteReportOn(writer, xElementFull, "ReportOn");
                    for (int i = 0; i < GlobalPeriodicFullSolutionReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(GlobalPeriodicFullSolutionReport.GetReportSectionName(i));
                        if (turnOn)
                            writer.WriteAttributeString("ReportSectionOn", "1");
                        else
                            writer.WriteAttributeString("ReportSectionOn", "0");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                else//Full solution global report
                {
                    XElement xElementFull = GetXElementByName(xReports, typeof(GlobalFullSolutionReport).FullName);

                    writer.WriteStartElement(typeof(GlobalFullSolutionReport).FullName);
                    turnOn = WriteReportOn(writer, xElementFull, "ReportOn");
                    for (int i = 0; i < GlobalFullSolutionReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(GlobalFullSolutionReport.GetReportSectionName(i));
                        if (turnOn)
                            writer.WriteAttributeString("ReportSectionOn", "1");
                        else
                            writer.WriteAttributeString("ReportSectionOn", "0");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }

            #endregion

            #region OtherReports

            // The primal HTML report is written in every mode and defaults to on.
            XElement xEleInput = GetXElementByName(xReports, typeof(PrimalReport).FullName);
            writer.WriteStartElement(typeof(PrimalReport).FullName);
            WriteReportOn(writer, xEleInput, "ReportOn");
            for (int i = 0; i < PrimalReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleInput, PrimalReport.GetReportSectionName(i));
                writer.WriteStartElement(PrimalReport.GetReportSectionName(i));
                WriteReportOn(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Range and trancol HTML reports go through WriteReportOff, so they appear switched
            // off unless the reference holds ReportOn="1".
            XElement xEleRange = GetXElementByName(xReports, typeof(RangeReport).FullName);
            writer.WriteStartElement(typeof(RangeReport).FullName);
            WriteReportOff(writer, xEleRange, "ReportOn");
            for (int i = 0; i < RangeReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleRange, RangeReport.GetReportSectionName(i));
                writer.WriteStartElement(RangeReport.GetReportSectionName(i));
                WriteReportOff(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            XElement xEleTrancol = GetXElementByName(xReports, typeof(TrancolReport).FullName);
            writer.WriteStartElement(typeof(TrancolReport).FullName);
            WriteReportOff(writer, xEleTrancol, "ReportOn");
            for (int i = 0; i < TrancolReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleTrancol, TrancolReport.GetReportSectionName(i));
                writer.WriteStartElement(TrancolReport.GetReportSectionName(i));
                WriteReportOff(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            #endregion

            // Closes HtmlReports. Start and end calls must stay paired, since each WriteEndElement
            // closes whatever element is innermost at that point.
            writer.WriteEndElement();

			#endregion

			#region TextReports

			// Same layout as the HTML group, but every text report flag goes through
			// WriteReportOff, so text output defaults to off unless the reference sets 1.
			XElement xTextReports = GetXElementByName("TextReports");

            writer.WriteStartElement("TextReports");

            if (!isGlobalReport)
            {
                XElement xElement = GetXElementByName(xTextReports, typeof(DownTextReport).FullName);

                writer.WriteStartElement(typeof(DownTextReport).FullName);
                WriteReportOff(writer, xElement, "ReportOn");

                for (int i = 0; i < DownTextReport.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElement, DownTextReport.GetReportSectionName(i));
                    writer.WriteStartElement(DownTextReport.GetReportSectionName(i));
                    WriteReportOff(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                #region AcrossReport

                // Across text reports are periodic-only, as in the HTML group.
                if (isPeriodic)
                {
                    writer.WriteStartElement(typeof(AcrossTextReport).FullName);

                    XElement xElementAcross = GetXElementByName(xTextReports, typeof(AcrossTextReport).FullName);
                    WriteReportOff(writer, xElementAcross, "ReportOn");
                    for (int i = 0; i < AcrossTextReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(AcrossTextReport.GetReportSectionName(i));

                        XElement xElementAcrossChild = GetXElementByName(xElementAcross, AcrossTextReport.GetReportSectionName(i));
                        WriteReportOff(writer, xElementAcrossChild, "ReportSectionOn");

                        writer.WriteEndElement();

                    }
                    writer.WriteEndElement();
                }

                #endregion

                #region USummaryReport

                XElement xElementUsummary = GetXElementByName(xTextReports, typeof(SummarySolutionTextReport).FullName);
                writer.WriteStartElement(typeof(SummarySolutionTextReport).FullName);
                WriteReportOff(writer, xElementUsummary, "ReportOn");
                for (int i = 0; i < SummarySolutionTextReport.SectionCount; i++)
                {
                    XElement xElementUusumChild = GetXElementByName(xElementUsummary, SummarySolutionTextReport.GetReportSectionName(i));
                    writer.WriteStartElement(SummarySolutionTextReport.GetReportSectionName(i));
                    WriteReportOff(writer, xElementUusumChild, "ReportSectionOn");
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                #endregion
            }
            else
            {
                // Overwritten by WriteReportOff below; a missing or non-1 reference flag turns the
                // report and all its sections off.
                bool turnOn = false;

                if (isPeriodic)
                {
                    XElement xElementFull = GetXElementByName(xTextReports, typeof(GlobalPeriodicFullSolutionTextReport).FullName);
                    writer.WriteStartElement(typeof(GlobalPeriodicFullSolutionTextReport).FullName);
                    turnOn = WriteReportOff(writer, xElementFull, "ReportOn");
                    for (int i = 0; i < GlobalPeriodicFullSolutionTextReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(GlobalPeriodicFullSolutionTextReport.GetReportSectionName(i));
                        if (turnOn)
                            writer.WriteAttributeString("ReportSectionOn", "1");
                        else
                            writer.WriteAttributeString("ReportSectionOn", "0");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                else//Full solution global report
                {
                    XElement xElementFull = GetXElementByName(xTextReports, typeof(GlobalFullSolutionTextReport).FullName);

                    writer.WriteStartElement(typeof(GlobalFullSolutionTextReport).FullName);
                    turnOn = WriteReportOff(writer, xElementFull, "ReportOn");
                    for (int i = 0; i < GlobalFullSolutionTextReport.SectionCount; i++)
                    {
                        writer.WriteStartElement(GlobalFullSolutionTextReport.GetReportSectionName(i));
                        if (turnOn)
                            writer.WriteAttributeString("ReportSectionOn", "1");
                        else
                            writer.WriteAttributeString("ReportSectionOn", "0");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }

            #region OtherReports

            // Reuses the locals declared in the HTML group; the lookups are now made under
            // xTextReports.
            xEleInput = GetXElementByName(xTextReports, typeof(PrimalTextReport).FullName);
            writer.WriteStartElement(typeof(PrimalTextReport).FullName);
            WriteReportOff(writer, xEleInput, "ReportOn");
            for (int i = 0; i < PrimalTextReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleInput, PrimalTextReport.GetReportSectionName(i));
                writer.WriteStartElement(PrimalTextReport.GetReportSectionName(i));
                WriteReportOff(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            xEleRange = GetXElementByName(xTextReports, typeof(RangeTextReport).FullName);
            writer.WriteStartElement(typeof(RangeTextReport).FullName);
            WriteReportOff(writer, xEleRange, "ReportOn");
            for (int i = 0; i < RangeTextReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleRange, RangeTextReport.GetReportSectionName(i));
                writer.WriteStartElement(RangeTextReport.GetReportSectionName(i));
                WriteReportOff(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            xEleTrancol = GetXElementByName(xTextReports, typeof(TrancolTextReport).FullName);
            writer.WriteStartElement(typeof(TrancolTextReport).FullName);
            WriteReportOff(writer, xEleTrancol, "ReportOn");
            for (int i = 0; i < TrancolTextReport.SectionCount; i++)
            {
                XElement childEle = GetXElementByName(xEleTrancol, TrancolTextReport.GetReportSectionName(i));
                writer.WriteStartElement(TrancolTextReport.GetReportSectionName(i));
                WriteReportOff(writer, childEle, "ReportSectionOn");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            #endregion

            // Closes TextReports.
            writer.WriteEndElement();

			#endregion

			#region Spreadshet output

			// Summary sheets and the primal input sheet default to on; the map, disposition,
			// trancol and flow map sheets default to off.
			XElement xExcelReports = GetXElementByName("ExcelSpreadSheets");

			writer.WriteStartElement("ExcelSpreadSheets");
            // One summary sheet is written in either mode: the per-case one or the global one.
            if (!isGlobalReport)
            {
                XElement xElementSummaryOutputSheet = GetXElementByName(xExcelReports, typeof(SummarySolutionExcelSheet).FullName);
                writer.WriteStartElement(typeof(SummarySolutionExcelSheet).FullName);
                WriteReportOn(writer, xElementSummaryOutputSheet, "ReportOn");
                for (int i = 0; i < SummarySolutionExcelSheet.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElementSummaryOutputSheet, SummarySolutionExcelSheet.GetReportSectionName(i));
                    writer.WriteStartElement(SummarySolutionExcelSheet.GetReportSectionName(i));
                    WriteReportOn(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            else
            {
                XElement xElementGlobalOutPutSheet = GetXElementByName(xExcelReports, typeof(GlobalSummarySolutionExcelSheet).FullName);
                writer.WriteStartElement(typeof(GlobalSummarySolutionExcelSheet).FullName);
                WriteReportOn(writer, xElementGlobalOutPutSheet, "ReportOn");
                for (int i = 0; i < GlobalSummarySolutionExcelSheet.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElementGlobalOutPutSheet, GlobalSummarySolutionExcelSheet.GetReportSectionName(i));
                    writer.WriteStartElement(GlobalSummarySolutionExcelSheet.GetReportSectionName(i));
                    WriteReportOn(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

            }

            // The minimal config written by LoadReportConfig (allOptions false) omits the primal
            // input sheet, so it is listed only in the full sample.
            if (allOptions)
            {
                XElement xElementPimsInputSheet = GetXElementByName(xExcelReports, typeof(PrimalExcelSheet).FullName);
                writer.WriteStartElement(typeof(PrimalExcelSheet).FullName);
                WriteReportOn(writer, xElementPimsInputSheet, "ReportOn");
                for (int i = 0; i < PrimalExcelSheet.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElementPimsInputSheet, PrimalExcelSheet.GetReportSectionName(i));
                    writer.WriteStartElement(PrimalExcelSheet.GetReportSectionName(i));
                    WriteReportOn(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // The map and disposition sheets are written only for non-global configurations, and
            // only in the full sample.
            if(!isGlobalReport)
            {
                if (allOptions)
                {
                    XElement xElementBlendMapSheet = GetXElementByName(xExcelReports, typeof(BlendMapExcelSheet).FullName);
                    writer.WriteStartElement(typeof(BlendMapExcelSheet).FullName);
                    WriteReportOff(writer, xElementBlendMapSheet, "ReportOn");
                    for (int i = 0; i < BlendMapExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementBlendMapSheet, BlendMapExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(BlendMapExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    XElement xElementPropMapSheet = GetXElementByName(xExcelReports, typeof(PropertyMapExcelSheet).FullName);
                    writer.WriteStartElement(typeof(PropertyMapExcelSheet).FullName);
                    WriteReportOff(writer, xElementPropMapSheet, "ReportOn");
                    for (int i = 0; i < PropertyMapExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementPropMapSheet, PropertyMapExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(PropertyMapExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();


                    XElement xElementParamMapSheet = GetXElementByName(xExcelReports, typeof(ProcessParameterExcelSheet).FullName);
                    writer.WriteStartElement(typeof(ProcessParameterExcelSheet).FullName);
                    WriteReportOff(writer, xElementParamMapSheet, "ReportOn");
                    for (int i = 0; i < ProcessParameterExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementParamMapSheet, ProcessParameterExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(ProcessParameterExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    XElement xElementStreamMapSheet = GetXElementByName(xExcelReports, typeof(StreamDispositionMapExcelSheet).FullName);
                    writer.WriteStartElement(typeof(StreamDispositionMapExcelSheet).FullName);
                    WriteReportOff(writer, xElementStreamMapSheet, "ReportOn");
                    for (int i = 0; i < StreamDispositionMapExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementStreamMapSheet, StreamDispositionMapExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(StreamDispositionMapExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    XElement xElementStreamSummSheet = GetXElementByName(xExcelReports, typeof(StreamDispositionSumExcelSheet).FullName);
                    writer.WriteStartElement(typeof(StreamDispositionSumExcelSheet).FullName);
                    WriteReportOff(writer, xElementStreamSummSheet, "ReportOn");
                    for (int i = 0; i < StreamDispositionSumExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementStreamSummSheet, StreamDispositionSumExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(StreamDispositionSumExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    XElement xElementUSummarySheet = GetXElementByName(xExcelReports, typeof(UtilityDispositionMapExcelSheet).FullName);
                    writer.WriteStartElement(typeof(UtilityDispositionMapExcelSheet).FullName);
                    WriteReportOff(writer, xElementUSummarySheet, "ReportOn");
                    for (int i = 0; i < UtilityDispositionMapExcelSheet.SectionCount; i++)
                    {
                        XElement childEle = GetXElementByName(xElementUSummarySheet, UtilityDispositionMapExcelSheet.GetReportSectionName(i));
                        writer.WriteStartElement(UtilityDispositionMapExcelSheet.GetReportSectionName(i));
                        WriteReportOff(writer, childEle, "ReportSectionOn");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }

            // Written for global and non-global configurations alike, but only in the full sample.
            if (allOptions)
            {
                XElement xElementTrancolSheet = GetXElementByName(xExcelReports, typeof(TrancolExcelSheet).FullName);
                writer.WriteStartElement(typeof(TrancolExcelSheet).FullName);
                WriteReportOff(writer, xElementTrancolSheet, "ReportOn");
                for (int i = 0; i < TrancolExcelSheet.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xElementTrancolSheet, TrancolExcelSheet.GetReportSectionName(i));
                    writer.WriteStartElement(TrancolExcelSheet.GetReportSectionName(i));
                    WriteReportOff(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            // Depends only on the mode flags, not on allOptions, so the minimal config of a
            // non-global periodic setup also lists the flow map sheet.
            if (!isGlobalReport && isPeriodic)
            {
                writer.WriteStartElement(typeof(FlowMapExcelSheet).FullName);

                XElement xElementAcross = GetXElementByName(xExcelReports, typeof(FlowMapExcelSheet).FullName);
                WriteReportOff(writer, xElementAcross, "ReportOn");
                for (int i = 0; i < FlowMapExcelSheet.SectionCount; i++)
                {
                    writer.WriteStartElement(FlowMapExcelSheet.GetReportSectionName(i));

                    XElement xElementAcrossChild = GetXElementByName(xElementAcross, FlowMapExcelSheet.GetReportSectionName(i));
                    WriteReportOff(writer, xElementAcrossChild, "ReportSectionOn");

                    writer.WriteEndElement();

                }
                writer.WriteEndElement();
            }

			// Closes ExcelSpreadSheets; FlowsheetFile below is its sibling inside
			// ReportConfiguration.
			writer.WriteEndElement();

			#endregion

            // Written only for non-global configurations in the full sample; its data file
            // defaults to off.
            if (!isGlobalReport & allOptions)
            {
                #region Flow sheet report
                // Looked up at the top level of the reference, beside the three output groups.
                XElement xelFlowsheetFile = GetXElementByName("FlowsheetFile");

                writer.WriteStartElement("FlowsheetFile");
                XElement xFlowDataFile = GetXElementByName(xelFlowsheetFile, typeof(FlowsheetDataFile).FullName);
                writer.WriteStartElement(typeof(FlowsheetDataFile).FullName);
                WriteReportOff(writer, xFlowDataFile, "ReportOn");
                for (int i = 0; i < FlowsheetDataFile.SectionCount; i++)
                {
                    XElement childEle = GetXElementByName(xFlowDataFile, FlowsheetDataFile.GetReportSectionName(i));
                    writer.WriteStartElement(FlowsheetDataFile.GetReportSectionName(i));
                    WriteReportOff(writer, childEle, "ReportSectionOn");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();

                #endregion
            }

            // Closes ReportConfiguration, opened at the top of this method.
            writer.WriteEndElement(); 
        }

        /// <summary>
        /// Same as GetSampleXml but with the caller's choice of allOptions and no return value.
        /// </summary>
        public void CreateSampleXml(string configXmlFile, bool allOptions)
        {
			XmlTextWriter writer = new XmlTextWriter(configXmlFile, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;

            CreateSampleXml(writer, allOptions);

			writer.Flush();
			writer.Close();
        }

        /// <summary>
        /// Makes sure a config exists before reading. When configXmlFile is absent it is created
        /// with the minimal set of outputs and sampelXmlFile is written with the full set, both
        /// shaped by any reference loaded earlier. An existing config file is read as is and the
        /// sample file is not touched.
        /// </summary>
        public void LoadReportConfig(string configXmlFile, string sampelXmlFile)
        {
            FileInfo fileInfo = new FileInfo(configXmlFile);

            if (!fileInfo.Exists)
            {
                CreateSampleXml(configXmlFile, false);
                CreateSampleXml(sampelXmlFile, true);
            }

            using (XmlTextReader reader = new XmlTextReader(configXmlFile))
            {
                // Turns off resolution of external resources such as DTDs and external entities
                // while the file is read.
                reader.XmlResolver = null;
                LoadReportConfig(reader);
            }
        }

		/// <summary>
		/// Scans every node of the document; a ReportConfiguration element at any depth, such as
		/// one under a PimsConfiguration root, is handed to DeserializeXML, which reads up to its
		/// end tag before this scan resumes.
		/// </summary>
		public void LoadReportConfig(XmlReader reader )
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					string nodeName = reader.LocalName;
					switch (nodeName)
					{
						case "ReportConfiguration":
							DeserializeXML(reader);
							break;
					}
				}
			}
		}

        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes show up in later calls, and
        /// later loads append to the list the caller already holds.
        /// </summary>
        public List<ReportInfo> GetPimsReports()
        {
            return pimsReports;
        }

        #region Private methods

        /// <summary>
        /// The reader starts on the ReportConfiguration start tag. Each known group is handed to
        /// its own method, which returns with the reader on that group's end tag. Unknown elements
        /// are read through, and their children are also offered to this switch.
        /// </summary>
        private void DeserializeXML(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "HtmlReports":
                            DeserializeHtmlReports(reader);
                            break;

                        case "TextReports":
                            DeserializeTextReports(reader);
                            break;

                        case "ExcelSpreadSheets":
                            DeserializeExcelReports(reader);
                            break;

                        case "FlowsheetFile":
                            DeserializeFlowsheetFile(reader);
                            break;

                    }
                }

                // Stops on the matching end tag, so the caller's scan continues after the
                // configuration.
                if (reader.LocalName == "ReportConfiguration" && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Each non-empty element inside HtmlReports is taken as a report. Its sections are read by
        /// DeserializeReportSections, which leaves the reader on the report's end tag. Filename and
        /// Type are taken even when the report ends up off.
        /// </summary>
        private void DeserializeHtmlReports(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Self-closing elements are passed over. This drops a report with no sections
                    // even when its ReportOn is 1. It also skips the self-closing sections of a
                    // report that was not turned on, since those sections are then met by this
                    // loop and not by DeserializeReportSections.
                    if (reader.IsEmptyElement)
                        continue;

                    ReportInfo reportInfo;

                    // Updates the shared name only when the attribute is present: an omitted
                    // Filename keeps the earlier name, while Filename="" sets it to empty.
                    string fileName = reader.GetAttribute("Filename");
                    if (fileName != null )
                        m_strFilename = fileName;

                    // A blank or missing Type keeps the current comparison type. The comparison is
                    // case-sensitive, so "rates" sets NONE.
                    string compType = reader.GetAttribute("Type");
                    if (compType != null && compType.Trim().Length > 0)
                    {
                        if (compType == "PeriodTotals")
                            caseComparisonType = CaseComparisonType.PeriodTotals;
                        else if (compType == "Rates")
                            caseComparisonType = CaseComparisonType.Rates;
                        else
                            caseComparisonType = CaseComparisonType.NONE;
                    }

                    // HTML reports default to on when ReportOn is missing; the text, Excel and
                    // flowsheet readers default to off.
                    int reportOn = 1; 
                    string strOn = reader.GetAttribute("ReportOn");

                    if (strOn != null)
                    {
                        try
                        {
                            // Convert.ToInt32 throws on non-numeric text such as "yes", which the
                            // catch turns into off. Only the exact value 1 enables the report: "2"
                            // parses but is left out.
                            reportOn = Convert.ToInt32( strOn);
                        }
                        catch
                        {
                            reportOn = 0;
                        }
                    }


                    if (reportOn == 1)
                    {
                        reportInfo = new ReportInfo();
                        // The local name, which is the report type's full name in generated files,
                        // identifies the report and also tells DeserializeReportSections where to
                        // stop.
                        reportInfo.ReportTypeName = reader.LocalName;
                        reportInfo.ReportFilename = m_strFilename;

                        DeserializeReportSections(reportInfo, reader);
                        pimsReports.Add(reportInfo);
                    }
                }

                // End of the group; the reader is left on the HtmlReports end tag for
                // DeserializeXML to continue from.
                if (reader.LocalName == "HtmlReports" && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Same steps as DeserializeHtmlReports for the TextReports group, including the shared
        /// Filename and Type handling, except that a missing ReportOn means off.
        /// </summary>
        private void DeserializeTextReports(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                        continue;

                    ReportInfo reportInfo;

                    string fileName = reader.GetAttribute("Filename");
                    if (fileName != null)
                        m_strFilename = fileName;

                    string compType = reader.GetAttribute("Type");
                    if (compType != null && compType.Trim().Length > 0)
                    {
                        if (compType == "PeriodTotals")
                            caseComparisonType = CaseComparisonType.PeriodTotals;
                        else if (compType == "Rates")
                            caseComparisonType = CaseComparisonType.Rates;
                        else
                            caseComparisonType = CaseComparisonType.NONE;
                    }

                    // A missing ReportOn leaves the text report off.
                    int reportOn = 0; 
                    string strOn = reader.GetAttribute("ReportOn");
                    if (strOn != null)
                    {
                        try
                        {
                            reportOn = Convert.ToInt32( strOn);
                        }
                        catch
                        {
                            reportOn = 0;
                        }
                    }


                    if (reportOn == 1)
                    {
                        reportInfo = new ReportInfo();
                        reportInfo.ReportTypeName = reader.LocalName;
                        reportInfo.ReportFilename = m_strFilename;

                        DeserializeReportSections(reportInfo, reader);
                        pimsReports.Add(reportInfo);
                    }
                }

                if (reader.LocalName == "TextReports" && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Same as the text reader for the ExcelSpreadSheets group, plus the FILEEXT attribute,
        /// which is read from every non-empty element even when that sheet is off.
        /// </summary>
        private void DeserializeExcelReports(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                        continue;

                    ReportInfo reportInfo;

                    string fileName = reader.GetAttribute("Filename");
                    if (fileName != null )
                        m_strFilename = fileName;

                    string compType = reader.GetAttribute("Type");
                    if (compType != null && compType.Trim().Length > 0)
                    {
                        if (compType == "PeriodTotals")
                            caseComparisonType = CaseComparisonType.PeriodTotals;
                        else if (compType == "Rates")
                            caseComparisonType = CaseComparisonType.Rates;
                        else
                            caseComparisonType = CaseComparisonType.NONE;
                    }

                    // Case-insensitive: "XLSX" or "xlsx" give xlsx, and any other non-blank value,
                    // such as "csv", gives xls. A blank or missing attribute keeps the previous
                    // extension.
                    string fileExt = reader.GetAttribute("FILEEXT");
                    if (fileExt != null && fileExt.Trim().Length > 0)
                    {
                        if (fileExt.ToUpper().Equals("XLS"))
                            excelFileExtension = "xls";
                        else if (fileExt.ToUpper().Equals("XLSX"))
                            excelFileExtension = "xlsx";
                        else
                            excelFileExtension = "xls";
                    }

                    int reportOn = 0; 
                    string strOn = reader.GetAttribute("ReportOn");
                    if (strOn != null)
                    {
                        try
                        {
                            reportOn = Convert.ToInt32( strOn);
                        }
                        catch
                        {
                            reportOn = 0;
                        }
                    }


                    if (reportOn == 1)
                    {
                        reportInfo = new ReportInfo();
                        reportInfo.ReportTypeName = reader.LocalName;
                        reportInfo.ReportFilename = m_strFilename;

                        DeserializeReportSections(reportInfo, reader);
                        pimsReports.Add(reportInfo);
                    }
                }

                if (reader.LocalName == "ExcelSpreadSheets" && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Reads the FlowsheetFile group. Unlike the other readers it ignores Filename, Type and
        /// FILEEXT, so the ReportInfo keeps whatever ReportFilename it starts with.
        /// </summary>
        private void DeserializeFlowsheetFile(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.IsEmptyElement)
                        continue;

                    ReportInfo reportInfo;

                    int reportOn = 0; 
                    string strOn = reader.GetAttribute("ReportOn");
                    if (strOn != null)
                    {
                        try
                        {
                            reportOn = Convert.ToInt32( strOn);
                        }
                        catch
                        {
                            reportOn = 0;
                        }
                    }


                    if (reportOn == 1)
                    {
                        reportInfo = new ReportInfo();
                        reportInfo.ReportTypeName = reader.LocalName;

                        DeserializeReportSections(reportInfo, reader);
                        pimsReports.Add(reportInfo);
                    }
                }

                if (reader.LocalName == "FlowsheetFile" && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }

        /// <summary>
        /// Reads the children of one report up to that report's end tag. It adds a named section
        /// for each child whose ReportSectionOn is 1 or missing. The sample writer makes sections
        /// self-closing; any element nested deeper would also be read as a section.
        /// </summary>
        private void DeserializeReportSections(ReportInfo reportInfo, XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Sections default to on, unlike reports in most groups, so a section element
                    // without a flag is included; parse failures and values other than 1 leave it
                    // out.
                    int sectionOn = 1;
                    string strOn = reader.GetAttribute("ReportSectionOn");

                    if (strOn != null)
                    {
                        try
                        {
                            sectionOn = Convert.ToInt32( strOn);
                        }
                        catch
                        {
                            sectionOn = 0;
                        }
                    }

                    if (sectionOn == 1)
                    {
                        // The section object comes from reportInfo.AddReportSection; only its Name
                        // is set here.
                        ReportSectionInfo reportSectionInfo = reportInfo.AddReportSection();
                        reportSectionInfo.Name = reader.LocalName;
                    }
                }

                // The group readers skip self-closing report elements, so an end tag with this
                // name always follows. The reader is left on it, and the group loop resumes with
                // the next report.
                if (reader.LocalName == reportInfo.ReportTypeName && reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }


        /// <summary>
        /// Accepts either a PimsConfiguration root holding a ReportConfiguration child or a bare
        /// ReportConfiguration root. Any other root leaves m_xConfig null, because
        /// XDocument.Element matches only the root element. A null document leaves m_xConfig as it
        /// was.
        /// </summary>
        private void SetConfig(XDocument xdoc)
        {
            if (xdoc != null)
            {
                if (xdoc.Element("PimsConfiguration") != null)
                {
                    m_xConfig = xdoc.Element("PimsConfiguration").Element("ReportConfiguration");
                }
                else
                {
                    m_xConfig = xdoc.Element("ReportConfiguration");
                }
            }
            
        }

        /// <summary>
        /// Loads the reference from XML text. The old reference is dropped first, so a null or
        /// empty string, or text that fails to parse, leaves no reference and later samples use
        /// defaults only.
        /// </summary>
        public void SetReportReferenceXMLFromString(string xmlString)
        {
            try
            {
                if (m_xConfig != null)
                {
                    m_xConfig = null;
                }
                if (!string.IsNullOrEmpty(xmlString))
                {
                    using (StringReader sReader = new StringReader(xmlString))
                    {
                        using (XmlReader xReader = XmlReader.Create(sReader))
                        {
                            XDocument xdoc = XDocument.Load(xReader);
                            SetConfig(xdoc);
                        }
                    }
                }
            }
            catch
            {
                m_xConfig = null;
            }
            
        }

        /// <summary>
        /// File version of the same step: a missing file or any read or parse error leaves
        /// m_xConfig null.
        /// </summary>
        public void SetReportReferenceXML(string filePath)
        {
            try
            {
                if (m_xConfig != null)
                {	
                    m_xConfig = null;
                }
                if (File.Exists(filePath))
                {

                    using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath))
                    {
                        using (XmlReader reader = System.Xml.XmlReader.Create(fileStream))
                        {
                            XDocument xdoc = XDocument.Load(reader);
                            SetConfig(xdoc);
                        }
                    } 
                }
            }
            catch
            {
                m_xConfig = null;
            }	
           
        }

        /// <summary>
        /// Child lookup used for groups, reports and sections. It returns null when there is no
        /// reference or no parent, so a missing level anywhere makes every lookup below it null
        /// too.
        /// </summary>
        private XElement GetXElementByName(XElement xEle, XName xname)
        {
            if (m_xConfig != null && xEle != null )
            {
                return xEle.Element(xname);
            }

            return null;
        }

        /// <summary>
        /// Top-level group lookup directly under the reference ReportConfiguration element.
        /// </summary>
        private XElement GetXElementByName(XName xname)
        {
            try
            {
                if (m_xConfig != null)
                {
                    return m_xConfig.Element(xname);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the flag attribute for a default-on report or section and returns whether it
        /// ended up on. Only an explicit "0" in the reference turns it off; "1", any other text, a
        /// missing element or a missing attribute all write "1". A missing attribute goes through
        /// the catch: Attribute returns null and reading its Value throws before anything is
        /// written, so the attribute is still written once.
        /// </summary>
        private bool WriteReportOn(XmlTextWriter writer, XElement xElement, XName reportOn)
        {
            try
            {
                bool turnOn = true;
                if (xElement != null)
                {
                    // Exact, case-sensitive string match: values such as " 0" or "false" count as
                    // on.
                    if (xElement.Attribute(reportOn).Value == "0")
                    {
                        writer.WriteAttributeString(reportOn.LocalName, "0");
                        turnOn = false;
                    }
                    else
                    {
                        writer.WriteAttributeString(reportOn.LocalName, "1");
                    }
                }
                else
                {
                    writer.WriteAttributeString(reportOn.LocalName, "1");
                }
                return turnOn;
            }
            catch
            {
                writer.WriteAttributeString(reportOn.LocalName, "1");
                return true;
            }

        }

        /// <summary>
        /// Mirror of WriteReportOn for default-off entries: only an explicit "1" writes "1" and
        /// returns true. Everything else, including a missing element or attribute, writes "0" and
        /// returns false.
        /// </summary>
        private bool WriteReportOff(XmlTextWriter writer, XElement xElement, XName reportOn)
        {
            try
            {
                bool turnOn = false;
                if (xElement != null)
                {
                    // E.g. a reference value of "yes" or "true" writes "0", since only the string
                    // "1" matches.
                    if (xElement.Attribute(reportOn).Value == "1")
                    {
                        writer.WriteAttributeString(reportOn.LocalName, "1");
                        turnOn = true;
                    }
                    else
                    {
                        writer.WriteAttributeString(reportOn.LocalName, "0");
                    }
                }
                else
                {
                    writer.WriteAttributeString(reportOn.LocalName, "0");
                }
                return turnOn;
            }
            catch
            {
                writer.WriteAttributeString(reportOn.LocalName, "0");
                return false;
            }

        }

        #endregion
    }

}
