using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast;

/// <summary>
/// NONVISUAL, which marks a filter of SUMMARIZECOLUMNS as not affecting its measures' totals.
/// </summary>
public class NonVisualNode : FunctionNode
{
    internal override void Accept(DaxVisitor visitor, DaxParser.FunctionExprContext context)
    {
        if (!visitor.CurrentRule.AllowNonVisual)
            visitor.SemanticError(SemanticErrors.OnlyTopLevelFilterArg3, context, FunctionName);

        AssertArgs(1, 1);
        Result = ArgCount == 0 ? DaxResult.UnknownTable : VisitFilterArgInternal(0).Result;
    }
}
