/*
 * Handles a DEFINE COLUMN statement that adds a query-scoped column to either a model table or a
 * query-scoped table declaration. Accept resolves the target table and reports name conflicts with
 * existing columns and measures. The column's expression is not visited there: it is visited on
 * first access through ColumnExpression, Result or Children, and AcceptExpression detects re-entry
 * as a circular dependency. While the expression is visited, the node pushes the target table's
 * row context and registers itself on the visitor's stacks.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Dax.Analyzer.Internal;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Dax.Analyzer.Ast
{
    public class ColumnDeclarationNode : DaxNode<DaxParser.ColumnDeclarationContext>, IQueryScopedTableObject
    {
        /// <summary>
        /// Set on the first AcceptExpression call and never cleared, so re-entry before _expression
        /// is assigned means the expression depends on this column.
        /// </summary>
        private bool AttemptAcceptExpression;
        /// <summary>
        /// Raw table text from the declaration, set in Accept and used by the table comparisons.
        /// </summary>
        private string tableName;

        private DaxBaseNode _expression;

        ObjectType IQueryScopedObject.Type => ObjectType.Column;

        /// <summary>
        /// IsSameTable and IsDeclaredTable perform the same comparison; one is used to check
        /// existence and the other to fetch the declaration.
        /// </summary>
        private bool IsSameTable(TableDeclarationNode tdn)
        {
            return tdn.TableName.EqualsI(tableName);
        }

        private bool IsDeclaredTable(TableDeclarationNode tdn)
        {
            return tdn.TableName.EqualsI(tableName);
        }

        private bool IsSameColumn(DaxColumn c)
        {
            return c.Name.EqualsI(ColumnName);
        }

        string IQueryScopedObject.ObjectName => ColumnName;

        /// <summary>
        /// Reading Result can trigger the lazy visit of the expression; without an expression it
        /// falls back to an unknown scalar.
        /// </summary>
        public override DaxResult Result => ColumnExpression?.Result ?? DaxResult.UnknownScalar;

        public Table Table { get; private set; }

        public TableDeclarationNode TableDeclaration { get; private set; }

        /// <summary>
        /// Prefers the model table's name, then the declaration's, then the raw text, which is the
        /// only value left when Accept returned early.
        /// </summary>
        public string TableName => Table?.Name ?? TableDeclaration?.TableName ?? tableName;

        public string ColumnName { get; private set; }

        /// <summary>
        /// Visits the expression on first read, so a read made during its own visit reaches the
        /// circular-dependency branch.
        /// </summary>
        public DaxBaseNode ColumnExpression
        {
            get
            {
                if (_expression == null)
                {
                    AcceptExpression();
                }

                return _expression;
            }
        }

        public override bool IsLeaf => false;

        /// <summary>
        /// Enumerating children also forces the lazy visit.
        /// </summary>
        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                if (ColumnExpression == null)
                {
                    yield break;
                }

                yield return ColumnExpression;
            }
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.ColumnDeclarationContext context)
        {
            // An AsVersion before 2022 is reported, but validation continues.
            if (visitor.Settings.AsVersion < 2022)
                visitor.SemanticError(SemanticErrors.SyntaxNotAvailable, context, ["DEFINE COLUMN"]);

            var declarationName = context.columnDeclarationName();
            tableName = declarationName?.tableOrVariable()?.GetText();

            // Returning here leaves Table and TableDeclaration null, so AcceptExpression later
            // visits the expression without any row context.
            if (string.IsNullOrEmpty(tableName))
            {
                visitor.SemanticError(SemanticErrors.BlankTableName, context, [tableName]);
                return;
            }

            if (!visitor.Model.Tables.ContainsName(tableName) &&
                !visitor.QueryScopedTables.Any(IsSameTable))
            {
                visitor.SemanticError(SemanticErrors.CannotFindTable, declarationName.tableOrVariable(), [tableName]);
                return;
            }

            // Model tables are searched first, so a model table wins over a query-scoped table
            // with the same name.
            Table = visitor.Model.Tables.Find(tableName);

            ColumnName = declarationName?.objName?.Text;

            if (Table == null)
            {
                // First cannot fail here: the check above guarantees that a model table or a
                // query-scoped declaration has this name, and Table being null rules out the
                // model.
                TableDeclaration = visitor.QueryScopedTables.First(IsDeclaredTable);

                if (string.IsNullOrEmpty(ColumnName))
                {
                    // make sure after we have found the table to avoid bad recovery of missing name from next statement
                    visitor.SemanticError(SemanticErrors.BlankMeasureName, declarationName, []);
                    return;
                }

                if (TableDeclaration.Columns.Any(IsSameColumn))
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumn, declarationName, [ColumnName, tableName]);
                    return;
                }

                // A measure with this name on the declared table is a conflict as well.
                if (visitor.QueryScopedMeasures.Get(TableDeclaration, ColumnName, out _))
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumnAsMeasure, declarationName, [ColumnName, tableName]);
                    return;
                }

                // A duplicate DEFINE COLUMN is reported without returning; nothing else follows,
                // so the outcome is the same.
                if (visitor.QueryScopedColumns.Get(TableDeclaration, ColumnName, out _))
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumnDdl, declarationName, [ColumnName]);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ColumnName))
                {
                    // make sure after we have found the table to avoid bad recovery of missing name from next statement
                    visitor.SemanticError(SemanticErrors.BlankMeasureName, declarationName, []);
                    return;
                }

                // For model tables the conflict checks use the model's own columns and measures,
                // then the query-scoped columns.
                if (Table?.Columns.Find(ColumnName) != null)
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumn, declarationName, [ColumnName, tableName]);
                    return;
                }

                if (Table?.Measures.Find(ColumnName) != null)
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumnAsMeasure, declarationName, [ColumnName, tableName]);
                    return;
                }

                if (visitor.QueryScopedColumns.Get(Table, ColumnName, out _))
                {
                    visitor.SemanticError(SemanticErrors.SameNameColumnDdl, declarationName, [ColumnName]);
                }
            }
        }

        /// <summary>
        /// when the expression is a table name
        /// we exclude from the row context to avoid false circular dependency
        /// we cannot use scoping because top table is defined only after the expression
        /// </summary>
        public bool ExcludeFromRowContext { get; private set; }

        /// <summary>
        /// Safe to call repeatedly: once _expression is set, later calls return at once, including
        /// when it holds an UnknownNode.
        /// </summary>
        public void AcceptExpression()
        {
            if (_expression != null)
            {
                return;
            }
            else if (AttemptAcceptExpression)
            {
                // We are going round in a circle somewhere.
                Visitor.SemanticError(SemanticErrors.CircularDependency, Context);
                return;
            }

            AttemptAcceptExpression = true;
            var columnExpr = TypedContext.expr();
            if (columnExpr != null)
            {
                var isVisualShape = false;
                // True only while the expression is being visited and reset afterwards.
                ExcludeFromRowContext = true;

                if (Table != null)
                {
                    // A model table provides its row context through RequestTable with this node
                    // as owner; a declared table provides its computed result along with its table
                    // expression.
                    Visitor.PushRowContext(Visitor.RequestTable(Table, true), this);
                }
                else if(TableDeclaration != null)
                {
                    if(TableDeclaration.VisualShape != null)
                    {
                        isVisualShape = true;
                    }
                    Visitor.PushRowContext(TableDeclaration.Result, TableDeclaration.TableExpression);
                }

                if (isVisualShape)
                {
                    Visitor.SetVisualShape(TableDeclaration);
                }
                // Both stacks are pushed before the visit and popped afterwards in reverse order,
                // so nested query-scoped objects see this column as the one being defined.
                Visitor.VisitedQueryScopedObjects.Push(this);
                Visitor.NodeStack.Push(this);
                _expression = Visitor.Visit(columnExpr);
                Visitor.NodeStack.Pop();
                Visitor.VisitedQueryScopedObjects.Pop();
                if (isVisualShape)
                {
                    Visitor.UnsetVisualShape();
                }
                // Same condition as the push above, so the row-context stack stays balanced.
                if (Table != null || TableDeclaration != null)
                {
                    Visitor.PopRowContext();
                }
                ExcludeFromRowContext = false;

                _expression.Parent = this;

                if (TableDeclaration != null)
                {
                    // Adding the column to the declaration lets the duplicate check in Accept,
                    // through IsSameColumn, see it.
                    TableDeclaration.Columns.Add(new DaxColumn(this, true));
                }

                // A column expression must yield a single column; an error is reported, but the
                // expression is kept.
                if (DaxNodeHelper.IsMultiColumn(_expression))
                {
                    Visitor.SemanticError(SemanticErrors.MultipleColumns, columnExpr);
                }
            }
            else
            {
                //column expression is missing
                _expression = new UnknownNode(Visitor, Context);
            }
        }
    }
}
