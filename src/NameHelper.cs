using Dax.Analyzer.Util;

namespace Dax.Analyzer;

/// <summary>
/// Checks names given to variables and UDF parameters: a letter or underscore first, then letters,
/// digits or underscores, and no reserved word.
/// </summary>
internal static class NameHelper
{
    public static bool IsValidVariableName(string name) =>
        !string.IsNullOrEmpty(name)
        && (char.IsLetter(name[0]) || name[0] == '_')
        && name.All(c => char.IsLetterOrDigit(c) || c == '_')
        && !KeywordMetadata.ReservedWords.Contains(name)
        && !KeywordMetadata.ReservedWordsNotAllowedAsVariables.Contains(name);

    /// <summary>
    /// Unquoted identifiers and keywords are accepted (the name check sorts out the keywords);
    /// quoted names and DDL property tokens are not.
    /// </summary>
    public static bool IsValidVariableToken(int tokenType) =>
        tokenType is DaxToken.TABLE_OR_VARIABLE or (> DaxToken.Z__FIRSTKEYWORD__ and < DaxToken.Z__LASTKEYWORD__);
}
