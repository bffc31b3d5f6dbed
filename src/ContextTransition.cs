/*
 * Tracks one context transition: the row contexts active when it was created, and which of them
 * become filters as columns and tables are referenced. ActivateColumn and ActivateTable test each
 * referenced column or table against every active row context's lineage and model expansion. They
 * then pass the matching or narrowed row context to Activate, which drops it when filters are
 * removed and skips duplicates. The activated column and table sets let repeated references return
 * early. The extension method exposes the transitioned iterators, optionally rebased on a modified
 * filter context.
 */
namespace Dax.Analyzer;

using Dax.Analyzer.Util;

public class ContextTransition : AbstractContext
{
    /// <summary>
    /// A snapshot copied at construction, so later changes to the passed sequence have no effect
    /// here.
    /// </summary>
    public IReadOnlyList<RowContext> ActiveRowContexts { get; }
    public IEnumerable<RowContext> TransitionedRowContexts => transitionedRowContexts;
    public IEnumerable<Tabular.Table> ActivatedTables => activatedTables;
    /// <summary>
    /// Together with activatedTables, lets ActivateColumn skip a column it has already handled.
    /// </summary>
    readonly HashSet<Tabular.Column> activatedColumns = new HashSet<Tabular.Column>();
    readonly HashSet<Tabular.Table> activatedTables = new HashSet<Tabular.Table>();

    public bool IsRowContextActivated(RowContext rowContext) => transitionedRowContexts.Contains(rowContext);

    readonly HashSet<RowContext> transitionedRowContexts = new HashSet<RowContext>();

    /// <summary>
    /// True once at least one row context has been transitioned; recording tables alone does not
    /// make it active.
    /// </summary>
    public bool Active => transitionedRowContexts.Count > 0;

    public override ContextType Type => ContextType.Transition;

    internal ContextTransition(IEnumerable<RowContext> activeRowContexts) => ActiveRowContexts = activeRowContexts.ToList().AsReadOnly();

    internal void Activate(RowContext rowContext, IEnumerable<FilterContext> filterContexts)
    {
        // If any filter context removes all filters, the transition has no effect, so nothing is
        // recorded.
        if (filterContexts.Any(fc => fc.RemoveAllFilters || fc.RemoveAllFiltersToLastShadowFilterContext))
        {
            return;
        }

        // Keeps only columns backed by a model column whose filter no filter context removes;
        // columns without a TomColumn are dropped.
        var resultRowContext = rowContext.Iterator.Columns.Where(c => c.TomColumn != null && !filterContexts.IsFilterRemoved(c.TomColumn!)).ToList();

        if (resultRowContext.Count == 0)
        {
            return;
        }

        // Example: an iterator over three columns, one with its filter removed, becomes a new
        // table row context over the other two with the same table expression; if all three
        // survive, the original object is kept.
        rowContext = resultRowContext.Count == rowContext.Iterator.Columns.Count ? rowContext : RowContext.CreateFor.Table(resultRowContext, rowContext.TableExpression);

        // Skips a row context already recorded with the same table expression and the same columns
        // in the same order, so freshly created row contexts for a repeated reference don't pile
        // up.
        if (transitionedRowContexts.Any(rc => rc.TableExpression == rowContext.TableExpression && rc.Iterator.Columns.SequenceEqual(rowContext.Iterator.Columns)))
        {
            return;
        }

        transitionedRowContexts.Add(rowContext);
    }

    internal void ActivateColumn(Tabular.Column column, IEnumerable<FilterContext> filterContexts, IModelStructureCache modelStructureCache)
    {
        // Returns early only when both the column and its table were already recorded.
        if (activatedColumns.Contains(column) && activatedTables.Contains(column.Table))
        {
            return;
        }

        // A removed filter on either the column or its whole table cancels the transition for this
        // column.
        if (filterContexts.IsFilterRemoved(column) || filterContexts.IsFilterRemoved(column.Table))
        {
            return;
        }

        var activated = false;

        // There are three cases per row context. The iterator's lineage holds the column itself,
        // so only that column transitions. A lineage table's expansion holds the column, so its
        // whole table transitions. Or the iterator's columns lie in the column table's expansion,
        // so the row context transitions as is.
        foreach (var rc in ActiveRowContexts)
        {
            if (rc.Iterator.LineageColumns.Contains(column))
            {
                Activate(RowContext.CreateFor.ColumnExpansion(column, rc.TableExpression), filterContexts);
                activated = true;
            }
            else if (rc.Iterator.LineageTables.Any(t => modelStructureCache.HasExpandedColumn(t, column)))
            {
                Activate(RowContext.CreateFor.Table(column.Table, rc.TableExpression), filterContexts);
                activatedTables.Add(column.Table);
                activated = false;
            }
            else if (modelStructureCache.GetExpandedColumns(column.Table).Any(c => rc.Iterator.Columns.Contains(c)))
            {
                Activate(rc, filterContexts);
                activatedTables.Add(column.Table);
            }
        }

        if (activated)
        {
            activatedColumns.Add(column);
        }
    }

