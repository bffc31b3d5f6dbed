/*
 * Analyses a call of a built-in DAX function against DaxMetadata. Init reads the function from the
 * call's first token and sets up the argument array. Accept then reports availability and context
 * errors and maps each argument to a parameter with GetParameter. It visits the arguments in two
 * passes: filter parameters first, before any context transition or modified filter context is
 * pushed, then every argument still unvisited while those are pushed. GetKind classifies
 * parameters from their names, and the result type comes from GetTableResult, GetScalarResult or
 * the per-function overrides at the end of Accept.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A call of a built-in function, checked against its metadata: the argument count, the kind of
/// each argument and the rule it is visited under, the row context an iterator gives its row
/// arguments, and the filter arguments and context transition of CALCULATE-like functions.
/// </summary>
public class FunctionNode : FunctionNodeBase<DaxParser.FunctionExprContext>
{
    /// <summary>
    /// What a parameter takes, read from its name where the metadata flags do not tell.
    /// </summary>
    private enum Kind { Value, Column, Table, TableOrColumn, Dates, Filter, Name }

    /// <summary>
    /// Keyword arguments, which the metadata does not describe.
    /// </summary>
    private static readonly Dictionary<(DaxFunction, int), ArgType> KeywordArgs = new()
    {
        { (DaxFunction.DATEADD, 2), ArgType.DateInterval },
        { (DaxFunction.DATEADD, 3), ArgType.DateExtension },
        { (DaxFunction.DATEADD, 4), ArgType.DateTruncation },
        { (DaxFunction.DATESINPERIOD, 3), ArgType.DateInterval },
        { (DaxFunction.DATEDIFF, 2), ArgType.TimeInterval },
        { (DaxFunction.PARALLELPERIOD, 2), ArgType.ParallelPeriodInterval },
        { (DaxFunction.CONVERT, 1), ArgType.DataType },
        { (DaxFunction.NAMEOF, 1), ArgType.NameOfComponent },
        { (DaxFunction.NAMEOF, 2), ArgType.NameOfEscaped },
        { (DaxFunction.PATHITEM, 2), ArgType.PathItemType },
        { (DaxFunction.PATHITEMREVERSE, 2), ArgType.PathItemType },
    };

    internal override void Init(DaxVisitor visitor, DaxParser.FunctionExprContext context)
    {
        base.Init(visitor, context);
        // Function is read before the arguments are set up, and Accept looks it up in
        // DaxMetadata.Functions.
        Function = context.Start.GetFunction();
        InitArgsArray(context.tupleExpr());
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.FunctionExprContext context)
    {
        // An unknown function still has its children visited, so errors and references inside its
        // arguments are found, and Accept stops before any parameter mapping.
        if (!DaxMetadata.Functions.TryGetValue(Function, out var metadata))
        {
            InvalidFunction();
            VisitChildren();
            return;
        }

        if (metadata.AsVersion > visitor.Settings.AsVersion)
            visitor.SemanticError(SemanticErrors.FunctionNotAvailable, context, FunctionName, visitor.Settings.AsVersion);
        if (metadata.VisualCalculationOnly && !visitor.CheckCanUseVisualCalc())
            visitor.SemanticError(SemanticErrors.VisualCalculationOnly, context, FunctionName);
        if (Function is DaxFunction.SELECTEDMEASURE or DaxFunction.SELECTEDMEASURENAME or DaxFunction.SELECTEDMEASUREFORMATSTRING or DaxFunction.ISSELECTEDMEASURE
            && !visitor.Settings.MeasureSelectionObject)
            visitor.SemanticError(SemanticErrors.NoMeasureRefInContext, context, FunctionName);
        // Because && binds tighter than ||, this reads REMOVEFILTERS, or ALL/ALLSELECTED with no
        // arguments; outside a filter rule these are reported, and the error says which case
        // applied.
        if (!EvaluationRule.IsFilterRule() && (Function == DaxFunction.REMOVEFILTERS || ArgCount == 0 && Function is DaxFunction.ALL or DaxFunction.ALLSELECTED))
            visitor.SemanticError(ArgCount == 0 ? SemanticErrors.InvalidTableFunctionWithNoParams : SemanticErrors.InvalidTableFunction, context, FunctionName);

        // With repeatable parameters there is no maximum (-1) and every argument is mapped;
        // otherwise count stops at the parameter list, e.g. three parameters and five arguments
        // give count 3.
        var max = metadata.HasRepeatableParameters ? -1 : metadata.Parameters.Length;
        AssertArgs(metadata.Parameters.Count(p => !p.Optional), max);
        var count = max < 0 ? ArgCount : Math.Min(ArgCount, max);
        var parameters = Enumerable.Range(0, count).Select(i => GetParameter(metadata, i)).ToArray();

        // Filter arguments are evaluated outside the filter context they make and before the
        // context transition.
        var transition = metadata.Attributes.ContextTransition;
        for (int i = 0; i < count; i++)
        {
            // Row-context parameters are skipped here even when their name starts with Filter;
            // they are left to the second pass. Null entries from GetParameter fail the pattern
            // and are skipped too.
            if (parameters[i] is { RowContext: false } p && GetKind(p) == Kind.Filter)
                VisitFilterArg(i, true, allowNonVisual: Function == DaxFunction.SUMMARIZECOLUMNS);
        }
        // Arguments visited so far, the filter arguments of the first pass, are non-null in Args,
        // and they build the modified filter context.
        var filters = Enumerable.Range(0, count).Where(i => Args[i] is not null).Select(i => Args[i]).ToList();
        // The pushes happen only for functions with context transition, and && keeps the visitor
        // from being called otherwise. They are popped in reverse order after the second pass, the
        // transition receiving the filter context that was pushed.
        var pushedTransition = transition && visitor.PushContextTransition();
        FilterContext? modifiedFilterContext = null;
        var pushedFilterContext = transition && visitor.PushModifiedFilterContext(filters, out modifiedFilterContext);

        // table carries the first iterated or table argument forward through VisitParameter, so a
        // later row-context parameter is visited in that table's row context.
        DaxBaseNode? table = null;
        for (int i = 0; i < count; i++)
        {
            if (Args[i] is null)
                VisitParameter(metadata, parameters[i]!, i, ref table);
        }

        if (pushedFilterContext)
            visitor.PopFilterContext();
        if (pushedTransition)
            visitor.PopContextTransition(modifiedFilterContext);

        // TableOrScalar takes the first argument's result. For rollup functions, whose metadata
        // returns None, the result is a table of their column and name arguments, a name becoming
        // a Boolean column.
        Result = metadata.Returns switch
        {
            ReturnValue.Table or ReturnValue.SingleColumnTable => GetTableResult(parameters),
            ReturnValue.TableOrScalar => count > 0 ? Args[0].Result : DaxResult.UnknownScalar,
            ReturnValue.None when IsRollup(Function) => DaxResult.TableFactory.Columns(Enumerable.Range(0, count).Where(i => GetKind(parameters[i]!) is Kind.Column or Kind.Name)
                .SelectMany(i => Args[i] is ColumnNameNode name ? [new DaxColumn(name, DataType.Boolean)] : Args[i].IsColumn(out var column) ? [column!] : Args[i].Result.Columns)),
            ReturnValue.None => DaxResult.UnknownScalar,
            _ => GetScalarResult(metadata, count, transition)
        };
        // The result is marked only under a filter rule, so the same call used elsewhere keeps a
        // plain table result.
        if (this.IsFilterRemovalFunction() && EvaluationRule.IsFilterRule())
            Result.FilterType = ResultFilterType.FilterRemoval;
        // CONVERT's type comes from its data-type keyword, replacing what the metadata gave; a
        // keyword not in the map gives Unknown.
        if (Function == DaxFunction.CONVERT && count > 1 && Args[1] is KeywordNode dataType)
            Result = DaxResult.ScalarFactory.FromType(dataType.GetCorrespondingDataType());
        if (Function == DaxFunction.DETAILROWS && count > 0)
        {
            // DETAILROWS needs a resolved measure reference; its result is whatever the visitor
            // returns for that measure's detail rows.
            if (Args[0] is MeasureRefNode { Measure: { } measure })
                Result = visitor.RequestDetailRows(measure);
            else
                visitor.SemanticError(SemanticErrors.NotRefMeasureArg, CstArgs[0], FunctionName, metadata.Parameters[0].Name);
        }
        // NAMEOF accepts only a measure, a qualified column, a table, a calendar or a by-reference
        // UDF parameter.
        if (Function == DaxFunction.NAMEOF && count > 0 && Args[0] is not (MeasureRefNode or ColumnRefNode { IsQualified: true } or TableRefNode or CalendarRefNode or UdfParamPassByRefNode))
            visitor.SemanticError(SemanticErrors.NameOfFullyQualified, CstArgs[0]);

        // The second flag to the table check is false only when the second argument is the literal
        // 0.
        if (Function == DaxFunction.TOPNSKIP && count > 2
            && !TopnskipHelper.ValidTopnskipTableExpression(Args[2], Args[1] is not LiteralNode { Value: "0" }, false, out var message))
            visitor.SemanticError(message, CstArgs[2]);
    }

    /// <summary>
    /// The first matching case decides how one unvisited argument is visited: NAMEOF's first
    /// argument, iterators, GROUPBY expressions, row-context parameters, listed keywords, names,
    /// dates, columns, tables, a keyword in a value position and finally a plain value. Each branch
    /// pops its rule before validating, so the rule does not carry into the next argument.
    /// </summary>
    private void VisitParameter(FunctionMetadata metadata, ParameterMetadata parameter, int i, ref DaxBaseNode? table)
    {
        var kind = GetKind(parameter);
        if (Function == DaxFunction.NAMEOF && i == 0)
        {
            Visitor.PushRule(EvaluationRuleType.NameOf);
            VisitArg(i);
            Visitor.PopRule();
        }
        else if (parameter.Iterator && kind == Kind.Column)
        {
            // FIRSTNONBLANK and LASTNONBLANK iterate the values of a column or a one-column table.
            Visitor.PushRule(EvaluationRuleType.Aggregate);
            table = VisitArg(i);
            Visitor.PopRule();
            // A bare column becomes a one-column table result, so the row arguments after it can
            // iterate it.
            if (table.IsColumn(out var column))
                table.Result = DaxResult.TableFactory.Column(column);
            else
                ValidateArg(i, ArgType.ColumnRefOrTableExpr);
        }
        else if (parameter.Iterator)
        {
            // The iterated table is kept in table for the row-context parameters that follow.
            table = VisitIteratorArg(i, true);
        }
        else if (Function == DaxFunction.GROUPBY && i > 1 && IsNameArg(i - 1))
        {
            // GROUPBY's expressions aggregate over CURRENTGROUP().
            Visitor.PushAggOverCurrentGroup(Args[0].Result);
            var node = VisitArg(i);
            Visitor.PopRule();
            // Each GROUPBY expression must be an aggregation whose first argument is
            // CURRENTGROUP(); anything else is reported on that argument.
            if (!(node is FunctionNode aggregation && aggregation.IsValidGroupByAggregationFunction() && aggregation.ArgCount > 0 && aggregation.Args[0].IsFunction(DaxFunction.CURRENTGROUP)))
                Visitor.SemanticError(SemanticErrors.GroupByNotAggregation, CstArgs[i]);
        }
        else if (parameter.RowContext)
        {
            // Without an iterated table the row is that of an enclosing function.
            if (table is null)
                Visitor.PushRule(EvaluationRuleType.Expression, true);
            else
                Visitor.PushRowContext(table.Result, table);
            // The pop has to match the push chosen above: PopRule after PushRule, PopRowContext
            // after PushRowContext.
            VisitArg(i, parameter.Optional);
            if (table is null)
                Visitor.PopRule();
            else
                Visitor.PopRowContext();
        }
        else if (KeywordArgs.TryGetValue((Function, i), out var argType))
        {
            VisitKeywordArg(i, parameter.Optional);
            // Positions listed in KeywordArgs are checked against their keyword type, e.g.
            // DATEADD's third argument, index 2, against DateInterval.
            ValidateArg(i, argType);
        }
        else if (kind == Kind.Name)
        {
            Visitor.PushRule(EvaluationRuleType.ColumnName);
            VisitArg(i);
            Visitor.PopRule();
            // Anything other than a ColumnNameNode is reported with a 1-based argument position.
            if (Args[i] is not ColumnNameNode)
                Visitor.SemanticError(SemanticErrors.ExpectedColumnName, CstArgs[i], FunctionName, i + 1);
        }
        else if (kind == Kind.Dates)
        {
            // Dates are a column, a one-column table or a predicate on a column, as in a filter.
            VisitFilterArgInternal(i, calendarRefs: Visitor.Settings.AllowCalendarRefs ? CalendarRef.Allowed : CalendarRef.NotAllowed);
            ValidateArg(i, ArgType.DatesOrCalendarRef);
        }
        else if (kind is Kind.Column or Kind.TableOrColumn)
        {
            // Columns passed as such need no row context; group-by columns come from the table,
            // also inside a rollup.
            var grouping = Function is DaxFunction.SUMMARIZE or DaxFunction.GROUPBY ? Args[0].Result
                : Function == DaxFunction.ADDMISSINGITEMS ? table?.Result : IsRollup(Function) ? Visitor.CurrentRule.GroupingTable : null;
            // A grouping rule that allows unqualified related column references is pushed when a
            // grouping table was found; otherwise RELATED gets its own rule and other columns the
            // Aggregate rule.
            if (grouping is not null)
                Visitor.PushGroupingRule(grouping, RelatedColumnRefs.AllowUnqualified);
            else
                Visitor.PushRule(Function == DaxFunction.RELATED ? EvaluationRuleType.Related : EvaluationRuleType.Aggregate);
            VisitArg(i, parameter.Optional);
            Visitor.PopRule();
            // A blank argument, and a GroupBy argument that is itself a rollup call, skip the
            // column-reference check.
            if (kind == Kind.Column && !Args[i].IsBlank() && !(parameter.Name.StartsWith("GroupBy") && Args[i] is FunctionNode rollup && IsRollup(rollup.Function)))
                ValidateArg(i, ArgType.ColumnRef);
        }
        else if (kind == Kind.Table)
        {
            var node = VisitArg(i, parameter.Optional);
            // Only the first table parameter becomes the iterated table for later row arguments.
            table ??= node;
            if (!node.IsBlank())
                ValidateArg(i, ArgType.TableExpr);
        }
        else if (CstArgs[i].IsKeyword())
        {
            VisitKeywordArg(i, parameter.Optional);
        }
        else
        {
            VisitArg(i, parameter.Optional);
            // Arguments of scalar-only functions must be scalar; functions that can also return a
            // table leave them unchecked.
            if (metadata.ReturnsScalar() && !metadata.ReturnsTable())
                ValidateArg(i, ArgType.Scalar);
        }
    }

    /// <summary>
    /// The parameter an argument stands for. Past the fixed parameters the repeatable ones are
    /// taken in turn, except where the group holds an optional Name: there a string is a name, the
    /// argument after a name is its expression, and others go by whether they are a column
    /// reference.
    /// </summary>
    private ParameterMetadata? GetParameter(FunctionMetadata metadata, int i)
    {
        var parameters = metadata.Parameters;
        // ADDMISSINGITEMS takes columns up to its table, then group-by columns and filter tables; the
        // subtotal rollups take a column and its name in turn, with filters before and between.
        if (Function == DaxFunction.ADDMISSINGITEMS)
        {
            // table is the index of the first argument that is not a column or measure reference,
            // or ArgCount if there is none. E.g. (Sales[A], Sales[B], T, Sales[C], F): table is 2,
            // so arguments 0 and 1 map to parameter 0, T to 1, Sales[C] to 2 and F to 3.
            var table = Enumerable.Range(0, ArgCount).FirstOrDefault(a => CstArgs[a] is not DaxParser.ColumnOrMeasureRefExprContext, ArgCount);
            return parameters[i < table ? 0 : i == table ? 1 : IsColumnArg(i) ? 2 : 3];
        }
        if (Function is DaxFunction.ROLLUPADDISSUBTOTAL or DaxFunction.ROLLUPISSUBTOTAL)
            return !IsColumnArg(i) && !IsNameArg(i) ? parameters[i == 0 ? 0 : 3] : parameters[Enumerable.Range(0, i).Count(a => IsColumnArg(a) || IsNameArg(a)) % 2 + 1];
        var first = Array.FindIndex(parameters, p => p.Repeatable);
        // A date string last in place of the optional filter is the year end date after it.
        if ((first < 0 || i < first) && i == ArgCount - 1 && i + 1 < parameters.Length && parameters[i].Optional && GetKind(parameters[i]) == Kind.Filter && IsNameArg(i))
            return parameters[i + 1];
        // Without a repeatable group, arguments past the parameter list get null.
        if (first < 0 || i < first)
            return i < parameters.Length ? parameters[i] : null;

        var group = parameters.Skip(first).TakeWhile(p => p.Repeatable).ToArray();
        // Parameters after the group, such as SWITCH's Else, take the last arguments when the
        // groups before them are complete; a column stays in a group of one, as LINEST's.
        var trailing = parameters.Length - first - group.Length;
        // E.g. a fixed Expression, a repeatable Value/Result pair and Else: first 1, group 2,
        // trailing 1. With 6 arguments rest is 4, even, so argument 5 maps to parameters[4 - 1],
        // Else. With 5 arguments rest is 3, so argument 4 stays in the group as Result.
        if (trailing > 0 && i >= ArgCount - trailing && ArgCount - first - trailing is > 0 and var rest && rest % group.Length == 0 && (group.Length > 1 || !IsColumnArg(i)))
            return parameters[parameters.Length - (ArgCount - i)];
        var name = Array.FindIndex(group, p => GetKind(p) == Kind.Name);
        if (name < 0 || !group[name].Optional)
            return group[(i - first) % group.Length];
        if (IsNameArg(i))
            return group[name];
        if (i > first && IsNameArg(i - 1) && name + 1 < group.Length)
            return group[name + 1];
        var column = IsColumnArg(i);
        // A column reference takes the group's first column parameter and anything else its first
        // non-column, non-name one; failing that, the parameter after the name, clamped to the
        // group's end.
        return group.FirstOrDefault(p => GetKind(p) != Kind.Name && (GetKind(p) == Kind.Column) == column) ?? group[Math.Min(name + 1, group.Length - 1)];
    }

    /// <summary>
    /// Only a string literal counts, so an expression that yields a string is not taken as a name.
    /// </summary>
    private bool IsNameArg(int i) => CstArgs[i] is DaxParser.LiteralExprContext { Start.Type: DaxParser.STRING_LITERAL };

    private bool IsColumnArg(int i) => CstArgs[i] is DaxParser.ColumnOrMeasureRefExprContext || CstArgs[i] is DaxParser.FunctionCallExprContext f && IsRollup(f.Start.GetFunction());

    private static bool IsRollup(DaxFunction function) => function is DaxFunction.ROLLUP or DaxFunction.ROLLUPGROUP or DaxFunction.ROLLUPADDISSUBTOTAL or DaxFunction.ROLLUPISSUBTOTAL;

    private static Kind GetKind(ParameterMetadata parameter)
    {
        // The tests run in order on the parameter name: exact Name and Dates first, then a Filter
        // prefix, then Column and Table substrings. A name with Column and a case-sensitive Or is
        // TableOrColumn even without Table, and a name starting with Filter is Filter even if it
        // contains Table.
        var name = parameter.Name ?? string.Empty;
        var column = name.Contains("Column", StringComparison.OrdinalIgnoreCase);
        var table = name.Contains("Table", StringComparison.OrdinalIgnoreCase) || column && name.Contains("Or");
        return name.Equals("Name", StringComparison.OrdinalIgnoreCase) ? Kind.Name
            : name.Equals("Dates", StringComparison.OrdinalIgnoreCase) ? Kind.Dates
            : name.StartsWith("Filter", StringComparison.OrdinalIgnoreCase) ? Kind.Filter
            : column && table ? Kind.TableOrColumn
            : column ? Kind.Column
            : table ? Kind.Table
            : Kind.Value;
    }

    private DaxResult GetScalarResult(FunctionMetadata metadata, int count, bool transition)
    {
        // An aggregator over a column takes its type from the column, warning where the column's
        // type does not suit the function; an Unknown type falls through to the rules below.
        if (DaxMetadata.IsAggregator(Function) && count > 0 && Args[0].IsColumn(out var column))
        {
            if (AggregateNodeHelper.DataTypeWarning(Function, column.DataType))
                Visitor.Warning(Warnings.WrongAggregateInputType, this, FunctionName, column.DataType);
            var dataType = AggregateNodeHelper.ReturnType(Function, column.DataType);
            if (dataType != DataType.Unknown)
                return DaxResult.ScalarFactory.FromType(dataType);
        }

        // IF, SWITCH, COALESCE and IFERROR give the common type of the values they return.
        var values = Enumerable.Range(0, count).Where(i => Function switch
        {
            DaxFunction.IF or DaxFunction.IFEAGER => i > 0,
            DaxFunction.SWITCH => i > 1 && (i % 2 == 0 || i == count - 1),
            _ => Function is DaxFunction.COALESCE or DaxFunction.IFERROR
        }).Where(i => !Args[i].IsBlank() && !Args[i].IsFunction(DaxFunction.BLANK)).Select(i => Args[i].Result.DataType).ToList();
        // An Automatic type among the values leaves the common type undecided, so such calls fall
        // through. E.g. SWITCH(x, 1, "a", 2, "b", "c"): count 6 keeps indexes 2, 4 and 5, whose
        // types are decayed together.
        if (values.Count > 0 && !values.Contains(DataType.Automatic))
            return DaxResult.ScalarFactory.FromType(values.Aggregate(BinaryNodeHelper.DecayDataTypes));

        // CALCULATE gives what its expression gives, as MAXX or FIRSTNONBLANKVALUE after the table
        // they iterate, and RELATED or LOOKUPVALUE their column's type.
        var expression = metadata.Parameters.FirstOrDefault()?.Iterator == true ? 1 : 0;
        // expression is 1 when the first parameter iterates, so the expression comes after the
        // table. Its argument's type is used for context-transition functions and for AnyScalar
        // functions that iterate or take a column reference first; otherwise the metadata's return
        // value sets the type.
        return count > expression && (transition || metadata.Returns == ReturnValue.AnyScalar && (expression > 0 || Args[0].IsColumnRef()))
            ? DaxResult.ScalarFactory.FromType(Args[expression].Result.DataType)
            : DaxResult.ScalarFactory.FromType(metadata.Returns.DataTypeFromReturnValue());
    }

    /// <summary>
    /// The columns of the table arguments, or of the column arguments where the function groups
    /// by them, followed by the columns added by name and expression pairs.
    /// </summary>
    private DaxResult GetTableResult(ParameterMetadata?[] parameters)
    {
        if (Function == DaxFunction.CURRENTGROUP)
        {
            var rule = Visitor.EffectiveGroupByExpressionRule;
            // Without an enclosing GROUPBY expression rule, CURRENTGROUP is reported and gives an
            // unknown table.
            if (rule is null)
                Visitor.SemanticError(SemanticErrors.CurrentGroupUsage, Context);
            return rule is null ? DaxResult.UnknownTable : DaxResult.TableFactory.Table(rule.GroupingTable);
        }

        if (Function is DaxFunction.CALENDAR or DaxFunction.CALENDARAUTO)
            return DaxResult.TableFactory.Column(new DaxColumn("Date", DataType.DateTime));
        if (Function == DaxFunction.GENERATESERIES && parameters.Length > 1)
            return DaxResult.TableFactory.Column(new DaxColumn("Value", Args.Take(parameters.Length).Select(a => a.Result.DataType).Aggregate(BinaryNodeHelper.DecayDataTypes)));

        // For grouping functions a table argument adds no columns of its own; only column
        // arguments and added names build the result.
        var grouping = Function is DaxFunction.SELECTCOLUMNS or DaxFunction.SUMMARIZE or DaxFunction.SUMMARIZECOLUMNS or DaxFunction.GROUPBY or DaxFunction.TREATAS;
        // Set functions take their columns from the first table only; later tables are skipped.
        var setFunction = Function is DaxFunction.UNION or DaxFunction.INTERSECT or DaxFunction.EXCEPT;
        var tables = new List<DaxResult>();
        var columns = new List<DaxColumn>();
        var added = new List<DaxColumn>();
        for (int i = 0; i < parameters.Length; i++)
        {
            if (parameters[i] is not { } parameter || Args[i] is null)
                continue;
            var kind = GetKind(parameter);
            if (kind == Kind.Name)
            {
                if (Args[i] is not ColumnNameNode name)
                    continue;
                // A name needs a parameter after it for its expression. A name already present
                // among the added, column or table columns, compared case-insensitively, is
                // reported and not added.
                if (i + 1 >= parameters.Length)
                    Visitor.SemanticError(SemanticErrors.ColumnMustHaveExpression, CstArgs[i], name.ColumnName, FunctionName);
                else if (added.Concat(columns).Concat(tables.SelectMany(t => t.Columns)).Any(c => c.Name.EqualsI(name.ColumnName)))
                    Visitor.SemanticError(SemanticErrors.ColumnAlreadyExists, CstArgs[i], FunctionName, name.ColumnName);
                else
                    added.Add(new DaxColumn(name, Args[i + 1]));
            }
            else if ((kind is Kind.Column or Kind.TableOrColumn or Kind.Dates || Function == DaxFunction.SELECTCOLUMNS && i > 0 && !IsNameArg(i - 1)) && Args[i].IsColumn(out var column))
                columns.Add(column);
            else if (kind == Kind.Column && Args[i] is FunctionNode rollup && IsRollup(rollup.Function))
                columns.AddRange(rollup.Result.Columns);
            else if (!grouping && Args[i].Result.IsTable && kind != Kind.Filter && !(setFunction && tables.Count > 0))
                tables.Add(Args[i].Result);
        }

        // With nothing collected, grouping functions give an empty table and others an unknown
        // one.
        if (tables.Count == 0 && columns.Count == 0 && added.Count == 0)
            return grouping ? DaxResult.TableFactory.Empty() : DaxResult.UnknownTable;
        // A natural join keeps its join columns once.
        var all = tables.SelectMany(t => t.Columns).Concat(columns);
        if (Function is DaxFunction.NATURALINNERJOIN or DaxFunction.NATURALLEFTOUTERJOIN)
            all = all.DistinctBy(c => c.Name, StringComparer.OrdinalIgnoreCase);
        // A single table is copied whole; otherwise the result is built from the collected
        // columns. Added columns come last, e.g. one table and one name-expression pair give that
        // table's columns followed by the named column.
        var result = tables.Count == 1 ? DaxResult.TableFactory.Table(tables[0]) : DaxResult.TableFactory.Columns(all);
        result.Columns.AddRange(added);
        return result;
    }
}
