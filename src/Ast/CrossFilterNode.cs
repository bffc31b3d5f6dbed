/*
 * Analyzes a relationship-modifier call (USERELATIONSHIP or CROSSFILTER). It checks the argument
 * count and that the call sits under a filter evaluation rule. It then resolves the first two
 * arguments to fully qualified model columns and finds a single-column relationship joining them
 * in either orientation. For CROSSFILTER it also maps the third argument to a cross-filter
 * direction. Problems are reported through the visitor's semantic errors rather than thrown, so
 * analysis continues and the properties may be left null or unchanged.
 */
using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// Relationship modifier functions like USERELATIONSHIP and CROSSFILTER
/// </summary>
public class CrossFilterNode : FunctionNode
{
    /// <summary>
    /// Set only when the first argument is written as Table[Column] naming an existing table and
    /// column; otherwise null.
    /// </summary>
    public Column? Column1 { get; private set; }

    public Column? Column2 { get; private set; }

    /// <summary>
    /// Single-column relationship whose endpoints are Column1 and Column2 in either order; null
    /// when none matches.
    /// </summary>
    public Relationship? Relationship { get; private set; }

    /// <summary>
    /// Auto for USERELATIONSHIP; for CROSSFILTER with no third argument or an unrecognized one, it
    /// keeps its current value.
    /// </summary>
    public CrossFilterDirection Direction { get; private set; }