    internal void ActivateTable(Tabular.Table table, IEnumerable<FilterContext> filterContexts, IModelStructureCache modelStructureCache)
    {
        if (activatedTables.Contains(table))
        {
            return;
        }

        // If the filter contexts remove the filters of the active row contexts, no table can be
        // transitioned.
        if (filterContexts.IsFilterRemoved(ActiveRowContexts))
        {
            return;
        }

        var activated = false;

        foreach (var rc in ActiveRowContexts)
        {
            // Direct matches: the table is in the lineage, the iterator covers a column of the
            // table's expansion, or a lineage column belongs to the table; the whole row context
            // transitions.
            if (rc.Iterator.LineageTables.Contains(table) ||
                modelStructureCache.GetExpandedColumns(table).Any(c => rc.Iterator.Columns.Contains(c)) ||
                rc.Iterator.LineageColumns.Any(c => c.Table == table))
            {
                Activate(rc, filterContexts);
                activated = true;
            }
            else if (rc.Iterator.LineageTables.Any(t => modelStructureCache.HasExpandedTable(t, table)))
            {
                Activate(RowContext.CreateFor.Table(table, rc.TableExpression), filterContexts);
                activated = true;
            }
            else
            {
                // Otherwise the expanded tables of each lineage table are searched for the first
                // one filtered by the target table, and that expanded table transitions.
                var expandedTable = rc.Iterator.LineageTables.SelectMany(t => modelStructureCache.GetExpandedTables(t)).FirstOrDefault(exp => modelStructureCache.GetFilteringTables(exp).Contains(table));
                if (expandedTable != null)
                {
                    Activate(RowContext.CreateFor.Table(expandedTable, rc.TableExpression), filterContexts);
                    activated = true;
                }
            }
        }

        // The table is recorded only when some row context matched, so a later call retries a
        // table that matched nothing.
        if (activated)
        {
            activatedTables.Add(table);
        }
    }

    internal void ActivateTable(IEnumerable<Tabular.Table> tables)
    {
        // ToList forces Add on every table before All runs; without it, All would stop at the
        // first newly added table and leave the rest unrecorded. Returns when every table was
        // already recorded.
        if (tables.Select(t => activatedTables.Add(t)).ToList().All(added => !added))
        {
            return;
        }

        var tableSet = tables.ToHashSet();

        // Adds each active row context whose lineage tables share any of the given tables, whole
        // and directly, without going through Activate.
        foreach (var rowContext in ActiveRowContexts)
        {
            if (tableSet.Overlaps(rowContext.Iterator.LineageTables))
            {
                transitionedRowContexts.Add(rowContext);
            }
        }
    }
}

internal static class ContextTransitionExtension
{
    /// <summary>
    /// A null modified filter context returns the iterators unchanged. One that removes all filters
    /// returns nothing, because the transition has no effect. Otherwise each iterator is rebased
    /// with WithModifiedFilterContext.
    /// </summary>
    public static IEnumerable<Parser.DaxResult> GetTransitionedRowContexts(this ContextTransition contextTransition, FilterContext? modifiedFilterContext)
    {
        if (modifiedFilterContext == null)
        {
            return contextTransition.TransitionedRowContexts.Select(rc => rc.Iterator);
        }

        if (modifiedFilterContext.RemoveAllFilters || modifiedFilterContext.RemoveAllFiltersToLastShadowFilterContext)
        {
            return Enumerable.Empty<Parser.DaxResult>();
        }

        return contextTransition.TransitionedRowContexts.Select(rc => rc.Iterator.WithModifiedFilterContext(modifiedFilterContext));
    }
}
