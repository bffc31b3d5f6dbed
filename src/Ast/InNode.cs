/*
 * Analyses the DAX IN operator. Each left value is visited and the result is Boolean, set before
 * any check, so the node has a type even when the right side is missing or wrong. The right side
 * must be a table whose column count matches the number of values.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// value IN table, or (value1, value2) IN table; the table needs one column per value.
/// </summary>
public class InNode : DaxNode<DaxParser.InExprContext>
{
    public IReadOnlyList<DaxBaseNode> Values { get; private set; } = [];

    public DaxBaseNode? Table { get; private set; }

    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children => Table is null ? Values : Values.Append(Table);

    internal override void Accept(DaxVisitor visitor, DaxParser.InExprContext context)
    {
        // A single left value and a parenthesised tuple both become the Values list.
        Values = (context.left is { } left ? [left] : context.tupleExpr().AsList()).Select(visitor.Visit).ToList();
        Result = DaxResult.ScalarFactory.FromType(DataType.Boolean);

        if (context.table is null)
        {
            visitor.SemanticError(SemanticErrors.InOperatorMissingRightSide, context);
            return;
        }

        Table = visitor.Visit(context.table);
        // A table with zero known columns skips the count check; e.g. (1, 2) IN a one-column table
        // reports 2 against 1.
        if (!Table.Result.IsTable)
            visitor.SemanticError(SemanticErrors.InOperatorRightSideOfInMustBeTableExpr, context.table);
        else if (Table.Result.Columns.Count > 0 && Table.Result.Columns.Count != Values.Count)
            visitor.SemanticError(SemanticErrors.InOperatorNumberOfColumns, context, Values.Count, Table.Result.Columns.Count);
    }
}
