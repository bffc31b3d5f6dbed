/*
 * Builds an in-memory tabular model with two tables, Sales and Product, joined many-to-one from
 * Sales[ProductKey] to Product[Key], plus a calculated column and two measures on Sales. Each call
 * creates new objects, so a caller can add to its own model without touching another caller's.
 */
using Microsoft.AnalysisServices.Tabular;

/// <summary>The example's model: Sales (many) to Product (one), with measures and a calculated column; the tests build it too.</summary>
static class ExampleModel
{
    public static Model Create()
    {
        var model = new Model { Database = new Database { CompatibilityLevel = 1702 } };
        var sales = new Table { Name = "Sales" };
        var product = new Table { Name = "Product" };
        model.Tables.Add(sales);
        model.Tables.Add(product);
        sales.Columns.Add(new DataColumn { Name = "Amount", DataType = DataType.Double });
        sales.Columns.Add(new DataColumn { Name = "Qty", DataType = DataType.Int64 });
        sales.Columns.Add(new DataColumn { Name = "ProductKey", DataType = DataType.Int64 });
        sales.Columns.Add(new CalculatedColumn { Name = "Price", Expression = "DIVIDE(Sales[Amount], Sales[Qty])" });
        product.Columns.Add(new DataColumn { Name = "Key", DataType = DataType.Int64 });
        product.Columns.Add(new DataColumn { Name = "Color", DataType = DataType.String });
        // The relationship looks up its columns by name in the tables' collections, so it has to
        // come after both key columns are added.
        model.Relationships.Add(new SingleColumnRelationship
        {
            FromColumn = sales.Columns["ProductKey"], FromCardinality = RelationshipEndCardinality.Many,
            ToColumn = product.Columns["Key"], ToCardinality = RelationshipEndCardinality.One
        });
        sales.Measures.Add(new Measure { Name = "Total", Expression = "SUM(Sales[Amount])" });
        // Depends on the Total measure and on Product[Color]; that filter reaches Sales rows only
        // through the relationship above.
        sales.Measures.Add(new Measure { Name = "Red Total", Expression = "CALCULATE([Total], Product[Color] = \"Red\")" });
        return model;
    }
}
