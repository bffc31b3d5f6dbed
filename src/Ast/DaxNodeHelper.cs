/*
 * Extension methods that query the DAX syntax tree. They classify ANTLR parse contexts and
 * analyzer nodes as blanks, keywords, logical values or function calls, climb Parent links to find
 * ancestors and in-scope variables, and walk down Children to find nodes that match a predicate.
 * The downward walks are lazy iterators built the same way: a work collection is seeded with the
 * root, null entries are skipped, each node is yielded before its children are added, and a UDF
 * invocation's body is added when includeUdfBody is set. The Dfs overloads use a queue, so nodes
 * come out level by level. The Bfs overloads use a stack, so each branch is finished before its
 * siblings. The search helpers such as WhereBfs and FirstOfTypeDfs are thin LINQ filters over
 * those walks.
 */
namespace Dax.Analyzer.Ast;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Antlr4.Runtime;
using Dax.Analyzer.Internal;

[SuppressMessage("Major Code Smell", "S1066:Mergeable \"if\" statements should be combined", Justification = "Kept for code readability in this case.")]
public static class DaxNodeHelper
{
    /// <summary>
    /// A node counts as multi-column when its result is not scalar and it has no error, and
    /// IsScalar below is the mirror test on IsTable; a node with an error is neither multi-column
    /// nor scalar.
    /// </summary>
    public static bool IsMultiColumn(this DaxBaseNode node) => !node.Result.IsScalar && !node.HasError;

    public static bool IsScalar(this DaxBaseNode node) => !node.Result.IsTable && !node.HasError;

