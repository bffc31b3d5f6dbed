namespace Dax.Analyzer.Syntax;

/// <summary>A single <c>VAR name = value</c> entry inside a <c>DaxVarBlock</c>.</summary>
internal sealed record DaxVarDeclaration(string Name, DaxExpression Value) : DaxSyntaxNode
{
    /// <summary>
    /// The declared name is not a syntax node, so the value is the only child.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => [this.Value];

    /// <summary>
    /// Only the value is replaced; the name is kept from this declaration.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) =>
        this with { Value = DaxSyntaxNode.Child<DaxExpression>(children, 0) };
}
