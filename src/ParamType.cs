/*
 * Broad kind of a function parameter (value, table or reference), NotSpecified by default.
 */
namespace Dax.Analyzer
{
    public enum ParamType
    {
        NotSpecified,
        AnyVal,
        Table,
        Scalar,
        AnyRef,
        ColumnRef,
        TableRef,
        CalendarRef,
        MeasureRef
    }
}
