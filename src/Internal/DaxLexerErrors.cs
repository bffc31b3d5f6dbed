/*
 * Constant messages for input that ends inside an unclosed string, comment, bracketed name or
 * single-quoted name.
 */
namespace Dax.Analyzer.Internal;

public static class DaxLexerErrors
{
    public const string UnterminatedString = "Unterminated string.";
    public const string UnterminatedComment = "Unterminated comment / end of input reached.";
    public const string MissingClosingBracket = "Missing closing bracket.";
    public const string MissingClosingSingleQuote = "Missing closing single-quote.";
}
