/*
 * Records an analysis as a ParserTest and sends it through JSON. The test then checks that the
 * copy still matches a fresh parse of its own DAX but not a parse of changed DAX.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Util.Tests;
using Newtonsoft.Json;

namespace Dax.Analyzer.Tests;

public class ParserTestTests
{
    [Fact]
    public void RecordedAnalysisSurvivesJsonAndSeesChangedDax()
    {
        var model = ExampleModel.Create();
        SemanticAnalysis Parse(string dax) => AstHelper.Parse(model, dax, ExpressionType.Object, model.Tables["Sales"]);
        const string dax = "CALCULATE(SUM(Sales[Amount]), VALUES(Product[Color])) + SUM(Sales[Missing])";
        var analysis = Parse(dax);
        var json = JsonConvert.SerializeObject(ParserTest.FromParseResult("t", dax, ExpressionType.Object, "Sales", analysis.SemanticTree, analysis.Messages));

        var recorded = JsonConvert.DeserializeObject<ParserTest>(json);
        // The single message comes from the reference to Sales[Missing].
        Assert.Single(recorded.Messages);
        Assert.True(recorded.IsIdentical(Parse(recorded.Dax)));
        // Swapping Amount for Qty changes the tree, so the comparison fails.
        Assert.False(recorded.IsIdentical(Parse(dax.Replace("Amount", "Qty"))));
    }
}
