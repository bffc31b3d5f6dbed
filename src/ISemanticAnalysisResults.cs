/*
 * Exposes model-level error messages as a mutable list and per-object analyses as a read-only
 * dictionary keyed by referencing object.
 */
using Dax.Analyzer.Ast;
using System.Collections.Generic;

namespace Dax.Analyzer
{
    public interface ISemanticAnalysisResults
    {
        List<DocumentMessage> ModelErrorMessages { get; }
        IReadOnlyDictionary<ReferencingObject, SemanticAnalysis> SemanticAnalyses { get; }
    }
}
