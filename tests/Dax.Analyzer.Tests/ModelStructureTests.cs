/*
 * Checks the model structure cache that the analyzer derives from the Sales to Product
 * relationship. It covers which tables and columns each table expands to and which tables filter
 * which. It also covers how bidirectional filtering and inactive relationships change those
 * answers, and checks that RELATED follows expansion.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class ModelStructureTests
{
    static (Model model, Table sales, Table product, SingleColumnRelationship rel) SalesProduct()
    {
        var model = ExampleModel.Create();
        // The cast and every test here need Relationships[0] to be the Sales to Product
        // relationship.
        return (model, model.Tables["Sales"], model.Tables["Product"], (SingleColumnRelationship)model.Relationships[0]);
    }

    [Fact]
    public void ManySideExpandsToOneSide()
    {
        var (model, sales, product, _) = SalesProduct();
        var analyzer = new SemanticAnalyzer(model);
        var cache = analyzer.ModelStructureCache;

        Assert.Empty(analyzer.ModelErrorMessages);
        Assert.True(cache.HasExpandedTable(sales, product));
        Assert.True(cache.HasExpandedColumn(sales, product.Columns["Color"]));
        Assert.False(cache.HasExpandedTable(product, sales));
        // Product, on the one side, expands only to itself and counts as unique, unlike Sales.
        Assert.Equal(new HashSet<Table> { product }, cache.GetExpandedTables(product));
        Assert.True(cache.IsTableUnique(product));
        Assert.False(cache.IsTableUnique(sales));

        // One direction: Product filters Sales, Sales does not filter Product
        Assert.Contains(sales, cache.GetFilteringTables(product));
        Assert.DoesNotContain(product, cache.GetFilteringTables(sales));
    }

    [Fact]
    public void BothDirectionsChangesFilteringNotExpansion()
    {
        var (model, sales, product, rel) = SalesProduct();
        // Both directions adds filtering from Sales to Product, but Product still does not expand
        // to Sales.
        rel.CrossFilteringBehavior = CrossFilteringBehavior.BothDirections;
        var cache = new SemanticAnalyzer(model).ModelStructureCache;

        Assert.Contains(product, cache.GetFilteringTables(sales));
        Assert.Contains(sales, cache.GetFilteringTables(product));
        Assert.False(cache.HasExpandedTable(product, sales));
    }

    [Fact]
    public void InactiveRelationshipExpandsOnlyWhenActivated()
    {
        var (model, sales, product, rel) = SalesProduct();
        rel.IsActive = false;
        var cache = new SemanticAnalyzer(model).ModelStructureCache;
        // A result over Sales is needed because ModifiedRelationships is set on the result, not on
        // the cache.
        var result = DaxResult.TableFactory.Table(sales);

        Assert.False(cache.HasExpandedTable(sales, product));
        Assert.False(cache.HasExpandedColumn(result, product.Columns["Color"]));

        // Giving the inactive relationship a direction on the result makes Color reachable from
        // Sales.
        result.ModifiedRelationships = new Dictionary<Relationship, CrossFilterDirection> { [rel] = CrossFilterDirection.OneWay };
        Assert.True(cache.HasExpandedColumn(result, product.Columns["Color"]));
    }

    /// <summary>
    /// RELATED reaches only from the many side to the one side, so the second case must leave a
    /// message.
    /// </summary>
    [Theory]
    [InlineData("SUMX(Sales, LEN(RELATED(Product[Color])))", true)]
    [InlineData("SUMX(Product, LEN(RELATED(Sales[ProductKey])))", false)]
    public void RelatedFollowsExpansion(string dax, bool valid)
    {
        var (model, _, _, _) = SalesProduct();
        var analysis = AstHelper.Parse(model, dax, ExpressionType.Object);

        Assert.Equal(valid, analysis.Messages.Count == 0);
    }
}
