/*
 * Looks up the columns, measures and tables that a DAX query declares in its own scope. Each Get
 * gives the first declaration matching both owner and name, or null, and returns whether it found
 * one. Each Contains answers the same test as a bool. Names are compared with EqualsI. Owners are
 * matched through VirtualTable.Matches, through == with a TOM Table, or through == with a
 * TableDeclarationNode. On an empty collection, the Count > 0 checks give null or false without
 * running a LINQ query.
 */
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Ast.Visitor;

public static class QueryScopedExtension
{
    internal static bool Get(
        this IReadOnlyCollection<ColumnDeclarationNode> queryScopedColumns,
        VirtualTable table,
        string columnName,
        out ColumnDeclarationNode column)
    {
        // The match is first in collection order, so when declarations are duplicated the earlier
        // one wins.
        column = queryScopedColumns.Count > 0
            ? queryScopedColumns.FirstOrDefault(qsc => table.Matches(qsc) && qsc.ColumnName.EqualsI(columnName))
            : null;
        return column != null;
    }

    internal static bool Get(
        this IReadOnlyCollection<MeasureDeclarationNode> queryScopedMeasures,
        VirtualTable table,
        string measureName,
        out MeasureDeclarationNode measure)
    {
        measure = queryScopedMeasures.Count > 0
            ? queryScopedMeasures.FirstOrDefault(qsm => table.Matches(qsm) && qsm.MeasureName.EqualsI(measureName))
            : null;
        return measure != null;
    }

    public static bool Contains(this IReadOnlyCollection<TableDeclarationNode> queryScopedTables, string tableName)
    {
        // Matches on table name alone; no owner is involved for table declarations.
        return queryScopedTables.Count > 0
               && queryScopedTables.Any(qst => qst.TableName.EqualsI(tableName));
    }

    public static bool Get(
        this IReadOnlyCollection<TableDeclarationNode> queryScopedTables,
        string tableName,
        out TableDeclarationNode table)
    {
        table = queryScopedTables.Count > 0 ? queryScopedTables.FirstOrDefault(qst => qst.TableName.EqualsI(tableName)) : null;
        return table != null;
    }

    /// <summary>
    /// Matches the declaration's Table with ==, so a declaration attached to another Table object
    /// with the same name doesn't count.
    /// </summary>
    public static bool Contains(
        this IReadOnlyCollection<ColumnDeclarationNode> queryScopedColumns,
        Microsoft.AnalysisServices.Tabular.Table table,
        string columnName)
    {
        return queryScopedColumns.Count > 0
               && queryScopedColumns.Any(qsc => qsc.Table == table && qsc.ColumnName.EqualsI(columnName));
    }

    public static bool Get(
        this IReadOnlyCollection<ColumnDeclarationNode> queryScopedColumns,
        Microsoft.AnalysisServices.Tabular.Table table,
        string columnName,
        out ColumnDeclarationNode column)
    {
        column = queryScopedColumns.Count > 0
                 ? queryScopedColumns.FirstOrDefault(qsc => qsc.Table == table && qsc.ColumnName.EqualsI(columnName))
                 : null;
        return column != null;
    }

    public static bool Get(
        this IReadOnlyCollection<ColumnDeclarationNode> queryScopedColumns,
        TableDeclarationNode tableDeclarationNode,
        string columnName,
        out ColumnDeclarationNode column)
    {
        // The owner is matched through the declaration's TableDeclaration node with ==, not
        // through the table's name.
        column = queryScopedColumns.Count > 0
            ? queryScopedColumns.FirstOrDefault(qsc =>
                qsc.TableDeclaration == tableDeclarationNode && qsc.ColumnName.EqualsI(columnName))
            : null;
        return column != null;
    }

    public static bool Get(
        this IReadOnlyCollection<MeasureDeclarationNode> queryScopedMeasures,
        TableDeclarationNode tableDeclarationNode,
        string measureName,
        out MeasureDeclarationNode measure)
    {
        measure = queryScopedMeasures.Count > 0
            ? queryScopedMeasures.FirstOrDefault(qsm =>
                qsm.TableDeclaration == tableDeclarationNode && qsm.MeasureName.EqualsI(measureName))
            : null;
        return measure != null;
    }
}
