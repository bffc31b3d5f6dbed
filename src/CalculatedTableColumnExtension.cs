using System.Runtime.CompilerServices;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

/// <summary>
/// Keeps a per-instance override of ColumnOrigin; the weak table lets entries vanish once the
/// column itself is collected.
/// </summary>
public static class CalculatedTableColumnExtension {
    private static readonly ConditionalWeakTable<CalculatedTableColumn, Column> columnOrigins = new();

    /// <summary>
    /// Gets the column origin relation to the <see cref="CalculatedTableColumn"/>
    /// </summary>
    /// <param name="calculatedTableColumn">The calculate table column</param>
    /// <returns>The column origin or null if not present.</returns>
    public static Column? GetColumnOrigin(this CalculatedTableColumn calculatedTableColumn) {
        // The first read seeds the entry from the model's own ColumnOrigin, so later reads return
        // that value even if the model changes, until SetColumnOrigin replaces it.
        return columnOrigins.GetValue(calculatedTableColumn, ctc => ctc.ColumnOrigin);
    }

    public static void SetColumnOrigin(this CalculatedTableColumn calculatedTableColumn, Column? originColumn) {
        // Add throws on an existing key, so any earlier entry is removed first.
        columnOrigins.Remove(calculatedTableColumn);
        columnOrigins.Add(calculatedTableColumn, originColumn);
    }
}
