/*
 * Holds message text for parser failures; two entries are format strings with a {0} slot filled at
 * formatting time, and the other two are fixed.
 */
namespace Dax.Analyzer.Parser
{
    internal static class ParserErrors
    {
        public const string UdfParamTypeHintError = "The user-defined function parameter type hint '{0}' is invalid."; // hint
        public const string EndOfInputReached = "End of input reached.";
        public const string SyntaxErrorNear = "Syntax error near {0}";
        public const string InvalidUdfBodySyntax = "Invalid syntax for the user-defined function.";
    }
}
