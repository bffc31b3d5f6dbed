/*
 * Walks an ANTLR DAX parse tree, builds the analyzer's node tree, and checks it against a Tabular
 * model. Each Visit override wraps a context in a node through CreateAndVisitAst, which keeps
 * NodeStack, the current rule and the local-context list in step. Nodes call back to push and pop
 * rules, row, filter and transition contexts, and variable scopes, always in reverse order.
 * Measure, KPI, format-string and UDF bodies are parsed and visited in place with ExpansionDepth
 * raised. Errors and warnings go to Settings.ErrorHandler, subject to a suppression counter and
 * rerouting to the enclosing UDF call.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Syntax;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dax.Analyzer.Ast.Visitor;
internal class DaxVisitor : DaxParserBaseVisitor<DaxBaseNode>
{
    /// <summary>
    /// Reports MultipleColumns on the given context and returns false when the result is not
    /// scalar. The caller decides whether to continue. The error is still subject to
    /// ShouldSuppressErrors and UDF rerouting in ReportSemanticError.
    /// </summary>
    public bool Assert_IsScalar(DaxResult result, ParserRuleContext context)
    {
        var isValid = true;
        if (!result.IsScalar)
        {
            SemanticError(SemanticErrors.MultipleColumns, context);
            isValid = false;
        }

        return isValid;
    }

    /// <summary>
    /// Linear search of DdlObjects for a table entry whose name matches under
    /// DaxObjectNameComparison.EqualsI. When names repeat, the first declared entry wins. Returns
    /// null when nothing matches.
    /// </summary>
    public DdlObjectNode? GetDdlTable(string tableName)
    {
        return DdlObjects.FirstOrDefault(obj =>
            obj.ObjectType == ObjectType.Table && DaxObjectNameComparison.EqualsI(obj.Name, tableName));
    }

    /// <summary>
    /// Both the owning table name and the column name must match. A column with the right name on a
    /// different table is not returned.
    /// </summary>
    public DdlObjectNode? GetDdlColumn(string tableName, string columnName)
    {
        return DdlObjects.FirstOrDefault(obj =>
            obj.ObjectType == ObjectType.Column && DaxObjectNameComparison.EqualsI(obj.TableName, tableName) &&
            DaxObjectNameComparison.EqualsI(obj.Name, columnName));
    }

    public DdlObjectNode? GetDdlMeasure(string measureName)
    {
        return DdlObjects.FirstOrDefault(obj =>
            obj.ObjectType == ObjectType.Measure && DaxObjectNameComparison.EqualsI(obj.Name, measureName));
    }

    /// <summary>
    /// Unlike the other DDL getters, this one filters by runtime type (DdlUdfNode) rather than by
    /// ObjectType, and it matches on FunctionName.
    /// </summary>
    public DdlUdfNode? GetDdlFunction(string functionName)
    {
        return DdlObjects.OfType<DdlUdfNode>().FirstOrDefault(obj =>
            DaxObjectNameComparison.EqualsI(obj.FunctionName, functionName));
    }

    #region evaluation rule getters

    /// <summary>
    /// These getters assume RuleStack is never empty. The constructor pushes a base Expression
    /// rule, so this holds as long as pops stay balanced with pushes.
    /// </summary>
    internal EvaluationRuleType CurrentRuleType => RuleStack.Peek().Type;
    internal bool IsFilterRule => CurrentRule.IsFilterRule();
    internal EvaluationRule CurrentRule => RuleStack.Peek();
    /// <summary>
    /// Returns the current rule only when it is Filter or FilterNonVisual. For any other rule type
    /// it returns null, so callers can test for a filter argument in one step.
    /// </summary>
    internal EvaluationRule? CurrentFilterRule
    {
        get
        {
            var currentRuleType = CurrentRule?.Type;
            return currentRuleType is EvaluationRuleType.Filter or EvaluationRuleType.FilterNonVisual
                ? CurrentRule
                : null;
        }
    }

    internal bool CheckForContextTransitions
    {
        get
        {
            // A direct argument of a filter-removal function never counts as a context transition,
            // whatever rules are on the stack.
            if (CurrentNode.Parent is IFunctionNode filterFunction && filterFunction.IsFilterRemovalFunction())
                return false;

            // Check if we are inside a row scope by going up the rule stack until we find a filter rule, then checking if the rule above that is a row scope
            return RuleStack
                .TakeWhile(r => r.Type != EvaluationRuleType.Filter && r.Type != EvaluationRuleType.FilterNonVisual)
                .Any(r => r.Type == EvaluationRuleType.Expression);
        }
    }

    /// <summary>
    /// Maps a rule type to its EvaluationRule instance. The Filter rule also reads
    /// AllowMultipleColumnPredicates from Settings. Types with no case here push nothing, so a
    /// caller must not pop after such a push. Grouping, visual-shape, aggregate-over-group and
    /// iterator rules have their own push methods.
    /// </summary>
    internal void PushRule(EvaluationRuleType ruleType, bool suppressColumnNotInRowContextError = false, CalendarRef calendarRefs = CalendarRef.NotAllowed)
    {
        switch (ruleType)
        {
            case EvaluationRuleType.Expression:
                RuleStack.Push(EvaluationRule.GetExpressionRule(suppressColumnNotInRowContextError, calendarRefs));
                break;
            case EvaluationRuleType.Aggregate:
                RuleStack.Push(EvaluationRule.Aggregate);
                break;
            case EvaluationRuleType.Filter:
                RuleStack.Push(EvaluationRule.Filter(Settings.AllowMultipleColumnPredicates, calendarRefs));
                break;
            case EvaluationRuleType.FilterNonVisual:
                RuleStack.Push(EvaluationRule.FilterNonVisual);
                break;
            case EvaluationRuleType.IgnoreRowContext:
                RuleStack.Push(EvaluationRule.IgnoreRowContext(calendarRefs));
                break;
            case EvaluationRuleType.SummarizeColumnsArguments:
                RuleStack.Push(EvaluationRule.SummarizeColumnsArguments);
                break;
            case EvaluationRuleType.Keyword:
                RuleStack.Push(EvaluationRule.Keyword);
                break;
            case EvaluationRuleType.Related:
                RuleStack.Push(EvaluationRule.Related);
                break;
            case EvaluationRuleType.ColumnName:
                RuleStack.Push(EvaluationRule.ColumnName);
                break;
            case EvaluationRuleType.NameOf:
                RuleStack.Push(EvaluationRule.NameOf);
                break;
        }
    }
    #endregion
    /// <summary>
    /// Three cases are handled. For a model table, a TOM-backed column must belong to its Columns
    /// collection. A query-scoped column must be declared on that same table. Any other column
    /// gives false. Names that are not model tables fall back to query-scoped tables.
    /// </summary>
    internal bool TableContainsColumn(string tableName, DaxColumn column)
    {
        var table = Model.Tables.Find(tableName);
        if (table != null)
        {
            if (column.TomColumn is not null)
                return table.Columns.Contains(column.TomColumn);
            if (column.IsQueryScopedColumn)
            {
                if (column.ExtensionColumnExpression is ColumnDeclarationNode queryScopedColumn)
                    return queryScopedColumn.Table == table;
            }
            return false;
        }
        else
        {
            return QueryScopedTables.Get(tableName, out var queryScopedTable) &&
                   queryScopedTable.Columns.Contains(column);
        }
    }
    #region checkpoint

    internal void SetCheckpoint() { }

    #endregion

    #region virtual tables 

    /// <summary>
    /// The grouping rule carries the input table and its related-column references, so
    /// grouping-column checks below it can see which columns are allowed.
    /// </summary>
    internal void PushGroupingRule(DaxResult inputTable, RelatedColumnRefs relatedColumnRefs)
    {
        RuleStack.Push(EvaluationRule.GroupingRule(inputTable, relatedColumnRefs));
    }

    internal void PushVisualShapeRule(DaxResult table)
    {
        RuleStack.Push(EvaluationRule.VisualShapeRule(table));
    }

    internal void PushAggOverCurrentGroup(DaxResult inputTable)
    {
        RuleStack.Push(EvaluationRule.AggOverCurrentGroup(inputTable));
    }

    internal void PushIterator()
    {
        RuleStack.Push(EvaluationRule.Iterator);
    }

    internal EvaluationRule PopRule()
    {
        return RuleStack.Pop();
    }

    /// <summary>
    /// Pops rules until exactly depth remain. A caller can record RuleStackDepth before a visit and
    /// unwind any rules left behind, for example after an error. If depth is already at or above
    /// the count, nothing is popped.
    /// </summary>
    internal void RestoreRuleDepth(int depth)
    {
        while (RuleStack.Count > depth)
            PopRule();
    }

    /// <summary>
    /// Returns the first GroupByExpression rule in the stack's enumeration order, even when other
    /// rules sit between it and the current one. Returns null when none is present.
    /// </summary>
    internal EvaluationRule? EffectiveGroupByExpressionRule
    {
        get
        {
            foreach (var rule in RuleStack)
            {
                if (rule.Type == EvaluationRuleType.GroupByExpression) return rule;
            }

            return null;
        }
    }

    #endregion

    #region current nodes

    /// <summary>
    /// When the node stack is empty, a fresh UnknownNode is returned on every call. Error flags set
    /// on it are therefore not kept anywhere.
    /// </summary>
    internal DaxBaseNode CurrentNode => NodeStack.Count > 0 ? NodeStack.Peek() : new UnknownNode(null, 0, 0);

    #endregion

    #region references

    /// <summary>
    /// Global switch ANDed with each request's own flag. When false, RequestColumn, RequestMeasure
    /// and similar calls skip the dependency resolver and return placeholder results.
    /// </summary>
    internal bool NeedsTypeInformation { get; set; } = true;

    #endregion

    #region expanded expressions

    /// <summary>
    /// Holds the names of measures, KPI parts and format strings currently being expanded.
    /// Re-entering a name already on the stack signals a circular dependency.
    /// </summary>
    readonly Stack<string> expandedStack = new Stack<string>();

    #endregion

    #region model sources

    /// <summary>
    /// Caches one DaxSource per owner and property pair, so repeated expansions of unchanged model
    /// text reuse the same source object.
    /// </summary>
    private readonly Dictionary<(object Owner, DaxProperty Property), DaxSource> modelSources = new ();

    #endregion

    /// <summary>
    /// Lazily created on first read. It prefers the cache held by a
    /// SemanticAnalyzerDependencyResolver, otherwise builds one from Model and the error handler.
    /// The setter replaces it, and assigning null makes the next read rebuild it.
    /// </summary>
    public IModelStructureCache ModelStructureCache
    {
        get
        {
            if(_modelStructureCache is null)
            {
                _modelStructureCache = (Settings.DependencyResolver as SemanticAnalyzerDependencyResolver)?.StructureCache
                    ?? new ModelStructureCache(Model, Settings.ErrorHandler);
            }
            return _modelStructureCache;
        }
        set
        {
            _modelStructureCache = value;
        }
    }
    private IModelStructureCache? _modelStructureCache;

    // Visitor settings
    public DaxVisitorSettings Settings { get; private set; } = new ();

    #region CST visitors

    public override DaxBaseNode VisitQueryExpr([NotNull] DaxParser.QueryExprContext context) => CreateAndVisitAst<DaxParser.QueryExprContext, QueryNode>(context, new QueryNode());

    /// <summary>
    /// Delegates to VisitUdfExpr when a UDF body is present. A wrapper with no body becomes an
    /// UnknownNode.
    /// </summary>
    public override DaxBaseNode VisitUdfObjectExpr(DaxParser.UdfObjectExprContext context)
    {
        if (context.udfExpr() is { } udfContext)
            return VisitUdfExpr(udfContext);
        return new UnknownNode(this, context);
    }

    /// <summary>
    /// Saves and restores the enclosing definition node, so nested UDF definitions keep
    /// UdfExpression and UdfDefinitionNode correct once the inner one finishes.
    /// </summary>
    public override DaxBaseNode VisitUdfExpr([NotNull] DaxParser.UdfExprContext context)
    {
        var previousNode = _udfDefinitionNode;
        _udfDefinitionNode = new UdfDefinitionNode();
        var result = CreateAndVisitAst<DaxParser.UdfExprContext, UdfDefinitionNode>(context, _udfDefinitionNode);
        _udfDefinitionNode = previousNode;
        return result;
    }

    public override DaxBaseNode VisitUdfParam([NotNull] DaxParser.UdfParamContext context) => CreateAndVisitAst<DaxParser.UdfParamContext, UdfParamDefinitionNode>(context, new UdfParamDefinitionNode());
    public override DaxBaseNode VisitDdlExpr([NotNull] DaxParser.DdlExprContext context) => CreateAndVisitAst<DaxParser.DdlExprContext, DdlNode>(context, new DdlNode());

    public override DaxBaseNode VisitDdlCalcItemDeclaration([NotNull] DaxParser.DdlCalcItemDeclarationContext context) => CreateAndVisitAst<DaxParser.DdlCalcItemDeclarationContext, DdlCalcItemNode>(context, new DdlCalcItemNode());

    public override DaxBaseNode VisitCalcShortcutExpr([NotNull] DaxParser.CalcShortcutExprContext context) => CreateAndVisitAst<DaxParser.CalcShortcutExprContext, CalcShortcutNode>(context, new CalcShortcutNode());

    /// <summary>
    /// Three outcomes are possible. Input that starts at end-of-file yields a blank scalar. An
    /// inner expression is visited directly without a wrapper node. Otherwise a LiteralNode spans
    /// the context, using Start when Stop is null.
    /// </summary>
    public override DaxBaseNode VisitObjectExpr([NotNull] DaxParser.ObjectExprContext context)
    {
        // Handle empty expressions
        if (context.Start.Type == DaxParser.Eof)
            return new UnknownNode(this, context) { Result = DaxResult.ScalarFactory.Blank() };

        if (context.expr() is { } innerContext)
            return Visit(innerContext);

        return new LiteralNode()
        {
            FromChar = context.Start.StartIndex,
            ToChar = (context.Stop ?? context.Start).StopIndex,
        };
    }

    /// <summary>
    /// Expands one KPI expression (target, trend or status) in the measure's table as home table.
    /// Unlike VisitExpandedMeasure, re-entering the same KPI part throws
    /// CircularDependencyException instead of reporting an error node. Any error inside is reported
    /// once more as RefKpiError at the referencing context.
    /// </summary>
    public virtual DaxBaseNode VisitExpandedKpiExpression(KPI kpi, KpiProperty kpiProperty, DaxParser.ColumnOrMeasureContext context)
    {
        DaxBaseNode? expression = default;
        var hasError = false;

        var expressionName = kpi.GetName(kpiProperty);
        if (expandedStack.Contains(expressionName))
            throw new CircularDependencyException(expandedStack);

        expandedStack.Push(expressionName);

        switch (kpiProperty)
        {
            case KpiProperty.Target:
                expression = VisitExpandedExpression(
                    GetModelSource(kpi, DaxProperty.KpiTargetExpression, kpi.TargetExpression),
                    new VirtualTable(kpi.Measure.Table),
                    context, out hasError);
                break;
            case KpiProperty.Trend:
                expression = VisitExpandedExpression(
                    GetModelSource(kpi, DaxProperty.KpiTrendExpression, kpi.TrendExpression),
                    new VirtualTable(kpi.Measure.Table),
                    context, out hasError);
                break;
            case KpiProperty.Status:
                expression = VisitExpandedExpression(
                    GetModelSource(kpi, DaxProperty.KpiStatusExpression, kpi.StatusExpression),
                    new VirtualTable(kpi.Measure.Table),
                    context, out hasError);
                break;
        }

        if (hasError)
            ReportSemanticError(SemanticErrors.RefKpiError, new ReferencingObject(kpi, kpiProperty), context, kpiProperty.GetDisplayString(), kpi.Measure.Name);

        expandedStack.Pop();

        return expression!;
    }

    [Localizable(false)]
    public virtual DaxBaseNode VisitExpandedMeasure(Microsoft.AnalysisServices.Tabular.Measure measure, DaxParser.ColumnOrMeasureContext context)
    {
        var measureName = measure.Name;
        if (expandedStack.Contains(measureName))
        {
            SemanticError(SemanticErrors.CircularDependencyDetailed, context, '[' + expandedStack.Peek() + ']', '[' + measure.Name + ']');
            return new MeasureRefNode(this, context, measure, ReferenceType.Measure);
        }
            

        expandedStack.Push(measureName);

        var expression = VisitExpandedExpression(
            GetModelSource(measure, DaxProperty.MeasureExpression, measure.Expression),
            new VirtualTable(measure.Table),
            context, out var hasError);

        expandedStack.Pop();

        if (hasError)
            ReportSemanticError(SemanticErrors.RefMeasureError, new ReferencingObject(measure, DaxProperty.MeasureExpression), context, measure.Name);

        return expression;
    }

    /// <summary>
    /// A measure without a format-string definition is expanded as empty text, which
    /// VisitObjectExpr turns into a blank result. A repeated format-string name throws
    /// CircularDependencyException.
    /// </summary>
    public virtual DaxBaseNode VisitExpandedMeasureFormatString(Microsoft.AnalysisServices.Tabular.Measure measure, DaxParser.ColumnOrMeasureContext context)
    {
        var formatStringName = measure.GetFormatStringName();
        if (expandedStack.Contains(formatStringName))
            throw new CircularDependencyException(expandedStack);

        expandedStack.Push(formatStringName);

        var expression = VisitExpandedExpression(
            GetModelSource(measure, DaxProperty.MeasureFormatStringExpression, measure.FormatStringDefinition?.Expression ?? string.Empty),
            new VirtualTable(measure.Table),
            context, out var hasError);
        
        if (hasError)
            ReportSemanticError(SemanticErrors.RefFormatStringError, new ReferencingObject(measure, DaxProperty.MeasureFormatStringExpression), context, measure.Name);

        expandedStack.Pop();

        return expression;
    }

    #endregion



    /// <summary>
    /// Returns true at once inside a visual shape. Otherwise visual calculations are allowed only
    /// within a UDF definition or invocation, and only if no enclosing UdfDefinitionNode on the
    /// node stack refuses the visual flag. DisallowVisualCalculation blocks every case except an
    /// active visual shape.
    /// </summary>
    internal bool CheckCanUseVisualCalc()
    {
        if (VisualShape is not null)
            return true;

        if (DisallowVisualCalculation)
            return false;

        if (!InsideUdfInvocation && !UdfExpression)
            return false;

        foreach (var node in NodeStack)
        {
            if (node is UdfDefinitionNode n && !n.FlagVisual())
                return false;
        }

        return true;
    }

    /// <summary>
    /// Mirror of CheckCanUseVisualCalc. A visual shape always forbids non-visual references. Plain
    /// expressions outside UDFs always allow them. Inside UDFs, each enclosing definition must
    /// accept the non-visual flag.
    /// </summary>
    internal bool CheckCanUseNonVisualCalc()
    {
        if (VisualShape != null)
            return false;

        if (!InsideUdfInvocation && !UdfExpression)
            return true;

        foreach (var node in NodeStack)
        {
            if (node is UdfDefinitionNode n && !n.FlagNonVisual())
                return false;
        }

        return true;
    }

    /// <summary>
    /// True inside a visual shape, or when some enclosing UDF definition is declared in Visual
    /// mode. Unlike CheckCanUseVisualCalc, this only reads modes and does not set any flags.
    /// </summary>
    internal bool VisualCalculation
    {
        get
        {
            if (VisualShape != null)
                return true;

            if (InsideUdfInvocation || UdfExpression)
                return NodeStack.Any(n => n is UdfDefinitionNode u && u.VisualCalculationMode == VisualCalculationMode.Visual);

            return false;
        }
    }

    internal bool DisallowVisualCalculation { get; init; }
    internal TableDeclarationNode? VisualShape { get; private set; }

    internal void SetVisualShape(TableDeclarationNode tableDeclaration)
    {
        VisualShape = tableDeclaration;
    }

    internal void UnsetVisualShape()
    {
        VisualShape = null;
    }

    /// <summary>
    /// Swaps HomeTable for the duration of the visit and restores it afterwards. Raising
    /// ExpansionDepth makes the AddReference methods skip recording, so references inside expanded
    /// bodies are not attributed to the outer expression.
    /// </summary>
    internal virtual DaxBaseNode VisitExpanded(VirtualTable homeTable, IParseTree cst, out bool hasError)
    {
        ExpansionDepth++;
        var previousHomeTable = HomeTable;
        HomeTable = homeTable;
        var result = Visit(cst);
        HomeTable = previousHomeTable;
        hasError = result.HasError;
        ExpansionDepth--;
        return result;
    }

    /// <summary>
    /// Always parses with the US locale and tags the tree with its source. Model-object sources
    /// enter a model scope, which makes InQueryScope false, so query-scoped declarations are not
    /// visible inside model expressions.
    /// </summary>
    internal virtual DaxBaseNode VisitExpandedExpression(DaxSource source, VirtualTable homeTable, DaxParser.ColumnOrMeasureContext context, out bool hasError)
    {
        var parsedResult = DaxParserHelper.ParseExpression(source.Text, DaxLocale.US);
        parsedResult.Cst.SetSource(source);
        EnterObjectScope(source.Kind == DaxSourceKind.ModelObject);
        var result = VisitExpanded(homeTable, parsedResult.Cst, out hasError);
        ExitObjectScope();
        return result;
    }

    /// <summary>
    /// Null text is stored as empty. A cached source is replaced when the text differs. For
    /// example, a measure edited from 1 to 2 gets a new DaxSource, while a second expansion of the
    /// same text gets the cached one.
    /// </summary>
    internal DaxSource GetModelSource(object owner, DaxProperty property, string? text)
    {
        text ??= string.Empty;
        if (!modelSources.TryGetValue((owner, property), out var source) || source.Text != text)
            modelSources[(owner, property)] = source = new DaxSource(DaxSourceKind.ModelObject, text, owner, property);
        return source;
    }

    #region query scope

    public List<MeasureDeclarationNode> QueryScopedMeasures = new List<MeasureDeclarationNode>();

    public List<TableDeclarationNode> QueryScopedTables = new List<TableDeclarationNode>();
    public List<ColumnDeclarationNode> QueryScopedColumns = new List<ColumnDeclarationNode>();
    public List<FunctionDeclarationNode> QueryScopedFunctions = new List<FunctionDeclarationNode>();

    #endregion

    #region ddl

    /// <summary>
    /// DDL declarations available for lookup by GetDdlTable, GetDdlColumn, GetDdlMeasure and
    /// GetDdlFunction. RequestUdf checks DDL functions before query-scoped and model functions.
    /// </summary>
    public List<DdlObjectNode> DdlObjects = new List<DdlObjectNode>();
    internal Stack<DdlObjectNode> VisitedDdlObjects = new Stack<DdlObjectNode>();

    #endregion

    /// <summary>
    /// Query-scoped objects currently being visited. RequestUdf treats a call to a UDF on this
    /// stack as a circular dependency.
    /// </summary>
    internal Stack<IQueryScopedObject> VisitedQueryScopedObjects = new Stack<IQueryScopedObject>();

    /// <summary>
    /// References are used for {CanBeVisual} functions and visual shape validation.
    /// </summary>
    internal DaxDependencies References = new DaxDependencies();

    #region evaluation contexts

    /// <summary>
    /// Stack of row, filter and transition contexts. Each push through the Push helpers below is
    /// mirrored in NextLocalContexts and must be undone by the matching Pop helper.
    /// </summary>
    internal Stack<AbstractContext> EvaluationContext { get; } = new();

    /// <summary>
    /// Contexts pushed while the current node is being visited. CreateAndVisitAst gives each node a
    /// fresh list and restores the parent's list afterwards.
    /// </summary>
    internal List<AbstractContext> NextLocalContexts { get; private set; } = new();

    #endregion evaluation contexts

    #region variable scopes

    internal Stack<VariableScope> VariableScopes { get; } = new Stack<VariableScope>();
    /// <summary>
    /// Scopes set aside by RestorePreUdfScope while a UDF body is visited. RestoreUdfScope puts
    /// them back.
    /// </summary>
    private readonly Stack<VariableScope> ignoredScopes = new Stack<VariableScope>();

    /// <summary>
    /// One flag per EnterObjectScope call, true for model-object sources. Only the top flag affects
    /// InQueryScope.
    /// </summary>
    private readonly Stack<bool> modelScopes = new Stack<bool>();
    private readonly Stack<bool> ignoredModelScopes = new Stack<bool>();

    #endregion

    #region evaluation rule stack

    protected readonly EvaluationRuleStack RuleStack = new EvaluationRuleStack();

    #endregion

    #region node stack

    protected internal readonly Stack<DaxBaseNode> NodeStack = new();

    #endregion

    /// <summary>
    /// Each entry holds sibling parameter names that a UDF default expression may not reference.
    /// Only the innermost set is checked.
    /// </summary>
    private readonly Stack<HashSet<string>> _udfDefaultExpressionScopes = new();

    /// <summary>
    /// Pushing the initial contexts in reverse enumeration order leaves the first enumerated
    /// context on top of EvaluationContext. When the initial context has a root node, that node
    /// becomes CurrentNode and the contexts are not added to NextLocalContexts. The base Expression
    /// rule is pushed last, so CurrentRule is always available.
    /// </summary>
    public DaxVisitor(EvaluationContext? initialContext, DaxVisitorSettings settings)
    {
        Settings = settings;

        // Populate the initial evaluation and local context with objects from the evaluation context
        if (initialContext is { })
        {
            initialContext.Visitor = this;

            // Push the context root node onto the node stack.
            if (initialContext.Node != null)
            {
                NodeStack.Push(initialContext.Node);
            }

            foreach (var ctx in initialContext.Reverse())
            {
                if (initialContext.Node == null)
                    PushContext(ctx);
                EvaluationContext.Push(ctx);
            }
        }

        PushRule(EvaluationRuleType.Expression, false);
    }

    internal int RuleStackDepth => RuleStack.Count;
    internal VirtualTable? HomeTable { get; set; }

    public Microsoft.AnalysisServices.Tabular.Model Model { get; init; }

    internal UdfDefinitionNode? UdfDefinitionNode => _udfDefinitionNode;

    internal bool UdfExpression => _udfDefinitionNode != null;

    /// <summary>
    /// True only for the body node directly under the UDF definition, not for deeper descendants.
    /// </summary>
    internal bool IsTopLevelUdfExpression(DaxBaseNode node)
    {
        return UdfExpression && node.Parent is UdfDefinitionNode;
    }

    /// <summary>
    /// The visual-calculation check runs before the early return, so misuse is reported even inside
    /// expansions. Recording is skipped during expansion or UDF invocation (ExpansionDepth &gt; 0)
    /// and for pass-by-ref parameter arguments.
    /// </summary>
    internal void AddReference(Microsoft.AnalysisServices.Tabular.Measure measure, ParserRuleContext context, bool fullyQualified)
    {
        if (!CheckCanUseNonVisualCalc())
            SemanticError(SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(measure, context, fullyQualified, false);
    }

    internal void AddReference(Microsoft.AnalysisServices.Tabular.Function function, ParserRuleContext context)
    {
        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(function, context, false, false);
    }

    internal void AddFormatStringReference(Microsoft.AnalysisServices.Tabular.Measure measure, ParserRuleContext context, bool fullyQualified)
    {
        if (!CheckCanUseNonVisualCalc())
            SemanticError(SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(measure, ReferenceType.MeasureFormatString, context, fullyQualified, false);
    }

    internal void AddReference(Microsoft.AnalysisServices.Tabular.Column column, ParserRuleContext context, bool fullyQualified)
    {
        if (!CheckCanUseNonVisualCalc())
            SemanticError(SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        // The last argument marks a column as being under filter removal. It is set when the
        // parent is a filter-removal function other than ALLEXCEPT, so ALLEXCEPT columns are
        // recorded as ordinary references.
        References.Add(column, context, fullyQualified,
                       CurrentNode.Parent is FunctionNode { Function: var function } && function != DaxFunction.ALLEXCEPT && ((FunctionNode)CurrentNode.Parent).IsFilterRemovalFunction());
    }

    /// <summary>
    /// Table references skip the visual-calculation check that column and measure references
    /// perform. They are flagged as filter removal whenever the parent function is a filter-removal
    /// function.
    /// </summary>
    internal void AddReference(Microsoft.AnalysisServices.Tabular.Table table, ParserRuleContext context, bool fullyQualified = false)
    {
        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(table, context, fullyQualified,
                       CurrentNode.Parent is FunctionNode filterRemoval && filterRemoval.IsFilterRemovalFunction());
    }

    internal void AddReference(Microsoft.AnalysisServices.Tabular.Calendar calendar, ParserRuleContext context)
    {
        if (!CheckCanUseNonVisualCalc())
            SemanticError(SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(calendar, context, false, false);
    }

    internal void AddReference(Microsoft.AnalysisServices.Tabular.KPI kpi, KpiProperty kpiProperty, ParserRuleContext context, bool fullyQualified)
    {
        if (!CheckCanUseNonVisualCalc())
            SemanticError(SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

        if (ExpansionDepth > 0 || CurrentNode.Parent is UdfParamPassByRefNode)
            return;

        References.Add(kpi, kpiProperty, context, fullyQualified, false);
    }

    /// <summary>
    /// Only when the active contexts do not remove filters on the column is it recorded as iterated
    /// and activated in the evaluation context. A column under ALL, for example, is left untouched.
    /// </summary>
    internal void FlagIteratedColumnIfFiltered(Microsoft.AnalysisServices.Tabular.Column column)
    {
        // Filter removal functions that are nested within iterators and other functions that preserve filter context should go here.
        if (!EvaluationContext.AreFiltersRemoved(column))
        {
            References.AddIteratedFilteredColumn(column);
            EvaluationContext.ActivateColumn(column, ModelStructureCache);
        }
    }

    internal void FlagIteratedTableIfFiltered(Microsoft.AnalysisServices.Tabular.Table table)
    {
        // Filter removal functions that are nested within iterators and other functions that preserve filter context should go here.
        if (!EvaluationContext.AreFiltersRemoved(table))
        {
            References.AddIteratedFilteredTable(table);
            EvaluationContext.ActivateTable(table, ModelStructureCache);
        }
    }
    /// <summary>
    /// Virtual tables that come from query-scoped expressions have no model table and are ignored
    /// here.
    /// </summary>
    internal void FlagIteratedTableIfFiltered(VirtualTable table)
    {
        if (table.ModelTable is not null)
            FlagIteratedTableIfFiltered(table.ModelTable);
    }

    /// <summary>
    /// An empty sequence returns before the filter check. Otherwise the filter-removal check covers
    /// the whole set, so either all tables are recorded and activated or none are.
    /// </summary>
    internal void FlagIteratedTablesIfFiltered(IEnumerable<Microsoft.AnalysisServices.Tabular.Table> tables)
    {
        if (!tables.Any())
            return;

        // Filter removal functions that are nested within iterators and other functions that preserve filter context should go here.
        if (!EvaluationContext.AreFiltersRemoved(tables))
        {
            foreach (var table in tables)
            {
                References.AddIteratedFilteredTable(table);
            }
            EvaluationContext.ActivateTables(tables, ModelStructureCache);
        }
    }

    /// <summary>
    /// Determine if columns in the SUMMARIZE-style grouping rule should be flagged as iterated columns.
    /// </summary>
    /// <param name="columns">The columns which are to be flagged for context torture</param>
    internal void FlagIteratedColumnsIfFiltered(IEnumerable<Microsoft.AnalysisServices.Tabular.Column> columns)
    {
        if (!columns.Any())
            return;

        // Filter removal functions that are nested within iterators and other functions that preserve filter context should go here.
        if (!EvaluationContext.AreFiltersRemoved(columns))
        {
            foreach (var column in columns)
            {
                References.AddIteratedFilteredColumn(column);
            }
            EvaluationContext.ActivateColumns(columns, ModelStructureCache);
        }
    }

    /// <summary>
    /// A token index of -1 marks a token that ANTLR's recovery inserted. Such a token has no span
    /// of its own, so the error covers the parent rule, or falls back to the symbol's column. Other
    /// error nodes report the offending text at its own span.
    /// </summary>
    internal void SyntaxError(ErrorNodeImpl errorNode)
    {
        // Missing token
        string errorMessage;
        int fromChar, toChar;
        if (errorNode.Symbol.TokenIndex == -1)
        {
            errorMessage = string.Format(Strings.SyntaxErrorMissingX, DaxLexer.DefaultVocabulary.GetDisplayName(errorNode.Symbol.Type));
            if (errorNode.Parent is ParserRuleContext pc)
            {
                fromChar = pc.Start.StartIndex;
                toChar = (pc.Stop ?? pc.Start).StopIndex;
            }
            else
            {
                fromChar = errorNode.Symbol.Column;
                toChar = errorNode.Symbol.Column;
            }
        }
        else
        {
            errorMessage = string.Format(Strings.SyntaxForXIsIncorrect, errorNode.Symbol.Text);
            fromChar = errorNode.Symbol.StartIndex;
            toChar = errorNode.Symbol.StopIndex;
        }
        // Syntax errors mark the current node but bypass ShouldSuppressErrors and UDF rerouting,
        // which only apply to semantic errors.
        CurrentNode.HasError = true;
        CurrentNode.ErrorMessage = errorMessage;
        Settings.ErrorHandler.SemanticError(errorMessage, fromChar, toChar);
    }

    internal void SyntaxError(IToken offendingToken)
    {
        var errorMessage = string.Format(Strings.SyntaxForXIsIncorrect, offendingToken.Text);
        CurrentNode.HasError = true;
        CurrentNode.ErrorMessage = errorMessage;
        Settings.ErrorHandler.SemanticError(errorMessage, offendingToken.StartIndex, offendingToken.StopIndex);
    }

    internal void SemanticError(string errorMessage, int fromChar, int toChar, params object[] args)
    {
        ReportSemanticError(errorMessage, fromChar, toChar, null, args);
    }

    /// <summary>
    /// Central reporting path. Suppressed errors are dropped entirely. Inside a UDF invocation the
    /// error moves to the nearest enclosing invocation node. Otherwise the current node is flagged
    /// with the formatted message, and the raw message and args go to the handler, as propagated
    /// when a source object is given.
    /// </summary>
    private void ReportSemanticError(string errorMessage, int fromChar, int toChar, ReferencingObject? propagatedFrom, object[] args)
    {
        // Error suppression stack increased when visiting ternary operator functions and resolving numeric operators.
        if (ShouldSuppressErrors)
            return;

        if (InsideUdfInvocation)
        {
            // The nearest invocation that is not the current node is chosen. In the recursive call
            // that invocation is the current node, so the search moves one level further out each
            // time.
            UdfInvocationNode? firstAncestor = NodeStack.OfType<UdfInvocationNode>().FirstOrDefault(n => n != CurrentNode);
            if (firstAncestor is not null)
            {
                // Pops nodes down to the invocation so it becomes CurrentNode and receives the
                // error, then pushes them back in their original order.
                Stack<DaxBaseNode> nodeStack = new Stack<DaxBaseNode>();
                while (NodeStack.TryPeek(out var node) && node != firstAncestor)
                {
                    DaxBaseNode poppedNode = NodeStack.Pop();
                    nodeStack.Push(poppedNode);
                }

                // Lowering the counter for the recursive call means that at the outermost
                // invocation InsideUdfInvocation becomes false and the wrapped message is finally
                // reported. With two nested calls, an error in the inner body is wrapped twice,
                // once with each function name.
                _udfInvocations--;
                // An invocation that already has an error gets no second message, so one call site
                // reports at most one wrapped error.
                if (!firstAncestor.HasError)
                    ReportSemanticError(
                        string.Format(SemanticErrors.UdfHasSpecificError, firstAncestor.FunctionName, errorMessage),
                        firstAncestor.FromChar, firstAncestor.ToChar, propagatedFrom, args);
                _udfInvocations++;

                while (nodeStack.Count > 0)
                    NodeStack.Push(nodeStack.Pop());

                return;
            }
        }

        CurrentNode.HasError = true;
        CurrentNode.ErrorMessage = args.Length == 0 ? errorMessage : string.Format(errorMessage, args);
        if (propagatedFrom is null)
            Settings.ErrorHandler.SemanticError(errorMessage, fromChar, toChar, args);
        else
            Settings.ErrorHandler.PropagatedSemanticError(errorMessage, propagatedFrom, fromChar, toChar, args);
    }

    internal void SemanticError(string errorMessage, ParserRuleContext context, params object[] args)
    {
        ReportSemanticError(errorMessage, null, context, args);
    }

    internal void SemanticError(ResolveError error, ParserRuleContext context)
    {
        ReportSemanticError(error.Message, error.PropagatedFrom, context);
    }

    /// <summary>
    /// Min and Max keep the span ordered even when the stop token ends before the start. For
    /// example, a start index of 10 with a stop index of 9 gives 9 to 10.
    /// </summary>
    internal void ReportSemanticError(string errorMessage, ReferencingObject? propagatedFrom, ParserRuleContext context, params object[] args)
    {
        var token = context.Stop ?? context.Start;
        var fromChar = Math.Min(context.Start.StartIndex, token.StopIndex);
        var toChar = Math.Max(context.Start.StartIndex, token.StopIndex);
        ReportSemanticError(errorMessage, fromChar, toChar, propagatedFrom, args);
    }

    /// <summary>
    /// Temporarily makes the node current, so it receives the error flag and message rather than
    /// whatever node is being visited.
    /// </summary>
    internal void ReportSemanticError(string errorMessage, ReferencingObject? propagatedFrom, DaxBaseNode node, params object[] args)
    {
        NodeStack.Push(node);
        ReportSemanticError(errorMessage, node.FromChar, node.ToChar, propagatedFrom, args);
        NodeStack.Pop();
    }

    internal void SemanticError(string errorMessage, DaxBaseNode node, params object[] args)
    {
        ReportSemanticError(errorMessage, null, node, args);
    }

    /// <summary>
    /// Flags the given node but takes the span from the context. VisitParensExpr uses this to mark
    /// an inner unknown node while highlighting the whole parenthesis.
    /// </summary>
    internal void SemanticError(string errorMessage, DaxBaseNode node, ParserRuleContext context, params object[] args)
    {
        NodeStack.Push(node);
        SemanticError(errorMessage, context, args);
        NodeStack.Pop();
    }

    // metadata object errors
    internal void ObjectError(string errorMessage, MetadataObject metadataObject)
    {
        Settings.ErrorHandler.ObjectError(errorMessage, metadataObject);
    }

    /// <summary>
    /// Warnings raised anywhere inside a UDF invocation body are dropped, so a UDF body does not
    /// repeat its warnings at each call.
    /// </summary>
    internal void Warning(string warningMessage, int fromChar, int toChar, params object[] args)
    {
        // Error suppression stack increased when visiting ternary operator functions and resolving numeric operators.
        if (ShouldSuppressErrors)
            return;

        if (InsideUdfInvocationBody)
            return;

        Settings.ErrorHandler.Warning(warningMessage, fromChar, toChar, args);
    }

    internal void Warning(string warningMessage, DaxBaseNode node, params object[] args)
    {
        // Error suppression stack increased when visiting ternary operator functions and resolving numeric operators.
        if (ShouldSuppressErrors)
            return;

        // Expression parameters belong to the caller's text, so their warnings go straight to the
        // handler even inside a UDF body.
        if (InsideUdfInvocationBody && node.IsPartOfExpressionParam())
        {
            Settings.ErrorHandler.Warning(warningMessage, node.FromChar, node.ToChar, args);
            return;
        }

        Warning(warningMessage, node.FromChar, node.ToChar, args);
    }

    internal void Warning(string warningMessage, ParserRuleContext context, params object[] args)
    {
        Warning(warningMessage, context.Start.StartIndex, (context.Stop ?? context.Start).StopIndex, args);
    }

    /// <summary>
    /// The order matters. The parent is taken before the push so it points to the enclosing node.
    /// Init runs after the push, so errors raised there land on the new node. The rule is captured
    /// at creation time. A fresh NextLocalContexts list collects only contexts opened by this
    /// node's own visit.
    /// </summary>
    protected internal virtual T CreateAndVisitAst<C, T>(C context, T node)
        where C : ParserRuleContext
        where T : DaxNode<C>
    {
        node.Parent = CurrentNode;
        NodeStack.Push(node);
        node.Init(this, context);
        node.EvaluationRule = CurrentRule;
        var previousLocalContexts = NextLocalContexts;
        NextLocalContexts = new List<AbstractContext>();
        node.Accept(this, context);
        NextLocalContexts = previousLocalContexts;
        NodeStack.Pop();
        return node;
    }

    public override DaxBaseNode VisitBinaryExpr([NotNull] DaxParser.BinaryExprContext context) => CreateAndVisitAst<DaxParser.BinaryExprContext, BinaryNode>(context, new BinaryNode());

    public override DaxBaseNode VisitUnaryExpr([NotNull] DaxParser.UnaryExprContext context) => CreateAndVisitAst<DaxParser.UnaryExprContext, UnaryNode>(context, new UnaryNode());

    public override DaxBaseNode VisitVisualShapeDefinition([NotNull] DaxParser.VisualShapeDefinitionContext context) => CreateAndVisitAst<DaxParser.VisualShapeDefinitionContext, VisualShapeNode>(context, new VisualShapeNode());

    public override DaxBaseNode VisitVisualShapeAxis([NotNull] DaxParser.VisualShapeAxisContext context) => CreateAndVisitAst<DaxParser.VisualShapeAxisContext, VisualShapeAxisNode>(context, new VisualShapeAxisNode());

    public override DaxBaseNode VisitVisualShapeGroupDefinition([NotNull] DaxParser.VisualShapeGroupDefinitionContext context) => CreateAndVisitAst<DaxParser.VisualShapeGroupDefinitionContext, VisualShapeGroupNode>(context, new VisualShapeGroupNode());

    public override DaxBaseNode VisitLiteral([NotNull] DaxParser.LiteralContext context)
    {
        // Inside a ColumnName rule, a literal of one particular token type is turned into a
        // column-name node instead of a plain literal.
        if (CurrentRuleType == EvaluationRuleType.ColumnName && context.Start.Type == 122)
            return CreateAndVisitAst(context, new ColumnNameNode());
        return CreateAndVisitAst(context, new LiteralNode());
    }

    public override DaxBaseNode VisitOrderByExpression([NotNull] DaxParser.OrderByExpressionContext context) => CreateAndVisitAst<DaxParser.OrderByExpressionContext, OrderByNode>(context, new OrderByNode());

    public override DaxBaseNode VisitKeyword([NotNull] DaxParser.KeywordContext context) => CreateAndVisitAst<DaxParser.KeywordContext, KeywordNode>(context, new KeywordNode());

    // grouping
    public override DaxBaseNode VisitInExpr([NotNull] DaxParser.InExprContext context)
    {
        // Without a right-hand table or IN keyword this is not an IN test. A bare parenthesized
        // tuple is reported as empty parenthesis. Anything else is passed through to its left
        // operand without adding a node.
        if (context.table is null && context.IN() is null)
        {
            // handle syntax like ("ASC")
            if (context.tupleExpr() is { } tupleContext)
            {
                SemanticError(SemanticErrors.EmptyParenthesis, tupleContext);
                return new UnknownNode(this, context.Start.StartIndex, (context.Stop ?? context.Start).StopIndex);
            }

            return Visit(context.left); // go to highest precedence rule
        }

        return CreateAndVisitAst<DaxParser.InExprContext, InNode>(context, new InNode());
    }

    #region visit override

    /// <summary>
    /// A null tree, or a visit that returns null, gives an UnknownNode at 0 to 0, so callers never
    /// receive null.
    /// </summary>
    public override DaxBaseNode Visit([NotNull] IParseTree tree)
    {
        if (tree is null)
            return new UnknownNode(this, 0, 0);

        var node = base.Visit(tree);

        if(node is null)
            return new UnknownNode(this, 0, 0);

        // A by-ref parameter used as a variable is replaced by the argument expression it stands
        // for, with a back link to the parameter node. When that argument failed validation, a
        // placeholder of the expected kind is used instead, so later checks see a plausible type.
        if(node is UdfParamPassByRefNode { Param: UdfParamVariable, RefExpression: not null } paramRef)
        {
            // Reference expressions are parsed as a variable node, but we need to use the ref expression itself if possible.
            node = paramRef.RefExpression;
            node.ParamRefNode = paramRef;

            if (paramRef.Param is UdfParamVariable variable)
            {
                // If validations failed, set a scalar value default 
                if (variable.Validation.Status == ValidationStatus.Invalid)
                {
                    if (variable.Validation.Expected == ParamType.CalendarRef)
                        node = new CalendarRefNode(null) { Result = DaxResult.UnknownTable };
                    else if (variable.Validation.Expected == ParamType.ColumnRef)
                        node = new ColumnRefNode(new DaxColumn("unknown", Microsoft.AnalysisServices.Tabular.DataType.Unknown));
                    else
                        node.Result = variable.Validation.GetExpectedResult();
                }
            }
        }

        // Overwrites the node's rule with the one current after the visit. For nodes built through
        // CreateAndVisitAst this is the same rule when pushes and pops were balanced.
        node.EvaluationRule = CurrentRule;
        return node;
    }

    private ParserRuleContext CurrentCst => CurrentNode.Context;

    #endregion

    public override DaxBaseNode VisitDataTableFunctionExpr([NotNull] DaxParser.DataTableFunctionExprContext context) => CreateAndVisitAst<DaxParser.DataTableFunctionExprContext, DataTableNode>(context, new DataTableNode());

    public override DaxBaseNode VisitFunctionExpr([NotNull] DaxParser.FunctionExprContext context) => CreateAndVisitAst<DaxParser.FunctionExprContext, FunctionNodeBase<DaxParser.FunctionExprContext>>(context, FunctionNodeBase<DaxParser.FunctionExprContext>.ResolveNode(this, context));

    public override DaxBaseNode VisitColumnOrMeasure([NotNull] DaxParser.ColumnOrMeasureContext context)
    {
        return ColumnOrMeasureHelper.ResolveReference(this, context);
    }
    public override DaxBaseNode VisitVarDeclarationBlockExpr([NotNull] DaxParser.VarDeclarationBlockExprContext context) => CreateAndVisitAst<DaxParser.VarDeclarationBlockExprContext, VariableDeclarationBlockNode>(context, new VariableDeclarationBlockNode());

    public T Visit<C, T>([NotNull] C context) where C : ParserRuleContext where T : DaxNode<C>, new()
    {
        return CreateAndVisitAst<C, T>(context, new T());
    }

    // variable or table reference
    public override DaxBaseNode VisitTableOrVariable([NotNull] DaxParser.TableOrVariableContext context)
    {
        // In a keyword position the identifier becomes a keyword node, before any variable or
        // table lookup is attempted.
        if (CurrentRuleType == EvaluationRuleType.Keyword)
            return KeywordNode.FromTableOrVariableContext(this, context);

        if (context.Start.Type != 123)
        {
            // Handle functions that will be interpreted as a variable node, because they cannot be used unquoted as
            // table names.
            if (DaxMetadata.TryGetMetadata(context.Start.Text, out var metadata))
            {
                // A known function name that cannot stand as an unquoted table name, other than
                // DATE, was probably written without its parentheses. A temporary unknown node is
                // pushed so that it, not the current node, carries the MissingParenthesis error.
                if (metadata is { ValidAsUnquotedTableName: false, Token: not DaxFunction.DATE })
                {
                    UnknownNode unknownNode = new UnknownNode(this, context.Start.StartIndex, context.Start.StopIndex);
                    NodeStack.Push(unknownNode);
                    SemanticError(SemanticErrors.MissingParenthesis, context, metadata.Name);
                    NodeStack.Pop();
                    return unknownNode;
                }
            }
        }

        return CreateAndVisitAst(context, VariableRefNode.ResolveNode(this, context));
    }

    public override DaxBaseNode VisitTableConstructorExpr([NotNull] DaxParser.TableConstructorExprContext context) => CreateAndVisitAst<DaxParser.TableConstructorExprContext, TableConstructorNode>(context, new TableConstructorNode());

    /// <summary>
    /// Parentheses add no node of their own. Instead the inner node's Parentheses count is
    /// incremented, so ((x)) yields one node with a count of 2.
    /// </summary>
    public override DaxBaseNode VisitParensExpr([NotNull] DaxParser.ParensExprContext context)
    {
        var node = Visit(context.expr());
        node.Parentheses++;

        if (node is UnknownNode)
            SemanticError(SemanticErrors.EmptyParenthesis, node, context);

        return node;
    }

    /// <summary>
    /// A delimiter with no inner expression yields a blank literal instead of an unknown node.
    /// </summary>
    public override DaxBaseNode VisitDelimitedExpr([NotNull] DaxParser.DelimitedExprContext context)
    {
        if (context.expr() is { } innerContext)
            return Visit(innerContext);

        return LiteralNode.BlankNode(this, context);
    }

    // Get info for a table reference
    protected internal virtual DaxResult RequestTable(string tableName, bool needsTypeInformation)
    {
        var table = Model.Tables.Find(tableName);
        if (table != null)
            return RequestTable(table, NeedsTypeInformation & needsTypeInformation);

        if (InQueryScope && QueryScopedTables.Get(tableName, out var tableRef))
            return tableRef.Result;

        SemanticError(SemanticErrors.CannotFindTable, CurrentCst, tableName);
        return DaxResult.UnknownTable;
    }

    /// <summary>
    /// A table or column that is the direct argument of one of the listed filter-inspection or
    /// filter-removal functions, or of a filter-removal function used as a filter, is not counted
    /// as iterated under an active filter.
    /// </summary>
    bool ShouldFlagTableOrColumnReferences()
    {
        if (CurrentNode.Parent is FunctionNode function)
        {
            switch (function.Function)
            {
                case DaxFunction.ALL:
                case DaxFunction.ALLCROSSFILTERED:
                case DaxFunction.ALLNOBLANKROW:
                case DaxFunction.ALLSELECTED:
                case DaxFunction.FILTERS:
                case DaxFunction.HASONEFILTER:
                case DaxFunction.ISCROSSFILTERED:
                case DaxFunction.ISFILTERED:
                case DaxFunction.REMOVEFILTERS:
                    return false;
                default:
                    if(function.EvaluationRule.IsFilterRule() && function.IsFilterRemovalFunction())
                        return false;
                    break;
            }
        }

        return true;
    }

    protected internal virtual DaxResult RequestDetailRows(Microsoft.AnalysisServices.Tabular.Measure measure)
    {
        var result = Settings.DependencyResolver.ResolveDetailRows(measure, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);
        return result;
    }

    /// <summary>
    /// The resolver result is extended with query-scoped columns declared on this table, leaving
    /// out those excluded from row context. Relationships modified by the top filter context are
    /// copied into a new dictionary, so later changes to that context do not reach the returned
    /// result.
    /// </summary>
    protected internal virtual DaxResult RequestTable(Microsoft.AnalysisServices.Tabular.Table table, bool needsTypeInformation)
    {
        if (ShouldFlagTableOrColumnReferences())
            FlagIteratedTableIfFiltered(table);

        var result = Settings.DependencyResolver.ResolveTableReference(table, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);

        if (InQueryScope && QueryScopedColumns.Count > 0)
        {
            var queryScopedColumnsForTable = QueryScopedColumns.Where(qsc => qsc.Table == table && !qsc.ExcludeFromRowContext).ToList();
            if (queryScopedColumnsForTable.Count > 0)
            {
                result = DaxResult.TableFactory.Table(result);
                result.Columns.AddRange(queryScopedColumnsForTable.Select(ec => new DaxColumn(ec, NeedsTypeInformation & needsTypeInformation)).ToList());
            }
        }
        
        if (EvaluationContext.TryPeek(out var ctx)
            && ctx is FilterContext { ModifiedRelationships.Count: > 0 } filterContext)
        {
            result.ModifiedRelationships = filterContext.ModifiedRelationships.ToDictionary(i => i.Key, i => i.Value);
        }

        return result;
    }

    /// <summary>
    /// Counter, not a flag. Each SuppressErrors must be matched by ResumeErrors, and nested
    /// suppressions stay in effect until the outermost one resumes.
    /// </summary>
    public bool ShouldSuppressErrors => _suppressErrors > 0;
    private int _suppressErrors = 0;

    public void SuppressErrors() => _suppressErrors++;
    public void ResumeErrors() => _suppressErrors--;


    // UDFs
    int _udfInvocations;
    bool InsideUdfInvocation => _udfInvocations > 0;
    /// <summary>
    /// Raises ExpansionDepth as well, so references inside the invoked body are not recorded.
    /// PopUdf must undo all three changes, in reverse order.
    /// </summary>
    internal void PushUdf(UdfDetails udfDetails)
    {
        ExpansionDepth++;
        _udfInvocations++;
        udfStack.Push(udfDetails);
    }

    internal void PopUdf()
    {
        udfStack.Pop();
        _udfInvocations--;
        ExpansionDepth--;
    }

    int _udfInvocationBodies;
    internal bool InsideUdfInvocationBody => _udfInvocationBodies > 0;
    /// <summary>
    /// Body visits also count as UDF invocations. The extra counter is what drives the warning
    /// filtering in the Warning overloads.
    /// </summary>
    internal void EnterUdfInvocationBody(UdfDetails udfDetails)
    {
        PushUdf(udfDetails);
        _udfInvocationBodies++;
    }

    internal void ExitUdfInvocationBody()
    {
        _udfInvocationBodies--;
        PopUdf();
    }

    readonly Stack<UdfDetails> udfStack = new Stack<UdfDetails>();

    /// <summary>
    /// Lookup order is: the node stack and visited query-scoped objects for cycles, then DDL
    /// functions, then query-scoped functions in query scope, then model functions. A name found
    /// nowhere gives UnknownFunction and null. All other paths return details, possibly with an
    /// error set.
    /// </summary>
    internal UdfDetails? RequestUdf(string functionName, out ResolveError error)
    {
        if(NodeStack.OfType<IUdfDeclarationNode>().FirstOrDefault(n => DaxObjectNameComparison.EqualsI(n.FunctionName, functionName)) is { } repeatedUdfNode)
        {
            error = ResolveError.Root(SemanticErrors.CircularDependency);
            return new UdfDetails(null, null, repeatedUdfNode);
        }

        if (VisitedQueryScopedObjects.OfType<IUdfDeclarationNode>().FirstOrDefault(n => DaxObjectNameComparison.EqualsI(n.FunctionName, functionName)) is { } repeatedQueryScopedUdfNode)
        {
            error = ResolveError.Root(SemanticErrors.CircularDependency);
            return new UdfDetails(null, null, repeatedQueryScopedUdfNode);
        }

        Microsoft.AnalysisServices.Tabular.Function? udf = Model.Functions.Find(functionName);

        // handle scoped DDL functions
        DdlUdfNode? ddlFunctionNode = GetDdlFunction(functionName);
        if (ddlFunctionNode != null)
        {
            error = ResolveError.None;
            return new UdfDetails(ddlFunctionNode.TypedContext?.ddlFunctionDeclaration()?.udfExpr(), null, ddlFunctionNode);
        }

        if (InQueryScope)
        {
            // the scoped function is processed first to avoid circular references
            if (QueryScopedFunctions.FirstOrDefault(f => DaxObjectNameComparison.EqualsI(f.FunctionName, functionName)) is { } queryScopedFunction)
            {
                if (queryScopedFunction.HasError)
                {
                    error = ResolveError.Root(string.Format(SemanticErrors.UdfHasError, functionName));
                    return new UdfDetails(null, null, queryScopedFunction);
                }

                if (udfStack.Any(udf => udf.UdfDeclarationNode == queryScopedFunction))
                {
                    error = ResolveError.Root(SemanticErrors.CircularDependency);
                    return new UdfDetails(null, null, queryScopedFunction);
                }

                error = ResolveError.None;
                return new UdfDetails(queryScopedFunction.Cst, null, queryScopedFunction);
            }
        }

        if (udf is not null)
        {
            // With an empty UDF stack, the object being analyzed is the caller. Otherwise the
            // innermost invoked UDF is. Calling itself gives CircularDependencySelf, for example F
            // calling F while F is analyzed.
            var udfObject = udfStack.Count == 0 
                ? Settings.DependencyResolver.InitialObject?.TomObject as Microsoft.AnalysisServices.Tabular.Function
                : udfStack.Peek()?.Udf;

            // Check if the UDF is referencing itself (both use the Tabular Function)
            if(udfObject == udf)
            {
                error = ResolveError.Root(string.Format(SemanticErrors.CircularDependencySelf, udf.GetText()));
                return new UdfDetails(null, udf, null);
            }

            // Check if the UDF is in the stack and it's referencing itself (both use the DaxParser.UdfDeclarationContext)
            if (udfStack.Any(udf => DaxObjectNameComparison.EqualsI(udf.FunctionName, functionName)) || Settings.DependencyResolver.InitialObject?.TomObject == udf)
            {
                error = ResolveError.Root(string.Format(SemanticErrors.CircularDependencyDetailed, udf.GetText(), udfObject?.GetText() ?? udfStack.Peek().FunctionName));
                return new UdfDetails(null, udf, null);
            }

            error = ResolveError.None;
            // A blank body is returned as an error built from a warning text, with no parse tree,
            // so nothing is visited.
            if (String.IsNullOrWhiteSpace(udf.Expression))
            {
                error = ResolveError.Root(string.Format(Warnings.UDFEmptyBody, functionName));
                return new UdfDetails(null, udf, null);
            }

            var result = DaxParserHelper.ParseUdf(udf.Expression, DaxLocale.US);

            result.Cst?.SetSource(GetModelSource(udf, DaxProperty.UdfExpression, udf.Expression));

            // Only the first parse error is propagated, attributed to the UDF. The parse tree is
            // still returned so the body can be visited.
            if (result.Errors.Count > 0)
            {
                error = ResolveError.Propagated(result.Errors[0].Message, new ReferencingObject(udf));
            }
            return new UdfDetails(result.Cst, udf, null);
        }

        error = ResolveError.Root(string.Format(SemanticErrors.UnknownFunction, functionName));
        return null;
    }

    protected internal virtual DaxColumn RequestColumn(Microsoft.AnalysisServices.Tabular.Column column, bool needsTypeInformation)
    {
        // Columns under an Aggregate rule are not flagged as iterated, and neither are the direct
        // arguments excluded by ShouldFlagTableOrColumnReferences.
        if (CurrentRuleType != EvaluationRuleType.Aggregate && ShouldFlagTableOrColumnReferences())
            FlagIteratedColumnIfFiltered(column);

        // return, no need to resolve a parameter column type
        if (!needsTypeInformation || NeedsTypeInformation is false)
            return new DaxColumn(column);

        var result = Settings.DependencyResolver.ResolveColumnReference(column, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);
        return result;
    }

    protected internal virtual DaxResult RequestMeasure(Microsoft.AnalysisServices.Tabular.Measure measure, bool needsTypeInformation)
    {
        // Without type information the measure resolves to an unknown scalar, and the dependency
        // resolver is never called.
        if (!needsTypeInformation || NeedsTypeInformation is false)
            return DaxResult.UnknownScalar;

        var result = Settings.DependencyResolver.ResolveMeasureReference(measure, CurrentNode.EvaluationContext, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);
        return result;
    }

    protected internal virtual DaxResult RequestMeasureFormatString(Microsoft.AnalysisServices.Tabular.Measure measure, bool needsTypeInformation)
    {
        if (!needsTypeInformation || NeedsTypeInformation is false)
            return DaxResult.UnknownScalar;

        var result = Settings.DependencyResolver.ResolveMeasureFormatStringReference(measure, CurrentNode.EvaluationContext, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);
        return result;
    }

    protected internal virtual DaxResult RequestKpiExpression(KPI kpi, KpiProperty kpiProperty, bool needsTypeInformation)
    {
        if (!needsTypeInformation || NeedsTypeInformation is false)
            return DaxResult.UnknownScalar;

        var result = Settings.DependencyResolver.ResolveKPIReference(kpi, kpiProperty, CurrentNode.EvaluationContext, out var error);
        if (error.HasError)
            SemanticError(error, CurrentCst);
        return result;
    }

    #region context outside row/filter

    /// <summary>
    /// Reports GroupByContextTransition inside a group-by expression but continues. A transition is
    /// pushed only when a row context is active. Callers must call PopContextTransition only when
    /// this returns true, because popping checks the stack top and throws otherwise.
    /// </summary>
    [Localizable(false)]
    internal bool PushContextTransition()
    {
        if (CurrentRuleType == EvaluationRuleType.GroupByExpression)
        {
            SemanticError(
                SemanticErrors.GroupByContextTransition,
                CurrentCst, CurrentNode is FunctionNode func ? func.FunctionName : "CALCULATE");
        }

        if (EvaluationContext.HasActiveRowContext())
        {
            var transition = new ContextTransition(EvaluationContext.GetActiveRowContexts());
            EvaluationContext.Push(transition);
            PushContext(transition);
            return true;
        }

        return false;
    }

    [Localizable(false)]
    internal void PopContextTransition(FilterContext? modifiedFilterContext = null)
    {
        // Context transition is added to all expressions as needed in the caller expression so we don't need to search the full stack.
        if (EvaluationContext.Peek() is ContextTransition contextTransitionSource)
        {
            EvaluationContext.Pop();
            PopContext();

            // Only active transitions are handed to the resolver, together with the modified
            // filter context, so it can apply filter changes to the row contexts being
            // transitioned.
            if(contextTransitionSource.Active)
            {
                // Dependency resolver controls context transition.
                // Pass on the pending transition row contexts in the original filter context and the modified filter
                // context are passed to the dependency resolver to apply any filter modifications. The result is
                // passed back in the effective filter context.
                Settings.DependencyResolver.ResolveContextTransition(contextTransitionSource.GetTransitionedRowContexts(modifiedFilterContext), out var resolverError);
                if (resolverError is not null)
                {
                    SemanticError(resolverError, CurrentNode);
                }
            }
        }
        else
        {
            throw new Exception("No context transition to pop");
        }
    }

    /// <summary>
    /// Valid only directly after a transition push. Takes the row contexts beneath it up to the
    /// next transition. For a stack holding Transition, Row A, Row B, Transition, Row C from top
    /// down, it builds a filter context from A and B.
    /// </summary>
    internal FilterContext? GetFilterContextFromRowContext()
    {
        if (EvaluationContext.Count > 1
         && EvaluationContext.Peek() is ContextTransition)
        {
            // Skip first and take rows (until another context transition is encountered).
            var rowContexts = EvaluationContext.Skip(1).TakeWhile(ctx => ctx.Type != ContextType.Transition).OfType<RowContext>();
            return FilterContext.FromRowContexts(CurrentNode, rowContexts);
        }
        return null;
    }

    /// <summary>
    /// An empty or null filter list pushes nothing and returns false. PopFilterContext must be
    /// called only when this returns true.
    /// </summary>
    internal bool PushModifiedFilterContext(IEnumerable<DaxBaseNode>? filterExpressions, out FilterContext? modifiedFilterContext)
    {
        if (filterExpressions is not null && filterExpressions.Any())
        {
            modifiedFilterContext = FilterContext.FromFilterExpressions(CurrentNode, filterExpressions);
            EvaluationContext.Push(modifiedFilterContext);
            PushContext(modifiedFilterContext);
            return true;
        }

        modifiedFilterContext = null;
        return false;
    }

    /// <summary>
    /// Pops the top filter context from the evaluation context stack.
    /// </summary>
    [Localizable(false)]
    internal void PopFilterContext()
    {
        if (EvaluationContext.Peek() is not FilterContext)
            throw new Exception("No filter context to pop");

        EvaluationContext.Pop();
        PopContext();
    }

    private void PushContext(AbstractContext ctx) => NextLocalContexts.Add(ctx);
    private void PopContext() => NextLocalContexts.RemoveAt(NextLocalContexts.Count - 1);

    #endregion

    #region variable scopes

    /// <summary>
    /// Searches scopes from innermost outward. A variable whose declaring node is the current
    /// declaration is skipped, so VAR x = x sees an outer x. The search stops after the first scope
    /// that hides outer scopes, which keeps UDF bodies from seeing caller variables.
    /// </summary>
    public DaxVariable? FindVariable(string variableName)
    {
        foreach (var scope in VariableScopes)
        {
            var variable = scope.Variables.FirstOrDefault(v => DaxObjectNameComparison.EqualsI(v.Name, variableName));
            if (variable != null)
            {
                if (variable.DeclaringNode == null || CurrentNode.GetFirstAncestor<VariableDeclarationNode>(includeSelf: true) != variable.DeclaringNode)
                    return variable;
            }
            if (scope.HideOuterScopes)
                break;
        }

        return null;
    }

    /// <summary>
    /// New variables always go into the innermost scope. NotSupportedException is thrown when no
    /// scope has been pushed.
    /// </summary>
    public bool AddVariable(DaxVariable variable, out string? errorMessage)
    {
        // variables are always defined in the local context, never in an outer context
        var localContext = VariableScopes.FirstOrDefault();
        if (localContext != null)
            return localContext.AddVariable(Model, variable, Settings.AllowTableNamedVariables, out errorMessage);
        throw new NotSupportedException();
    }

    internal void PushUdfVariableScope()
    {
        VariableScopes.Push(new VariableScope(hideOuterScopes: true));
    }

    /// <summary>
    /// Query-scoped objects are visible only in query expressions and outside any model-object
    /// expansion. Only the most recent EnterObjectScope call counts.
    /// </summary>
    internal bool InQueryScope => Settings.ExpressionType == ExpressionType.Query && !(modelScopes.TryPeek(out var modelScope) && modelScope);

    internal void EnterObjectScope(bool modelObject)
    {
        modelScopes.Push(modelObject);
    }

    internal void ExitObjectScope()
    {
        modelScopes.Pop();
    }

    /// <summary>
    /// Sets aside the top model-scope flag and every variable scope up to and including the first
    /// hiding one. A UDF body then resolves names as if at its definition site. RestoreUdfScope
    /// must follow.
    /// </summary>
    internal void RestorePreUdfScope()
    {
        // Retain model scopes
        if (modelScopes.Count > 0)
            ignoredModelScopes.Push(modelScopes.Pop());

        // Retain local scopes
        while (VariableScopes.Count > 0)
        {
            var scope = VariableScopes.Pop();
            ignoredScopes.Push(scope);
            if (scope.HideOuterScopes)
                break;
        }
    }

    /// <summary>
    /// Puts set-aside scopes back in their original order and stops before the next hiding scope,
    /// which belongs to an earlier set-aside. For example, setting aside plain S3 and hiding S2
    /// restores S2 then S3, leaving S3 on top again.
    /// </summary>
    internal void RestoreUdfScope()
    {
        // Restore model scopes
        if (ignoredModelScopes.Count > 0)
            modelScopes.Push(ignoredModelScopes.Pop());

        // Restore local scopes
        while (ignoredScopes.Count > 0)
        {
            var scope = ignoredScopes.Pop();
            VariableScopes.Push(scope);
            if (ignoredScopes.TryPeek(out scope) && scope.HideOuterScopes)
                break;
        }
    }

    internal void PushVariableScope()
    {
        VariableScopes.Push(new VariableScope(false));
    }

    internal void PopVariableScope()
    {
        VariableScopes.Pop();
    }

    /// <summary>
    /// Passing null pushes an empty case-insensitive set, so the nesting stays balanced but no name
    /// is prohibited.
    /// </summary>
    internal void PushUdfDefaultExpressionScope(HashSet<string>? siblingParamNames)
    {
        _udfDefaultExpressionScopes.Push(siblingParamNames ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase));
    }

    internal void PopUdfDefaultExpressionScope()
    {
        _udfDefaultExpressionScopes.Pop();
    }

    internal bool IsProhibitedUdfDefaultExpressionName(string name)
    {
        return _udfDefaultExpressionScopes.Count > 0 && _udfDefaultExpressionScopes.Peek().Contains(name);
    }
    #endregion

    #region row contexts

    /// <summary>
    /// A model-backed virtual table uses its model table. Otherwise the query-scoped table's
    /// expression defines the row context.
    /// </summary>
    internal void PushRowContext(VirtualTable table)
    {
        if (table.ModelTable is not null)
        {
            PushRowContext(table.ModelTable);
        }
        else
        {
            PushRowContext(table.QueryScopedTable.TableExpression);
        }
    }

    /// <summary>
    /// Every row-context push also pushes an Expression rule. PopRowContext removes both, so a row
    /// context and its rule must be popped together.
    /// </summary>
    internal void PushRowContext(Microsoft.AnalysisServices.Tabular.Table table)
    {
        var ctx = RowContext.CreateFor.Table(table);
        EvaluationContext.Push(ctx);
        PushContext(ctx);
        PushRule(EvaluationRuleType.Expression, false);
    }

    internal void PushRowContext(DaxBaseNode tableExpression, bool suppressColumnNotInRowContextError = false)
    {
        var ctx = RowContext.CreateFor.TableExpression(tableExpression);
        EvaluationContext.Push(ctx);
        PushContext(ctx);
        PushRule(EvaluationRuleType.Expression, suppressColumnNotInRowContextError);
    }

    internal void PushRowContext(DaxResult tableResult, DaxBaseNode generatingExpression)
    {
        var ctx = RowContext.CreateFor.Iteration(tableResult, generatingExpression);
        EvaluationContext.Push(ctx);
        PushContext(ctx);
        PushRule(EvaluationRuleType.Expression, false);
    }

    /// <summary>
    /// Pops the top row context from the evaluation context stack.
    /// </summary>
    [Localizable(false)]
    internal void PopRowContext()
    {
        PopRule();

        if (EvaluationContext.Peek() is not RowContext)
            throw new Exception("No row context to pop");

        EvaluationContext.Pop();
        PopContext();
    }
    #endregion

    // UDF def
    private UdfDefinitionNode? _udfDefinitionNode;

    /// <summary>
    /// Count of nested expansions and UDF invocations. While above zero, the AddReference methods
    /// record nothing.
    /// </summary>
    private int ExpansionDepth;
}
