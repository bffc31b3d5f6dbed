using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// The name of a column added by a function, such as "Total" or "Sales[Total]" in ADDCOLUMNS.
/// </summary>
public class ColumnNameNode : LeafNode<DaxParser.LiteralContext>
{
    public string ColumnName { get; private set; } = string.Empty;

    /// <summary>
    /// The table part of a name written as Table[Column]; null otherwise.
    /// </summary>
    public string? TableName { get; private set; }

    internal override void Accept(DaxVisitor visitor, DaxParser.LiteralContext context)
    {
        ColumnName = ColumnNameParser.Parse(context.GetText(), out var tableName, out _) ?? string.Empty;
        TableName = tableName;
        if (ColumnName.Length == 0)
            visitor.SemanticError(SemanticErrors.ExpectedColumnName2, context);
        Result = DaxResult.ScalarFactory.FromType(DataType.String);
    }
}
