/*
 * Positional record tying a parameter token and its index to its function and name.
 */
using Antlr4.Runtime;

namespace Dax.Analyzer.Parser
{
    public record ParamInfo(IToken ParamToken, int ParamIndex, DaxFunction Function, string FunctionName);
}
