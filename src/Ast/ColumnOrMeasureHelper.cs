/*
 * Turns a bracketed DAX name, with or without a table prefix, into an AST node: a column
 * reference, a plain or expanded measure reference, a KPI or format-string reference, or an error
 * or unknown node. ResolveReference checks for a prefix and passes the work to the qualified or
 * the unqualified resolver. Each resolver tries its sources in a fixed order, such as the
 * evaluation context, query-scoped tables and measures, DDL measures and the tabular model, and
 * returns the first match. Measure-like results are built through VisitMeasure, which wraps node
 * creation in a pushed context transition. Failures go through Error, which reports a semantic
 * error while an error node sits on the visitor's node stack.
 */
namespace Dax.Analyzer.Ast;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;

using Microsoft.AnalysisServices.Tabular;

[Localizable(false)]
internal static class ColumnOrMeasureHelper
{
	/// <summary>
	/// Resolves the column or measure reference node. This method contains the shared logic
	/// for all <see cref="DaxVisitor.VisitColumnOrMeasure"/> overrides across the visitor rules.
	/// </summary>
	public static DaxBaseNode ResolveReference(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context)
	{
		// A missing prefix and an empty prefix both count as unqualified, so qualified is true
		// only for a non-empty table or variable text.
		string? tableName = context.tableOrVariable()?.GetText();
		bool qualified = !string.IsNullOrEmpty(tableName);

		string? objName = context.COLUMN_OR_MEASURE()?.GetText();
		// With no name token there is nothing to look up, so an UnknownNode is returned and no
		// semantic error is reported.
		if (objName == null)
			return new UnknownNode(visitor, context);

		if (qualified)
		{
			// A table prefix is rejected when the visitor reports that a non-visual calculation is
			// not allowed here, and table lookup never runs.
			if (visitor.CheckCanUseNonVisualCalc() == false)
				return Error(visitor, SemanticErrors.VisualCalculationCannotUseFullyQualified, context);

			// An unquoted reserved table name is reported, but resolution still continues with the
			// same name.
			if (context.Start.IsReservedTableName())
				visitor.SemanticError(SemanticErrors.ReservedWordCannotUseUnquoted, context, tableName!);

			return ResolveQualifiedReference(visitor, context, tableName!, objName!);
		}

		return ResolveUnqualifiedReference(visitor, context, objName!);
	}

	/// <summary>
	/// Only model measures count here, not query-scoped or DDL ones. With a prefix, only that
	/// table's measures are searched, and an unknown prefix yields false because the final
	/// expression needs an empty table name. Without a prefix, a measure of that name on any table
	/// yields true.
	/// </summary>
	public static bool IsMeasureRef(this DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context)
	{
		string? tableName = context.tableOrVariable()?.GetText();
		string? objName = context.COLUMN_OR_MEASURE()?.GetText();
		if (objName == null) return false;

		if (!string.IsNullOrEmpty(tableName))
		{
			Table? table = visitor.Model.Tables.Find(tableName);
			if (table is not null)
				return table.Measures.ContainsName(objName);
		}
		return string.IsNullOrEmpty(tableName) && visitor.Model.Tables.Any(t2 => t2.Measures.ContainsName(objName));
	}

