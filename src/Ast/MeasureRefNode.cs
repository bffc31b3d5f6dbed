/*
 * Resolves a reference to a measure, KPI expression or measure format string in the analysed tree.
 * Each constructor records one source: a model measure, a KPI, a query-scoped declaration or a DDL
 * declaration. Accept then takes the result from that source through the visitor and passes any
 * flagged tables and columns of that result back to the visitor. ExpandedMeasureRefNode instead
 * analyses the referenced expression again as its own child and takes its result from that child.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A reference to a measure, a KPI expression or a measure's format string, in the model, declared
/// in the query (DEFINE MEASURE) or declared in DDL. The result is the referenced expression's.
/// </summary>
public class MeasureRefNode : LeafNode<DaxParser.ColumnOrMeasureContext>, IObjectReferenceNode
{
    /// <summary>
    /// Each constructor sets one of these: Kpi (which also sets Measure), QueryScopedMeasure or
    /// DdlMeasure; a plain model measure sets none of them.
    /// </summary>
    private protected readonly KPI? Kpi;
    private protected readonly KpiProperty KpiProperty;
    private protected readonly MeasureDeclarationNode? QueryScopedMeasure;
    private protected readonly DdlObjectNode? DdlMeasure;

    /// <summary>
    /// True when the reference has a table or variable prefix, as in Sales[Amount] rather than
    /// [Amount].
    /// </summary>
    private MeasureRefNode(DaxParser.ColumnOrMeasureContext context) => IsQualified = context.tableOrVariable() != null;

    /// <summary>
    /// referenceType separates the measure itself from its format string; Accept checks it to
    /// choose RequestMeasureFormatString.
    /// </summary>
    internal MeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, Measure measure, ReferenceType referenceType) : this(context)
    {
        Measure = measure;
        ReferenceType = referenceType;
    }

    internal MeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, MeasureDeclarationNode queryScopedMeasure) : this(context)
    {
        QueryScopedMeasure = queryScopedMeasure;
        ReferenceType = ReferenceType.Measure;
    }

    internal MeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, DdlObjectNode ddlMeasure) : this(context)
    {
        DdlMeasure = ddlMeasure;
        ReferenceType = ReferenceType.Measure;
    }

    internal MeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, KPI kpi, KpiProperty kpiProperty) : this(context)
    {
        Kpi = kpi;
        KpiProperty = kpiProperty;
        Measure = kpi.Measure;
        // Status and Target map to their own reference types; any other property falls through to
        // KpiTrend.
        ReferenceType = kpiProperty switch
        {
            KpiProperty.Status => ReferenceType.KpiStatus,
            KpiProperty.Target => ReferenceType.KpiGoal,
            _ => ReferenceType.KpiTrend
        };
    }

    public bool IsQualified { get; }

    /// <summary>
    /// The model measure; null for a measure declared in the query or in DDL.
    /// </summary>
    public Measure? Measure { get; }

    public ReferenceType ReferenceType { get; }

    /// <summary>
    /// The KPI is preferred over its measure when both are set.
    /// </summary>
    public MetadataObject ReferencedObject => (MetadataObject?)Kpi ?? Measure!;

    /// <summary>
    /// The transition from the row contexts around the reference, if there were any.
    /// </summary>
    public ContextTransition? ImplicitContextTransition { get; internal set; }

    internal override void Accept(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context)
    {
        // A column variation cannot apply to a measure; the error names the variation, the measure
        // and its table (model table, else the written prefix, else empty), and analysis
        // continues.
        if (context.columnVariation() is { } variation)
            visitor.SemanticError(SemanticErrors.CantUseVariationForMeasure, variation, variation.COLUMN_OR_MEASURE()?.GetText() ?? string.Empty,
                context.COLUMN_OR_MEASURE().GetText(), Measure?.Table.Name ?? context.tableOrVariable()?.GetText() ?? string.Empty);

        // Inside a NAMEOF rule the referenced expression is requested without type information.
        var needsTypeInformation = visitor.CurrentRuleType != EvaluationRuleType.NameOf;
        // Order of choice: KPI, then a query-scoped or DDL declaration's result (UnknownScalar if
        // neither has one), then the model measure's format string or its expression.
        Result = Kpi is not null ? visitor.RequestKpiExpression(Kpi, KpiProperty, needsTypeInformation)
            : Measure is null ? QueryScopedMeasure?.Result ?? DdlMeasure?.Result ?? DaxResult.UnknownScalar
            : ReferenceType == ReferenceType.MeasureFormatString ? visitor.RequestMeasureFormatString(Measure, needsTypeInformation)
            : visitor.RequestMeasure(Measure, needsTypeInformation);
        // Tables and columns flagged by the referenced expression are reported again at this point
        // of use.
        if (Result.FlaggedTables is { } tables)
            visitor.FlagIteratedTablesIfFiltered(tables);
        if (Result.FlaggedColumns is { } columns)
            visitor.FlagIteratedColumnsIfFiltered(columns);
    }
}

/// <summary>
/// A measure reference whose expression is analysed again in place, as the child of the node.
/// </summary>
public class ExpandedMeasureRefNode : MeasureRefNode
{
    internal ExpandedMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, Measure measure, ReferenceType referenceType) : base(visitor, context, measure, referenceType) { }

    internal ExpandedMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, MeasureDeclarationNode queryScopedMeasure) : base(visitor, context, queryScopedMeasure) { }

    internal ExpandedMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, DdlObjectNode ddlMeasure) : base(visitor, context, ddlMeasure) { }

    internal ExpandedMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, KPI kpi, KpiProperty kpiProperty) : base(visitor, context, kpi, kpiProperty) { }

    /// <summary>
    /// Null until Accept runs; Children yields it only once it is set.
    /// </summary>
    public DaxBaseNode? Expression { get; private set; }

    /// <summary>
    /// Not a leaf, despite deriving from a leaf node type, because the expanded expression is its
    /// child.
    /// </summary>
    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children
    {
        get
        {
            if (Expression is not null)
                yield return Expression;
        }
    }

    /// <summary>
    /// Replaces the base Accept entirely, so the column variation check and the passing of flagged
    /// tables and columns are not done here.
    /// </summary>
    internal override void Accept(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context)
    {
        if (Kpi is not null)
            Expression = visitor.VisitExpandedKpiExpression(Kpi, KpiProperty, context);
        else if (Measure is not null)
            Expression = ReferenceType == ReferenceType.MeasureFormatString
                ? visitor.VisitExpandedMeasureFormatString(Measure, context)
                : visitor.VisitExpandedMeasure(Measure, context);
        else if (QueryScopedMeasure is not null)
        {
            // Pushed so that a reference back to this measure inside its own text is a cycle.
            visitor.VisitedQueryScopedObjects.Push(QueryScopedMeasure);
            // The declaration's virtual table and parsed expression are the scope and input of the
            // new analysis.
            Expression = visitor.VisitExpanded(QueryScopedMeasure.GetVirtualTable()!, QueryScopedMeasure.TypedContext!.expr(), out _);
            // Popped right after, so the marker covers only this measure's own text.
            visitor.VisitedQueryScopedObjects.Pop();
        }
        else if (DdlMeasure is not null)
        {
            // The same cycle marker for a DDL measure, which is analysed again in the scope of its
            // table; a failed lookup leaves table at its default.
            visitor.VisitedDdlObjects.Push(DdlMeasure);
            visitor.TryGetTable(DdlMeasure.TableName, out var table);
            // Each step from the DDL declaration to its expression is null-conditional, so an
            // absent part passes null.
            Expression = visitor.VisitExpanded(table, DdlMeasure.TypedContext!.ddlMeasureDeclaration()?.ddlExprOrBlank()?.expr()!, out _);
            visitor.VisitedDdlObjects.Pop();
        }

        // Without an expanded expression the result falls back to an unknown scalar.
        Result = Expression?.Result ?? DaxResult.UnknownScalar;
    }
}
