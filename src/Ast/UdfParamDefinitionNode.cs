/*
 * Provides tooltip text for UDF parameter definitions and the node that stands for a
 * pass-by-reference parameter inside a function body. When the parameter is bound by an
 * invocation, the node re-visits the caller's argument in the caller's scope and takes its result.
 * Without a binding, it builds a placeholder result from the declared parameter spec. The tooltip
 * helpers prefer a comment written next to the parameter and fall back to text built from its
 * spec.
 */
using System.Collections.Generic;

using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

using static Dax.Analyzer.Internal.DaxParser;
using static Dax.Analyzer.UdfParamAbstract;
using static Dax.Analyzer.Parser.DaxResult;
using System.Linq;
using System;

namespace Dax.Analyzer.Ast
{
    public static class UdfParamDefinitionNodeExtension
    {
        private const string PARENTHESES_FORMAT = "({0})";
        private const string SPACE = " ";

        /// <summary>
        /// True when the node itself or any ancestor carries a ParamRefNode or is a
        /// pass-by-reference parameter node.
        /// </summary>
        public static bool IsPartOfExpressionParam(this DaxBaseNode node) => node.GetAncestorsAndSelf().Any(n => n.ParamRefNode != null || n is UdfParamPassByRefNode);
        public static string GetTooltipTitle(this UdfParamDefinitionNode udfParam)
        {
            UdfParamAbstract param = udfParam.Parameter;
            // A parameter without any spec is shown with its name and the pass-by-value label;
            // otherwise its name is followed by the spec description.
            return param.ExactParamSpec.IsNotSpecified
                ? $"{param.Name} ({Strings.PassByValue})"
                : $"{param.Name}: {GetParamSpecDescription(udfParam)}";
        }

        private static string GetParamSpecDescription(UdfParamDefinitionNode udfParam)
        {
            UdfParamAbstract param = udfParam.Parameter;
            // Each specified part is followed by a space and unspecified parts are dropped; for
            // example, type Scalar with subtype Numeric and no kind, passed by value, gives
            // "Scalar Numeric (" plus the pass-by-value label and ")".
            return $"{(param.ExactParamSpec.Type == ParamType.NotSpecified ? "" : param.ExactParamSpec.Type + SPACE)}"
                + $"{(param.ExactParamSpec.SubType == ParamSubType.NotSpecified ? "" : param.ExactParamSpec.SubType + SPACE)}"
                + $"{(param.ExactParamSpec.Kind == EvalKind.NotSpecified ? "" : param.ExactParamSpec.Kind + SPACE)}"
                + string.Format(PARENTHESES_FORMAT, param.PassByRef ? Strings.PassByReference : Strings.PassByValue);
        }
        public static string GetTooltipDescription(this UdfParamDefinitionNode udfParam, IReadOnlyList<IToken> tokens, bool useParamSpecIfNull = false)
        {
            // A comment at the end of the parameter's line takes precedence over a comment placed
            // before it.
            string? text = DaxParserHelper.GetLineEndComment(tokens, udfParam) ?? DaxParserHelper.GetCommentBefore(tokens, udfParam);
            return text
                ?? (useParamSpecIfNull
                    ? ((udfParam.Parameter.ExactParamSpec.IsNotSpecified ? Strings.UDFParameter + SPACE : "") + GetParamSpecDescription(udfParam))
                    : Strings.UDFParameter);
        }
    }

    public class UdfParamPassByRefNode : DaxNode<TableOrVariableContext>
    {
        /// <summary>
        /// Not a leaf because, once visited, it holds the referenced expression as its child.
        /// </summary>
        public override bool IsLeaf => false;
        public UdfParamAbstract Param { get; }
        public DaxBaseNode? RefExpression { get; internal set; }

        internal UdfParamPassByRefNode(UdfParamAbstract param)
        {
            Param = param;
        }

        public override IEnumerable<DaxBaseNode> Children
        {
            get
            {
                if (RefExpression != null)
                {
                    yield return RefExpression;
                }
            }
        }

        internal override void Accept(DaxVisitor visitor, TableOrVariableContext context)
        {
            // A UdfParamVariable means the parameter was bound by an invocation; any other
            // parameter is seen without a call.
            if (Param is UdfParamVariable var)
            {
                if (var.CstExpression == null)
                {
                    // Without an argument the parameter is treated as an unknown column reference.
                    Result = TableFactory.Column(new DaxColumn(Param));
                    return;
                }

                // The argument is resolved against the caller's scope, not the function's
                // parameters, and the UDF scope is restored right after so the rest of the body
                // resolves normally.
                visitor.RestorePreUdfScope();
                RefExpression = visitor.Visit(var.CstExpression);
                visitor.RestoreUdfScope();

                // On an invalid argument the result expected by the declared parameter is used.
                if (var.Validation.Status == ValidationStatus.Invalid)
                {
                    // Uses the expected result so that later checks in the body see the declared
                    // shape instead of the argument's wrong one.
                    Result = var.Validation.GetExpectedResult();
                    return;
                }
                Result = RefExpression.Result;
            }
            else
            {
                // The placeholder node keeps Children non-empty even though no argument exists.
                RefExpression = new UnknownNode(visitor, Param.Context);
                // Register the reference parameter as a scalar predicate column of the active filter rule.
                if (visitor.CurrentFilterRule is not null
                    && Param.ParamSpec.Type is ParamType.AnyRef or ParamType.ColumnRef)
                {
                    // The column is named after the parameter, and its data type comes from the
                    // subtype, falling back to Variant.
                    visitor.CurrentFilterRule.AddScalarPredicateColumn(new DaxColumn(
                        Param.Name,
                        Param.ParamSpec.SubType.TryGetDataType(out Tabular.DataType paramDataType) ? paramDataType : Tabular.DataType.Variant));
                }
                // Column and measure references yield a scalar Variant, anything else an unknown column.
                Result = Param.ParamSpec.Type is ParamType.ColumnRef or ParamType.MeasureRef
                    ? DaxResult.ScalarFactory.FromType(Tabular.DataType.Variant)
                    : TableFactory.Column(new DaxColumn(Param));
            }
        }
    }

    /// <summary>
    /// Positional record, so two instances are equal only when all five members are equal.
    /// </summary>
    internal record ColumnRefNodeCombined(bool IsPhysical, bool IsQualified, DaxColumn Column, DaxResult Result, ParserRuleContext Context);
}