    internal override void Accept(DaxVisitor visitor, Dax.Analyzer.Internal.DaxParser.FunctionExprContext context)
    {
        // The call yields an unknown table result, tagged as a relationship modifier rather than
        // an ordinary filter table.
        Result = DaxResult.UnknownTable;
        Result.FilterType = ResultFilterType.RelationshipModifier;

        if (Function == DaxFunction.USERELATIONSHIP)
        {
            // A wrong count is reported here, but the steps below still guard every CstArgs index
            // with a Count check, so short argument lists do not index out of range.
            AssertArgs(2, 2);
        }

        if (Function == DaxFunction.CROSSFILTER)
        {
            AssertArgs(3, 3);
        }

        // Reported when this node's evaluation rule is not a filter rule; analysis still proceeds.
        if (EvaluationRuleExtension.IsFilterRule(EvaluationRule) == false)
        {
            visitor.SemanticError(SemanticErrors.OnlyTopLevelFilterArg1, context, FunctionName);
        }

        // Both column arguments are visited under IgnoreRowContext; the matching PopRule below
        // keeps the visitor's rule stack balanced.
        visitor.PushRule(EvaluationRuleType.IgnoreRowContext);

        if (CstArgs.Count > 0)
        {
            VisitArg(0);
            // A non-column expression leaves Column1 null; that case is reported after both
            // arguments are visited.
            Column1 = GetFullyQualifiedColumn(visitor, CstArgs[0]);
        }

        if (CstArgs.Count > 1)
        {
            VisitArg(1);
            Column2 = GetFullyQualifiedColumn(visitor, CstArgs[1]);
        }

        visitor.PopRule();

        if (Function == DaxFunction.CROSSFILTER && CstArgs.Count > 2)
        {
            // The direction argument is visited under the Keyword rule. USERELATIONSHIP never
            // reaches this branch, so any third argument it has is not visited.
            visitor.PushRule(EvaluationRuleType.Keyword);
            VisitArg(2);
            visitor.PopRule();
        }

        // Check we have args!
        if (CstArgs.Count > 0 && Column1 is null)
        {
            visitor.SemanticError(SemanticErrors.NotColumnRefArg, CstArgs[0], FunctionName, 1);
        }

        if (CstArgs.Count > 1 && Column2 is null)
        {
            visitor.SemanticError(SemanticErrors.NotColumnRefArg, CstArgs[1], FunctionName, 2);
        }

        // Takes the first single-column relationship whose endpoints equal the two columns in
        // either order. For example, a relationship from Sales[ProductKey] to Product[ProductKey]
        // matches whether the call names Sales or Product first.
        Relationship = visitor.Model.Relationships
            .OfType<SingleColumnRelationship>()
            .FirstOrDefault(r =>
                (r.FromColumn == Column1 && r.ToColumn == Column2) ||
                (r.FromColumn == Column2 && r.ToColumn == Column1));

        // Only checked once a second argument exists, so a one-argument call does not also report
        // a missing relationship.
        if (CstArgs.Count > 1 && Relationship is null)
        {
            visitor.SemanticError(SemanticErrors.NoRelationship, context, FunctionName);
        }

        if (context.Start.GetFunction() == DaxFunction.USERELATIONSHIP)
        {
            Direction = CrossFilterDirection.Auto;
        }
        else
        {
            if (CstArgs.Count > 2)
            {
                // The direction is chosen by the first token of the third argument, which may be a
                // keyword or an integer literal.
                ParserRuleContext direction = CstArgs[2];
                switch (direction.Start.Type)
                {
                    case DaxParser.SINGLE:
                        Direction = CrossFilterDirection.None;
                        break;

                    case DaxParser.BOTH:
                        Direction = CrossFilterDirection.Both;
                        break;

                    case DaxParser.ONEWAY:
                        Direction = CrossFilterDirection.OneWay;
                        break;

                    case DaxParser.ONEWAY_RIGHTFILTERSLEFT:
                        // The directional value is still recorded after the error when settings
                        // disallow it.
                        if (visitor.Settings.AllowDirectionalCrossFilter == false)
                        {
                            visitor.SemanticError(SemanticErrors.CrossFilterArg, context);
                        }

                        Direction = CrossFilterDirection.OneWay_RightFiltersLeft;
                        break;

                    case DaxParser.ONEWAY_LEFTFILTERSRIGHT:
                        if (visitor.Settings.AllowDirectionalCrossFilter == false)
                        {
                            visitor.SemanticError(SemanticErrors.CrossFilterArg, context);
                        }

                        Direction = CrossFilterDirection.OneWay_LeftFiltersRight;
                        break;

                    case DaxParser.NUMINT:
                        // Integer literals are matched on their exact text: 0 None, 1 OneWay, 2
                        // Both, 3 RightFiltersLeft, 4 LeftFiltersRight. So "02" or "5" reach the
                        // default error.
                        switch (direction.GetText())
                        {
                            case "0":
                                Direction = CrossFilterDirection.None;
                                break;

                            case "1":
                                Direction = CrossFilterDirection.OneWay;
                                break;

                            case "2":
                                Direction = CrossFilterDirection.Both;
                                break;

                            case "3":
                                if (visitor.Settings.AllowDirectionalCrossFilter == false)
                                {
                                    visitor.SemanticError(SemanticErrors.CrossFilterArg, context);
                                }

                                Direction = CrossFilterDirection.OneWay_RightFiltersLeft;
                                break;

                            case "4":
                                if (visitor.Settings.AllowDirectionalCrossFilter == false)
                                {
                                    visitor.SemanticError(SemanticErrors.CrossFilterArg, context);
                                }

                                Direction = CrossFilterDirection.OneWay_LeftFiltersRight;
                                break;

                            default:
                                // The error variant follows the AllowDirectionalCrossFilter
                                // setting, and Direction is left unchanged.
                                visitor.SemanticError(
                                    visitor.Settings.AllowDirectionalCrossFilter
                                        ? SemanticErrors.CrossFilterArgDirectional
                                        : SemanticErrors.CrossFilterArg,
                                    context);
                                break;
                        }

                        break;

                    default:
                        // Any other first token, such as a string or an expression, gets the same
                        // setting-dependent error.
                        visitor.SemanticError(
                            visitor.Settings.AllowDirectionalCrossFilter
                                ? SemanticErrors.CrossFilterArgDirectional
                                : SemanticErrors.CrossFilterArg,
                            context);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the model column for an argument written as Table[Column], and null in every other
    /// case: a non-reference expression, an unqualified [Column], an unknown table or an unknown
    /// column. Only the last two report an error here; the caller reports the others.
    /// </summary>
    static internal Column? GetFullyQualifiedColumn(DaxVisitor visitor, ParserRuleContext context)
    {
        // check this is a fully qualified column
        if (context is not DaxParser.ColumnOrMeasureRefExprContext column)
        {
            return null;
        }

        DaxParser.ColumnOrMeasureContext columnOrMeasure = column.columnOrMeasure();
        // An unqualified [Column] reference has no table part and is rejected without an error of
        // its own.
        string? tableName = columnOrMeasure.tableOrVariable()?.GetText();
        if (tableName is null)
        {
            return null;
        }

        if (!visitor.Model.Tables.ContainsName(tableName))
        {
            // The table error points at the table token, while the column error below points at
            // the whole reference.
            visitor.SemanticError(
                SemanticErrors.CannotFindTable,
                columnOrMeasure.tableOrVariable(),
                tableName);
            return null;
        }

        Table table = visitor.Model.Tables[tableName];
        string columnName = columnOrMeasure.COLUMN_OR_MEASURE().GetText();
        if (!table.Columns.ContainsName(columnName))
        {
            visitor.SemanticError(
                SemanticErrors.ColumnNotFoundOnTable,
                columnOrMeasure,
                columnName, tableName);
            return null;
        }

        Column col = table.Columns[columnName];
        // A reference is recorded only after both names resolve, so failed lookups add none.
        visitor.AddReference(col, columnOrMeasure, true);
        return col;
    }
}
