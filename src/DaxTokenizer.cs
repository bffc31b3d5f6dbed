/*
 * Turns DAX source into tokens through AstHelper, then either wraps them as DaxToken objects,
 * rewrites number literals between US and non-US locales, or builds a canonical string for
 * comparing expressions. ConvertDax copies the source text between number tokens unchanged and
 * splices in the converted numbers. ToDaxComparableString drops comments and whitespace and
 * uppercases everything, so differences in formatting and case disappear. Its string overload
 * tokenizes without hidden tokens and with legacy types before building that string.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using System.ComponentModel;

namespace Dax.Analyzer;

[Localizable(false)]
public static class DaxTokenizer
{
    public static IReadOnlyList<DaxToken> Tokenize(string dax, DaxLocale locale = DaxLocale.US, bool includeHidden = true, bool useLegacyTypes = false)
    {
        var daxTokens = AstHelper.Tokenize(dax, locale, includeHidden);
        var tokens = new List<DaxToken>();
        // Each DaxToken is given the same list that is being filled, so once AddRange finishes
        // every token holds a reference to the full token sequence.
        tokens.AddRange(daxTokens.Select(t => new DaxToken(t, tokens, useLegacyTypes)));
        return tokens;
    }

    public static string ConvertDax(string dax, DaxLocale targetLocale)
    {
        // The input is taken to be in the other locale, so converting to US reads it as NonUS, and
        // converting to NonUS reads it as US.
        var originalLocale = targetLocale == DaxLocale.US ? DaxLocale.NonUS : DaxLocale.US;
        var tokens = AstHelper.Tokenize(dax, originalLocale, true);
        var sb = new System.Text.StringBuilder();
        int copiedIndex = 0;
        foreach (var token in tokens)
        {
            if (token.Type == DaxParser.NUMBER_LITERAL || token.Type == DaxParser.PARTIAL_NUMBER)
            {
                // Copy the untouched text between the previous number token and this one.
                sb.Append(dax.Substring(copiedIndex, token.StartIndex - copiedIndex));
                if (token.Type == DaxParser.PARTIAL_NUMBER)
                {
                    // A partial-number token is replaced whole by the target locale's separator.
                    sb.Append(targetLocale == DaxLocale.US ? "," : ";");
                }
                else
                {
                    // For example, 1,5 becomes 1.5 when converting to US, and 1.5 becomes 1,5 the
                    // other way.
                    sb.Append(targetLocale == DaxLocale.US ? token.Text.Replace(",", ".") : token.Text.Replace(".", ","));
                }
                // copiedIndex marks the first source character not yet written to the output.
                copiedIndex = token.StopIndex + 1;
            }
        }
        // Append the text after the last number token, or the whole input when no number token was
        // found.
        sb.Append(dax.Substring(copiedIndex, dax.Length - copiedIndex));
        return sb.ToString();
    }

    public static string ToDaxComparableString(IEnumerable<DaxToken> tokens)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var token in tokens)
        {
            if (token.CommentOrWhitespace)
                continue;
            switch (token.Type)
            {
                case DaxParser.STRING_LITERAL:
                    sb.Append("\"");
                    // Quotes inside the text are doubled and the content is uppercased, so string
                    // literals that differ only in case compare equal.
                    sb.Append(token.Text.Replace("\"", "\"\"").ToUpperInvariant());
                    sb.Append("\" ");
                    break;
                case DaxParser.BRACKETED_IDENTIFIER:
                case DaxParser.TABLE_NAME_BRACKETED_IDENTIFIER:
                    sb.Append("[");
                    sb.Append(token.Text.Replace("]", "]]").ToUpperInvariant());
                    sb.Append("] ");
                    break;
                case DaxParser.QUOTED_IDENTIFIER:
                case DaxParser.TABLE_NAME_QUOTED_IDENTIFIER:
                    sb.Append("'");
                    sb.Append(token.Text.Replace("'", "''").ToUpperInvariant());
                    sb.Append("' ");
                    break;
                case DaxParser.DATETIME_LITERAL:
                    sb.Append("DT\"");
                    sb.Append(token.Text.Replace("\"", "\"\"").ToUpperInvariant());
                    sb.Append("\" ");
                    break;
                default:
                    sb.Append(token.Text.ToUpperInvariant());
                    // Every token ends with one space, so the spacing in the source never affects
                    // the result.
                    sb.Append(" ");
                    break;
            }
        }
        return sb.ToString();
    }

    public static string ToDaxComparableString(string dax, DaxLocale locale = DaxLocale.US)
    {
        // Hidden tokens are excluded and legacy types are used.
        var tokens = Tokenize(dax, locale, false, true);
        return ToDaxComparableString(tokens);
    }
}