    /// <summary>
    /// Yields the variables visible from the node, nearest scope first, by climbing Parent links
    /// until the root or a MeasureRefNode parent is reached. The MeasureRefNode itself is never
    /// inspected, and because this is an iterator nothing is walked until the result is enumerated.
    /// </summary>
    public static IEnumerable<DaxVariable> GetVariables(this DaxBaseNode node)
    {
        while (node is not null)
        {
            // if current node is a VariableDeclarationNode, it is because we are in the expression or return expression of a single variable
            // we need to get the variables declared before this one in the VariableDeclarationBlockNode
            if (node is VariableDeclarationNode v and { Parent: IVariableDeclarationBlock vdb })
            {
                // Only the variables declared before the current one are in scope for its
                // expression; for a block A, B, C, being inside B yields only A. If the node is
                // not in the list, IndexOf gives -1 and nothing is yielded.
                var currentVarIndex = vdb.Variables.IndexOf(v);
                for (int i = 0; i < currentVarIndex; i++)
                {
                    yield return vdb.Variables[i].Variable;
                }

                // Stepping to the block here, together with the step at the bottom of the loop,
                // skips the block itself, so the branch below never yields the current variable or
                // the ones after it.
                node = node.Parent;
            }

            // if current node is a VariableDeclarationBlockNode, it is because we are in the return expression
            // we need to get the variables declared in this block
            else if (node is VariableDeclarationBlockNode { Variables: var declarationBlockVariables })
            {
                foreach (var dbv in declarationBlockVariables)
                {
                    yield return dbv.Variable;
                }
            }

            else if (node is QueryNode { VariableDeclarations: var variableDeclarations })
            {
                foreach (var dbv in variableDeclarations)
                {
                    yield return dbv.Variable;
                }
            }


            // The check runs after moving up, so the walk stops before a MeasureRefNode is
            // examined.
            node = node.Parent;
            if (node is MeasureRefNode)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Token types that IsKeyword checks in addition to its 5 to 100 range test.
    /// </summary>
    static readonly int[] otherKeyWords =
    {
        43,
        33,
        34,
        35,
        36,
        58,
    };

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this means blank, or a function call whose start
    /// token maps to one of the allowed functions; an empty list accepts any function call.
    /// </summary>
    public static bool IsFunctionCallOrBlank(this ParserRuleContext context, params DaxFunction[] allowedFunctions)
        => IsBlank(context)
        || context is DaxParser.FunctionCallExprContext
            && (allowedFunctions.Length == 0 || allowedFunctions.Contains(context.Start.GetFunction()));

    public static bool IsFunctionCall(this ParserRuleContext context, params DaxFunction[] allowedFunctions)
        => context is DaxParser.FunctionCallExprContext
            && (allowedFunctions.Length == 0 || allowedFunctions.Contains(context.Start.GetFunction()));

    /// <summary>
    /// A context with a single child is judged by its start token type; any other context must be a
    /// TRUE or FALSE function call.
    /// </summary>
    public static bool IsLogical(this ParserRuleContext context)
        => context.ChildCount == 1
            ? context.Start.Type is 56 or 57
            : IsFunctionCall(context, DaxFunction.TRUE, DaxFunction.FALSE);

    /// <summary>
    /// Only a context covering one token qualifies, meaning Stop equals Start or is unset. With no
    /// allowedKeywords any keyword type passes; otherwise the type must be listed, so type 43 with
    /// allowedKeywords {43} gives true.
    /// </summary>
    public static bool IsKeyword(this ParserRuleContext context, params int[] allowedKeywords)
    {
        var type = context.Start.Type;
        if (context.Start == context.Stop || context.Stop is null)
        {
            if ((type is >= 5 and <= 100) || otherKeyWords.Contains(type))
            {
                return allowedKeywords.Length == 0 || allowedKeywords.Any(kw => kw == type);
            }
        }

        return false;
    }

    /// <summary>
    /// Blank means either a delimited expression that is a lone type 131 token or runs from a type
    /// 129 token to a type 131 token, or a literal rule that consumed no tokens, which ANTLR marks
    /// with a Stop token whose index is lower than Start's.
    /// </summary>
    public static bool IsBlank(this ParserRuleContext context, params int[] allowedKeywords)
    {
        var endToken = context.Stop ?? context.Start;
        if (context is DaxParser.DelimitedExprContext)
        {
            if (context.Start == endToken && context.Start.Type == 131)
            {
                return true;
            }

            if (context.Start.Type == 129 && endToken.Type == 131)
            {
                return true;
            }
        }

        if (context is DaxParser.LiteralContext { Start.TokenIndex: var tokenIndex } && tokenIndex > endToken.TokenIndex)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// IsBlank is called without keywords, so allowedKeywords only narrows the keyword test.
    /// </summary>
    public static bool IsKeywordOrBlank(this ParserRuleContext context, params int[] allowedKeywords)
    {
        if (IsBlank(context))
        {
            return true;
        }

        return IsKeyword(context, allowedKeywords);
    }

    /// <summary>
    /// In the node-level overloads, anything that is not a FunctionNode gives false.
    /// </summary>
    public static bool IsFunction(this DaxBaseNode node, params DaxFunction[] functions) => node is FunctionNode fn ? functions.Contains(fn.Function) : false;
    public static bool IsFunction(this DaxBaseNode node, DaxFunction function) => node is FunctionNode fn && fn.Function == function;
    /// <summary>
    /// functionNode is set whenever the node is a FunctionNode, even when its function differs and
    /// false is returned, so a non-null out value alone does not signal a match.
    /// </summary>
    public static bool IsFunction(this DaxBaseNode node, DaxFunction function, out FunctionNode functionNode)
    {
        functionNode = node as FunctionNode;
        if (functionNode == null)
        {
            return false;
        }

        return functionNode.Function == function;
    }
    /// <summary>
    /// As above, the out value is filled for any FunctionNode regardless of whether its function is
    /// in the set.
    /// </summary>
    public static bool IsFunction(this DaxBaseNode node, IEnumerable<DaxFunction> functions, out FunctionNode functionNode)
    {
        functionNode = node as FunctionNode;
        if (functionNode == null)
        {
            return false;
        }

        return functions.Contains(functionNode.Function);
    }
    public static bool IsBlank(this DaxBaseNode node) => node is LiteralNode { IsBlank: true };
    /// <summary>
    /// Works like the context version but on built nodes: it accepts a blank literal, or a
    /// KeywordNode whose TokenType is allowed, and any keyword when none are given.
    /// </summary>
    public static bool IsKeywordOrBlank(this DaxBaseNode node, params int[] allowedKeywords)
    {
        if (node is LiteralNode { IsBlank: true })
        {
            return true;
        }

        return node is KeywordNode kn && (allowedKeywords.Length == 0 || allowedKeywords.Any(kw => kw == kn.TokenType));
    }

    /// <summary>
    /// Recurses upward until the parent is null or an UnknownNode, so an UnknownNode is never
    /// returned as the root of a node below it. Recursion depth equals the node's depth in the
    /// tree.
    /// </summary>
    public static DaxBaseNode GetRootNode(this DaxBaseNode node)
    {
        if (node.Parent != null && node.Parent is not UnknownNode)
        {
            return node.Parent.GetRootNode();
        }
        return node;
    }

    /// <summary>
    /// Built on the stack-based Bfs, so results arrive branch by branch rather than level by level.
    /// </summary>
    public static IEnumerable<DaxBaseNode> FindContextTransitions(this DaxBaseNode root) => root.WhereBfs(n => n.ContextTransition);

    public static IEnumerable<DaxBaseNode> FindMeasureReferences(this DaxBaseNode root) => root.WhereBfs(n => n is MeasureRefNode);

    /// <summary>
    /// Excludes the node itself and yields the nearest parent first.
    /// </summary>
    public static IEnumerable<DaxBaseNode> GetAncestors(this DaxBaseNode node)
    {
        node = node.Parent;
        while (node is not null)
        {
            yield return node;
            node = node.Parent;
        }
    }

    public static IEnumerable<DaxBaseNode> GetAncestorsAndSelf(this DaxBaseNode node)
    {
        while (node is not null)
        {
            yield return node;
            node = node.Parent;
        }
    }

    /// <summary>
    /// With includeSelf false the search starts at the parent; returns null when no ancestor is a
    /// T.
    /// </summary>
    public static T GetFirstAncestor<T>(this DaxBaseNode node, bool includeSelf = true)
        where T : DaxBaseNode
    {
        node = includeSelf ? node : node.Parent;
        while (node is not null)
        {
            if (node is T ret)
            {
                return ret;
            }

            node = node.Parent;
        }

        return null;
    }

    /// <summary>
    /// Starts at the node itself and returns the first T that the predicate accepts, or null.
    /// </summary>
    public static T GetFirstAncestor<T>(this DaxBaseNode node, Predicate<T> predicate)
        where T : DaxBaseNode
    {
        while (node is not null)
        {
            if (node is T ret && predicate(ret))
            {
                return ret;
            }

            node = node.Parent;
        }

        return null;
    }

    public static DaxBaseNode GetFirstAncestor(this DaxBaseNode node, Predicate<DaxBaseNode> predicate)
    {
        while (node is not null)
        {
            if (predicate(node))
            {
                return node;
            }

            node = node.Parent;
        }

        return null;
    }

    /// <summary>
    /// Also tests the node itself before its parents.
    /// </summary>
    public static FunctionNode GetFirstAncestorFunction(this DaxBaseNode node, Func<FunctionNode, bool> predicate)
    {
        while (node is not null)
        {
            if (node is FunctionNode fn && predicate(fn))
            {
                return fn;
            }

            node = node.Parent;
        }

        return null;
    }

    /// <summary>
    /// Excludes the node itself: it steps to the parent before testing and ends when the parent
    /// chain runs out.
    /// </summary>
    public static bool HasAncestor<T>(this DaxBaseNode node)
    {
        while (node is not null)
        {
            node = node.Parent;
            if (node is T)
            {
                return true;
            }
        }

        return false;
    }

    public static bool HasAncestor(this DaxBaseNode node, Predicate<DaxBaseNode> predicate)
    {
        while (node is not null)
        {
            node = node.Parent;
            // The null check keeps the predicate from being called once the walk passes the root.
            if (node is not null && predicate(node))
            {
                return true;
            }
        }

        return false;
    }

    public static bool HasAncestor(this DaxBaseNode node, DaxBaseNode ancestor)
    {
        while (node is not null)
        {
            node = node.Parent;
            if (node == ancestor)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Passes false explicitly, so UDF bodies are never entered.
    /// </summary>
    public static IEnumerable<DaxBaseNode> WhereDfs(this DaxBaseNode root, Func<DaxBaseNode, bool> predicate)
        => root.Dfs(false).Where(predicate);

    public static IEnumerable<DaxBaseNode> WhereBfs(this DaxBaseNode root, Func<DaxBaseNode, bool> predicate) => root.Bfs().Where(predicate);

    public static DaxBaseNode FirstBfs(this DaxBaseNode root, Func<DaxBaseNode, bool> predicate) => root.Bfs().FirstOrDefault(predicate);

    public static DaxBaseNode FirstDfs(this DaxBaseNode root, Func<DaxBaseNode, bool> predicate) => root.Dfs().FirstOrDefault(predicate);

    /// <summary>
    /// The predicate only decides whether a node's children are queued; the node itself is always
    /// yielded. A UDF body is still queued when includeUdfBody is set, even if the predicate
    /// refused the children.
    /// </summary>
    public static IEnumerable<DaxBaseNode> Dfs(this DaxBaseNode root, Func<DaxBaseNode, bool> enumerateChildren, bool includeUdfBody = false)
    {
        var q = new Queue<DaxBaseNode>();
        q.Enqueue(root);

        while (q.Count > 0)
        {
            DaxBaseNode current = q.Dequeue();
            // Null children are dropped here when dequeued, not when queued.
            if (current != null)
            {
                yield return current;

                if (enumerateChildren(current))
                {
                    foreach (var child in current.Children)
                    {
                        q.Enqueue(child);
                    }
                }

                if (includeUdfBody
                     && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Enqueue(udfNode.Body);
                }
            }
        }
    }

    /// <summary>
    /// The predicate is asked once per child along with its position. The index counts every child,
    /// null ones included, so with children a, null, b the child b is asked with index 2.
    /// </summary>
    public static IEnumerable<DaxBaseNode> Dfs(this DaxBaseNode root, Func<DaxBaseNode, int, bool> enumerateChildren, bool includeUdfBody = false)
    {
        var q = new Queue<DaxBaseNode>();
        q.Enqueue(root);

        while (q.Count > 0)
        {
            var current = q.Dequeue();
            if (current != null)
            {
                yield return current;
                var childIndex = 0;
                foreach (var child in current.Children)
                {
                    if (enumerateChildren(current, childIndex))
                    {
                        q.Enqueue(child);
                    }
                    ++childIndex;
                }

                if (includeUdfBody
                 && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Enqueue(udfNode.Body);
                }
            }
        }
    }

    public static IEnumerable<DaxBaseNode> Dfs(this DaxBaseNode root, bool includeUdfBody = false)
    {
        var q = new Queue<DaxBaseNode>();
        q.Enqueue(root);

        while (q.Count > 0)
        {
            DaxBaseNode current = q.Dequeue();
            if (current != null)
            {
                yield return current;

                foreach (var child in current.Children)
                {
                    q.Enqueue(child);
                }

                if (includeUdfBody
                 && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Enqueue(udfNode.Body);
                }
            }
        }
    }

    /// <summary>
    /// Works like the queue version but uses a stack. Children pushed in order pop in reverse, so
    /// for children a, b, c the whole subtree of c is yielded before those of b and a.
    /// </summary>
    public static IEnumerable<DaxBaseNode> Bfs(this DaxBaseNode root, Func<DaxBaseNode, int, bool> enumerateChild, bool includeUdfBody = false)
    {
        var q = new Stack<DaxBaseNode>();
        q.Push(root);

        while (q.Count > 0)
        {
            var current = q.Pop();
            if (current != null)
            {
                yield return current;
                var childIndex = 0;
                foreach (var child in current.Children)
                {
                    if (enumerateChild(current, childIndex))
                    {
                        q.Push(child);
                    }
                    ++childIndex;
                }

                // The body is pushed after the children, so it is popped and walked before any of
                // them.
                if (includeUdfBody
                 && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Push(udfNode.Body);
                }
            }
        }
    }
    /// <summary>
    /// Whole-or-nothing variant: when the predicate refuses a node, none of its children are
    /// pushed, but the node is still yielded.
    /// </summary>
    public static IEnumerable<DaxBaseNode> Bfs(this DaxBaseNode root, Func<DaxBaseNode, bool> enumerateChildren, bool includeUdfBody = false)
    {
        var q = new Stack<DaxBaseNode>();
        q.Push(root);

        while (q.Count > 0)
        {
            var current = q.Pop();
            if (current != null)
            {
                yield return current;
                if (enumerateChildren(current))
                {
                    foreach (var child in current.Children)
                    {
                        q.Push(child);
                    }
                }

                if (includeUdfBody
                 && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Push(udfNode.Body);
                }
            }
        }
    }
    /// <summary>
    /// Whole-tree stack walk that FirstBfs, WhereBfs and the FirstOfTypeBfs helpers rely on; UDF
    /// bodies are skipped unless requested.
    /// </summary>
    public static IEnumerable<DaxBaseNode> Bfs(this DaxBaseNode root, bool includeUdfBody = false)
    {
        var q = new Stack<DaxBaseNode>();
        q.Push(root);

        while (q.Count > 0)
        {
            DaxBaseNode current = q.Pop();
            if (current != null)
            {
                yield return current;

                foreach (var child in current.Children)
                {
                    q.Push(child);
                }

                if (includeUdfBody
                 && current is UdfInvocationNode { Body: not null } udfNode)
                {
                    q.Push(udfNode.Body);
                }
            }
        }
    }

    /// <summary>
    /// OfType drops nodes that are not T before the predicate runs; the result is null when nothing
    /// matches.
    /// </summary>
    public static T FirstOfTypeBfs<T>(this DaxBaseNode root, Func<T, bool> predicate) where T : DaxBaseNode
        => root.Bfs().OfType<T>().FirstOrDefault(predicate);
    public static T FirstOfTypeBfs<T>(this DaxBaseNode root) where T : DaxBaseNode
        => root.Bfs().OfType<T>().FirstOrDefault();
    public static T FirstOfTypeDfs<T>(this DaxBaseNode root) where T : DaxBaseNode
        => root.Dfs().OfType<T>().FirstOrDefault();
}
