/*
 * Builds a VAR declaration node in two phases. Accept validates the name, records where the name
 * sits in the text, creates the DaxVariable and registers it with the visitor, but it does not
 * visit the expression. AcceptExpression visits the expression later, when it is needed. It sets
 * the AttemptAcceptExpression flag before visiting, so a re-entrant call reports a
 * circular-dependency error instead of recursing without end.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Ast;

public class VariableDeclarationNode : DaxNode<DaxParser.VarDeclarationContext>
{
	public override string ToString()
	{
		return base.ToString() + " " + Name;
	}
	/// <summary>Gets the variable's name.</summary>
	public string Name { get; private set; }

	/// <summary>Gets the variable's expression.</summary>
	public DaxBaseNode VariableExpression => Variable?.Expression;
	/// <summary>Gets the variable.</summary>
	public DaxVariable Variable { get; private set; }

	private bool AttemptAcceptExpression;
	public int NameFromChar { get; private set; }
	public int NameToChar { get; private set; }

	public override IEnumerable<DaxBaseNode> Children
	{
		get
		{
			yield return VariableExpression;
		}
	}
	public override bool IsLeaf => false;

	internal override void Accept(DaxVisitor visitor, DaxParser.VarDeclarationContext context)
	{
		var nameContext = context.tableOrVariable();

		// Returning here leaves Variable null, so a later AcceptExpression call does nothing.
		if (nameContext == null || string.IsNullOrEmpty(nameContext.GetText()))
		{
			// Found by parser listener.
			return;
		}

		if (nameContext.TABLE() != null)
		{
			visitor.SemanticError(SemanticErrors.QuotedVariableDecl, nameContext);
		}

		Name = nameContext.GetText();
		var tokenType = nameContext.Start.Type;

		if (!NameHelper.IsValidVariableName(Name) || !NameHelper.IsValidVariableToken(tokenType))
		{
			visitor.SemanticError(
				SemanticErrors.InvalidVariableName,
				context.tableOrVariable(),
				Name
			);
		}

		// Both bounds come from the name's first token, so NameToChar is that token's stop index;
		// both default to 0 when there is no name context.
		NameFromChar = context.tableOrVariable()?.Start.StartIndex ?? 0;
		NameToChar = context.tableOrVariable()?.Start.StopIndex ?? 0;

		// With no expression, the variable is created but never passed to AddVariable, so the
		// visitor does not register it and reports no AddVariable error.
		if (context.expr() == null)
		{
			Variable = new DaxVariable()
			{
				Name = Name,
				DeclaringNode = this,
			};
			return;
		}

		Variable = new DaxVariable()
		{
			Name = Name,
			DeclaringNode = this,
		};

		if (!visitor.AddVariable(Variable, out var error))
		{
			visitor.SemanticError(error, context);
		}
	}

	internal bool ExpressionComplete = false;

	/// <summary>
	/// Visits the variable's expression.
	/// </summary>
	/// <remarks>
	/// Only visits the expression if it hasn't already been visited and doesn't attempt to VisitExpression
	/// if another VAR is attempting to VisitExpression (circular dependency during AST build).
	/// </remarks>
	internal void AcceptExpression()
	{
		if (Variable == null || Variable.Expression != null)
		{
			return;
		}

		var nextTokenIndex = (TypedContext.Stop ?? TypedContext.Start).StopIndex;

		// Reaching this with the flag set means that visiting this expression led back to it. The
		// UnknownNode assigned below makes Expression non-null, so later calls return at the first
		// check.
		if (AttemptAcceptExpression)
		{
			Visitor.SemanticError(
				SemanticErrors.CircularDependency,
				Context
			);

			Variable.Expression = new UnknownNode(Visitor, nextTokenIndex, nextTokenIndex)
			{
				Parent = this,
			};
			return;
		}

		AttemptAcceptExpression = true;

		var expression = TypedContext.expr();
		if (expression == null)
		{
			Visitor.SemanticError(
				SemanticErrors.MissingRightOperand,
				TypedContext,
				"="
			);

			Variable.Expression = new UnknownNode(Visitor, nextTokenIndex, nextTokenIndex);
		}
		else
		{
			// Keeps this declaration on the visitor's NodeStack while its expression is visited,
			// then removes it.
			Visitor.NodeStack.Push(this);
			Variable.Expression = Visitor.Visit(expression);
			Visitor.NodeStack.Pop();
		}

		Variable.Expression.Parent = this;

		ExpressionComplete = true;
	}
}
