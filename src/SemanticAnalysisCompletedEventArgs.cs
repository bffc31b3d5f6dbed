/*
 * Event data telling handlers whether the semantic analysis run was cancelled.
 */
namespace Dax.Analyzer;

public class SemanticAnalysisCompletedEventArgs : EventArgs {
    public bool Cancelled { get; private set; }

    public SemanticAnalysisCompletedEventArgs(bool cancelled) {
        Cancelled = cancelled;
    }
}
