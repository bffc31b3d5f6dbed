namespace Dax.Analyzer.Ast
{
    /// <summary>
    /// Bit flags, so an argument can accept several kinds at once; each standard member needs its
    /// own bit, and bit 5 is DateFilter, declared further down.
    /// </summary>
    internal enum ArgType
    {
        // Standard
        ColumnRef = 0x1 << 0,
        TableRef = 0x1 << 1,
        ColumnOrTableRef = 0x1 << 2, // not all functions requiring TableRef support ColumnRef
        Scalar = 0x1 << 3,
        TableExpr = 0x1 << 4,
        Filter = 0x1 << 6,
        DateInterval = 0x1 << 7, // DATESBETWEEN
        TimeInterval = 0x1 << 8, // DATEADD
        ParallelPeriodInterval = 0x1 << 9,
        DataType = 0x1 << 10,
        PathItemType = 0x1 << 11,
        Constant = 0x1 << 12,
        DateExtension = 0x1 << 13,
        DateTruncation = 0x1 << 14,
        DateFilter = 0x1 << 5,
        ContextTransitionExpression = 0x1 << 15,
        NoTypeInfo = 0x1 << 16, // don't need type info for these. e.g. VALUES, DISTINCT
        AllowBlank = 0x1 << 17,
        SingleColumnDates = 0x1 << 18,
        /// <summary>
        /// Continues doubling from bit 18, so Logical is bit 19 and TextSearchMatchMode ends at bit
        /// 24; a new kind should double the last one.
        /// </summary>
        Logical = SingleColumnDates * 2,
        CalendarRef = Logical * 2,
        EndBehavior = CalendarRef * 2,
        NameOfComponent = EndBehavior * 2, // search for usages of this in Intellisense.cs
        NameOfEscaped = NameOfComponent * 2, // search for usages of this in Intellisense.cs
        TextSearchMatchMode = NameOfEscaped * 2,

        //Consolidated types
        ColumnRefNoInfo = ColumnRef | NoTypeInfo,
        ColumnOrTableRefNoInfo = ColumnOrTableRef | NoTypeInfo,
        TableRefNoInfo = TableRef | NoTypeInfo,
        ContainsColumnRef = ColumnRef | ColumnOrTableRef,
        ColumnRefOrTableExpr = ColumnRef | TableExpr,
        /// <summary>
        /// Groups every kind whose argument is written as a bare keyword rather than an expression.
        /// </summary>
        ContainsKeyword = NameOfComponent | NameOfEscaped | TextSearchMatchMode
            | ParallelPeriodInterval | EndBehavior | TimeInterval | DateInterval
            | DataType | PathItemType | DateTruncation
            | DateExtension,
        DatesOrCalendarRef = DateFilter | CalendarRef,
        ColumnOrCalendarRef = ColumnRef | CalendarRef,
        Modifier = NoTypeInfo | AllowBlank
    }
}
