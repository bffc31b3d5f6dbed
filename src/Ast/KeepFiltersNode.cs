using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast;

/// <summary>
/// KEEPFILTERS, which makes its filter add to the existing filters instead of replacing them.
/// </summary>
public class KeepFiltersNode : FunctionNode
{
    internal override void Accept(DaxVisitor visitor, DaxParser.FunctionExprContext context)
    {
        if (!visitor.CurrentRule.AllowKeepFilters)
            visitor.SemanticError(SemanticErrors.OnlyTopLevelFilterArg2, context, FunctionName);

        AssertArgs(1, 1);
        if (ArgCount == 0)
        {
            Result = DaxResult.UnknownTable;
            return;
        }

        // A predicate stays scalar here; the filter argument around it turns it into its columns.
        var filter = VisitArg(0);
        Result = filter.Result.IsTable ? DaxResult.TableFactory.Table(filter.Result) : filter.Result;
        Result.FilterType = ResultFilterType.KeepFilters;
    }
}
