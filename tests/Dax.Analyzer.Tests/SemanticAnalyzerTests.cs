/*
 * Tests the semantic analyzer end to end on the example model, which FullModel extends with one
 * expression of every kind. Analyze wraps one DAX property through Wrap, can replace its DAX, and
 * analyses it with a fresh analyzer. The other tests run full, background or query analysis and
 * then read messages, change events, UDF metadata, dependencies and reference statistics. Every
 * test builds its own model, so no analyzer state is shared between tests.
 */
using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Tests;

public class SemanticAnalyzerTests
{
    /// <summary>
    /// A calculated table expression that the full model and the synchronisation test both use: one
    /// grouping column, plus Total under the name Amt.
    /// </summary>
    const string Summarize = "SUMMARIZE(Sales, Product[Color], \"Amt\", [Total])";

    // The example's model with one object of every kind that ReferencingObject wraps.
    static Model FullModel()
    {
        var model = ExampleModel.Create();
        var sales = model.Tables["Sales"];
        var total = sales.Measures["Total"];
        // Margin reads Price, which the circular case turns into a loop by making Price read
        // Margin.
        sales.Columns.Add(new CalculatedColumn { Name = "Margin", Expression = "Sales[Price] * 2" });
        // The status expression reads Total itself, and the tests expect no message from it.
        total.KPI = new KPI { StatusExpression = "IF([Total] > 10, 1, -1)", TargetExpression = "100", TrendExpression = "0" };
        total.DetailRowsDefinition = new DetailRowsDefinition { Expression = "SELECTCOLUMNS(Sales, \"A\", Sales[Amount])" };
        total.FormatStringDefinition = new FormatStringDefinition { Expression = "\"#,0.00\"" };
        sales.DefaultDetailRowsDefinition = new DetailRowsDefinition { Expression = "Sales" };
        sales.Partitions.Add(new Partition { Name = "Sales", DataCoverageDefinition = new DataCoverageDefinition { Expression = "Sales[Qty] > 0" } });
        var colors = new Table { Name = "Colors" };
        colors.Partitions.Add(new Partition { Name = "Colors", Source = new CalculatedPartitionSource { Expression = Summarize } });
        model.Tables.Add(colors);
        var calc = new Table { Name = "Calc" };
        calc.Columns.Add(new DataColumn { Name = "Name", SourceColumn = "Name", DataType = DataType.String });
        // The group's calculation item and its two selection expressions, each with a format
        // string, give the six calculation group properties their objects.
        calc.CalculationGroup = new CalculationGroup
        {
            NoSelectionExpression = new CalculationGroupExpression
            {
                Expression = "SELECTEDMEASURE()", FormatStringDefinition = new FormatStringDefinition { Expression = "\"0\"" }
            },
            MultipleOrEmptySelectionExpression = new CalculationGroupExpression
            {
                Expression = "BLANK()", FormatStringDefinition = new FormatStringDefinition { Expression = "SELECTEDMEASUREFORMATSTRING()" }
            }
        };
        calc.CalculationGroup.CalculationItems.Add(new CalculationItem
        {
            Name = "Double", Expression = "SELECTEDMEASURE() * 2",
            FormatStringDefinition = new FormatStringDefinition { Expression = "\"0.0\"" }
        });
        model.Tables.Add(calc);
        var role = new ModelRole { Name = "Reader" };
        // The role filter keeps only red Product rows and gives RoleFilterExpression its object.
        role.TablePermissions.Add(new TablePermission { Name = "Product", Table = model.Tables["Product"], FilterExpression = "Product[Color] = \"Red\"" });
        model.Roles.Add(role);
        model.Functions.Add(new Function { Name = "AddOne", Expression = "(x : NUMERIC) => x + 1" });
        return model;
    }

