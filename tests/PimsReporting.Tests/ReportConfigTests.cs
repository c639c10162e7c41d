using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using PimsReporting;
using Xunit;

namespace PimsReporting.Tests
{
    public class ReportConfigTests
    {
        private static string SampleXml(bool isGlobal, bool isPeriodic)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            new ReportConfig(isGlobal, isPeriodic).CreateSampleXml(writer, true);
            writer.Flush();
            return text.ToString();
        }

        private static string[] SectionsOf(Type reportType)
        {
            int count = (int)reportType.GetProperty("SectionCount").GetValue(null);
            MethodInfo name = reportType.GetMethod("GetReportSectionName");
            return Enumerable.Range(0, count).Select(i => (string)name.Invoke(null, new object[] { i })).ToArray();
        }

        // The sample of a local periodic model names each report of its groups by its type, with
        // the sections that type gives, in order; global reports stay out.
        [Fact]
        public void SampleOfALocalPeriodicModelNamesEachReportWithItsSections()
        {
            XElement root = XElement.Parse(SampleXml(false, true));
            Assembly library = typeof(ReportConfig).Assembly;

            var reports = root.Elements().SelectMany(group => group.Elements()).ToList();
            foreach (XElement report in reports)
            {
                Type reportType = library.GetType(report.Name.LocalName, true);
                Assert.Equal(SectionsOf(reportType), report.Elements().Select(e => e.Name.LocalName).ToArray());
            }
            string[] names = reports.Select(r => r.Name.LocalName).ToArray();
            Assert.Contains(typeof(DownReport).FullName, names);
            Assert.Contains(typeof(AcrossTextReport).FullName, names);
            Assert.Contains(typeof(BlendMapExcelSheet).FullName, names);
            Assert.Contains(typeof(FlowsheetDataFile).FullName, names);
            Assert.DoesNotContain(typeof(GlobalFullSolutionReport).FullName, names);
            Assert.Equal(23, SectionsOf(typeof(DownReport)).Length);
            Assert.Equal(SectionsOf(typeof(AcrossTextReport)), SectionsOf(typeof(AcrossReport)));
        }

        // Loading the sample gives back the reports that are on, with their sections in order:
        // the HTML reports and the default sheets, not the text reports, which are off, nor the
        // reports with no section, which are written as empty elements.
        [Fact]
        public void LoadingTheSampleGivesTheReportsThatAreOnWithTheirSections()
        {
            ReportConfig config = new ReportConfig(false, true);
            config.LoadReportConfig(XmlReader.Create(new StringReader(SampleXml(false, true))));

            var loaded = config.GetPimsReports();
            Assert.Equal(new[] { typeof(DownReport), typeof(AcrossReport), typeof(SummarySolutionReport), typeof(SummarySolutionExcelSheet) }
                .Select(t => t.FullName), loaded.Select(r => r.ReportTypeName));
            foreach (ReportInfo report in loaded)
            {
                Type reportType = typeof(ReportConfig).Assembly.GetType(report.ReportTypeName);
                Assert.Equal(SectionsOf(reportType), report.GetReportSections().Cast<ReportSectionInfo>().Select(s => s.Name));
            }
        }
    }
}
