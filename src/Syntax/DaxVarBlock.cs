/*
 * Represents a VAR … RETURN block as a syntax node whose children are the declarations followed by
 * the return expression, and rebuilds it from a list in that order.
 */
namespace Dax.Analyzer.Syntax;

/// <summary>A VAR … RETURN <c>DaxVarBlock</c>.</summary>
internal sealed record DaxVarBlock(EquatableArray<DaxVarDeclaration> Variables, DaxExpression Return) : DaxExpression
{
    /// <summary>
    /// With two variables the children are [var0, var1, return], so the return always sits at index
    /// Variables.Count.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => [.. Variables, Return];

    /// <summary>
    /// The split uses the current Variables.Count, so the replacement list must keep the same
    /// number of declarations plus one return.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with
        {
            Variables = DaxSyntaxNode.Slice<DaxVarDeclaration>(children, 0, Variables.Count),
            Return = DaxSyntaxNode.Child<DaxExpression>(children, Variables.Count),
        };
}