    /// <summary>
    /// Maps each property to the object that holds it. Measure-level properties fall through to the
    /// default arm, which wraps Total.
    /// </summary>
    static ReferencingObject Wrap(Model model, DaxProperty property)
    {
        var sales = model.Tables["Sales"];
        var group = model.Tables["Calc"].CalculationGroup;
        // The range arm depends on the declared order of DaxProperty, so any member declared
        // between those two bounds would also be wrapped as a calculation group.
        return property switch
        {
            DaxProperty.CalculatedColumnExpression => new((CalculatedColumn)sales.Columns["Price"]),
            DaxProperty.CalculatedTableExpression => new(model.Tables["Colors"], property),
            DaxProperty.TableDefaultDetailRowsExpression => new(sales, property),
            DaxProperty.CalculationItemExpression or DaxProperty.CalculationItemFormatStringExpression => new(group.CalculationItems[0], property),
            >= DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression and <= DaxProperty.CalculationGroupNoSelectionFormatStringExpression => new(group, property),
            DaxProperty.RoleFilterExpression => new(model.Roles[0].TablePermissions[0]),
            DaxProperty.PartitionDataCoverageDefinitionExpression => new(sales.Partitions[0]),
            DaxProperty.UdfExpression => new(model.Functions[0]),
            _ => new(sales.Measures["Total"], property)
        };
    }

    static SemanticAnalysis Analyze(DaxProperty property, string dax = null)
    {
        var model = FullModel();
        var obj = Wrap(model, property);
        // Without dax, the expression that FullModel gave the object is analysed.
        if (dax != null)
            obj.Dax = dax;
        // A fresh analyzer is built for each call, so no earlier analysis carries over.
        return new SemanticAnalyzer(model).Analyze(obj);
    }

    /// <summary>
    /// Every property that FullModel fills must analyse with no message at all, warnings included.
    /// </summary>
    [Theory]
    [InlineData(DaxProperty.MeasureExpression)]
    [InlineData(DaxProperty.KpiStatusExpression)]
    [InlineData(DaxProperty.KpiTargetExpression)]
    [InlineData(DaxProperty.KpiTrendExpression)]
    [InlineData(DaxProperty.MeasureDetailRowsExpression)]
    [InlineData(DaxProperty.MeasureFormatStringExpression)]
    [InlineData(DaxProperty.CalculatedColumnExpression)]
    [InlineData(DaxProperty.CalculatedTableExpression)]
    [InlineData(DaxProperty.TableDefaultDetailRowsExpression)]
    [InlineData(DaxProperty.CalculationItemExpression)]
    [InlineData(DaxProperty.CalculationItemFormatStringExpression)]
    [InlineData(DaxProperty.CalculationGroupNoSelectionExpression)]
    [InlineData(DaxProperty.CalculationGroupMultipleOrEmptySelectionExpression)]
    [InlineData(DaxProperty.CalculationGroupNoSelectionFormatStringExpression)]
    [InlineData(DaxProperty.CalculationGroupMultipleOrEmptySelectionFormatStringExpression)]
    [InlineData(DaxProperty.RoleFilterExpression)]
    [InlineData(DaxProperty.PartitionDataCoverageDefinitionExpression)]
    [InlineData(DaxProperty.UdfExpression)]
    public void Analyze_ValidDaxOfEveryKind_HasNoMessage(DaxProperty property)
    {
        var analysis = Analyze(property);
        Assert.False(analysis.HasError);
        Assert.Empty(analysis.Messages);
    }

    /// <summary>
    /// Each case puts DAX of the wrong shape into one property. The cases are a loop through
    /// Margin, a scalar or blank calculated table, a whole table as a measure, a number as a format
    /// string, a scalar as detail rows and a table as a calculation item.
    /// </summary>
    [Theory]
    [InlineData(DaxProperty.CalculatedColumnExpression, "Sales[Margin] + 1", "A circular dependency was detected.")]
    [InlineData(DaxProperty.CalculatedTableExpression, "1 + 2", "The expression specified in the query is not a valid table expression.")]
    [InlineData(DaxProperty.CalculatedTableExpression, " ", "The expression is empty.")]
    [InlineData(DaxProperty.MeasureExpression, "Sales", "The expression refers to multiple columns.")]
    [InlineData(DaxProperty.MeasureFormatStringExpression, "42", "A Format String Expression must return a scalar value of type String.")]
    [InlineData(DaxProperty.MeasureDetailRowsExpression, "1", "The detail rows expression must return a table.")]
    [InlineData(DaxProperty.CalculationItemExpression, "Sales", "The expression is not a valid scalar expression.")]
    public void Analyze_WrongDax_GivesItsOwnMessage(DaxProperty property, string dax, string message)
    {
        var analysis = Analyze(property, dax);
        Assert.True(analysis.HasError);
        // StartsWith lets the message carry more detail after the shared text.
        Assert.Contains(analysis.Messages, m => m.Type == MessageType.Error && m.Message.StartsWith(message));
    }

