/*
 * Classifies the evaluation contexts the analyzer tracks, including context transitions and
 * variable scopes.
 */
namespace Dax.Analyzer
{
    public enum ContextType
    {
        Row,
        Filter,
        Transition,
        FilterClear,
        VariableScope
    }
}
