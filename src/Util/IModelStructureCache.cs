/*
 * Contract for per-model lookups about table expansion: which columns and tables a base table
 * reaches, its relationships, the tables that filter it, the linking column between two tables,
 * and table uniqueness.
 */
using System.Collections.Generic;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util;

public interface IModelStructureCache
{
    IEnumerable<Column> GetExpandedColumns(Table baseTable);
    IEnumerable<SingleColumnRelationship> GetRelationshipsFrom(Table baseTable);
    HashSet<Table> GetExpandedTables(Table baseTable);
    HashSet<Table> GetFilteringTables(Table baseTable);
    Column GetExpansionColumn(Table from, Table to);
    bool HasExpandedColumn(Table baseTable, Column expandedColumn);
    bool HasExpandedTable(Table baseTable, Table expandedTable);
    Model Model { get; }
    bool IsTableUnique(Table table);
    void RebuildCache();
}
