using System;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// Reference to a variable in a DEFINE, CALCULATE, or UDF declaration
/// <example>
/// DEFINE VAR MyVar = TODAY()
/// EVALUATE
/// { 1,2,3 }
/// EXCEPT
/// FILTER({4}, MyVar = TODAY())
/// </example>
/// </summary>
public class VariableRefNode : LeafNode<DaxParser.TableOrVariableContext>
{
	/// <summary>
	/// Raw variable reference object (not wrapped in a node)
	/// </summary>
	public DaxVariable Variable { get; private set; }

	public override string ToString() => base.ToString()   + " " + Variable?.Name;

	internal VariableRefNode(DaxVariable variable)
	{
		Variable = variable;
	}

	public DaxBaseNode ReferencedExpression { get; private set; }

	internal override void Accept(DaxVisitor visitor, DaxParser.TableOrVariableContext context)
	{
		// An unresolved reference stays scalar-typed and does not count as a use of any variable.
		if (Variable == null)
		{
			Result = DaxResult.UnknownScalar;
			return;
		}

		// Every reference counts, even one inside another VAR's expression, so a VAR used only by
		// another unused VAR is still not warned as unused.
		Variable.References++;

		switch (Variable)
		{
			// If we are a UDF parameter, the reference is dependent on other rules (BYVAL/BYREF/SUBTYPE)
			case UdfParamVariable udfParamVar:
				AcceptUdfParam(udfParamVar);
				break;

			case UdfParamAbstract paramAbstract:
				Result = paramAbstract.Result;
				break;

			default:
				// We do not flag references inside of variable declarations, as they may
				// not end up being referenced within the DAX statement
				if (!this.HasAncestor<VariableDeclarationNode>())
					Variable.FlagEffectiveReference();

				Result = Variable.Result;
				break;
		}
	}


	private void AcceptUdfParam(UdfParamVariable udfParam)
	{
		if (udfParam.PassByRef)
		{
			if (udfParam.CstExpression == null)
			{
				Result = udfParam.Result;
				return;
			}

			// A by-reference parameter is typed by re-visiting the caller's argument expression at
			// this point. Without that expression it falls back to the parameter's own result.
			ReferencedExpression = Visitor.Visit(udfParam.CstExpression);
			Result               = ReferencedExpression.Result;
			return;
		}

		// If a subtype is specified, we can set our return type
		if (udfParam.ParamSpec.SubType != ParamSubType.NotSpecified)
		{
			if (!udfParam.ParamSpec.SubType.TryGetDataType(out var subType))
			{
				// Otherwise derive the numeric type from the variable's own data type
				var variableDataType = Variable.Result.DataType;
				// Int64 and Boolean both map to Int64, Decimal stays Decimal, and every other
				// type, including a non-numeric one, becomes Double.
				switch (variableDataType == DataType.Int64 || variableDataType == DataType.Boolean)
				{
					case true:
						subType = DataType.Int64;
						break;
					case false when Variable.Result.DataType == DataType.Decimal:
						subType = DataType.Decimal;
						break;
					default:
						subType = DataType.Double;
						break;
				}
			}

			// A subtype is checked before Scalar or Table, so it decides the result type even when
			// the parameter also has a type.
			Result = DaxResult.ScalarFactory.FromType(subType);
			return;
		}

		// If this is a primitive type, we need to send the data type
		if (udfParam.ParamSpec.Type == ParamType.Scalar)
		{
			Result = DaxResult.ScalarFactory.FromType(Variable.Result.DataType);
			return;
		}

		// If this is a table, we need to send the row
		if (udfParam.ParamSpec.Type == ParamType.Table)
		{
			// A table parameter wraps the variable's result as the table's row.
			Result = DaxResult.TableFactory.Table(Variable.Result);
			return;
		}

		Result = Variable.Result;
	}




