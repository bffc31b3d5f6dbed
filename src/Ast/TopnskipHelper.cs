/*
 * Decides whether a table expression may be the table argument of TOPNSKIP and returns an error
 * message when it may not. Without row skipping only a table result is required. With skipping,
 * every column must map to a model column, and the function calls inspected must be SELECTCOLUMNS,
 * CALCULATETABLE, or ALL over a table reference; RecursivelyCheckTopnskipConditions applies this
 * through variable references as well.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Parser;
using System;
using System.ComponentModel;
using System.Linq;

namespace Dax.Analyzer.Ast
{
  [Localizable(false)]
  public static class TopnskipHelper
  {
    private static DaxFunction[] allowedFuncs =
    {
      DaxFunction.SELECTCOLUMNS,
      DaxFunction.CALCULATETABLE,
      DaxFunction.ALL
    };

    public static bool ValidTopnskipTableExpression(DaxBaseNode tableExpr, bool skipRows, bool ignoreContextTransitions, out string errorMessage)
    {
      if (!tableExpr.Result.IsTable)
      {
        // The message names TOPNSKIP and argument position 3.
        errorMessage = string.Format(SemanticErrors.MissingTableExprArg, "TOPNSKIP", 3 /*argindex*/);
        return false;
      }
      if (skipRows)
      {
        if (tableExpr.Result.Columns.Any(c => c.TomColumn == null))
        {
          errorMessage = SemanticErrors.TopNSkipTableArg;
          return false;
        }
        // Set before the scan so every later false return carries this message.
        errorMessage = SemanticErrors.TopNSkipNotSupported;
        foreach (var n in tableExpr.Bfs((n, x) => n is FunctionNode && x == 0))
        {
          if (n is FunctionNode fn)
          {
            if (Array.IndexOf(allowedFuncs, fn.Function) < 0) return false;
            if (fn.Function == DaxFunction.ALL && !UdfTypeHelper.IsTableRef(fn.Args[0])) return false;
          }
        }
        if (!RecursivelyCheckTopnskipConditions(tableExpr, ignoreContextTransitions)) return false;
      }

      errorMessage = null;
      return true;
    }

    /// <summary>
    /// Walks every descendant and follows each resolved variable reference into its defining
    /// expression. A variable block fails the check, and so does a context transition with row
    /// contexts unless ignoreContextTransitions is set.
    /// </summary>
    private static bool RecursivelyCheckTopnskipConditions(DaxBaseNode node, bool ignoreContextTransitions)
    {
      foreach (var c in node.Bfs(false))
      {
        if (c is FunctionNode fn && fn.ArgIndex == -1)
        {
          if (Array.IndexOf(allowedFuncs, fn.Function) < 0) return false;
          if (fn.Function == DaxFunction.ALL && !UdfTypeHelper.IsTableRef(fn.Args[0])) return false;
        }
        if (c is VariableRefNode varNode && varNode.Variable != null)
        {
          if (!RecursivelyCheckTopnskipConditions(varNode.Variable.Expression, ignoreContextTransitions)) return false;
        }
        if (c is VariableDeclarationBlockNode) return false;
        if (!ignoreContextTransitions)
        {
          var ct = c.EvaluationContext.GetLastContextTransition();
          if (ct != null && ct.TransitionedRowContexts.Any())
            return false;
        }
      }
      return true;
    }
  }
}
