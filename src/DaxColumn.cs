/*
 * Describes a column as the analyzer sees it: a model column (TomColumn), an extension column
 * built from a name and an expression, a query-scoped column from a declared table or DDL object,
 * or a UDF parameter. The constructors set which kind it is, and the naming helpers derive the
 * table name, qualification and DAX reference text from those flags. Equality and hashing rest on
 * the model column, name and extension table name, so separate instances describing the same
 * column compare equal. Clone can strip lineage and turn any column into a plain extension column.
 */
namespace Dax.Analyzer;

using System.ComponentModel;
using Microsoft.AnalysisServices.Tabular;
using System.Diagnostics;
using Dax.Analyzer.Ast;
using static Util.DaxObjectNameComparison;

[Localizable(false)]
[DebuggerDisplay("{GetSourceColumnRef()}")]
public class DaxColumn
{
    public string Name { get; }
    public DataType DataType { get; }
    public Column? TomColumn { get; }
    public bool IsExtensionColumn { get; }
    /// <summary>
    /// Lineage means the column traces back to a model column or to a query-scoped declaration; an
    /// extension column has it only when its expression was a model column reference.
    /// </summary>
    public bool HasLineage => IsQueryScopedColumn || TomColumn != null;
    public bool IsQueryScopedColumn { get; }
    public ColumnNameNode? ExtensionColumnName { get; }
    public DaxBaseNode? ExtensionColumnExpression { get; }
    public UdfParamAbstract? UdfParam { get; }
    public TableDeclarationNode? QueryScopedTableDeclaration { get; }
    public string? ExtensionColumnTableName { get; }

    /// <summary>
    /// Returns the bare name when no table name is known, otherwise the same text as
    /// GetSourceColumnRef.
    /// </summary>
    public string GetComparableName()
    {
        if (TableName is null)
        {
            return Name;
        }

        return GetSourceColumnRef();
    }

    /// <summary>
    /// Example: extension column Total with no table gives "[Total]", and model column Amount in
    /// Sales gives "Sales[Amount]" unquoted. A null TableName concatenates as empty, so the result
    /// is "[Name]" as well.
    /// </summary>
    public string GetSourceColumnRef() => IsExtensionColumn && !ShouldBeFullyQualified ? "[" + Name + "]" : TableName + "[" + Name + "]";


    /// <summary>
    /// Example: an extension name node with table T and column X gives "T_X"; without a table it is
    /// just the name.
    /// </summary>
    public string GetInferredName()
    {
        if (ExtensionColumnName != null && !string.IsNullOrEmpty(ExtensionColumnName.TableName))
        {
            return ExtensionColumnName.TableName + "_" + Name;
        }

        return Name;
    }

    public DaxColumn(UdfParamAbstract udfParam)
    {
        // Named "$_" plus the parameter name and typed Variant, with no table name and no lineage.
        Name = "$_" + udfParam.Name;
        DataType = DataType.Variant;
        UdfParam = udfParam;
    }

    /// <summary>
    /// The all-fields constructor, used by Clone.
    /// </summary>
    DaxColumn(string name,
                       DataType dataType,
                       Column? tomColumn,
                       bool isExtensionColumn,
                       ColumnNameNode? extensionColumnName,
                       DaxBaseNode? extensionColumnExpression,
                       string? extensionColumnTableName,
                       bool isQueryScopedColumn)
    {
        Name = name;
        DataType = dataType;
        TomColumn = tomColumn;
        IsExtensionColumn = isExtensionColumn;
        ExtensionColumnName = extensionColumnName;
        ExtensionColumnExpression = extensionColumnExpression;
        ExtensionColumnTableName = extensionColumnTableName;
        IsQueryScopedColumn = isQueryScopedColumn;
    }

    public DaxColumn(ColumnDeclarationNode queryScopedColumn, bool typeInfoNeeded = false)
    {
        QueryScopedTableDeclaration = queryScopedColumn.TableDeclaration;
        IsExtensionColumn = false;
        IsQueryScopedColumn = true;
        ExtensionColumnTableName = queryScopedColumn.TableName;
        ExtensionColumnExpression = queryScopedColumn;
        Name = queryScopedColumn.ColumnName;
        // The data type is read from the declaration's result only when typeInfoNeeded is set;
        // otherwise it is Unknown.
        DataType = typeInfoNeeded ? queryScopedColumn.Result.DataType : DataType.Unknown;
    }

    public DaxColumn(DdlObjectNode node)
    {
        IsExtensionColumn = false;
        IsQueryScopedColumn = true;
        ExtensionColumnTableName = node.TableName;
        ExtensionColumnExpression = node.Expression;
        Name = node.Name;
        DataType = node.Result.DataType;
    }

    public DaxColumn(TableDeclarationNode queryScopedTable, string columnName, DataType dataType)
    {
        IsExtensionColumn = false;
        IsQueryScopedColumn = true;
        QueryScopedTableDeclaration = queryScopedTable;
        ExtensionColumnTableName = queryScopedTable.TableName;
        Name = columnName;
        DataType = dataType;
    }

    public DaxColumn(ColumnNameNode colName, DaxBaseNode colExpr)
    {
        IsExtensionColumn = true;
        Name = colName.ColumnName;
        ExtensionColumnName = colName;
        ExtensionColumnTableName = colName.TableName;
        ExtensionColumnExpression = colExpr;
        // When the expression is a plain reference to a model column, the new column inherits that
        // model column and its data type, keeping lineage. Otherwise the type comes from the
        // expression result and TomColumn stays null.
        if (colExpr is ColumnRefNode { Column.TomColumn: not null } columnRef)
        {
            TomColumn = columnRef.Column.TomColumn;
            DataType = TomColumn.DataType;
        }
        else
        {
            DataType = colExpr.Result.DataType;
        }
    }

