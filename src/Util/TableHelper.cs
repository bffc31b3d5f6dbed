/*
 * Answers relationship-based questions about a table. IsDateTable is cached per table while
 * GlobalConfig.UseCache is set, and HasExpandedTables looks for a related table on a One end.
 */
using Microsoft.AnalysisServices.Tabular;
using System.Runtime.CompilerServices;


namespace Dax.Analyzer.Util {
    public static class TableHelper {
        // Use a ConditionalWeakTable in order to leverage garbage-collection for provisioning cache entries.
        private static ConditionalWeakTable<Table, TableCacheInfo> _isDateTableCache = new ConditionalWeakTable<Table, TableCacheInfo>();

        public static bool IsDateTable(this Table table) {
            // A cached answer is returned even if the model changed after it was computed.
            if (GlobalConfig.UseCache && _isDateTableCache.TryGetValue(table, out var cachedValue)) {
                return cachedValue.DateTable;
            }

            // A DateTime key column is enough; otherwise a DateTime column on a One end of any
            // single-column relationship qualifies the table.
            bool isDateTable =
                table.Columns.Any(c => c.IsKey && c.DataType == DataType.DateTime) || //create condition for dateTime key column
                table.Model.Relationships.OfType<SingleColumnRelationship>().Any(r =>//create condition for existing of relationship
                    (r.ToColumn?.Table == table && r.ToColumn?.DataType == DataType.DateTime && r.ToCardinality == RelationshipEndCardinality.One) ||
                    (r.FromColumn?.Table == table && r.FromColumn?.DataType == DataType.DateTime && r.FromCardinality == RelationshipEndCardinality.One)
                );

            if (GlobalConfig.UseCache)
                _isDateTableCache.Add(table, new TableCacheInfo(isDateTable));

            return isDateTable;
        }

        /// <summary>
        /// Example: Sales on the Many side of a relationship to Date, whose end is One, returns
        /// true. A table whose own end has None cardinality does not count.
        /// </summary>
        public static bool HasExpandedTables(this Table table) =>
            table.Model.Relationships
                .OfType<SingleColumnRelationship>()
                .Any(r =>
                    (r.FromTable == table && (r.FromCardinality == RelationshipEndCardinality.Many || r.FromCardinality == RelationshipEndCardinality.One) && r.ToCardinality == RelationshipEndCardinality.One) ||
                    (r.ToTable == table && (r.ToCardinality == RelationshipEndCardinality.Many || r.ToCardinality == RelationshipEndCardinality.One) && r.FromCardinality == RelationshipEndCardinality.One)
                );

    }

    internal record TableCacheInfo(bool DateTable);
}
