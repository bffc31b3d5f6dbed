/*
 * Describes what an argument position in a DAX expression permits during visiting. It covers the
 * rule type, whether KEEPFILTERS or non-visual input is allowed, calendar references and an
 * optional grouping table. The constructor is private, so rules come only from the static
 * factories. Factories written with => build a new instance on each call, while those with { get;
 * } = return one shared instance. This matters because AddScalarPredicateColumn changes state on
 * the rule. EvaluationRuleStack is a plain stack of rules with no added members.
 */
using System.Diagnostics;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast.Visitor
{
    [DebuggerDisplay("{Type}")]
    public class EvaluationRule
    {
        public bool AllowNonVisual { get; private set; } = false;

        public bool AllowKeepFilters { get; private set; } = false;

        /// <summary>
        /// Get-only and set only by the constructor; of the factories, only
        /// ExpressionWithSuppression passes true.
        /// </summary>
        internal bool SuppressColumnNotInRowContextError { get; }

        public bool AllowMultipleColumnPredicates { get; private set; } = false;

        public CalendarRef CalendarRefs { get; private set; } = CalendarRef.NotAllowed;

        public EvaluationRuleType Type { get; private set; }

        public bool FlagMultipleColumnRefs { get; internal set; } = false;
        public bool FlagMultipleColumnRefsDifferentTables { get; internal set; } = false;

        /// <summary>
        /// The first column is always stored. When multiple predicates are allowed, a column whose
        /// table differs from the first column's sets FlagMultipleColumnRefsDifferentTables, and a
        /// same-table column is added once. Otherwise, any column != the first sets
        /// FlagMultipleColumnRefs. Example with multiples allowed: Sales[Qty], Sales[Price],
        /// Product[Color] stores Qty and Price, and the third column only sets the flag.
        /// </summary>
        public void AddScalarPredicateColumn(DaxColumn column)
        {
            if (ScalarPredicateColumns.Count == 0)
            {
                ScalarPredicateColumns.Add(column);
            }
            else if (AllowMultipleColumnPredicates)
            {
                // Only the first stored column's table is compared, so every stored column shares
                // that one table.
                if (ScalarPredicateColumns[0].TableName != column.TableName)
                {
                    FlagMultipleColumnRefsDifferentTables = true;
                }
                else if (!ScalarPredicateColumns.Contains(column))
                {
                    ScalarPredicateColumns.Add(column);
                }
            }
            else if (ScalarPredicateColumns[0] != column)
            {
                FlagMultipleColumnRefs = true;
            }
        }

        public DaxResult GroupingTable { get; private set; }

        /// <summary>
        /// Stays AllowUnqualified unless the rule comes from GroupingRule.
        /// </summary>
        internal RelatedColumnRefs RelatedColumnRefs { get; private set; } = RelatedColumnRefs.AllowUnqualified;

        public List<DaxColumn> ScalarPredicateColumns { get; } = new();

        private EvaluationRule(EvaluationRuleType ruleType, bool suppressColumnNotInRowContextError = false)
        {
            Type = ruleType;
            SuppressColumnNotInRowContextError = suppressColumnNotInRowContextError;
        }

        /// <summary>
        /// Suppression takes priority: when suppressColumnNotInRowContext is true, calendarRefs is
        /// ignored. Every result is a shared instance.
        /// </summary>
        internal static EvaluationRule GetExpressionRule(bool suppressColumnNotInRowContext, CalendarRef calendarRefs)
        {
            if (suppressColumnNotInRowContext)
                return ExpressionWithSuppression;
            return calendarRefs switch
            {
                CalendarRef.Allowed  => CalendarRefAllowed,
                CalendarRef.Required => CalendarRefRequired,
                _                    => Expression
            };
        }

        /// <summary>
        /// Each call returns a new instance, so columns gathered by AddScalarPredicateColumn are
        /// not shared with other filter arguments.
        /// </summary>
        internal static EvaluationRule Filter(bool allowMultipleColumnPredicates, CalendarRef calendarRefs = CalendarRef.NotAllowed)
            => new (EvaluationRuleType.Filter)
            {
                AllowKeepFilters = true,
                AllowMultipleColumnPredicates = allowMultipleColumnPredicates,
                CalendarRefs = calendarRefs
            };

        /// <summary>
        /// The type stays Filter, not FilterNonVisual; non-visual input is marked only through
        /// AllowNonVisual.
        /// </summary>
        internal static EvaluationRule FilterNonVisual
            => new (EvaluationRuleType.Filter)
               {
                   AllowKeepFilters = true,
                   AllowNonVisual = true
               };

        internal static EvaluationRule IgnoreRowContext(CalendarRef calendarRefs)
            => new (EvaluationRuleType.IgnoreRowContext) { CalendarRefs = calendarRefs };

        /// <summary>
        /// Uses the IgnoreRowContext type but, unlike IgnoreRowContext(), also allows KEEPFILTERS
        /// and non-visual input.
        /// </summary>
        internal static EvaluationRule SummarizeColumnsArguments
            => new (EvaluationRuleType.IgnoreRowContext) { AllowKeepFilters = true, AllowNonVisual = true };

        internal static EvaluationRule Related
            => new (EvaluationRuleType.Related);

        internal static EvaluationRule Keyword
            => new (EvaluationRuleType.Keyword);

        internal static EvaluationRule ColumnName
            => new (EvaluationRuleType.ColumnName);

        /// <summary>
        /// Same type as Expression, but allows KEEPFILTERS.
        /// </summary>
        internal static EvaluationRule Iterator { get; }
            = new (EvaluationRuleType.Expression) { AllowKeepFilters = true };

        internal static EvaluationRule Expression { get; }
            = new (EvaluationRuleType.Expression);

        internal static EvaluationRule ExpressionWithSuppression { get; }
            = new (EvaluationRuleType.Expression, suppressColumnNotInRowContextError: true);

        internal static EvaluationRule CalendarRefAllowed { get; }
            = new (EvaluationRuleType.Expression) { CalendarRefs = CalendarRef.Allowed };

        internal static EvaluationRule CalendarRefRequired { get; }
            = new (EvaluationRuleType.Expression) { CalendarRefs = CalendarRef.Required };

        internal static EvaluationRule Aggregate { get; }
            = new (EvaluationRuleType.Aggregate);

        internal static EvaluationRule NameOf { get; }
            = new (EvaluationRuleType.NameOf) { CalendarRefs = CalendarRef.Allowed };

        internal static EvaluationRule GroupingRule(DaxResult groupingTable, RelatedColumnRefs relatedColumnRefs)
            => new (EvaluationRuleType.GroupingColumn) { GroupingTable = groupingTable, RelatedColumnRefs = relatedColumnRefs };

        internal static EvaluationRule VisualShapeRule(DaxResult table)
            => new(EvaluationRuleType.VisualShape) {GroupingTable = table};

        public static EvaluationRule AggOverCurrentGroup(DaxResult groupingTable)
            => new(EvaluationRuleType.GroupByExpression) {GroupingTable = groupingTable};
    }

    internal static class EvaluationRuleExtension
    {
        /// <summary>
        /// Rules from FilterNonVisual have type Filter, so they match on the first test.
        /// </summary>
        public static bool IsFilterRule(this EvaluationRule rule)
        {
            return rule.Type == EvaluationRuleType.Filter || rule.Type == EvaluationRuleType.FilterNonVisual;
        }
    }

    internal class EvaluationRuleStack: Stack<EvaluationRule>
    {
    }
}
