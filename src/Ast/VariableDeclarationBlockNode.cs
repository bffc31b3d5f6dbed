/*
 * Builds the node for a VAR ... RETURN block. Inside a new variable scope it visits each
 * declaration in order and keeps the ones whose variable resolved. It then visits the return
 * expression and takes its result as the block's result. After the scope is closed, it can warn
 * about kept variables that were never referenced.
 */
using System.Collections.Generic;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast;

/// <summary>
/// <code>
/// // Construct:
/// VarDeclaration+ RETURN expr
///
/// // Example:
/// VAR a = 1
/// VAR b = MAX(Calendar[Date])
/// VAR c = 1
/// RETURN
/// 	a+b+c
/// </code>
/// </summary>
public class VariableDeclarationBlockNode : DaxNode<DaxParser.VarDeclarationBlockExprContext>, IVariableDeclarationBlock
{
	public readonly List<VariableDeclarationNode> Variables = new();

	public DaxBaseNode ReturnExpression;

	IList<VariableDeclarationNode> IVariableDeclarationBlock.Variables => Variables;

	public override bool               IsLeaf   => false;
	public override IEnumerable<DaxBaseNode> Children
	{
		get
		{
			foreach (var c in Variables) { yield return c; }
			yield return ReturnExpression;
		}
	}

	internal override void Accept(DaxVisitor visitor, DaxParser.VarDeclarationBlockExprContext context)
	{
		visitor.PushVariableScope();

		for (var i = 0; i < context.varDeclaration().Length; i++)
		{
			var declNode = visitor.Visit<DaxParser.VarDeclarationContext, VariableDeclarationNode>(context.varDeclaration(i));
			// Declarations whose Variable is null are dropped, so every entry in Variables can be
			// dereferenced by the unused-variable check below.
			if (declNode.Variable != null)
			{
				// Each kept declaration's expression is accepted before the next declaration is
				// visited.
				declNode.AcceptExpression();
				Variables.Add(declNode);
			}
		}

		ReturnExpression = visitor.Visit(context.expr());
		Result           = ReturnExpression.Result;

		// By this point the return expression has been visited, so each variable's References
		// count is final when the unused check reads it.
		visitor.PopVariableScope();

		// If the statement is valid, check for unused variables
		if (visitor.Settings.ErrorSettings.ShowWarningUnusedVariable && ReturnExpression != null && ReturnExpression is not UnknownNode && !ReturnExpression.HasError)
		{
			foreach (var varDecl in Variables)
			{
				if (varDecl.Variable.References == 0)
				{
					visitor.Warning(SemanticErrors.UnusedVariable, varDecl.TypedContext.tableOrVariable(), varDecl.Variable.Name);
				}
			}
		}
	}
}
