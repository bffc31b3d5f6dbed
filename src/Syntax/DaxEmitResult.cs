using System.Collections.Generic;
using System.Collections.Immutable;

namespace Dax.Analyzer.Syntax;

/// <summary>The text a <see cref="DaxEmitter"/> rendered and the source map of its nodes.</summary>
internal sealed class DaxEmitResult
{
    /// <summary>
    /// Node identity, unlike the structural equality <see cref="DaxSyntaxNode"/> values
    /// are otherwise compared with.
    /// </summary>
    private Dictionary<DaxSyntaxNode, DaxEmittedSpan>? firstSpans;

    public DaxEmitResult(string text, ImmutableArray<DaxEmittedSpan> spans)
    {
        Text = text;
        Spans = spans;
    }

    public string Text { get; }

    public ImmutableArray<DaxEmittedSpan> Spans { get; }

    /// <summary>
    /// The earliest recorded span of <paramref name="node"/>, compared by reference.
    /// </summary>
    public DaxEmittedSpan? SpanOf(DaxSyntaxNode node)
    {
        // The lookup table is built on the first call and reused for every later call.
        if (firstSpans is null)
        {
            firstSpans = new Dictionary<DaxSyntaxNode, DaxEmittedSpan>(ReferenceEqualityComparer.Instance);
            foreach (var span in Spans)
                firstSpans.TryAdd(span.Node, span);
        }

        // Null when the node was not emitted, or when spans were not recorded.
        return firstSpans.TryGetValue(node, out var first) ? first : null;
    }
}
