/*
 * Models a DEFINE TABLE declaration inside a query. Accept checks the declared name against model
 * tables, visible variables and the parent query's table declarations, and attaches an optional
 * visual shape. The table expression itself is visited lazily: the first read of Result or
 * TableExpression calls AcceptExpression. That method visits the expression with this node pushed
 * on the visitor's query-scoped and node stacks, then copies the expression's columns into a
 * result owned by this declaration. A re-entry flag turns self-reference into a
 * circular-dependency error and an unknown table instead of endless recursion.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dax.Analyzer.Ast.Visitor;
using Microsoft.AnalysisServices.Tabular;
using Dax.Analyzer.Internal;
using static Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast
{
    public class TableDeclarationNode : DaxNode<DaxParser.TableDeclarationContext>,
        IQueryScopedObject
    {
        /// <summary>
        /// True if AcceptExpression has been called.
        /// </summary>
        bool AttemptAcceptExpression = false;
        /// <summary>
        /// Stays null until AcceptExpression runs; the Result getter treats null as not yet
        /// computed.
        /// </summary>
        DaxResult _result;
        DaxBaseNode _expression;
        ObjectType IQueryScopedObject.Type => ObjectType.Table;
        string IQueryScopedObject.ObjectName => TableName;

        public override DaxResult Result
        {
            get
            {
                // If the expression being visited reads this table's Result again, this call
                // re-enters AcceptExpression and hits the circular-dependency branch.
                if(_result == null) AcceptExpression();
                return _result;
            }
        }

        public DaxColumnCollection Columns
        {
            get
            {
                return Result.Columns;
            }
        }

        public string TableName { get; private set; }

        public DaxBaseNode TableExpression
        {
            get
            {
                if(_expression == null) AcceptExpression();
                return _expression;
            }
        }

        public override bool IsLeaf => false;
        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                // Reading TableExpression here can itself trigger the lazy visit of the
                // expression.
                if(TableExpression != null)
                    yield return TableExpression;

                if(VisualShape != null)
                    yield return VisualShape;
            }
        }

        public VisualShapeNode? VisualShape { get; private set; }
        internal override void Accept(DaxVisitor visitor, DaxParser.TableDeclarationContext context)
        {
            // DEFINE TABLE needs a compatibility level of 2022 or later; below that the error is
            // reported but the declaration is still processed.
            if(visitor.Settings.AsVersion < 2022) visitor.SemanticError(SemanticErrors.SyntaxNotAvailable, context, ["DEFINE TABLE"]);

            // The else-if chain reports only the first conflict found, checking model tables, then
            // variables, then other declarations in the same query.
            TableName = context.tableOrVariable()?.GetText();
            // Validate that the variable name is valid.
            if(TableName != null && visitor.Model.Tables.ContainsName(TableName)) visitor.SemanticError(SemanticErrors.SameNameAsTableDefine, context.tableOrVariable(), TableName);
            else if(TableName != null && visitor.FindVariable(TableName) != null) visitor.SemanticError(SemanticErrors.SameNameAsVariableDefine, context.tableOrVariable(), TableName);
            else if(Parent is QueryNode queryNode && queryNode.TableDeclarations.Get(TableName, out var _))
            {
                visitor.SemanticError(SemanticErrors.SameNameAsTableDefineDdl, context.tableOrVariable(), TableName);
            }

            if(context.visualShapeDefinition() is DaxParser.VisualShapeDefinitionContext visualShapeContext)
            {
                // Reading Result here forces AcceptExpression, so the table expression is
                // evaluated before the visual shape is visited under a rule built from those
                // columns.
                visitor.PushVisualShapeRule(Result);
                VisualShape = visitor.Visit(visualShapeContext) as VisualShapeNode;
                visitor.PopRule();
                // A densify column named by the shape is appended to this table's columns as a
                // Boolean.
                if(!string.IsNullOrEmpty(VisualShape?.Densify?.ColumnName))
                    Result.Columns.Add(new DaxColumn(VisualShape.Densify.ColumnName!, TableName!, DataType.Boolean));
            }
        }

        public void AcceptExpression()
        {
            // Once an expression node exists, further calls do nothing.
            if(_expression != null) return;
            if(AttemptAcceptExpression)
            {
                Visitor.SemanticError(SemanticErrors.CircularDependency, Context);
                _result = DaxResult.UnknownTable;
                return;
            }
            // Set before visiting so that any re-entry during the visit is caught by the check
            // above.
            AttemptAcceptExpression = true;

            if(TypedContext.expr() is DaxParser.ExprContext exprContext)
            {
                // Both stacks are pushed before the visit and popped in reverse order right after
                // it, so nested lookups can see this declaration while its expression is
                // evaluated.
                Visitor.VisitedQueryScopedObjects.Push(this);
                Visitor.NodeStack.Push(this);
                _expression = Visitor.Visit(exprContext);
                Visitor.NodeStack.Pop();
                Visitor.VisitedQueryScopedObjects.Pop();
                _expression.Parent = this;

                // A non-table expression is reported, but its columns are still copied below.
                if(!_expression.Result.IsTable)
                {
                    Visitor.SemanticError(SemanticErrors.NotTableExpression, exprContext);
                }
            }

            // Each column is rebuilt with this declaration as owner, keeping name and type; for
            // example, an expression yielding Sales (Decimal) and Region (String) gives two
            // columns owned by this node. Without an expression the result is an unknown table.
            _result = _expression != null
                ? DaxResult.TableFactory.Columns(_expression.Result.Columns.Select(c => new DaxColumn(this, c.Name, c.DataType)))
                : DaxResult.UnknownTable;
            // Copy columns. Ideally it should be accessing directly here to avoid further inference, but since columns themselves
            // can't be referenced outside (they must be done through TableDefineNode), this is ok for now.
        }
    }
}