	/// <summary>
	/// The node is still created and visited so the tree keeps a node at this position. HasError
	/// stays false while the visitor suppresses errors.
	/// </summary>
	private static ColumnRefNode ErrorNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context)
		=> visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context) { HasError = !visitor.ShouldSuppressErrors });

	/// <summary>
	/// Tries to find a measure with the given name on the resolved table. First it checks the ModelTable
	/// via TOM; then, if not found and inside a QUERY scope, it checks any query-scoped measures
	/// declared in the current query scope that belong to the resolved table.
	/// </summary>
	private static bool TryGetMeasure(DaxVisitor visitor, VirtualTable table, string measureName, out VirtualMeasure? measure)
	{
		// Model measures are checked before query-scoped ones. The caller has already given
		// query-scoped measures priority, so this second check finds only those on the table that
		// the earlier check skipped.
		if (table.ModelTable is not null)
		{
			Measure? modelMeasure = table.ModelTable.Measures.Find(measureName);
			if (modelMeasure is not null)
			{
				measure = new VirtualMeasure(modelMeasure);
				return true;
			}
		}

		// The query-scoped lookup is keyed by both the resolved table and the measure name.
		if (visitor.InQueryScope && visitor.QueryScopedMeasures.Get(table, measureName, out MeasureDeclarationNode queryScopedMeasure))
		{
			measure = new VirtualMeasure(queryScopedMeasure);
			return true;
		}

		measure = null;
		return false;
	}

	private static DaxBaseNode ResolveQualifiedReference(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, string tableName, string objName)
	{
		VirtualTable table;

		// Visual shape axes accept only simple column references, so any prefixed name fails here
		// before the table lookup.
		if (visitor.CurrentRuleType == EvaluationRuleType.VisualShape)
			return Error(visitor, SemanticErrors.AxisExpectsSimpleColumnRef, context);

		if (!visitor.TryGetTable(tableName, out table))
		{
			// If we cannot find the table in the model, let's see first if it is in the evaluation context
			// and if it is an extension column.
			if (visitor.CurrentRuleType == EvaluationRuleType.Expression)
			{
				// The error type from this lookup is ignored; a miss simply moves on to the
				// query-scoped table check below.
				DaxColumn? column = visitor.EvaluationContext.FindColumn(tableName, objName, out FindColumnErrorType errorType);
				if (column is not null)
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, column));
			}
			else if (visitor.CurrentRuleType == EvaluationRuleType.GroupingColumn)
			{
				// GroupingColumn rules are expected to carry a grouping table, which the
				// null-forgiving operator asserts.
				DaxColumn? column = visitor.CurrentRule.GroupingTable!.Columns.Find(tableName, objName);
				if (column is not null)
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, column));
			}

			if (visitor.InQueryScope &&
				visitor.QueryScopedTables.Get(tableName, out TableDeclarationNode? queryScoped))
			{
				// Only the first column in the query-scoped table's result that has this name is
				// used.
				DaxColumn? queryScopedColumn = queryScoped.Result.Columns.FindFirst(objName);
				if (queryScopedColumn is not null)
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, queryScopedColumn));
			}

			return Error(visitor, SemanticErrors.CannotFindTable, context, tableName);
		}

		// Inside a QUERY, a query-scoped measure may shadow a model measure
		// with the same name. Query-scoped measures take precedence.
		if (visitor.InQueryScope)
		{
			// A match needs the same table and the same name, compared without case.
			MeasureDeclarationNode? queryScopedMeasure = visitor.QueryScopedMeasures
				.FirstOrDefault(qsm => table.Matches(qsm) && qsm.MeasureName.EqualsI(objName));
			// A column of the same table and name in the evaluation context takes precedence, so
			// the measure is skipped in that case.
			if (queryScopedMeasure is not null
				&& visitor.EvaluationContext.HasColumn(tableName, objName, out _) == false)
			{
				visitor.Warning(Warnings.QualifiedMeasureRef, context, objName);

				return VisitMeasure(visitor, context, () => visitor.Settings.ExpandMeasures
					? new ExpandedMeasureRefNode(visitor, context, queryScopedMeasure)
					: new MeasureRefNode(visitor, context, queryScopedMeasure)
				);
			}
		}

		if (visitor.Settings.ExpressionType == ExpressionType.DDL)
		{
			DdlObjectNode? ddlMeasure = visitor.GetDdlMeasure(objName);
			// A DDL measure is used only when its table name matches, ignoring case, and no
			// column of the same name is in scope.
			if (ddlMeasure is not null && tableName.EqualsI(ddlMeasure.TableName) && visitor.EvaluationContext.HasColumn(tableName, objName, out var _) == false)
			{
				// A DDL measure that is already being visited means the expression refers back to
				// itself. The cycle is reported and resolution stops with an UnknownNode.
				if (visitor.VisitedDdlObjects.Contains(ddlMeasure))
				{
					visitor.SemanticError(SemanticErrors.CircularDependency, context);
					return new UnknownNode(visitor, context);
				}
				visitor.Warning(Warnings.QualifiedMeasureRef, context, objName);

				return VisitMeasure(visitor, context, () => visitor.Settings.ExpandMeasures
					? new ExpandedMeasureRefNode(visitor, context, ddlMeasure)
					: new MeasureRefNode(visitor, context, ddlMeasure)
				);
			}
		}

		// Columns are tried before measures, so a column and a measure with the same name on one
		// table resolve to the column.
		if (visitor.TryGetColumn(table, objName, out VirtualColumn virtualColumn))
		{
			return visitor.CreateAndVisitAst(context,
				new ColumnRefNode(visitor, context, virtualColumn, false));
		}


		if (TryGetMeasure(visitor, table, objName, out VirtualMeasure? virtualMeasure))
		{
			MeasureRefNode node;
			if (virtualMeasure.ModelMeasure is not null)
			{
				// Only model measures are recorded through AddReference; query-scoped measures get
				// no reference entry here.
				visitor.AddReference(virtualMeasure.ModelMeasure, context, true);
				node = CreateMeasureRefNode(visitor, context, virtualMeasure.ModelMeasure);
			}
			else
			{
				node = CreateMeasureRefNode(visitor, context, virtualMeasure.QueryScopedMeasure!);
			}

			// In a NameOf rule, a qualified measure reference is valid, so no warning is raised.
			if (visitor.CurrentRuleType != EvaluationRuleType.NameOf)
			{
				visitor.Warning(Warnings.QualifiedMeasureRef, context, objName);
			}

			return node;
		}

		// A name such as "_Sales Goal" becomes a Target reference to the KPI of measure "Sales" on
		// this table, and only when that measure has a KPI.
		if (IsKpiExprRef(objName, out string? measureName, out KpiProperty kpiProperty) && table.ModelTable is not null)
		{
			Measure? measure = table.ModelTable.Measures.Find(measureName);
			if (measure?.KPI is not null)
			{
				visitor.AddReference(measure.KPI, kpiProperty, context, true);

				MeasureRefNode node = CreateKpiRefNode(visitor, context, measure.KPI, kpiProperty);

				if (visitor.CurrentRuleType != EvaluationRuleType.NameOf)
				{
					visitor.Warning(Warnings.QualifiedMeasureRef, context, objName);
				}

				return node;
			}
		}

		// A name such as "_Sales FormatString" refers to the format-string expression of measure
		// "Sales" on this table, if it has one.
		if (IsMeasureFormatStringRef(objName, out string? measureNameFormatString) && table.ModelTable is not null)
		{
			Measure? measure = table.ModelTable.Measures.Find(measureNameFormatString);
			if (measure?.FormatStringDefinition is not null)
			{
				visitor.AddFormatStringReference(measure, context, true);

				MeasureRefNode node = CreateFormatStringRefNode(visitor, context, measure);

				if (visitor.CurrentRuleType != EvaluationRuleType.NameOf)
				{
					visitor.Warning(Warnings.QualifiedMeasureRef, context, objName);
				}

				return node;
			}
		}

		// As a last step in Expression rules, the evaluation context is searched for a column with
		// this table and name before the error is reported.
		if (visitor.CurrentRuleType == EvaluationRuleType.Expression && visitor.EvaluationContext.FindColumn(tableName, objName, out DaxColumn refColumn))
			return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, refColumn));

		return Error(visitor, SemanticErrors.ColumnNotFoundOnTable, context, objName, tableName);
	}

	/// <summary>
	/// The suffix is matched without case, and Goal is tried before Trend and Status. Example:
	/// "_Sales Goal" has length 11, so Substring(1, 11 - 1 - 5) yields "Sales". Since the prefix
	/// and suffix cannot overlap, the derived length is at least zero. On a miss, type is set to
	/// Target only to satisfy the out parameter.
	/// </summary>
	private static bool IsKpiExprRef(string objName, out string? measureName, out KpiProperty type)
	{
		if (objName.StartsWith("_"))
		{
			if (objName.EndsWith(" Goal", StringComparison.OrdinalIgnoreCase))
			{
				measureName = objName.Substring(1, objName.Length - 1 - 5);
				type = KpiProperty.Target;
				return true;
			}

			if (objName.EndsWith(" Trend", StringComparison.OrdinalIgnoreCase))
			{
				measureName = objName.Substring(1, objName.Length - 1 - 6);
				type = KpiProperty.Trend;
				return true;
			}

			if (objName.EndsWith(" Status", StringComparison.OrdinalIgnoreCase))
			{
				measureName = objName.Substring(1, objName.Length - 1 - 7);
				type = KpiProperty.Status;
				return true;
			}
		}

		measureName = null;
		type = KpiProperty.Target;
		return false;
	}


	/// <summary>
	/// " FormatString" has 13 characters. Example: "_Sales FormatString" has length 19, so
	/// Substring(1, 19 - 1 - 13) yields "Sales".
	/// </summary>
	private static bool IsMeasureFormatStringRef(string objName, out string? measureName)
	{
		if (objName.StartsWith("_") && objName.EndsWith(" FormatString", StringComparison.OrdinalIgnoreCase))
		{
			measureName = objName.Substring(1, objName.Length - 1 - 13);
			return true;
		}

		measureName = null;
		return false;
	}

	/// <summary>
	/// Unlike CreateMeasureRefNode, this method builds the expanded form whenever ExpandMeasures is
	/// set, whatever the rule type.
	/// </summary>
	private static MeasureRefNode CreateKpiRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, KPI kpi, KpiProperty kpiProperty)
	{
		return visitor.Settings.ExpandMeasures
			? VisitMeasure(visitor, context, () => new ExpandedMeasureRefNode(visitor, context, kpi, kpiProperty))
			: VisitMeasure(visitor, context, () => new MeasureRefNode(visitor, context, kpi, kpiProperty));
	}

	private static MeasureRefNode CreateFormatStringRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, Measure measure)
	{
		return visitor.Settings.ExpandMeasures
			? VisitMeasure(visitor, context, () => new ExpandedMeasureRefNode(visitor, context, measure, ReferenceType.MeasureFormatString))
			: VisitMeasure(visitor, context, () => new MeasureRefNode(visitor, context, measure, ReferenceType.MeasureFormatString));
	}

	/// <summary>
	/// The factory is called after the push, so the node is constructed and visited while the
	/// transition is on the evaluation context. In NameOf rules, the short-circuit means no
	/// transition is pushed. Only when a push happened is the top entry read back as the node's
	/// ImplicitContextTransition and popped, which keeps pushes and pops balanced.
	/// </summary>
	private static MeasureRefNode VisitMeasure(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, Func<MeasureRefNode> nodeCreator)
	{
		// Determine if this measure reference can cause a context transition
		bool wasContextTransitionPushed
			= visitor.CurrentRuleType != EvaluationRuleType.NameOf
				&& visitor.PushContextTransition();

		MeasureRefNode node = visitor.CreateAndVisitAst(context, nodeCreator());

		if (wasContextTransitionPushed)
		{
			node.ImplicitContextTransition = visitor.EvaluationContext.Peek() as ContextTransition;
			visitor.PopContextTransition();
		}

		return node;
	}

	/// <summary>
	/// In NameOf rules, a plain MeasureRefNode is always built, even when ExpandMeasures is set.
	/// </summary>
	private static MeasureRefNode CreateMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, MeasureDeclarationNode queryScopedMeasure)
	{
		return visitor.Settings.ExpandMeasures && visitor.CurrentRuleType != EvaluationRuleType.NameOf
			? VisitMeasure(visitor, context, () => new ExpandedMeasureRefNode(visitor, context, queryScopedMeasure))
			: VisitMeasure(visitor, context, () => new MeasureRefNode(visitor, context, queryScopedMeasure));
	}

	private static MeasureRefNode CreateMeasureRefNode(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, Measure modelMeasure)
	{
		return visitor.Settings.ExpandMeasures && visitor.CurrentRuleType != EvaluationRuleType.NameOf
			? VisitMeasure(visitor, context, () => new ExpandedMeasureRefNode(visitor, context, modelMeasure, ReferenceType.Measure))
			: VisitMeasure(visitor, context, () => new MeasureRefNode(visitor, context, modelMeasure, ReferenceType.Measure));
	}

	/// <summary>
	/// Callers always pass a ColumnOrMeasureContext, so the cast does not yield null for them. The
	/// error node is on top of the node stack while the error is reported, and the popped node is
	/// returned.
	/// </summary>
	private static DaxBaseNode Error(DaxVisitor visitor, string errorMessage, ParserRuleContext context, params string[] args)
	{
		visitor.NodeStack.Push(ErrorNode(visitor, context as DaxParser.ColumnOrMeasureContext));
		visitor.SemanticError(errorMessage, context, args);

		return visitor.NodeStack.Pop();
	}

	/// <summary>
	/// Some rule types return a node directly inside the switch. Aggregate with a home table but no
	/// matching column, and filter rules with a matching measure, break out to the general
	/// evaluation-context lookup below.
	/// </summary>
	private static DaxBaseNode ResolveUnqualifiedReference(DaxVisitor visitor, DaxParser.ColumnOrMeasureContext context, string objName)
	{
		switch (visitor.CurrentRuleType)
		{
			case EvaluationRuleType.Aggregate:
				// With no home table, an unqualified name has nothing to bind to. UDF and
				// visual-calculation expressions still get an unresolved ColumnRefNode; any other
				// expression gets an error.
				if (visitor.HomeTable.IsNull())
				{
					if (visitor.UdfExpression || visitor.VisualCalculation)
						return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context));
					else
						return Error(visitor, SemanticErrors.UnqualifiedUnknownColumn, context, objName);
				}
				VirtualTable column_table = visitor.HomeTable;
				if (visitor.TryGetColumn(column_table, objName, out VirtualColumn column))
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, column, true));

				break;

			// Filter rules are checked before the later cases because this case matches any rule
			// type. The error message is formatted here, so no arguments are passed to Error.
			case EvaluationRuleType _ when visitor.IsFilterRule:
				Measure? measure = FindMeasureByName(visitor.Model, objName);
				if (measure is null)
				{
					return Error(visitor, string.Format(SemanticErrors.ColumnNotFound, objName), context);
				}
				break;

			case EvaluationRuleType.Related:
				return Error(visitor, SemanticErrors.NotFullyQualifiedColumnRef, context, "RELATED");

			case EvaluationRuleType.IgnoreRowContext:
				if (visitor.UdfExpression || visitor.VisualCalculation)
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context));
				else
					return Error(visitor, SemanticErrors.UnqualifiedUnknownColumn, context, objName);

			case EvaluationRuleType.GroupingColumn:
				DaxResult result = visitor.CurrentRule.GroupingTable!;
				// When several grouping columns share the name, the first one wins. A
				// model-backed, non-extension column binds to its TOM column; any other column
				// binds to the DaxColumn itself.
				DaxColumn[] daxColumn = result.Columns.Find(objName);
				if (daxColumn.Length > 0)
				{
					DaxColumn col = daxColumn[0];
					if (col.TomColumn is not null && !col.IsExtensionColumn)
						return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, col.TomColumn, true));
					else
						return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, col));
				}
				else if (visitor.CurrentRule.RelatedColumnRefs == RelatedColumnRefs.AllowUnqualified)
				{
					// Lineage tables are searched first. Then every model column of this name that
					// is in the grouping table's expanded columns is collected, and two or more
					// matches are ambiguous.
					foreach (Table table in result.LineageTables)
					{
						if (table.Columns.ContainsName(objName))
							return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, table.Columns[objName], true));
					}
					List<Column> columns = visitor.Model.Tables.SelectMany(t => t.Columns).Where(c => c.Name.EqualsI(objName)).Where(c => visitor.ModelStructureCache.HasExpandedColumn(result, c)).ToList();
					if (columns.Count > 1)
						return Error(visitor, SemanticErrors.AmbiguousColumnRef, context, objName);
					else if (columns.Count == 1)
						return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, columns[0], true));
				}
				return Error(visitor, SemanticErrors.ColumnNotFound, context, objName);

			case EvaluationRuleType.VisualShape:
				DaxColumn[] visualColumns = visitor.CurrentRule.GroupingTable!.Columns.Find(objName);
				// Exactly one match is required; no match or several matches both report
				// ColumnNotFound.
				if (visualColumns.Length == 1)
					return visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, visualColumns[0]));

				return Error(visitor, SemanticErrors.ColumnNotFound, context, objName);
		}

		DaxColumn c = visitor.EvaluationContext.FindColumn(objName, out FindColumnErrorType e);
		// found is true when the context gave no usable column, either because there is no row
		// context or because no column has this name. In that case the name is resolved as a
		// measure-like object instead.
		bool found = e == FindColumnErrorType.NoRowContext || e == FindColumnErrorType.ColumnNotFound;

		if (found)
		{
			// Query-scoped objects can shadow physical model objects,
			// so let's check query-scoped objects first.
			if (visitor.InQueryScope)
			{
				// Query-scoped measures match by name alone, without case and from any table, and
				// they are checked before DDL and model measures.
				MeasureDeclarationNode? queryScopedMeasure
					= visitor.QueryScopedMeasures.FirstOrDefault(
						qsm => qsm.MeasureName.EqualsI(objName)
					);
				if (queryScopedMeasure is not null)
				{
					if (visitor.VisitedQueryScopedObjects.Contains(queryScopedMeasure))
					{
						visitor.SemanticError(SemanticErrors.CircularDependency, context);
						return new UnknownNode(visitor, context);
					}
					return VisitMeasure(visitor, context, () => visitor.Settings.ExpandMeasures
						? new ExpandedMeasureRefNode(visitor, context, queryScopedMeasure)
						: new MeasureRefNode(visitor, context, queryScopedMeasure)
					);
				}
			}


			if (visitor.Settings.ExpressionType == ExpressionType.DDL)
			{
				DdlObjectNode? ddlMeasure = visitor.GetDdlMeasure(objName);
				if (ddlMeasure is not null)
				{
					if (visitor.VisitedDdlObjects.Contains(ddlMeasure))
					{
						visitor.SemanticError(SemanticErrors.CircularDependency,
							context);
						return new UnknownNode(visitor, context);
					}
					return VisitMeasure(visitor, context, () => visitor.Settings.ExpandMeasures
						? new ExpandedMeasureRefNode(visitor, context, ddlMeasure)
						: new MeasureRefNode(visitor, context, ddlMeasure)
					);
				}
			}

			// A name that has the KPI shape but has no KPI behind it skips the format-string check
			// and falls through to the plain measure lookup.
			if (IsKpiExprRef(objName, out string? measureName, out KpiProperty kpiProperty))
			{
				Measure? measure = FindMeasureByName(visitor.Model, measureName);
				if (measure?.KPI is not null)
				{
					visitor.AddReference(measure.KPI, kpiProperty, context, false);

					return CreateKpiRefNode(visitor, context, measure.KPI, kpiProperty);
				}
			}
			else if (IsMeasureFormatStringRef(objName, out string? measureNameFormatString))
			{
				Measure? measure = FindMeasureByName(visitor.Model, measureNameFormatString);
				if (measure?.FormatStringDefinition is not null)
				{
					visitor.AddFormatStringReference(measure, context, true);

					return CreateFormatStringRefNode(visitor, context, measure);
				}
			}

			// The plain measure lookup searches the whole model.
			Measure? measureFromLookup = FindMeasureByName(visitor.Model, objName);
			if (measureFromLookup is null)
			{
				// When a UDF name has no matching measure, it is treated as a visual shape column
				// to be resolved later: always in a visual calculation, and otherwise only when
				// the context reported ColumnNotFound.
				if (visitor.UdfExpression)
				{
					// This might be a visual shape column from the visual calculation
					if (e == FindColumnErrorType.ColumnNotFound || visitor.VisualCalculation)
						return ColumnRefNode.UnknownVisualShapeColumn(visitor, context, objName);
				}

				if (visitor.VisualCalculation)
				{
					DaxColumn? visualColumn = visitor.VisualShape!.Columns.FindFirst(objName);
					if (visualColumn is not null)
						return visitor.CreateAndVisitAst(context, new ColumnRefNode(visualColumn));
				}

				// If we are analyzing a UDF, it could be a lazy resolution of a body argument column
				if (visitor.UdfDefinitionNode != null && visitor.UdfDefinitionNode.FlagVisual())
					return ColumnRefNode.UnknownVisualShapeColumn(visitor, context, objName);

				return Error(visitor, SemanticErrors.NoRowContext1, context, objName);
			}
			else
			{
				// Measures are reported as errors in visual calculations unless the expression is
				// a UDF. Either way, the name becomes an unknown visual shape column instead of a
				// measure reference.
				if (visitor.VisualCalculation)
				{
					if (!visitor.UdfExpression)
						visitor.SemanticError(SemanticErrors.VisualCalculationCannotUseMeasures, context, objName);

					return ColumnRefNode.UnknownVisualShapeColumn(visitor, context, objName);
				}

				visitor.AddReference(measureFromLookup, context, false);

				return CreateMeasureRefNode(visitor, context, measureFromLookup);
			}
		}

		// Reached only when the context found a column or reported ambiguity; every other outcome
		// returned inside the found branch.
		if (e == FindColumnErrorType.AmbiguousColumnRef)
		{
			return Error(visitor, SemanticErrors.AmbiguousColumnRef, context, objName);
		}

		ColumnRefNode node = visitor.CreateAndVisitAst(context, new ColumnRefNode(visitor, context, c));

		// Model columns are recorded through AddReference and warned about with their TOM table
		// name. Extension and query-scoped columns are warned about only when
		// ShouldBeFullyQualified is set. Visual calculations never get this warning.
		if (!c.IsExtensionColumn && !c.IsQueryScopedColumn)
		{
			visitor.AddReference(c.TomColumn!, context, false);

			if (!visitor.VisualCalculation)
			{
				visitor.Warning(Warnings.UnqualifiedColumnRef, context, c.TomColumn!.Table.Name, objName);
			}
		}
		else if (c.ShouldBeFullyQualified && !visitor.VisualCalculation)
		{
			visitor.Warning(Warnings.UnqualifiedColumnRef, context, c.ExtensionColumnTableName!, objName);
		}

		return node;
	}

	/// <summary>
	/// Returns the measure from the first table, in model order, that has a measure of this name,
	/// or null when no table has one.
	/// </summary>
	private static Measure? FindMeasureByName(Microsoft.AnalysisServices.Tabular.Model model, string measureName)
	{
		Table? measureTable = model.Tables.FirstOrDefault(t => t.Measures.ContainsName(measureName));
		return measureTable == null ? null : measureTable.Measures[measureName];
	}
}
