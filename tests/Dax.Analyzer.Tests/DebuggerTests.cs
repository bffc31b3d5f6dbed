/*
 * Checks both halves of the debugger. GetDebugString turns one node of an analysed measure into an
 * EVALUATE query that rebuilds the variables and CALCULATE filters around that node, binding the
 * node's value to __result. GetDebugInfo reads result rows back from a data reader that has the
 * column layout built below.
 */
using System.Data;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Debugger;

namespace Dax.Analyzer.Tests;

public class DebuggerTests
{
    [Fact]
    public void DebugQueryForAPartAndItsRowsRead()
    {
        var model = ExampleModel.Create();
        var tree = AstHelper.BuildMeasure(model, model.Tables["Sales"], "VAR x = 2 RETURN CALCULATE(SUM(Sales[Amount]) * x, Product[Color] = \"Red\")").SemanticTree;
        var query = DaxDebugger.GetDebugString(DaxNodeHelper.Bfs(tree, false).OfType<FunctionNode>().First(f => f.Function == DaxFunction.SUM));
        Assert.StartsWith("EVALUATE\nVAR x =2 \nRETURN\nCALCULATETABLE(\nVAR __result = SUM (Sales [Amount])\n", query);
        // The variable row carries the name, kind, value expression and character positions, and 8
        // is where the literal 2 starts in the measure text.
        Assert.Contains("(\"Variable\",\"x\",\"Scalar\",x,,,8,8)", query);
        Assert.EndsWith(",Product [Color]=\"Red\")", query);

        var rows = new DataTable();
        foreach (var (name, type) in new[] { ("Section", typeof(string)), ("Name", typeof(string)), ("Type", typeof(string)), ("Value", typeof(string)),
            ("RowCount", typeof(long)), ("ColCount", typeof(long)), ("FromChar", typeof(long)), ("ToChar", typeof(long)) })
            rows.Columns.Add(name, type);
        rows.Rows.Add("Result", null, "Scalar", "42", null, null, 28L, 45L);
        rows.Rows.Add("Variable", "t", "Table", null, 12L, 3L, 8L, 9L);
        rows.Rows.Add("Debug", null, null, "SUM(Sales[Amount])", null, null, 28L, 45L);
        var info = DaxDebugger.GetDebugInfo(rows.CreateDataReader());

        // A table variable's Value is built from RowCount 12 and ColCount 3 as "12 x 3 table", and
        // a null Type becomes ResultType.None.
        Assert.Equal(new[] { (Section.Result, ResultType.Scalar, "42", null, 28), (Section.Variable, ResultType.Table, "12 x 3 table", "t", 8),
            (Section.Debug, ResultType.None, "SUM(Sales[Amount])", null, 28) }, info.Select(i => (i.Section, i.ResultType, i.Value, i.Name, i.FromChar)));
    }
}
