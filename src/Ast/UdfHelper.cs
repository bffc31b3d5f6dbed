/*
 * Turns user-defined function nodes into FunctionMetadata and validates function names.
 * Document-scoped functions are collected from a query root's function declarations or a DDL
 * root's function objects, skipping any that have errors. A function's description comes from the
 * comment just before its definition, then from a comment before its declaring node, then from the
 * generic UdfDescription text. The return kind is mapped from the inferred result. Model functions
 * are first analyzed semantically and then tokenized so that comments can be found.
 */
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Ast
{
    public static class UdfHelper
    {
        public const string UdfDescription = "User-Defined Function";

        /// <summary>
        /// Allows '$' only as the first character, plus '_', '.' and ASCII letters and digits
        /// anywhere. For example, "$x.y" is valid, while "a$b" fails with '$' and "my fn" fails
        /// with ' '. A null or blank name fails and leaves violatingCharacter null.
        /// </summary>
        public static bool IsValidUdfName(string name, out char? violatingCharacter)
        {
            violatingCharacter = null;
            if(string.IsNullOrWhiteSpace(name)) return false;
            bool mustBeDollar = true;
            foreach(var c in name)
            {
                if(c == '$' && mustBeDollar || c == '_' || c == '.' || char.IsAsciiLetterOrDigit(c))
                {
                    mustBeDollar = false;
                }
                else
                {
                    violatingCharacter = c;
                    return false;
                }
            }

            return true;
        }

        public static FunctionMetadata GetMetadata(this IUdfDeclarationNode udfDeclarationNode, IReadOnlyList<IToken> tokens) => GetMetadata(udfDeclarationNode.FunctionName, udfDeclarationNode.Definition, tokens);

        /// <summary>
        /// Root types other than QueryNode and DdlNode yield nothing.
        /// </summary>
        public static IEnumerable<FunctionMetadata> GetDocumentScopedUDFs(DaxBaseNode root, IReadOnlyList<IToken> tokens)
        {
            if (root is QueryNode queryNode)
            {
                foreach(var func in queryNode.FunctionDeclarations.Where(func => !func.HasError && func.Definition is not null && !func.Definition.HasError))
                {
                    yield return func.GetMetadata(tokens);
                }
            }
            else if(root is DdlNode ddlNode)
            {
                foreach(var func in ddlNode.Objects.OfType<DdlUdfNode>().Where(func => !func.HasError && func.Definition is not null && !func.Definition.HasError))
                {
                    yield return func.GetMetadata(tokens);
                }
            }
        }

        public static FunctionMetadata GetMetadata(string functionName, UdfDefinitionNode definition, IReadOnlyList<IToken> tokens)
        {
            string? parentComment = null;
            // A comment before the parent is used only when the parent is a declaration node, and
            // a comment directly before the definition takes precedence.
            if (definition.Parent is IUdfDeclarationNode)
                parentComment = DaxParserHelper.GetCommentBefore(tokens, definition.Parent);
            string? comment = DaxParserHelper.GetCommentBefore(tokens, definition) ?? parentComment;
            // VisualCalculationOnly is true only when the mode was latched to Visual. HasError
            // checks the whole definition subtree, and a parameter is optional when it has a
            // default.
            return new FunctionMetadata()
            {
                Name = functionName,
                Description = comment ?? UdfDescription,
                Returns = GetReturnValueFromResult(definition.Result),
                VisualCalculationOnly = definition.VisualCalculationMode == VisualCalculationMode.Visual,
                HasError = HasErrorInSubtree(definition),
                Parameters = [.. definition.Parameters.Select(p => new UdfParameterMetadata()
                {
                    Name = p.Parameter.Name,
                    Description = p.GetTooltipDescription(tokens, true),
                    Spec = p.Parameter.ParamSpec,
                    Optional = p.Parameter.HasDefault,
                })],
            };
        }

        /// <summary>
        /// Depth-first search that stops at the first node reporting an error.
        /// </summary>
        private static bool HasErrorInSubtree(DaxBaseNode? node)
        {
            if(node == null) return false;
            if(node.HasError) return true;

            foreach(var child in node.Children)
            {
                if(HasErrorInSubtree(child)) return true;
            }

            return false;
        }

        private static ReturnValue GetReturnValueFromResult(DaxResult result)
        {
            // A result that is both scalar and table, or neither, maps to TableOrScalar. A table
            // with exactly one column maps to SingleColumnTable, and scalar types without a case
            // map to AnyScalar.
            if(result.IsScalar && result.IsTable) return ReturnValue.TableOrScalar;
            if(result.IsTable) return result.Columns.Count == 1 ? ReturnValue.SingleColumnTable : ReturnValue.Table;
            if(result.IsScalar)
            {
                return result.DataType switch
                {
                    DataType.Boolean => ReturnValue.Boolean,
                    DataType.DateTime => ReturnValue.DateTime,
                    DataType.Decimal => ReturnValue.Decimal,
                    DataType.Double => ReturnValue.Double,
                    DataType.Int64 => ReturnValue.Integer,
                    DataType.String => ReturnValue.String,
                    DataType.Variant => ReturnValue.Variant,
                    _ => ReturnValue.AnyScalar
                };
            }

            return ReturnValue.TableOrScalar;
        }

        public static FunctionMetadata? GetMetadata(this Microsoft.AnalysisServices.Tabular.Function udf, ISemanticAnalyzer semanticAnalyzer)
        {
            // Returns null when the analysis does not produce a UdfDefinitionNode. Otherwise the
            // expression is re-tokenized with the US locale, keeping comments, so descriptions can
            // be read from it.
            if(semanticAnalyzer.GetSemanticAnalysis(new ReferencingObject(udf)).SemanticTree is UdfDefinitionNode tree)
            {
                var tokenList = AstHelper.Tokenize(udf.Expression, DaxLocale.US, true);
                var metadata = GetMetadata(udf.Name, tree, tokenList);
                // The model description is used only when the metadata has no description of its own.
                if((string.IsNullOrEmpty(metadata.Description) || metadata.Description == UdfDescription) && !string.IsNullOrEmpty(udf.Description)) metadata.Description = udf.Description;
                return metadata;

            }
            return null;
        }
    }
}
