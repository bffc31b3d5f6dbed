using System.Diagnostics.CodeAnalysis;
using Antlr4.Runtime;
using Dax.Analyzer.Parser;

using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// Internal helper type for combining information from
/// <see cref="MeasureRefNode"/> and <see cref="UdfParamPassByRefNode"/>
/// which are usually handled equally.
/// </summary>
internal record MeasureRefNodeCombined(
    bool IsQualified,
    Measure? Measure,
    DaxResult? Result,
    ParserRuleContext Context
);

/// <summary>
/// Internal helper type for combining information from
/// <see cref="TableRefNode"/> and <see cref="UdfParamPassByRefNode"/>
/// which are usually handled equally.
/// </summary>
internal record TableRefNodeCombined(
    string? TableName,
    Table? Table,
    DaxResult? Result,
    ParserRuleContext Context
);

/// <summary>
/// Internal helper type for combining information from
/// <see cref="CalendarRefNode"/> and <see cref="UdfParamPassByRefNode"/>
/// which are usually handled equally.
/// </summary>
internal record CalendarRefNodeCombined(
    string? CalendarName,
    Calendar? Calendar,
    DaxResult? Result,
    ParserRuleContext Context
);

/// <summary>
/// Provides extension methods for <see cref="DaxBaseNode"/> objects to perform very specific
/// type checks and retrieve combined type information. This static class implements logic to
/// determine if a node is a reference to a measure, table, column, or calendar, and to extract
/// relevant information (such as measure, table, or column objects, as well as result and context)
/// from the node or its derived types. This is particularly useful for bypassing unnecessary
/// type casting and package dependencies.
/// </summary>
public static class UdfTypeHelper
{
	/// <summary>
	/// Determines whether the node references a measure (directly or indirectly).
	/// </summary>
	public static bool IsMeasureRef(this DaxBaseNode node)
		=> node is MeasureRefNode
			|| node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.MeasureRef };

	/// <summary>
	/// Determines whether the node references a measure (directly or indirectly). If it does,
	/// Provides how it is referenced, the resolved measure, the result of the reference and the ANTLR context.
	/// </summary>
	internal static bool IsMeasureRef(
		this DaxBaseNode node,
		[NotNullWhen(true)] out MeasureRefNodeCombined? crn
	)
	{
		crn = node.AsMeasureRefNode();
		return crn is not null;
	}

	/// <summary>
	/// A by-ref UDF parameter typed AnyRef or MeasureRef counts as a measure reference. It has no
	/// resolved measure, so Measure is null and IsQualified is false. Any other node gives null.
	/// </summary>
	internal static MeasureRefNodeCombined? AsMeasureRefNode(this DaxBaseNode node)
	{
		if (node is MeasureRefNode mr)
		{
			return new(mr.IsQualified, mr.Measure, mr.Result, mr.Context);
		}

		// AnyRef matches here and in the table, column and calendar checks too, so one AnyRef
		// parameter node counts as every kind of reference at once.
		if (node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.MeasureRef } pbrn)
		{
			return new(false, null, pbrn.Result, pbrn.Context);
		}

		return null;
	}

	/// <summary>
	/// Determines whether the node references a table (directly or indirectly).
	/// </summary>
	public static bool IsTableRef(this DaxBaseNode node)
		=> node is TableRefNode
			|| node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.TableRef }
			|| node is FunctionNode { Function: DaxFunction.TABLEOF, Result.IsTable: true, Result.LineageTables.Count: 1 };

	/// <summary>
	/// Determines whether the node references a table (directly or indirectly). If it does,
	/// Provides how it is referenced, the resolved table, the result of the reference and the ANTLR context.
	/// </summary>
	internal static bool IsTableRef(
		this DaxBaseNode node,
		[NotNullWhen(true)] out TableRefNodeCombined? trn
	)
	{
		trn = node.AsTableRefNode();
		return trn is not null;
	}

	/// <summary>
	/// Mirrors IsTableRef(node). TableName and Table are null for a by-ref parameter and filled
	/// only for a TableRefNode or TABLEOF.
	/// </summary>
	internal static TableRefNodeCombined? AsTableRefNode(this DaxBaseNode node)
	{
		if (node is TableRefNode tr)
		{
			return new(tr.TableName, tr.Table, tr.Result, tr.Context);
		}

		if (node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.TableRef } pbrn)
		{
			return new(null, null, pbrn.Result, pbrn.Context);
		}

		// TABLEOF counts only when its result is a table with exactly one lineage table, which
		// then gives the name. With zero or two lineage tables there is no single table, so the
		// node falls through to null.
		if (node is FunctionNode { Function: DaxFunction.TABLEOF, Result.IsTable: true } function)
		{
			var table = function.Result.LineageTables;

			if (table is { Count: 1 })
			{
				return new(table[0].Name, table[0], function.Result, function.Context);
			}
		}

		return null;
	}

	/// <summary>
	/// Determines whether the node references a column (directly or indirectly).
	/// </summary>
	public static bool IsColumnRef(this DaxBaseNode node)
		=> node is ColumnRefNode
			or UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.Scalar };

	/// <summary>
	/// Determines whether the node references a column (directly or indirectly). If it does,
	/// Provides this column's object.
	/// </summary>
	public static bool IsColumn(
		this DaxBaseNode node,
		out DaxColumn? column
	)
	{
		// A ColumnRefNode whose column did not resolve returns false here, although
		// IsColumnRef(node) returns true for it.
		if (node is ColumnRefNode columnNode)
		{
			column = columnNode.Column;
			return column is not null;
		}

		// A ScalarExpr parameter is treated as a column. The column is built from the parameter,
		// so it is never null on this path.
		if (node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.Scalar })
		{
			column = new DaxColumn(((UdfParamPassByRefNode)node).Param);
			return true;
		}

		column = null;
		return false;
	}

	/// <summary>
	/// Determines whether the node references a column (directly or indirectly). If it does,
	/// Provides how it is referenced, the resolved column, the result of the reference and the ANTLR context.
	/// </summary>
	internal static bool IsColumnRef(
		this DaxBaseNode node,
		[NotNullWhen(true)] out ColumnRefNodeCombined? crn
	)
	{
		crn = node.AsColumnRefNode();
		return crn is not null;
	}

	internal static ColumnRefNodeCombined? AsColumnRefNode(this DaxBaseNode node)
	{
		if (node is ColumnRefNode cr)
		{
			return new(cr.IsPhysical, cr.IsQualified, cr.Column, cr.Result, cr.Context);
		}

		// The first two arguments are IsPhysical and IsQualified, both true for a parameter, in
		// the same order as the ColumnRefNode branch.
		if (node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.Scalar })
		{
			var prm = ((UdfParamPassByRefNode)node).Param;
			return new(true, true, new(prm), ((UdfParamPassByRefNode)node).Result, ((UdfParamPassByRefNode)node).Context);
		}

		return null;
	}

	/// <summary>
	/// Evaluated lazily. Keeps the input order and skips nodes that are not column references.
	/// </summary>
	internal static IEnumerable<ColumnRefNodeCombined> OfTypeColumnRef(this IEnumerable<DaxBaseNode> nodes)
		=> from node in nodes
		   let crn = node.AsColumnRefNode()
		   where crn is not null
		   select crn;

	/// <summary>
	/// A null Column also passes this filter, because Column?.UdfParam is then null.
	/// </summary>
	internal static IEnumerable<ColumnRefNodeCombined> OfTypeResolvedColumnRef(this IEnumerable<DaxBaseNode> nodes)
		=> from crn in nodes.OfTypeColumnRef()
		   where crn.Column?.UdfParam is null
		   select crn;

	/// <summary>
	/// Determines whether the node references a calendar (directly or indirectly).
	/// </summary>
	public static bool IsCalendarRef(this DaxBaseNode node)
		=> node is CalendarRefNode
			|| node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.CalendarRef };

	/// <summary>
	/// Determines whether the node references a calendar (directly or indirectly). If it does,
	/// Provides how it is referenced, the resolved calendar, the result of the reference and the ANTLR context.
	/// </summary>
	internal static bool IsCalendarRef(
		this DaxBaseNode node,
		[NotNullWhen(true)] out CalendarRefNodeCombined? crn
	)
	{
		crn = node.AsCalendarRefNode();
		return crn is not null;
	}

	internal static CalendarRefNodeCombined? AsCalendarRefNode(this DaxBaseNode node)
	{
		// As with tables, a by-ref parameter gives no calendar name or calendar object.
		if (node is CalendarRefNode cr)
		{
			return new(cr.CalendarName, cr.Calendar, cr.Result, cr.Context);
		}

		if (node is UdfParamPassByRefNode { Param.ParamSpec.Type: ParamType.AnyRef or ParamType.CalendarRef } pbrn)
		{
			return new(null, null, pbrn.Result, pbrn.Context);
		}

		return null;
	}
}
