/*
 * Reports a lexer recognition error and keeps the unterminated token, so callers can inspect it
 * through the exception.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Dax.Analyzer.Internal;

public class UnterminatedTokenException : RecognitionException
{
    public IToken Token { get; private set; }
    public UnterminatedTokenException(Lexer lexer, ICharStream inputStream, IToken token) : base(lexer, inputStream)
    {
        Token = token;
    }
}
