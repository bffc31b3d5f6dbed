/*
 * Gathers the columns reached through a column's variations, and a table's columns without
 * RowNumber ones.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util {

	public static class ColumnHelper {
		public static IList<Column> GetVariations(this Column column) {
			List<Column> columns = new();

			// A null column or one with no variations gives an empty list, and variations without
			// a target table are skipped.
			if (column?.Variations is not null && column.Variations.Count > 0) {
				columns.AddRange(
					column.Variations
						.Where(v => v.Relationship?.ToTable is not null)
						.SelectMany(v => GetColumns(v.Relationship.ToTable))
					);
			}
			return columns;
		}

		public static IEnumerable<Column> GetColumns(this Table table) {
			return table.Columns.Where((Column c) => c.Type != ColumnType.RowNumber);
		}
	}
}
