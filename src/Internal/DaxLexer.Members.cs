/*
 * Extends the lexer with a locale and, as each token is emitted, reports unterminated strings,
 * bracketed names, quoted table names and comments as syntax errors, while the token itself is
 * still returned to the parser.
 */
using Antlr4.Runtime;

namespace Dax.Analyzer.Internal;

public partial class DaxLexer
{
    public DaxLocale Locale { get; }

    public DaxLexer(ICharStream input, DaxLocale locale) : this(input) => Locale = locale;

    public static bool IsUnterminatedComment(string text) =>
        text.StartsWith("/*") && (text.Length < 4 || !text.EndsWith("*/"));

    /// <summary>Reports an unterminated token once it is emitted, so the listener finds it in Token.</summary>
    public override IToken Emit()
    {
        var token = base.Emit();
        var message = token.Type switch
        {
            UNTERMINATED_STRING => DaxLexerErrors.UnterminatedString,
            UNTERMINATED_COLREF => DaxLexerErrors.MissingClosingBracket,
            UNTERMINATED_TABLEREF => DaxLexerErrors.MissingClosingSingleQuote,
            COMMENT when IsUnterminatedComment(token.Text) => DaxLexerErrors.UnterminatedComment,
            _ => null
        };
        if (message != null)
            ErrorListenerDispatch.SyntaxError(ErrorOutput, this, token.Type, token.Line, token.Column, message,
                new UnterminatedTokenException(this, (ICharStream)InputStream, token));
        return token;
    }
}
