/*
 * Carries to event handlers the referencing object whose reanalysis is starting.
 */
namespace Dax.Analyzer;

public class ReanalysisStartedEventArgs : EventArgs {
    public ReferencingObject Object { get; private set; }
    
    public ReanalysisStartedEventArgs(ReferencingObject obj) {
        Object = obj;
    }
}
