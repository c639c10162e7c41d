using System;
using System.Collections;

namespace PimsReporting
{
    /// <summary>
    /// A table keyed by a MultipleIntegerKey of a fixed number of integers.
    /// </summary>
    public class MultiIntHashtable
    {
        private readonly Hashtable table = new Hashtable();

        /// <param name="keyCount">How many integers each key holds.</param>
        public MultiIntHashtable(int keyCount)
        {
        }

        /// <summary>
        /// A key that is already in the table takes the new value: callers add the same key
        /// once per period (PimsSolutionInfo's penalty list).
        /// </summary>
        public void Add(MultipleIntegerKey key, object value)
        {
            table[key] = value;
        }

        public bool ContainsKey(MultipleIntegerKey key)
        {
            return table.ContainsKey(key);
        }

        public void Clear()
        {
            table.Clear();
        }

        /// <summary>
        /// Null when the key is not in the table.
        /// </summary>
        public object this[MultipleIntegerKey key]
        {
            get { return table[key]; }
        }
    }
}
