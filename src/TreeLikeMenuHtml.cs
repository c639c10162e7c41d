/*
 * Writes an HTML table of contents as nested lists whose branches expand and collapse in the
 * browser, and a two-frame page that shows that menu beside a report. A page is built by calling
 * WriteHeader, then WriteTreeRootNodeStart, optional WriteModelRootNodeStart/End pairs around the
 * visits of reports and their items, then WriteTreeRootNodeEnd and WriteFooter; each Start/End
 * pair writes matching open and close tags. The static tocCount numbers every written list item as
 * TOPICn in its child attribute, and a later ul with id TOPICn makes that item an expandable
 * branch. Links target the REPORTPANE frame named in WriteFrameHtml.
 */
namespace PimsReporting
{
	using System;
	using System.Text;
	

	public class TreeLikeMenuHtml : ITocVisitor
	{
        /// <summary>
        /// Static, so numbering continues across every instance and every page written in the
        /// process; it is never reset here, which keeps TOPIC ids distinct between visits.
        /// </summary>
        static int tocCount;
		private IHtmlWriter htmlWriter;
		private PimsSolutionInfo solutionInfo;
		private int solutionID;
		private int modelID;
		private int caseID;
		/// <summary>
		/// Indent of the last child item written by the composite Visit; reset to 0 at the start of
		/// each report.
		/// </summary>
		private int previousIndent;

        public TreeLikeMenuHtml(IHtmlWriter htmlWriter, int solutionID, int modelID, int caseID, 
			PimsSolutionInfo solutionInfo, Apps user = Apps.PIMS)
		{
            this.htmlWriter = htmlWriter;
			this.solutionInfo = solutionInfo;
			this.solutionID = solutionID;
			this.modelID = modelID;
			this.caseID = caseID;
			User = user;
        }
		
