/*
 * Looks up result columns by model column reference, by table and column name, or by bare name; a
 * bare name may match columns of several tables, hence the array form.
 */
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Parser;

/// <summary>
/// The columns of a table result, in order. Names compare ignoring case.
/// </summary>
public class DaxColumnCollection : List<DaxColumn>
{
    public bool Contains(Column column) => Find(column) != null;

    public DaxColumn Find(Column column) => Find(c => c.TomColumn == column);

    public DaxColumn Find(string tableName, string columnName) => Find(c => c.Name.EqualsI(columnName) && c.TableName.EqualsI(tableName));

    public DaxColumn[] Find(string columnName) => FindAll(c => c.Name.EqualsI(columnName)).ToArray();

    public DaxColumn FindFirst(string columnName) => Find(c => c.Name.EqualsI(columnName));

    /// <summary>
    /// Gives each repeated name once, cased as first seen: Sales, sales, Qty gives Sales.
    /// </summary>
    public List<string> GetDuplicateColumnNames()
        => this.GroupBy(c => c.Name, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
}
