/*
 * Models the filters in force while an expression is evaluated. FromFilterExpressions builds one
 * context from CALCULATE-style filter arguments, FromRowContexts builds one from a context
 * transition, and Flatten merges every filter context a node sees into one, cached per node. The
 * constructor turns filters into removals: overriding column filters become Overridden removals,
 * filtered date columns clear their date table, and overriding table filters go to a weak set.
 * IsFilterRemoved then answers queries against the removals and the remove-all flag.
 */
using System.Runtime.CompilerServices;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

/// <summary>
/// The filters that CALCULATE arguments (or transitioned row contexts) put on columns and tables,
/// the filters they remove and the relationships they change. A filter not under KEEPFILTERS
/// overrides the outer filters on its model columns, and weakly on its lineage tables; filtering
/// the date column of a date table removes the filters on that table.
/// </summary>
public class FilterContext : AbstractContext
{
    /// <summary>
    /// Keys are held weakly, so a cached flattened context lives no longer than its node.
    /// </summary>
    static readonly ConditionalWeakTable<DaxBaseNode, FilterContext> flattened = new();

    /// <summary>
    /// Kept private; table filters show outside only through the weak removal set they produce.
    /// </summary>
    readonly IReadOnlyDictionary<Table, IReadOnlyList<DaxBaseNode>> tableFilters;
    /// <summary>
    /// Marks contexts built by FromRowContexts, which Flatten skips after an ALLSELECTED-style
    /// removal.
    /// </summary>
    readonly bool fromRowContexts;

    public override ContextType Type => RemoveAllFilters ? ContextType.FilterClear : ContextType.Filter;
    public DaxBaseNode Node { get; }
    public IReadOnlyDictionary<Column, IReadOnlyList<DaxBaseNode>> ColumnFilters { get; }
    public IReadOnlyDictionary<Relationship, CrossFilterDirection> ModifiedRelationships { get; }
    public IReadOnlyDictionary<Column, FilterRemoval> ColumnFilterRemovals { get; }
    public IReadOnlyDictionary<Table, FilterRemoval> TableFilterRemovals { get; }
    public IReadOnlySet<Table> TableFiltersRemovalsWeak { get; }
    public bool RemoveAllFilters { get; }
    public bool RemoveAllFiltersToLastShadowFilterContext { get; }

    public FilterContext(DaxBaseNode node,
        IReadOnlyDictionary<Column, IReadOnlyList<DaxBaseNode>> columnFilters,
        IReadOnlyDictionary<Table, IReadOnlyList<DaxBaseNode>> tableFilters,
        IReadOnlySet<DaxBaseNode> keptFilters,
        IReadOnlyDictionary<Relationship, CrossFilterDirection> modifiedRelationships,
        IReadOnlyDictionary<Column, FilterRemoval> columnFilterRemovals,
        IReadOnlyDictionary<Table, FilterRemoval> tableFilterRemovals,
        IReadOnlySet<Table> tableFiltersRemovalsWeak,
        bool removeAllFilters, bool removeAllFiltersToLastShadowFilterContext, bool fromRowContexts)
    {
        Node = node;
        // Null arguments become empty collections, which is how FromRowContexts leaves its unused
        // parts out.
        ColumnFilters = columnFilters ?? Empty<Column, IReadOnlyList<DaxBaseNode>>.Dictionary;
        this.tableFilters = tableFilters ?? Empty<Table, IReadOnlyList<DaxBaseNode>>.Dictionary;
        ModifiedRelationships = modifiedRelationships ?? Empty<Relationship, CrossFilterDirection>.Dictionary;
        RemoveAllFilters = removeAllFilters;
        RemoveAllFiltersToLastShadowFilterContext = removeAllFiltersToLastShadowFilterContext;
        this.fromRowContexts = fromRowContexts;

        // A filter list overrides unless every filter in it is kept; with keptFilters null, as
        // from FromRowContexts, every list overrides. A column filtered by both KEEPFILTERS(x) and
        // y overrides because of y.
        bool Overrides(IReadOnlyList<DaxBaseNode> filters) => keptFilters == null || !filters.All(keptFilters.Contains);
        // Explicit column removals are merged with the columns whose filters override, the latter
        // marked Overridden.
        var columnRemovals = new Dictionary<Column, FilterRemoval>().AddFilterRemoval(columnFilterRemovals ?? Empty<Column, FilterRemoval>.Dictionary)
            .AddFilterRemoval(ColumnFilters.Where(f => Overrides(f.Value)).Select(f => f.Key), FilterRemoval.Overridden);
        ColumnFilterRemovals = columnRemovals;
        // A filtered DateTime column of a table marked as a date table removes the filters of that
        // whole table.
        TableFilterRemovals = new Dictionary<Table, FilterRemoval>().AddFilterRemoval(tableFilterRemovals ?? Empty<Table, FilterRemoval>.Dictionary)
            .AddFilterRemoval(ColumnFilters.Keys.Where(c => c.DataType == DataType.DateTime && c.Table.IsDateTable()).Select(c => c.Table), FilterRemoval.DateTable);
        // Overriding table filters go only to this weak set, never to TableFilterRemovals, so
        // IsFilterRemoved does not count them.
        TableFiltersRemovalsWeak = new HashSet<Table>((tableFiltersRemovalsWeak ?? Empty<Table>.Set)
            .Concat(this.tableFilters.Where(f => Overrides(f.Value)).Select(f => f.Key)));
    }

