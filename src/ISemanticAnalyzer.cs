/*
 * Contract for analyzing DAX on referencing objects and keeping one SemanticAnalysis per object.
 * It also keeps references consistent when columns, tables, calendars or functions change, and it
 * can queue reanalysis to run later.
 */
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;

namespace Dax.Analyzer
{
    public interface ISemanticAnalyzer
    {
        void ClearAnalysis(ReferencingObject obj);

        /// <summary>
        /// Takes object rather than ReferencingObject, so callers may pass any model object.
        /// </summary>
        DaxReferences GetReferences(object obj);
        DaxDependencies GetDependencies(ReferencingObject obj);
        SemanticAnalysis GetSemanticAnalysis(ReferencingObject obj);
        IReadOnlyDictionary<ReferencingObject, SemanticAnalysis> SemanticAnalyses { get; }
        /// <summary>
        /// alwaysAddQuotes defaults to false and alwaysFullyQualify to true; fixupApplier receives
        /// a referencing object with a string and may be left null.
        /// </summary>
        void UpdateColumn(Column column, string newName, DataType newDataType, bool applyFixup, bool alwaysAddQuotes = false, bool alwaysFullyQualify = true, Action<ReferencingObject, string> fixupApplier = null);
        void UpdateTable(Table table);
        void RenameTable(Table table, string newName);
        void UpdateCalendar(Calendar calendar);
        /// <summary>
        /// Callers must give reanalyze and triggerEvents, while evaluationContext may be omitted
        /// and then defaults to null.
        /// </summary>
        SemanticAnalysis Analyze(ReferencingObject obj, bool reanalyze, bool triggerEvents, EvaluationContext evaluationContext = null);
        void ReanalyzeQueued();
        void RenameUdf(Function function);
    }
}
