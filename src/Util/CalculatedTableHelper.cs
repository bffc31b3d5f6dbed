using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util {
	/// <summary>
	/// Extensions to Table. Calculated Table is PartitionSourceType.Calculated.
	/// </summary>
	public static class CalculatedTableHelper {
		/// <summary>
		/// Return true when the table is of type PartitionSourceType.Calculated; false otherwise.
		/// </summary>
		public static bool IsCalculatedTable(this Table table) {

			// Only the first partition is checked; a table with no partitions is never treated as
			// calculated.
			var firstPartition = table.Partitions.FirstOrDefault();
			if (firstPartition == null) {
				return false;
			}
			return firstPartition.SourceType == PartitionSourceType.Calculated;


		}
		/// <summary>
		/// Return true when the table is a calculation group; false otherwise.
		/// </summary>
		public static bool IsCalculationGroup(this Table table) =>
			table.CalculationGroup is not null;

		/// <summary>
		/// Return the Expression property of the CalculatedPartitionSource, returns null otherwise.
		/// </summary>
		public static string? GetCalculatedTableExpression(this Table table) {
			var cps = table.GetCPS();
			return cps?.Expression;
		}

		/// <summary>
		/// Returns null when there is no partition or the first one has a non-calculated source, so
		/// GetCalculatedTableExpression is null too.
		/// </summary>
		public static CalculatedPartitionSource? GetCPS(this Table table) {
			return table.Partitions.FirstOrDefault()?.Source as CalculatedPartitionSource;
		}
	}
}
