/*
 * Wraps tables, columns and measures that come either from the tabular model or from query-scoped
 * declarations, so callers can handle both through one type. The extension methods compare a
 * VirtualTable with model or query-scoped tables, build one from a query-scoped table object, and
 * test whether any source is set.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
    internal record VirtualTable(Table ModelTable, TableDeclarationNode QueryScopedTable,
        DdlObjectNode DdlTableNode)
    {
        /// <summary>
        /// Prefers the model table name, then the query-scoped declaration, then the DDL node; null
        /// when none is set.
        /// </summary>
        public string Name => ModelTable?.Name ?? QueryScopedTable?.TableName ?? DdlTableNode?.TableName;
        public VirtualTable(Table modelTable) : this(modelTable, null, null){ }
        public VirtualTable(TableDeclarationNode queryScopedTable) : this(null, queryScopedTable, null){ }
        public VirtualTable(DdlObjectNode ddlTableNode) : this(null, null, ddlTableNode){ }
    }

    /// <summary>
    /// Both parts may be set; ColumnRefNode consults ModelColumn first.
    /// </summary>
    internal record VirtualColumn(Column ModelColumn, DaxColumn QueryScopedColumn)
    {
        public VirtualColumn(Column modelColumn) : this(modelColumn, null) { }
        public VirtualColumn(DaxColumn queryScopedColumn) : this(null, queryScopedColumn) { }
    }

    /// <summary>
    /// Each constructor sets exactly one source and leaves the other null.
    /// </summary>
    internal class VirtualMeasure
    {
        public Measure ModelMeasure { get; }
        public MeasureDeclarationNode QueryScopedMeasure { get; }

        public VirtualMeasure(Measure modelMeasure)
        {
            ModelMeasure = modelMeasure;
        }

        public VirtualMeasure(MeasureDeclarationNode queryScopedMeasure)
        {
            QueryScopedMeasure = queryScopedMeasure;
        }
    }
    internal static class VirtualTableExtension
    {
        public static bool Matches(this VirtualTable table, IQueryScopedTableObject queryScopedObject)
        {
            return table.Matches(queryScopedObject.Table, queryScopedObject.TableDeclaration);
        }

        /// <summary>
        /// Matches when a non-null argument equals the table's corresponding source; null arguments
        /// never match, so two tables that both lack a model table do not match on that part.
        /// </summary>
        public static bool Matches(this VirtualTable table, Table modelTable, TableDeclarationNode queryScopedTable)
        {
            return (modelTable != null && table.ModelTable == modelTable)
                || (queryScopedTable != null && table.QueryScopedTable == queryScopedTable);
        }

        /// <summary>
        /// The model table takes precedence over the declaration; returns null when the object or
        /// both of its sources are null.
        /// </summary>
        public static VirtualTable? GetVirtualTable(this IQueryScopedTableObject queryScopedTableObject)
        {
            if (queryScopedTableObject == null)
                return null;

            return queryScopedTableObject.Table == null
                ? (queryScopedTableObject.TableDeclaration == null
                    ? null
                    : new VirtualTable(queryScopedTableObject.TableDeclaration))
                : new VirtualTable(queryScopedTableObject.Table);
        }

        /// <summary>
        /// Both tests ignore DdlTableNode, so a table holding only a DDL node counts as null.
        /// </summary>
        public static bool IsNotNull(this VirtualTable virtualTable)
            => virtualTable is not null && (virtualTable.ModelTable is not null
                || virtualTable.QueryScopedTable is not null);

        public static bool IsNull(this VirtualTable virtualTable)
            => virtualTable is null || (virtualTable.ModelTable is null &&
                virtualTable.QueryScopedTable is null);
    }
}
