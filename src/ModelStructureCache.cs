using System.Collections.Concurrent;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

/// <summary>
/// Expanded and filtering tables of the model's tables, worked out from the active relationships
/// (and any activated ones) and kept until RebuildCache. A table expands to the one side of its
/// relationships, transitively; filters flow from the one side, and both ways over
/// bi-directional relationships.
/// </summary>
public class ModelStructureCache : IModelStructureCache
{
    public class RelationshipActivation(Dictionary<Table, HashSet<Table>> paths, IReadOnlyList<Relationship> relationships)
    {
        public Dictionary<Table, HashSet<Table>> Paths { get; } = paths;
        public IReadOnlyList<Relationship> Relationships { get; } = relationships;
    }

    private readonly ISemanticErrorHandler errorHandler;
    private readonly Relationship[] activatedRelationships = [];
    private Dictionary<Table, List<(SingleColumnRelationship Rel, Table To)>> expandEdges, filterEdges;
    private HashSet<Table> oneSideTables;
    private readonly ConcurrentDictionary<Table, HashSet<Table>> expandedTables = new(), filteringTables = new();

    public Model Model { get; }

    /// <summary>
    /// Faulty relationships and ambiguous paths are reported to the error handler.
    /// </summary>
    public ModelStructureCache(Model model, ISemanticErrorHandler errorHandler)
    {
        Model = model;
        this.errorHandler = errorHandler;
        RebuildCache();
    }

    /// <summary>
    /// The given relationships count as active, as when USERELATIONSHIP or CROSSFILTER turn them on.
    /// </summary>
    public ModelStructureCache(Model model, IEnumerable<Relationship> activatedRelationships)
    {
        Model = model;
        this.activatedRelationships = activatedRelationships.ToArray();
        RebuildCache();
    }

    public void RebuildCache()
    {
        expandEdges = new();
        filterEdges = new();
        oneSideTables = new();
        expandedTables.Clear();
        filteringTables.Clear();

        foreach (var r in Model.Relationships.OfType<SingleColumnRelationship>())
        {
            bool fromOne = r.FromCardinality == RelationshipEndCardinality.One, toOne = r.ToCardinality == RelationshipEndCardinality.One;
            bool both = r.CrossFilteringBehavior == CrossFilteringBehavior.BothDirections;
            string error = r.FromTable == null || r.ToTable == null ? SemanticErrors.IncompleteRelationship
                : r.FromTable == r.ToTable ? SemanticErrors.SelfPointingRelationship
                : fromOne && toOne && !both ? SemanticErrors.OneToOneRelationshipMustBeBiDi : null;
            if (error != null)
                errorHandler?.ObjectError(error, r);
            if (r.FromTable == null || r.ToTable == null || r.FromTable == r.ToTable)
                continue;

            if (fromOne) oneSideTables.Add(r.FromTable);
            if (toOne) oneSideTables.Add(r.ToTable);
            if (!r.IsActive && !activatedRelationships.Contains(r))
                continue;

            if (toOne) AddEdge(expandEdges, r.FromTable, r, r.ToTable);
            if (fromOne) AddEdge(expandEdges, r.ToTable, r, r.FromTable);
            if (both || !fromOne) AddEdge(filterEdges, r.ToTable, r, r.FromTable);
            if (both || fromOne) AddEdge(filterEdges, r.FromTable, r, r.ToTable);
        }

        // Walks every table once so that ambiguous paths are reported when the cache is built.
        if (errorHandler != null)
        {
            foreach (var table in Model.Tables)
            {
                GetExpandedTables(table);
                GetFilteringTables(table);
            }
        }
    }

    private static void AddEdge(Dictionary<Table, List<(SingleColumnRelationship, Table)>> edges, Table from, SingleColumnRelationship rel, Table to)
    {
        if (!edges.TryGetValue(from, out var list))
            edges.Add(from, list = new());
        list.Add((rel, to));
    }

    /// <summary>
    /// Tables reached from baseTable over the edges, baseTable included. A table reached a second
    /// time over another relationship means two paths lead to it.
    /// </summary>
    private HashSet<Table> Walk(Table baseTable, Dictionary<Table, List<(SingleColumnRelationship Rel, Table To)>> edges)
    {
        var reachedBy = new Dictionary<Table, SingleColumnRelationship> { [baseTable] = null };
        var queue = new Queue<Table>();
        queue.Enqueue(baseTable);
        while (queue.TryDequeue(out var table))
        {
            if (!edges.TryGetValue(table, out var list))
                continue;
            foreach (var (rel, to) in list)
            {
                // Never straight back over the relationship the table was reached by
                if (rel == reachedBy[table])
                    continue;
                if (reachedBy.TryAdd(to, rel))
                    queue.Enqueue(to);
                else if (to != baseTable && reachedBy[to] != rel)
                    errorHandler?.ObjectError(string.Format(edges == filterEdges ? SemanticErrors.AmbiguousFilteringPaths : SemanticErrors.AmbiguousExpandPaths, baseTable.Name, to.Name), baseTable);
            }
        }
        return reachedBy.Keys.ToHashSet();
    }

    public HashSet<Table> GetExpandedTables(Table baseTable)
        => expandedTables.GetOrAdd(baseTable, t => Walk(t, expandEdges));

    public HashSet<Table> GetFilteringTables(Table baseTable)
        => filteringTables.GetOrAdd(baseTable, t => Walk(t, filterEdges));

    public IEnumerable<Column> GetExpandedColumns(Table baseTable)
        => GetExpandedTables(baseTable).SelectMany(t => t.GetColumns());

    public IEnumerable<SingleColumnRelationship> GetRelationshipsFrom(Table baseTable)
        => expandEdges.TryGetValue(baseTable, out var list) ? list.Select(e => e.Rel) : [];

    /// <summary>
    /// The column of from whose relationship leads on to the table to, or null.
    /// </summary>
    public Column GetExpansionColumn(Table from, Table to)
    {
        var rel = expandEdges.TryGetValue(from, out var list) ? list.FirstOrDefault(e => HasExpandedTable(e.To, to)).Rel : null;
        return rel == null ? null : rel.FromTable == from ? rel.FromColumn : rel.ToColumn;
    }

    public bool HasExpandedColumn(Table baseTable, Column expandedColumn)
        => HasExpandedTable(baseTable, expandedColumn.Table);

    public bool HasExpandedTable(Table baseTable, Table expandedTable)
        => GetExpandedTables(baseTable).Contains(expandedTable);

    /// <summary>
    /// A table is unique when it is the one side of a relationship or has a key column.
    /// </summary>
    public bool IsTableUnique(Table table)
        => oneSideTables.Contains(table) || table.GetColumns().Any(c => c.IsKey);
}
