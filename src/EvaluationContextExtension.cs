/*
 * Finds the columns and tables reachable from the tables iterated by the active row contexts,
 * using the model structure cache, and leaves out the iterated tables themselves; a HashSet
 * removes duplicates from the results.
 */
using Dax.Analyzer.Util;

namespace Dax.Analyzer;

public static class EvaluationContextExtension
{
    public static IEnumerable<Microsoft.AnalysisServices.Tabular.Column> GetRelatedColumns(this EvaluationContext evaluationContext)
    {
        return new HashSet<Microsoft.AnalysisServices.Tabular.Column>(evaluationContext.GetActiveRowContexts().SelectMany(rc => rc.Iterator.LineageTables).SelectMany(t => evaluationContext.Visitor.ModelStructureCache.GetExpandedColumns(t).Where(c => c.Table != t)));
    }

    public static IEnumerable<Microsoft.AnalysisServices.Tabular.Table> GetRelatedTables(this EvaluationContext evaluationContext)
    {
        // Uses filtering tables rather than expanded columns, and drops only the source table
        // itself.
        return new HashSet<Microsoft.AnalysisServices.Tabular.Table>(evaluationContext.GetActiveRowContexts().SelectMany(rc => rc.Iterator.LineageTables).SelectMany(t => evaluationContext.Visitor.ModelStructureCache.GetFilteringTables(t).Where(ft => ft != t)));
    }
}
