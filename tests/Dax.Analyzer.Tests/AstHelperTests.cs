/*
 * Checks the analyzer's entry points (measure, calculated column, calculated table, query,
 * function, DDL and plain parses) against an example model, comparing the error messages each
 * reports. It also checks inferred result types, which node or token sits under a caret position,
 * and the function and argument that a token belongs to. Each case builds a fresh model from
 * ExampleModel.Create, so no test depends on another.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class AstHelperTests
{
    const string Calc = "CALCULATE(SUM(Sales[Amount]), Sales[Qty] > 1)";

    /// <summary>
    /// Runs one entry point chosen by kind and returns the text of its error messages only;
    /// warnings and other message types are dropped. Any kind not listed goes to ParseAuto.
    /// </summary>
    static List<string> Errors(string kind, string dax)
    {
        var model = ExampleModel.Create();
        var sales = model.Tables["Sales"];
        var messages = new List<DocumentMessage>();
        var analysis = kind switch
        {
            "measure" => AstHelper.BuildMeasure(model, sales, dax),
            "column" => AstHelper.BuildCalculatedColumn(model, (CalculatedColumn)sales.Columns["Price"], dax, new DefaultErrorHandler(messages)),
            "table" => AstHelper.BuildCalculatedTable(model, dax),
            "query" => AstHelper.BuildQuery(model, dax),
            "udf" => AstHelper.BuildUdf(model, dax),
            "parse" => AstHelper.Parse(model, dax, ExpressionType.Object, sales),
            "ddl" => AstHelper.Parse(model, dax, ExpressionType.DDL),
            _ => AstHelper.ParseAuto(model, dax, ExpressionType.Object, sales),
        };
        // Only the column build is given a handler over the local list, so when the analysis
        // carries no Messages of its own, the errors are read from the list that handler filled.
        return (analysis.Messages ?? messages).Where(m => m.Type == MessageType.Error).Select(m => m.Message).ToList();
    }

    [Fact]
    public void BuildsAMeasureOverTheModel()
    {
        var model = ExampleModel.Create();
        var analysis = AstHelper.BuildMeasure(model, model.Tables["Sales"], "IF([Total] > 1.5, 2, 3)");

        Assert.Empty(analysis.Messages);
        Assert.Equal(DataType.Int64, analysis.EvaluationResult.DataType);
        Assert.True(analysis.References.ContainsKey(model.Tables["Sales"].Measures["Total"]));
    }

    [Theory]
    [InlineData("measure", "CALCULATE([Total], Sales[Qty] IN {1, 2}, Product[Color] = \"Red\")")]
    [InlineData("column", "RELATED(Product[Color]) & Sales[Qty]")]
    [InlineData("table", "SUMMARIZECOLUMNS(Product[Color], \"T\", [Total])")]
    [InlineData("table", "ADDMISSINGITEMS(Product[Color], SUMMARIZECOLUMNS(ROLLUPADDISSUBTOTAL(Product[Color], \"IsTotal\"), \"T\", [Total]), ROLLUPISSUBTOTAL(Product[Color], [IsTotal]))")]
    [InlineData("table", "ADDCOLUMNS(CALENDAR(DATE(2024, 1, 1), DATE(2024, 12, 31)), \"Year\", YEAR([Date]))")]
    [InlineData("table", "NATURALLEFTOUTERJOIN(VALUES(Product[Color]), ADDCOLUMNS(VALUES(Product[Color]), \"X\", 1))")]
    [InlineData("query", "DEFINE MEASURE Sales[M] = 1 VAR v = 2 TABLE T = {1} COLUMN Sales[C] = 3 FUNCTION F = (x : SCALAR VAL) => x + 1 "
        + "EVALUATE Sales ORDER BY Sales[Amount] DESC START AT 5")]
    [InlineData("udf", "(x : SCALAR VAL) => x + 1")]
    [InlineData("parse", "SUMX(Sales, Sales[Qty] * Sales[Amount])")]
    [InlineData("auto", "IF([Total] > 1.5, 2, 3)")]
    [InlineData("ddl", "TABLE T = \nMEASURE T[X] = 1")]
    [InlineData("ddl", "MEASURE Sales[X] = 1\nMEASURE Sales[Y] = sales[X]")]
    [InlineData("ddl", "COLUMN Sales[Price] = Sales[Amount] * 2")]
    public void ValidDaxGivesNoError(string kind, string dax) => Assert.Empty(Errors(kind, dax));

    /// <summary>
    /// Each row pairs a kind and an input with one expected message, built with the same format
    /// strings the analyzer uses, so the check holds whatever the wording of those strings.
    /// </summary>
    public static TheoryData<string, string, string> Faults => new()
    {
        { "column", "Sales[Nope] * 2", string.Format(SemanticErrors.ColumnNotFoundOnTable, "Nope", "Sales") },
        { "measure", "SUM(Sales[Amount], 1)", string.Format(SemanticErrors.TooManyArgs, "SUM", 1) },
        { "measure", "SUMX(Sales)", string.Format(SemanticErrors.TooFewArgs, "SUMX", 2) },
        { "measure", "SUMX(1, 2)", string.Format(SemanticErrors.MissingTableExprArg, "SUMX", 1) },
        { "measure", "[Missing]", string.Format(SemanticErrors.NoRowContext1, "Missing") },
        { "table", "[Total] + 1", SemanticErrors.NotTableExpression },
        { "udf", "(x : SCALAR VAL) => x +", SemanticErrors.EndOfInputReached },
        { "parse", "x == 1", string.Format(SemanticErrors.CannotFindTableOrVariable, "x") },
    };

    [Theory]
    [MemberData(nameof(Faults))]
    public void FaultsGiveTheirOwnMessage(string kind, string dax, string message) => Assert.Contains(message, Errors(kind, dax));

    [Theory]
    [InlineData("SUMMARIZE(Sales, Product[Color], \"Amt\", [Total])", false)]
    [InlineData("GROUPBY(ADDCOLUMNS(Sales, \"X\", Sales[Qty]), [X])", false)]
    [InlineData("SUMMARIZE(Product, Sales[Qty])", true)]
    public void GroupByColumnsComeFromTheTableOrItsRelatedTables(string dax, bool unrelated) =>
        Assert.Equal(unrelated ? new[] { string.Format(SemanticErrors.NoRelationshipToColumn, "'Sales'[Qty]") } : [], Errors("table", dax));

    [Theory]
    [InlineData("IF([Total] > 1.5, 2, \"a\")", DataType.Variant)]
    [InlineData("IF([Total] > 1.5, [Total], BLANK())", DataType.Double)]
    [InlineData("SWITCH([Total], 1, 2, 3, 4.5)", DataType.Double)]
    public void ConditionalsTakeTheCommonTypeOfTheirValues(string dax, DataType dataType)
    {
        var model = ExampleModel.Create();
        Assert.Equal(dataType, AstHelper.BuildMeasure(model, model.Tables["Sales"], dax).EvaluationResult.DataType);
    }

    [Fact]
    public void FindsTheNodeUnderTheCaret()
    {
        var model = ExampleModel.Create();
        var root = AstHelper.BuildMeasure(model, model.Tables["Sales"], Calc).SemanticTree;

        // In Calc, position 20 is the A of Amount, and 28 is the comma just after SUM's closing
        // parenthesis, which still counts as inside SUM.
        Assert.Equal("Amount", Assert.IsType<ColumnRefNode>(AstHelper.GetNodeAtPos(root, 20)).Column.Name);
        Assert.Equal(DaxFunction.SUM, Assert.IsType<FunctionNode>(AstHelper.GetNodeAtPos(root, 28)).Function);
        // Position 29 is the space after the comma, which no child covers, so the lookup falls
        // back to the root.
        Assert.Same(root, AstHelper.GetNodeAtPos(root, 29));
        // Position 44 is the final parenthesis, right after the literal 1 at 43, so the caret just
        // past the literal still finds it.
        Assert.IsType<LiteralNode>(AstHelper.GetNodeAtPos(root, 44));
        // From the space at 29, a backward search finds the SUM call and a forward search finds
        // the comparison Sales[Qty] > 1.
        Assert.IsType<FunctionNode>(AstHelper.GetNearestChild(root, 29));
        Assert.IsType<BinaryNode>(AstHelper.GetNearestChild(root, 29, forward: true));
    }

    [Theory]
    [InlineData(Calc, 20, "Amount", DaxFunction.SUM, 0)]
    [InlineData(Calc, 36, "Qty", DaxFunction.CALCULATE, 1)]
    [InlineData("CALCULATE([Total], Sales[Qty] IN {1, 2}, Product[Color] = \"Red\")", 42, "Product", DaxFunction.CALCULATE, 2)]
    [InlineData("(1 + 2) * 3", 1, "1", DaxFunction.Unknown, -1)]
    public void GivesTokenFunctionAndArgumentAtPosition(string dax, int pos, string text, DaxFunction function, int index)
    {
        var tokens = AstHelper.Tokenize(dax);
        var token = DaxParserHelper.GetTokenAtPos(tokens, pos);
        var info = token.GetParamInfo(tokens);

        Assert.Equal((text, function, index), (token.Text, info.Function, info.ParamIndex));
    }

    [Fact]
    public void WalksTokensAroundTheCaret()
    {
        var tokens = AstHelper.Tokenize(Calc);
        // Position 41 is the > in Calc; the walks skip the spaces on either side of it.
        var gt = DaxParserHelper.GetTokenIndexAtPos(tokens, 41);

        Assert.Equal(("Qty", "1"), (DaxParserHelper.GetPrevNonWhitespace(tokens, gt).Text, DaxParserHelper.GetNextNonWhitespace(tokens, gt).Text));
        Assert.Equal("Qty", DaxParserHelper.GetNonWsTokenBefore(tokens, 41).Text);
        Assert.Equal("Qty", DaxParserHelper.GetTextTokenNear(tokens, 40).Text);
        // Position 99 is past the end of the 45-character text, so the token returned does not
        // exist.
        Assert.False(DaxParserHelper.GetTokenAtPos(tokens, 99).Exists());
        Assert.True(DaxParserHelper.GetTokenAtPos(tokens, 10).IsFunction(tokens));
        // Position 10 is the S of SUM and position 30 the S of Sales in Sales[Qty].
        Assert.True(DaxParserHelper.GetTokenAtPos(tokens, 30).IsFullColumnRef(tokens));
    }
}
