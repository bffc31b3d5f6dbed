namespace Dax.Analyzer.Syntax;

/// <summary>A leaf expression with no child syntax nodes.</summary>
internal abstract record DaxLeaf : DaxExpression
{
    /// <summary>
    /// Sealed so no leaf can report children, which lets tree walks stop at any leaf.
    /// </summary>
    public sealed override IReadOnlyList<DaxSyntaxNode> Children => NoChildren;

    /// <summary>
    /// A leaf has no children to replace, so the node returns itself unchanged whatever list is
    /// passed.
    /// </summary>
    protected sealed override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children) => this;
}

/// <summary>A <c>Table[Column]</c> reference, where the table may be quoted or omitted.</summary>
internal sealed record DaxColumnRef(string Table, string Column, string? Variation = null) : DaxLeaf;

/// <summary>A <c>Table[Measure]</c> reference, where the table may be quoted or omitted.</summary>
internal sealed record DaxMeasureRef(string Table, string Measure) : DaxLeaf;

/// <summary>A bare table reference (no column or bracket).</summary>
internal sealed record DaxTableRef(string Table) : DaxLeaf;

/// <summary>A reference to a VAR by name, where the name has no column/bracket.</summary>
internal sealed record DaxVariableRef(string Name) : DaxLeaf;

/// <summary>A DAX text literal (<c>"…"</c>), quotes removed.</summary>
internal sealed record DaxString(string Value) : DaxLeaf;

/// <summary>A numeric constant, preserved as text (DAX has Int64 and Currency numbers).</summary>
internal sealed record DaxNumber(string Text) : DaxLeaf
{
    /// <summary>
    /// Only a leading minus sign in the kept text counts; the text is never parsed, so "-0" is
    /// negative and "+5" is not.
    /// </summary>
    public bool IsNegative => this.Text.StartsWith("-", StringComparison.Ordinal);
}

/// <summary>A logical literal — <c>TRUE</c> or <c>FALSE</c>.</summary>
internal sealed record DaxBoolean(bool Value) : DaxLeaf;

/// <summary>A DATETIME literal.</summary>
internal sealed record DaxDate(DateTime Value) : DaxLeaf;

/// <summary>An unresolved bare identifier (function header, option keyword, etc.).</summary>
internal sealed record DaxKeyword(string Text) : DaxLeaf;

/// <summary>A call with an empty argument, which DAX interprets as BLANK().</summary>
internal sealed record DaxOmitted : DaxLeaf;
