using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Util;
using System.ComponentModel;

namespace Dax.Analyzer.Parser;

/// <summary>
/// Helper class for parsing DAX expressions and tokenizing them.
/// </summary>
[Localizable(false)]
public static class DaxParserHelper
{
    /// <summary>
    /// Helper method to tokenize a DAX expression.
    /// </summary>
    /// <param name="dax"></param>
    /// <param name="errorCollection"></param>
    /// <returns>The list of tokens</returns>
    public static IList<IToken> Tokenize(string dax, List<SyntaxError> errorCollection, DaxLocale locale = DaxLocale.US)
    {
        // The listener writes straight into the caller's list, so lexer errors accumulate there
        // even though only tokens are returned.
        var errListener = new CollectErrorListener(errorCollection);
        var lexer = CreateLexer(dax, errListener, locale);
        return lexer.GetAllTokens();
    }

    /// <summary>
    /// Create a new lexer with a custom error listener.
    /// </summary>
    /// <param name="dax">DAX code</param>
    /// <param name="errorListener">Error listener</param>
    /// <param name="locale">DAX locale to use (decimal separator setting)</param>
    /// <returns>New instance of <see cref="DaxLexer"/></returns>
    public static DaxLexer CreateLexer(string dax, IAntlrErrorListener<int> errorListener, DaxLocale locale = DaxLocale.US)
    {
        // A null expression is lexed as empty text, so callers get an empty token list instead of
        // an exception.
        var inputStream = new DaxCharStream(dax ?? string.Empty);
        DaxLexer lexer = new(inputStream, locale);
        // Without this, lexer errors would also be printed to the console by the default Antlr
        // listener.
        lexer.RemoveErrorListeners();  // remove ConsoleErrorListener
        lexer.AddErrorListener(errorListener);  // add ours
        return lexer;
    }

    /// <summary>
    /// Create a new parser with a custom error listener and error strategy.
    /// </summary>
    /// <param name="dax">DAX code</param>
    /// <param name="errorCollection">Error collection to add syntax errors to</param>
    /// <param name="locale">DAX locale to use (decimal separator setting)</param>
    /// <returns>New instance of <see cref="DaxParser"/></returns>
    public static DaxParser CreateParser(string dax, List<SyntaxError> errorCollection, DaxLocale locale = DaxLocale.US)
    {
        var errListener = new CollectErrorListener(errorCollection);
        // The lexer and the parser share one listener, so lexing and parsing errors end up in the
        // same list, in the order they are raised.
        var tokenStream = new CommonTokenStream(CreateLexer(dax, errListener, locale));
        // The custom error strategy must be set before any rule method is called, because recovery
        // during parsing goes through it.
        DaxParser parser = new(tokenStream)
        {
            ErrorHandler = new DaxErrorStrategy()
        };

        parser.RemoveErrorListeners(); // remove ConsoleErrorListener
        parser.AddErrorListener(errListener); // add ours

        return parser;
    }

