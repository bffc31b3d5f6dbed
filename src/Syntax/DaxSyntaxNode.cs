using Dax.Analyzer.Ast;
using System.Collections.Immutable;
using System.Text;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// Base of the immutable syntax tree. Children are positional. An empty child
/// slot holds a DaxOmitted node, never null.
/// </summary>
internal abstract record DaxSyntaxNode
{
    /// <summary>
    /// Where the node's text is found in its <see cref="DaxSource" />.
    /// Null for nodes without a corresponding text in the source. Excluded
    /// from equality.
    /// </summary>
    public DaxOrigin? Origin { get; init; }

    /// <summary>
    /// The analysis node this node was built from (source bindings via
    /// <see cref="DaxSyntaxTree.GetSyntax" />), or null for nodes built directly
    /// (e.g. via <see cref="DaxSyntaxFactory" />). Excluded from equality: it
    /// does not change the shape of the tree.
    /// </summary>
    public DaxBaseNode? Analysis { get; init; }

    /// <summary>The node's children, in order; empty slots are <see cref="DaxOmitted" />.</summary>
    public abstract IReadOnlyList<DaxSyntaxNode> Children { get; }

    /// <summary>Rebuilds this node from new children, in the order of <see cref="Children" />.</summary>
    protected abstract DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children);

    /// <summary>
    /// This node when every one of <paramref name="children" /> is the same
    /// instance as in <see cref="Children" />; otherwise a node rebuilt from
    /// <paramref name="children" />.
    /// </summary>
    /// <exception cref="ArgumentException">
    /// The number of <paramref name="children" /> differs from <see cref="Children" />, or a
    /// child's node type differs.
    /// </exception>
    public DaxSyntaxNode WithChildren(IReadOnlyList<DaxSyntaxNode> children)
    {
        // Children may build a new list on each read, so it is fetched once and reused.
        IReadOnlyList<DaxSyntaxNode> current = Children;

        if (children.Count != current.Count)
            throw new ArgumentException($"{GetType().Name} has {current.Count} children, not {children.Count}.", nameof(children));

        for (int i = 0; i < children.Count; i++)
        {
            // Compares by reference, not by value: an equal but newly built child still forces a
            // rebuild, since it may carry a different Origin or Analysis.
            if (!ReferenceEquals(children[i], current[i]))
                return WithChildrenCore(children);
        }

        // Returns the same instance when nothing changed, which lets the rewriter and ReplaceNodes
        // share unchanged subtrees with the original.
        return this;
    }

    // Origin and Analysis take no part in equality.
    public virtual bool Equals(DaxSyntaxNode? other)
        => ReferenceEquals(this, other) || other is not null && EqualityContract == other.EqualityContract;

    /// <summary>
    /// Hashes only the type, which matches Equals here; derived records that add members extend
    /// both.
    /// </summary>
    public override int GetHashCode() => EqualityContract.GetHashCode();

    protected virtual Type EqualityContract => typeof(DaxSyntaxNode);

    /// <summary>Appends this node's own properties; true when at least one was written.</summary>
    protected virtual bool PrintMembers(StringBuilder builder) => false;

    /// <summary>Children of type <typeparamref name="T" /> as a read-only list.</summary>
    protected static IReadOnlyList<DaxSyntaxNode> ChildList<T>(EquatableArray<T> items)
        where T : DaxSyntaxNode => ImmutableArray<DaxSyntaxNode>.CastUp(items.Items);

    /// <summary>The child at <paramref name="index" />, which must be a node of type <typeparamref name="T" />.</summary>
    protected static T Child<T>(IReadOnlyList<DaxSyntaxNode> children, int index)
        where T : DaxSyntaxNode =>
        children[index] is T child
            ? child
            : throw new ArgumentException($"Child {index} must be a {typeof(T).Name}, not {children[index]?.GetType().Name ?? "null"}.", nameof(children));

    /// <summary>Children <paramref name="start" />.. of type <typeparamref name="T" />, as an equatable array.</summary>
    protected static EquatableArray<T> Slice<T>(IReadOnlyList<DaxSyntaxNode> children, int start, int count)
        where T : DaxSyntaxNode =>
        Enumerable.Range(start, count).Select(i => Child<T>(children, i)).ToEquatableArray();

    /// <summary>
    /// One shared empty list for leaf nodes, so that leaves do not each allocate one.
    /// </summary>
    protected static IReadOnlyList<DaxSyntaxNode> NoChildren { get; } = [];
}

/// <summary>An expression; record equality covers its own members.</summary>
internal abstract record DaxExpression : DaxSyntaxNode
{
    /// <summary>
    /// Gives expressions their own equality contract, so an expression never compares equal to a
    /// bare DaxSyntaxNode.
    /// </summary>
    protected override Type EqualityContract => typeof(DaxExpression);
}