    [Fact]
    public void Analyze_FollowsTheChangeEventContract()
    {
        var model = FullModel();
        var margin = (CalculatedColumn)model.Tables["Sales"].Columns["Margin"];
        margin.Expression = "Sales[Amount] * 2";
        // With the type marked inferred and no handler attached, the analyzer sets the column's
        // type itself, here to Double.
        margin.IsDataTypeInferred = true;
        var analyzer = new SemanticAnalyzer(model);
        analyzer.Analyze(new ReferencingObject(margin));
        Assert.Equal(DataType.Double, margin.DataType);

        // A handler that does not apply the change leaves the model out of step: that throws.
        margin.Expression = "Sales[Qty] * 2";
        // Each handler ignores its argument, first for columns and then for calculated tables.
        analyzer.CalculatedColumnChange += (_, e) => { };
        Assert.Throws<TomChangesUnhandledException>(() => analyzer.Analyze(new ReferencingObject(margin), true));
        analyzer.CalculatedTableChange += (_, e) => { };
        Assert.Throws<TomChangesUnhandledException>(() => analyzer.Analyze(new ReferencingObject(model.Tables["Colors"], DaxProperty.CalculatedTableExpression)));

        var removed = model.Tables["Sales"].Measures["Red Total"];
        model.Tables["Sales"].Measures.Remove(removed);
        // A measure already removed from its table can no longer be analysed.
        Assert.Throws<NotSupportedException>(() => analyzer.Analyze(new ReferencingObject(removed, DaxProperty.MeasureExpression)));
    }

    [Fact]
    public void Analyze_Udf_KeepsMetadataOnlyWhileItParses()
    {
        var model = FullModel();
        var analyzer = new SemanticAnalyzer(model);
        var udf = model.Functions[0];
        analyzer.Analyze(new ReferencingObject(udf));
        // The lookup ignores case and returns the name as declared.
        Assert.Equal("AddOne", analyzer.GetUdfMetadata("addone").Name);
        udf.Description = "Adds one";
        // The changed description is read back through GetMetadata after a full analysis.
        analyzer.FullSemanticAnalysis(true);
        Assert.Equal("Adds one", udf.GetMetadata(analyzer).Description);

        udf.Expression = "(x : NUMERIC) => x +";
        // An expression that no longer parses drops the function from the metadata entirely.
        Assert.True(analyzer.Analyze(new ReferencingObject(udf), true).HasError);
        Assert.Null(analyzer.GetUdfMetadata("AddOne"));
        Assert.Empty(analyzer.GetAllUDFs());
    }

    [Fact]
    public void FullSemanticAnalysis_AnalysesEveryObject()
    {
        var model = FullModel();
        var sales = model.Tables["Sales"];
        var broken = new Measure { Name = "Broken", Expression = "SUM(Sales[Missing])" };
        sales.Measures.Add(broken);
        // A relationship from Sales to Sales itself is reported as a model error, not as an object
        // message.
        model.Relationships.Add(new SingleColumnRelationship { FromColumn = sales.Columns["Qty"], ToColumn = sales.Columns["Amount"] });
        model.Tables["Calc"].CalculationGroup.CalculationItems.Add(new CalculationItem { Name = "New" }); // no expression yet
        var analyzer = new SemanticAnalyzer(model);
        analyzer.FullSemanticAnalysis(false);

        // Skip(1) leaves out the first declared DaxProperty member, and every other property must
        // have at least one analysis.
        Assert.Equal(Enum.GetValues<DaxProperty>().Skip(1), analyzer.SemanticAnalyses.Keys.Select(k => k.DaxProperty).Distinct().Order());
        Assert.Equal(1f, analyzer.Progress);
        // Only the broken measure gives an object message, so neither the empty item nor the self
        // relationship adds one.
        var message = Assert.Single(analyzer.ObjectMessages);
        Assert.Equal(new ReferencingObject(broken, DaxProperty.MeasureExpression), message.ReferencingObject);
        Assert.Contains("same table", Assert.Single(analyzer.ModelErrorMessages).Message);
    }

