using Antlr4.Runtime;

namespace Dax.Analyzer.Parser;

/// <summary>The tree of a parse, with its syntax errors and its tokens.</summary>
public class ParseResult<T>(T cst, List<SyntaxError> errors, BufferedTokenStream tokens) where T : ParserRuleContext
{
    public T Cst { get; } = cst;
    public List<SyntaxError> Errors { get; } = errors;
    public BufferedTokenStream Tokens { get; } = tokens;
}
