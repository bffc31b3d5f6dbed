/*
 * Groups a user-defined function's parse context with its model function or its declaration.
 * FunctionName prefers the model function's name.
 */
using Microsoft.AnalysisServices.Tabular;
using DaxParser = Dax.Analyzer.Internal.DaxParser;

namespace Dax.Analyzer.Ast.Visitor;

internal record UdfDetails(DaxParser.UdfExprContext UdfCst, Function Udf, IUdfDeclarationNode UdfDeclarationNode)
{
    public string FunctionName => Udf?.Name ?? UdfDeclarationNode?.FunctionName;
}
