/*
 * Renders a syntax node to DAX text and, on request, a map of where each node's text landed. Emit
 * builds one Writer, writes the node and returns the text with its spans; the Writer keeps one
 * text buffer and one span list for that single pass. Expressions go through WriteExpression,
 * which adds parentheses by precedence rank; other node kinds go through Write's type switch.
 * Before rendering a node structurally, TryWritePreserved copies its source text if a tree in
 * PreserveSourceOf reports it pristine, and ConvertLocale rewrites that copy's separators. Insert
 * shifts already recorded spans whenever text is inserted behind them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// Renders <see cref="DaxSyntaxNode"/>s to DAX text. Nodes that still own their source
/// tree's text are copied verbatim (<see cref="DaxOrigin"/>); the rest are rendered
/// structurally.
/// </summary>
internal static class DaxEmitter
{
    /// <summary>
    /// Renders <paramref name="node"/> as DAX text, recording a <see cref="DaxEmittedSpan"/>
    /// for every node in its subtree when the options ask for spans.
    /// </summary>
    public static DaxEmitResult Emit(DaxSyntaxNode node, DaxEmitOptions? options = null)
    {
        // Null options fall back to Default, which records no spans and preserves no trees, so
        // every node is rendered structurally.
        var writer = new Writer(options ?? DaxEmitOptions.Default);
        writer.Write(node);
        return writer.ToResult();
    }

    /// <summary>
    /// Swaps the list and decimal separators of verbatim text between the US-style and
    /// non-US-style conventions.
    /// </summary>
    internal static string ConvertLocale(string text, DaxLocale from, DaxLocale to)
    {
        // When the locales are equal, the text is returned as is and is never tokenized.
        if (from == to)
            return text;

        // Every edit below replaces one character in place, so the length never changes and token
        // indexes into the original text stay valid in the builder.
        var result = new StringBuilder(text);
        // Tokenizer errors go into a throwaway list and are ignored; the tokens are read using the
        // source convention.
        foreach (var token in DaxParserHelper.Tokenize(text, new List<SyntaxError>(), from))
        {
            // For this token type, only the character at the token's start is replaced, with ';'
            // for a NonUS target and ',' otherwise.
            if (token.Type == 131)
                result[token.StartIndex] = to == DaxLocale.NonUS ? ';' : ',';
            else if (token.Type == 121)
            {
                var separatorChar = from == DaxLocale.NonUS ? ',' : '.';
                // The search covers only the token's inclusive range, hence the +1. For example, a
                // NonUS token "1,5" at 10..12 searches three characters from 10, finds ',' at 11
                // and writes '.' for a US target. Only the first match is changed, and a token
                // with no separator is left alone.
                var separatorIndex = text.IndexOf(
                    separatorChar, token.StartIndex, token.StopIndex - token.StartIndex + 1);
                if (separatorIndex >= 0)
                    result[separatorIndex] = to == DaxLocale.NonUS ? ',' : '.';
            }
        }

        return result.ToString();
    }

    internal static string QuoteTable(string name)
    {
        // Empty names and names rejected by IsValidUnquotedTableName are single-quoted with inner
        // quotes doubled, so O'Brien becomes 'O''Brien'. Other names are returned bare.
        if (name.Length <= 0 || !DaxMetadata.IsValidUnquotedTableName(name))
            return "'" + name.Replace("'", "''") + "'";

        return name;
    }

    internal static string QuoteColumn(string name)
    {
        // Closing brackets are doubled, so a]b becomes [a]]b]. This is used for columns, measures
        // and variations.
        return "[" + name.Replace("]", "]]") + "]";
    }

    internal static string QuoteString(string value)
    {
        // Inner double quotes are doubled, so a"b becomes "a""b".
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    private static string FormatDate(DateTime value)
    {
        // Values at exactly midnight print only year-month-day. Other values add a 'T' and the
        // time, with up to seven fractional digits whose trailing zeros FFFFFFF drops. The
        // invariant culture keeps the current culture's separators out of the result.
        return value.ToString(
            value.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF",
            CultureInfo.InvariantCulture);
    }

    private sealed class Writer(DaxEmitOptions options)
    {
        private DaxEmitOptions options = options;
        private readonly StringBuilder text = new();
        private readonly System.Collections.Immutable.ImmutableArray<DaxEmittedSpan>.Builder spans =
            System.Collections.Immutable.ImmutableArray.CreateBuilder<DaxEmittedSpan>();
        /// <summary>
        /// Fixed from the options at construction: ';' for NonUS and ',' otherwise.
        /// </summary>
        private readonly char listSeparator = options.Locale == DaxLocale.NonUS ? ';' : ',';

        public DaxEmitResult ToResult()
        {
            return new DaxEmitResult(text.ToString(), spans.ToImmutable());
        }

        private void AddSpan(DaxSyntaxNode node, int start, int length)
        {
            // Text is built either way; only the span list depends on RecordSpans.
            if (options.RecordSpans)
                spans.Add(new DaxEmittedSpan(node, start, length));
        }

        public void Write(DaxSyntaxNode node)
        {
            switch (node)
            {
                // Expressions return early because WriteExpression already handles preservation
                // and records their span, so the code below would record it a second time.
                case DaxExpression expression:
                    WriteExpression(expression, 0);
                    return;
            }

            var start = text.Length;
            if (TryWritePreserved(node))
            {
                // A preserved node's span covers exactly the copied source text.
                AddSpan(node, start, text.Length - start);
                return;
            }

            switch (node)
            {
                case DaxQuery query:
                    WriteQuery(query);
                    break;
                case DaxDefinition definition:
                    WriteDefinition(definition);
                    break;
                case DaxEvaluate evaluate:
                    WriteEvaluate(evaluate);
                    break;
                case DaxOrderByItem orderByItem:
                    WriteOrderByItem(orderByItem);
                    break;
                case DaxVarDeclaration declaration:
                    WriteVarDeclaration(declaration);
                    break;
                case DaxFunctionDefinition function:
                    WriteFunctionDefinition(function);
                    break;
                case DaxParameter parameter:
                    WriteParameter(parameter);
                    break;
                default:
                    throw new NotSupportedException($"Cannot emit a {node.GetType().Name}.");
            }

            // The span is added after the children are written, so a node's span follows its
            // descendants' spans in the list.
            AddSpan(node, start, text.Length - start);
        }

        /// <summary>
        /// Writes <paramref name="expression"/>, parenthesized when it binds looser than
        /// <paramref name="minRank"/>.
        /// </summary>
        private void WriteExpression(DaxExpression expression, int minRank)
        {
            // Parentheses go outside start, so the recorded span covers the expression's own text
            // only. WriteBinary passes rank + 1 for the right operand, so a right operand of equal
            // rank is wrapped, as in a - (b - c).
            var reads = DaxPrecedence.Of(expression) < minRank;
            if (reads)
                text.Append('(');

            var start = text.Length;
            if (!TryWritePreserved(expression))
                WriteExpressionCore(expression);
            AddSpan(expression, start, text.Length - start);

            if (reads)
                text.Append(')');
        }

        /// <summary>
        /// Copies <paramref name="node"/>'s own source text when it still has one,
        /// converting the locale of its list and decimal separators.
        /// </summary>
        private bool TryWritePreserved(DaxSyntaxNode node)
        {
            // Both conditions must hold: the node has an Origin, and some tree in PreserveSourceOf
            // reports it pristine.
            if (node.Origin is not { } origin || TreeOf(node) is not { } tree)
                return false;

            // Such a minus is never copied, even when pristine. It falls through to
            // WriteExpressionCore, which writes its operand at the raised rank used for negative
            // operands.
            if (node is DaxUnary { Op: UnaryOperator.Minus, Operand: var minusOperand }
                && StartsWithUnsignedNumber(minusOperand))
            {
                return false;
            }

            var start = text.Length;
            // The copied text is taken to be in the tree's SourceLocale and converted to the
            // output locale; its length is unchanged.
            text.Append(ConvertLocale(origin.Text, tree.SourceLocale, options.Locale));

            if (options.RecordSpans)
            {
                foreach (var descendant in DaxSyntaxNavigation.DescendantsAndSelf(node))
                {
                    if (ReferenceEquals(descendant, node))
                        continue;

                    // Only descendants from the same source whose range lies inside the node's
                    // range get spans. Self is skipped because the caller records it.
                    if (descendant.Origin is { } descendantOrigin
                        && ReferenceEquals(descendantOrigin.Source, origin.Source)
                        && descendantOrigin.Start >= origin.Start
                        && descendantOrigin.End <= origin.End)
                    {
                        // Offsets carry over because ConvertLocale keeps the length. For example,
                        // with the node's origin at 100 copied to output position 40, a descendant
                        // at 106 with length 3 maps to 46 with length 3.
                        AddSpan(
                            descendant, start + descendantOrigin.Start - origin.Start, descendantOrigin.Length);
                    }
                }
            }

            return true;
        }

        private DaxSyntaxTree? TreeOf(DaxSyntaxNode node)
        {
            // The first tree in list order that reports the node pristine wins.
            foreach (var tree in options.PreserveSourceOf)
            {
                if (tree.IsPristine(node))
                    return tree;
            }

            return null;
        }

        private void WriteExpressionCore(DaxExpression expression)
        {
            switch (expression)
            {
                case DaxCall call:
                    // The function name is written unquoted, exactly as stored.
                    text.Append(call.Name);
                    WriteArguments(call.Args);
                    break;
                case DaxMeasureCall measureCall:
                    WriteExpression(measureCall.Measure, 0);
                    WriteArguments(measureCall.Args);
                    break;
                case DaxBinary binary:
                    WriteBinary(binary);
                    break;
                case DaxUnary unary:
                {
                    text.Append(unary.Op switch
                    {
                        UnaryOperator.Not => "NOT ",
                        UnaryOperator.Minus => "-",
                        _ => "+"
                    });

                    // Because && binds tighter than ||, this reads (verbatim starting with '-') ||
                    // (minus over an unsigned-number start). Either case writes the operand at
                    // rank 12 instead of the unary's own rank + 1.
                    var operandIsNegative = unary.Operand is DaxVerbatim verbatim
                        && verbatim.Text.TrimStart().StartsWith("-", StringComparison.Ordinal)
                        || unary.Op == UnaryOperator.Minus && StartsWithUnsignedNumber(unary.Operand);

                    var operandStart = text.Length;
                    var numberStart = spans.Count;
                    WriteExpression(unary.Operand, operandIsNegative ? 12 : DaxPrecedence.Of(expression) + 1);

                    // If the operand's text begins with '-', a space is inserted so the output
                    // never contains "--", which starts a comment in DAX. Passing numberStart
                    // shifts the operand's spans by one.
                    if (unary.Op == UnaryOperator.Minus && operandStart < text.Length
                        && text[operandStart] == '-')
                    {
                        Insert(operandStart, " ", numberStart);
                    }
                    break;
                }
                case DaxIn daxIn:
                {
                    var valueStart = text.Length;
                    var valueSpans = spans.Count;
                    WriteExpression(daxIn.Value, 6);

                    // When the value's rank lies strictly between 5 and 11 and its text ends in
                    // ')', the whole value is wrapped in one more pair of parentheses, with its
                    // spans shifted by Insert.
                    var valueRank = DaxPrecedence.Of(daxIn.Value);
                    if (valueRank > 5 && valueRank < 11
                        && text[text.Length - 1] == ')')
                    {
                        Insert(valueStart, "(", valueSpans);
                        text.Append(')');
                    }

                    text.Append(" IN ");
                    // The table side is written at the same minimum rank 6 as the value.
                    WriteExpression(daxIn.Table, 6);
                    break;
                }
                case DaxTuple tuple:
                    WriteArguments(tuple.Items);
                    break;
                case DaxTableConstructor tableConstructor:
                    text.Append('{');
                    WriteList(tableConstructor.Rows);
                    text.Append('}');
                    break;
                case DaxVarBlock varBlock:
                    // Each declaration goes through Write, so it can be preserved and gets its own
                    // span. The whole block stays on one line, as in VAR x = 1 RETURN x.
                    foreach (var declaration in varBlock.Variables)
                    {
                        Write(declaration);
                        text.Append(' ');
                    }

                    text.Append("RETURN ");
                    WriteExpression(varBlock.Return, 0);
                    break;
                case DaxColumnRef columnRef:
                {
                    // The table is optional; a variation follows after '.', for example
                    // T[Date].[Year] when T needs no quotes.
                    if (columnRef.Table is not null)
                        text.Append(QuoteTable(columnRef.Table));

                    text.Append(QuoteColumn(columnRef.Column));

                    if (columnRef.Variation is not null)
                        text.Append('.').Append(QuoteColumn(columnRef.Variation));
                    break;
                }
                case DaxMeasureRef measureRef:
                {
                    if (measureRef.Table is not null)
                        text.Append(QuoteTable(measureRef.Table));

                    text.Append(QuoteColumn(measureRef.Measure));
                    break;
                }
                case DaxTableRef tableRef:
                    text.Append(QuoteTable(tableRef.Table));
                    break;
                case DaxVariableRef variableRef:
                    text.Append(variableRef.Name);
                    break;
                case DaxString string_:
                    text.Append(QuoteString(string_.Value));
                    break;
                case DaxNumber number:
                    // For NonUS output, every '.' in the number's text becomes ','.
                    text.Append(options.Locale == DaxLocale.NonUS
                        ? number.Text.Replace('.', ',')
                        : number.Text);
                    break;
                case DaxBoolean boolean:
                    text.Append(boolean.Value ? "TRUE" : "FALSE");
                    break;
                case DaxDate date:
                    text.Append("dt\"").Append(FormatDate(date.Value)).Append('"');
                    break;
                case DaxKeyword keyword:
                    text.Append(keyword.Text);
                    break;
                // Nothing is written, and WriteList drops the space before an omitted item, so
                // items a, omitted and b render as "a,, b".
                case DaxOmitted:
                    break;
                case DaxVerbatim verbatim:
                    // Verbatim expression text is taken to be in US convention.
                    text.Append(ConvertLocale(verbatim.Text, DaxLocale.US, options.Locale));
                    break;
                default:
                    throw new NotSupportedException(
                        $"Cannot emit a {expression.GetType().Name}.");
            }
        }

        /// <summary> Inserts text left of everything written since <paramref name="firstSpan"/>. </summary>
        private void Insert(int index, string value, int firstSpan)
        {
            // Only spans from firstSpan onward that start at or after index move. Enclosing nodes
            // record their spans after their children, so they are not yet in the list and need no
            // shift.
            text.Insert(index, value);
            for (var index2 = firstSpan; index2 < spans.Count; index2++)
            {
                var span = spans[index2];
                if (span.Start >= index)
                    spans[index2] = span with { Start = span.Start + value.Length };
            }
        }

        private void WriteBinary(DaxBinary binary)
        {
            // Left is written at the operator's rank and right at rank + 1, so (a - b) - c prints
            // as a - b - c.
            var rank = DaxPrecedence.Of(binary.Op);
            // DAX evaluates every binary operator, exponentiation included, left to right.
            WriteExpression(binary.Left, rank);
            text.Append(' ').Append(DaxPrecedence.Symbol(binary.Op)).Append(' ');
            WriteExpression(binary.Right, rank + 1);
        }

        private static bool StartsWithUnsignedNumber(DaxExpression operand)
        {
            // Recurses only down the left side of * and /. For example, 2 * x returns true because
            // its left operand is the unsigned number 2.
            switch (operand)
            {
                case DaxNumber number:
                    return !number.IsNegative;
                case DaxBinary { Op: BinaryOperator.Mult or BinaryOperator.Div } binary:
                    return StartsWithUnsignedNumber(binary.Left);
                // A power whose left operand is itself a number returns false, so 2 ^ x does not
                // count.
                case DaxBinary { Op: BinaryOperator.Power } power:
                    return power.Left is not DaxNumber && StartsWithUnsignedNumber(power.Left);
                default:
                    return false;
            }
        }

        private void WriteArguments(EquatableArray<DaxExpression> args)
        {
            text.Append('(');
            WriteList(args);
            text.Append(')');
        }

        /// <summary>
        /// Items go through WriteExpression at rank 0, so they are never wrapped because of list
        /// context.
        /// </summary>
        private void WriteList(EquatableArray<DaxExpression> items)
        {
            for (var index = 0; index < items.Count; index++)
            {
                if (index > 0)
                    WriteSeparator(spaced: items[index] is not DaxOmitted);
                WriteExpression(items[index], 0);
            }
        }

        private void WriteSeparator(bool spaced = true)
        {
            // A separator is always followed by a space unless spaced is false.
            text.Append(listSeparator);
            if (spaced)
                text.Append(' ');
        }

        private void WriteVarDeclaration(DaxVarDeclaration declaration)
        {
            text.Append("VAR ").Append(declaration.Name).Append(" = ");
            // Variable values are written at minimum rank 1; measure, column and table definitions
            // below use 0.
            WriteExpression(declaration.Value, 1);
        }

        private void WriteQuery(DaxQuery query)
        {
            // DEFINE appears only when definitions exist, and each definition starts on its own
            // line.
            if (!query.Definitions.IsEmpty)
            {
                text.Append("DEFINE");
                foreach (var definition in query.Definitions)
                {
                    text.Append('\n');
                    Write(definition);
                }
            }

            foreach (var evaluate in query.Evaluates)
            {
                // Each EVALUATE starts on a new line unless nothing has been written yet.
                if (text.Length > 0)
                    text.Append('\n');
                Write(evaluate);
            }
        }

        private void WriteDefinition(DaxDefinition definition)
        {
            switch (definition)
            {
                case DaxDefineVar defineVar:
                    text.Append("VAR ").Append(defineVar.Name).Append(" = ");
                    WriteExpression(defineVar.Value, 1);
                    break;
                case DaxDefineMeasure measure:
                    // The table name is quoted as needed and the measure name is bracketed, giving
                    // MEASURE T[Name] = expr.
                    text.Append("MEASURE ").Append(QuoteTable(measure.Table)).Append(QuoteColumn(measure.Name)).Append(" = ");
                    WriteExpression(measure.Expression, 0);
                    break;
                case DaxDefineColumn column:
                    text.Append("COLUMN ").Append(QuoteTable(column.Table)).Append(QuoteColumn(column.Name)).Append(" = ");
                    WriteExpression(column.Expression, 0);
                    break;
                case DaxDefineTable table:
                    text.Append("TABLE ").Append(QuoteTable(table.Name)).Append(" = ");
                    WriteExpression(table.Expression, 0);
                    break;
                case DaxDefineFunction function:
                    // The function name is unquoted. Write(function.Function) then emits the
                    // parameter list, " => " and the body.
                    text.Append("FUNCTION ").Append(function.Name).Append(" = ");
                    Write(function.Function);
                    break;
                case DaxDefineVerbatim verbatim:
                    // Verbatim definitions are likewise taken to be in US convention.
                    text.Append(ConvertLocale(verbatim.Text, DaxLocale.US, options.Locale));
                    break;
                default:
                    throw new NotSupportedException(
                        $"Cannot emit a {definition.GetType().Name}.");
            }
        }

        private void WriteEvaluate(DaxEvaluate evaluate)
        {
            text.Append("EVALUATE ");
            WriteExpression(evaluate.Expression, 0);

            if (!evaluate.OrderBy.IsEmpty)
            {
                // Items are separated by the locale separator plus a space, and each goes through
                // Write so it gets a span.
                text.Append("\nORDER BY ");
                for (var index = 0; index < evaluate.OrderBy.Count; index++)
                {
                    if (index > 0)
                        WriteSeparator();
                    Write(evaluate.OrderBy[index]);
                }
            }

            if (!evaluate.StartAt.IsEmpty)
            {
                // START AT values use the same list rendering as arguments.
                text.Append("\nSTART AT ");
                WriteList(evaluate.StartAt);
            }
        }

        private void WriteOrderByItem(DaxOrderByItem item)
        {
            // The direction is written only when Descending has a value; null writes neither
            // keyword.
            WriteExpression(item.Expression, 1);

            if (item.Descending is { } descending)
                text.Append(descending ? " DESC" : " ASC");
        }

        private void WriteFunctionDefinition(DaxFunctionDefinition function)
        {
            // Produces the form (a, b) => body, with each parameter written through Write.
            text.Append('(');
            for (var index = 0; index < function.Parameters.Count; index++)
            {
                if (index > 0)
                    WriteSeparator();
                Write(function.Parameters[index]);
            }

            text.Append(") => ");
            WriteExpression(function.Body, 0);
        }

        private void WriteParameter(DaxParameter parameter)
        {
            text.Append(parameter.Name);

            // The " :" marker appears only for a spec that is specified, and each of its parts is
            // appended only when that part is specified.
            if (parameter.Spec is { IsNotSpecified: false } spec)
            {
                text.Append(" :");
                if (spec.Type != ParamType.NotSpecified)
                    text.Append(' ').Append(spec.Type.GetName());
                if (spec.SubType != ParamSubType.NotSpecified)
                    text.Append(' ').Append(spec.SubType.GetName());
                if (spec.Kind != EvalKind.NotSpecified)
                    text.Append(' ').Append(spec.Kind.GetName());
            }

            // A default value, when present, follows as " = expr" at rank 0.
            if (parameter.Default is not null)
            {
                text.Append(" = ");
                WriteExpression(parameter.Default, 0);
            }
        }
    }
}
