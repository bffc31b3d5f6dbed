using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class AstNodeTests
{
    static (Model, Table) SalesModel()
    {
        var model = new Model();
        var sales = new Table { Name = "Sales" };
        model.Tables.Add(sales);
        sales.Columns.Add(new DataColumn { Name = "Amount", DataType = DataType.Double });
        sales.Columns.Add(new DataColumn { Name = "Qty", DataType = DataType.Int64 });
        sales.Measures.Add(new Measure { Name = "Total", Expression = "SUM(Sales[Amount])" });
        return (model, sales);
    }

    static List<string> Errors(string dax)
    {
        var (model, sales) = SalesModel();
        return AstHelper.BuildMeasure(model, sales, dax).Messages.Where(m => m.Type == MessageType.Error).Select(m => m.Message).ToList();
    }

    [Theory]
    [InlineData("SUMX(Sales, Sales[Amount] * 2)")]
    [InlineData("CALCULATE([Total], Sales[Amount] > 1)")]
    public void ValidMeasuresHaveNoError(string dax) => Assert.Empty(Errors(dax));

    [Theory]
    [InlineData("SUM(1, 2)", "Too many arguments were passed to the SUM function. The maximum argument count for the function is 1.")]
    [InlineData("[Missing]", "The value for [Missing] cannot be determined. Either [Missing] doesn't exist, or there is no current row for a column named [Missing].")]
    [InlineData("SUMX(Sales)", "Too few arguments were passed to the SUMX function. The minimum argument count for the function is 2.")]
    public void InvalidMeasuresReportTheirError(string dax, string message) => Assert.Contains(message, Errors(dax));
}
