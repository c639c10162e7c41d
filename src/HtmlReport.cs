using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;

namespace PimsReporting
{
	/// <summary>
	/// An abstract class to write table report using html format.
	/// </summary>
	public abstract class HtmlReport : PagingTableReport, IHtmlReport
	{

        #region Properties

        /// <summary>
        /// Gets or sets the type of application to run.
        /// </summary>
        public Apps User { get; set; }

        /// <summary>
        /// Gets the Pims title.
        /// </summary>
        protected string PimsTitle
        {
            get
            {
                return ((int)User != 0) ? GetResourceString("IDS_ASPEN_UNIFIED_PIMS") : GetResourceString("IDS_ASPEN_PIMS");
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// The counter of the total toc the report will have.
        /// </summary>
        protected int tocCount;

        /// <summary>
        /// Keep track of the current page of this report.
        /// </summary>
		protected int page = 1;

        /// <summary>
        /// Keep track of the current starting page number, default value is 1.
        /// </summary>
        protected int tocPageStart = 1;

        /// <summary>
        /// Keep track of the base numeric-formatting class NumberFormatInfo of this report.
        /// </summary>
        protected NumberFormatInfo numberFormat;


        /// <summary>
        /// List of TocItems of this report, typically are <see cref="TocItem"/>.
        /// </summary>
        protected ArrayList tocItemList = new ArrayList(200);

        /// <summary>
        /// List of all TocItems of this report, typically are <see cref="TocItem"/>.
        /// </summary>
        protected ArrayList allTocItemList = new ArrayList(200);

        /// <summary>
        /// List of the fils that store the intermediate report data.
        /// </summary>
        protected ArrayList sectionFileList = new ArrayList(100);

        /// <summary>
        /// If to use relative path.
        /// </summary>
        protected bool useRelativePath;

        /// <summary>
        /// If mark L flag on left
        /// </summary>
        protected bool alignLFlagOnLeft;

        /// <summary>
        /// Keep track of how many lines apply to one page of a written report.
        /// </summary>
        protected int linesPerPrinterPage = 32;

        /// <summary>
        /// If this html report will have a left frame.
        /// </summary>
        protected bool hasFrame = true;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlReport"/> class.
        /// </summary>
        /// <param name="solutionID">Solution ID.</param>
        /// <param name="modelID">Model ID.</param>
        /// <param name="caseID">Case ID.</param>
        /// <param name="solutionInfos">A <see cref="PimsSolutionInfo"/> list containing the results to write on the report.</param>
        public HtmlReport(int solutionID, int modelID, int caseID, List<PimsSolutionInfo> solutionInfos) : base(solutionID, modelID, caseID, solutionInfos)
        {
            var ci = Thread.CurrentThread.CurrentCulture;
            numberFormat = (NumberFormatInfo)ci.NumberFormat.Clone();
            // The user setting is read from the first solution info, so the list must not be
            // empty.
            User = solutionInfos[0].User;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlReport"/> class.
        /// </summary>
        /// <param name="solutionID">Solution ID.</param>
        /// <param name="modelID">Model ID.</param>
        /// <param name="caseIDs">CaseIDs.</param>
        /// <param name="solutionInfos">A list of PimsSolutionInfo.</param>
        public HtmlReport(int solutionID, int modelID, int[] caseIDs, List<PimsSolutionInfo> solutionInfos) : base(solutionID, modelID, caseIDs, solutionInfos)
        {
            var ci = Thread.CurrentThread.CurrentCulture;
            numberFormat = (NumberFormatInfo)ci.NumberFormat.Clone();
            User = solutionInfos[0].User;
        }

        #endregion Constructors

        #region Interface implementation


        #region IHasNumberFormat

        /// <summary>
        /// The numeric-formatting information this report uses.
        /// </summary>
        public NumberFormatInfo NumberFormat
        {
            get
            {
                return numberFormat;
            }
        }

        #endregion IHasNumberFormat


        #region IPimsTableReport

        /// <summary>
        /// File extension of this report.
        /// </summary>
        public override string FileExtension
        {
            get
            {
                return "htm";
            }
        }

        /// <summary>
        /// Gets or sets the integer value indicating the lines per printer page of the written report.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when assigns an integer to this property 
        /// which is less than or equal to 8.</exception>
        public override int LinesPerPrinterPage
        {
            get
            {
                return linesPerPrinterPage;
            }
            set
            {
                // The limit is tied to PageHeaderLines. With 5 header lines a value must be at
                // least 9, so at least one row is left per page after the header and the 3
                // reserved lines.
                if (value <= PageHeaderLines + 3)
                    throw new ArgumentException(Strings.LinesPerPrinterPageMustBeGT8);
                linesPerPrinterPage = value;
            }
        }


        /// <summary>
        /// Gets or sets the total number of toc items the report will have. Once set, the
        /// report will calculate how many pages it has and remember it for later writing.
        /// This value can be used as a ProgressBar()'s maximum value to indicate the
        /// progress of writing this report.
        /// </summary>
        public int TOCCount
        {
            get
            {
                return tocCount;
            }
            set
            {
                // A zero or negative value leaves both tocCount and page as they were.
                if (value > 0)
                {
                    tocCount = value;
                    // Rows per page are the printer lines minus the header lines and 3 more. With
                    // the default 32 lines and 5 header lines that leaves 24 rows per page, so a
                    // value of 50 gives 50 / 24 = 2.08 pages.
                    float fPages = (float)tocCount / (float)(linesPerPrinterPage - PageHeaderLines - 3);
                    // This rounds the page count up and then adds one more page. For 50 items that
                    // is (int)3.08 = 3, and for exactly 48 items it is (int)3.0 = 3, one more than
                    // the 2 pages the items fill.
                    page = (int)(fPages + 1);
                    // The cast has already rounded up past fPages, so this is only true when the
                    // float sum loses its fraction through rounding.
                    if (page < fPages + 1)
                        page = page + 1;
                }
            }
        }

        #endregion IPimsTableReport

        #region IHtmlReport

        /// <summary>
        /// Gets or sets if this html report have a left Menu frame.
        /// </summary>
        public bool HasFrame
        {
            get
            {
                return hasFrame;
            }
            set
            {
                hasFrame = value;
            }
        }


        /// <summary>
        /// Gets or sets if this html report use relative path.
        /// </summary>
        public bool UseRelativePath
        {
            get
            {
                return useRelativePath;
            }
            set
            {
                useRelativePath = value;
            }
        }

        /// <summary>
        /// Gets or sets if mark L flag on left
        /// </summary>
        public bool AlignLFlagOnLeft
        {
            get
            {
                return alignLFlagOnLeft;
            }
            set
            {
                alignLFlagOnLeft = value;
            }
        }

        /// <summary>
        /// Gets the count of all TOC items.
        /// </summary>
        public int AllTOCItemCount
        {
            get
            {
                return allTocItemList.Count;
            }
        }

        #endregion

        #endregion Interface implementation


        #region Virtual and abstract methods

        /// <summary>
        /// Gets the current page number.
        /// </summary>
        /// <returns></returns>
        public override int GetCurrentPage()
        {
            return page;
        }

        /// <summary>
        /// Gets how many lines this report has office to the page header style.
        /// </summary>
        /// <value>The page header lines.</value>
        public override int PageHeaderLines
        {
            get
            {
                return 5;
            }
        }


        /// <summary>
        /// Writes html report header.
        /// </summary>
        /// <param name="htmlWriter">An <see cref="IHtmlWriter"/> to write the html file.</param>
        public virtual void WriteReportHeader(IHtmlWriter htmlWriter)
        {
            // Retrieve the preferred text size.
            int fSize;
            try
            {
                // If the setting cannot be read for any reason, the font size falls back to 8
                // points.
                fSize = SolutionInfoList[0].GetIntegerSetting(solutionID, caseID, modelID, "HtmlFontSize");
            }
            catch
            {
                fSize = 8;
            }

            // Headings in the classes mc, mr and ml use a font two points larger than table cells,
            // so 10pt when the base size is 8.
            int h1Size = fSize + 2;
            htmlWriter.WriteString("<html>");
            htmlWriter.WriteString("<head>");
            htmlWriter.WriteString("<style>");
            htmlWriter.WriteString("@media print");
            htmlWriter.WriteString("{");
            htmlWriter.WriteString("hr { display:none; }");
            htmlWriter.WriteString("}");

            htmlWriter.WriteString("body { font-family:verdana; font-size:8pt; }");
            htmlWriter.WriteString("table.data{ background-color:#F0F8FF; }");
            htmlWriter.WriteString("tr.total{ background-color:#E0E8FF; }");
            htmlWriter.WriteString("td { text-align:right;  text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".bc { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".br { text-align:right;  text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".bl { text-align:left;   text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".mc { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + h1Size.ToString() + "pt; }");
            htmlWriter.WriteString(".mr { text-align:right;  text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + h1Size.ToString() + "pt; }");
            htmlWriter.WriteString(".ml { text-align:left;   text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + h1Size.ToString() + "pt; }");
            htmlWriter.WriteString(".mt { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:10pt; text-decoration:underline; }");

            htmlWriter.WriteString(".lh { text-align:left;   text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; background-color:#93BEE2; }");
            htmlWriter.WriteString(".ch { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; background-color:#93BEE2; }");
            htmlWriter.WriteString(".rh { text-align:right;  text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; background-color:#93BEE2; }");
            htmlWriter.WriteString(".lt { text-align:left;   text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".ct { text-align:center; text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".rt { text-align:right;  text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");

            htmlWriter.WriteString(".ls { text-align:left;   text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".cs { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".rs { text-align:right;  text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".lg { text-align:left;   text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".cg { text-align:center; text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".rg { text-align:right;  text-valign:top; white-space:nowrap; font-weight:bold; font-size:" + fSize.ToString() + "pt; }");

            htmlWriter.WriteString(".ln { text-align:left;   text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".cn { text-align:center; text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");
            htmlWriter.WriteString(".rn { text-align:right;  text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; }");

            htmlWriter.WriteString(".l0 { text-align:left;   text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; color:blue; font-weight:bold; }");
            htmlWriter.WriteString(".c0 { text-align:center; text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; color:blue; font-weight:bold; }");
            htmlWriter.WriteString(".c1 { text-align:center; text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; color:orange; font-weight:bold; }");
            htmlWriter.WriteString(".r0 { text-align:right;  text-valign:top; white-space:nowrap; font-size:" + fSize.ToString() + "pt; color:blue; font-weight:bold; }");
            htmlWriter.WriteString(".vtext {");

            htmlWriter.WriteString(@"writing-mode: tb-rl;");
            htmlWriter.WriteString(@"filter: flipv fliph;");
            htmlWriter.WriteString(@"width:10;");

            htmlWriter.WriteString("}");

            htmlWriter.WriteString("</style>");
            // The charset is declared as UTF-8 to match the UTF-8 encoding that MergeTextFile uses
            // for the final file.
            htmlWriter.WriteString("<META http-equiv=Content-Type content=\"text/html; charset=utf-8\">");
            htmlWriter.WriteString("<title>" + GetTitleText() + "</title>");
            htmlWriter.WriteString("</head>");
            htmlWriter.WriteString("<body>");
        }


        /// <summary>
        /// Writes html report footer.
        /// </summary>
        /// <param name="htmlWriter">An <see cref="IHtmlWriter"/> to write the html file.</param>
        public virtual void WriteReportFooter(IHtmlWriter htmlWriter)
        {
            htmlWriter.WriteString("</body>");
            htmlWriter.WriteString("</html>");
        }

        #endregion Virtual and abstract methods


        #region IPimsTableReport methods

        /// <summary>
        /// Initiates the written report. This is the first thing to do to write a html report,
        /// otherwise exceptions will be thrown.
        /// <para>When writing larger html reports in split mode, the output of this html report
        /// writer will not be a single report, instead, each section of this report will be
        /// written in its own file. During this process, the method takes care of file openings
        /// and closings automatically. Therefore, when writing an html report with data sections, 
        /// there is no need to call CreateReportFile(), OpenReportFile(), and CloseReportFile() 
        /// explicitly, however, when writing a html report without report sections, you will 
        /// need to call those methods. CloseReportFile() must the called in the end.</para>
        /// <para>This method also notifies its caller of what file is being written through
        /// NotifyCaller event.</para>
        /// <para>Important: This method does NOT create the file which the reports data will
        /// be written in. Because this html report will not store all html data written upon this
        /// report, and write them all in the end. Intended to use less memory than many other 
        /// reports, this html report writer will not only create one file and keep it alive, instead
        /// it will create multiple intermediate files through the duration and then combine them in
        /// the end and delete them.</para>
        /// </summary>
        /// <param name="reportWriter">An <see cref="IReportWriter"/> to write html report.</param>
        public override void InitReport(IReportWriter reportWriter)
        {
            // Notify the caller the file path
            var reportFileName = FormReportSectionFile("");
            NotifyCaller(resManager.GetString("IDS_WRITING_REPORT") + " " + reportFileName);

            //The reportWriter will become an IHtmlWriter for HtmlReport
            IHtmlWriter htmlWriter = (IHtmlWriter)reportWriter;

            //Create the first section - Begin
            var fileName = FormReportSectionFile("Begin");
            htmlWriter.OpenReportFile(fileName);
            WriteReportHeader(htmlWriter);
            WriteBannerPage(htmlWriter);
            htmlWriter.CloseReportFile();
            // The Begin file is added only after it is closed. It is always at index 0, and
            // EndReport relies on that when it inserts the TOC file at index 1.
            sectionFileList.Add(fileName);

            //Create the second section - (Data) Section
            var sectionFileName = FormReportSectionFile("SECTION");
            // The data section file is left open on purpose. WriteSectionTables writes into it,
            // and EndReport closes it.
            htmlWriter.OpenReportFile(sectionFileName);
            sectionFileList.Add(sectionFileName);
        }


        /// <summary>
        /// Initiates the written report with filepath and report name are given. This is the first thing
        /// to do to write a html report, otherwise exceptions will be thrown.
        /// <para>When writing larger html reports in split mode, the output of this html report
        /// writer will not be a single report, instead, each section of this report will be
        /// written in its own file. During this process, the method takes care of file openings
        /// and closings automatically. Therefore, when writing an html report with data sections, 
        /// there is no need to call CreateReportFile(), OpenReportFile(), and CloseReportFile() 
        /// explicitly, however, when writing a html report without report sections, you will 
        /// need to call those methods. CloseReportFile() must the called in the end.</para>
        /// <para>This method takes a file path and html report prefix as input.</para>
        /// <para>Important: This method does NOT create the file which the reports data will
        /// be written in. Because this html report will not store all html data written upon this
        /// report, and write them all in the end. Intended to use less memory than many other 
        /// reports, this html report writer will not only create one file and keep it alive, instead
        /// it will create multiple intermediate files through the duration and then combine them in
        /// the end and delete them.</para>
        /// </summary>
        /// <param name="reportWriter">An <see cref="IReportWriter"/> to write html report.</param>
        /// <param name="filePath">Path of the file.</param>
        /// <param name="reportName">Name of the report.</param>
        public virtual void InitReportGivenFileInfo(IReportWriter reportWriter, string filePath, string reportName)
        {
            //The reportWriter will become an IHtmlWriter for HtmlReport
            IHtmlWriter htmlWriter = (IHtmlWriter)reportWriter;
            var reportFileExtention = FileExtension;
            // For Athena with relative paths, file names carry no directory, so they resolve
            // against the current working directory.
            string fileNameHeader = User == Apps.Athena && UseRelativePath ? "" : filePath + @"\";
            // This condition is true for every string, so the body runs even when reportName or
            // filePath is empty or null.
            if (reportName != "" || reportName != null)
            {
                if (filePath != "" || filePath != null)
                {
                    //Create the first section - Begin
                    var fileName = fileNameHeader + reportName + "_Begin." + reportFileExtention;
                    htmlWriter.OpenReportFile(fileName);
                    WriteReportHeader(htmlWriter);
                    WriteBannerPage(htmlWriter);
                    htmlWriter.CloseReportFile();
                    sectionFileList.Add(fileName);

                    //Create the second section - (Data) Section
                    var sectionFileName = fileNameHeader + reportName + "_SECTION." + reportFileExtention;
                    htmlWriter.OpenReportFile(sectionFileName);
                    sectionFileList.Add(sectionFileName);
                }
            }

        }


        /// <summary>
        /// This method will write the table of contents section at the end of the report,
        /// and then combine all files into one final report, and delete all unnecessary
        /// intermediate files.
        /// </summary>
        /// <param name="reportWriter">An <see cref="IReportWriter"/> to write html report.</param>
        public override void EndReport(IReportWriter reportWriter)
        {
            //The reportWriter will become an IHtmlWriter for HtmlReport
            IHtmlWriter htmlWriter = (IHtmlWriter)reportWriter;
            // This closes the data section file that InitReport left open. It must come before the
            // writer opens the TOC file.
            htmlWriter.CloseReportFile();

            //Create the third section - TOC
            var fileName = FormReportSectionFile("TOC");
            htmlWriter.OpenReportFile(fileName);
            WriteTableOfContents(htmlWriter);
            htmlWriter.CloseReportFile();
            // The TOC file goes at index 1, right after the Begin file and before the data
            // section. The merged report therefore reads banner, table of contents, data, footer,
            // even though the TOC is written last.
            sectionFileList.Insert(1, fileName);

            //Create the fourth section - End
            var endFichFileName = FormReportSectionFile("End");
            htmlWriter.OpenReportFile(endFichFileName);
            WriteReportFooter(htmlWriter);
            htmlWriter.CloseReportFile();
            sectionFileList.Add(endFichFileName);

            //Concatenate all files into one report file.
            var finalReportFileName = FormReportSectionFile("");
            // MergeTextFile deletes each section file after it is copied, so the list cannot be
            // merged a second time.
            for (int i = 0; i < sectionFileList.Count; i++)
            {
                // Only the first merge overwrites the final report. Every later merge appends, so
                // the section files join in list order.
                bool cleanUpTarget = i == 0 ? true : false;
                MergeTextFile((string)sectionFileList[i], finalReportFileName, cleanUpTarget);
            }

            //Create the menu file and the frame file that serve as a "Frame Page" like User Interface
            //that has the Menu page and the final report page side by side.
            if (hasFrame)
            {
                string menuFULLFileName, finalReportFileNameExtDST;
                using (HtmlWriter htmlMenuWriter = new HtmlWriter())
                {
                    var menuFileName = FormReportSectionFile("menu");
                    finalReportFileNameExtDST = SolutionInfoList[0]
                                                   .GetReportFileNameNoExt(solutionID, modelID, caseID, SettingReportName);
                    // Both names are local so the frame and menu links stay relative. The frame
                    // file itself is written to the full path returned by GetReportFilePathNoExt.
                    menuFULLFileName = finalReportFileNameExtDST + "_menu.htm";    //Local name, doesn't include a path
                    finalReportFileNameExtDST += ".htm";                   //Local name for the linked page, doesn't include a path.
                    htmlMenuWriter.OpenReportFile(menuFileName);
                    WriteMenuHtml(htmlMenuWriter, finalReportFileNameExtDST);
                    htmlMenuWriter.CloseReportFile();
                }

                using (HtmlWriter htmlFrameWriter = new HtmlWriter())
                {
                    //We have to define a Frame file that contains two View Files, one that is the menu and the other one the report
                    // that we want to present to the web user.
                    var frameFileName = SolutionInfoList[0].GetReportFilePathNoExt(solutionID, modelID, caseID,
                                                            SettingReportName,
                                                            false);
                    frameFileName += "_frame.html";
                    htmlFrameWriter.OpenReportFile(frameFileName);
                    WriteFrameHtml(htmlFrameWriter, menuFULLFileName, finalReportFileNameExtDST);
                    htmlFrameWriter.CloseReportFile();
                }
            }


        }

        /// <summary>
        /// This method will write the table of contents section at the end of the report,
        /// and then combine all files into one final report, and delete all unnecessary
        /// intermediate files, given a filepath and a name of the report.
        /// </summary>
        /// <param name="reportWriter">An <see cref="IReportWriter"/> to write html report.</param>
        /// <param name="filePath">The path of the final report.</param>
        /// <param name="reportName">The name of the final report.</param>
        public virtual void EndReportGivenFileInfo(IReportWriter reportWriter, string filePath, string reportName)
        {
            //The reportWriter will become an IHtmlWriter for HtmlReport
            IHtmlWriter htmlWriter = (IHtmlWriter)reportWriter;
            var reportFileExtention = FileExtension;
            htmlWriter.CloseReportFile();

            string fileNameHeader = User == Apps.Athena && UseRelativePath ? "" : filePath + @"\";
            // This check behaves the same as the one in InitReportGivenFileInfo. The body runs for
            // any reportName.
            if (reportName != "" || reportName != null)
            {
                if (filePath != "" || filePath != null)
                {
                    //Create the third section - TOC
                    var fileName = fileNameHeader + reportName + "_TOC." + reportFileExtention;
                    htmlWriter.OpenReportFile(fileName);
                    WriteTableOfContents(htmlWriter);
                    htmlWriter.CloseReportFile();
                    // Index 1 places the TOC file after the Begin file in the merge order, which
                    // is the same as in EndReport.
                    sectionFileList.Insert(1, fileName);

                    //Create the fourth section - End
                    var endFichFileName = fileNameHeader + reportName + "_End." + reportFileExtention;
                    htmlWriter.OpenReportFile(endFichFileName);
                    WriteReportFooter(htmlWriter);
                    htmlWriter.CloseReportFile();
                    sectionFileList.Add(endFichFileName);

                    //Concatenate all files into one report file.
                    var finalReportFileName = fileNameHeader + reportName + "." + reportFileExtention;
                    for (int i = 0; i < sectionFileList.Count; i++)
                    {
                        bool cleanUpTarget = i == 0 ? true : false;
                        MergeTextFile((string)sectionFileList[i], finalReportFileName, cleanUpTarget);
                    }

                    //Create the menu file and the frame file that serve as a "Frame Page" like User Interface
                    //that has the Menu page and the final report page side by side.
                    if (hasFrame)
                    {
                        // These names carry no path because the frame and menu pages link to their
                        // siblings in the same folder.
                        var menuFULLFileName = reportName + "_menu.htm";    //Local name, doesn't include a path
                        var finalReportFileNameExtDST = reportName + ".htm";           //Local name for the linked page, doesn't include a path.

                        using (HtmlWriter htmlMenuWriter = new HtmlWriter())
                        {
                            var menuFileName = fileNameHeader + reportName + "_menu." + reportFileExtention;
                            htmlMenuWriter.OpenReportFile(menuFileName);
                            WriteMenuHtml(htmlMenuWriter, finalReportFileNameExtDST);
                            htmlMenuWriter.CloseReportFile();
                        }

                        using (HtmlWriter htmlFrameWriter = new HtmlWriter())
                        {
                            //We have to define a Frame file that contains two View Files, one that is the menu and the other one the report
                            // that we want to present to the web user.
                            var frameFileName = fileNameHeader + reportName + "_frame.html";
                            htmlFrameWriter.OpenReportFile(frameFileName);
                            WriteFrameHtml(htmlFrameWriter, menuFULLFileName, finalReportFileNameExtDST);
                            htmlFrameWriter.CloseReportFile();
                        }
                    }
                }
            }
        }



        #endregion IPimsTableReport methods


        #region Intermediate process methods

        /// <summary>
        /// Merges the text file. It is used internally to combine multiple html files
        /// into one report-page. Also deletes the source file after merging is done.
        /// </summary>
        /// <param name="fileSource">The file source.</param>
        /// <param name="fileTarget">The file target.</param>
        /// <param name="cleanUpTarget">if set to <c>true</c>, the target will be deleted prior merging.</param>
        private void MergeTextFile(string fileSource, string fileTarget, bool cleanUpTarget)
        {
            StreamWriter swDST = null;
            // If cleanUpTarget is false the writer appends to the target. If it is true the writer
            // truncates the target first.
            if (!cleanUpTarget)
                swDST = new StreamWriter(fileTarget, true, System.Text.Encoding.UTF8);
            else
                swDST = new StreamWriter(fileTarget, false, System.Text.Encoding.UTF8);

            using (StreamReader sr = new StreamReader(fileSource))
            {
                while (!sr.EndOfStream)
                {
                    // WriteLine adds a line break after every line, including the last one in each
                    // source file.
                    swDST.WriteLine(sr.ReadLine());
                }
                sr.Close();
            }

            //Delete the source file
            FileInfo fileInfo = new FileInfo(fileSource);
            // The source file is deleted before the target writer is closed. An exception during
            // the copy leaves the writer open and the source file in place.
            fileInfo.Delete();
            swDST.Close();
        }

        #endregion Intermediate process methods


        #region WriteSectionTables method

        /// <summary>
        /// Writes a report section with a collection of <see cref="TableData"/> objects
        /// that are retrieved from a <see cref="IPimsTableReportDataSrc"/> instance.
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <param name="dataSource">An <see cref="IPimsTableReportDataSrc"/> to act as the 
        /// data source for this section.</param>
        /// <param name="reportWriter">An <see cref="IHtmlWriter"/> to write section 
        /// tables data.</param>
        public override void WriteSectionTables(string sectionName, IPimsTableReportDataSrc dataSource, IReportWriter reportWriter)
        {
            IHtmlWriter htmlWriter = (IHtmlWriter)reportWriter;

            StringBuilder sb = new StringBuilder(350);
            try
            {
                TableDataList tableList = dataSource.GetTableDataList(this, sectionName);
                if (tableList != null)
                {
                    // The number of columns is counted from the first row only, by adding up the
                    // cell spans. The flag notes below use this count as their colspan.
                    tableList = FormatTableList(tableList);

                    int totalCols = 0;
                    foreach (TableData table in tableList)
                    {
                        //check if it's to create new page
                        if (table.StartNewPage)
                            WritePageStart(htmlWriter);

                        // put hyper link before table title
                        if (table.SuperAnchor != null)
                            WriteSuperAnchor(table.SuperAnchor, htmlWriter);
                        if (table.Anchor != null)
                            WriteAnchor(table.Anchor, htmlWriter);
                        if (table.SubAnchor != null)
                            WriteAnchor(table.SubAnchor, htmlWriter);

                        // write the title
                        sb.Remove(0, sb.Length);
                        sb.Append("<p class=mt>");
                        if (table.AppendedTitle == null)
                            sb.Append(table.Title);
                        else
                        {
                            sb.Append(table.Title);
                            sb.Append(" - ");
                            sb.Append(table.AppendedTitle);
                        }
                        sb.Append("</p>");
                        htmlWriter.WriteString(sb.ToString());

                        // write the sub title if any
                        int subTitleCount = table.GetSubTitleCount();
                        if (subTitleCount > 0)
                        {
                            htmlWriter.WriteString("<p class=ml>");
                            for (int i = 0; i < subTitleCount; i++)
                                htmlWriter.WriteString("<br>" + table.GetSubTitle(i));
                            htmlWriter.WriteString("</p>");
                        }

                        htmlWriter.WriteString("<table class=data align=center border=1 bordercolor=white cellpadding=1 cellspacing=1 width=\"100%\">");

                        int row = 0;
                        // The column count is reset for each table so the note rows of one table
                        // do not inherit another table's width.
                        totalCols = 0;
                        foreach (TableRow r in table)
                        {
                            //write row
                            sb.Remove(0, sb.Length);
                            sb.Append("<tr>");

                            foreach (TableCell c in r)
                            {
                                if (row == 0)
                                    totalCols = totalCols + c.Span;
                                switch (c.Align)
                                {
                                    case CellAlignment.AlignCenter:
                                        if (c.AsHead)
                                            sb.Append("<td class=ch");
                                        else if (c.Bold)
                                            sb.Append("<td class=cg");
                                        else
                                            sb.Append("<td class=ct");
                                        break;
                                    case CellAlignment.AlignRight:
                                        if (c.AsHead)
                                            sb.Append("<td class=rh");
                                        else if (c.Bold)
                                            sb.Append("<td class=rg");
                                        else
                                            sb.Append("<td");
                                        break;
                                    default:
                                        if (c.AsHead)
                                            sb.Append("<td class=lh");
                                        else if (c.Bold)
                                            sb.Append("<td class=lg");
                                        else
                                            sb.Append("<td class=lt");
                                        break;
                                }

                                if (c.RowSpan > 1 && c.Span > 1)
                                    sb.Append(" rowspan=" + c.RowSpan + " colspan=" + c.Span + ">");
                                else if (c.RowSpan > 1)
                                    sb.Append(" rowspan=" + c.RowSpan + ">");
                                else if (c.Span > 1)
                                    if (c.SpanWidth != null)
                                    {
                                        if (c.IsVerticalCell) sb.Append(" colspan=" + c.Span + "\">");
                                        else if (c.IsFixedCellLen) { int FixLen = (int)c.FixedCellLen; sb.Append(" colspan=" + c.Span + "\"> <div style=\"width:50\"" + FixLen + " >"); }
                                        else sb.Append(" colspan=" + c.Span + " style=\"width:" + c.SpanWidth + "\">");

                                    }
                                    else
                                        sb.Append(" colspan=" + c.Span + ">");
                                else if (c.Span == 1 && c.SpanWidth != null)
                                {
                                    if (c.IsVerticalCell) sb.Append(" colspan=" + c.Span + "\">");
                                    else if (c.IsFixedCellLen) { int FixLen = (int)c.FixedCellLen; sb.Append(" colspan=" + c.Span + "\"> <div style=\"width:50\"" + FixLen + " >"); }
                                    else sb.Append(" colspan=" + c.Span + " style=\"width:" + c.SpanWidth + "\">");
                                }
                                else
                                    sb.Append(">");

                                string fText = c.FlagText;
                                // With AlignLFlagOnLeft set, the "<" and ">" flags are written
                                // before the cell text. Every other flag is still written after
                                // the text, further down.
                                if (fText != "" && AlignLFlagOnLeft)
                                {
                                    if (fText == "<" || fText == ">")
                                    {
                                        // Recording the flag makes its note appear under the
                                        // table.
                                        table.AddActiveFlag(fText);
                                        sb.Append("<font color=red>");
                                        if (fText == "<")
                                            sb.Append("&lt;");
                                        else if (fText == ">")
                                            sb.Append("&gt;");
                                        sb.Append("</font>");
                                    }
                                }
                                if (c.Text == null || c.Text == "")
                                    sb.Append("&nbsp;");
                                else
                                {
                                    //the text in the cell is not empty
                                    string text = "";

                                    //append begin spaces if any
                                    for (int i = 0; i < c.BeginSpace; i++)
                                        text = text + "&nbsp;";

                                    // setting for vertical text
                                    if (c.IsVerticalCell) text = text + "<span class=\"vtext\">";

                                    //append cell's text
                                    text = text + ParseEscapeChars(c.Text);

                                    //append possible other text
                                    if (c.HtmlText != null && c.HtmlText != "")
                                        text = text + c.HtmlText;
                                    if (c.SecondRowText != null)
                                        text = text + "&nbsp;<br>" + ParseEscapeChars(c.SecondRowText);


                                    // Leading spaces would collapse in HTML. Each one is replaced
                                    // with a non-breaking space so the indent survives; for
                                    // example "  x" becomes "&nbsp;&nbsp;x".
                                    int n = text.Length;
                                    text = text.TrimStart(' ');
                                    n -= text.Length;
                                    for (int i = 0; i < n; i++)
                                        sb.Append("&nbsp;");
                                    sb.Append(text);
                                }
                                if (fText != "")
                                {
                                    // This skips the "<" and ">" flags that were already written
                                    // on the left, so a flag is never written twice in the same
                                    // cell.
                                    if (!((fText == "<" || fText == ">") && AlignLFlagOnLeft))
                                    {
                                        table.AddActiveFlag(fText);
                                        sb.Append("<font color=red>");
                                        if (fText == "<")
                                            sb.Append("&lt;");
                                        else if (fText == ">")
                                            sb.Append("&gt;");
                                        else
                                            sb.Append(fText);
                                        sb.Append("</font>");
                                    }
                                }

                                // setup for ending vertical span if present
                                if (c.IsVerticalCell)
                                    sb.Append("</span>");

                                // fixed column width if present
                                // seems the cell should be ended with this last div command
                                if (c.IsFixedCellLen)
                                    sb.Append("</div>");

                                sb.Append("</td>");
                            }
                            sb.Append("</tr>");
                            htmlWriter.WriteString(sb.ToString());
                            row++;
                        }

                        sb.Remove(0, sb.Length);

                        //display notes for active flags
                        ArrayList list = table.GetActiveFlags();
                        if (list.Count > 0)
                        {
                            foreach (string flag in list)
                            {
                                // The flag note is looked up as a resource key. If the key is
                                // missing, the raw note string is shown instead.
                                string sRes = table.GetFlagNote(flag);
                                string note = resManager.GetString(sRes);
                                if (note == null) note = sRes;
                                sb.Append("<tr><td class=lt colspan=" + totalCols);
                                sb.Append("><font color=red>" + flag);
                                sb.Append("</font>" + note);
                                sb.Append("</td></tr>");
                            }
                            htmlWriter.WriteString(sb.ToString());
                        }
                        htmlWriter.WriteString("</table>");

                        //check if it's to start new page and request to create a new empty page if so
                        if (table.StartNewPage)
                            WritePageEnd(htmlWriter);
                    }
                }
            }
            catch (Exception e)
            {
                // The original exception is wrapped with the section, report file and model names.
                // The message and stack trace are kept, but the inner exception is not attached.
                throw new Exception(string.Format(Strings.FmtSectionException, sectionName,
                    SolutionInfoList[0].GetReportFileNameNoExt(solutionID, modelID, caseID, SettingReportName) + "." + FileExtension,
                    SolutionInfoList[0].GetModelName(solutionID, modelID),
                    e.Message, e.StackTrace));
            }
        }

        #endregion WriteSectionTables method


        #region Tables creator

        /// <summary>
        /// Creates the table data upon table column specifications.
        /// </summary>
        /// <param name="columnSpecList">The column specification list.</param>
        /// <returns>Returns the newly created TableData.</returns>
        public override TableData CreateTableData(FixPositionColumnSpec[] columnSpecList)
        {
            return new TableData();
        }

        #endregion Tables creator


        #region Writing html, page and TOC methods

        /// <summary>
        /// Writes the page start marker and page number of PIMS reporting process.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        protected virtual void WritePageStart(IHtmlWriter htmlWriter)
        {
            // Page 1 is not wrapped in a page-break div, so no break comes before the first page.
            // WritePageEnd skips the closing div under the same page > 1 check.
            if (page > 1)
                htmlWriter.WriteString("<div style=page-break-before:always>");

            StringBuilder sb = new StringBuilder(40);
            sb.Append("<a name=page_" + page);
            sb.Append("  ></a>");
            htmlWriter.WriteString(sb.ToString());
            htmlWriter.WriteString("<hr>");
        }

        /// <summary>
        /// Writes the page end marker.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        protected virtual void WritePageEnd(IHtmlWriter htmlWriter)
        {
            if (page > 1)
                htmlWriter.WriteString("</div>");
            // The page counter only goes up here. Every page anchor that WritePageStart writes
            // uses the value from before this increment.
            page++;
        }



        /// <summary>
        /// Writes an anchor.
        /// </summary>
        /// <param name="tocItem">The toc item.</param>
        /// <param name="htmlWriter">The html writer.</param>
        public void WriteAnchor(ITocItem tocItem, IHtmlWriter htmlWriter)
        {
            // Sub-TOC items go only into the full list. The printed table of contents leaves them
            // out, but the menu page lists them.
            if (!tocItem.AsSubToc)
                tocItemList.Add(tocItem);
            allTocItemList.Add(tocItem);
            StringBuilder sb = new StringBuilder(60);
            if (tocItem.TextName != null)
            {
                sb.Append("<a name=" + tocItem.AnchorName + " dname=\"");
                sb.Append(tocItem.TextName + "\"");
            }
            else
                sb.Append("<a name=" + tocItem.AnchorName);
            if (tocItem.Indent > 0)
            {
                sb.Append(" indent=");
                sb.Append(tocItem.Indent);
            }
            sb.Append("></a>");
            htmlWriter.WriteString(sb.ToString());
        }


        /// <summary>
        /// Writes the super anchor.
        /// </summary>
        /// <param name="tocItem">The toc item.</param>
        /// <param name="htmlWriter">The html writer.</param>
        public void WriteSuperAnchor(ITocItem tocItem, IHtmlWriter htmlWriter)
        {
            // A super anchor is written to the page but is not added to any TOC list.
            StringBuilder sb = new StringBuilder(128);
            if (tocItem.TextName != null)
            {
                sb.Append("<a name=" + tocItem.AnchorName + " dname=\"");
                sb.Append(tocItem.TextName + "\"");
            }
            else
                sb.Append("<a name=" + tocItem.AnchorName);
            if (tocItem.Indent > 0)
            {
                sb.Append(" indent=");
                sb.Append(tocItem.Indent);
            }
            sb.Append("></a>");
            htmlWriter.WriteString(sb.ToString());
        }

        /// <summary>
        /// Writes table of contents.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        public virtual void WriteTableOfContents(IHtmlWriter htmlWriter)
        {
            string sPage;

            // get title for TOC
            string title = resManager.GetString("IDS_TOC");

            int count = 0;
            // The TOC page numbers start again from tocPageStart, which overwrites the page count
            // built up while the data sections were written.
            page = tocPageStart;

            int dummy;
            foreach (TocItem ti in tocItemList)
            {
                // A remainder of zero means this item starts a new TOC page. With 24 rows per page
                // that happens at items 0, 24, 48 and so on.
                Math.DivRem(count, (LinesPerPrinterPage - PageHeaderLines - 3), out dummy);
                if (dummy == 0)
                {
                    WritePageStart(htmlWriter);
                    htmlWriter.WriteString("<br><br>");

                    // write title for TOC
                    if (count == 0)
                    {
                        htmlWriter.WriteString("<a name=doc_toc dname=\"" + title + "\"></a>");
                        htmlWriter.WriteString("<p class=mc>" + title + "</p>");
                    }
                    else
                        htmlWriter.WriteString("<p class=mc>&nbsp;</p>");

                    htmlWriter.WriteString("<table align=center border=0 cellpadding=1 cellspacing=1 width=\"50%\">");
                }

                // write one TOC item
                StringBuilder sb = new StringBuilder(40);
                sb.Append("<tr><td class=");
                if (ti.Indent > 0)
                {
                    sb.Append("lt>");
                    for (int i = 0; i < ti.Indent; i++)
                        sb.Append("&nbsp;");
                }
                else
                    sb.Append("bl>");
                htmlWriter.WriteString(sb.ToString());
                htmlWriter.WriteString("<a href=\"" + ti.TargetFile + "#" + ti.AnchorName + "\">" +
                    (ti.TextName != null ? ti.TextName : ti.AnchorName) + "</a></td>");
                htmlWriter.WriteString("<td width=\"100%\"><hr></td>");
                sPage = ti.PageNumber.ToString();
                htmlWriter.WriteString("<td class=br><a href=\"" + ti.TargetFile + "#page_" + sPage + "\">" + sPage + "</a></td>");
                htmlWriter.WriteString("</tr>");

                count++;
                Math.DivRem(count, (LinesPerPrinterPage - PageHeaderLines - 3), out dummy);
                // The table is closed and the page ended after the last item or when a page is
                // full. If the list is empty, nothing is written at all, not even the TOC title.
                if (count == tocItemList.Count || dummy == 0)
                {
                    htmlWriter.WriteString("</table>");
                    WritePageEnd(htmlWriter);
                }
            }
        }


        /// <summary>
        /// Writes the frame HTML.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        /// <param name="menuFileName">Name of the menu file.</param>
        /// <param name="reportFileName">Name of the report file.</param>
        public void WriteFrameHtml(IHtmlWriter htmlWriter, string menuFileName, string reportFileName)
        {
            htmlWriter.WriteString("<html>");
            htmlWriter.WriteString("<head><title>" + GetTitleText() + "</title></head>");
            // The frameset splits the width in a 1 to 4 ratio, so the menu gets one fifth and the
            // report four fifths.
            htmlWriter.WriteString("<frameset cols=\"*, 4*\">");
            htmlWriter.WriteString("<frame src=\"" + menuFileName + "\" name=\"MENUPANE\">");
            // The frame names must match the REPORTPANE target that the menu links use.
            htmlWriter.WriteString("<frame src=\"" + reportFileName + "\" name=\"REPORTPANE\">");
            htmlWriter.WriteString("</frameset>");
            htmlWriter.WriteString("</html>");
        }


        /// <summary>
        /// Writes the menu HTML.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        /// <param name="targetFileName">Name of the target file.</param>
        public void WriteMenuHtml(IHtmlWriter htmlWriter, string targetFileName)
        {
            //Write header
            WriteReportHeader(htmlWriter);

            var solutionInfo = SolutionInfoList[0];
            StringBuilder sb = new StringBuilder(300);
            htmlWriter.WriteString("<table cols=2 width=\"100%\" border=0 cellspacing=1 cellpadding=0>");
            sb.Append("<tr><td colspan=2 class=bl valign=top><font color=\"green\"><b>");
            sb.Append("Example Software, Inc.</b></font></td></tr>");
            htmlWriter.WriteString(sb.ToString());

            sb.Remove(0, sb.Length);
            sb.Append("<tr><td class=bl valign=top>Model:</td><td class=l0 valign=top>");
            sb.Append(solutionInfo.GetModelName(solutionID, modelID) + "&nbsp;&nbsp;</td></tr>");
            htmlWriter.WriteString(sb.ToString());
            sb.Remove(0, sb.Length);
            sb.Append("<tr><td class=bl valign=top>");

            if (caseID <= 0)
            {
                sb.Append("</td><td class=l0 valign=top>");
                sb.Append(solutionInfo.GetModelDescription(solutionID, modelID));
            } else
            {
                sb.Append("Case:</td><td class=l0 valign=top>");
                sb.Append(solutionInfo.GetCaseDescription(solutionID, caseID));
            }
            sb.Append("</td></tr>");
            htmlWriter.WriteString(sb.ToString());

            sb.Remove(0, sb.Length);
            htmlWriter.WriteString("<tr><td colspan=2 class=bl valign=top><hr size=\"1\"></td></tr>");
            sb.Append("<tr><td colspan=2 class=bl>&nbsp;&nbsp;&nbsp;<a href=\"");
            sb.Append(targetFileName);
            sb.Append("#page_1\" target=\"");
            sb.Append("REPORTPANE");
            sb.Append("\">[Top of Report]</a></td></tr>");
            htmlWriter.WriteString(sb.ToString());

            sb.Remove(0, sb.Length);
            htmlWriter.WriteString("<tr><td colspan=2 class=bl><hr size=\"1\"></td></tr>");
            sb.Append("<tr><td colspan=2 class=bl>&nbsp;&nbsp;&nbsp;<a href=\"");
            sb.Append(targetFileName);
            sb.Append("#doc_toc\" target=\"");
            sb.Append("REPORTPANE");
            sb.Append("\">Table of Contents</a></td></tr>");
            htmlWriter.WriteString(sb.ToString());

            //Write the spacer.
            sb.Remove(0, sb.Length);
            htmlWriter.WriteString("<tr><td colspan=2 class=bl>&nbsp;</td></tr>");

            // The menu walks allTocItemList, so it also lists the sub-TOC items that the printed
            // table of contents leaves out.
            foreach (TocItem ti in allTocItemList) 
            {
                sb.Append("<tr><td colspan=2 class=bl>");
                for (int i = 0; i < ti.Indent; i++)
                    sb.Append("&nbsp;");
                sb.Append("<a href=\"");
                sb.Append(targetFileName);
                sb.Append("#");
                sb.Append(ti.AnchorName);
                sb.Append("\" target=\"REPORTPANE\">");
                sb.Append(ti.TextName != null ? ti.TextName : ti.AnchorName);
                sb.Append("</a></td></tr>");
                htmlWriter.WriteString(sb.ToString());
                sb.Remove(0, sb.Length);
            }


            htmlWriter.WriteString("</table>");
            WriteReportFooter(htmlWriter);

        }



        /// <summary>
        /// Writes a banner page, real that it is, a report cover.
        /// </summary>
        /// <param name="htmlWriter">The html writer.</param>
        public virtual void WriteBannerPage(IHtmlWriter htmlWriter)
        {
            string sTemp;
            // The number format is copied so that setting two decimal places here does not change
            // the shared numberFormat.
            NumberFormatInfo nfi = (NumberFormatInfo)numberFormat.Clone();
            nfi.NumberDecimalDigits = 2;

            htmlWriter.WriteString("<div>");
            // The page_1 anchor is the target of the "Top of Report" and "Back to Top" links.
            htmlWriter.WriteString("<a name=page_1  ></a>");
            htmlWriter.WriteString("<a name=Banner></a>");
            htmlWriter.WriteString("<hr><table width=\"100%\" border=0>");
            htmlWriter.WriteString("<tr><td class=bl>" + SolutionInfoList[0].GetSolutionDateTime(solutionID).ToString() + "</td>");
            htmlWriter.WriteString("<td class=br><custom>&nbsp;</custom></td></tr>");
            htmlWriter.WriteString("</table>");
            htmlWriter.WriteString("<p><table align=center border=1 cellpadding=7 cellspacing=0>");
            htmlWriter.WriteString("<tr><td>");
            htmlWriter.WriteString("<h1><p align=center>" + PimsTitle + "<h1>");
            htmlWriter.WriteString("<h3><p align=center>" + resManager.GetString("IDS_MODEL_SYSTEM") + "<br><br></h3>");
            htmlWriter.WriteString("<p class=bc>");

            htmlWriter.WriteString(resManager.GetString("IDS_VERSION") + " " + SolutionInfoList[0].GetSystemVersion(solutionID));
            htmlWriter.WriteString(Copyright + "</br>");
            htmlWriter.WriteString(Strings.AllRightsReservedAndInternalUse + "<br>");
            htmlWriter.WriteString("</td></tr>");
            htmlWriter.WriteString("</table>");

            htmlWriter.WriteString("<p align=center><br>");

            htmlWriter.WriteString("<h3><p align=center>" + GetTitleText() + "</h3>");
            htmlWriter.WriteString("<strong><p align=center>" + resManager.GetString("Model:") + " " + SolutionInfoList[0].GetModelName(solutionID, modelID) + "<br>");
            if (caseID <= 0)
                sTemp = SolutionInfoList[0].GetModelDescription(solutionID, modelID);
            else
                sTemp = resManager.GetString("IDS_CASE_COLON") + " " + SolutionInfoList[0].GetCaseDescription(solutionID, caseID);
            htmlWriter.WriteString(sTemp + "</strong>");
            htmlWriter.WriteString("</div>");

            htmlWriter.WriteString("<p class=c0>");
            htmlWriter.WriteString(resManager.GetString("Obj Fn:") + "&nbsp;&nbsp;&nbsp;" + SolutionInfoList[0].GetSolutionObjFunction(solutionID, caseID, modelID).ToString("F", nfi) + "<br>");
            htmlWriter.WriteString(resManager.GetString("IDS_SOLUTION_STATUS") + "&nbsp;&nbsp;&nbsp;" + SolutionInfoList[0].GetSolutionStatusDesc(solutionID, caseID) + "</p>");
        }

        /// <summary>
        /// Creates the html navigator string.
        /// </summary>
        /// <returns>A navigator string in html format.</returns>
        protected string GetPageNavigatorString()
        {
            StringBuilder sb = new StringBuilder(160);
            StringBuilder sbPrevPage = new StringBuilder(200);

            sb.Append("<custom>" + resManager.GetString("IDS_NPAGE") + " ");
            sb.Append(page);
            // The next-page link is built without checking how many pages there are, so on the
            // last page it can point at an anchor that does not exist.
            sbPrevPage.Append("<br><a href=\"#page_" + (page + 1));
            sbPrevPage.Append("\">" + resManager.GetString("Next Page") + "</a><br><a href=\"#");
            // On page 1 the previous-page link points back at page 1, because there is no page 0.
            if (page == 1)
                sbPrevPage.Append("page_" + page);
            else
                sbPrevPage.Append("page_" + (page - 1));
            sbPrevPage.Append("\">" + resManager.GetString("Previous Page") + "</a>");
            sbPrevPage.Append("<br><a href=\"#page_1\">" + resManager.GetString("Back to Top") + "</a>");

            sb.Append("</custom>");
            sb.Append(sbPrevPage.ToString());
            return sb.ToString();
        }

        #endregion Writing html, page and TOC methods


        #region IHtmlReport methods

        /// <summary>
        /// Calls back at the end of writing report with the visitor there.
        /// </summary>
        /// <param name="visitor"><see cref="ITocVisitor"/> that visit this instance.</param>
        public void Accept(ITocVisitor visitor)
        {
            visitor.Visit((ITocVisitableComposite)this);
        }

        /// <summary>
        /// Gets a TOC item by its index, throws if index is out of bound.
        /// </summary>
        /// <param name="index">Index of the TOC item.</param>
        /// <returns>TOC item.</returns>
        public ITocItem GetTocItem(int index)
        {
            // The index is checked against the full list, which includes sub-TOC items, and not
            // against tocItemList.
            if (index < 0 || index >= allTocItemList.Count)
                throw new ArgumentException(Strings.IndexIsOutOfBounds);

            return (ITocItem)allTocItemList[index];
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Replace escape characters.
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <returns>The parsed text.</returns>
        private string ParseEscapeChars(string text)
        {
            string parsed = text;
            // Only "<" and ">" are escaped, so an "&" in cell text is passed through unchanged.
            parsed = parsed.Replace("<", "&lt;");
            parsed = parsed.Replace(">", "&gt;");
            return parsed;
        }

        /// <summary>
        /// Gets the name of the section according to its index.
        /// </summary>
        /// <param name="reportIndex">Index of the section.</param>
        /// <returns>Section's name.</returns>
        public virtual string GetSectionName(int reportIndex)
        {
            return "";
        }

        #endregion
    }
}
