using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Ast;

/// <summary>
/// One expression of an ORDER BY clause with its direction.
/// </summary>
public class OrderByNode : DaxNode<DaxParser.OrderByExpressionContext>, IColumnOrder
{
    public DaxBaseNode Expression { get; private set; } = null!;

    /// <summary>
    /// Null unless the expression is a column reference.
    /// </summary>
    public DaxColumn Column { get; private set; } = null!;

    public Order Order { get; private set; } = Order.NotSpecified;

    public override bool IsLeaf => false;

    public override IEnumerable<DaxBaseNode> Children
    {
        get { yield return Expression; }
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.OrderByExpressionContext context)
    {
        Expression = visitor.Visit(context.expr());
        Result = Expression.Result;
        Column = (Expression as ColumnRefNode)?.Column!;
        // The direction keyword, when present, is the last token after the expression.
        if (context.ChildCount > 1)
            Order = context.Stop?.Type switch { DaxParser.ASC => Order.Ascending, DaxParser.DESC => Order.Descending, _ => Order.NotSpecified };
    }
}
