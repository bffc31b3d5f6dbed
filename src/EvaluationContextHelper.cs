/*
 * Extension methods that query and update a stack of evaluation contexts, walked in the order the
 * sequence yields them. Row contexts count as active only until the first context transition, and
 * the column lookups and the related-column check build on that active set. The Activate methods
 * hand each context transition the filter contexts met since the previous transition, so the
 * sequence order decides which filters reach which transition. AreFiltersRemoved stops at the
 * first row context that iterates the target, so a filter removal further along is not counted.
 */
using Dax.Analyzer.Util;

namespace Dax.Analyzer;

public static class EvaluationContextHelper
{
    /// <summary>
    /// True as soon as one row context appears before any context transition; a null sequence gives
    /// false.
    /// </summary>
    public static bool HasActiveRowContext(this IEnumerable<AbstractContext> contexts)
    {
        return contexts.GetActiveRowContexts().Any();
    }

    /// <summary>
    /// Yields row contexts in sequence order and stops at the first ContextTransition, so row
    /// contexts beyond it stay hidden: for [R1, CT, R2] only R1 is yielded. A null sequence yields
    /// nothing.
    /// </summary>
    public static IEnumerable<RowContext> GetActiveRowContexts(this IEnumerable<AbstractContext> contexts)
    {
        if (contexts == null)
            yield break;

        foreach (var ctx in contexts)
        {
            if (ctx is RowContext rowContext)
                yield return rowContext;

            if (ctx is ContextTransition)
                yield break;
        }
    }

    /// <summary>
    /// Returns the first ContextTransition met in sequence order. It returns null if a context of
    /// type FilterClear comes before it, if there is none, or if the sequence is null.
    /// </summary>
    public static ContextTransition GetLastContextTransition(this IEnumerable<AbstractContext> contexts)
    {
        if (contexts == null)
            return null;
        foreach (var ctx in contexts)
        {
            if (ctx.Type == ContextType.FilterClear)
                return null;
            if (ctx is ContextTransition t)
                return t;
        }
        return null;
    }

    /// <summary>
    /// Activates each column separately, so every column rescans the whole context sequence.
    /// </summary>
    public static void ActivateColumns(this IEnumerable<AbstractContext> contexts, IEnumerable<Microsoft.AnalysisServices.Tabular.Column> columns, Util.IModelStructureCache modelStructureCache)
    {
        foreach (var column in columns)
            contexts.ActivateColumn(column, modelStructureCache);
    }

    public static void ActivateTables(this IEnumerable<AbstractContext> contexts, IEnumerable<Microsoft.AnalysisServices.Tabular.Table> tables, Util.IModelStructureCache modelStructureCache)
    {
        foreach (var table in tables)
            contexts.ActivateTable(table, modelStructureCache);
    }

    /// <summary>
    /// Groups filter contexts by the transition that follows them: for [F1, CT1, F2, F3, CT2], CT1
    /// receives F1 and CT2 receives F2 and F3, while filters after the last transition reach none.
    /// The same list instance is reused and cleared after each call. Before the first transition, a
    /// row context whose lineage columns contain the column is skipped.
    /// </summary>
    public static void ActivateColumn(this IEnumerable<AbstractContext> contexts, Microsoft.AnalysisServices.Tabular.Column column, Util.IModelStructureCache modelStructureCache)
    {
        var cachedFilters = new List<FilterContext>();
        bool ctActive = false;
        foreach (var ctx in contexts)
        {
            if (!ctActive && ctx is RowContext rowContext && rowContext.Iterator.LineageColumns.Contains(column))
                continue;

            if (ctx is FilterContext fc)
                cachedFilters.Add(fc);

            if (ctx is ContextTransition ct)
            {
                ctActive = true;
                ct.ActivateColumn(column, cachedFilters, modelStructureCache);
                cachedFilters.Clear();
            }
        }
    }

    /// <summary>
    /// Uses the same grouping of filters per transition as ActivateColumn, but matches row contexts
    /// on lineage tables instead of columns.
    /// </summary>
    public static void ActivateTable(this IEnumerable<AbstractContext> contexts, Microsoft.AnalysisServices.Tabular.Table table, Util.IModelStructureCache modelStructureCache)
    {
        var cachedFilters = new List<FilterContext>();
        bool ctActive = false;
        foreach (var ctx in contexts)
        {
            if (!ctActive && ctx is RowContext rowContext && rowContext.Iterator.LineageTables.Contains(table))
                continue;

            if (ctx is FilterContext fc)
                cachedFilters.Add(fc);

            if (ctx is ContextTransition ct)
            {
                ctActive = true;
                ct.ActivateTable(table, cachedFilters, modelStructureCache);
                cachedFilters.Clear();
            }
        }
    }

