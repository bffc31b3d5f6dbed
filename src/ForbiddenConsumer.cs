/*
 * Internal enum naming object kinds as forbidden consumers, with None as its default value.
 */
namespace Dax.Analyzer
{
    internal enum ForbiddenConsumer
    {
        None,
        StandardCalcColumn,
        CalculatedTable,
        RlsFilter
    }
}
