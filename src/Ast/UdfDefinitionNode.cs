/*
 * Builds the node for a user-defined function. Parameters are visited into UdfParamDefinitionNode
 * children first. Their default expressions are then evaluated and validated inside a
 * default-expression scope. After that, every parameter is registered as a variable in a fresh
 * variable scope. The body is visited in that scope and its result becomes the function's result.
 * FlagVisual and FlagNonVisual latch the function's visual-calculation mode, so the first flag
 * that sets a mode wins and the opposite flag then returns false.
 */
using System;
using System.Collections.Generic;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using static Dax.Analyzer.Internal.DaxParser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
    public class UdfDefinitionNode : DaxNode<DaxParser.UdfExprContext>
    {
        /// <summary>
        /// Parameters from index 12 onward are each warned about but still visited; with 14
        /// parameters, indices 12 and 13 each get a warning.
        /// </summary>
        private const int MaxUdfParameters = 12;

        public IReadOnlyList<UdfParamDefinitionNode> Parameters { get; private set; }
        public DaxBaseNode Body { get; private set; }
        public override bool IsLeaf => false;

        public VisualCalculationMode VisualCalculationMode { get; private set; }

        /// <summary>
        /// This signals that this expression is used in a visual calculation.  If we haven't marked something as non-visual,
        /// then we mark it as visual.
        /// </summary>
        internal bool FlagVisual()
        {
            // Once marked NonVisual, the mode is left unchanged and the caller learns of the
            // conflict from the false result.
            if(VisualCalculationMode == VisualCalculationMode.NonVisual) return false;
            VisualCalculationMode = VisualCalculationMode.Visual;
            return true;
        }

        /// <summary>
        /// This signals that this expression is not used in a visual calculation.  If we haven't marked something as visual,
        /// then we mark it as non-visual.
        /// </summary>
        internal bool FlagNonVisual()
        {
            // Mirror of FlagVisual: a Visual mark blocks the switch.
            if(VisualCalculationMode == VisualCalculationMode.Visual) return false;
            VisualCalculationMode = VisualCalculationMode.NonVisual;
            return true;
        }

        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                // Parameters come first in declaration order, then the body.
                foreach(var param in Parameters)
                    yield return param;

                yield return Body;
            }
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.UdfExprContext context)
        {
            var parameters = new List<UdfParamDefinitionNode>();
            var paramContexts = context.udfParamList()?._params;
            if(paramContexts != null)
            {
                for(int i = MaxUdfParameters; i < paramContexts.Count; i++)
                    Visitor.Warning(Warnings.TooManyUdfParams, paramContexts[i]);

                foreach(var param in paramContexts)
                {
                    // A parameter whose visit yields no UdfParamDefinitionNode is left out of
                    // Parameters.
                    if(visitor.Visit(param) is UdfParamDefinitionNode paramNode) parameters.Add(paramNode);
                }
            }
            Parameters = parameters;

            // Add parameters as variables
            Visitor.PushVariableScope();

            // Names are compared case-insensitively and passed to the default-expression scope.
            var parameterNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            bool hasDefaults = false;
            foreach(var node in Parameters)
            {
                if(!string.IsNullOrEmpty(node.Parameter?.Name)) parameterNames.Add(node.Parameter.Name);
                if(node.Parameter?.DefaultExpressionCst != null) hasDefaults = true;
            }

            // The extra scope is pushed only when at least one parameter has a default, and it is
            // popped after all defaults are visited.
            if(hasDefaults) visitor.PushUdfDefaultExpressionScope(parameterNames);

            foreach(var node in Parameters)
            {
                if(node.Parameter?.DefaultExpressionCst is DaxParser.ExprContext defaultContext)
                {
                    var spec = node.Parameter.ParamSpec;
                    // Defaults of the Expr kind are visited with errors suppressed; other kinds
                    // report errors normally. Either way, ValidateUdfDefault then checks the
                    // result against the parameter's spec.
                    if(spec.Kind == EvalKind.Expr)
                    {
                        visitor.SuppressErrors();
                        node.DefaultExpression = visitor.Visit(defaultContext);
                        visitor.ResumeErrors();
                    }
                    else
                    {
                        node.DefaultExpression = visitor.Visit(defaultContext);
                    }
                    UdfParamAbstract.ValidateUdfDefault(visitor, node.Parameter.Name, spec, node.DefaultExpression, defaultContext);
                }
            }

            if(hasDefaults) visitor.PopUdfDefaultExpressionScope();

            // Parameters become variables only after all defaults are evaluated. A failed
            // AddVariable reports a duplicate, and only a successfully added name is checked
            // against model table names.
            foreach(var node in Parameters)
            {
                if(Visitor.AddVariable(node.Parameter!, out _))
                {
                    if(visitor.Model.Tables.ContainsName(node.Parameter!.Name)) visitor.Warning(Warnings.ParamSameNameAsTable, node.Context, node.Parameter.Name);
                }
                else visitor.SemanticError(SemanticErrors.DuplicateParameter, node.Context, node.Parameter!.Name);
            }

            // The body is visited while the parameter scope is still pushed, so parameter names
            // resolve as variables, and the scope is popped afterwards.
            Body = Visitor.Visit(context.expr());
            Result = Body.Result;

            // Restore variable scope to previous state
            Visitor.PopVariableScope();
        }
    }

    public class UdfParamDefinitionNode : DaxNode<DaxParser.UdfParamContext>
    {
        public UdfParamAbstract? Parameter { get; private set; }
        public DaxBaseNode? DefaultExpression { get; internal set; }
        /// <summary>
        /// A parameter without a default expression has no children and counts as a leaf.
        /// </summary>
        public override bool IsLeaf => DefaultExpression == null;

        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                if(DefaultExpression != null)
                    yield return DefaultExpression;
            }
        }

        internal override void Accept(DaxVisitor visitor, DaxParser.UdfParamContext context)
        {
            Parameter = new UdfParamAbstract(visitor, context) { DeclaringNode = this };
            // The name is rejected if either its text or its first token type is not a valid
            // variable name.
            if(!NameHelper.IsValidVariableName(Parameter.Name) || !NameHelper.IsValidVariableToken(context.Start.Type)) visitor.SemanticError(SemanticErrors.InvalidParameterName, context.tableOrVariable(), Parameter.Name);
            // Every parameter node gets the same unknown-table result, whatever its declared spec.
            Result = DaxResult.UnknownTable;
        }
    }

}