    public static bool IsFilterRemoved(this IEnumerable<FilterContext> filterContexts, IEnumerable<RowContext> rowContexts)
    {
        // Gathers every table a row context iterates, including the tables that own its lineage
        // columns. If each of those tables has a removal in some filter context, the result is
        // true. With no row contexts the set is empty and All yields true.
        if (rowContexts.SelectMany(rc => rc.Iterator.LineageTables.Concat(rc.Iterator.LineageColumns.Select(c => c.Table))).ToHashSet().All(t => filterContexts.IsFilterRemoved(t)))
            return true;

        // Handles row contexts that iterate only columns: each lineage column must have its own
        // removal, so single-column removals can still succeed when their tables were not cleared.
        if (rowContexts.All(rc => rc.Iterator.LineageTables.Count == 0))
            return rowContexts.SelectMany(rc => rc.Iterator.LineageColumns).All(c => filterContexts.IsFilterRemoved(c));

        return false;

    }

    /// <summary>
    /// True when at least one filter context removes the filter on the table; an empty sequence
    /// gives false.
    /// </summary>
    public static bool IsFilterRemoved(this IEnumerable<FilterContext> filterContexts, Microsoft.AnalysisServices.Tabular.Table table)
    {
        return filterContexts.Any(fc => fc.IsFilterRemoved(table));
    }
    public static bool IsFilterRemoved(this IEnumerable<FilterContext> filterContexts, Microsoft.AnalysisServices.Tabular.Column column)
    {
        return filterContexts.Any(fc => fc.IsFilterRemoved(column));
    }

    /// <summary>
    /// Searches the active row contexts in order and returns the first match, so an earlier row
    /// context shadows later ones. The error type tells apart having no active row context
    /// (NoRowContext) from row contexts that lack the column (ColumnNotFound).
    /// </summary>
    public static DaxColumn FindColumn(this IEnumerable<AbstractContext> contexts, string tableName, string columnName, out FindColumnErrorType errorType)
    {
        bool rowContextFound = false;
        foreach (var rc in contexts.GetActiveRowContexts())
        {
            rowContextFound = true;
            var foundColumn = rc.Iterator.Columns.Find(tableName, columnName);
            if (foundColumn != null)
            {
                errorType = FindColumnErrorType.NoError;
                return foundColumn;
            }
        }
        errorType = !rowContextFound ? FindColumnErrorType.NoRowContext : FindColumnErrorType.ColumnNotFound;
        return null;
    }

    /// <summary>
    /// Looks up by column name alone. Within one row context, two or more matches give
    /// AmbiguousColumnRef, while zero matches moves on to the next row context. Ambiguity is
    /// checked per row context only, so one match in each of two row contexts returns the first
    /// one.
    /// </summary>
    public static DaxColumn FindColumn(this IEnumerable<AbstractContext> contexts, string columnName, out FindColumnErrorType errorType)
    {
        bool rowContextFound = false;
        foreach (var rc in contexts.GetActiveRowContexts())
        {
            rowContextFound = true;
            var foundColumn = rc.Iterator.Columns.Find(columnName);
            switch (foundColumn.Length)
            {
                case > 1:
                    errorType = FindColumnErrorType.AmbiguousColumnRef;
                    return null;
                case 1:
                    errorType = FindColumnErrorType.NoError;
                    return foundColumn[0];
            }
        }
        errorType = !rowContextFound ? FindColumnErrorType.NoRowContext : FindColumnErrorType.ColumnNotFound;
        return null;
    }

    /// <summary>
    /// Discards the error type and reports only whether a column was found.
    /// </summary>
    public static bool FindColumn(this IEnumerable<AbstractContext> contexts, string tableName, string columnName, out DaxColumn column)
    {
        column = contexts.FindColumn(tableName, columnName, out FindColumnErrorType _);
        return column != null;
    }
    public static bool HasColumn(this IEnumerable<AbstractContext> contexts, string tableName, string columnName, out FindColumnErrorType errorType)
    {
        return contexts.FindColumn(tableName, columnName, out errorType) != null;
    }

    /// <summary>
    /// Runs the same ordered search, matched on a model column object.
    /// </summary>
    public static DaxColumn FindColumn(this IEnumerable<AbstractContext> contexts, Microsoft.AnalysisServices.Tabular.Column column, out FindColumnErrorType errorType)
    {
        bool rowContextFound = false;
        foreach (var rc in contexts.GetActiveRowContexts())
        {
            rowContextFound = true;
            var foundColumn = rc.Iterator.Columns.Find(column);
            if (foundColumn != null)
            {
                errorType = FindColumnErrorType.NoError;
                return foundColumn;
            }
        }
        errorType = !rowContextFound ? FindColumnErrorType.NoRowContext : FindColumnErrorType.ColumnNotFound;
        return null;
    }

