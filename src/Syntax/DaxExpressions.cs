/*
 * Defines DAX expression nodes for a syntax tree, along with the precedence ranks and operator
 * symbols used when printing them. Each node lists its direct children in a fixed order through
 * Children. WithChildrenCore copies the record with `with`, reading replacement children back at
 * those same positions. That matching order is what lets generic tree rewrites replace children
 * without knowing the node's type.
 */
using Dax.Analyzer.Ast;

namespace Dax.Analyzer.Syntax;

/// <summary>
/// Binding strength of DAX expressions, used when printing a tree back to text: a child is
/// wrapped in parentheses only when its precedence is looser than what its parent requires.
/// </summary>
internal static class DaxPrecedence
{
    /// <summary>
    /// Higher ranks bind tighter. For example, Additive (7) under Multiplicative (9) is looser, so
    /// `a + b` becomes `(a + b) * c`; Atom (11) never needs wrapping.
    /// </summary>
    public const int Lowest = 0;
    public const int Or = 1;
    public const int And = 2;
    public const int Not = 3;
    public const int Comparison = 4; // = <> < > <= >= and ==
    public const int In = 5;
    public const int Concat = 6;
    public const int Additive = 7;
    public const int Sign = 8; // unary + and -
    public const int Multiplicative = 9;
    public const int Power = 10;
    public const int Atom = 11;

    /// <summary>
    /// Arm order matters: the NOT arm must precede the general DaxUnary arm, or NOT would get Sign.
    /// A negative number ranks as Sign, so as an operand of `^` (Power 10) it gets wrapped as
    /// `(-3)^2`. Non-atomic verbatim text and VAR blocks rank Lowest, so they are wrapped under any
    /// parent that requires more than Lowest.
    /// </summary>
    public static int Of(DaxExpression expression) => expression switch {
        DaxBinary binary => Of(binary.Op),
        DaxUnary { Op: Ast.UnaryOperator.Not } => Not,
        DaxUnary => Sign,
        DaxIn => In,
        DaxNumber { IsNegative: true } => Sign,
        DaxVarBlock => Lowest, // VAR/RETURN parses as a general expression
        DaxVerbatim { IsAtomic: false } => Lowest,
        _ => Atom,
    };

    /// <summary>
    /// Every operator without its own arm falls through to Comparison. A new non-comparison
    /// operator therefore needs an arm here, or it will print with comparison precedence.
    /// </summary>
    public static int Of(BinaryOperator op) => op switch {
        BinaryOperator.Or => Or,
        BinaryOperator.And => And,
        BinaryOperator.Concat => Concat,
        BinaryOperator.Add or BinaryOperator.Sub => Additive,
        BinaryOperator.Mult or BinaryOperator.Div => Multiplicative,
        BinaryOperator.Power => Power,
        _ => Comparison,
    };

    /// <summary>
    /// Unlike Of, this has no default symbol; an operator missing here throws at print time.
    /// </summary>
    public static string Symbol(BinaryOperator op) => op switch {
        BinaryOperator.Add => "+",
        BinaryOperator.Sub => "-",
        BinaryOperator.Mult => "*",
        BinaryOperator.Div => "/",
        BinaryOperator.Power => "^",
        BinaryOperator.Concat => "&",
        BinaryOperator.Eq => "=",
        BinaryOperator.StrictEq => "==",
        BinaryOperator.Lt => "<",
        BinaryOperator.Gt => ">",
        BinaryOperator.Ne => "<>",
        BinaryOperator.Le => "<=",
        BinaryOperator.Ge => ">=",
        BinaryOperator.And => "&&",
        BinaryOperator.Or => "||",
        _ => throw new ArgumentOutOfRangeException(nameof(op), op, null),
    };
}

/// <summary>A call to a function by name: <c>NAME(args)</c>.</summary>
internal sealed record DaxCall(
    string Name,
    EquatableArray<DaxExpression> Args) : DaxExpression
{
    /// <summary>
    /// Arguments in call order; a call with no arguments has no children.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => ChildList(Args);

    /// <summary>
    /// The whole child list becomes the argument list, so a rewrite may change the argument count.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with { Args = Slice<DaxExpression>(children, 0, children.Count) };
}

/// <summary>A call to a model measure: <c>[Total Sales](args)</c>.</summary>
internal sealed record DaxMeasureCall(
    DaxMeasureRef Measure,
    EquatableArray<DaxExpression> Args) : DaxExpression
{
    public override IReadOnlyList<DaxSyntaxNode> Children
    {
        get
        {
            // The measure reference goes at index 0 and the arguments follow. For example, two
            // arguments give three items.
            var items = new DaxSyntaxNode[1 + Args.Count];
            var index = 0;
            items[index] = Measure; index++;
            foreach (var arg in Args) { items[index] = arg; index++; }
            return items;
        }
    }

    /// <summary>
    /// Must mirror the Children layout: index 0 is read as the measure, and the remaining Count - 1
    /// nodes become the arguments.
    /// </summary>
    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with
           {
               Measure = Child<DaxMeasureRef>(children, 0),
               Args = Slice<DaxExpression>(children, 1, children.Count - 1),
           };
}

/// <summary>An infix operator expression: arithmetic, comparison, concatenation, or logical.</summary>
internal sealed record DaxBinary(
    BinaryOperator Op,
    DaxExpression Left,
    DaxExpression Right) : DaxExpression
{
    /// <summary>
    /// Left is index 0 and Right is index 1, matching how WithChildrenCore reads them back.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => [Left, Right];

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with
           {
               Left = Child<DaxExpression>(children, 0),
               Right = Child<DaxExpression>(children, 1),
           };
}

/// <summary>A unary operator expression: sign or <c>NOT</c>.</summary>
internal sealed record DaxUnary(
    UnaryOperator Op,
    DaxExpression Operand) : DaxExpression
{
    public override IReadOnlyList<DaxSyntaxNode> Children => [Operand];

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with { Operand = Child<DaxExpression>(children, 0) };
}

/// <summary><c>value IN table</c>.</summary>
internal sealed record DaxIn(
    DaxExpression Value,
    DaxExpression Table) : DaxExpression
{
    /// <summary>
    /// Value is index 0 and Table is index 1; WithChildrenCore relies on this order.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => [Value, Table];

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with { Value = Child<DaxExpression>(children, 0), Table = Child<DaxExpression>(children, 1) };
}

/// <summary>A tuple <c>(a, b, …)</c>.</summary>
internal sealed record DaxTuple(EquatableArray<DaxExpression> Items) : DaxExpression
{
    /// <summary>
    /// Each tuple item is a child, in source order.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => ChildList(Items);

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with { Items = Slice<DaxExpression>(children, 0, children.Count) };
}

/// <summary>An inline table constructor <c>{ row, row, ... }</c>.</summary>
internal sealed record DaxTableConstructor(EquatableArray<DaxExpression> Rows) : DaxExpression
{
    /// <summary>
    /// Each row expression is a child; rebuilding takes the whole list as the new rows.
    /// </summary>
    public override IReadOnlyList<DaxSyntaxNode> Children => ChildList(Rows);

    protected override DaxSyntaxNode WithChildrenCore(IReadOnlyList<DaxSyntaxNode> children)
        => this with { Rows = Slice<DaxExpression>(children, 0, children.Count) };
}
