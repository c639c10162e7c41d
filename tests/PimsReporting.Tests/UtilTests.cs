using PimsReporting;
using Xunit;

namespace PimsReporting.Tests
{
    public class UtilTests
    {
        // ReportGenerator.CreateCCReports(string) reads "case:solution;case:solution" lists
        // through Util.ConvertTo2D: one row a pair, the case first, with or without a closing ';'.
        [Fact]
        public void ConvertTo2D_SplitsCaseSolutionPairs()
        {
            Assert.Equal(Util.ConvertTo2D("1:10;2:10;3:11;", ';', ':'), Util.ConvertTo2D("1:10;2:10;3:11", ';', ':'));
            int[][] pairs = Util.ConvertTo2D("1:10;2:10;3:11", ';', ':');

            Assert.Equal(3, pairs.Length);
            Assert.Equal(new[] { 1, 10 }, pairs[0]);
            Assert.Equal(new[] { 2, 10 }, pairs[1]);
            Assert.Equal(new[] { 3, 11 }, pairs[2]);
        }
    }
}