    public static bool HasColumn(this IEnumerable<AbstractContext> contexts, Microsoft.AnalysisServices.Tabular.Column column, out FindColumnErrorType errorType)
    {
        return contexts.FindColumn(column, out errorType) != null;
    }

    /// <summary>
    /// Walks the stack in order. A filter context that removes the column's filter gives true. A
    /// row context over the column or its whole table, if met first, gives false, and reaching the
    /// end also gives false.
    /// </summary>
    internal static bool AreFiltersRemoved(this IEnumerable<AbstractContext> contextStack, Microsoft.AnalysisServices.Tabular.Column column)
    {
        foreach(var context in contextStack)
        {
            if ( context is FilterContext filterContext && filterContext.IsFilterRemoved(column))
                return true;
            if (context is RowContext rowContext && (rowContext.Iterator.LineageTables.Contains(column.Table) || rowContext.Iterator.LineageColumns.Contains(column)))
                return false;
        }
        return false;
    }

    /// <summary>
    /// Works like the column version, but only a row context whose lineage tables include the table
    /// stops the walk.
    /// </summary>
    internal static bool AreFiltersRemoved(this IEnumerable<AbstractContext> contextStack, Microsoft.AnalysisServices.Tabular.Table table)
    {
        foreach (var context in contextStack)
        {
            if (context is FilterContext filterContext && filterContext.IsFilterRemoved(table))
                return true;
            if (context is RowContext rowContext && (rowContext.Iterator.LineageTables.Contains(table)))
                return false;
        }
        return false;
    }

    /// <summary>
    /// An empty column set counts as removed. Each filter context strikes out the columns it has
    /// removal entries for: for columns {A, B}, a filter removing A and then one removing B returns
    /// true at the second. A row context that iterates any remaining column returns false.
    /// </summary>
    internal static bool AreFiltersRemoved(this IEnumerable<AbstractContext> contextStack, IEnumerable<Microsoft.AnalysisServices.Tabular.Column> columns)
    {
        var remainingColumns = columns.ToHashSet();
        if (remainingColumns.Count == 0)
            return true;
        foreach (var context in contextStack)
        {
            if (context is FilterContext fc)
            {
                remainingColumns.RemoveWhere(t => fc.ColumnFilterRemovals.ContainsKey(t));
                if (remainingColumns.Count == 0)
                    return true;
                continue;
            }
            if (context is RowContext rowContext && remainingColumns.Overlaps(rowContext.Iterator.LineageColumns))
                return false;
        }
        // Reached only with columns still left, because the set shrinks only inside the filter
        // branch, which returns once the set is empty; so this yields false.
        return remainingColumns.Count == 0;
    }

    /// <summary>
    /// Unlike the column overload, an empty table set returns false. Clearing every table inside
    /// the loop returns true.
    /// </summary>
    internal static bool AreFiltersRemoved(this IEnumerable<AbstractContext> contextStack, IEnumerable<Microsoft.AnalysisServices.Tabular.Table> tables)
    {
        var remainingTables = tables.ToHashSet();
        if (remainingTables.Count == 0)
            return false;
        foreach (var context in contextStack)
        {
            if (context is FilterContext fc)
            {
                // A table counts as cleared by either a strong removal entry or a weak one.
                remainingTables.RemoveWhere(t => fc.TableFilterRemovals.ContainsKey(t) || fc.TableFiltersRemovalsWeak.Contains(t));
                if (remainingTables.Count == 0)
                    return true;
                continue;
            }
            if (context is RowContext rowContext && remainingTables.Overlaps(rowContext.Iterator.LineageTables))
                return false;
        }
        // As in the column overload, at least one table remains at this point, so this gives
        // false.
        return remainingTables.Count == 0;
    }

    internal static bool HasRelatedColumn(this IEnumerable<AbstractContext> evaluationContexts, Ast.Visitor.DaxVisitor visitor, Microsoft.AnalysisServices.Tabular.Column column, out string errorMessage)
    {
        // Materialises the sequence once, because it is enumerated for the row contexts and then
        // passed to the cache as well.
        var contexts = evaluationContexts as AbstractContext[] ?? evaluationContexts.ToArray();
        // Asks the cache whether the column is reachable from any table that the active row
        // contexts iterate.
        if (visitor.ModelStructureCache.HasExpandedColumn(contexts.GetActiveRowContexts().SelectMany(rc => rc.Iterator.LineageTables), column, contexts))
        {
            errorMessage = null;
            return true;
        }
        // The message names the column in the 'Table'[Column] form.
        errorMessage = string.Format(SemanticErrors.NoRelationshipToColumn, $"'{column.Table.Name}'[{column.Name}]");
        return false;
    }
}
