/*
 * Contract for turning model objects referenced from DAX into analysis results. Failures are
 * reported through out parameters rather than return values, so callers must check the error even
 * when a result comes back.
 */
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;
using System.Collections.Generic;

namespace Dax.Analyzer
{
    public interface IDependencyResolver
    {
        DaxResult ResolveTableReference(Table table, out ResolveError error);
        DaxColumn ResolveColumnReference(Column column, out ResolveError error);
        DaxResult ResolveDetailRows(Measure measure, out ResolveError error);
        /// <summary>
        /// Measure, format-string and KPI lookups take the caller's evaluation context, while
        /// table, column and detail-rows lookups do not.
        /// </summary>
        DaxResult ResolveMeasureReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error);
        DaxResult ResolveMeasureFormatStringReference(Measure measure, EvaluationContext evaluationContext, out ResolveError error);
        DaxResult ResolveKPIReference(KPI kpi, KpiProperty kpiProperty, EvaluationContext evaluationContext, out ResolveError error);
        /// <summary>
        /// Takes a set of row-context results and reports a problem only through errorMessage.
        /// </summary>
        void ResolveContextTransition(IEnumerable<DaxResult> rowContexts, out string errorMessage);
        void ClearCache();
        void Reset();

        ReferencingObject InitialObject { get; set; }
        /// <summary>
        /// BeforeAnalyze receives the object to be analyzed and AfterAnalyze takes no argument, so
        /// any per-object state must be kept by the implementation between the two calls.
        /// </summary>
        void AfterAnalyze();
        void BeforeAnalyze(ReferencableObject obj);
    }
}
