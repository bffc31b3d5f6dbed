/*
 * Carries to event handlers the referencing object that was reanalysed, together with its new
 * semantic analysis.
 */
namespace Dax.Analyzer;

public class ReanalysisCompletedEventArgs : EventArgs {
    public ReferencingObject Object { get; private set; }
    
    public SemanticAnalysis Analysis { get; private set; }

    public ReanalysisCompletedEventArgs(ReferencingObject obj, SemanticAnalysis analysis) {
        Object = obj;
        Analysis = analysis;
    }
}
