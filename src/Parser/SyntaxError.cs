using Antlr4.Runtime;

namespace Dax.Analyzer.Parser;

/// <summary>A lexer or parser error over the char range From..To.</summary>
public class SyntaxError
{
    public string Message { get; init; }
    public int From { get; init; }
    public int To { get; init; }
    public IToken OffendingSymbol { get; init; }
}
