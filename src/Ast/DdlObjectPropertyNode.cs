/*
 * Turns one DDL property clause into a node. Accept reads the first token's type and picks a
 * handler, and every handler records the property name. A constant handler visits its literal or
 * keyword at once through AcceptAny, checks its token type or category, and stores the converted
 * value in PropertyValue or reports a semantic error. An expression handler only keeps the parse
 * context. That expression is visited the first time PropertyExpression is read or
 * AcceptExpressionProperty is called, and a flag turns a re-entrant request during that visit into
 * a circular-dependency error.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Ast
{
    public class DdlObjectPropertyNode : DaxNode<DaxParser.DdlPropertyContext>
    {
        /// <summary>
        /// Literal token types the constant handlers accept; each handler compares
        /// LiteralNode.TokenType against these instead of inspecting the literal's text.
        /// </summary>
        private const int StringToken = 122;

        private const int TrueToken = 56;

        private const int FalseToken = 57;

        private const int NumberToken = 120;

        /// <summary>
        /// Set only by expression properties and held unvisited until the expression is first
        /// requested; IsExpressionProperty is simply a non-null test on it.
        /// </summary>
        private DaxParser.ExprContext expressionContext;

        /// <summary>
        /// Visited node for the property: the literal or keyword for constant properties, or the
        /// expression once it has been accepted; Children yields whichever it holds.
        /// </summary>
        private DaxBaseNode propertyExpression;

        /// <summary>
        /// Raised just before the expression is visited, so a nested request for the same
        /// expression while that visit is still running is reported instead of recursing.
        /// </summary>
        private bool attemptAcceptExpression;

        public override bool IsLeaf => false;

        public int PropertyToken { get; private set; }

        public string PropertyName { get; private set; }

        public bool IsExpressionProperty => this.expressionContext != null;

        public DaxBaseNode PropertyExpression
        {
            get
            {
                // For expression properties the first read triggers the deferred visit; for
                // constant properties it returns the node already visited during Accept.
                if (this.IsExpressionProperty && this.propertyExpression == null)
                {
                    this.AcceptExpressionProperty();
                }

                return this.propertyExpression;
            }
        }

        public object PropertyValue { get; private set; }

        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                yield return this.PropertyExpression;
            }
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.DdlPropertyContext context)
        {
            // The first token's type selects the property; a start token not listed below leaves
            // the name, value and expression unset. Each sub-rule lookup uses ?. so an incomplete
            // clause passes null to the handler, which then records only the name.
            this.PropertyToken = context.Start.Type;
            switch (context.Start.Type)
            {
                case 103:
                    this.AcceptExpressionProperty(
                        "FormatString", context.ddlPropertyFormatString()?.ddlExprOrBlank()?.expr());
                    break;
                case 102:
                    this.AcceptStringProperty(
                        "DisplayFolder", context.ddlPropertyDisplayFolder()?.literal());
                    break;
                case 104:
                    this.AcceptStringProperty(
                        "Description", context.ddlPropertyDescription()?.literal());
                    break;
                case 105:
                    this.AcceptBoolProperty(
                        "Visible", context.ddlPropertyVisible()?.literal());
                    break;
                case 13:
                    this.AcceptExpressionProperty(
                        "DetailRows", context.ddlPropertyDetailRows()?.ddlExprOrBlank()?.expr());
                    break;
                case 106:
                    this.AcceptDataTypeProperty(
                        "DataType", context.ddlPropertyDataType()?.keyword());
                    break;
                case 108:
                    this.AcceptStringProperty(
                        "KpiStatusDescription", context.ddlPropertyKpiStatusDescription()?.literal());
                    break;
                case 111:
                    this.AcceptStringProperty(
                        "KpiTrendDescription", context.ddlPropertyKpiTrendDescription()?.literal());
                    break;
                case 114:
                    this.AcceptStringProperty(
                        "KpiTargetDescription", context.ddlPropertyKpiTargetDescription()?.literal());
                    break;
                case 107:
                    this.AcceptExpressionProperty(
                        "KpiStatusExpression", context.ddlPropertyKpiStatusExpression()?.ddlExprOrBlank()?.expr());
                    break;
                case 110:
                    this.AcceptExpressionProperty(
                        "KpiTrendExpression", context.ddlPropertyKpiTrendExpression()?.ddlExprOrBlank()?.expr());
                    break;
                case 113:
                    this.AcceptExpressionProperty(
                        "KpiTargetExpression", context.ddlPropertyKpiTargetExpression()?.ddlExprOrBlank()?.expr());
                    break;
                case 109:
                    this.AcceptStringProperty(
                        "KpiStatusGraphic", context.ddlPropertyKpiStatusGraphic()?.literal());
                    break;
                case 112:
                    this.AcceptStringProperty(
                        "KpiTrendGraphic", context.ddlPropertyKpiTrendGraphic()?.literal());
                    break;
                case 115:
                    this.AcceptStringProperty(
                        "KpiTargetFormatString", context.ddlPropertyKpiTargetFormatString()?.literal());
                    break;
                case 116:
                    this.AcceptIntegerProperty(
                        "Precedence", context.ddlPropertyPrecedence()?.literal());
                    break;
            }
        }

        /// <summary>
        /// Only records the name and the context, with no visiting, so expressions that refer to
        /// other objects are resolved when first asked for.
        /// </summary>
        private void AcceptExpressionProperty(string propertyName, DaxParser.ExprContext context)
        {
            this.PropertyName = propertyName;
            this.expressionContext = context;
        }

        /// <summary>
        /// Entry point for the deferred visit: it returns quietly for constant properties and for
        /// an expression already built, and it reports an error when called again while its own
        /// visit is in progress.
        /// </summary>
        public void AcceptExpressionProperty()
        {
            if (!this.IsExpressionProperty)
            {
                return;
            }

            // Avoid accepting twice.
            if (this.propertyExpression != null)
            {
                return;
            }

            // Avoid circular dependency.
            if (this.attemptAcceptExpression)
            {
                this.Visitor.SemanticError(SemanticErrors.CircularDependency, this.Context);
                return;
            }

            this.AcceptExpressionPropertyCore();
        }

        private void AcceptExpressionPropertyCore()
        {
            this.attemptAcceptExpression = true;
            this.AcceptAny<DaxBaseNode>(this.PropertyName, this.expressionContext);
        }

        private void AcceptDataTypeProperty(string propertyName, DaxParser.KeywordContext context)
        {
            // AcceptAny returns null both when the keyword is missing and when the visited node is
            // not a KeywordNode, and both cases skip the category check.
            var keywordNode = this.AcceptAny<KeywordNode>(propertyName, context);
            if (keywordNode == null)
            {
                return;
            }

            if (keywordNode.Category != KeywordCategory.DataType)
            {
                this.Visitor.SemanticError(
                    "{0} must be one of BOOLEAN / CURRENCY / DATETIME / DOUBLE / INTEGER / STRING.",
                    context,
                    propertyName);
            }

            this.PropertyValue = keywordNode.GetCorrespondingDataType();
        }

        private void AcceptStringProperty(string propertyName, DaxParser.LiteralContext context)
        {
            var literalNode = this.AcceptAny<LiteralNode>(propertyName, context);
            if (literalNode == null)
            {
                return;
            }

            // A numeric or boolean literal is rejected here, e.g. Description = 5. PropertyValue
            // then stays unset, although the literal node is still kept in propertyExpression.
            if (literalNode.TokenType != StringToken)
            {
                this.Visitor.SemanticError("{0} value must be a constant string.", context, propertyName);
                return;
            }

            this.PropertyValue = literalNode.Value;
        }

        private void AcceptBoolProperty(string propertyName, DaxParser.LiteralContext context)
        {
            var literalNode = this.AcceptAny<LiteralNode>(propertyName, context);

            if (literalNode == null)
            {
                return;
            }

            if (literalNode.TokenType != TrueToken && literalNode.TokenType != FalseToken)
            {
                this.Visitor.SemanticError(
                    "{0} value must be a constant TRUE / FALSE value.",
                    context,
                    propertyName);
                return;
            }

            // After the check only the two boolean tokens remain, so the true token gives true and
            // the false token gives false.
            this.PropertyValue = literalNode.TokenType == TrueToken;
        }

        private void AcceptIntegerProperty(string propertyName, DaxParser.LiteralContext context)
        {
            var literalNode = this.AcceptAny<LiteralNode>(propertyName, context);

            if (literalNode == null)
            {
                return;
            }

            // Both the token type and the parse must pass: "3" gives 3, while "2.5" or
            // "99999999999" (beyond Int32) fails TryParse and is reported as an error.
            if (literalNode.TokenType != NumberToken || !int.TryParse(literalNode.Value, out var integerValue))
            {
                this.Visitor.SemanticError("{0} value must be a constant integer value.", context, propertyName);
                return;
            }

            this.PropertyValue = integerValue;
        }

        /// <summary>
        /// Shared by all handlers. It sets the name before the null check, so an incomplete clause
        /// still names the property. It stores the visited node in propertyExpression whatever its
        /// type and returns it cast to T, or null if it is a different node type.
        /// </summary>
        private T AcceptAny<T>(string propertyName, ParserRuleContext context)
            where T : DaxBaseNode
        {
            this.PropertyName = propertyName;
            if (context == null)
            {
                return null;
            }

            this.propertyExpression = this.Visitor.Visit(context);
            return this.propertyExpression as T;
        }
    }
}
