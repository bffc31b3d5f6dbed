/*
 * Rewrites nodes of a DAX syntax tree into table expressions. A scalar predicate becomes FILTER
 * over KEEPFILTERS or REMOVEFILTERS of its first physical column. A bare column reference becomes
 * CALCULATETABLE over DISTINCT of that column. Each new outer node takes the replaced node's
 * parent, argument index and character span, so it can be put where the old node was. Each inner
 * node gets the outer node as its parent, argument index 0 and its own evaluation context.
 */
using Dax.Analyzer.Ast.Filters;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast.Filters;

internal static class DaxRewriter
{
    /// <summary>
    /// Builds FILTER(KEEPFILTERS-or-REMOVEFILTERS(col), predicate). Args[0] starts as null because
    /// the inner node needs the FILTER node as its parent, so it is filled in only after that node
    /// exists.
    /// </summary>
    internal static FunctionNode FromScalarPredicate(DaxBaseNode scalarPredicate)
    {
        // The search is breadth-first, so the shallowest physical column reference in the
        // predicate is the one that is chosen.
        ColumnRefNode columnNode = scalarPredicate.FirstOfTypeBfs<ColumnRefNode>(c => c.IsPhysical);
        var filterFun = new FunctionNode
        {
            Function = DaxFunction.FILTER,
            Args = [null, scalarPredicate],
            Result = DaxResult.TableFactory.Column(columnNode.Column.TomColumn),
            Parent = scalarPredicate.Parent,
            ArgIndex = scalarPredicate.ArgIndex,
            FromChar = scalarPredicate.FromChar,
            ToChar = scalarPredicate.ToChar,
        };

        // The FILTER node keeps the predicate's local contexts, so whatever those contexts hold is
        // still seen from the new position in the tree.
        filterFun.EvaluationContext = new EvaluationContext(filterFun, null, scalarPredicate.EvaluationContext.LocalContexts);

        // The predicate's filter type picks the wrapper: KeepFilters gives KEEPFILTERS, and any
        // other value gives REMOVEFILTERS.
        var keepFilters = new FunctionNode
        {
            Function = scalarPredicate.Result.FilterType == ResultFilterType.KeepFilters
                                            ? DaxFunction.KEEPFILTERS
                                            : DaxFunction.REMOVEFILTERS,
            Args = [columnNode],
            Result = DaxResult.TableFactory.Column(columnNode.Column.TomColumn),
            Parent = filterFun,
            ArgIndex = 0
        };
        // Unlike the FILTER node, the inner node passes null for both other arguments, so it
        // carries no local contexts of its own.
        keepFilters.EvaluationContext = new EvaluationContext(keepFilters, null, null);
        // The predicate is evaluated inside FILTER's iteration, so it needs a row context over
        // the inner table node's column.
        scalarPredicate.EvaluationContext.Add(RowContext.CreateFor.Iteration(keepFilters.Result, keepFilters));

        filterFun.Args[0] = keepFilters;

        return filterFun;
    }

    /// <summary>
    /// Builds CALCULATETABLE(DISTINCT(col)) in the column reference's place in the tree. Only the
    /// outer node receives the column's Visitor.
    /// </summary>
    internal static FunctionNode RewriteToCalculateTableDistinctExpression(ColumnRefNode columnNode)
    {
        var calcTableNode = new FunctionNode
        {
            Function = DaxFunction.CALCULATETABLE,
            Args = new DaxBaseNode[1],
            Result = DaxResult.TableFactory.Column(columnNode.Column.TomColumn),
            Parent = columnNode.Parent,
            ArgIndex = columnNode.ArgIndex,
            FromChar = columnNode.FromChar,
            ToChar = columnNode.ToChar,
            Visitor = columnNode.Visitor
        };

        calcTableNode.EvaluationContext = new EvaluationContext(calcTableNode, null, columnNode.EvaluationContext.LocalContexts);

        // Inside an active row context, CALCULATETABLE turns the current rows into a filter over
        // the column. Without this block, no transition is recorded.
        if (calcTableNode.EvaluationContext.HasActiveRowContext())
        {
            // The row contexts are copied into an array first, so the set passed to both Adds
            // below is fixed before those Adds change the context.
            RowContext[] rctx = calcTableNode.EvaluationContext.ActiveRowContexts.ToArray();
            calcTableNode.EvaluationContext.GetFilterContext(); // Capture Filter Context before adding Row Context Transition.
            calcTableNode.EvaluationContext.Add(new ContextTransition(rctx));
            calcTableNode.EvaluationContext.Add(FilterContext.FromRowContexts(columnNode, rctx));
        }

        var distinctNode = new FunctionNode
        {
            Function = DaxFunction.DISTINCT,
            Args = [columnNode],
            Result = DaxResult.TableFactory.Column(columnNode.Column.TomColumn),
            Parent = calcTableNode,
            ArgIndex = 0
        };

        distinctNode.EvaluationContext = new EvaluationContext(distinctNode, null, null);
        calcTableNode.Args[0] = distinctNode;

        return calcTableNode;
    }
}
