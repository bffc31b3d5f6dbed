using Antlr4.Runtime;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;

namespace Dax.Analyzer;

/// <summary>
/// Passes lexer and parser errors, and whitespace the engine rejects, to an error handler.
/// </summary>
internal static class SemanticErrorHelper
{
    public static void ConvertParseErrors(ISemanticErrorHandler errorHandler, List<SyntaxError> errors, BufferedTokenStream tokens)
    {
        foreach (var error in errors)
            errorHandler.SyntaxError(error.Message, error.From, error.To);

        ReportNonStandardWhitespace(errorHandler, tokens);
    }

    public static void ReportNonStandardWhitespace(ISemanticErrorHandler errorHandler, BufferedTokenStream tokens)
    {
        // The parser may stop before the end of the input, so the rest is read in first.
        tokens?.Fill();
        ReportNonStandardWhitespace(errorHandler, tokens?.GetTokens());
    }

    // {0} is the code point (U+00A0), {1} the character's name.
    public static void ReportNonStandardWhitespace(ISemanticErrorHandler errorHandler, IEnumerable<IToken> tokens)
    {
        foreach (var finding in NonStandardWhitespace.Scan(tokens))
            errorHandler.SemanticError(SemanticErrors.NonStandardWhitespace, finding.FromChar, finding.ToChar, finding.CodePoint, finding.CharacterName);
    }
}