    [Fact]
    public void Cycles_AreReportedAndForgottenOnceMended()
    {
        var model = ExampleModel.Create();
        // A and B each reference the other, so analysing either one meets the loop.
        var (a, b) = (new Measure { Name = "A", Expression = "[B] + 1" }, new Measure { Name = "B", Expression = "[A] + 1" });
        model.Tables["Sales"].Measures.Add(a);
        model.Tables["Sales"].Measures.Add(b);
        var analyzer = new SemanticAnalyzer(model);
        analyzer.FullSemanticAnalysis(false);
        Assert.Contains("circular", analyzer.GetSemanticAnalysis(new ReferencingObject(a, DaxProperty.MeasureExpression)).Messages[0].Message);

        b.Expression = "1";
        // Reanalysing B once its loop is gone clears the messages for both measures.
        analyzer.Analyze(new ReferencingObject(b, DaxProperty.MeasureExpression), true);
        Assert.Empty(analyzer.ObjectMessages);

        // F and G, defined in the query, call each other, and the query analysis must report the
        // cycle.
        var query = analyzer.AnalyzeQuery("DEFINE FUNCTION F = (x) => G(x) FUNCTION G = (x) => F(x) EVALUATE {F(1)}");
        Assert.Contains(query.Messages, m => m.Message == "A circular dependency was detected.");

        // Model functions that call each other by names in other letter case.
        model.Functions.Add(new Function { Name = "FA", Expression = "(x) => fb(x)" });
        model.Functions.Add(new Function { Name = "FB", Expression = "(x) => fa(x)" });
        analyzer.AllowUDFs = true;
        // The lower-case calls fb and fa still resolve to FB and FA, so the loop is found.
        Assert.Contains("circular", Assert.Single(analyzer.AnalyzeQuery("EVALUATE {FA(1)}").Messages).Message);

        // A cycle under one reference leaves the next, acyclic, reference of the same formula alone.
        var sales = model.Tables["Sales"];
        // CA and CB form a loop, CC reads CA and the acyclic CD, and CX reads only CC.
        foreach (var (name, dax) in new[] { ("CA", "Sales[CB] + 1"), ("CB", "Sales[CA] + 1"), ("CC", "Sales[CA] + Sales[CD]"), ("CD", "Sales[Qty] + 1"), ("CX", "Sales[CC]") })
            sales.Columns.Add(new CalculatedColumn { Name = name, Expression = dax });
        analyzer.Analyze(new ReferencingObject((CalculatedColumn)sales.Columns["CX"]));
        // Neither analysing CX nor a measure over CX may blame CD, which lies outside the loop.
        Assert.DoesNotContain(analyzer.ObjectMessages, m => m.Message.Contains("[CD]"));
        Assert.DoesNotContain(AstHelper.BuildMeasure(model, sales, "SUM(Sales[CX])").Messages, m => m.Message.Contains("[CD]"));
    }

    [Fact]
    public void FullSemanticAnalysisBackground_RaisesEventsAndCanBeCancelled()
    {
        var analyzer = new SemanticAnalyzer(FullModel());
        var events = new List<string>();
        analyzer.FullSemanticAnalysisStarted += (_, _) => events.Add("started");
        // The completed handler records whether the run was cancelled.
        analyzer.FullSemanticAnalysisCompleted += (_, e) => events.Add(e.Cancelled ? "cancelled" : "completed");
        analyzer.FullSemanticAnalysisBackground();
        analyzer.WaitForCompletion();
        Assert.Equal(["started", "completed"], events);
        Assert.False(analyzer.AnalysisInProgress);
        Assert.Equal(1f, analyzer.Progress);
        Assert.Equal(20, analyzer.SemanticAnalyses.Count);

        // Cancelled as soon as it starts: nothing is analysed; the next run starts afresh.
        analyzer.FullSemanticAnalysisStarted += (_, _) => analyzer.Cancel();
        // The added Started handler runs after the first one, so started is still logged before
        // the run is cancelled.
        analyzer.FullSemanticAnalysisBackground();
        analyzer.WaitForCompletion();
        Assert.Equal("cancelled", events[^1]);
        // A cancelled run leaves no analyses rather than a partial set.
        Assert.Empty(analyzer.SemanticAnalyses);
        analyzer.FullSemanticAnalysis(false);
        // The synchronous rerun reaches the same count as the background run.
        Assert.Equal(20, analyzer.SemanticAnalyses.Count);
    }

