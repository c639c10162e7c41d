/*
 * Writes the banner page and the page header of the text model solution reports. Every lookup goes
 * through the first entry of SolutionInfoList, using the report's solutionID, caseID and modelID.
 * WriteBannerPage starts with the base banner. It then adds the notes, a penalty warning, a
 * min/max limit warning, and the utility and stream out-of-balance counts, each count followed by
 * its detail lines. Finally it advances the page counter. WritePageStart lets the base write first
 * and then adds its own header lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PimsReporting
{
    /// <summary>
    /// Base for model solution reports in text, the twin of ModelSolutionReport: the banner adds
    /// the solution notes and the penalty, limit and out-of-balance warnings, and each page
    /// starts with a four-line header.
    /// </summary>
    public abstract class ModelSolutionTextReport : TextTableReport
    {
        public ModelSolutionTextReport(int solutionID, int modelID,
            int caseID, List<PimsSolutionInfo> solutionInfos) :
            base(solutionID, modelID, caseID, solutionInfos)
        {
            tocPageStart = 2;
        }
        public ModelSolutionTextReport(int solutionID, int modelID,
            int[] caseIDs, List<PimsSolutionInfo> solutionInfos) :
            base(solutionID, modelID, caseIDs, solutionInfos)
        {
            tocPageStart = 2;
        }

        public override string GetTitleText()
        {
            return GetResourceString("MODEL SOLUTION REPORT");
        }

        public override void WriteBannerPage(ITextWriter textWriter)
        {
            base.WriteBannerPage(textWriter);
            textWriter.WriteSingleLine("");

            // All banner data comes from the first solution info, so an empty SolutionInfoList
            // throws here.
            PimsSolutionInfo firstInfo = SolutionInfoList[0];
            // Notes run from 1 up to and including the count, lined up under the first one.
            // Empty notes are skipped.
            string notesLabel = resManager.GetString("IDS_NOTES_COLON") + " ";
            // The label starts at column 50, the same indent that WriteBannerLine uses for the
            // warnings below.
            textWriter.WriteString(' ', 50);
            textWriter.WriteString(notesLabel);
            // The first non-empty note shares the label's line. Later notes are indented by 50
            // plus the label length, so a 7-character label gives 57 spaces.
            bool firstNote = true;
            for (int i = 1; i <= firstInfo.GetSolutionNoteCount(); i++)
            {
                string solNote = firstInfo.GetSolutionNote(solutionID, caseID, i);
                if (solNote != "")
                {
                    if (!firstNote)
                        textWriter.WriteString(' ', 50 + notesLabel.Length);
                    textWriter.WriteString(solNote);
                    textWriter.WriteLineTerminator();
                    firstNote = false;
                }
            }
            // If no note was written, the label line is still open and must be ended here so the
            // blank line that follows stays separate.
            if (firstNote)
                textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine("");

            // The global model reports a penalty if any model or depot of the solution has one.
            bool hasPenalty = false;
            // Only the global model gathers its models and depots into one array, with models
            // first and depots after them. For example, 3 models and 2 depots give 5 IDs, and the
            // depots sit at indexes 3 and 4. The scan stops at the first node with a penalty.
            if (firstInfo.IsGlobal(solutionID, modelID) && modelID == firstInfo.GetGlobalModelID(solutionID))
            {
                int[] models = firstInfo.GetSolutionModelIDs(solutionID);
                int[] depots = firstInfo.GetSolutionDepotIDs(solutionID);
                int[] nodesList = new int[models.Length + depots.Length];
                Array.Copy(models, nodesList, models.Length);
                Array.Copy(depots, 0, nodesList, models.Length, depots.Length);
                foreach (int candidateNodeID in nodesList)
                {
                    if (firstInfo.HasPenalty(solutionID, caseID, candidateNodeID))
                    {
                        hasPenalty = true;
                        break;
                    }
                }
            }
            else
                hasPenalty = firstInfo.HasPenalty(solutionID, caseID, modelID);

            if (hasPenalty)
                WriteBannerLine(textWriter, "*** " + resManager.GetString("IDS_MODEL_HAS_ACTIVE_PENALTIES") + " ***");

            // The min/max limit warning depends only on solution and case, not on the model.
            if (firstInfo.HasQualityLimitByMinMax(solutionID, caseID))
                WriteBannerLine(textWriter, "*** " + resManager.GetString("IDS_LIMIT_BY_MIN_MAX") + " ***");

            // A null or empty list writes no count line. The detail writer below is still called
            // and does its own null check.
            ArrayList oobUtilList = firstInfo.GetOutofBalanceUtilList(solutionID, caseID, modelID);
            if ((oobUtilList != null) && (oobUtilList.Count > 0))
                WriteBannerLine(textWriter, String.Format("*** {0} *** ",
                    String.Format(resManager.GetString("IDS_UTILITY_BALANCE"), oobUtilList.Count)));
            // The count line must come before the detail lines. WriteLocalOutOfBalanceUtilities
            // fetches the same list again on its own.
            WriteLocalOutOfBalanceUtilities(textWriter);

            ArrayList oobList = firstInfo.GetOutofBalanceMatList(solutionID, caseID, modelID);
            if ((oobList != null) && (oobList.Count > 0))
                WriteBannerLine(textWriter, "*** " + String.Format(resManager.GetString("IDS_NUM_STREAMS_OUTOFBAL"), oobList.Count) + " ***");
            WriteLocalOutOfBalanceStreams(textWriter);

            // The banner takes one page, so the counter moves on before the first table page.
            page++;
        }

        /// <summary>
        /// Writes one warning or detail line at the banner's 50-column indent and ends it.
        /// </summary>
        private void WriteBannerLine(ITextWriter textWriter, string text)
        {
            textWriter.WriteString(' ', 50);
            textWriter.WriteString(text);
            textWriter.WriteLineTerminator();
        }

        /// <summary>
        /// One line per out-of-balance stream and period: name, description and period label.
        /// </summary>
        public virtual void WriteLocalOutOfBalanceStreams(ITextWriter textWriter)
        {
            // The ref call fills pName, pLabel and pDays for each entry, overwriting the previous
            // values. Only the period label is printed.
            ArrayList oobList = SolutionInfoList[0].GetOutofBalanceMatList(solutionID, caseID, modelID);
            string pName = "";
            string pLabel = "";
            double pDays = 0.0;
            if (oobList != null)
            {
                foreach (OutOfBalanceMaterial oob in oobList)
                {
                    SolutionInfoList[0].GetPeriodInfoByPeriodID(solutionID, caseID, oob.PeriodID, ref pName, ref pLabel, ref pDays);
                    WriteBannerLine(textWriter, oob.StreamName + "  " + oob.StreamDesc + "  " + pLabel);
                }
            }
        }

        /// <summary>
        /// One line per out-of-balance utility and period: name, description, period label and
        /// slack.
        /// </summary>
        public virtual void WriteLocalOutOfBalanceUtilities(ITextWriter textWriter)
        {
            // Same pattern as the stream lines. The slack is printed with the default ToString
            // format.
            ArrayList oobList = SolutionInfoList[0].GetOutofBalanceUtilList(solutionID, caseID, modelID);
            string pName = "";
            string pLabel = "";
            double pDays = 0.0;
            if (oobList != null)
            {
                foreach (OutOfBalanceUtility oob in oobList)
                {
                    SolutionInfoList[0].GetPeriodInfoByPeriodID(solutionID, caseID, oob.PeriodID, ref pName, ref pLabel, ref pDays);
                    WriteBannerLine(textWriter, oob.UtilityName + "  " + oob.UtilityDesc + "  " + pLabel + "  " + oob.Slack.ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing here. A subclass may override it.
        /// </summary>
        public virtual void WritePenaltyAnchor() { }

        /// <summary>
        /// Header layout, as in the HTML twin and SummarySolutionTextReport: date, application and
        /// version with the page navigator, the company, the model and case, and the host's extra header line.
        /// </summary>
        protected override void WritePageStart(ITextWriter textWriter)
        {
            // The base part of the header goes out before these lines.
            base.WritePageStart(textWriter);

            PimsSolutionInfo firstInfo = SolutionInfoList[0];
            // The Athena user gets the unified product name, and every other user gets the plain
            // one.
            string appName = User == Apps.Athena ?
                resManager.GetString("IDS_STR_UNIFIEDPIMS") :
                resManager.GetString("IDS_STR_PIMS");
            string dateVersion = firstInfo.GetSolutionDateTime(solutionID) + "     " + appName + " " + firstInfo.GetSystemVersion(solutionID);
            textWriter.WriteString(dateVersion);
            // Pads the date and version text to column 75 so the page navigator lines up. A
            // 40-character text gets 35 spaces.
            textWriter.WriteString(' ', 75 - dateVersion.Length);
            textWriter.WriteString(GetPageNavigatorString());
            textWriter.WriteLineTerminator();
            textWriter.WriteSingleLine(" " + firstInfo.GetCompanyName(solutionID));
            string modelLine = " " + resManager.GetString("IDS_MODEL_NAME_COLON") + " " + firstInfo.GetModelName(solutionID, modelID);
            // The case part is added only when the description has non-blank text. The description
            // is then written untrimmed.
            if (firstInfo.GetCaseDescription(solutionID, caseID).Trim().Length > 0)
                modelLine += "  " + resManager.GetString("IDS_CASE_COLON") + " " + firstInfo.GetCaseDescription(solutionID, caseID);
            textWriter.WriteSingleLine(modelLine);
            textWriter.WriteSingleLine(" " + ExtraPageHeader);
        }
    }
}
