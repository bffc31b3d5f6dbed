/*
 * Contract for supplying cardinality figures for tables and columns, plus column sizes, all as
 * long values.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer
{
    public interface ICardinalityStats
    {
        long GetTableCardinality(Table table);
        long GetColumnCardinality(Column column);

        long GetColumnSize(Column column);
    }
}
