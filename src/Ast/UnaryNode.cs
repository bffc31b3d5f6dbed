/*
 * Turns a parsed unary expression into an AST node: Accept picks the operator from the operator
 * token, visits the single operand and derives a scalar result type from it. If the operand is
 * missing, it reports a semantic error and puts an UnknownNode just past the expression in its
 * place, so Children still yields a node.
 */
using System.ComponentModel;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>Represents a DAX unary node in an <see cref="DaxParser"/>'s AST.</summary>
[Localizable(false)]
public class UnaryNode : DaxNode<DaxParser.UnaryExprContext>
{
	public override string ToString()
	{
		return base.ToString() + " " + Operator.ToString();
	}

	/// <summary>Gets the operand of this node.</summary>
	public DaxBaseNode Operand { get; internal set; }

	/// <summary>Gets the operator for this node.</summary>
	public UnaryOperator Operator { get; internal set; }

	public override IEnumerable<DaxBaseNode> Children
	{
		get
		{
			yield return Operand;
		}
	}

	public override bool IsLeaf => false;

	internal override void Accept(DaxVisitor visitor, DaxParser.UnaryExprContext context)
	{
		var operand = context.expr();

		// The operator token's type selects Not or Minus; any other token type falls back to Plus.
		Operator =
			context.op.Type == 22 ? UnaryOperator.Not :
			context.op.Type == 134 ? UnaryOperator.Minus :
			UnaryOperator.Plus;

		if (operand == null)
		{
			visitor.SemanticError(
				SemanticErrors.MissingRightOperand,
				context,
				Operator.ToString()
			);

			var last = context.Stop ?? context.Start;
			Operand = new UnknownNode(visitor, last.StartIndex + 1, last.StopIndex + 1);
		}
		else
		{
			Operand = visitor.Visit(operand);
		}

		visitor.Assert_IsScalar(Operand.Result, operand);

		// Not always yields Boolean; Minus and Plus coerce the operand type to a numeric type and
		// pass it with Int64 to DecayDataTypes.
		Result = DaxResult.ScalarFactory.FromType(
			Operator == UnaryOperator.Not
				? DataType.Boolean
				: BinaryNodeHelper.DecayDataTypes(
					BinaryNodeHelper.CoerceAsNumeric(Operand.Result.DataType),
					DataType.Int64
				)
		);
	}
}
