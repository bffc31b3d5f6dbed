/*
 * Defines immutable syntax records for the EVALUATE statement, its ORDER BY items, and user
 * function definitions with their parameters. Each record flattens its child nodes into one list
 * through Children and rebuilds a copy from a list through WithChildrenCore. Both members must use
 * the same order, because the rebuild reads children back by position.
 */
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// <c>EVALUATE &lt;Expression&gt; [ORDER BY ...] [START AT ...]</c>.
/// </summary>
internal sealed record DaxEvaluate(
    DaxExpression Expression,
    EquatableArray<DaxOrderByItem> OrderBy = default,
    EquatableArray<DaxExpression> StartAt = default
) : DaxSyntaxNode
{
    /// <summary>
    /// Children come in a fixed order: the expression, then each ORDER BY item, then each START AT
    /// value. For example, two ORDER BY items and one START AT value give four entries, with START
    /// AT at index 3.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children
    {
        get
        {
            IReadOnlyList<DaxOrderByItem> orderBy = OrderBy;
            IReadOnlyList<DaxExpression> startAt = StartAt;

            // The array is sized exactly from the two counts, so every slot is filled in the loops
            // below.
            var children = new DaxSyntaxNode[1 + orderBy.Count + startAt.Count];
            int n = 0;
            children[n++] = Expression;
            foreach (DaxOrderByItem item in orderBy)
            {
                children[n++] = item;
            }

            foreach (DaxExpression expression in startAt)
            {
                children[n++] = expression;
            }

            return children;
        }
    }

    /// <summary>
    /// The slice lengths come from this record's own counts, so the incoming list must have the
    /// same shape that Children produced.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Expression = Child<DaxExpression>(children, 0),
            OrderBy = Slice<DaxOrderByItem>(children, 1, OrderBy.Count),
            StartAt = Slice<DaxExpression>(children, 1 + OrderBy.Count, StartAt.Count),
        };
}

/// <summary>One item of an EVALUATE <c>ORDER BY</c> list.</summary>
internal sealed record DaxOrderByItem(DaxExpression Expression, bool? Descending = null)
    : DaxSyntaxNode
{
    public override IReadOnlyList<DaxSyntaxNode> Children => [Expression];

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Expression = Child<DaxExpression>(children, 0),
        };
}

/// <summary>
/// A UDF body — <c>Name = LAMBDA(...)</c> in a query's <c>DEFINE</c> block.
/// </summary>
internal sealed record DaxFunctionDefinition(
    EquatableArray<DaxParameter> Parameters,
    DaxExpression Body
) : DaxSyntaxNode
{
    /// <summary>
    /// Parameters come first and the body comes last, so the body's index equals the parameter
    /// count. With three parameters, the body is at index 3.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children
    {
        get
        {
            IReadOnlyList<DaxParameter> parameters = Parameters;

            var children = new DaxSyntaxNode[1 + parameters.Count];
            int n = 0;
            foreach (DaxParameter parameter in parameters)
            {
                children[n++] = parameter;
            }

            children[n++] = Body;
            return children;
        }
    }

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Parameters = Slice<DaxParameter>(children, 0, Parameters.Count),
            Body = Child<DaxExpression>(children, Parameters.Count),
        };
}

/// <summary>
/// One declared LAMBDA parameter — a name, the optional TOM-spec annotation,
/// and the optional default value (<c>y = 10</c>).
/// </summary>
internal sealed record DaxParameter(
    string Name,
    UdfParamSpec? Spec = null,
    DaxExpression? Default = null
) : DaxSyntaxNode
{
    /// <summary>
    /// Only the default value is a child node; the name and spec are not nodes. A parameter with no
    /// default has no children.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children =>
        Default is not null ? [Default] : NoChildren;

    /// <summary>
    /// Position 0 maps back to Default, the single entry Children yields.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Default = Child<DaxExpression>(children, 0),
        };
}
