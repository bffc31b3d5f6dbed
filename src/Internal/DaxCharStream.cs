using Antlr4.Runtime;
using Dax.Analyzer.Syntax;

namespace Dax.Analyzer;

/// <summary>The input of the lexer, carrying the source its text came from.</summary>
internal class DaxCharStream(string input) : AntlrInputStream(input)
{
    public DaxSource? Source { get; set; }
}
