namespace Dax.Analyzer.Syntax;

/// <summary>Traversal and editing helpers for <see cref="DaxSyntaxNode" /> trees.</summary>
internal static class DaxSyntaxNavigation
{
    /// <summary>
    /// Returns <paramref name="node" /> and all of its descendants, in
    /// pre-order (node, then first child's subtree, then the next).
    /// </summary>
    /// <remarks><see cref="DaxSyntaxNode.Children" /> are never null (empty
    /// slots hold <c>DaxOmitted</c> nodes), so the traversal is total.</remarks>
    public static IEnumerable<DaxSyntaxNode> DescendantsAndSelf(this DaxSyntaxNode node)
    {
        // The stack starts with the node itself, so the node is always yielded first, even when it
        // has no children.
        Stack<DaxSyntaxNode> pending = new([node]);

        // Uses an explicit stack instead of recursion, so a deeply nested formula cannot overflow
        // the call stack while it is enumerated lazily.
        while (pending.Count > 0)
        {
            // Each node is popped before its children are pushed, which gives pre-order: a parent
            // is always yielded before any of its descendants.
            DaxSyntaxNode current = pending.Pop();
            yield return current;

            // Reverse order keeps the yield order in document order.
            for (int i = current.Children.Count - 1; i >= 0; i--)
                pending.Push(current.Children[i]);
        }
    }

    /// <summary>
    /// The path from <paramref name="root" /> down to <paramref name="target" />
    /// (both ends included), or null when <paramref name="target" /> is not in
    /// <paramref name="root" />'s tree. A node appearing twice in the tree
    /// yields the path of its first occurrence.
    /// </summary>
    public static IReadOnlyList<DaxSyntaxNode>? FindPath(this DaxSyntaxNode root, DaxSyntaxNode target)
    {
        // One list is shared across the whole search and trimmed on the way back, so only the
        // current branch is ever held; no list is allocated for each node.
        List<DaxSyntaxNode> path = [];
        return Find(root) ? path : null;

        // Depth-first and left to right, so the first occurrence in document order wins when a
        // node instance is reachable twice.
        bool Find(DaxSyntaxNode node)
        {
            path.Add(node);

            // Matches by reference, never by record equality: two separately built "[Sales]"
            // references are equal records but count as different nodes here.
            if (ReferenceEquals(node, target))
                return true;

            foreach (DaxSyntaxNode child in node.Children)
            {
                if (Find(child))
                    return true;
            }

            // Removes this node again on a dead end, so the path holds only the chain from the
            // root down to the current node.
            path.RemoveAt(path.Count - 1);
            return false;
        }
    }

    /// <summary>The ancestors of <paramref name="target" />, from its parent up to and including <paramref name="root" />.</summary>
    /// <exception cref="ArgumentException"><paramref name="target" /> is not in <paramref name="root" />'s tree.</exception>
    public static IEnumerable<DaxSyntaxNode> Ancestors(this DaxSyntaxNode root, DaxSyntaxNode target)
    {
        // Fails on the first MoveNext rather than at the call, because this is an iterator method.
        IReadOnlyList<DaxSyntaxNode> path = FindPath(root, target) ?? throw NotInTree(nameof(target));

        // Starts at Count - 2 to skip the target itself, which is the last entry; when the target
        // is the root, nothing is yielded.
        for (int i = path.Count - 2; i >= 0; i--)
            yield return path[i];
    }

    /// <summary>
    /// A copy of <paramref name="root" /> in which <paramref name="old" /> is
    /// replaced by <paramref name="replacement" />.
    /// </summary>
    /// <remarks>
    /// The copy shares with <paramref name="root" /> every subtree that does not
    /// lead to the replaced node.
    /// </remarks>
    /// <exception cref="ArgumentException"><paramref name="old" /> is not in <paramref name="root" />'s tree.</exception>
    /// <seealso cref="ReplaceNodes" />
    /// <seealso cref="DaxSyntaxTree.SourceLocale" />
    public static DaxSyntaxNode ReplaceNode(this DaxSyntaxNode root, DaxSyntaxNode old, DaxSyntaxNode replacement) =>
        root.ReplaceNodes([(old, replacement)]);

    /// <summary>
    /// A copy of <paramref name="root" /> in which each <c>Item1</c> is replaced
    /// by its paired <c>Item2</c>, in one traversal.
    /// </summary>
    /// <remarks>
    /// See <see cref="ReplaceNode" />. A replaced node is not searched for
    /// inside another replaced node.
    /// </remarks>
    /// <exception cref="ArgumentException">A node in the first element of
    /// <paramref name="replacements" /> is not in <paramref name="root" />'s tree.</exception>
    /// <seealso cref="ReplaceNode" />
    public static DaxSyntaxNode ReplaceNodes(this DaxSyntaxNode root, IEnumerable<(DaxSyntaxNode, DaxSyntaxNode)> replacements)
    {
        // Keys are compared by reference, so only the exact instances given are replaced, never
        // other nodes that are merely equal to them.
        Dictionary<DaxSyntaxNode, DaxSyntaxNode> map = new(ReferenceEqualityComparer.Instance);

        // When the same old node is given twice, the later pair wins.
        foreach ((DaxSyntaxNode old, DaxSyntaxNode replacement) in replacements)
            map[old] = replacement;

        Replacer replacer = new(map);
        DaxSyntaxNode result = replacer.Visit(root);

        // Every key must have been met during the walk. Keys missing from the tree, or lying
        // inside another replaced node, leave Replaced smaller than the map, and the whole call
        // throws.
        return replacer.Replaced.Count < map.Count
            ? throw NotInTree(nameof(replacements))
            : result;
    }

    private static ArgumentException NotInTree(string parameter) => new("The node is not in the tree.", parameter);

    // Does not descend into a replaced node, so the copy shares every
    // other subtree with the original tree.
    private sealed class Replacer(Dictionary<DaxSyntaxNode, DaxSyntaxNode> map) : DaxSyntaxRewriter
    {
        public HashSet<DaxSyntaxNode> Replaced { get; } = new(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Stops at a node that is about to be replaced, so nodes inside it are never searched and
        /// the replacement's own subtree is not rewritten.
        /// </summary>
        protected override bool VisitChildren(DaxSyntaxNode node) => !map.ContainsKey(node);

        protected override DaxSyntaxNode Rewrite(DaxSyntaxNode node)
        {
            if (!map.TryGetValue(node, out var replacement))
                return node;

            // Records the hit so that ReplaceNodes can tell afterwards whether every requested
            // node was found.
            Replaced.Add(node);
            return replacement;
        }
    }
}
