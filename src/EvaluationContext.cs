/*
 * Represents the stack of evaluation contexts that are active at a DAX node: its own local
 * contexts plus those of its ancestors. Enumeration walks from the innermost context outward,
 * taking the node's local contexts newest first and then each parent's in turn, so Peek and the
 * row-context helpers see the nearest context first. The filter context is flattened from the
 * node. CreateContextFor builds starting contexts that hold a single row context for calculated
 * columns, tables and row-level security.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dax.Analyzer;

[Localizable(false)]
public class EvaluationContext : IEnumerable<AbstractContext>
{
    internal EvaluationContext(IEnumerable<AbstractContext> localContexts)
    {
        if (localContexts != null)
        {
            this.localContexts = localContexts.ToArray();
        }
    }

    internal EvaluationContext(params AbstractContext[] contexts)
        : this((IEnumerable<AbstractContext>)contexts)
    {
    }

    internal EvaluationContext(DaxBaseNode node, DaxVisitor visitor, IEnumerable<AbstractContext> localContexts = null)
        : this(localContexts)
    {
        Node = node;
        Visitor = visitor;
    }

    private AbstractContext[] localContexts = Array.Empty<AbstractContext>();

    internal AbstractContext[] LocalContexts => localContexts;

    internal int LocalContextsCount => localContexts.Length;

    internal bool HasActiveContextTransition =>
      localContexts.Any(c =>
      {
          return c is ContextTransition t && t.Active;
      });

    /// <summary>
    /// Visitor that can be used to analyze contexts further.
    /// </summary>
    internal DaxVisitor Visitor { get; set; }

    /// <summary>
    /// Node that defined the contexts.
    /// </summary>
    internal DaxBaseNode Node { get; }

    internal void Add(AbstractContext context)
    {
        // The array grows by one slot per call and the new context goes last, which enumeration
        // treats as the innermost.
        Array.Resize(ref localContexts, localContexts.Length + 1);
        localContexts[localContexts.Length - 1] = context;
    }

    /// <returns>Returns the innermost context (first to be applied) if there are any. Null otherwise.</returns>
    public AbstractContext Peek()
    {
        return this.FirstOrDefault();
    }

    public IEnumerator<AbstractContext> GetEnumerator()
    {
        for (int i = LocalContextsCount - 1; i >= 0; i--)
        {
            yield return LocalContexts[i];
        }

        // For example, local contexts [A, B] and a parent with [C] enumerate as B, A, C. The walk
        // stops at the first ancestor that has no evaluation context, even if ancestors higher up
        // have one.
        DaxBaseNode n = Node?.Parent;
        while (n != null && n.EvaluationContext != null)
        {
            var ec = n.EvaluationContext;
            for (int i = ec.LocalContextsCount - 1; i >= 0; i--)
            {
                yield return ec.LocalContexts[i];
            }

            n = n.Parent;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public string GetFilterContextAsString(string orgDax)
    {
        var ctx = GetFilterContext();
        if (ctx == null || ctx.ColumnFilters.Count == 0)
            return "(No filter)";

        string str = "";
        foreach (var x in ctx.ColumnFilters.OrderBy(c => c.Key.Table.Name).ThenBy(c => c.Key.Name))
        {
            str += $"'{x.Key.Table.Name}'[{x.Key.Name}] :: \r\n\t" + string.Join("\r\n\t", (x.Value.Select(n =>
            {
                var firstMeasRef = n.GetFirstAncestor<ExpandedMeasureRefNode>(true);
                // The text comes from the measure expression when GetFirstAncestor finds an
                // enclosing expanded measure reference, and from the given DAX otherwise. FromChar
                // and ToChar are both inclusive, so the range 5 to 9 yields 5 characters.
                return (firstMeasRef == null ? orgDax : firstMeasRef.Measure.Expression).Substring(n.FromChar, n.ToChar - n.FromChar + 1);
            }).ToArray())) + "\r\n";
        }

        return str;
    }

    public FilterContext GetFilterContext()
    {
        return FilterContext.Flatten(Node);
    }

    /// <summary>
    /// This checks only this node's own contexts, unlike HasActiveRowContext, which is delegated to
    /// the helper.
    /// </summary>
    public bool HasLocalRowContext => this.LocalContexts.Any(l => l.Type == ContextType.Row);

    public bool HasActiveRowContext => EvaluationContextHelper.HasActiveRowContext(this);

    public IEnumerable<RowContext> ActiveRowContexts => EvaluationContextHelper.GetActiveRowContexts(this);
}

public static class CreateContextFor
{
    public static EvaluationContext CalculatedColumn(CalculatedColumn column)
    {
        return new EvaluationContext(new[] { RowContext.CreateFor.CalculatedColumn(column) });
    }

    public static EvaluationContext RLS(TablePermission tablePermission)
    {
        // The row context iterates the table that the permission applies to.
        return new EvaluationContext(new[] { RowContext.CreateFor.Table(tablePermission.Table) });
    }

    public static EvaluationContext Table(Table table)
    {
        return new EvaluationContext(new[] { RowContext.CreateFor.Table(table) });
    }
}
