/*
 * Outcome of a column lookup: success, or the reason no single column was found.
 */
namespace Dax.Analyzer
{
    public enum FindColumnErrorType
    {
        NoError,
        NoRowContext,
        AmbiguousColumnRef,
        ColumnNotFound
    }
}
