/*
 * Builds a table constructor node: each row is split into cells, the cells are visited in order
 * and kept as children, and the result is a table whose column types come from the first non-empty
 * row.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A table written as { a, b } or { (a, b), (c, d) }; its columns are named Value or Value1,
/// Value2... and typed from the first row.
/// </summary>
public class TableConstructorNode : DaxNode<DaxParser.TableConstructorExprContext>
{
    private readonly List<DaxBaseNode> values = new();

    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children => values;

    internal override void Accept(DaxVisitor visitor, DaxParser.TableConstructorExprContext context)
    {
        List<DataType>? types = null;
        // A missing constructor body yields no rows and so a table with no columns.
        foreach (var row in context.tableConstructor()?.tableConstructorRow() ?? [])
        {
            // A row is either a parenthesised tuple or a single expression; in { 1, 2 } each row
            // has one cell.
            IReadOnlyList<ParserRuleContext> cells = row.tupleExpr()?.AsList() ?? (row.expr() is { } expr ? [expr] : []);
            if (cells.Count == 0)
            {
                visitor.SemanticError(SemanticErrors.TupleCannotBeEmpty, row);
                continue;
            }

            var nodes = cells.Select(visitor.Visit).ToList();
            values.AddRange(nodes);
            // Blank cells are reported but still kept as children.
            foreach (var blank in nodes.Where(n => n.IsBlank()))
                visitor.SemanticError(SemanticErrors.BlankTableConstructorArg, blank);

            // Later rows are checked only for their cell count, not their types; a row of another
            // length is reported and its types ignored.
            if (types is null)
                types = nodes.Select(n => n.Result.DataType).ToList();
            else if (types.Count != nodes.Count)
                visitor.SemanticError(SemanticErrors.NumberOfTupleElements, row);
        }

        types ??= [];
        // { (1, 2) } gives columns Value1 and Value2, while { 1, 2 } gives a single column Value.
        Result = DaxResult.TableFactory.Columns(types.Select((t, i) => new DaxColumn(types.Count == 1 ? "Value" : "Value" + (i + 1), t)));
    }
}
