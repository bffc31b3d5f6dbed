/*
 * Checks the low-level parser: token types and channels, the non-US locale, several expression
 * forms, DDL scripts with measures and calculation groups, and the character positions of syntax
 * errors.
 */
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Tests;

public class ParserTests
{
    [Fact]
    public void TokenizesWithDaxTokenNumbersAndChannels()
    {
        var errors = new List<SyntaxError>();
        var tokens = DaxParserHelper.Tokenize("sum('My ''T'''[A]) -- c", errors);

        // The lower-case sum is lexed as TABLE_OR_VARIABLE, and the quoted table text comes back
        // with its doubled quotes undone.
        Assert.Equal(new[] { DaxToken.TABLE_OR_VARIABLE, DaxToken.OPEN_PARENS, DaxToken.TABLE, DaxToken.COLUMN_OR_MEASURE,
            DaxToken.CLOSE_PARENS, DaxToken.WHITESPACES, DaxToken.SINGLE_LINE_COMMENT }, tokens.Select(t => t.Type));
        Assert.Equal("My 'T'", tokens[2].Text);
        // Whitespace goes to the hidden channel and the comment to the lexer's COMMENT channel,
        // while the other tokens stay on channel 0.
        Assert.Equal(new[] { 0, 0, 0, 0, 0, TokenChannel.Hidden, DaxLexer.COMMENT }, tokens.Select(t => t.Channel));
        Assert.Empty(errors);
    }

    [Fact]
    public void NonUsLocaleGivesTheSameTree()
    {
        var us = DaxParserHelper.ParseExpression("VAR x = SUM('Sales'[Amount]) RETURN IF(x > 1.5, x, BLANK())");
        var nonUs = DaxParserHelper.ParseExpression("VAR x = SUM('Sales'[Amount]) RETURN IF(x > 1,5; x; BLANK())", DaxLocale.NonUS);

        Assert.Empty(us.Errors);
        Assert.Empty(nonUs.Errors);
        // Putting 1,5 for 1.5 and a semicolon for the comma separator in the US tree must give the
        // non-US tree exactly.
        Assert.Equal(us.Cst.ToStringTree(DaxParser.ruleNames).Replace("1.5", "1,5").Replace(" , ", " ; "),
            nonUs.Cst.ToStringTree(DaxParser.ruleNames));
    }

    [Theory]
    [InlineData("'Sales'[Qty] IN {1, 2, 3}")]
    [InlineData("{(1, \"a\"), (2, \"b\")}")]
    [InlineData("DATATABLE(\"Name\", STRING, {{\"a\"}, {\"b\"}})")]
    public void ParsesExpressions(string dax) => Assert.Empty(DaxParserHelper.ParseExpression(dax).Errors);

    [Fact]
    public void ParsesScripts()
    {
        var errors = new List<SyntaxError>();
        var ddl = DaxParserHelper.CreateParser("MEASURE Sales[M] = 1 FORMATSTRING = \"0.0\" DESCRIPTION = \"d\" "
            + "CALCULATIONGROUP 'Time'[Name] CALCULATIONITEM Current = SELECTEDMEASURE() CALCULATIONITEM YTD = 2 ORDINAL = 1", errors).ddlExpr();
        Assert.Empty(errors);
        // ddlObjDefinition(1) is the second definition, the calculation group, and it holds both
        // CALCULATIONITEM entries.
        Assert.Equal(2, ddl.ddlObjDefinition(1).ddlCalcItemDeclarations()._calcItems.Count);
    }

    [Fact]
    public void ReportsErrorsWithPositions()
    {
        var missingParen = DaxParserHelper.ParseExpression("SUM(Sales[Amount]");
        // 16 is the closing bracket, the last character, and 17 is the end of the 17-character
        // input.
        Assert.Equal((16, 17), (missingParen.Errors[0].From, missingParen.Errors[0].To));

        var open = DaxParserHelper.ParseExpression("1 & \"open");
        // The string runs from its opening quote at 4 to the last character at 8.
        Assert.Contains(open.Errors, e => e.Message == DaxLexerErrors.UnterminatedString && e.From == 4 && e.To == 8);
    }
}
