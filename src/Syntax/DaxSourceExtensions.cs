using Antlr4.Runtime;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// Source-level helpers that link a parsed rule context's char stream to the
/// expression's <see cref="DaxSource"/>.
/// </summary>
internal static class DaxSourceExtensions
{
    /// <summary>
    /// Binds a parsed rule context's char stream to its source. Contexts
    /// without a <see cref="DaxCharStream"/> stay unbound.
    /// </summary>
    public static void SetSource(this ParserRuleContext cst, DaxSource source)
    {
        // A context with no start token, or one whose stream is not a DaxCharStream, is left
        // unchanged.
        if (cst.Start?.InputStream is DaxCharStream charStream)
        {
            // The source is stored on the shared char stream, so every node parsed from this
            // stream reports this source.
            charStream.Source = source;
        }
    }

    /// <summary>The syntax node's char stream.</summary>
    public static DaxCharStream? GetCharStream(this DaxBaseNode node) =>
        node.Context?.Start?.InputStream as DaxCharStream;

    /// <summary>The syntax node's source.</summary>
    public static DaxSource? GetSource(this DaxBaseNode node) => node.GetCharStream()?.Source;
}
