/*
 * Records whether a statically evaluated expression has a result and whether it failed. Blank and
 * Error are shared instances that both have a null Result, so IsBlank is true for both and only
 * HasError tells them apart.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Ast.Visitor;

using DaxResult = Dax.Analyzer.Parser.DaxResult;

namespace Dax.Analyzer.Ast;

internal class StaticExpressionInfo
{
    public DaxResult? Result { get; private set; }

    public bool HasError { get; private set; }

    public StaticExpressionInfo(DaxResult? result, bool hasError)
    {
        Result = result;
        HasError = hasError;
    }

    public bool IsBlank => Result == null;
    public static StaticExpressionInfo Blank { get; } = new(null, false);
    public static StaticExpressionInfo Error { get; } = new(null, true);
}
