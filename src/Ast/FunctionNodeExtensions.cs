/*
 * Finds the first argument position not yet visited, meaning the first null slot in Args.
 */
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Ast
{
  internal static class FunctionNodeExtensions
  {
    public static int GetCurrentArgIndex(this FunctionNode functionNode)
    {
      return functionNode.Args.FirstIndexOf(a => a == null);
    }
  }
}
