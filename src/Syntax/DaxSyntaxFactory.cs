using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;
using System.Globalization;

namespace Dax.Analyzer.Syntax;

/// <summary>Helpers for building synthetic DAX syntax trees.</summary>
/// <remarks>
/// Everything returned carries no <see cref="DaxSyntaxNode.Origin" />, so
/// <c>DaxScript.Format</c> prints it in canonical form.
/// </remarks>
internal static class DaxSyntaxFactory
{
    /// <summary>Creates a call to <paramref name="function" />.</summary>
    /// <remarks>
    /// Nothing checks that the function accepts this number of arguments.
    /// </remarks>
    public static DaxCall Call(DaxFunction function, params DaxExpression[] args)
        => Call(function.GetName(), args);

    /// <summary>Creates a call to the function named <paramref name="name" />.</summary>
    /// <remarks>See the note on the <see cref="DaxFunction" /> overload.</remarks>
    public static DaxCall Call(string name, params DaxExpression[] args)
        => new(name, [.. args]);

    /// <summary>Creates <c>[Measure]</c> or <c>'Table'[Measure]</c>, with the optional
    /// <c>USERELATIONSHIP</c> filters a measure reference can carry.</summary>
    public static DaxMeasureCall MeasureCall(DaxMeasureRef measure, params DaxExpression[] filters)
        => new(measure, [.. filters]);

    /// <summary>Creates a column reference in the current canonical form.</summary>
    public static DaxColumnRef Column(Column column) => Column(column.Table.Name, column.Name);

    /// <summary>Creates a column reference in the current canonical form.</summary>
    public static DaxColumnRef Column(string table, string column) => new(table, column);

    /// <summary>Creates a measure reference in the current canonical form.</summary>
    public static DaxMeasureRef Measure(Measure measure) => new(null, measure.Name);

    /// <summary>Creates a measure reference, optionally qualified with its home table.</summary>
    public static DaxMeasureRef Measure(string measure, string? table = null) => new(table, measure);

    /// <summary>Creates a table reference in the current canonical form.</summary>
    public static DaxTableRef Table(Table table) => new(table.Name);

    /// <summary>Creates a table reference in the current canonical form.</summary>
    public static DaxTableRef Table(string table) => new(table);

    /// <summary>Creates a <c>VAR</c> declaration.</summary>
    public static DaxVarDeclaration Var(string name, DaxExpression value) => new(name, value);

    /// <summary>Creates a variable reference.</summary>
    public static DaxVariableRef VarRef(string name) => new(name);

    /// <summary><c>VAR … RETURN …</c> (or, with no variables, just the return expression).</summary>
    public static DaxVarBlock Block(IEnumerable<DaxVarDeclaration> variables, DaxExpression @return)
        => new(variables.ToEquatableArray(), @return);

    /// <summary>Creates a <c>"text"</c> literal.</summary>
    public static DaxString Str(string value) => new(value);

    /// <summary>Creates a whole-number literal, e.g. <c>7</c>.</summary>
    /// <remarks><see cref="long.MinValue" /> has no literal syntax in DAX
    /// (minus is a separate operator) and is rejected.</remarks>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="value" /> is
    /// <see cref="long.MinValue" />.</exception>
    public static DaxNumber Num(long value)
        => value == long.MinValue
            ? throw new ArgumentOutOfRangeException(nameof(value), value, "DAX has no literal for this value.")
            : new(value.ToString(CultureInfo.InvariantCulture));

    /// <summary>Creates a fixed-decimal literal, e.g. <c>1.5</c>.</summary>
    /// <remarks>A whole value is written with a trailing <c>.0</c>.</remarks>
    public static DaxNumber Num(decimal value) => new(AsReal(value.ToString(CultureInfo.InvariantCulture)));

    /// <summary>Creates a floating-point (“real”) literal, e.g. <c>1.0E-06</c>.</summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="value" /> is NaN or infinite (DAX has no literal for either).</exception>
    public static DaxNumber Num(double value)
        => double.IsFinite(value)
            ? new(AsReal(value.ToString("R", CultureInfo.InvariantCulture)))
            : throw new ArgumentOutOfRangeException(nameof(value), value, "DAX has no literal for NaN or infinity.");

    /// <summary>
    /// Decides whether the text already reads as a real number: "1.5" and "1E-06" are returned as
    /// they are, while "7" becomes "7.0", so a whole decimal or double never prints as a
    /// whole-number literal. Double "R" output uses an upper-case E, so only that letter is
    /// checked.
    /// </summary>
    private static string AsReal(string number)
        => number.IndexOfAny(['.', 'E']) >= 0 ? number : number + ".0";

    /// <summary>Creates a <c>TRUE</c>/<c>FALSE</c> literal.</summary>
    public static DaxBoolean Bool(bool value) => new(value);

    /// <summary>Creates a date literal.</summary>
    public static DaxDate Date(DateTime value) => new(value);

    /// <summary>Creates a <c>BLANK()</c> call.</summary>
    public static DaxCall Blank() => Call(DaxFunction.BLANK);

    /// <summary>Creates a binary operator expression, e.g. <c>a + b</c>.</summary>
    public static DaxBinary Binary(BinaryOperator op, DaxExpression left, DaxExpression right) => new(op, left, right);

    /// <summary>Creates a logical <c>NOT</c>.</summary>
    public static DaxUnary Not(DaxExpression operand) => new(UnaryOperator.Not, operand);

    /// <summary>Creates a numeric negation (minus sign).</summary>
    public static DaxUnary Neg(DaxExpression operand) => new(UnaryOperator.Minus, operand);

    /// <summary>Creates a <c>IN</c> table membership test.</summary>
    public static DaxIn In(DaxExpression value, DaxExpression table) => new(value, table);

    /// <summary>Creates a parenthesized <c>(a, b)</c> tuple.</summary>
    public static DaxTuple Tuple(params DaxExpression[] items) => new([.. items]);

    /// <summary>Creates a <c>{ (a), (b) }</c> table constructor.</summary>
    public static DaxTableConstructor TableCtor(params DaxExpression[] rows) => new([.. rows]);

    /// <summary>Creates a keyword.</summary>
    public static DaxKeyword Keyword(string text) => new(text);

    /// <summary>Creates an omitted argument (an empty argument position in a call).</summary>
    public static DaxOmitted Omitted() => new();

    /// <summary>Creates a run of text that is printed as it is.</summary>
    public static DaxVerbatim Verbatim(string text, bool isAtomic = false) => new(text, isAtomic);
}