        /// <summary>
        /// Opens html, head and body, so WriteFooter must follow to close them. The script ties an
        /// li to a ul by matching the li's child attribute to the ul's id: init shows matched
        /// branches with a minus icon and marks unmatched items with a solid icon, a click toggles
        /// the branch between minus and plus, and hover highlights only items that have a matching
        /// element. It relies on document.all and event.srcElement from the Internet Explorer
        /// object model.
        /// </summary>
        public void WriteHeader()
        {
            htmlWriter.WriteString("<html>");
            htmlWriter.WriteString("<head>");
            htmlWriter.WriteString("<style>");
                        htmlWriter.WriteString("@media print");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("hr { display:none; }");
            htmlWriter.WriteString("}");
            htmlWriter.WriteString("body { font-family:verdana; font-size:8pt; }");
            htmlWriter.WriteString("li {font-weight:bold; font-size:8pt; color:blue;}");
            htmlWriter.WriteString("</style>");
			htmlWriter.WriteString("<META http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
            htmlWriter.WriteString("<title>PIMS Report Hierarchy</title>");
            
            htmlWriter.WriteString("<script>");

            htmlWriter.WriteString("function init()");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("  var coll = document.all.tags(\"LI\");");
            htmlWriter.WriteString("  if (coll != null)");
            htmlWriter.WriteString("  {");
            htmlWriter.WriteString("    for (i=0; i < coll.length; i++)");
            htmlWriter.WriteString("    {");
			htmlWriter.WriteString("      var childName = coll[i].getAttribute('child', false);");
            htmlWriter.WriteString("      var oChild = document.all(childName);");
            htmlWriter.WriteString("      if(oChild != null)");
            htmlWriter.WriteString("      {");
            htmlWriter.WriteString("        if(oChild.id == childName)");
            htmlWriter.WriteString("        {");
            htmlWriter.WriteString("          coll[i].style.listStyleImage = \"url('./minus.gif')\";");
            htmlWriter.WriteString("          oChild.style.display='';");
            htmlWriter.WriteString("        }");
            htmlWriter.WriteString("        else");
            htmlWriter.WriteString("          coll[i].style.listStyleImage = \"url('./solid.gif')\";");
            htmlWriter.WriteString("      }");
            htmlWriter.WriteString("      else");
            htmlWriter.WriteString("        coll[i].style.listStyleImage = \"url('./solid.gif')\";");
            htmlWriter.WriteString("    }");
            htmlWriter.WriteString("  }");
            htmlWriter.WriteString("}");

            htmlWriter.WriteString("function expandCollapse()");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("  oSource = event.srcElement;");
            htmlWriter.WriteString("  var childName = oSource.getAttribute('child', false);");
            htmlWriter.WriteString("  var oChild = document.all(childName);");
            htmlWriter.WriteString("  if(oChild == null)");
            htmlWriter.WriteString("    return;");
            htmlWriter.WriteString("  if(oChild.id != childName)");
            htmlWriter.WriteString("    return;");
            htmlWriter.WriteString("  oChild = document.all(oSource.getAttribute('child', false));");
            htmlWriter.WriteString("  if (oChild.style.display=='none')");
            htmlWriter.WriteString("  {");
            htmlWriter.WriteString("    oChild.style.display='';");
            htmlWriter.WriteString("    event.srcElement.style.listStyleImage='url(./minus.gif)'");
            htmlWriter.WriteString("  }");
            htmlWriter.WriteString("  else");
            htmlWriter.WriteString("  {");
            htmlWriter.WriteString("    oChild.style.display='none';");
            htmlWriter.WriteString("    event.srcElement.style.listStyleImage='url(./plus.gif)'");
            htmlWriter.WriteString("  }");
            htmlWriter.WriteString("}");

            htmlWriter.WriteString("function doMouseOver()");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("  oSource = event.srcElement;");
            htmlWriter.WriteString("  var childName = oSource.getAttribute('child', false);");
            htmlWriter.WriteString("  var oChild = document.all(childName);");
            htmlWriter.WriteString("  if(oChild == null)");
            htmlWriter.WriteString("    return;");
            htmlWriter.WriteString("  oSource.style.cursor = \"hand\";");
            htmlWriter.WriteString("  oSource.style.color = \"fuchsia\";");
            htmlWriter.WriteString("}");
            htmlWriter.WriteString("function doMouseOut()");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("  oSource = event.srcElement;");
            htmlWriter.WriteString("  var childName = oSource.getAttribute('child', false);");
            htmlWriter.WriteString("  var oChild = document.all(childName);");
            htmlWriter.WriteString("  if(oChild == null)");
            htmlWriter.WriteString("    return;");
            htmlWriter.WriteString("  oSource.style.cursor = \"\";");
            htmlWriter.WriteString("  oSource.style.color = \"\";");
            htmlWriter.WriteString("}");
            htmlWriter.WriteString("</script>");
            htmlWriter.WriteString("</head>");
            // Handlers sit on body, so every click and hover in the page goes through them and
            // they act on whichever element fired the event.
            htmlWriter.WriteString("<body onload=\"init()\" onmouseover=\"doMouseOver()\" onmouseout=\"doMouseOut()\" onclick=\"expandCollapse()\">");
		}
		
        public void WriteFooter()
        {
			htmlWriter.WriteString("</body>");
			htmlWriter.WriteString("</html>");
		}

        public void WriteTreeRootNodeStart()
        {
			htmlWriter.WriteString("<ul>");
		}

        public void WriteTreeRootNodeEnd()
        {
			htmlWriter.WriteString("</ul>");
		}

        /// <summary>
        /// Writes a model heading and opens its branch only for MultiPeriodPlant or MultiPlant
        /// solutions, but tocCount advances in every case. With tocCount 5 it writes li
        /// child="TOPIC5" and ul id="TOPIC5", then tocCount becomes 6.
        /// </summary>
        public void WriteModelRootNodeStart()
        {
			StringBuilder sb = new StringBuilder(256);
            ModelType modelType = solutionInfo.GetModelType(solutionID);
			if (modelType == ModelType.MultiPeriodPlant || modelType == ModelType.MultiPlant)
			{
				sb.Append("<li child=\"TOPIC" + tocCount.ToString() + "\">");
				sb.Append(solutionInfo.GetModelName(solutionID, modelID));
				sb.Append("</li>");
				htmlWriter.WriteString(sb.ToString());
				htmlWriter.WriteString("<ul id=\"TOPIC" + tocCount.ToString() + "\">");
			}
			tocCount++;
		}

        /// <summary>
        /// Re-checks the same model type as WriteModelRootNodeStart so the ul is closed only when
        /// one was opened.
        /// </summary>
        public void WriteModelRootNodeEnd()
        {
			ModelType modelType = solutionInfo.GetModelType(solutionID);            
            if (modelType == ModelType.MultiPeriodPlant || modelType == ModelType.MultiPlant)
			{
				htmlWriter.WriteString("</ul>");
			}
		}

        /// <summary>
        /// Writes one leaf link to TargetFile#AnchorName in the report frame, showing TextName or,
        /// when that is null, AnchorName. Its TOPIC id stays unmatched unless the composite Visit
        /// then opens a ul with tocCount-1 for a deeper item.
        /// </summary>
        public void Visit(ITocItem tocItem)
        {
			StringBuilder sb = new StringBuilder(512);
			sb.Append("<li child=\"TOPIC" + tocCount.ToString() + "\">");
			sb.Append("<a href=\"");
			sb.Append(tocItem.TargetFile); // ex "CFA.htm"
			sb.Append("#");
			sb.Append(tocItem.AnchorName); // ex "Report1000"		
			sb.Append("\" target=\"REPORTPANE\">");
			sb.Append((tocItem.TextName != null)? tocItem.TextName: tocItem.AnchorName); // ex "Report1000"
			sb.Append("</a></li>");
			htmlWriter.WriteString(sb.ToString());
			tocCount++;
		}

		#region ITocVisitor Members

		/// <summary>
		/// Writes a report link and its branch, then each of its items beneath it; any composite
		/// that is not an IHtmlReport throws ArgumentException.
		/// </summary>
		void ITocVisitor.Visit(ITocVisitableComposite tocItems)
		{
			if ( ! (typeof(IHtmlReport).IsInstanceOfType(tocItems)) )
				throw new ArgumentException(Strings.InvalidITocVisitableComposite);

			IHtmlReport r = (IHtmlReport) tocItems;

            var itemName = solutionInfo.GetReportFileNameNoExt(solutionID, modelID, caseID, r.SettingReportName);

			// Add the file extension to the generated name
			itemName = itemName + "." + r.FileExtension;

			var itemTarget = solutionInfo.GetReportFilePathNoExt(solutionID, modelID, caseID, r.SettingReportName, true);
			// Substring(2) drops the first two characters and prefixes .\..\, so a value such as
			// .\CFA becomes .\..\CFA; a value shorter than two characters throws.
			itemTarget = ".\\..\\" + itemTarget.Substring(2);
			// Add the file extension to the generated name
			itemTarget = itemTarget + "." + r.FileExtension;

			// For Athena the link is reduced to the bare file name, prefixed with the model's
			// relative path when the model is an Athena child model.
			if (User == Apps.Athena) {
				itemTarget = System.IO.Path.GetFileName(itemTarget);
				if (solutionInfo.IsAthenaChildModel(solutionID, modelID)) {
					itemTarget = System.IO.Path.Combine (solutionInfo.GetModelRelativePath(solutionID, modelID), 
						itemTarget);
				}
			}

			StringBuilder sb = new StringBuilder(512);
			sb.Append("<li child=\"TOPIC" + tocCount.ToString() + "\">");
			sb.Append("<a href=\"" + itemTarget + "\" target=\"REPORTPANE\">" + itemName + "</a></li>");
			htmlWriter.WriteString(sb.ToString());
			htmlWriter.WriteString("<ul id=\"TOPIC" + tocCount.ToString() + "\">");
			tocCount++;

			previousIndent = 0;
			ITocItem newItem;
			bool needDiv = false;
            for (int i = 0; i < tocItems.AllTOCItemCount; i++)
			{
				ITocItem tItem = tocItems.GetTocItem(i);
				// A fresh TocItem points each entry at the report file itself, so anchors resolve
				// inside that report.
				newItem = new TocItem();
                newItem.AnchorName = tItem.AnchorName;
                newItem.TextName = tItem.TextName;
				newItem.TargetFile = itemTarget;

				// A deeper indent opens a ul whose id is the previous item's number, turning that
				// item into a branch. For indents 0,1,1,0 starting at tocCount 10: A writes
				// TOPIC10; B opens ul TOPIC10 and writes TOPIC11; C writes TOPIC12; D closes the
				// ul and writes TOPIC13.
				if (previousIndent < tItem.Indent)
				{
					int tocCountPrevious = tocCount-1;
					htmlWriter.WriteString("<ul id=\"TOPIC" + tocCountPrevious.ToString() + "\">");
					needDiv = true;
				}
				// Each change of indent opens or closes exactly one ul, whatever the size of the
				// step.
				if (previousIndent > tItem.Indent)
				{
					htmlWriter.WriteString("</ul>");
					needDiv = false;
				}

				Visit(newItem);

				// needDiv marks a nested ul still open, which is closed after the last item.
				if(needDiv && (i == (tocItems.AllTOCItemCount - 1)))
				{
					htmlWriter.WriteString("</ul>");
					needDiv = false;
				}
				previousIndent = tItem.Indent;
			}

			// Closes the report's own ul opened before the loop.
			htmlWriter.WriteString("</ul>");
		}

		#endregion

		#region Side Menu Builder
		/// <summary>
		/// Writes to the writer passed in, not the field. cols "*, 4*" gives the menu one share and
		/// the report four, 20% and 80% of the width; the frame names MENUPANE and REPORTPANE are
		/// the targets used by the menu links.
		/// </summary>
		public void WriteFrameHtml(IHtmlWriter htmlWriter, string menuFileName, string reportFileName, string title)
		{
			htmlWriter.WriteString("<html>");
			htmlWriter.WriteString("<META http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
			htmlWriter.WriteString("<head><title>" + title + "</title></head>");
			htmlWriter.WriteString("<frameset cols=\"*, 4*\">");
			htmlWriter.WriteString("<frame src=\"" + menuFileName + "\" name=\"MENUPANE\">");
			htmlWriter.WriteString("<frame src=\"" + reportFileName + "\" name=\"REPORTPANE\">");
			htmlWriter.WriteString("</frameset>");
			htmlWriter.WriteString("</html>");
		}
		#endregion

        /// <summary>
        /// Selects how report links are formed in the composite Visit; Athena gets file-name or
        /// model-relative links.
        /// </summary>
        public Apps User;
    }
}