	/// <summary>
	/// Returns either a reference to a variable
	/// OR
	/// a reference to a table (DEFINE TABLE myTable = ...)
	/// </summary>
	internal static DaxNode<DaxParser.TableOrVariableContext> ResolveNode(DaxVisitor visitor, DaxParser.TableOrVariableContext context)
	{
		var name = context.GetText();
		var variable = visitor.FindVariable(name);
		// UDF parameters are checked before the declaring-node test, so a parameter always
		// resolves as a parameter, never as a table or calendar with the same name.
		if (variable is UdfParamAbstract udfParamAbstract)
		{
			if (udfParamAbstract.PassByRef)
				return new UdfParamPassByRefNode(udfParamAbstract);

			return new VariableRefNode(variable);
		}

		// A variable is skipped while its own declaration is being visited, so `VAR a = a` does
		// not resolve to itself and falls through to the table and calendar lookups.
		if (variable != null &&
		    visitor.CurrentNode.GetFirstAncestor<VariableDeclarationNode>(true) != variable.DeclaringNode)
		{
			if (variable.DeclaringNode is VariableDeclarationNode vdn)
				vdn.AcceptExpression(); // If this is a DEFINE, evaluate it now

			return new VariableRefNode(variable);
		}

		// Lookup order is variable, then virtual table, then calendar, then VISUAL axis keyword,
		// so a variable hides a table or calendar with the same name.
		if (visitor.TryGetTable(name, out var virtualTable))
		{
			return new TableRefNode(virtualTable);
		}

		if (visitor.TryGetCalendar(name, out var cal))
		{
			return new CalendarRefNode(cal);
		}

		// Check for VISUAL() rule
		var keyword = context.keyword();
		var visualCalcAxis = keyword?.visualCalcKeywords().GetAxis();
		if (visualCalcAxis != null)
		{
			var axis = visualCalcAxis.Value;
			// An error is reported when visual calculations are not allowed here, but a table
			// reference is still returned so visiting can go on.
			if (!visitor.CheckCanUseVisualCalc())
				visitor.SemanticError(SemanticErrors.VisualCalculationOnlyAxis, context);

			return new TableRefNode(visitor.VisualShape, axis);
		}

		// Handling name references within a default expression case if my tableOrVariable text is a name of any paramSpec,
		// we will report an error
		if (visitor.IsProhibitedUdfDefaultExpressionName(name))
		{
			var noReferenceNode = new VariableRefNode(null);
			// The placeholder node is pushed while the error is reported so the error is tied to
			// it, then popped so the stack stays balanced.
			visitor.NodeStack.Push(noReferenceNode);
			visitor.SemanticError(SemanticErrors.DefaultExpressionRefersToParam, context, name);
			visitor.NodeStack.Pop();
			return noReferenceNode;
		}

		var node = new VariableRefNode(null);
		visitor.NodeStack.Push(node);

		// The error wording depends on whether the current rule accepts calendars, requires one,
		// or accepts neither.
		visitor.SemanticError(
			visitor.CurrentRule.CalendarRefs switch
			{
				CalendarRef.Allowed  => SemanticErrors.CannotFindTableCalendarOrVariable,
				CalendarRef.Required => SemanticErrors.CannotFindCalendar,
				_                    => SemanticErrors.CannotFindTableOrVariable
			},
			context, name);


		visitor.NodeStack.Pop();

		return node;
	}
}

/// <summary>
/// Describes the axis in any <see cref="VisualCalcAxis"/>
/// </summary>
public enum VisualCalcAxis
{
    /// <summary>
    /// VISUAL(ROWS)
    /// </summary>
    Rows,

    /// <summary>
    /// VISUAL(COLUMNS)
    /// </summary>
    Columns,

    /// <summary>
    /// VISUAL(ROWS COLUMNS)
    /// </summary>
    RowsColumns,

    /// <summary>
    /// VISUAL(COLUMNS ROWS)
    /// </summary>
    ColumnsRows
}

/// <summary>
/// Extension methods for determining axis
/// </summary>
[System.ComponentModel.Localizable(false)]
public static class VisualCalcAxisExtension
{
    /// <see cref="DaxParser.VisualCalcKeywordsContext"/>
    public static VisualCalcAxis? GetAxis(this DaxParser.VisualCalcKeywordsContext context)
    {
        if (context == null)
            return null;

        // A single token is one axis. Two tokens are told apart by their order, so ROWS COLUMNS
        // and COLUMNS ROWS give different values.
        if (context.Start == context.Stop)
        {
            if (context.Start.Type == DaxParser.COLUMNS)
                return VisualCalcAxis.Columns;

            if (context.Start.Type == DaxParser.ROWS)
                return VisualCalcAxis.Rows;
        }

        if (context.Start.Type == DaxParser.COLUMNS &&
            context.Stop.Type == DaxParser.ROWS)
                return VisualCalcAxis.ColumnsRows;


        if (context.Start.Type == DaxParser.ROWS &&
            context.Stop.Type == DaxParser.COLUMNS)
            return VisualCalcAxis.RowsColumns;

        // Any other token combination returns null, which callers treat as not a VISUAL axis.
        return null;
    }

    /// <summary>
    /// Returns axis name as string
    /// </summary>
    public static string GetName(this VisualCalcAxis value)
    {
        return value switch
        {
            VisualCalcAxis.Rows         => "ROWS",
            VisualCalcAxis.Columns      => "COLUMNS",
            VisualCalcAxis.RowsColumns  => "ROWS COLUMNS",
            VisualCalcAxis.ColumnsRows  => "COLUMNS ROWS",
            _                           => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }
}
