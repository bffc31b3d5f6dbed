/*
 * Immutable records model the parsed form of a DAX query: a query holds definitions followed by
 * evaluate statements, and each definition wraps one expression or function body. Every node lists
 * its child nodes through Children, and WithChildrenCore builds a copy that takes replacement
 * children from a list by position. Rewrites must therefore supply children in the same order and
 * count that Children returned.
 */
namespace Dax.Analyzer.Syntax;

/// <summary>Verbatim source text (atomic leaf, or decomposition remainder).</summary>
internal sealed record DaxVerbatim(
    string Text,
    bool IsAtomic) : DaxLeaf;

/// <summary>
/// Children flattens all definitions first, then all evaluates, into one list.
/// </summary>
internal sealed record DaxQuery(
    EquatableArray<DaxDefinition> Definitions,
    EquatableArray<DaxEvaluate> Evaluates) : DaxSyntaxNode
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children =>
        [.. Definitions, .. Evaluates];

    /// <summary>
    /// The split point comes from this node's own Definitions.Count, so with 2 definitions and 1
    /// evaluate, indices 0–1 become Definitions and index 2 becomes Evaluates; the supplied list
    /// must keep that layout.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Definitions = DaxSyntaxNode.Slice<DaxDefinition>(children, 0, Definitions.Count),
            Evaluates = DaxSyntaxNode.Slice<DaxEvaluate>(children, Definitions.Count, Evaluates.Count)
        };
}

/// <summary>
/// Base type for the entries of a DEFINE block, letting the query hold mixed definition kinds in
/// one array.
/// </summary>
internal abstract record DaxDefinition : DaxSyntaxNode;

internal sealed record DaxDefineVar(
    string Name,
    DaxExpression Value) : DaxDefinition
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => [Value];

    /// <summary>
    /// Only the value expression is a child; Name stays as plain text and is carried over unchanged
    /// by the copy.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Value = DaxSyntaxNode.Child<DaxExpression>(children, 0) };
}

/// <summary>
/// Table is nullable here, unlike DaxDefineColumn where it is required.
/// </summary>
internal sealed record DaxDefineMeasure(
    string? Table,
    string Name,
    DaxExpression Expression) : DaxDefinition
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => [Expression];

    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Expression = DaxSyntaxNode.Child<DaxExpression>(children, 0) };
}

internal sealed record DaxDefineColumn(
    string Table,
    string Name,
    DaxExpression Expression) : DaxDefinition
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => [Expression];

    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Expression = DaxSyntaxNode.Child<DaxExpression>(children, 0) };
}

internal sealed record DaxDefineTable(
    string Name,
    DaxExpression Expression) : DaxDefinition
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => [Expression];

    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Expression = DaxSyntaxNode.Child<DaxExpression>(children, 0) };
}

/// <summary>
/// The function body is exposed as a child node so rewrites can reach it, while Name is kept as
/// text.
/// </summary>
internal sealed record DaxDefineFunction(
    string Name,
    DaxFunctionDefinition Function) : DaxDefinition
{
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => [Function];

    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Function = DaxSyntaxNode.Child<DaxFunctionDefinition>(children, 0) };
}

/// <summary>A slot the static parser couldn't structurally parse.</summary>
internal sealed record DaxDefineVerbatim(string Text) : DaxDefinition
{
    /// <summary>
    /// With no children, rebuilding ignores the list and returns the same instance.
    /// </summary>
    public override System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> Children => DaxSyntaxNode.NoChildren;
    protected override DaxSyntaxNode WithChildrenCore(System.Collections.Generic.IReadOnlyList<DaxSyntaxNode> children) =>
        this;
}
