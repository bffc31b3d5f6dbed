using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// A DAX syntax tree: its root, the source it was parsed from, and the bindings from analysis nodes to
/// syntax nodes.
/// </summary>
internal sealed class DaxSyntaxTree
{
    private readonly IReadOnlyDictionary<DaxBaseNode, DaxSyntaxNode> syntaxByAnalysis;
    /// <summary>
    /// Compares by reference, so a node rebuilt by ReplaceNode is never counted as pristine even
    /// when it is equal to an original.
    /// </summary>
    private readonly HashSet<DaxSyntaxNode> pristine = new(ReferenceEqualityComparer.Instance);

    internal DaxSyntaxTree(DaxSyntaxNode root, DaxSource source, IReadOnlyDictionary<DaxBaseNode, DaxSyntaxNode> syntaxByAnalysis,
        bool hasSyntaxErrors, DaxLocale sourceLocale)
    {
        Root = root;
        Source = source;
        this.syntaxByAnalysis = syntaxByAnalysis;
        HasSyntaxErrors = hasSyntaxErrors;
        SourceLocale = sourceLocale;

        // Snapshots every node present at construction; later edits produce new trees, so this set
        // never changes.
        foreach (DaxSyntaxNode node in root.DescendantsAndSelf())
            pristine.Add(node);
    }

    /// <summary>The tree root (a formula).</summary>
    public DaxSyntaxNode Root { get; }

    /// <summary>The source origin; every node's <see cref="DaxSyntaxNode.Origin" />, when any, refers to it.</summary>
    public DaxSource Source { get; }

    /// <summary>True when the parse reported syntax errors.</summary>
    public bool HasSyntaxErrors { get; }

    /// <summary>
    /// True when <paramref name="node" /> is one of the nodes this tree was built with.
    /// </summary>
    /// <seealso cref="DaxSyntaxNavigation.ReplaceNode"/>
    /// <seealso cref="DaxSyntaxNavigation.ReplaceNodes"/>
    public bool IsPristine(DaxSyntaxNode node) => pristine.Contains(node);

    /// <summary>The <see cref="DaxLocale" /> of this tree's source text.</summary>
    internal DaxLocale SourceLocale { get; }

    /// <summary>
    /// The syntax node bound to <paramref name="analysis" />, or null when there is none.
    /// </summary>
    public DaxSyntaxNode? GetSyntax(DaxBaseNode analysis) => syntaxByAnalysis.TryGetValue(analysis, out DaxSyntaxNode? node) ? node : null;
}