    /// <summary>
    /// Get the closest non whitespace token to the left of the char index.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="charIndex">Char position</param>
    /// <returns></returns>
    public static IToken GetNonWsTokenBefore(IReadOnlyList<IToken> tokens, int charIndex)
    {
        // A cursor at 0 has nothing to its left, and an empty token list has nothing at all, so
        // both return the not-found sentinel.
        if (charIndex <= 0 || tokens.Count == 0)
            return NotFoundToken.Instance;

        // The search uses the char just before the cursor, so a token that ends right at the
        // cursor counts as "before" it. For example, with "SUM(" and the cursor at 4, the search
        // looks at char 3, which is "(".
        var searchToken = new SearchToken(charIndex - 1);
        var tokenIndex = tokens.BinarySearch(searchToken, TokenComparer.Default);
        // If no token covers that char (for example, the cursor is past the end of the text), the
        // search starts from the last token.
        if (tokenIndex < 0)
            tokenIndex = tokens.Count - 1;

        for (var i = tokenIndex; i >= 0; i--)
        {
            var token = tokens[i];
            if (token.Channel == TokenChannel.Default)
                return token;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Get the closest non whitespace token to the right of the char index.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="charIndex">Char position</param>
    /// <returns></returns>
    public static IToken GetNonWsTokenAfter(IReadOnlyList<IToken> tokens, int charIndex)
    {
        if (charIndex <= 0 || tokens.Count == 0)
            return NotFoundToken.Instance;

        // This starts from the token covering the char before the cursor, like
        // GetNonWsTokenBefore, so that token itself can be returned if it is on the default
        // channel.
        var searchToken = new SearchToken(charIndex - 1);
        var tokenIndex = tokens.BinarySearch(searchToken, TokenComparer.Default);
        if (tokenIndex < 0)
            tokenIndex = tokens.Count - 1;

        for (var i = tokenIndex; i < tokens.Count; i++)
        {
            var token = tokens[i];
            if (token.Channel == TokenChannel.Default)
                return token;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Get the non whitespace token to the left of the token.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="currentTokenIndex">Index of token</param>
    /// <returns></returns>
    public static IToken GetPrevNonWhitespace(IReadOnlyList<IToken> tokens, int currentTokenIndex)
    {
        var prevIndex = GetPrevNonWhitespaceIndex(tokens, currentTokenIndex);
        if (prevIndex < 0) return NotFoundToken.Instance;
        return tokens[prevIndex];
    }

    /// <summary>
    /// Check if this token is the first on its row.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <returns></returns>
    public static bool IsFirstOnLine(this IToken token, IReadOnlyList<IToken> tokens)
    {
        var prevToken = token.GetPrevInclComments(tokens);
        // When there is no previous token, the sentinel's Line of -1 makes any real token count as
        // first on its line.
        return token.Line > prevToken.Line;
    }

    /// <summary>
    /// Get the token to the left of this token, including comments.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <returns></returns>
    public static IToken GetPrevInclComments(this IToken token, IReadOnlyList<IToken> tokens)
    {
        // If the token has no index (the sentinel's index is -1), the loop starts below zero and
        // falls through to not-found. Math.Min keeps an index past the list from being used as the
        // start.
        for (var i = Math.Min(token.TokenIndex - 1, tokens.Count); i >= 0; i--)
        {
            var prevToken = tokens[i];
            // Only hidden tokens are skipped, so comment tokens count as the previous token here.
            if (prevToken.Channel != TokenChannel.Hidden)
                return prevToken;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Get the non whitespace token to the left of this token.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <returns></returns>
    public static IToken GetPrev(this IToken token, IReadOnlyList<IToken> tokens)
    {
        for (var i = Math.Min(token.TokenIndex - 1, tokens.Count); i >= 0; i--)
        {
            var prevToken = tokens[i];
            if (prevToken.Channel == TokenChannel.Default)
                return prevToken;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Get the non whitespace token to the right of this token.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <returns></returns>
    public static IToken GetNext(this IToken token, IReadOnlyList<IToken> tokens)
    {
        // Math.Max keeps a sentinel's index of -1 from turning into a negative start. A sentinel
        // then scans from the first token.
        for (var i = Math.Max(token.TokenIndex + 1, 0); i < tokens.Count; i++)
        {
            var nextToken = tokens[i];
            if (nextToken.Channel == TokenChannel.Default)
                return nextToken;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Check if it's a full column reference surrounded by brackets.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <returns></returns>
    public static bool IsFullColumnRef(this IToken token, IReadOnlyList<IToken> tokens)
    {
        return token.IsMaybeTableRef() && token.GetNext(tokens).Type == 124;
    }

    /// <summary>
    /// Walk the token list backwards from the given token until a token of the search type is encountered.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <param name="searchType">Token types to search for</param>
    /// <param name="stopSearchTypes">Token types to stop searching at</param>
    /// <returns></returns>
    public static IToken GetPrevOfType(this IToken token, IReadOnlyList<IToken> tokens, 
        int[] searchType, int[] stopSearchTypes)
    {
        for (var i = Math.Min(token.TokenIndex - 1, tokens.Count); i >= 0; i--)
        {
            var prevToken = tokens[i];
            if (searchType.Contains(prevToken.Type))
                return prevToken;
            if (stopSearchTypes.Contains(prevToken.Type))
                break;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Walk the token list backwards from the given token until a token of the search type is encountered.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <param name="searchType">Token type to search for</param>
    /// <param name="stopSearchType">Token type to stop searching at</param>
    /// <returns></returns>
    public static IToken GetPrevOfType(this IToken token, IReadOnlyList<IToken> tokens,
        int searchType, int stopSearchType = -1)
    {
        for (var i = Math.Min(token.TokenIndex - 1, tokens.Count); i >= 0; i--)
        {
            var prevToken = tokens[i];
            if (searchType == prevToken.Type)
                return prevToken;
            if (stopSearchType == prevToken.Type)
                break;
        }

        return NotFoundToken.Instance;
    }

    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    public static ParamInfo GetParamInfo(this IToken token, IReadOnlyList<IToken> tokens)
    {
        // Nesting is tracked by walking backwards: a closing paren raises the depth and an opening
        // paren lowers it. Commas count as separators only at depth zero.
        var parenCounter = 0;
        var bracketCounter = 0;
        var paramIndex = 0;

        var lookForFunction = false;

        // Worked example: in "F(a, G(b, c), d" with the token at d, the scan meets ",", which
        // makes the index 1. It then passes ")" (depth 1) and skips the inner comma, comes back to
        // depth 0 at "G(", meets "," (index 2), and reaches "F(" at depth -1. The result is
        // parameter 2 of F.
        for (var i = token.TokenIndex - 1; i >= 0; i--)
        {
            var prevToken = tokens[i];
            if (prevToken.Channel == TokenChannel.Default)
            {
                if (lookForFunction)
                {
                    // Only an unquoted identifier right before the opening paren can name a
                    // function. Anything else, like a bare grouping paren, gives up with index -1.
                    if (!prevToken.IsUnquotedIdentifier())
                        break;
                    return new ParamInfo(token, paramIndex, prevToken.GetFunction(), prevToken.Text);
                }

                if (prevToken.Type == DaxParser.RPAREN)
                {
                    parenCounter++;
                }
                else if (prevToken.Type == DaxParser.LPAREN)
                {
                    parenCounter--;
                    // Reaching depth -1 means this is the opening paren of the enclosing call. The
                    // bracket counter must also be zero, so that a paren inside the other bracket
                    // pair is not taken for it.
                    if (parenCounter == -1 && bracketCounter == 0)
                    {
                        // Now we can look for preceding function
                        lookForFunction = true;
                    }
                }
                else if (prevToken.Type == 128)
                {
                    bracketCounter++;
                }
                else if (prevToken.Type == 127)
                {
                    bracketCounter--;
                }
                else if (prevToken.Type == DaxParser.COMMA && parenCounter == 0 && bracketCounter == 0)
                {
                    paramIndex++;
                }
            }
        }

        // No enclosing call was found. ParamIndex -1 is the marker that callers test with
        // ParamIndex >= 0.
        return new ParamInfo(token, -1, DaxFunction.Unknown, null);
    }

    /// <summary>
    /// Walk the token list backwards from the given token until a token of the search type is encountered.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <param name="searchType">Token type to search for</param>
    /// <param name="stopSearchType">Token type to stop searching at</param>
    /// <param name="result">The matching token</param>
    public static bool IsPrevOfType(this IToken token, IReadOnlyList<IToken> tokens,
        int searchType, int stopSearchType, out IToken result)
    {
        result = GetPrevOfType(token, tokens, searchType, stopSearchType);
        // The sentinel's Type is -1, so this is false when the search hits a stop type or runs out
        // of tokens.
        return result.Type == searchType;
    }

    /// <summary>
    /// Walk the token list backwards from the given token until a token of the search type is encountered.
    /// </summary>
    /// <param name="token">Token to check</param>
    /// <param name="tokens">Token stream</param>
    /// <param name="searchType">Token type to search for</param>
    /// <param name="stopSearchTypes">Token type to stop searching at</param>
    /// <returns></returns>
    public static IToken GetPrevOfType(this IToken token, IReadOnlyList<IToken> tokens,
        int searchType, int[] stopSearchTypes)
    {
        for (var i = Math.Min(token.TokenIndex - 1, tokens.Count); i >= 0; i--)
        {
            var prevToken = tokens[i];
            if (searchType == prevToken.Type)
                return prevToken;
            if (stopSearchTypes.Contains(prevToken.Type))
                break;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Get the non whitespace token to the left of the token.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="currentTokenIndex">Index of token</param>
    /// <returns></returns>
    public static int GetPrevNonWhitespaceIndex(IReadOnlyList<IToken> tokens, int currentTokenIndex)
    {
        var prevIndex = currentTokenIndex - 1;
        // The index is checked against zero before the list is read, so a currentTokenIndex of 0
        // or less returns -1 without touching the list.
        while (prevIndex >= 0 && tokens[prevIndex].Channel != TokenChannel.Default)
        {
            prevIndex--;
        }

        if (prevIndex >= 0 && prevIndex < tokens.Count)
            return prevIndex;
        return -1;
    }

    /// <summary>
    /// Get the non whitespace token to the right of the token.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="currentTokenIndex">Index of token</param>
    /// <returns></returns>
    public static IToken GetNextNonWhitespace(IReadOnlyList<IToken> tokens, int currentTokenIndex)
    {
        var nextIndex = GetNextNonWhitespaceIndex(tokens, currentTokenIndex);
        if (nextIndex < 0) return NotFoundToken.Instance;
        return tokens[nextIndex];
    }

    /// <summary>
    /// Get the non whitespace token to the right of the token.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="currentTokenIndex">Index of token</param>
    /// <returns></returns>
    public static int GetNextNonWhitespaceIndex(IReadOnlyList<IToken> tokens, int currentTokenIndex)
    {
        var nextIndex = currentTokenIndex + 1;
        // The lower bound guards against a negative currentTokenIndex below -1. Running past the
        // end returns -1.
        while (nextIndex >= 0 && nextIndex < tokens.Count && tokens[nextIndex].Channel != TokenChannel.Default)
        {
            nextIndex++;
        }

        if (nextIndex >= 0 && nextIndex < tokens.Count)
            return nextIndex;
        return -1;
    }

    /// <summary>
    /// Helper method to get the token that is at a specific character in the expression.
    /// </summary>
    public static IToken GetTokenAtPos(IReadOnlyList<IToken> tokens, int charIndex)
    {
        var searchToken = new SearchToken(charIndex);
        // A negative BinarySearch result means no token covers the char. The sentinel is returned
        // rather than a neighbouring token.
        var foundTokenIndex = tokens.BinarySearch(searchToken, TokenComparer.Default);
        if (foundTokenIndex < 0)
            return NotFoundToken.Instance;
        return tokens[foundTokenIndex];
    }

    /// <summary>
    /// Helper method to get the index of the token that is at a specific character in the expression.
    /// </summary>
    public static int GetTokenIndexAtPos(IReadOnlyList<IToken> tokens, int charIndex, bool includeLast = false)
    {
        var searchToken = new SearchToken(charIndex);
        var foundTokenIndex = tokens.BinarySearch(searchToken, TokenComparer.Default);
        // With includeLast, a position not covered by any token (usually past the end) maps to the
        // last token. Without it, the negative search result is passed through.
        if (foundTokenIndex < 0)
            if (includeLast)
                foundTokenIndex = tokens.Count - 1;
        return foundTokenIndex;
    }

    /// <summary>
    /// Helper method to find the token nearest to the left of a specified <paramref name="pos"/>
    /// in the DAX text if any tokens have been parsed.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="pos">DAX position</param>
    /// <returns></returns>
    public static IToken GetTextTokenNear(IReadOnlyList<IToken> tokens, int pos)
    {
        if (tokens.Count == 0)
            return NotFoundToken.Instance;

        // Fast path for a cursor right after the last token. The binary search finds no token
        // there, so without this the end of the text would never match.
        if (tokens[^1].StopIndex == pos - 1)
        {
            return tokens[^1];
        }

        var tokenIndex = GetTokenIndexAtPos(tokens, pos);
        if (tokenIndex < 0)
            return NotFoundToken.Instance;

        var token = tokens[tokenIndex];
        // Only token types within this range are returned as text tokens. Others fall back to the
        // token just to the left.
        if (token.Type >= 4 && token.Type <= 125)
            return token;

        if (tokenIndex > 0)
        {
            token = tokens[tokenIndex - 1];
            // The left token is used only if it ends exactly at the char before pos, so it is
            // touching the cursor.
            if (token.StopIndex == pos - 1 && token.Type >= 4 && token.Type <= 125)
                return token;
        }

        return NotFoundToken.Instance;
    }

    /// <summary>
    /// Helper method to find the index of the token nearest to the left of a specified <paramref name="pos"/>
    /// in the DAX text if any tokens have been parsed.
    /// </summary>
    /// <param name="tokens">List of tokens</param>
    /// <param name="pos">DAX position</param>
    /// <returns></returns>
    public static int GetTextTokenIndexNear(IReadOnlyList<IToken> tokens, int pos)
    {
        if (tokens.Count == 0)
            return -1;

        if (tokens[^1].StopIndex == pos - 1)
        {
            return tokens.Count - 1;
        }

        int tokenIndex = GetTokenIndexAtPos(tokens, pos);
        var result = tokenIndex;
        if (tokenIndex < 0)
            return -1;

        var token = tokens[tokenIndex];
        // When the cursor sits at the start of a token, the token the user is typing is the one to
        // the left. Hidden tokens in between are stepped over.
        if (pos == token.StartIndex && tokenIndex > 0)
        {
            do
            {
                token = tokens[--tokenIndex];
            } while (token.Channel == TokenChannel.Hidden && tokenIndex > 0); // Channel HIDDEN is whitespace

            // If the token found on the left is not in the text range, the token at the cursor is
            // returned instead.
            if (token.Type >= 4 && token.Type <= 125)
                return tokenIndex;
        }

        return result;
    }

    /// <summary>
    /// Lexically parse a dax expression.
    /// </summary>
    /// <param name="dax">The DAX code to parse</param>
    /// <param name="locale">The DAX locale ("decimal separator")</param>
    /// <returns></returns>
    public static ParseResult<DaxParser.ObjectExprContext> ParseExpression(string dax, DaxLocale locale = DaxLocale.US)
    {
        var errors = new List<SyntaxError>();
        var daxParser = CreateParser(dax, errors, locale);

        var tree = daxParser.objectExpr();

        var tokens = daxParser.TokenStream as BufferedTokenStream;
        return new ParseResult<DaxParser.ObjectExprContext>(tree, errors, tokens);
    }

    /// <summary>
    /// Lexically parse a DAX query expression.
    /// </summary>
    /// <param name="dax">The query to parse</param>
    /// <param name="locale">The DAX locale ("decimal separator")</param>
    /// <returns></returns>
    public static ParseResult<DaxParser.QueryExprContext> ParseQuery(string dax, DaxLocale locale = DaxLocale.US)
    {
        var errors = new List<SyntaxError>();
        var daxParser = CreateParser(dax, errors, locale);

        var tree = daxParser.queryExpr();

        var tokens = daxParser.TokenStream as BufferedTokenStream;
        return new ParseResult<DaxParser.QueryExprContext>(tree, errors, tokens);
    }

    /// <summary>
    /// Lexically parse a DAX UDF expression.
    /// </summary>
    /// <param name="dax">The DAX to parse</param>
    /// <param name="locale">The DAX locale ("decimal separator")</param>
    /// <returns></returns>
    public static ParseResult<DaxParser.UdfExprContext> ParseUdf(string dax, DaxLocale locale = DaxLocale.US)
    {
        var errors = new List<SyntaxError>();
        var daxParser = CreateParser(dax, errors, locale);

        // If the outer UDF rule yields no context, the tree is null despite the null-forgiving
        // operator. Callers must allow for that.
        var tree = daxParser.udfObjectExpr()?.udfExpr()!;

        var tokens = daxParser.TokenStream as BufferedTokenStream;
        return new ParseResult<DaxParser.UdfExprContext>(tree, errors, tokens);
    }

    /// <summary>
    /// Will be called whenever errors are generated during lexing or parsing.
    /// </summary>
    public class CollectErrorListener(List<SyntaxError> errorCollection) : BaseErrorListener, IAntlrErrorListener<int>
    {
        /// <summary>
        /// The syntax errors that were collected.
        /// </summary>
        public IReadOnlyList<SyntaxError> Errors => errorCollection;

        public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // Errors at end of input get a one-char range ending at the EOF start. This way the
            // highlight lands on the last real char instead of an empty span past the text.
            if (offendingSymbol.Type == TokenConstants.EOF)
            {
                errorCollection.Add(new()
                {
                    Message = SemanticErrors.EndOfInputReached,
                    From = offendingSymbol.StartIndex - 1,
                    To = offendingSymbol.StartIndex
                });
                return;
            }

            if (recognizer is DaxParser daxParser)
            {
                string message;
                // The UDF body check comes first, so a mismatch inside an extracted UDF body
                // reports the body message rather than the parameter type hint message.
                if (daxParser.RuleContext is DaxParser.UdfObjectExprContext
                    && e is InputMismatchException or NoViableAltException) // Extraction of UDF body in error recovery succeeds but cannot be parsed as proper DAX
                {
                    message = SemanticErrors.InvalidUdfBodySyntax;
                }
                else if (offendingSymbol.Text != ")"
                         && (daxParser.RuleContext is DaxParser.UdfExprContext or DaxParser.UdfObjectExprContext
                             || daxParser.RuleContext is DaxParser.UdfParamSpecContext or DaxParser.UdfParamTypeContext
                                or DaxParser.UdfParamSubTypeContext or DaxParser.UdfParamEvalKindContext)
                         && !msg.Contains("<EOF>"))
                {
                    message = string.Format(SemanticErrors.UdfParamTypeHintError, offendingSymbol.Text);
                }
                else
                {
                    message = string.Format(SemanticErrors.SyntaxErrorNear, offendingSymbol.Text);

                    if (daxParser.RuleContext?.RuleIndex == 31)
                    {
                        message += ". " + Strings.ExpectedTableOrVariableIdentifier;
                    }
                    else
                    {
                        var expecetedTokens = daxParser.GetExpectedTokens().ToList();
                        // When token type 23 is among the expected tokens, the error is dropped
                        // entirely and nothing is added to the list.
                        if (expecetedTokens.Any(t => t == 23))
                            return;

                        if (expecetedTokens.Count == 1 && expecetedTokens[0] == TokenConstants.EOF)
                        {
                            message += ".";
                        }
                        else if (expecetedTokens.Count == 1 && expecetedTokens[0] is not (23 or 127 or 128))
                        {
                            message +=
                                ". " + Strings.Expected + " " + DaxLexer.DefaultVocabulary.GetLiteralName(expecetedTokens[0])?.Replace("'", "");
                        }
                        else
                        {
                            // Long expected-token lists in rule 24 are summarised as "expected
                            // expression", and in rule 26 they are suppressed. The check is Count
                            // > 10, so lists of 6 to 10 in those rules still get the truncated
                            // list below.
                            if (expecetedTokens.Count > 10
                                && (daxParser.RuleContext?.RuleIndex == 24))
                            {
                                message += ". " + Strings.ExpectedExpression;
                            }
                            else if (expecetedTokens.Count > 10
                                     && (daxParser.RuleContext?.RuleIndex == 26))
                            {
                                return;
                            }
                            else if (expecetedTokens.Count is > 1 and <= 5)
                            {
                                message += ". " + Strings.Expected + " "
                                                  + string.Join(" / ", expecetedTokens
                                                      .Select(t => DaxLexer.DefaultVocabulary
                                                          .GetDisplayName(t)
                                                          .Replace("'", string.Empty))
                                                      .ToArray());
                            }
                            else if (expecetedTokens.Count > 5)
                            {
                                // More than five alternatives are cut to the first eight, with a
                                // trailing " / ..." to show the list was shortened.
                                message += ". " + Strings.Expected + " "
                                                  + string.Join(" / ", expecetedTokens
                                                      .Select(t => DaxLexer.DefaultVocabulary
                                                          .GetDisplayName(t)
                                                          .Replace("'", string.Empty))
                                                      .Take(8)
                                                      .ToArray()) + " / ...";
                            }
                        }
                    }
                }

                // The range covers the offending token from its first char to its last char,
                // inclusive.
                errorCollection.Add(new()
                {
                    OffendingSymbol = offendingSymbol,
                    From = offendingSymbol.StartIndex,
                    To = offendingSymbol.StopIndex,
                    Message = message

                });
            }
            else
            {
                string message;
                // Custom recognition exceptions carry a ready-made message, which is kept as is.
                // Other errors from non-DaxParser recognizers get the generic "near" message.
                if (e is CustomRecognitionException)
                    message = msg;
                else
                    message =
                        string.Format(SemanticErrors.SyntaxErrorNear, offendingSymbol.Text);

                errorCollection.Add(new()
                {
                    OffendingSymbol = offendingSymbol,
                    From = offendingSymbol.StartIndex,
                    To = offendingSymbol.StopIndex,
                    Message = message
                });
            }
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol,
            int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // Lexer errors use the lexer's current token for the range. Errors from any other
            // recognizer through this overload are not recorded.
            if (recognizer is DaxLexer daxLexer)
            {
                errorCollection.Add(new()
                {
                    OffendingSymbol = daxLexer.Token,
                    From = daxLexer.Token.StartIndex,
                    To = daxLexer.Token.StopIndex,
                    Message = msg
                });
            }
        }
    }

    /// <summary>
    /// Custom error strategy that does no extra recovery.
    /// </summary>
    class DaxErrorStrategy : DefaultErrorStrategy
    {
        /// <summary>
        /// An empty Sync stops the parser from consuming tokens to resynchronize before loop and
        /// sub-rule decisions, so recovery happens only at the point of the mismatch.
        /// </summary>
        public override void Sync(Antlr4.Runtime.Parser recognizer) { }
    }

    /// <summary>
    /// Shared sentinel returned instead of null. Every numeric member is -1, so Exists,
    /// IsPrevOfType and the Line comparisons all treat it as absent. Text is empty and never null.
    /// </summary>
    public class NotFoundToken : IToken
    {
        public static readonly NotFoundToken Instance = new();

        public string Text => string.Empty;
        public int Type => -1;
        public int Line => -1;
        public int Column => -1;
        public int Channel => -1;
        public int TokenIndex => -1;
        public int StartIndex => -1;
        public int StopIndex => -1;
        public ITokenSource TokenSource => null;
        public ICharStream InputStream => null;
    }

    /// <summary>
    /// Token types listed here are always treated as keywords by IsKeyword(tokens), and never as
    /// possible table or function names.
    /// </summary>
    private static readonly HashSet<int> DefiniteKeywords =
    [
        24, 19, 63, 28, 17, 8, 14, 27, 25, 15, 57, 66, 23,
        7, 22, 16, 20, 62, 26, 18, 9, 56, 21, 61, 60
    ];

    /// <summary>
    /// Check if keyword is used.
    /// </summary>
    /// <param name="tokenType"></param>
    /// <param name="allowedTokenTypes"></param>
    /// <returns></returns>
    public static bool IsKeyword(int tokenType, params int[] allowedTokenTypes)
        => tokenType is > 5 and < 100
           && allowedTokenTypes.Contains(tokenType);

    /// <summary>
    /// Check if keyword is used.
    /// </summary>
    /// <param name="tokenType"></param>
    /// <returns></returns>
    public static bool IsKeyword(int tokenType)
        => tokenType is > 5 and < 100;

    /// <summary>
    /// Check if keyword is used.
    /// </summary>
    /// <param name="token"></param>
    /// <param name="allowedTokenTypes"></param>
    /// <returns></returns>
    public static bool IsKeyword(this IToken token, params int[] allowedTokenTypes)
        => IsKeyword(token.Type, allowedTokenTypes);

    /// <summary>
    /// Check if keyword is used.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsKeyword(this IToken token)
        => IsKeyword(token.Type);
    /// <summary>
    /// Check if keyword is used.
    /// </summary>
    /// <param name="token"></param>
    /// <param name="tokens"></param>
    /// <returns></returns>
    public static bool IsKeyword(this IToken token, IReadOnlyList<IToken> tokens)
    {
        // The checks run in order, and the first match decides. Moving a check changes which rule
        // wins for tokens that match several.
        if (!IsKeyword(token.Type))
            return false;

        var next = token.GetNext(tokens);
        // A keyword-typed token followed by "(" is used as a function name, not as a keyword.
        if (next.Type == DaxParser.LPAREN)
            return false;

        if (token.Type is 6 or 7 or 8 or 9 or 12 or 15 or 20 or 21
            && next.Type == 125)
            return true;

        if (DefiniteKeywords.Contains(token.Type))
            return true;

        var prev = token.GetPrev(tokens);
        // After a token of type 125 the word is read as a name, not a keyword.
        if (prev.Type == 125)
            return false;

        // Where no table or variable reference could follow the previous token, the word can only
        // be a keyword.
        if (!CanTableOrVariableRefFollow(prev))
            return true;

        // A UDF parameter spec word counts as a keyword only if type 151 appears earlier with no
        // closing paren in between.
        if (token.IsUdfParamSpec() && token.IsPrevOfType(tokens, 151, DaxParser.RPAREN, out _))
            return true;

        var paramInfo = token.GetParamInfo(tokens);
        // The function-specific checks below apply only when the token sits inside a recognised
        // function call.
        if (paramInfo is { ParamIndex: >= 0 })
        {
            if (paramInfo.IsNameofKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsDateaddKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsDataTableKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsConvertKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsWindowKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsSampleAxisWithLocalMinMaxKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsTopnKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsCrossfilterKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsLookupAssociatedColumnsBehaviourKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsTextSearchMatchModeKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsTimeFunctionKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsPathItemKeywordParam())
            {
                return true;
            }

            if (paramInfo.IsExternalMeasureKeywordParam())
            {
                return true;
            }
        }

        return false;
    }

    public static bool CanTableOrVariableRefFollow(IToken token)
    {
        return token.IsOperator() || token.Type is 7 or 8 or 9 or 10 or 11 or 15 or 17 or 20 or 21
            or 127 or DaxParser.LPAREN or DaxParser.COMMA
            or TokenConstants.EOF;
    }

    /// <summary>
    /// Check if the parameter is used as a time function keyword and get suggestions.
    /// </summary>
    private static bool IsTimeFunctionKeywordParam(this ParamInfo paramInfo)
    {
        // Each check pairs a keyword token range with a function and a zero-based argument
        // position. For example, DATESINPERIOD is tested at index 3, its fourth argument.
        if (paramInfo.ParamToken.Type is >= 30 and <= 37)
        {
            if (paramInfo.Function == DaxFunction.DATEADD && paramInfo.ParamIndex == 2)
                return true;
            if (paramInfo.Function == DaxFunction.DATESINPERIOD && paramInfo.ParamIndex == 3)
                return true;
            if (paramInfo.Function == DaxFunction.DATEDIFF && paramInfo.ParamIndex == 2)
                return true;
            if (paramInfo.Function == DaxFunction.PARALLELPERIOD && paramInfo.ParamIndex == 2)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Check if the parameter is used as a path item keyword.
    /// </summary>
    private static bool IsPathItemKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 44 or 50
            && paramInfo.Function == DaxFunction.PATHITEM && paramInfo.ParamIndex == 2;
    }

    /// <summary>
    /// Check if the parameter is used as a CONVERT keyword.
    /// </summary>
    private static bool IsConvertKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is >= 43 and <= 48 or 50 or 78 or 79 or 81
            && paramInfo.Function == DaxFunction.CONVERT && paramInfo.ParamIndex == 1;
    }

    /// <summary>
    /// Check if the parameter is used as an EXTERNALMEASURE keyword.
    /// </summary>
    private static bool IsExternalMeasureKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is >= 43 and <= 50 or 78 or 79 or 81
            && paramInfo.Function == DaxFunction.EXTERNALMEASURE && paramInfo.ParamIndex == 1;
    }

    /// <summary>
    /// Check if the parameter is used as a DATATABLE keyword.
    /// </summary>
    private static bool IsDataTableKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is >= 43 and <= 48 or 50 or 78 or 79 or 81
            && paramInfo.Function == DaxFunction.DATATABLE && paramInfo.ParamIndex >= 1 && paramInfo.ParamIndex % 2 == 1;
    }

    /// <summary>
    /// Check if the parameter is used as a window function keyword.
    /// </summary>
    private static bool IsWindowKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 58 or 59
            && paramInfo.Function == DaxFunction.WINDOW && paramInfo.ParamIndex is >= 1 and <= 3;
    }

    /// <summary>
    /// Check if the parameter is used as a sampleaxiswithlocalminmax keyword.
    /// </summary>
    private static bool IsSampleAxisWithLocalMinMaxKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 39 or 51
            && paramInfo.Function == DaxFunction.SAMPLEAXISWITHLOCALMINMAX && paramInfo.ParamIndex >= 4;
    }

    /// <summary>
    /// Check if the parameter is used as a TOPN keyword.
    /// </summary>
    private static bool IsTopnKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 24 or 25 or 29 or >= 53 and <= 55
            && paramInfo.Function == DaxFunction.TOPN && paramInfo.ParamIndex >= 3 && paramInfo.ParamIndex % 2 == 1;
    }

    /// <summary>
    /// Check if the parameter is used as a DATEADD keyword.
    /// </summary>
    private static bool IsDateaddKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 29 or >= 84 and <= 87
            && paramInfo.Function == DaxFunction.DATEADD && paramInfo.ParamIndex >= 3;
    }

    /// <summary>
    /// Check if the parameter is used as a NAMEOF keyword.
    /// </summary>
    private static bool IsNameofKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is >= 7 and <= 9 or >= 88 and <= 94
            && paramInfo.Function == DaxFunction.NAMEOF && paramInfo.ParamIndex >= 1;
    }

    /// <summary>
    /// Check if the parameter is used as a crossfilter keyword.
    /// </summary>
    private static bool IsCrossfilterKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is >= 38 and <= 42
            && paramInfo.Function == DaxFunction.CROSSFILTER && paramInfo.ParamIndex == 2;
    }

    /// <summary>
    /// Check if the parameter is used as a lookupAssociatedColumnsBehaviour keyword.
    /// </summary>
    private static bool IsLookupAssociatedColumnsBehaviourKeywordParam(this ParamInfo paramInfo)
    {
        return paramInfo.ParamToken.Type is 95 or 96
            && paramInfo.Function == DaxFunction.LOOKUP && paramInfo.ParamIndex >= 3;
    }

    /// <summary>
    /// Check if the parameter is used as a TextSearchMatchMode keyword.
    /// </summary>
    private static bool IsTextSearchMatchModeKeywordParam(this ParamInfo paramInfo)
    {
        // The keyword set is checked first, and the function only when the token is in it. Both
        // must match, as well as argument index 2.
        bool isParam = KeywordNode.TextSearchMatchModeKeywords.Contains(paramInfo.ParamToken.Type);
        if (isParam)
        {
            var func = paramInfo.Function;
            isParam = func is DaxFunction.TEXTCONTAINS or DaxFunction.SEARCH;
        }

        return isParam && paramInfo.ParamIndex == 2;
    }

    /// <summary>
    /// Check if it's a UDF parameter type.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsUdfParamType(this IToken token)
    {
        return token.Type is 9 or >= 71 and <= 77;
    }

    /// <summary>
    /// Check if it's a UDF parameter sub type.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsUdfParamSubType(this IToken token)
    {
        return token.Type is >= 45 and <= 49 or >= 78 and <= 80;
    }

    /// <summary>
    /// Check if it's a UDF parameter eval kind.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsUdfParamEvalKind(this IToken token)
    {
        return token.Type is 82 or 83;
    }

    /// <summary>
    /// Check if it's a UDF parameter spec.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsUdfParamSpec(this IToken token)
    {
        return token.IsUdfParamType() || token.IsUdfParamSubType() || token.IsUdfParamEvalKind();
    }

    /// <summary>
    /// Check if it's a table reference (simple heuristic).
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsMaybeTableRef(this IToken token)
    {
        // Definite keywords are excluded before the broader keyword check, which would otherwise
        // accept them.
        if (DefiniteKeywords.Contains(token.Type))
            return false;
        return token.IsKeyword()
            || token.IsFunction()
            || token.Type == 125
            || token.Type == 123
            || token.Type == 154;
    }

    /// <summary>
    /// Check if it's a function name (simple heuristic).
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsMaybeFunction(this IToken token)
    {
        if (DefiniteKeywords.Contains(token.Type))
            return false;
        return token.IsKeyword()
               || token.IsFunction()
               || token.Type == 126
               || token.Type == 125;
    }

    /// <summary>
    /// Check if it's a function name (simple heuristic).
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsFunction(this IToken token, IReadOnlyList<IToken> tokens)
    {
        return token.IsMaybeFunction() && token.GetNext(tokens).Type == DaxParser.LPAREN;
    }

    /// <summary>
    /// Check if it's a column or measure reference.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsColumnOrMeasureRef(this IToken token)
    {
        return token.Type == 124 || token.Type == 153;
    }

    /// <summary>
    /// Check if the token is on a non-default channel.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsIgnored(this IToken token)
    {
        // Comment and other custom channels are numbered at or above Hidden, so they count as
        // ignored too.
        return token.Channel >= TokenChannel.Hidden;
    }

    public static bool IsWhitespace(this IToken token)
    {
        return token.Channel == TokenChannel.Hidden;
    }

    public static bool Exists(this IToken token)
    {
        // Only the sentinel has Type -1, so this is the way to test a lookup result.
        return token.Type != -1;
    }

    public static bool IsComment(this IToken token)
    {
        return token.Channel == DaxLexer.COMMENT;
    }

    public static bool IsLiteral(this IToken token)
    {
        return token.Type is 120 or 121 or DaxLexer.STRING_LITERAL or 152;
    }

    public static bool IsText(this IToken token)
    {
        return (token.Type is > 3 and < 118) ||
               token.Type is 123 or 125 or 124 or 126 or 154 or 153 or 120 or 155;
    }

    public static bool IsUnquotedIdentifier(this IToken token)
    {
        return (token.Type > 3 && token.Type < 118) ||
               token.Type is 125 or 126;
    }

    public static bool IsIncomplete(this IToken token)
    {
        switch (token.Type)
        {
            case DaxLexer.STRING_LITERAL:
                // A string is incomplete when it opens with a quote but has no closing one. A lone
                // quote char counts as both opening and closing.
                return token.Text.StartsWith("\"") && !token.Text.EndsWith("\"");
            case DaxLexer.COMMENT:
                return DaxLexer.IsUnterminatedComment(token.Text);
            default:
                return token.Type is 123 or 124 &&
                       !(token.Text.Length == token.StopIndex - token.StartIndex - 1);
        }
    }

    public static bool IsClosed(this IToken token)
    {
        return token.Type is DaxParser.RPAREN or 128 or DaxLexer.STRING_LITERAL or 120
            or 121 or 125 or 124 or 123;
    }

    public static bool IsOneOf(this IToken token, params int[] tokenTypes)
    {
        return tokenTypes.Any(t => t == token.Type);
    }

    public static bool IsProperty(this IToken token)
    {
        return token.Type == 13 || (token.Type > 101 &&
                                    token.Type < 118);
    }

    public static bool IsOperator(this IToken token)
    {
        return token.Type is 22 or 23 ||
               (token.Type > 132 && token.Type < 148);
    }

    // Only take comments directly before the token with no newline between
    public static string GetCommentBefore(this IReadOnlyList<IToken> tokens, DaxBaseNode node)
    {
        if (node == null) return null;
        // The token starting at the node's first char is the anchor. If no token starts there, the
        // sentinel's index of -1 makes the loop below do nothing.
        var token = GetTokenAtPos(tokens, node.FromChar);
        // Find comments directly before
        var lineBreaks = 0;
        for (var i = token.TokenIndex - 1; i >= 0; i--)
        {
            var curr = tokens[i];
            // Line breaks inside block comments are not counted. One line break between the
            // comment and the node is allowed, and a second one (a blank line) means the comment
            // does not belong to the node.
            if (curr.Type != DaxParser.COMMENT)
                if (curr.Text.Contains('\r') || curr.Text.Contains('\n'))
                {
                    if (lineBreaks > 0)
                        return null;
                    lineBreaks++;
                }

            // Commas, whitespace and opening delimiters between the comment and the node are
            // skipped. Any other token ends the search with no comment.
            if (curr.Type == DaxLexer.COMMA || curr.IsWhitespace() || curr.Type is DaxParser.LPAREN or 127)
                continue;

            if (curr.Type == DaxParser.LINE_COMMENT)
            {
                // Check that prev token is not on same line
                if (curr.GetPrev(tokens).Line == curr.Line)
                    return null;

                var commentChars = curr.Text.TakeWhile(c => c == '/').Count();
                var dashes = curr.Text.TakeWhile(c => c == '-').Count();
                // Only earlier lines with the same marker style ("//" or "--") are merged into one
                // comment block.
                var prefix = commentChars > 0 ? new string('/', commentChars) : new string('-', dashes);
                var firstLine = i;
                // Walk up tokens and find all contiguous comment lines with prefix on their lines
                for (var j = i - 1; j >= 0; j--)
                {
                    // Whitespace is stepped over only while the lines stay consecutive, so a gap
                    // ends the block.
                    if (tokens[j].IsWhitespace() && tokens[j].Line == tokens[j + 1].Line - 1)
                        continue;
                    if (tokens[j].Type == DaxParser.LINE_COMMENT && tokens[j].Text.StartsWith(prefix))
                        firstLine = j;
                    else
                        break;
                }

                // Example: "// a" followed by "// b" on the next line gives "a" and "b" joined by
                // a newline, with the markers and surrounding spaces removed.
                return string.Join(Environment.NewLine, tokens.Skip(firstLine).Take(i - firstLine + 1)
                    .Where(t => t.Type == DaxParser.LINE_COMMENT)
                    .Select(t => (commentChars > 0 ? t.Text.TrimStart('/') : t.Text.TrimStart('-')).Trim()));
            }

            if (curr.Type == DaxParser.COMMENT)
            {
                // Check that prev token is not on same line
                if (curr.GetPrev(tokens).Line == curr.Line)
                    return null;
                return SanitizeDelimitedComment(curr);
            }

            return null;
        }

        return null;
    }

    // Only take comments on same line as token after node
    public static string GetLineEndComment(this IReadOnlyList<IToken> tokens, DaxBaseNode node)
    {
        if (node == null) return null;
        var token = GetTokenAtPos(tokens, node.ToChar);
        // Find comments on same line as node
        for (var i = token.TokenIndex + 1; i < tokens.Count; i++)
        {
            var curr = tokens[i];
            // Only the same line is searched, so the first token containing a line break ends the
            // search.
            if (curr.Text.Contains('\r') || curr.Text.Contains('\n'))
                return null;

            if (curr.Type == DaxLexer.COMMA || curr.IsWhitespace())
                continue;

            if (curr.Type == DaxParser.LINE_COMMENT)
                return (curr.Text.StartsWith("//") ? curr.Text.TrimStart('/') : curr.Text.TrimStart('-')).Trim();

            if (curr.Type == DaxParser.COMMENT)
                return SanitizeDelimitedComment(curr);
        }

        return null;
    }

    private static string SanitizeDelimitedComment(IToken token)
    {
        var end = token.Text.EndsWith("*/") ? token.Text.Length - 2 : token.Text.Length;
        var text = end > 2 ? token.Text.Substring(2, end - 2) : string.Empty;
        // Blank inner lines become newlines, and the non-empty lines are joined with no separator.
        return string.Join(string.Empty, text.Split(new[] { '\r', '\n' }, StringSplitOptions.TrimEntries)
            .Select(l => string.IsNullOrEmpty(l) ? Environment.NewLine : l));
    }

    /// <summary>
    /// Check if the token specifies a sort order.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static bool IsOrder(this IToken token)
    {
        // Integer literals "0" and "1" are accepted as sort order as well as the order keywords.
        return token.Type is 24 or 25 or 56 or 57 || token.Type is 120 && (token.Text == "0" || token.Text == "1");
    }
}
