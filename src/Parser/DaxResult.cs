using Dax.Analyzer.Ast;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Parser;

/// <summary>
/// What an expression gives: a table (its columns and the model tables they come from) or a
/// scalar of a data type. A one-column table also counts as a scalar; an unknown table as both.
/// </summary>
public class DaxResult
{
    readonly DataType dataType;
    readonly bool unknown;
    readonly List<Table> lineageTables = new();

    DaxResult(bool isTable, DataType dataType = DataType.Unknown, bool unknown = false, bool isBlank = false)
    {
        IsTable = isTable;
        this.dataType = dataType;
        this.unknown = unknown;
        IsBlank = isBlank;
    }

    // New instances each time, since callers change them.
    public static DaxResult UnknownScalar => new(false, unknown: true);
    public static DaxResult UnknownTable => new(true, unknown: true);

    public DaxColumnCollection Columns { get; } = new();
    public bool IsTable { get; }
    public bool IsScalar => !IsTable || unknown || Columns.Count == 1;
    public bool IsScalarOrUnknown => !IsTable || unknown;
    public bool IsBlank { get; }
    public DataType DataType => !IsTable ? dataType : Columns.Count == 1 ? Columns[0].DataType : DataType.Unknown;
    public ResultFilterType FilterType { get; set; }
    public bool IsFilter() => FilterType != ResultFilterType.NotApplicable;
    public IReadOnlyList<Table> LineageTables => lineageTables;
    // The model columns of the result that do not come with one of its lineage tables.
    public IEnumerable<Column> LineageColumns => Columns.Select(c => c.TomColumn).Where(c => c != null && !lineageTables.Contains(c.Table));
    public Dictionary<Relationship, CrossFilterDirection> ModifiedRelationships { get; set; } = new();
    public IReadOnlyList<Table> FlaggedTables { get; set; }
    public IReadOnlyList<Column> FlaggedColumns { get; set; }

    public void AddLineage(Table table)
    {
        if (!lineageTables.Contains(table))
            lineageTables.Add(table);
    }

    /// <summary>
    /// The iterator as a filter context changed by CALCULATE sees it: columns and tables whose
    /// filters it removes drop out, and its relationship changes are added.
    /// </summary>
    public DaxResult WithModifiedFilterContext(FilterContext filterContext)
    {
        var result = TableFactory.Columns(Columns.Where(c => c.TomColumn is null || !filterContext.IsFilterRemoved(c.TomColumn)));
        result.lineageTables.AddRange(lineageTables.Where(t => !filterContext.IsFilterRemoved(t)));
        result.ModifiedRelationships = new(ModifiedRelationships);
        foreach (var r in filterContext.ModifiedRelationships)
            result.ModifiedRelationships[r.Key] = r.Value;
        return result;
    }

    /// <summary>
    /// Drops the columns whose type stayed unknown.
    /// </summary>
    public DaxResult WithUnknownsRemoved()
    {
        if (!IsTable || Columns.All(c => c.DataType != DataType.Unknown))
            return this;
        var result = TableFactory.Table(this);
        result.Columns.RemoveAll(c => c.DataType == DataType.Unknown);
        return result;
    }

    public static class ScalarFactory
    {
        public static DaxResult FromType(DataType dataType) => new(false, dataType);
        public static DaxResult Blank() => new(false, isBlank: true);
    }

    public static class TableFactory
    {
        public static DaxResult Empty() => new(true);

        public static DaxResult Columns(IEnumerable<DaxColumn> columns)
        {
            var result = Empty();
            result.Columns.AddRange(columns);
            return result;
        }

        public static DaxResult Columns(IEnumerable<Column> columns) => Columns(columns.Select(c => new DaxColumn(c)));

        public static DaxResult Column(DaxColumn column) => Columns(new[] { column });

        public static DaxResult Column(Column column) => Column(new DaxColumn(column));

        /// <summary>
        /// The table's columns but the excluded ones (a calculated column is not in its own row
        /// context), with the table as lineage.
        /// </summary>
        public static DaxResult Table(Table table, IEnumerable<Column> excludedColumns = null)
        {
            var result = Columns(table.GetColumns().Except(excludedColumns ?? []));
            result.AddLineage(table);
            return result;
        }

        /// <summary>
        /// A table copy of another result, which can then be changed on its own.
        /// </summary>
        public static DaxResult Table(DaxResult source)
        {
            var result = new DaxResult(true, unknown: source.unknown);
            result.Columns.AddRange(source.Columns);
            result.lineageTables.AddRange(source.lineageTables);
            result.ModifiedRelationships = new(source.ModifiedRelationships);
            return result;
        }
    }
}