    public DaxColumn(ColumnNameNode colName, DataType dataType)
    {
        IsExtensionColumn = true;
        Name = colName.ColumnName;
        ExtensionColumnName = colName;
        ExtensionColumnTableName = colName.TableName;
        DataType = dataType;
    }

    public DaxColumn(string name, DataType dataType)
    {
        Name = name;
        DataType = dataType;
        IsExtensionColumn = true;
    }

    public DaxColumn(string extensionColumnName, string extensionColumnTableName, DataType dataType)
    {
        IsExtensionColumn = true;
        Name = extensionColumnName;
        ExtensionColumnTableName = extensionColumnTableName;
        DataType = dataType;

    }

    /// <summary>
    /// The given data type may differ from the model column's own type.
    /// </summary>
    public DaxColumn(Column baseColumn, DataType dataType)
    {
        Name = baseColumn.Name;
        DataType = dataType;
        TomColumn = baseColumn;
    }

    public DaxColumn(Column baseColumn) : this(baseColumn, baseColumn.DataType)
    {

    }

    public static bool operator ==(DaxColumn? c1, DaxColumn? c2)
    {
        if (c1 is null)
        {
            return c2 is null;
        }

        return c1.Equals(c2);
    }

    public static bool operator !=(DaxColumn? c1, DaxColumn? c2) => !(c1 == c2);

    /// <summary>
    /// Requires identical runtime types. Model-backed columns match on name and the same TomColumn;
    /// otherwise this column must have no TomColumn, and both must share name and extension table
    /// name.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is null || GetType() != obj.GetType())
            return false;

        var other = (DaxColumn)obj;

        // If TOM backed true column
        if (TomColumn != null && Name == other.Name && TomColumn == other.TomColumn)
        {
            return true;
        }

        return TomColumn == null && Name == other.Name && ExtensionColumnTableName == other.ExtensionColumnTableName;
    }

    public override int GetHashCode()
    {
        // Lifted arithmetic on int?: a null TomColumn leaves hashcode null, which is read back as
        // 0.
        var hashcode = unchecked(17 * 23 + TomColumn?.GetHashCode());

        // Example: a null ExtensionColumnTableName makes the whole expression null, so the hash is
        // 0 and all such columns share one bucket; Equals still tells them apart.
        var result = unchecked((hashcode.GetValueOrDefault() * 23 + Name.GetHashCode()) * 23 + ExtensionColumnTableName?.GetHashCode());

        return result.GetValueOrDefault();
    }

    public string GetDaxReference(bool alwaysFullyQualify, bool alwaysQuote)
    {
        // Extension and query-scoped columns get the quoted extension table name only when
        // qualification is required or requested; model columns are always written as
        // 'Table'[Name].
        if (IsExtensionColumn || IsQueryScopedColumn)
        {
            return $"{(ShouldBeFullyQualified || alwaysFullyQualify ? $"'{ExtensionColumnTableName}'" : "")}[{Name}]";
        }
        else
        {
            return $"'{TomColumn!.Table.Name}'[{Name}]";
        }
    }

    /// <summary>
    /// By precedence, an extension column with no table name that isn't query-scoped is never fully
    /// qualified; any other column is, unless its query-scoped table declaration has a VisualShape.
    /// </summary>
    public bool ShouldBeFullyQualified => !IsQueryScopedColumn && IsExtensionColumn && ExtensionColumnTableName == null ? false : (QueryScopedTableDeclaration?.VisualShape ?? null) == null;


    /// <summary>
    /// A model column falls back to the extension table name when its model table name is
    /// unavailable.
    /// </summary>
    public string? TableName => IsExtensionColumn || IsQueryScopedColumn ? ExtensionColumnTableName : TomColumn?.Table?.Name ?? ExtensionColumnTableName;


    /// <summary>
    /// &amp;&amp; binds tighter than ||. Columns match when their comparable names are equal by
    /// EqualsI, or when names and data types are equal and neither has an extension table name.
    /// </summary>
    internal bool SameForJoin(DaxColumn other) => other.GetComparableName().EqualsI(GetComparableName()) || other.Name.EqualsI(Name) && other.DataType == DataType && other.ExtensionColumnTableName == null && ExtensionColumnTableName == null;

    internal DaxColumn Clone(bool removeLineage = false, DataType newDataType = DataType.Automatic)
    {
        var name = Name;
        // Passing DataType.Automatic keeps the current type.
        var dataType = newDataType == DataType.Automatic ? DataType : newDataType;
        var tomColumn = removeLineage ? null : TomColumn;
        // Removing lineage turns the copy into a non-query-scoped extension column without a model
        // column.
        var isExtensionColumn = removeLineage ? true : IsExtensionColumn;
        var extensionColumnName = ExtensionColumnName;
        var extensionColumnExpression = ExtensionColumnExpression;
        // ShouldBeFullyQualified is read on the original. A model column therefore keeps its table
        // name as the extension table name and stays qualified after losing TomColumn.
        var extensionlTableName = removeLineage && ShouldBeFullyQualified ? TomColumn?.Table.Name ?? ExtensionColumnTableName : ExtensionColumnTableName;
        var isQueryScopedColumn = removeLineage ? false : IsQueryScopedColumn;

        return new DaxColumn(name, dataType, tomColumn, isExtensionColumn, extensionColumnName, extensionColumnExpression, extensionlTableName, isQueryScopedColumn);
    }
}
