/*
 * Exercises the analyzer core on a two-table model built in code. The tests cover whether a
 * measure must give one column, the columns and lineage of a table result, the filter context that
 * CALCULATE arguments build for an inner SUM, and circular dependencies that context transition
 * creates between calculated columns. Each test builds a fresh model through Model, so the tests
 * share no state.
 */
using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class CoreTests
{
    // Sales[ProductKey] many-to-one Product[ProductKey]
    static (Model model, Table sales, Table product) Model()
    {
        var model = new Model();
        var sales = new Table { Name = "Sales" };
        sales.Columns.Add(new DataColumn { Name = "ProductKey", DataType = DataType.Int64 });
        sales.Columns.Add(new DataColumn { Name = "Amount", DataType = DataType.Decimal });
        var product = new Table { Name = "Product" };
        product.Columns.Add(new DataColumn { Name = "ProductKey", DataType = DataType.Int64 });
        product.Columns.Add(new DataColumn { Name = "Color", DataType = DataType.String });
        model.Tables.Add(sales);
        model.Tables.Add(product);
        model.Relationships.Add(new SingleColumnRelationship
        {
            Name = "SalesProduct", FromColumn = sales.Columns["ProductKey"], ToColumn = product.Columns["ProductKey"],
            FromCardinality = RelationshipEndCardinality.Many, ToCardinality = RelationshipEndCardinality.One,
        });
        return (model, sales, product);
    }

    /// <summary>
    /// VALUES over one column is accepted in a scalar position, while ADDCOLUMNS over Sales gives
    /// three columns and must flag an error.
    /// </summary>
    [Theory]
    [InlineData("1 + VALUES(Product[Color])", false)] // a one-column table converts to a scalar
    [InlineData("ADDCOLUMNS(Sales, \"x\", 1)", true)]
    public void MeasureMustGiveOneColumn(string dax, bool error)
    {
        var (model, sales, _) = Model();
        Assert.Equal(error, AstHelper.BuildMeasure(model, sales, dax).HasError);
    }

    [Fact]
    public void TableResultKeepsColumnsAndLineage()
    {
        var (model, sales, _) = Model();
        var result = AstHelper.BuildCalculatedTable(model, "ADDCOLUMNS(Sales, \"x\", 1)").EvaluationResult;

        Assert.True(result.IsTable);
        Assert.Equal(new[] { "ProductKey", "Amount", "x" }, result.Columns.Select(c => c.Name));
        // Column x is Int64 because its expression is the integer literal 1, and it comes third,
        // after the two Sales columns.
        Assert.Equal(DataType.Int64, result.Columns[2].DataType);
        // Lineage is kept at table level here: the result traces back to Sales, and the list of
        // lineage columns stays empty.
        Assert.Equal(new[] { sales }, result.LineageTables);
        Assert.Empty(result.LineageColumns);
        // Grouping by two columns that are both named ProductKey is expected to fail.
        Assert.True(AstHelper.BuildCalculatedTable(model, "SUMMARIZE(Sales, Sales[ProductKey], Product[ProductKey])").HasError);
    }

    [Theory]
    [InlineData("Product[Color] = \"Red\", REMOVEFILTERS(Sales)", true)]
    [InlineData("KEEPFILTERS(Product[Color] = \"Red\"), REMOVEFILTERS(Sales)", false)]
    public void CalculateArgumentsMakeTheFilterContext(string filters, bool colorOverridden)
    {
        var (model, sales, product) = Model();
        var tree = AstHelper.BuildMeasure(model, sales, $"CALCULATE(SUM(Sales[Amount]), {filters})").SemanticTree;
        // Single both finds the SUM and checks that there is exactly one, and its evaluation
        // context is the one that CALCULATE builds.
        var sum = tree.Bfs().OfType<FunctionNode>().Single(f => f.Function == DaxFunction.SUM);
        var filterContext = sum.EvaluationContext.GetFilterContext();

        // Only the Color filter is recorded as a column filter, while REMOVEFILTERS(Sales) appears
        // as removals instead.
        Assert.Equal(new[] { product.Columns["Color"] }, filterContext.ColumnFilters.Keys);
        Assert.True(filterContext.IsFilterRemoved(sales.Columns["Amount"]));
        Assert.False(filterContext.IsFilterRemoved(product));
        // A plain boolean filter replaces any outer filter on Color, so Color counts as removed.
        // Wrapped in KEEPFILTERS, the filter is added to the outer one and nothing is removed.
        Assert.Equal(colorOverridden, filterContext.IsFilterRemoved(product.Columns["Color"]));
    }

    // Context transition makes a calculated column depend on the other columns of its row, unless
    // CALCULATE removes their filters; a measure reference hands on the tables its measure iterates.
    [Theory]
    [InlineData("CALCULATE(COUNTROWS(Sales))", 1, false)]
    [InlineData("CALCULATE(COUNTROWS(Sales))", 2, true)]
    [InlineData("CALCULATE(COUNTROWS(Sales), ALL(Sales))", 2, false)]
    [InlineData("CALCULATE(COUNTROWS(Sales), REMOVEFILTERS())", 2, false)]
    [InlineData("[Rows]", 2, true)]
    public void ContextTransitionCircularDependency(string dax, int columns, bool error)
    {
        var (model, sales, _) = Model();
        sales.Measures.Add(new Measure { Name = "Rows", Expression = "COUNTROWS(Sales)" });
        // Every column gets the same expression. With two columns, the context transition in C1
        // reads C2 and the one in C2 reads C1, while a single column has no other column to depend
        // on.
        var calculated = Enumerable.Range(1, columns).Select(i => new CalculatedColumn { Name = "C" + i, Expression = dax }).ToList();
        foreach (var column in calculated)
            sales.Columns.Add(column);
        var analyzer = new SemanticAnalyzer(model);
        // Full analysis runs first, so the analysis of C1 exists and already includes the
        // dependency between the columns.
        analyzer.FullSemanticAnalysis(true);

        Assert.Equal(error, analyzer.GetSemanticAnalysis(new ReferencingObject(calculated[0])).HasError);
    }
}
