using System;

namespace PimsReporting
{
    /// <summary>
    /// A key of 2 to 5 integers. Two keys with the same values are equal, so a row stored under
    /// one key is found with another key built from the same values.
    /// </summary>
    public class MultipleIntegerKey
    {
        private readonly int[] values;

        public MultipleIntegerKey(int parts)
        {
            values = new int[parts];
        }

        public void SetValue(int index, int value)
        {
            values[index] = value;
        }

        public override bool Equals(object obj)
        {
            MultipleIntegerKey other = obj as MultipleIntegerKey;
            if (other == null || other.values.Length != values.Length)
                return false;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != other.values[i])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (int value in values)
                hash = hash * 31 + value;
            return hash;
        }
    }
}
