/*
 * Base of the parser, passing its token stream and both writers on.
 */
using Antlr4.Runtime;

namespace Dax.Analyzer.Internal;

public abstract class DaxParserBase(ITokenStream input, TextWriter output, TextWriter errorOutput)
    : Antlr4.Runtime.Parser(input, output, errorOutput);