    public bool IsFilterRemoved(Table table) => RemoveAllFilters || TableFilterRemovals.ContainsKey(table);

    /// <summary>
    /// A column counts as cleared when its table is cleared or the column itself is.
    /// </summary>
    public bool IsFilterRemoved(Column column) => IsFilterRemoved(column.Table) || ColumnFilterRemovals.ContainsKey(column);

    /// <summary>
    /// One filter context for all those the node sees, innermost first: an outer filter counts
    /// only where no inner context removed it. REMOVEFILTERS() ends the walk, and ALLSELECTED()
    /// drops the filters that came from row contexts. Null when there are none. Kept per node, so
    /// contexts added to the node later do not change it.
    /// </summary>
    public static FilterContext Flatten(DaxBaseNode node)
        => node == null ? null : flattened.GetValue(node, n => Flatten(n, n.EvaluationContext ?? Enumerable.Empty<AbstractContext>()));

    static FilterContext Flatten(DaxBaseNode node, IEnumerable<AbstractContext> contexts)
    {
        var columnFilters = new Dictionary<Column, IReadOnlyList<DaxBaseNode>>();
        var tableFilters = new Dictionary<Table, IReadOnlyList<DaxBaseNode>>();
        var relationships = new Dictionary<Relationship, CrossFilterDirection>();
        var columnRemovals = new Dictionary<Column, FilterRemoval>();
        var tableRemovals = new Dictionary<Table, FilterRemoval>();
        var weak = new HashSet<Table>();
        bool found = false, removeAll = false, toShadow = false;
        foreach (var ctx in contexts)
        {
            // Contexts that are not filter contexts are skipped; once an ALLSELECTED-style context
            // has been seen, later contexts built from row contexts are skipped too.
            if (ctx is not FilterContext fc || toShadow && fc.fromRowContexts)
                continue;
            found = true;
            // An outer filter is kept only where no inner context seen so far removed its column
            // or that column's table.
            columnFilters.AddFilters(fc.ColumnFilters.Where(f => !columnRemovals.ContainsKey(f.Key) && !tableRemovals.ContainsKey(f.Key.Table)));
            tableFilters.AddFilters(fc.tableFilters.Where(f => !tableRemovals.ContainsKey(f.Key)));
            // TryAdd keeps the innermost change of each relationship.
            foreach (var r in fc.ModifiedRelationships)
                relationships.TryAdd(r.Key, r.Value);
            // Removals are merged after this context's own filters, so they hide only the filters
            // of outer contexts.
            columnRemovals.AddFilterRemoval(fc.ColumnFilterRemovals);
            tableRemovals.AddFilterRemoval(fc.TableFilterRemovals);
            weak.UnionWith(fc.TableFiltersRemovalsWeak);
            toShadow |= fc.RemoveAllFiltersToLastShadowFilterContext;
            // A context that removes all filters ends the walk, and every outer context is
            // ignored.
            removeAll = fc.RemoveAllFilters;
            if (removeAll)
                break;
        }

        // The merged removals already hold what each filter overrides.
        var merged = columnFilters.Values.Concat(tableFilters.Values).SelectMany(f => f).ToHashSet();
        // Every merged filter is passed as kept, so the constructor adds no Overridden removals of
        // its own; with no filter context found the result is null.
        return found ? new FilterContext(node, columnFilters, tableFilters, merged, relationships, columnRemovals, tableRemovals, weak, removeAll, toShadow, false) : null;
    }

