/*
 * Turns a parsed calculation-item declaration into an AST node: it reads the name, visits the
 * optional expression, then visits each property and stores the recognised ones on typed fields.
 * Errors go to the visitor as semantic errors and do not stop the walk, except for a blank name.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using System.Collections.Generic;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
	public class DdlCalcItemNode : DaxNode<DaxParser.DdlCalcItemDeclarationContext>
	{
		public Dictionary<int, DdlCalcItemPropertyNode> Properties { get; } = [];
		public string Name { get; set; }
		public DaxBaseNode FormatStringExpression { get; set; }
		public bool FormatStringExpressionSpecified { get; set; }
		public DaxBaseNode Expression { get; set; }
		public bool ExpressionSpecified { get; set; }
		public int? Ordinal { get; set; }
		public string Description { get; set; }
		public bool DescriptionSpecified { get; set; }

		public override bool IsLeaf { get => false; }

		/// <summary>
		/// Yields the expression before the format string expression and skips whichever is null,
		/// so a node can have zero, one or two children.
		/// </summary>
		public override IEnumerable<DaxBaseNode> Children
		{
			get
			{
				if (Expression != null)
				{
					yield return Expression;
				}

				if (FormatStringExpression != null)
				{
					yield return FormatStringExpression;
				}
			}
		}

		internal override void Accept(DaxVisitor visitor, DaxParser.DdlCalcItemDeclarationContext context)
		{
			Name = context.name?.Text;

			// On a missing or empty name the method returns before any expression or property is
			// read, leaving every other member at its default.
			if (string.IsNullOrEmpty(Name))
			{
				Visitor.SemanticError(SemanticErrors.BlankCalcItemName, context);
				return;
			}

			DaxParser.DdlExprOrBlankContext exprOrBlank = context.ddlExprOrBlank();
			// True whenever the clause is present, even if it is blank and Expression stays null.
			ExpressionSpecified = exprOrBlank != null;
			DaxParser.ExprContext expr = exprOrBlank?.expr();

			if (expr != null)
			{
				Expression = Visitor.Visit(expr);
			}

			DaxParser.DdlCalcItemPropertyContext[] properties = context.ddlCalcItemProperties()?.ddlCalcItemProperty();

			if (properties is not null && properties.Length > 0)
			{
				foreach (DaxParser.DdlCalcItemPropertyContext property in properties)
				{
					DdlCalcItemPropertyNode calcItemProperty = Visitor.Visit<DaxParser.DdlCalcItemPropertyContext, DdlCalcItemPropertyNode>(property);
					// Keyed by token, so a repeated property replaces the earlier entry.
					Properties[calcItemProperty.PropertyToken] = calcItemProperty;

					switch (calcItemProperty.PropertyToken)
					{
						case 103:

							// A duplicate is reported, but the later value still overwrites the
							// first.
							if (FormatStringExpression is not null)
							{
								Visitor.SemanticError(SemanticErrors.DuplicateProperty, property, calcItemProperty.PropertyName);
							}
							// Literal assignment.
							FormatStringExpression = calcItemProperty.PropertyExpression;
							FormatStringExpressionSpecified = true;

							break;

						case 117:

							if (Ordinal.HasValue)
							{
								Visitor.SemanticError(SemanticErrors.DuplicateProperty, property, calcItemProperty.PropertyName);
							}

							Ordinal = (int?) calcItemProperty.PropertyValue;

							break;

						case 104:

							if (Description is not null)
							{
								Visitor.SemanticError(SemanticErrors.DuplicateProperty, property, calcItemProperty.PropertyName);
							}

							// Coercing to an empty string keeps Description non-null once set, so
							// a second occurrence is still caught as a duplicate.
							Description = calcItemProperty.PropertyValue as string ?? string.Empty;
							DescriptionSpecified = true;

							break;

						default:
							Visitor.SemanticError(SemanticErrors.InvalidProperty, property, calcItemProperty.PropertyName, ObjectType.CalculationItem);
							break;
					}
				}
			}
		}
	}
}
