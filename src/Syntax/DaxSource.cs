
namespace Dax.Analyzer.Syntax;

/// <summary>
/// The text a syntax tree was parsed from, with the object and property it belongs to.
/// </summary>
/// <remarks>
/// Carried by each <see cref="DaxSyntaxTree" />; a node's <see cref="DaxOrigin" /> identifies a place in its tree's
/// <see cref="DaxSyntaxTree.Source" />. Sources are compared by reference.
/// </remarks>
internal sealed class DaxSource
{
    /// <summary>Creates a source for <paramref name="text" />, optionally naming its
    /// <paramref name="owner" /> and the <paramref name="property" /> holding it.</summary>
    /// <seealso cref="DaxSourceKind" />
    public DaxSource(DaxSourceKind kind, string text, object? owner = null,
        DaxProperty property = DaxProperty.Unknown)
    {
        // Keeps only references: Owner is never inspected, it is only printed by ToString.
        Kind = kind;
        Text = text;
        Owner = owner;
        Property = property;
    }

    public DaxSourceKind Kind { get; }

    /// <summary>The source text.</summary>
    public string Text { get; }

    /// <summary>The object the text belongs to, or null.</summary>
    public object? Owner { get; }

    /// <summary>The property of <see cref="Owner" /> holding the text.</summary>
    public DaxProperty Property { get; }

    /// <summary>
    /// Without an owner, only the kind is printed, because Property has no meaning then.
    /// </summary>
    public override string ToString() => Owner == null ? Kind.ToString() : $"{Kind} {Owner} {Property}";
}
