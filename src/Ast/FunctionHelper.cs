/*
 * Holds the extension helpers the DAX semantic analyzer uses to classify function nodes and to
 * check each visited argument against the kind of argument a function expects. ValidateArgType is
 * the central method. It strips the modifier flags from the expected ArgType, branches on the base
 * kind, and returns a SemanticErrors message, or null when the argument passes. Calendar checks go
 * to ValidateCalendarRefArg and ValidateCalendarIntervalArg, which ask CalendarHelper for
 * compatibility. Keyword arguments are checked by comparing lexer token types against static
 * integer tables. The column-reference helpers resolve a bare name through the node's visitor to a
 * pass-by-reference UDF parameter, and AssertArgs reports the first missing argument of a parsed
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
    internal static class FunctionHelper
    {
        /// <summary>
        /// Iterator aggregations accepted as group-by aggregations. Membership is tested only
        /// through IsValidGroupByAggregationFunction, so adding a function here is enough to accept
        /// it.
        /// </summary>
        public static readonly HashSet<DaxFunction> ValidGroupByAggregationFunctions = new HashSet<DaxFunction>()
        {
            DaxFunction.AVERAGEX,
            DaxFunction.COUNTAX,
            DaxFunction.COUNTX,
            DaxFunction.GEOMEANX,
            DaxFunction.MAXX,
            DaxFunction.MEDIANX,
            DaxFunction.MINX,
            DaxFunction.PERCENTILEXEXC,
            DaxFunction.PERCENTILEXINC,
            DaxFunction.PRODUCTX,
            DaxFunction.RANKX,
            DaxFunction.SUMX,
            DaxFunction.STDEVXP,
            DaxFunction.STDEVXS,
            DaxFunction.VARXP,
            DaxFunction.VARXS,
            DaxFunction.CONCATENATEX,
        };

        /// <summary>
        /// Functions rejected in a scalar predicate, looked up by IsInvalidScalarPredicateFunction.
        /// MIN and MAX are listed, but that method exempts their two-argument form before
        /// consulting this set.
        /// </summary>
        public static readonly HashSet<DaxFunction> InvalidScalarPredicateFunctions = new HashSet<DaxFunction>()
        {
            DaxFunction.CALCULATE,
            DaxFunction.ADDCOLUMNS,
            DaxFunction.SELECTCOLUMNS,
            DaxFunction.TOPN,
            DaxFunction.TOPNSKIP,
            DaxFunction.SAMPLE,
            DaxFunction.ALWAYSAPPLY,
            DaxFunction.CONTAINS,
            DaxFunction.FILTER,
            DaxFunction.SELECTEDVALUE,
            DaxFunction.LOOKUPVALUE,
            DaxFunction.ISEMPTY,
            DaxFunction.AVERAGE,
            DaxFunction.AVERAGEA,
            DaxFunction.AVERAGEX,
            DaxFunction.COUNT,
            DaxFunction.COUNTA,
            DaxFunction.COUNTAX,
            DaxFunction.COUNTBLANK,
            DaxFunction.COUNTX,
            DaxFunction.GEOMEAN,
            DaxFunction.GEOMEANX,
            DaxFunction.MAX,
            DaxFunction.MAXA,
            DaxFunction.MAXX,
            DaxFunction.MEDIAN,
            DaxFunction.MEDIANX,
            DaxFunction.MIN,
            DaxFunction.MINA,
            DaxFunction.MINX,
            DaxFunction.PERCENTILEEXC,
            DaxFunction.PERCENTILEINC,
            DaxFunction.PERCENTILEXEXC,
            DaxFunction.PERCENTILEXINC,
            DaxFunction.PRODUCT,
            DaxFunction.PRODUCTX,
            DaxFunction.RANKX,
            DaxFunction.SAMPLE,
            DaxFunction.SUM,
            DaxFunction.SUMX,
            DaxFunction.STDEVP,
            DaxFunction.STDEVS,
            DaxFunction.STDEVXP,
            DaxFunction.STDEVXS,
            DaxFunction.VARP,
            DaxFunction.VARS,
            DaxFunction.VARXP,
            DaxFunction.VARXS,
            DaxFunction.CONCATENATEX,

            DaxFunction.CLOSINGBALANCEMONTH,
            DaxFunction.CLOSINGBALANCEQUARTER,
            DaxFunction.CLOSINGBALANCEYEAR,
            DaxFunction.CLOSINGBALANCEWEEK,
            DaxFunction.DATEADD,
            DaxFunction.DATESBETWEEN,
            DaxFunction.DATESINPERIOD,
            DaxFunction.DATESMTD,
            DaxFunction.DATESQTD,
            DaxFunction.DATESYTD,
            DaxFunction.DATESWTD,
            DaxFunction.ENDOFMONTH,
            DaxFunction.ENDOFQUARTER,
            DaxFunction.ENDOFYEAR,
            DaxFunction.ENDOFWEEK,
            DaxFunction.FIRSTDATE,
            DaxFunction.FIRSTNONBLANK,
            DaxFunction.FIRSTNONBLANKVALUE,
            DaxFunction.LASTDATE,
            DaxFunction.LASTNONBLANK,
            DaxFunction.LASTNONBLANKVALUE,
            DaxFunction.NEXTDAY,
            DaxFunction.NEXTMONTH,
            DaxFunction.NEXTQUARTER,
            DaxFunction.NEXTYEAR,
            DaxFunction.NEXTWEEK,
            DaxFunction.OPENINGBALANCEMONTH,
            DaxFunction.OPENINGBALANCEQUARTER,
            DaxFunction.OPENINGBALANCEYEAR,
            DaxFunction.OPENINGBALANCEWEEK,
            DaxFunction.PARALLELPERIOD,
            DaxFunction.PREVIOUSDAY,
            DaxFunction.PREVIOUSMONTH,
            DaxFunction.PREVIOUSQUARTER,
            DaxFunction.PREVIOUSYEAR,
            DaxFunction.PREVIOUSWEEK,
            DaxFunction.SAMEPERIODLASTYEAR,
            DaxFunction.STARTOFMONTH,
            DaxFunction.STARTOFQUARTER,
            DaxFunction.STARTOFYEAR,
            DaxFunction.STARTOFWEEK,
            DaxFunction.TOTALMTD,
            DaxFunction.TOTALQTD,
            DaxFunction.TOTALYTD,
            DaxFunction.TOTALWTD,
        };

        /// <summary>
        /// Token types accepted for a DateInterval keyword when calendar refs are disabled. Only
        /// Contains is used on these arrays, so their order has no effect.
        /// </summary>
        private static int[] DateIntervals = new int[] { 33, 34, 35, 36 };

        /// <summary>
        /// DateIntervals plus token type 37. It is used for both DateInterval and
        /// ParallelPeriodInterval when Settings.AllowCalendarRefs is on.
        /// </summary>
        private static int[] DateIntervalsWithWeek = new int[] { 33, 37, 34, 35, 36 };

        /// <summary>
        /// Token types accepted for an ArgType.TimeInterval keyword argument.
        /// </summary>
        private static int[] TimeIntervals = new int[] { 30, 31, 32, 33, 37, 34, 35, 36 };

        /// <summary>
        /// Parallel-period intervals when calendar refs are disabled: DateIntervals without 33.
        /// </summary>
        private static int[] ParallelPeriodIntervals = new int[] { 34, 35, 36 };

        private static int[] ParallelPeriodIntervalsWithWeek = new int[] { 37, 34, 35, 36 };

        /// <summary>
        /// Token types a KeywordNode must carry to pass the ArgType.DataType check.
        /// </summary>
        private static int[] DataTypes = new int[] { 44, 45, 46, 47, 43, 48, 78, 50, 81, 79 };

        /// <summary>
        /// Token types passed to IsKeywordOrBlank for ArgType.NameOfComponent.
        /// </summary>
        private static int[] NameOfComponents = new int[] { 9, 8, 7, 88, 89, 90, 91 };

        /// <summary>
        /// Token types passed to IsKeywordOrBlank for ArgType.NameOfEscaped.
        /// </summary>
        private static int[] NameOfEscapedKeywords = new int[] { 92, 93, 94 };

        /// <summary>
        /// Works on the raw parse-tree argument, not the visited node, so argIndex must be a valid
        /// index into CstArgs. Token type 124 at the argument's end decides immediately. Otherwise
        /// the argument counts only if it names a qualifying by-ref UDF parameter that is itself
        /// bound to a reference expression.
        /// </summary>
        internal static bool IsColumnRefArg(this FunctionNode node, int argIndex)
        {
            var arg = node.CstArgs[argIndex];
            // Stop is used when set, otherwise Start, so an argument with no Stop token is judged
            // by its first token.
            if ((arg.Stop ?? arg.Start).Type == 124)
            {
                return true;
            }
            // Falls back to parameter resolution. Null here means the argument is not a bare name
            // bound to an AnyRef or Scalar by-ref parameter.
            var param = GetColumnRefParam(node, argIndex);
            // The parameter's bound expression must be a column/measure reference or a
            // table/variable reference context. A by-ref parameter bound to any other expression,
            // such as a function call, yields false.
            return param != null &&
                param is UdfParamVariable varParam &&
                varParam.CstExpression != null &&
                (varParam.CstExpression is DaxParser.ColumnOrMeasureRefExprContext ||
                    varParam.CstExpression is DaxParser.TableOrVariableRefExprContext);

        }

        /// <summary>
        /// Weaker than IsColumnRefArg. It is true for any qualifying by-ref parameter, whatever
        /// expression it is bound to, and it ignores token type 124.
        /// </summary>
        internal static bool IsColumnRefParamArg(this FunctionNode node, int argIndex)
        {
            return GetColumnRefParam(node, argIndex) != null;
        }

        /// <summary>
        /// Only an argument parsed as TableOrVariableRefExprContext is looked up, by its full text,
        /// through the visitor's FindVariable. The result must be a UdfParamAbstract passed by
        /// reference whose ParamSpec type is AnyRef or Scalar. Every other case returns null.
        /// </summary>
        private static UdfParamAbstract GetColumnRefParam(this FunctionNode node, int argIndex)
        {
            UdfParamAbstract param = null;

            if (node.CstArgs[argIndex] is DaxParser.TableOrVariableRefExprContext exprContext)
            {

                param = node.Visitor.FindVariable(exprContext.GetText()) as UdfParamAbstract;

                if (param != null &&
                    param.PassByRef &&
                    param.ParamSpec != null &&
                    (param.ParamSpec.Type == ParamType.AnyRef || param.ParamSpec.Type == ParamType.Scalar))
                {
                    return param;
                }
            }

            return null;
        }

        /// <summary>
        /// True for exactly the six filter-removal functions below. Every other function, including
        /// CALCULATE modifiers not listed, returns false.
        /// </summary>
        public static bool IsFilterRemovalFunction(this IFunctionNode node)
        {
            switch (node.Function)
            {
                case DaxFunction.ALL:
                case DaxFunction.ALLCROSSFILTERED:
                case DaxFunction.ALLEXCEPT:
                case DaxFunction.ALLNOBLANKROW:
                case DaxFunction.ALLSELECTED:
                case DaxFunction.REMOVEFILTERS:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// For example, MAX(a, b) with ArgCount 2 returns false, while MAX(t[c]) with ArgCount 1
        /// falls through to the set lookup and returns true.
        /// </summary>
        public static bool IsInvalidScalarPredicateFunction(this IInternalFunctionNode node)
        {
            if ((node.Function == DaxFunction.MIN || node.Function == DaxFunction.MAX) && node.ArgCount == 2)
            {
                // When MIN or MAX are invoked with two arguments, they are used as scalar functions
                return false;
            }

            return InvalidScalarPredicateFunctions.Contains(node.Function);
        }

        public static bool IsValidGroupByAggregationFunction(this IFunctionNode node)
        {
            return ValidGroupByAggregationFunctions.Contains(node.Function);
        }

        /// <summary>
        /// Returns null when CalendarHelper accepts the interval token for this calendar. Otherwise
        /// it formats an error with the token's display name from the lexer vocabulary, the
        /// calendar name, the function name and the supported intervals reported by CalendarHelper.
        /// </summary>
        private static string ValidateCalendarIntervalArg(FunctionNode function, CalendarRefNode calendar, int intervalType)
        {
            if (!CalendarHelper.IsCalendarIntervalCompatible(calendar.Calendar, intervalType, out var supportedIntervals))
            {
                return string.Format(
                    SemanticErrors.CalendarRefIncompatibleWithInterval,
                    DaxLexer.DefaultVocabulary.GetDisplayName(intervalType),
                    calendar.CalendarName,
                    function.FunctionName,
                    supportedIntervals);
            }
            return null;
        }

        /// <summary>
        /// A calendar reference whose Calendar is null produces no error here; only a resolved
        /// calendar is checked against the calling function.
        /// </summary>
        private static string ValidateCalendarRefArg(FunctionNode caller, CalendarRefNode node)
        {
            if (node.Calendar == null)
            {
                return null;
            }

            if (!CalendarHelper.IsCalendarFunctionCompatible(node.Calendar, caller.Function, out var supportedIntervals))
            {
                return string.Format(
                    SemanticErrors.CalendarRefIncompatibleWithFunc,
                    node.CalendarName,
                    caller.Function,
                    supportedIntervals);
            }

            return null;
        }

        /// <summary>
        /// Called per argument with the node produced by visiting it. It returns the first failing
        /// message for the expected kind, or null. Several kinds read visitor.CurrentNode as the
        /// enclosing function call and inspect its first argument, so that node must be current
        /// when this runs.
        /// </summary>
        public static string ValidateArgType(this DaxVisitor visitor, DaxBaseNode visitedArg, ArgType expectedArgType)
        {
            // A by-ref UDF parameter passes every check unless the expected type carries the
            // ContainsKeyword flag. In that case it still goes through the keyword checks below.
            if (visitedArg is UdfParamPassByRefNode && (expectedArgType & ArgType.ContainsKeyword) == 0)
            {
                return null;
            }

            // Masks off the Modifier flags so the base kind matches a case. Any other
            // combined flags fall through to default and throw.
            switch (expectedArgType & ~ArgType.Modifier)
            {
                case ArgType.ColumnRef:
                    if (!UdfTypeHelper.IsColumnRef(visitedArg))
                    {
                        return SemanticErrors.NotColumnRefArg;
                    }

                    break;

                // A calendar reference is checked for compatibility with the enclosing call
                // instead of being accepted as is. The non-calendar error mentions calendars only
                // when AllowCalendarRefs is on, so users never see a calendar hint they cannot
                // use.
                case ArgType.ColumnOrCalendarRef:
                    if (visitedArg is CalendarRefNode calendarRef1)
                    {
                        return ValidateCalendarRefArg(visitor.CurrentNode as FunctionNode, calendarRef1);
                    }
                    else if (!UdfTypeHelper.IsColumnRef(visitedArg))
                    {
                        return visitor.Settings.AllowCalendarRefs ? SemanticErrors.NotColumnOrCalendarRefArg : SemanticErrors.NotColumnRefArg;
                    }

                    break;

                case ArgType.TableRef:
                    if (!UdfTypeHelper.IsTableRef(visitedArg))
                    {
                        return SemanticErrors.NotTableRefArg1;
                    }

                    break;

                case ArgType.ColumnOrTableRef:
                    if (!UdfTypeHelper.IsColumnRef(visitedArg) && !UdfTypeHelper.IsTableRef(visitedArg))
                    {
                        return SemanticErrors.NotColumnOrTableRefArg;
                    }

                    break;

                // A column reference passes, and so does any argument whose result is a table,
                // whether it is a reference or a computed expression.
                case ArgType.ColumnRefOrTableExpr:
                    if (!UdfTypeHelper.IsColumnRef(visitedArg) && !visitedArg.Result.IsTable)
                    {
                        return SemanticErrors.NotColumnRefOrTableExprArg;
                    }

                    break;

                // Only results for which IsMultiColumn is true are rejected; anything else,
                // including a single-column result, is accepted as scalar.
                case ArgType.Scalar:
                    if (visitedArg.IsMultiColumn())
                    {
                        return SemanticErrors.ExpectedScalarArg;
                    }

                    break;

                // The inverse check: only a result reported as scalar is rejected.
                case ArgType.TableExpr:
                    if (visitedArg.IsScalar())
                    {
                        return SemanticErrors.MissingTableExprArg;
                    }

                    break;

                // Anything other than a CalendarRefNode fails, even when calendar refs are
                // disabled.
                case ArgType.CalendarRef:
                    if (visitedArg is CalendarRefNode calendarRef2)
                    {
                        return ValidateCalendarRefArg(visitor.CurrentNode as FunctionNode, calendarRef2);
                    }
                    else
                    {
                        return SemanticErrors.MissingCalendarRefArg;
                    }

                // The result must have exactly one non-extension DateTime column. For example, a
                // two-column table fails on Count before its types are looked at.
                case ArgType.DateFilter:
                    var columns2 = visitedArg.Result.Columns;
                    if (columns2.Count != 1 ||
                        columns2[0].IsExtensionColumn ||
                        columns2[0].DataType != DataType.DateTime)
                    {
                        return SemanticErrors.NotOneColumnDateExpression;
                    }

                    break;

                // A calendar reference goes to the calendar check. Any other argument must meet
                // the same one-column DateTime rule as DateFilter, and the error text depends on
                // AllowCalendarRefs.
                case ArgType.DatesOrCalendarRef:
                    if (visitedArg is CalendarRefNode calendarRef3)
                    {
                        return ValidateCalendarRefArg(visitor.CurrentNode as FunctionNode, calendarRef3);
                    }
                    else
                    {
                        var columns3 = visitedArg.Result.Columns;
                        if (columns3.Count != 1 ||
                            columns3[0].IsExtensionColumn ||
                            columns3[0].DataType != DataType.DateTime)
                        {
                            return visitor.Settings.AllowCalendarRefs ? SemanticErrors.NotOneColumnDateOrCalendar : SemanticErrors.NotOneColumnDateExpression;
                        }
                    }

                    break;

                // These checks run only when the current node is a function call with at least one
                // argument. Its first argument must then be a calendar reference before the
                // keyword or blank value is checked; with no such call the argument passes.
                case ArgType.DateExtension:
                case ArgType.DateTruncation:
                    if (visitor.CurrentNode is FunctionNode function &&
                        function.ArgCount > 0)
                    {
                        if (!UdfTypeHelper.IsCalendarRef(function.Args[0]))
                        {
                            return SemanticErrors.CalendarRefRequiredForParam;
                        }

                        if (expectedArgType == ArgType.DateExtension)
                        {
                            if (!visitedArg.IsKeywordOrBlank(new int[] { 84, 85, 86 }))
                            {
                                return SemanticErrors.NotDateExtensionArg;
                            }
                        }
                        else if (!visitedArg.IsKeywordOrBlank(new int[] { 87, 29 }))
                        {
                            return SemanticErrors.NotDateTruncationArg;
                        }
                    }

                    break;

                // Unlike the checks above, the enclosing call is taken from visitedArg.Parent. The
                // interval is checked against the calendar only when that call's first argument is
                // a CalendarRefNode; otherwise a listed keyword is enough.
                case ArgType.DateInterval:
                    if (visitor.Settings.AllowCalendarRefs)
                    {
                        if (!(visitedArg is KeywordNode dateIntervalWithWeek) ||
                            !DateIntervalsWithWeek.Contains(dateIntervalWithWeek.TokenType))
                        {
                            return SemanticErrors.NotDateIntervalArgWithWeek;
                        }

                        if (visitedArg.Parent is FunctionNode dateIntervalWithWeekFunction)
                        {
                            if (dateIntervalWithWeekFunction.ArgCount > 0 &&
                                dateIntervalWithWeekFunction.Args[0] is CalendarRefNode interval)
                            {
                                return ValidateCalendarIntervalArg(dateIntervalWithWeekFunction, interval, dateIntervalWithWeek.TokenType);
                            }
                        }
                    }
                    else
                    {
                        if (!(visitedArg is KeywordNode dateInterval) ||
                            !DateIntervals.Contains(dateInterval.TokenType))
                        {
                            return SemanticErrors.NotDateIntervalArg;
                        }
                    }

                    break;

                // The argument must be a KeywordNode whose token type is in TimeIntervals; a
                // variable or literal holding the same value fails.
                case ArgType.TimeInterval:
                    if (!(visitedArg is KeywordNode timeInterval) ||
                        !TimeIntervals.Contains(timeInterval.TokenType))
                    {
                        return SemanticErrors.NotTimeIntervalArg;
                    }

                    break;

                // Only a KeywordNode with a token type from DataTypes passes.
                case ArgType.DataType:
                    if (!(visitedArg is KeywordNode dataType) ||
                        !DataTypes.Contains(dataType.TokenType))
                    {
                        return SemanticErrors.NotDataTypeArg;
                    }

                    break;

                // IsKeywordOrBlank also lets a blank argument through, so an omitted component is
                // not an error.
                case ArgType.NameOfComponent:
                    if (!visitedArg.IsKeywordOrBlank(NameOfComponents))
                    {
                        return SemanticErrors.NameOfInvalidComponent;
                    }

                    break;

                case ArgType.NameOfEscaped:
                    if (!visitedArg.IsKeywordOrBlank(NameOfEscapedKeywords))
                    {
                        return SemanticErrors.NameOfInvalidEscaped;
                    }

                    break;

                // Accepted tokens come from KeywordNode.TextSearchMatchModeKeywords, not from a
                // table in this class.
                case ArgType.TextSearchMatchMode:
                    if (!visitedArg.IsKeywordOrBlank(KeywordNode.TextSearchMatchModeKeywords))
                    {
                        return SemanticErrors.TextSearchInvalidMatchMode;
                    }

                    break;

                // Mirrors DateInterval: with calendar refs it uses DateIntervalsWithWeek and then
                // checks the interval against a calendar passed as the parent call's first
                // argument. Without them it uses the narrower ParallelPeriodIntervals.
                case ArgType.ParallelPeriodInterval:
                    if (visitor.Settings.AllowCalendarRefs)
                    {
                        if (!(visitedArg is KeywordNode interval) ||
                            !DateIntervalsWithWeek.Contains(interval.TokenType))
                        {
                            return SemanticErrors.NotParallelPeriodIntervalArgWithWeek;
                        }

                        if (visitedArg.Parent is FunctionNode parallelPeriodIntervalWithWeekFunction)
                        {
                            if (parallelPeriodIntervalWithWeekFunction.ArgCount > 0 &&
                                parallelPeriodIntervalWithWeekFunction.Args[0] is CalendarRefNode calendar)
                            {
                                return ValidateCalendarIntervalArg(parallelPeriodIntervalWithWeekFunction, calendar, interval.TokenType);
                            }
                        }
                    }
                    else
                    {
                        if (!(visitedArg is KeywordNode parallelPeriodInterval) ||
                            !ParallelPeriodIntervals.Contains(parallelPeriodInterval.TokenType))
                        {
                            return SemanticErrors.NotParallelPeriodIntervalArg;
                        }
                    }

                    break;

                // Constancy follows IsConstant, so a signed literal or a variable bound to one
                // also passes.
                case ArgType.Constant:
                    if (!visitedArg.IsConstant())
                    {
                        return SemanticErrors.NotConstant;
                    }

                    break;

                // Three forms pass: a keyword with token type 50 or 44, a variable reference whose
                // parse context starts with one of those tokens, or a literal whose text is
                // exactly "0" or "1". For example, the literal 1.0 fails because its text does not
                // match.
                case ArgType.PathItemType:
                    if ((!(visitedArg is KeywordNode pathItemArg) ||
                        (pathItemArg.TokenType != 50 && pathItemArg.TokenType != 44)) &&
                        !(visitedArg is VariableRefNode pathItemVarArg &&
                            (pathItemVarArg.Context.Start.Type == 50 || pathItemVarArg.Context.Start.Type == 44)) &&
                        !(visitedArg is LiteralNode pathItemLiteralArg &&
                            (pathItemLiteralArg.Value == "0" || pathItemLiteralArg.Value == "1")))
                    {
                        return SemanticErrors.NotPathItemTypeArg;
                    }

                    break;

                // Filter arguments are accepted with no check.
                case ArgType.Filter:
                    break;

                // Only a literal with token type 56 or 57 passes, so an expression that evaluates
                // to a logical value is rejected.
                case ArgType.Logical:
                    if (!(visitedArg is LiteralNode logical2) ||
                        logical2.TokenType != 56 && logical2.TokenType != 57)
                    {
                        return SemanticErrors.NotLogical;
                    }

                    break;

                // Unlike DateFilter, the result must be a table, and extension columns are not
                // excluded.
                case ArgType.SingleColumnDates:
                    if (!visitedArg.Result.IsTable ||
                        visitedArg.Result.Columns.Count != 1 ||
                        visitedArg.Result.Columns[0].DataType != DataType.DateTime)
                    {
                        return SemanticErrors.ExpectedOneColumnDateTable;
                    }
                    
                    break;

                // With a calendar reference first, only keyword token type 85 or 86 passes.
                // Without one the parameter itself is an error, and without an enclosing call
                // nothing is checked.
                case ArgType.EndBehavior:
                    if (visitor.CurrentNode is FunctionNode endBehaviorFunction &&
                        endBehaviorFunction.ArgCount > 0)
                    {
                        if (UdfTypeHelper.IsCalendarRef(endBehaviorFunction.Args[0]))
                        {
                            if (!(visitedArg is KeywordNode endBehavior) ||
                                (endBehavior.TokenType != 85 && endBehavior.TokenType != 86))
                            {
                                return SemanticErrors.NotEndBehaviorArg;
                            }
                        }
                        else
                        {
                            return SemanticErrors.CalendarRefRequiredForParam;
                        }
                    }
                    break;

                // Any base kind without a case, including a combination of several kind flags,
                // throws instead of passing.
                default:
                    throw new NotSupportedException();
            }

            return null;
        }

        /// <summary>
        /// Recursive. For example, -(+5) is a minus UnaryNode over a plus UnaryNode over a literal,
        /// so it returns true. A unary operator other than plus or minus falls through to the final
        /// check and returns false. A variable reference is followed to its bound expression, so
        /// chains of variables resolve down to the first non-variable expression.
        /// </summary>
        public static bool IsConstant(this DaxBaseNode node)
        {
            if (node is LiteralNode)
            {
                return true;
            }

            if (node is UnaryNode unaryNode)
            {
                switch (unaryNode.Operator)
                {
                    case UnaryOperator.Plus:
                    case UnaryOperator.Minus:
                        return IsConstant(unaryNode.Operand);
                }
            }

            return node is VariableRefNode variableRefNode &&
                    variableRefNode.Variable != null &&
                    IsConstant(variableRefNode.Variable.Expression);
        }

        /// <summary>
        /// Scans the parsed argument contexts in order and reports only the first null, as
        /// TooFewArgs with a 1-based position. For example, if args[1] is null the error names
        /// argument 2 and nothing after it is examined. It returns true for an empty array.
        /// </summary>
        public static bool AssertArgs(DaxVisitor visitor, ParserRuleContext context, string functionName, params ParserRuleContext[] args)
        {
            for (var index = 0; index < args.Length; index++)
            {
                if (args[index] == null)
                {
                    visitor.SemanticError(SemanticErrors.TooFewArgs, context, functionName, index + 1);
                    return false;
                }
            }

            return true;
        }
    }
}
