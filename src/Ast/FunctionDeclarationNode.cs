/*
 * Represents a query-scoped user-defined function declaration whose body is visited on demand.
 * Accept records only the function name and warns when the settings disallow UDFs.
 * AcceptExpression later visits the body with this node pushed onto the visitor's
 * query-scoped-object, node and UDF stacks, then pops them in reverse order. A flag set before
 * that visit turns a re-entrant request for the same body into a circular-dependency error.
 */
using System.Collections.Generic;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
    public class FunctionDeclarationNode : DaxNode<DaxParser.FunctionDeclarationContext>, IQueryScopedObject,
        IUdfDeclarationNode
    {
        private DaxBaseNode expression;

        private bool attemptAcceptExpression;

        ObjectType IQueryScopedObject.Type => ObjectType.Function;

        string IQueryScopedObject.ObjectName => this.FunctionName;

        public DaxParser.UdfExprContext Cst => this.TypedContext.udfExpr();

        public override bool IsLeaf => false;

        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                // Definition is null until AcceptExpression has run, and it stays null when the
                // visited body is not a UdfDefinitionNode.
                yield return this.Definition;
            }
        }

        public UdfDefinitionNode Definition { get; private set; }

        public string FunctionName { get; private set; }

        internal override void Accept(DaxVisitor visitor, DaxParser.FunctionDeclarationContext context)
        {
            // The warning does not stop processing: the name is still recorded and the body can
            // still be accepted later.
            if (!visitor.Settings.AllowUDFs)
            {
                visitor.Warning(
                    Warnings.UDFNotSupported, context.Start.StartIndex, context.Start.StopIndex);
            }

            this.FunctionName = context.function().GetText();
        }

        internal void AcceptExpression()
        {
            // Avoid accepting twice.
            if (this.expression != null)
            {
                return;
            }

            // Avoid circular dependency.
            if (this.attemptAcceptExpression)
            {
                // Reached only when AcceptExpression is re-entered while the visit below is still
                // running, because expression is assigned only after Visit returns.
                this.Visitor.SemanticError(SemanticErrors.CircularDependency, this.Context);
                this.HasError = true;
                return;
            }

            this.attemptAcceptExpression = true;

            var cst = this.TypedContext.udfExpr();
            if (cst != null)
            {
                // These pushes let nested visits see which function and node enclose them, and
                // they are undone in reverse order right after the visit.
                this.Visitor.VisitedQueryScopedObjects.Push(this);
                this.Visitor.NodeStack.Push(this);

                this.Visitor.PushUdf(new UdfDetails(cst, null, this));

                this.expression = this.Visitor.Visit(cst);

                this.Visitor.PopUdf();
                this.Visitor.NodeStack.Pop();
                this.Visitor.VisitedQueryScopedObjects.Pop();

                this.expression.Parent = this;
                if (this.expression is UdfDefinitionNode definitionNode)
                {
                    this.Definition = definitionNode;
                }

                // Errors inside the body propagate to the declaration, so a caller only needs to
                // check this node.
                if (this.expression.HasError)
                {
                    this.HasError = true;
                }
            }
            else
            {
                // This occurs in case of parsing error of UDF.
                this.expression = new UnknownNode(this.Visitor, this.Context);
                // The UnknownNode stored just above makes any later call return at the first check
                // instead of retrying.
                this.HasError = true;
            }
        }
    }
}
