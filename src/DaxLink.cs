/*
 * Holds one reference: its character span in the expression, the referenced object, and flags for
 * qualification, for filter removal and for whether it was implied rather than written.
 */
namespace Dax.Analyzer;

using Antlr4.Runtime;

public class DaxLink
{
    public bool Indirect { get; private set; }

    public int StartIndex { get; internal set; }
    public int StopIndex { get; internal set; }

    public bool FullyQualified { get; internal set; }

    public object Object { get; private set; }

    public bool FilterRemoval { get; internal set; }

    internal DaxLink(ParserRuleContext context, bool fullyQualified, bool filterRemoval, object obj)
    {
        StartIndex = context.Start.StartIndex;
        // When the context has no stop token, the span ends where the start token ends.
        StopIndex = (context.Stop ?? context.Start).StopIndex;
        FullyQualified = fullyQualified;
        Object = obj;
        Indirect = false;
        this.FilterRemoval = filterRemoval;
    }

    /// <summary>
    /// Defaults to indirect, as used for the implied table links.
    /// </summary>
    internal DaxLink(int startIndex, int stopIndex, bool fullyQualified, bool filterRemoval, object obj, bool indirect = true)
    {
        StartIndex = startIndex;
        StopIndex = stopIndex;
        FullyQualified = fullyQualified;
        Object = obj;
        Indirect = indirect;
        this.FilterRemoval = filterRemoval;
    }
}
