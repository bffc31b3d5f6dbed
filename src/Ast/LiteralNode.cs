/*
 * Turns literal tokens into typed scalar results. BlankNode makes the node for an omitted argument
 * and gives it the span of the empty slot. Accept sets the data type from the literal's last token
 * and reports date literals that are disabled, empty or unparsable.
 */
using System.Globalization;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A number, string, date or TRUE/FALSE constant. A node without a context stands for an omitted
/// argument and is blank.
/// </summary>
public class LiteralNode : LeafNode<DaxParser.LiteralContext>
{
    public int TokenType { get; private set; }

    /// <summary>
    /// The literal's text; the lexer gives a string without its quotes.
    /// </summary>
    public string Value { get; private set; } = string.Empty;

    public bool IsBlank => TypedContext is null || TypedContext.IsBlank();

    /// <summary>
    /// Accept returns early for blank nodes, so this blank result is the one they keep.
    /// </summary>
    public LiteralNode() => Result = DaxResult.ScalarFactory.Blank();

    internal static LiteralNode BlankNode(DaxVisitor visitor, DaxParser.DelimitedExprContext context)
    {
        // With a null context IsBlank is true, so Accept does nothing, and the position comes from
        // the delimited slot instead.
        var node = visitor.CreateAndVisitAst<DaxParser.LiteralContext, LiteralNode>(null!, new LiteralNode());
        node.FromChar = context.Start.StartIndex;
        // Stop can be null, so the end falls back to the start token.
        node.ToChar = (context.Stop ?? context.Start).StopIndex;
        return node;
    }

    internal override void Accept(DaxVisitor visitor, DaxParser.LiteralContext context)
    {
        if (IsBlank)
            return;

        // A negative number is a minus sign followed by the number token.
        TokenType = (context.Stop ?? context.Start).Type;
        Value = context.GetText();
        DataType dataType = DataType.Unknown;
        // For "-5" the last token is the integer, so the type is Int64 while Value holds "-5".
        switch (TokenType)
        {
            case DaxParser.STRING_LITERAL:
                dataType = DataType.String;
                break;
            case DaxParser.INTEGER_LITERAL:
                dataType = DataType.Int64;
                break;
            case DaxParser.REAL_LITERAL:
                dataType = DataType.Double;
                break;
            case DaxParser.TRUE:
            case DaxParser.FALSE:
                dataType = DataType.Boolean;
                break;
            case DaxParser.DATETIME_LITERAL:
                dataType = DataType.DateTime;
                // Only the first failing check is reported, and the type stays DateTime either
                // way.
                if (!visitor.Settings.AllowDateLiterals)
                    visitor.SemanticError(SemanticErrors.DateLiteralNotSupported, context);
                else if (Value.Length == 0)
                    visitor.SemanticError(SemanticErrors.DateLiteralEmpty, context);
                else if (!DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                    visitor.SemanticError(SemanticErrors.DateLiteralInvalid, context, Value);
                break;
        }
        // Any other token type gives an Unknown scalar.
        Result = DaxResult.ScalarFactory.FromType(dataType);
    }
}
