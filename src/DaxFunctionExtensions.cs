/*
 * Maps between DAX function enum values and parser tokens through the DaxMetadata lookups. GetName
 * reads a function's name from DaxMetadata.Functions. The token methods accept only unquoted
 * identifiers and look up their text in DaxMetadata.FunctionNames.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;

namespace Dax.Analyzer {
    public static class DaxFunctionExtensions {
        public static string GetName(this DaxFunction function) => DaxMetadata.Functions[function].Name;

        private static DaxFunction GetFunction(string functionName) {
            DaxMetadata.FunctionNames.TryGetValue(functionName, out var function);
            // A name missing from FunctionNames leaves function null, so the result falls back to
            // DaxFunction.Unknown.
            return function?.Token ?? DaxFunction.Unknown;
        }

        public static DaxFunction GetFunction(this IToken token) =>
            token.IsUnquotedIdentifier() ? GetFunction(token.Text) : DaxFunction.Unknown;

        public static bool IsFunction(this IToken token) =>
            token.IsUnquotedIdentifier() && DaxMetadata.FunctionNames.ContainsKey(token.Text);

        public static bool TryGetFunction(this IToken token, out DaxFunction function) {
            if (token.IsUnquotedIdentifier() && DaxMetadata.FunctionNames.TryGetValue(token.Text, out var func)) {
                function = func.Token;
                return true;
            }

            function = DaxFunction.Unknown;
            return false;
        }

        /// <summary>
        /// True only when the token names a known function whose Token equals expectedFunction; any
        /// other token gives false.
        /// </summary>
        public static bool IsFunction(this IToken token, DaxFunction expectedFunction) =>
            token.IsUnquotedIdentifier() && DaxMetadata.FunctionNames.TryGetValue(token.Text, out var value) && value.Token == expectedFunction;
        
    }
}
