using Antlr4.Runtime;
using Antlr4.Runtime.Tree;

namespace Dax.Analyzer.Internal;

public partial class DaxParser
{
    public const int ADD = PLUS, SUB = MINUS, SINGLE = NONE, NUMINT = INTEGER_LITERAL, NUMBER_LITERAL = REAL_LITERAL,
        PARTIAL_NUMBER = COMMA, LSQBR = QTABLEIDENTIFIER, QUOTED_IDENTIFIER = QTABLEIDENTIFIER,
        BRACKETED_IDENTIFIER = COLUMN_OR_MEASURE,
        TABLE_NAME_BRACKETED_IDENTIFIER = UNTERMINATED_COLREF, TABLE_NAME_QUOTED_IDENTIFIER = UNTERMINATED_TABLEREF;

    /// <summary>
    /// One entry per argument slot: the expression, or the delimited slot when it has none. A leading
    /// empty slot gets a context spanning its opening token to the first delimiter.
    /// </summary>
    static IReadOnlyList<ParserRuleContext> AsList(ParserRuleContext owner, ExprContext first, DelimitedExprContext[] rest)
    {
        var list = new List<ParserRuleContext>();
        if (first != null)
            list.Add(first);
        else if (rest.Length > 0)
            list.Add(new DelimitedExprContext(owner, owner.invokingState) { Start = owner.Start, Stop = rest[0].Start });
        list.AddRange(rest.Select(d => (ParserRuleContext)d.expr() ?? d));
        return list;
    }

    public partial class TupleExprContext
    {
        public IReadOnlyList<ParserRuleContext> AsList() => DaxParser.AsList(this, expr(), delimitedExpr());
    }

    public partial class ExprListContext
    {
        public IReadOnlyList<ParserRuleContext> AsList() => DaxParser.AsList(this, expr(), delimitedExpr());
    }

    public partial class TableOrVariableContext
    {
        /// <summary>The quoted name token.</summary>
        public ITerminalNode TABLE() => GetToken(DaxParser.QTABLEIDENTIFIER, 0);
    }
}
