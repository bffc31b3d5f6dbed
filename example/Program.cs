// The example host: builds a small model through the TOM stand-in, analyses it with the library and
// prints what comes back; a DAX expression on the command line is analysed as a measure of Sales, or as a query.
using Dax.Analyzer;
using Microsoft.AnalysisServices.Tabular;

var model = ExampleModel.Create();
var sales = model.Tables["Sales"];
var product = model.Tables["Product"];
sales.Measures.Add(new Measure { Name = "Broken", Expression = "SUM(Sales[Missing])" });

var analyzer = new SemanticAnalyzer(model);
analyzer.FullSemanticAnalysis(false);
foreach (var (obj, analysis) in analyzer.SemanticAnalyses)
{
    Console.WriteLine($"{obj}: {obj.Dax}");
    foreach (var message in analysis.Messages) Console.WriteLine($"  {message.Type}: {message.Message}");
    foreach (var reference in analysis.References.Keys) Console.WriteLine($"  references {Describe(reference)}");
}
foreach (var user in analyzer.GetReferences(product.Columns["Color"]).Keys) Console.WriteLine($"Product[Color] is used by {user}");
analyzer.AggregateReferenceStatistics();
foreach (var stats in analyzer.ReferenceStats.Values)
    Console.WriteLine($"{Describe(stats.Object)}: {stats.DirectReferences} direct, {stats.IndirectReferences} indirect references");

if (args.Length > 0)
{
    // A query (DEFINE or EVALUATE) is analysed as a query, anything else as a measure of Sales.
    SemanticAnalysis analysis;
    if (args[0].TrimStart().StartsWith("DEFINE", StringComparison.OrdinalIgnoreCase) || args[0].TrimStart().StartsWith("EVALUATE", StringComparison.OrdinalIgnoreCase))
        analysis = analyzer.AnalyzeQuery(args[0]);
    else
    {
        var measure = new Measure { Name = "Query", Expression = args[0] };
        sales.Measures.Add(measure);
        analysis = analyzer.Analyze(new ReferencingObject(measure, DaxProperty.MeasureExpression));
    }
    Console.WriteLine($"{args[0]}");
    if (analysis.Messages.Count == 0) Console.WriteLine("  no messages");
    foreach (var message in analysis.Messages) Console.WriteLine($"  {message.Type}: {message.Message}");
    Console.WriteLine($"  result: {(analysis.EvaluationResult is null ? "none" : analysis.EvaluationResult.IsTable ? "table" : analysis.EvaluationResult.DataType.ToString())}");
    foreach (var reference in analysis.References.Keys) Console.WriteLine($"  references {Describe(reference)}");
}

static string Describe(object o) => o switch
{
    Column c => $"column {c.Table.Name}[{c.Name}]",
    Measure m => $"measure [{m.Name}]",
    Table t => $"table {t.Name}",
    _ => o.ToString()
};
