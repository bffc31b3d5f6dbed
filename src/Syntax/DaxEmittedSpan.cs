namespace Dax.Analyzer.Syntax;

/// <summary>Where one emitted node's text landed in the output.</summary>
internal readonly record struct DaxEmittedSpan(DaxSyntaxNode Node, int Start, int Length)
{
    /// <summary>
    /// End is exclusive: a span with Start 4 and Length 3 ends at 7.
    /// </summary>
    public int End => Start + Length;
}