    /// <summary>
    /// USERELATIONSHIP/CROSSFILTER change a relationship; ALL, REMOVEFILTERS, ALLSELECTED and the
    /// like remove filters (all of them without arguments; ALLEXCEPT those of its table but the
    /// listed columns); any other argument filters the columns and tables of its lineage.
    /// </summary>
    public static FilterContext FromFilterExpressions(DaxBaseNode node, IEnumerable<DaxBaseNode> filterExpressions)
    {
        var columnFilters = new Dictionary<Column, IReadOnlyList<DaxBaseNode>>();
        var tableFilters = new Dictionary<Table, IReadOnlyList<DaxBaseNode>>();
        var kept = new HashSet<DaxBaseNode>();
        var relationships = new Dictionary<Relationship, CrossFilterDirection>();
        var columnRemovals = new Dictionary<Column, FilterRemoval>();
        var tableRemovals = new Dictionary<Table, FilterRemoval>();
        var weak = new HashSet<Table>();
        bool removeAll = false, toShadow = false;
        foreach (var filter in filterExpressions)
        {
            // Only a cross filter with a resolved relationship counts; a later one for the same
            // relationship replaces the earlier.
            if (filter is CrossFilterNode cf)
            {
                if (cf.Relationship != null)
                    relationships[cf.Relationship] = cf.Direction;
            }
            else if (filter is FunctionNode fn && fn.IsFilterRemovalFunction())
            {
                // ALLSELECTED restores the shadow context; every other removal function is a
                // regular removal.
                var removal = fn.Function == DaxFunction.ALLSELECTED ? FilterRemoval.RestoreShadowFilterContext : FilterRemoval.Regular;
                // Without arguments a regular removal sets RemoveAllFilters, while ALLSELECTED()
                // only sets the shadow flag.
                if (fn.Args.Length == 0)
                {
                    removeAll |= removal == FilterRemoval.Regular;
                    toShadow |= removal != FilterRemoval.Regular;
                }
                else if (fn.Function == DaxFunction.ALLEXCEPT)
                {
                    // ALLEXCEPT(T, T[a]) removes every column of T except a, and puts T in the
                    // weak set instead of removing the table.
                    var keptColumns = fn.GetColumns().ToHashSet();
                    foreach (var table in fn.Args[0].Result.LineageTables)
                    {
                        weak.Add(table);
                        columnRemovals.AddFilterRemoval(table.GetColumns().Where(c => !keptColumns.Contains(c)), removal);
                    }
                }
                else
                {
                    // Other removal functions remove both the columns they name and the lineage
                    // tables of every argument.
                    columnRemovals.AddFilterRemoval(fn.GetColumns(), removal);
                    tableRemovals.AddFilterRemoval(fn.Args.SelectMany(a => a.Result.LineageTables), removal);
                }
            }
            else
            {
                // For KEEPFILTERS(x) both the wrapper's and x's columns and tables are filtered,
                // while the wrapper is the node marked as kept.
                var inner = filter;
                if (filter.Result.FilterType == ResultFilterType.KeepFilters || filter.IsFunction(DaxFunction.KEEPFILTERS))
                {
                    kept.Add(filter);
                    if (filter is FunctionNode { Function: DaxFunction.KEEPFILTERS, Args: [var arg, ..] })
                        inner = arg;
                }
                columnFilters.AddFilter(filter, ModelColumns(filter.Result).Union(ModelColumns(inner.Result)));
                tableFilters.AddFilter(filter, filter.Result.LineageTables.Union(inner.Result.LineageTables));
            }
        }

        return new FilterContext(node, columnFilters, tableFilters, kept, relationships, columnRemovals, tableRemovals, weak, removeAll, toShadow, false);
    }

    /// <summary>
    /// Columns with no model column behind them are dropped.
    /// </summary>
    static IEnumerable<Column> ModelColumns(DaxResult result) => result.Columns.Select(c => c.TomColumn).OfType<Column>();

    /// <summary>
    /// The filters that a context transition makes of the rows of the given iterators.
    /// </summary>
    public static FilterContext FromRowContexts(DaxBaseNode node, IEnumerable<RowContext> rowContexts)
    {
        var columnFilters = new Dictionary<Column, IReadOnlyList<DaxBaseNode>>();
        var tableFilters = new Dictionary<Table, IReadOnlyList<DaxBaseNode>>();
        foreach (var rc in rowContexts)
        {
            // Each iterator's table expression, or the node when it has none, filters the iterated
            // model columns and lineage tables.
            columnFilters.AddFilter(rc.TableExpression ?? node, ModelColumns(rc.Iterator));
            tableFilters.AddFilter(rc.TableExpression ?? node, rc.Iterator.LineageTables);
        }

        // With no kept filters every filter here overrides; the last flag lets Flatten skip this
        // context after ALLSELECTED.
        return new FilterContext(node, columnFilters, tableFilters, null, null, null, null, null, false, false, true);
    }
}