    [Fact]
    public void AnalyzeQuery_DefineEvaluateOrderByStartAt()
    {
        // The query uses every DEFINE kind once, plus ORDER BY, START AT and a second EVALUATE.
        // The two START AT values match the two ORDER BY keys.
        const string query = """
            DEFINE
                FUNCTION Twice = (x : NUMERIC) => x * 2
                MEASURE Sales[Q Total] = Twice([Total])
                VAR MinAmt = 10
                TABLE Colors2 = VALUES(Product[Color])
                COLUMN Sales[Big] = Sales[Amount] > MinAmt
            EVALUATE SUMMARIZECOLUMNS(Product[Color], Sales[Big], "Q", [Q Total])
            ORDER BY Product[Color] DESC, Sales[Big]
            START AT "Red", TRUE
            EVALUATE Colors2
            """;
        var analysis = new SemanticAnalyzer(ExampleModel.Create()) { AllowUDFs = true }.AnalyzeQuery(query);
        Assert.Empty(analysis.Messages);
        // The analysis gives a table result and a QueryNode root for the whole query.
        Assert.True(analysis.EvaluationResult.IsTable);
        Assert.IsType<QueryNode>(analysis.SemanticTree);

        // Without AllowUDFs a query FUNCTION is only warned about.
        Assert.Equal(MessageType.Warning, Assert.Single(new SemanticAnalyzer(ExampleModel.Create()).AnalyzeQuery(query).Messages).Type);

        // The analyzer's error settings reach the query.
        var quiet = new SemanticAnalyzer(ExampleModel.Create());
        // The with expression copies ErrorSettings with one flag changed, so the unused variable x
        // raises no warning.
        quiet.ErrorSettings = quiet.ErrorSettings with { ShowWarningUnusedVariable = false };
        Assert.Empty(quiet.AnalyzeQuery("EVALUATE VAR x = 1 RETURN {2}").Messages);
    }

    /// <summary>
    /// The cases are a measure over a missing column, more START AT values than ORDER BY keys, a
    /// scalar where a table is needed, and a column that reads itself. Each must give exactly one
    /// message.
    /// </summary>
    [Theory]
    [InlineData("DEFINE MEASURE Sales[Bad] = SUM(Sales[Nope]) EVALUATE ROW(\"x\", [Bad])", "Column [Nope] cannot be found on table 'Sales'.")]
    [InlineData("EVALUATE Sales ORDER BY Sales[Amount] START AT 1, 2", "The number of expressions specified in the START AT clause cannot be greater")]
    [InlineData("EVALUATE 1", "The expression specified in the query is not a valid table expression.")]
    [InlineData("DEFINE COLUMN Sales[A] = Sales[A] + 1 EVALUATE Sales", "A circular dependency was detected.")]
    public void AnalyzeQuery_WrongQuery_GivesItsMessage(string query, string message)
    {
        var analysis = new SemanticAnalyzer(ExampleModel.Create()).AnalyzeQuery(query);
        Assert.True(analysis.HasError);
        Assert.StartsWith(message, Assert.Single(analysis.Messages).Message);
    }

