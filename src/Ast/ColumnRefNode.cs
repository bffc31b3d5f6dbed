/*
 * Resolves a column reference in a parsed DAX expression to a column description, records it with
 * the visitor, and reports semantic errors and warnings. The constructors store what the reference
 * was bound to: a model column, a query-scoped column, or both. Accept later does the resolution.
 * A model column is registered as a reference, possibly swapped for a variation column, requested
 * from the visitor and checked against the current evaluation rule, while a query-scoped column is
 * cloned, used as is, or requested. Accept then sets Result to a scalar of the column's data type
 * and flags a table name that needs quotes.
 */
using Dax.Analyzer.Internal;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Linq;
using static Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Ast
{
    public class ColumnRefNode : LeafNode<ColumnOrMeasureContext>
    {
        /// <summary>
        /// Bindings captured at construction; Accept resolves Column from orgColumn first and falls
        /// back to orgDaxColumn only when orgColumn is null.
        /// </summary>
        private readonly DaxColumn orgDaxColumn;
        private readonly Column orgColumn;
        /// <summary>
        /// When set, Accept emits an UnqualifiedColumnRef warning after resolving a model column;
        /// the query-scoped path ignores it.
        /// </summary>
        private readonly bool unqualifiedWarning;
        
        /// <summary>
        /// Sets Column directly with no parse context, so IsQualified stays false; with neither
        /// binding set, Accept keeps this Column and only derives Result from its data type.
        /// </summary>
        internal ColumnRefNode(DaxColumn column)
        {
            Column = column;
        }

        /// <summary>
        /// Builds a placeholder with unknown data type whose Column and Result are set before
        /// Accept runs; the same column is also stored as orgDaxColumn, so Accept takes the
        /// query-scoped path.
        /// </summary>
        internal static ColumnRefNode UnknownVisualShapeColumn(DaxVisitor visitor, ColumnOrMeasureContext context, string columnName)
        {
            var daxColumn = new DaxColumn(columnName, DataType.Unknown);

            return new ColumnRefNode(visitor, context, daxColumn)
            {
                IsUnknownVisualShapeColumn = true,
                Column = daxColumn,
                Result = DaxResult.ScalarFactory.FromType(DataType.Unknown)
            };
        }

        internal ColumnRefNode(DaxVisitor visitor, ColumnOrMeasureContext context)
        {
            // A reference is qualified when the parse tree has a table or variable part before the
            // bracketed name, e.g. Sales[Amount] rather than [Amount].
            IsQualified = context.tableOrVariable() != null;
        }

        internal ColumnRefNode(DaxVisitor visitor, ColumnOrMeasureContext context, DaxColumn daxColumn)
            : this(visitor, context)
        {
            this.orgDaxColumn = daxColumn;
        }

        internal ColumnRefNode(DaxVisitor visitor, ColumnOrMeasureContext context, Column column, bool unqualifiedWarning = false)
            : this(visitor, context)
        {
            this.orgColumn = column;
            this.unqualifiedWarning = unqualifiedWarning;
        }

        /// <summary>
        /// A virtual column may supply both bindings; Accept uses the model column whenever it is
        /// present.
        /// </summary>
        internal ColumnRefNode(DaxVisitor visitor, ColumnOrMeasureContext context, VirtualColumn column,
            bool unqualifiedWarning = false)
                : this(visitor, context)
        {
            orgDaxColumn = column.QueryScopedColumn;
            orgColumn = column.ModelColumn;
            this.unqualifiedWarning = unqualifiedWarning;
        }

        public override string ToString()
        {
            return $"Column {Column?.TableName}[{Column?.Name}]";
        }

        /// <summary>
        /// True for columns backed by a model column and for query-scoped columns; false while
        /// Column is still null.
        /// </summary>
        public bool IsPhysical => Column != null && (Column.TomColumn != null || Column.IsQueryScopedColumn);
        public bool IsUnknownVisualShapeColumn { get; private init; }
        public bool IsQualified { get; }
        public DaxColumn Column { get; private set; }

        internal override void Accept(DaxVisitor visitor, ColumnOrMeasureContext context)
        {
            if (orgColumn is not null)
            {
                // In an expression rule, a same-named column in the evaluation context that has no
                // model column behind it shadows the model column and skips variation lookup, the
                // column request and row-context validation.
                if (visitor.CurrentRuleType == EvaluationRuleType.Expression)
                {
                    var daxColumn = EvaluationContextHelper.FindColumn(visitor.EvaluationContext, orgColumn.Table.Name, orgColumn.Name, out FindColumnErrorType _);

                    if (daxColumn is not null && daxColumn.TomColumn is null)
                    {
                        visitor.AddReference(orgColumn, context, context.tableOrVariable() is not null);
                        Column = daxColumn;
                        Result = DaxResult.ScalarFactory.FromType(Column.DataType);

                        return;
                    }
                }

                visitor.AddReference(orgColumn, context, context.tableOrVariable() is not null);
                // RequestColumn receives the variation-resolved column; its flag is false only
                // under a NameOf rule.
                Column = visitor.RequestColumn(CheckForVariation(visitor, orgColumn, context),
                    visitor.CurrentRuleType != EvaluationRuleType.NameOf);
                ValidateColumnRef(visitor, context, orgColumn);

                if (unqualifiedWarning)
                {
                    visitor.Warning(Warnings.UnqualifiedColumnRef, context, orgColumn.Table.Name, orgColumn.Name);
                }

                
            }
            else if (orgDaxColumn != null)
            {
                // Extension columns get a clone rather than the stored instance; other
                // query-scoped columns are used as is unless they have a model column, which then
                // goes through the same variation and request path as a model reference.
                if (orgDaxColumn.IsExtensionColumn)
                {
                    Column = orgDaxColumn.Clone();
                }
                else
                {
                    Column = orgDaxColumn.TomColumn is null 
                        ? orgDaxColumn
                        : visitor.RequestColumn(CheckForVariation(visitor, orgDaxColumn.TomColumn, context),
                            visitor.CurrentRuleType != EvaluationRuleType.NameOf);
                }
                // Only this path registers a scalar predicate here; the model path does it inside
                // ValidateColumnRef.
                CheckScalarPredicate(visitor, Column);
            }

            // A null Column yields the unknown scalar result rather than failing.
            Result = Column == null
                ? DaxResult.UnknownScalar
                : DaxResult.ScalarFactory.FromType(Column.DataType);

            // Flags an unquoted table name that collides with a function name: the reference spans
            // more than one token, does not start with a bracket, and its first token has metadata
            // marking it invalid as an unquoted table name.
            if (Column != null
                && context.Start != context.Stop
                && context.Stop is not null
                && context.Start.Type != DaxParser.LSQBR
                && DaxMetadata.TryGetMetadata(context.Start.Text, out var functionMetadata)
                && !functionMetadata.ValidAsUnquotedTableName)
            {
                visitor.SemanticError(SemanticErrors.UseQuotes, context, Column.TableName, Column.Name);
            }

            // In UDF expressions or when errors are suppressed, an unresolved column becomes a
            // placeholder named from the bracketed token and typed from Result, which is unknown
            // when Column was null.
            if (visitor.UdfExpression || visitor.ShouldSuppressErrors)
            {
                Column ??= new DaxColumn(context.COLUMN_OR_MEASURE().GetText(), Result.DataType);
            }
        }

        /// <summary>
        /// Returns the column named by a variation suffix, else the base column. Only the first
        /// variation's relationship target table is searched, using the suffix's last token; a
        /// suffix with no match raises VariationNotFound and the base column is returned.
        /// </summary>
        private Column CheckForVariation(DaxVisitor visitor, Column baseColumn, ColumnOrMeasureContext context)
        {
            var variationContext = context.columnVariation();

            if (variationContext != null)
            {
                var variationName = variationContext.Stop ?? variationContext.Start;

                if (baseColumn.Variations.Count > 0)
                {
                    var variationTable = baseColumn.Variations[0].Relationship?.ToTable;
                    var variationColumn = variationTable?.Columns.Find(variationName.Text);

                    if (variationColumn is not null)
                        return variationColumn;
                }

                visitor.SemanticError(SemanticErrors.VariationNotFound, variationContext, variationName.Text, baseColumn.Name);
            }

            return baseColumn;
        }

        /// <summary>
        /// Check if the usage of a column is a filter argument
        /// </summary>
        /// <param name="visitor"></param>
        /// <returns></returns>
        private bool CheckScalarPredicate(DaxVisitor visitor, DaxColumn column)
        {
            // Under a filter rule that is not an Aggregate rule, the column is recorded as a
            // scalar predicate unless the direct parent is EARLIER, EARLIEST or RELATED; the
            // return value says whether it was recorded.
            var filterRule = visitor.CurrentFilterRule;

            if (filterRule != null && visitor.CurrentRuleType != EvaluationRuleType.Aggregate)
            {
                if (Parent is not FunctionNode { Function: DaxFunction.EARLIER or DaxFunction.EARLIEST or DaxFunction.RELATED })
                {
                    filterRule.AddScalarPredicateColumn(column);
                    return true;
                }
            }
            return false;
        }

        private void ValidateColumnRef(DaxVisitor visitor, ColumnOrMeasureContext context, Column column)
        {
            // A column recorded as a scalar predicate needs no row-context check.
            if (CheckScalarPredicate(visitor, new DaxColumn(column)))
            {
                return;
            }

            var rule = visitor.CurrentRule;

            // anything in aggegation has row context
            if (rule.Type == EvaluationRuleType.Aggregate
                || rule.Type == EvaluationRuleType.IgnoreRowContext
                || rule.Type == EvaluationRuleType.NameOf)
            {
                return;
            }

            // Under a Related rule the column must be reachable through a relationship; the helper
            // supplies the specific error.
            if (rule.Type == EvaluationRuleType.Related)
            {
                if (!EvaluationContextHelper.HasRelatedColumn(visitor.EvaluationContext, visitor, column, out var error))
                {
                    visitor.SemanticError(error, context);
                }

                return;
            }

            // Grouping rule: a column of the grouping table passes. Otherwise, when related
            // references are allowed, a column of a lineage table or an expanded column of the
            // grouping table passes, and anything else raises NoRelationshipToColumn. When they
            // are not allowed, an unmatched column passes silently.
            if (rule.Type == EvaluationRuleType.GroupingColumn)
            {
                var groupingTable = rule.GroupingTable;

                if (groupingTable.Columns.Any(c => c.TomColumn == column))
                {
                    return;
                }

                if (rule.RelatedColumnRefs != RelatedColumnRefs.NotAllowed)
                {
                    if (groupingTable.LineageTables.Any(t => column.Table == t))
                    {
                        return;
                    }
                    else if (visitor.ModelStructureCache.HasExpandedColumn(groupingTable, column, visitor.EvaluationContext))
                    {
                        return;
                    }

                    visitor.SemanticError(SemanticErrors.NoRelationshipToColumn, context, $"'{column.Table.Name}'[{column.Name}]");
                }

                return;
            }

            // Default rule: the column must be in the current row context unless the rule
            // suppresses this check; a missing column is tolerated in UDF expressions, and
            // arguments of EARLIER or EARLIEST are exempt.
            if (!visitor.CurrentRule.SuppressColumnNotInRowContextError && !EvaluationContextHelper.HasColumn(visitor.EvaluationContext, column, out var findColumnError))
            {
                if(visitor.UdfExpression && findColumnError == FindColumnErrorType.ColumnNotFound)
                {
                    return;
                }

                if (Parent.IsFunction(DaxFunction.EARLIER, DaxFunction.EARLIEST))
                {
                    return;
                }

                visitor.SemanticError(SemanticErrors.NoRowContext2, context, column.Name, column.Table.Name);
            }
        }
    }
}
