namespace Dax.Analyzer.Syntax;

/// <summary>
/// Rebuilds a tree bottom-up, descending only while
/// <see cref="VisitChildren" /> says so. A node whose children all come back
/// unchanged is kept as it is; otherwise it is copied through
/// <see cref="DaxSyntaxNode.WithChildren" />.
/// </summary>
internal abstract class DaxSyntaxRewriter
{
    protected DaxSyntaxRewriter() { }

    /// <summary>
    /// Maps a node whose children were all visited - or not visited at all -.
    /// Must not return a null node: empty child slots hold <c>DaxOmitted</c>
    /// nodes.
    /// </summary>
    protected abstract DaxSyntaxNode Rewrite(DaxSyntaxNode node);

    public DaxSyntaxNode Visit(DaxSyntaxNode node)
    {
        // A node that is not descended into goes straight to Rewrite with its original children.
        if (!VisitChildren(node))
            return Rewrite(node);

        IReadOnlyList<DaxSyntaxNode> children = node.Children;
        DaxSyntaxNode[]? rewritten = null;

        for (int i = 0; i < children.Count; i++)
        {
            DaxSyntaxNode child = Visit(children[i]);

            // The copy array is allocated lazily, on the first changed child, so a subtree with no
            // changes allocates nothing and keeps its identity.
            if (rewritten is null)
            {
                if (ReferenceEquals(child, children[i]))
                    continue;

                rewritten = new DaxSyntaxNode[children.Count];

                // Back-fills the children that were skipped before the first change; those are all
                // unchanged originals.
                for (int j = 0; j < i; j++)
                    rewritten[j] = children[j];
            }

            rewritten[i] = child;
        }

        // Rewrite sees the node after its children were rewritten, which makes the whole walk
        // bottom-up.
        return Rewrite(rewritten is null ? node : node.WithChildren(rewritten));
    }

    protected virtual bool VisitChildren(DaxSyntaxNode node) => true;
}
