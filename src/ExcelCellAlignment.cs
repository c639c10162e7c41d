using System;

namespace PimsReporting
{
    /// <summary>
    /// Enum that stands for the cell alignment.
    /// </summary>
    public enum ExcelCellAlignment
    {
        /// <summary>
        /// Values differ from CellAlignment, where 1 means center, so map by name and not by
        /// number.
        /// </summary>
        Left = 0,
        Right = 1,
        Center = 2
    }
}
