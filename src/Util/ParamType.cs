/*
 * Describes kinds of values as single bits that can be combined, so one value can stand for
 * several accepted kinds at once and be tested with a bitwise AND against any single kind or named
 * group.
 */
using System;

namespace Dax.Analyzer.Util
{
    [Flags]
    public enum ParamType
    {
        None = 0,
        /// <summary>
        /// Each single kind takes its own bit, from 0 to 30, so all fit in a 32-bit int without
        /// using the sign bit.
        /// </summary>
        Number = 1 << 0,
        Text = 1 << 1,
        Date = 1 << 2,
        Dates = 1 << 3,
        Table = 1 << 4,
        Filter = 1 << 5,
        NumericColumnRef = 1 << 6,
        ColumnRef = 1 << 7,
        TableRef = 1 << 8,
        MeasureRef = 1 << 9,
        Name = 1 << 10,
        Data = 1 << 11,
        Special = 1 << 12,
        Logical = 1 << 13,
        CrossFilter = 1 << 14,
        Type = 1 << 15,
        Interval = 1 << 16,
        Order = 1 << 17,
        Ties = 1 << 18,
        PathType = 1 << 19,
        Query = 1 << 20,
        DDL = 1 << 21,
        ConstantDate = 1 << 22,
        Frequency = 1 << 23,
        Basis = 1 << 24,
        Weekend = 1 << 25,
        OneColumnDates = 1 << 26,
        DynamicSeriesSelectionCriteria = 1 << 27,
        OrderBy = 1 << 28,
        Blanks = 1 << 29,
        PartitionBy = 1 << 30,
        /// <summary>
        /// Groups OR their members' bits together. For example, ColumnRef (128) | CrossFilter
        /// (16384) gives 16512.
        /// </summary>
        RelationshipColumn = ColumnRef | CrossFilter,
        Scalar = Number | Text | Date | Logical,
        ObjectRef = NumericColumnRef | ColumnRef | TableRef | MeasureRef,
        /// <summary>
        /// Logical appears in both Keyword and Scalar, so a Logical value matches either group.
        /// </summary>
        Keyword = Name | Logical | CrossFilter | Type | Interval | Order | Ties | PathType | DynamicSeriesSelectionCriteria,
        AnyNonRefExpression = Scalar | Dates | Table | Filter,
        /// <summary>
        /// This group contains no keyword-only bits such as Name or Order.
        /// </summary>
        AnyExpression = AnyNonRefExpression | ObjectRef
    }
}
