using PimsReporting;
using Xunit;

namespace PimsReporting.Tests
{
    public class KeyedTableTests
    {
        static MultipleIntegerKey Key(params int[] values)
        {
            MultipleIntegerKey key = new MultipleIntegerKey(values.Length);
            for (int i = 0; i < values.Length; i++)
                key.SetValue(i, values[i]);
            return key;
        }

        // The data sources store rows under one key and look them up with keys built anew.
        [Fact]
        public void FreshKeyWithSameValuesFindsTheStoredRow()
        {
            MultiIntHashtable table = new MultiIntHashtable(3);
            table.Add(Key(1, 2, 3), "row");

            Assert.True(table.ContainsKey(Key(1, 2, 3)));
            Assert.Equal("row", table[Key(1, 2, 3)]);
            Assert.False(table.ContainsKey(Key(1, 2, 4)));
            Assert.False(table.ContainsKey(Key(3, 2, 1)));
            Assert.Null(table[Key(2, 2, 3)]);
        }

        // PimsSolutionInfo adds the same solution/case/model key once for each penalised period.
        [Fact]
        public void AddingAKeyAgainKeepsOneEntry()
        {
            MultiIntHashtable table = new MultiIntHashtable(2);
            table.Add(Key(1, 7), "first");
            table.Add(Key(1, 7), "second");

            Assert.Equal("second", table[Key(1, 7)]);
            table.Clear();
            Assert.False(table.ContainsKey(Key(1, 7)));
        }
    }
}
