/*
 * Tests a DAX tokenizer: token types and indexes, hidden comment and whitespace tokens, Prev/Next
 * links, locale separators, locale conversion and a normalized comparison string. Each test calls
 * the static tokenizer methods on literal DAX and shares no state.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Tests;

public class TokenizerTests
{
    [Fact]
    public void TokenizesFunctionsCommentsAndWhitespace()
    {
        var tokens = DaxTokenizer.Tokenize("sum(Sales[Amount]) -- c\n/* d */+ 1.5");

        Assert.Equal(new[] { DaxToken.SUM, DaxToken.OPEN_PARENS, DaxToken.TABLE_OR_VARIABLE, DaxToken.COLUMN_OR_MEASURE, DaxToken.CLOSE_PARENS,
            DaxToken.WHITESPACES, DaxToken.SINGLE_LINE_COMMENT, DaxToken.WHITESPACES, DaxToken.DELIMITED_COMMENT, DaxToken.PLUS,
            DaxToken.WHITESPACES, DaxToken.REAL_LITERAL }, tokens.Select(t => t.Type));
        // Hidden tokens keep their place in the numbering, so the visible tokens' indexes jump
        // over 5 to 8 and 10.
        Assert.Equal(new[] { 5, 6, 7, 8, 10 }, tokens.Where(t => t.CommentOrWhitespace).Select(t => t.TokenIndex));
        // Prev and Next skip hidden tokens: PLUS at 9 links back to the close parenthesis at 4 and
        // forward to the literal at 11.
        Assert.Same(tokens[4], tokens[9].Prev);
        Assert.Same(tokens[11], tokens[9].Next);
    }

    [Theory]
    [InlineData("IF([Total] > 1.5, 2) -- x", DaxLocale.US)]
    [InlineData("IF([Total] > 1,5; 2) -- x", DaxLocale.NonUS)]
    [InlineData("IF([Total] > 1,; 2) -- x", DaxLocale.NonUS)]
    public void TokenizesVisibleTokensWithLexerTypesInEitherLocale(string dax, DaxLocale locale)
    {
        var tokens = DaxTokenizer.Tokenize(dax, locale, includeHidden: false, useLegacyTypes: true);

        // With legacy types, IF comes back as TABLE_OR_VARIABLE. In NonUS input, "1,5" and even
        // "1," read as one real literal, and ";" maps to COMMA.
        Assert.Equal(new[] { DaxToken.TABLE_OR_VARIABLE, DaxToken.OPEN_PARENS, DaxToken.COLUMN_OR_MEASURE, DaxToken.GT, DaxToken.REAL_LITERAL,
            DaxToken.COMMA, DaxToken.INTEGER_LITERAL, DaxToken.CLOSE_PARENS }, tokens.Select(t => t.Type));
        // With hidden tokens left out, the eight tokens are numbered 0 to 7 with no gaps.
        Assert.Equal(Enumerable.Range(0, 8), AstHelper.Tokenize(dax, locale, false).Select(t => t.TokenIndex));
    }

    [Fact]
    public void ConvertsSeparatorsBetweenLocales()
    {
        var nonUs = DaxTokenizer.ConvertDax("IF([Total] > 1.5, 2, 3)", DaxLocale.NonUS);

        Assert.Equal("IF([Total] > 1,5; 2; 3)", nonUs);
        Assert.Equal("IF([Total] > 1.5, 2, 3)", DaxTokenizer.ConvertDax(nonUs, DaxLocale.US));
        // Commas inside a quoted table name, a string literal or a comment stay as they are.
        Assert.Equal("FORMAT('A,B'[C]; \"#,0.0\") -- a, b.c", DaxTokenizer.ConvertDax("FORMAT('A,B'[C], \"#,0.0\") -- a, b.c", DaxLocale.NonUS));
    }

    [Fact]
    public void ComparableStringIgnoresLayoutCommentsAndCase()
    {
        // The comparison ignores layout and comments and folds case, even inside string literals.
        Assert.Equal(DaxTokenizer.ToDaxComparableString("CALCULATE ( [Total],\n    'Product'[Color] = \"Red\" ) -- red only"),
            DaxTokenizer.ToDaxComparableString("calculate([total], /* c */'product'[COLOR]=\"red\")"));
        // A string literal and a number still compare as different.
        Assert.NotEqual(DaxTokenizer.ToDaxComparableString("Sales[Qty] = 1"), DaxTokenizer.ToDaxComparableString("Sales[Qty] = \"1\""));
    }
}