    [Fact]
    public void DependenciesAndReferences_LinkMeasuresAndColumns()
    {
        var model = ExampleModel.Create();
        var sales = model.Tables["Sales"];
        var (total, red, color) = (sales.Measures["Total"], sales.Measures["Red Total"], model.Tables["Product"].Columns["Color"]);
        var analyzer = new SemanticAnalyzer(model);
        analyzer.FullSemanticAnalysis(false);

        var dependencies = analyzer.GetDependencies(new ReferencingObject(red, DaxProperty.MeasureExpression));
        // Dependencies look forward from Red Total, while references look back from a column or
        // measure to the objects whose DAX uses it.
        Assert.Contains(total, dependencies.Keys);
        Assert.Contains(color, dependencies.Keys);
        Assert.Equal([new ReferencingObject(red, DaxProperty.MeasureExpression)], analyzer.GetReferences(color).Keys);
        Assert.Equal([new ReferencingObject(red, DaxProperty.MeasureExpression)], analyzer.GetReferences(total).Keys);
        // Product[Key] is used by no expression, so it has no references.
        Assert.Empty(analyzer.GetReferences(model.Tables["Product"].Columns["Key"]));
        analyzer.AggregateReferenceStatistics();
        // Only Red Total uses Total directly, so the direct count is 1.
        Assert.Equal(1, analyzer.ReferenceStats[total].DirectReferences);
    }

    [Fact]
    public void ReferenceStats_CountIndirectUsesAndStopAtCycles()
    {
        var model = ExampleModel.Create();
        var sales = model.Tables["Sales"];
        sales.Measures.Add(new Measure { Name = "Double Red", Expression = "[Red Total] * 2 + [Total]" });
        sales.Measures.Add(new Measure { Name = "A", Expression = "[B] + 1" });
        sales.Measures.Add(new Measure { Name = "B", Expression = "[A] + 1" });
        var analyzer = new SemanticAnalyzer(model);
        analyzer.FullSemanticAnalysis(false);
        analyzer.AggregateReferenceStatistics();

        var stats = analyzer.ReferenceStats[sales.Measures["Total"]];
        // Total is used directly by Red Total and Double Red, giving 2, and once indirectly
        // through Double Red's use of Red Total, giving 1.
        Assert.Equal((2, 1), (stats.DirectReferences, stats.IndirectReferences));
        // A is used only by B, so it counts 1 direct reference, and counting stops instead of
        // going round the loop.
        Assert.Equal(1, analyzer.ReferenceStats[sales.Measures["A"]].DirectReferences);
    }

    [Fact]
    public void SynchronizeCalculatedTableMetadata_KeepsColumnsInStepWithDax()
    {
        var model = ExampleModel.Create();
        var colors = new Table { Name = "Colors" };
        var source = new CalculatedPartitionSource { Expression = Summarize };
        colors.Partitions.Add(new Partition { Name = "Colors", Source = source });
        model.Tables.Add(colors);
        var analyzer = new SemanticAnalyzer(model);
        var changes = new List<CalculatedTableChangeEventArgs>();
        // The recording handler calls Apply itself, since a handler that leaves the change
        // unapplied makes Analyze throw.
        EventHandler<CalculatedTableChangeEventArgs> record = (_, e) => { changes.Add(e); e.Apply(); };
        analyzer.CalculatedTableChange += record;

        analyzer.SynchronizeCalculatedTableMetadata();
        // SUMMARIZE gives the Color grouping column and the Amt column, and both are created in
        // one change.
        Assert.Equal(["Color:String", "Amt:Double"], colors.Columns.Select(c => $"{c.Name}:{c.DataType}"));
        Assert.Equal(2, Assert.Single(changes).ToBeCreated.Count);

        // Without a handler the analyzer applies the change itself; a name the user gave is kept.
        analyzer.CalculatedTableChange -= record;
        var amt = (CalculatedTableColumn)colors.Columns["Amt"];
        amt.Name = "Sold";
        amt.IsNameInferred = false;
        // The new DAX drops Color, groups by Key and makes Amt an integer count.
        source.Expression = "SUMMARIZE(Sales, Product[Key], \"Amt\", COUNTROWS(Sales))";
        analyzer.Analyze(new ReferencingObject(colors, DaxProperty.CalculatedTableExpression), true);
        // Amt keeps its user name Sold and its place while its type follows COUNTROWS, Color is
        // removed, and Key is added after it.
        Assert.Equal(["Sold:Int64", "Key:Int64"], colors.Columns.Select(c => $"{c.Name}:{c.DataType}"));
    }
}
