/*
 * Tests how the analyzer rewrites DAX when model objects are renamed, retyped or deleted, and
 * tests the text helpers behind those rewrites. Each test builds the example model and lets
 * Analyzed add objects before the first full analysis. The test then changes the TOM object itself
 * and tells the analyzer in a set order: the object first, then the matching update or Fixup call,
 * then reanalysis of the queued objects. AssertAllCurrent then checks that no analysis is left
 * with an error.
 */
using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class FixupTests
{
    static (Model model, Table sales, SemanticAnalyzer analyzer) Analyzed(Action<Model> add = null)
    {
        var model = ExampleModel.Create();
        add?.Invoke(model);
        var analyzer = new SemanticAnalyzer(model) { AllowUDFs = true, AllowCalendarRefs = true };
        analyzer.FullSemanticAnalysis(false);
        return (model, model.Tables["Sales"], analyzer);
    }

    static void AddMeasure(Model model, string name, string dax) => model.Tables["Sales"].Measures.Add(new Measure { Name = name, Expression = dax });

    static void AddTwice(Model model, string dax)
    {
        // Twice doubles one numeric scalar, and T2 is the measure that calls it.
        model.Functions.Add(new Function { Name = "Twice", Expression = "(x : SCALAR NUMERIC) => x * 2" });
        AddMeasure(model, "T2", dax);
    }

    static Table AddBig(Model model)
    {
        var big = new Table { Name = "Big" };
        // Big is a calculated table over the rows of Sales. It is given no columns here, so tests
        // read its columns only after Analyzed has run.
        big.Partitions.Add(new Partition { Name = "Big", Source = new CalculatedPartitionSource { Expression = "FILTER(Sales, Sales[Amount] > 10)" } });
        model.Tables.Add(big);
        big.Measures.Add(new Measure { Name = "Big Sum", Expression = "SUM(Big[Amount])" });
        return big;
    }

    /// <summary>
    /// The key pairs the measure with its main expression property, the same form in which analyses
    /// are compared elsewhere in these tests.
    /// </summary>
    static SemanticAnalysis Analysis(SemanticAnalyzer analyzer, Measure measure) => analyzer.SemanticAnalyses[new ReferencingObject(measure, DaxProperty.MeasureExpression)];

    static void Reanalyze(SemanticAnalyzer analyzer, object changed)
    {
        // Queues every object that references the changed one, then reanalyses all of them in a
        // single pass.
        foreach (var refObj in analyzer.GetReferences(changed).Keys.ToList()) analyzer.QueueForReanalysis(refObj);
        analyzer.ReanalyzeQueued();
    }

    static void AssertAllCurrent(SemanticAnalyzer analyzer) => Assert.All(analyzer.SemanticAnalyses.Values, a => Assert.False(a.HasError, string.Join("; ", a.Messages.Select(m => m.Message))));

    [Fact]
    public void UpdateColumnRewritesEveryUseAndReanalyses()
    {
        var (model, sales, analyzer) = Analyzed(m => AddBig(m));
        var amount = sales.Columns["Amount"];
        // Linking Big's Amount column to Sales[Amount] through ColumnOrigin lets the rename carry
        // on into Big[Amount] and the Big Sum measure.
        var big = model.Tables["Big"];
        ((CalculatedTableColumn)big.Columns["Amount"]).ColumnOrigin = amount;

        // The TOM name changes first. UpdateColumn then rewrites each expression that used the old
        // name and queues the dependents, which ReanalyzeQueued then analyses.
        amount.Name = "Sales Amount";
        analyzer.UpdateColumn(amount, "Sales Amount", DataType.Double, true);
        analyzer.ReanalyzeQueued();

        Assert.Equal("SUM(Sales[Sales Amount])", sales.Measures["Total"].Expression);
        Assert.Equal("DIVIDE(Sales[Sales Amount], Sales[Qty])", ((CalculatedColumn)sales.Columns["Price"]).Expression);
        Assert.Equal("FILTER(Sales, Sales[Sales Amount] > 10)", ((CalculatedPartitionSource)big.Partitions[0].Source).Expression);
        Assert.Equal("SUM(Big[Sales Amount])", big.Measures["Big Sum"].Expression);
        AssertAllCurrent(analyzer);
        Assert.Contains(amount, Analysis(analyzer, sales.Measures["Total"]).References.Keys);
    }

    /// <summary>
    /// In the first case, full qualification turns the bare [Amount] into Sales[Net] and keeps
    /// 'Sales' quoted. In the second, quoting turns Sales into 'Sales' and leaves the bare
    /// reference bare. In the third, the ] in the new name is doubled to ]] in every reference.
    /// </summary>
    [Theory]
    [InlineData("[Amount] + 'Sales'[Amount]", "Net", false, true, "Sales[Net] + 'Sales'[Net]")]
    [InlineData("[Amount] + Sales[Amount]", "Net", true, false, "[Net] + 'Sales'[Net]")]
    [InlineData("[Amount] + Sales[Amount]", "A]b", false, false, "[A]]b] + Sales[A]]b]")]
    public void ColumnFixupQuotesAndQualifies(string dax, string newName, bool alwaysAddQuotes, bool alwaysFullyQualify, string expected)
    {
        var (_, sales, analyzer) = Analyzed(m => m.Tables["Sales"].Columns.Add(new CalculatedColumn { Name = "C2", Expression = dax }));
        var amount = sales.Columns["Amount"];

        amount.Name = newName;
        analyzer.UpdateColumn(amount, newName, DataType.Double, true, alwaysAddQuotes, alwaysFullyQualify);
        analyzer.ReanalyzeQueued();

        Assert.Equal(expected, ((CalculatedColumn)sales.Columns["C2"]).Expression);
        AssertAllCurrent(analyzer);
    }

    [Fact]
    public void NewDataTypeReanalysesDependents()
    {
        var (_, sales, analyzer) = Analyzed();
        var amount = sales.Columns["Amount"];

        // Only the type changes, so no text is rewritten, but Total is reanalysed and reports a
        // message that mentions String.
        amount.DataType = DataType.String;
        analyzer.UpdateColumn(amount, "Amount", DataType.String);
        analyzer.ReanalyzeQueued();

        Assert.Contains(Analysis(analyzer, sales.Measures["Total"]).Messages, m => m.Message.Contains("String"));
    }

    [Fact]
    public void NewDataTypeKeepsTheNameAUserGaveACalculatedTableColumn()
    {
        var (model, sales, analyzer) = Analyzed(m => AddBig(m));
        // Big's Qty column is tied to Sales[Qty] and given a name marked as not inferred, so a
        // later change to its origin must keep My Qty.
        var qty = (CalculatedTableColumn)model.Tables["Big"].Columns["Qty"];
        (qty.ColumnOrigin, qty.Name, qty.IsNameInferred) = (sales.Columns["Qty"], "My Qty", false);
        AddMeasure(model, "Big Qty", "SUM(Big[My Qty])");
        // The new measure is analysed on its own because it was added after the full analysis.
        analyzer.Analyze(sales.Measures["Big Qty"]);

        sales.Columns["Qty"].DataType = DataType.Double;
        analyzer.UpdateColumn(sales.Columns["Qty"], "Qty", DataType.Double, true);
        analyzer.ReanalyzeQueued();

        Assert.Equal("SUM(Big[My Qty])", sales.Measures["Big Qty"].Expression);
        AssertAllCurrent(analyzer);
    }

    /// <summary>
    /// An unquoted name stays unquoted and a quoted one stays quoted when the new name allows it.
    /// O'Brien needs quotes everywhere, with the apostrophe doubled. The qualified measure
    /// reference Sales[Total] loses its table, and Big's SourceColumn is written unquoted.
    /// </summary>
    [Theory]
    [InlineData("Orders", "COUNTROWS('Orders') + COUNTROWS(Orders) + SUMX(Orders, Orders[Qty]) + [Total]", "Orders[Qty]")]
    [InlineData("O'Brien", "COUNTROWS('O''Brien') + COUNTROWS('O''Brien') + SUMX('O''Brien', 'O''Brien'[Qty]) + [Total]", "O'Brien[Qty]")]
    public void RenameTableRewritesReferences(string newName, string expected, string sourceColumn)
    {
        var (model, sales, analyzer) = Analyzed(m => { AddMeasure(m, "Cnt", "COUNTROWS('Sales') + COUNTROWS(Sales) + SUMX(Sales, Sales[Qty]) + Sales[Total]"); AddBig(m); });
        var qty = (CalculatedTableColumn)model.Tables["Big"].Columns["Qty"];
        qty.ColumnOrigin = sales.Columns["Qty"];

        sales.Name = newName;
        // RenameTable, Fixup and UpdateTable are called in this order, after the TOM rename.
        analyzer.RenameTable(sales, newName);
        analyzer.Fixup(sales, newName);
        analyzer.UpdateTable(sales);

        Assert.Equal(expected, sales.Measures["Cnt"].Expression);
        Assert.Equal(sourceColumn, qty.SourceColumn);
        AssertAllCurrent(analyzer);
    }

    [Fact]
    public void TableRenameAfterMeasureAndUdfRenamesStillRewritesQualifiedColumns()
    {
        var (model, sales, analyzer) = Analyzed(m => AddTwice(m, "Twice(COUNTROWS(Product)) + CALCULATE([Total], Product[Color] = \"Red\")"));
        var total = sales.Measures["Total"];
        var udf = model.Functions["Twice"];
        var product = model.Tables["Product"];

        total.Name = "Sales Value";
        // Each object is renamed and passed to Fixup before the next one. The table rename comes
        // last and must still rewrite Product inside expressions that the earlier renames already
        // changed. Reanalysis runs once, at the end.
        analyzer.Fixup(total, "Sales Value");
        udf.Name = "Thrice";
        analyzer.Fixup(udf, "Thrice");
        analyzer.RenameUdf(udf);
        product.Name = "Client";
        analyzer.RenameTable(product, "Client");
        analyzer.Fixup(product, "Client");
        analyzer.UpdateTable(product);
        analyzer.ReanalyzeQueued();

        Assert.Equal("CALCULATE([Sales Value], Client[Color] = \"Red\")", sales.Measures["Red Total"].Expression);
        Assert.Equal("Thrice(COUNTROWS(Client)) + CALCULATE([Sales Value], Client[Color] = \"Red\")", sales.Measures["T2"].Expression);
        AssertAllCurrent(analyzer);
    }

    /// <summary>
    /// With alwaysRemoveQualifier, Sales[Total] becomes bare like [Total], and without it the table
    /// is kept. Sales[Qty] is a column and is untouched either way, and the ] in the new name is
    /// doubled.
    /// </summary>
    [Theory]
    [InlineData(true, "[Sum]]x] + [Sum]]x] + Sales[Qty]")]
    [InlineData(false, "[Sum]]x] + Sales[Sum]]x] + Sales[Qty]")]
    public void MeasureFixupDropsOrKeepsQualifier(bool alwaysRemoveQualifier, string expected)
    {
        var (model, sales, analyzer) = Analyzed(m => AddMeasure(m, "M", "[Total] + Sales[Total] + Sales[Qty]"));
        var total = sales.Measures["Total"];

        total.Name = "Sum]x";
        analyzer.Fixup(total, "Sum]x", false, alwaysRemoveQualifier);
        Reanalyze(analyzer, total);

        Assert.Equal(expected, sales.Measures["M"].Expression);
        Assert.Equal("CALCULATE([Sum]]x], Product[Color] = \"Red\")", sales.Measures["Red Total"].Expression);
        Assert.Contains(total, Analysis(analyzer, sales.Measures["M"]).References.Keys);
    }

    [Fact]
    public void CalendarFixupQuotesNewName()
    {
        var (model, sales, analyzer) = Analyzed(m =>
        {
            var date = new Table { Name = "Date" };
            m.Tables.Add(date);
            date.Columns.Add(new DataColumn { Name = "Date", DataType = DataType.DateTime });
            var fiscal = new Calendar { Name = "Fiscal" };
            date.Calendars.Add(fiscal);
            // The calendar maps both its Date and Year time units to Date[Date], and TOTALYTD
            // names it unquoted as Fiscal.
            fiscal.CalendarColumnGroups.Add(new TimeUnitColumnAssociation { TimeUnit = TimeUnit.Date, PrimaryColumn = date.Columns["Date"] });
            fiscal.CalendarColumnGroups.Add(new TimeUnitColumnAssociation { TimeUnit = TimeUnit.Year, PrimaryColumn = date.Columns["Date"] });
            AddMeasure(m, "YTD", "TOTALYTD([Total], Fiscal)");
        });
        var calendar = model.Tables["Date"].Calendars["Fiscal"];

        calendar.Name = "Fiscal Year";
        // Fiscal Year contains a space, so the rewritten reference must be quoted.
        analyzer.Fixup(calendar, "Fiscal Year", false);
        analyzer.UpdateCalendar(calendar);

        Assert.Equal("TOTALYTD([Total], 'Fiscal Year')", sales.Measures["YTD"].Expression);
        AssertAllCurrent(analyzer);
        Assert.Contains(calendar, Analysis(analyzer, sales.Measures["YTD"]).References.Keys);
    }

    [Fact]
    public void UdfFixupAndRenameUdf()
    {
        var (model, sales, analyzer) = Analyzed(m => AddTwice(m, "Twice([Total]) + Twice ( 1 )"));
        var udf = model.Functions["Twice"];

        udf.Name = "Local.Twice";
        // Fixup rewrites the calls, RenameUdf makes the metadata answer to the new name, and
        // Reanalyze then analyses T2 again. The spacing in Twice ( 1 ) survives the rewrite.
        analyzer.Fixup(udf, "Local.Twice");
        analyzer.RenameUdf(udf);
        Reanalyze(analyzer, udf);

        Assert.Equal("Local.Twice([Total]) + Local.Twice ( 1 )", sales.Measures["T2"].Expression);
        Assert.Equal("Local.Twice", analyzer.GetUdfMetadata("Local.Twice").Name);
        AssertAllCurrent(analyzer);
    }

    [Fact]
    public void DeleteReportsTheMissingReference()
    {
        var (model, sales, analyzer) = Analyzed(m => AddTwice(m, "Twice(1)"));
        var total = sales.Measures["Total"];
        var udf = model.Functions["Twice"];

        // Each object leaves the TOM first and is then reported to the analyzer, whose dependents
        // then carry errors naming it.
        sales.Measures.Remove(total);
        analyzer.DeleteMeasure(total);
        model.Functions.Remove(udf);
        analyzer.DeleteFunction(udf);

        Assert.Contains(Analysis(analyzer, sales.Measures["Red Total"]).Messages, m => m.Type == MessageType.Error && m.Message.Contains("[Total]"));
        Assert.Contains(Analysis(analyzer, sales.Measures["T2"]).Messages, m => m.Type == MessageType.Error && m.Message.Contains("Twice"));
        Assert.DoesNotContain(analyzer.SemanticAnalyses.Keys, k => k.TomObject == total || k.TomObject == udf);
    }

    [Fact]
    public void GetModifiedDaxKeepsTheRest()
    {
        var model = ExampleModel.Create();
        const string dax = "CALCULATE ( [Total] , -- keep\n\tProduct[Color] = \"Red\" /* and */ )";
        var tree = AstHelper.Parse(model, dax, ExpressionType.Object, model.Tables["Sales"]).SemanticTree;

        // The callback returns replacement text for a node, or null to keep it. Here the measure
        // reference and the string literal change, while the spacing and both comments stay.
        var result = AstHelper.GetModifiedDax(dax, tree, n => n is MeasureRefNode ? "[Red Total]" : n is LiteralNode ? "\"Dark Blue\"" : null);

        Assert.Equal("CALCULATE ( [Red Total] , -- keep\n\tProduct[Color] = \"Dark Blue\" /* and */ )", result);
    }

    [Fact]
    public void FixUnqualifiedColumnsRewritesOnlyUnqualifiedModelColumns()
    {
        var model = ExampleModel.Create();
        var sales = model.Tables["Sales"];
        // the tree lists the last [Qty] before the first, so later edits must shift earlier ones
        const string dax = "[Qty] /* c */ * Sales[Amount] -- t\n + [Qty] + SUMX(ADDCOLUMNS(Sales, \"X\", 1), [X])";
        // Parsing in the context of the Sales table and the Price column lets the bare [Qty]
        // references resolve to the model column.
        var tree = AstHelper.Parse(model, dax, ExpressionType.Object, sales, (CalculatedColumn)sales.Columns["Price"]).SemanticTree;

        // [X] names a column added by ADDCOLUMNS rather than a model column, and Sales[Amount] is
        // already qualified, so only the two bare [Qty] references change.
        var result = AstHelper.FixUnqualifiedColumns(dax, tree, c => c.GetDaxReference(true, true));

        Assert.Equal("'Sales'[Qty] /* c */ * Sales[Amount] -- t\n + 'Sales'[Qty] + SUMX(ADDCOLUMNS(Sales, \"X\", 1), [X])", result);
    }
}
