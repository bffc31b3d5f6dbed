namespace Dax.Analyzer.Syntax;

/// <summary>
/// Identifies a syntax node's place of origin; this is roughly equivalent to a span in Roslyn's <c>CSharpSyntaxNode</c>.
/// </summary>
internal sealed record DaxOrigin(DaxSource Source, int Start, int End)
{
    /// <summary>
    /// End is exclusive, so a span from 4 to 9 covers 5 characters.
    /// </summary>
    public int Length => End - Start;

    /// <summary>The text part of the <see cref="Source" />.</summary>
    public string Text => Source.Text.Substring(Start, Length);
}
