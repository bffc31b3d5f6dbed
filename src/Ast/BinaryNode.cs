/*
 * Types DAX binary expressions. BinaryNode visits the left operand and then the right one, maps
 * the operator token through BinaryNodeHelper, and passes both results to BinaryOperatorResultType
 * to get the scalar result type. Concatenation, AND/OR and power always have the same result type,
 * arithmetic operators choose theirs from the operand types, and comparisons report a semantic
 * error when ValidComparison fails but still yield Boolean. The helper also has the rules for
 * combining two types (CoerceDataTypes, DecayDataTypes), which reorder their arguments by enum
 * order so each rule needs to check only one orientation.
 */
using Antlr4.Runtime;
using Microsoft.AnalysisServices.Tabular;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Ast;

public static class BinaryNodeHelper
{
    /// <summary>
    /// Maps a lexer token type to its operator; "==" maps to StrictEq, typed and reported as a
    /// comparison.
    /// </summary>
    static readonly Dictionary<int, BinaryOperator> BinaryOperatorMap = new()
    {
        { DaxParser.CONC, BinaryOperator.Concat },
        { DaxParser.MULT, BinaryOperator.Mult },
        { DaxParser.DIV, BinaryOperator.Div },
        { DaxParser.ADD, BinaryOperator.Add },
        { DaxParser.SUB, BinaryOperator.Sub },
        { DaxParser.POW, BinaryOperator.Power },

        { DaxParser.EQ, BinaryOperator.Eq },
        { DaxParser.STRICTEQ, BinaryOperator.StrictEq },

        { DaxParser.L, BinaryOperator.Lt },
        { DaxParser.G, BinaryOperator.Gt },
        { DaxParser.NE, BinaryOperator.Ne },
        { DaxParser.LE, BinaryOperator.Le },
        { DaxParser.GE, BinaryOperator.Ge },

        { DaxParser.AND, BinaryOperator.And },
        { DaxParser.OR, BinaryOperator.Or }
    };

    /// <summary>
    /// Relies on the comparison members being declared one after another in BinaryOperator, from
    /// StrictEq through Ge, so a single range check covers all of them.
    /// </summary>
    public static bool IsComparison(this BinaryOperator op) => op >= BinaryOperator.StrictEq && op <= BinaryOperator.Ge;

    /// <summary>
    /// Indexes the dictionary directly, so any token type not in BinaryOperatorMap throws
    /// KeyNotFoundException instead of returning a default operator.
    /// </summary>
    public static BinaryOperator FromToken(int tokenType) => BinaryOperatorMap[tokenType];

    /// <summary>
    /// Checks run in order and the first match wins: Int64 against DateTime passes the
    /// date-or-numeric check, String against Binary passes the text check, while Boolean against
    /// Int64 returns false because Boolean is neither date/numeric nor text.
    /// </summary>
    public static bool IsComparableTo(this DataType dataType, DataType other)
    {
        // Comparison reference: 		// https://docs.microsoft.com/en-us/sql/t-sql/language-elements/comparison-operators-transact-sql#implicit-conversion-for-character-strings
        /*
            DATATYPE A					DATATYPE B
            any							any						true
            any							Unknown					true
            Unknown						any						true
            Unknown						Unknown					true
            Text						Text					true
            Int							Int						true
            Int							Double					true
            Int							DateTime				true
            Int							Decimal					true
            Text						Bool					false
            Currency (Fixed Decimal)	Currency (Fixed Decimal) true
            Text						DateTime				false
            Text						Double					false
            Text						Int						false
        */
        if (dataType == other)
            return true;
        if (dataType == DataType.Variant || other == DataType.Variant)
            return true;
        if (dataType == DataType.Unknown || other == DataType.Unknown)
            return true;
        if (dataType.IsDateOrNumeric() && other.IsDateOrNumeric())
            return true;
        if (dataType.IsText() && other.IsText())
            return true;
        return false;
    }

    public static bool IsDateOrNumeric(this DataType dataType)
        => dataType.IsNumeric() || dataType == DataType.DateTime;

    public static bool IsText(this DataType dataType)
        => dataType == DataType.String || dataType == DataType.Binary;

    /// <summary>
    /// Variant counts as numeric here, so IsDateOrNumeric is also true for Variant.
    /// </summary>
    public static bool IsNumeric(this DataType dataType)
    {
        return dataType switch
        {
            DataType.Int64 or DataType.Double or DataType.Decimal => true,
            _ => dataType == DataType.Variant,
        };
    }

    /// <summary>
    /// Example: (Boolean, Double) is swapped so the smaller enum value comes first, giving (Double,
    /// Boolean), and the Boolean branch returns Double. Any pair that includes String returns
    /// String once String is in first position.
    /// </summary>
    public static DataType CoerceDataTypes(DataType first, DataType second)
    {
        if (first == second)
            return first;
        // After this swap only the ordering first < second has to be handled by the checks below.
        if (first > second)
            return CoerceDataTypes(second, first);

        // first will be the min value of the two
        // below... only Boolean, Int64, Double, Datetime, Decimal, String are used in the first parameter

        if (first == DataType.String) // Text...any non-numerics => Text
            return DataType.String;
        // A date or number absorbs a Boolean, so (Int64, Boolean) yields Int64 here, whereas
        // DecayDataTypes would turn the same pair into Variant.
        if (first.IsDateOrNumeric() && second == DataType.Boolean)
        {
            return first;
        }

        return DecayDataTypes(first, second);
    }

    /// <summary>
    /// Variant in either position yields Variant. A Variant first operand is moved into second
    /// place by the swapping recursion and then caught by the Variant check.
    /// </summary>
    public static DataType DecayDataTypes(DataType first, DataType second)
    // combine two nodes into a single result type.
    {
        if (first == second)
            return first;
        if (second == DataType.Variant)
            return DataType.Variant;
        if (first > second)
            return DecayDataTypes(second, first);

        // first will be the min value of the two
        // all data types are used in the 1st param
        if (second == DataType.Unknown)
            return first;
        // Example: (String, Int64) reaches here and yields Variant, because String is not
        // date-or-numeric.
        if (!first.IsDateOrNumeric() || !second.IsDateOrNumeric()) // all below are "DateOrNumeric"
            return DataType.Variant;
        // Int64 with Decimal is the only mixed numeric pair that keeps Decimal. The swap
        // guarantees Int64 arrives first. Every other mixed date/numeric pair, such as Int64 with
        // Double, falls through to Double.
        if (first == DataType.Int64 && second == DataType.Decimal)
            return DataType.Decimal;
        return DataType.Double;
    }

    /// <summary>
    /// Computes the result type of one binary operator from the operand types. Only comparisons use
    /// context and visitor, which they need to report the error.
    /// </summary>
    internal static DataType BinaryOperatorResultType(DaxResult left, DaxResult right, int tokenType,
        ParserRuleContext context, DaxVisitor visitor)
    {
        var l = left.DataType;
        var r = right.DataType;

        switch (tokenType)
        {
            case DaxParser.CONC:
                return DataType.String;

            case DaxParser.AND:
            case DaxParser.OR:
                return DataType.Boolean;

            case DaxParser.POW:
                return DataType.Double;

            case DaxParser.DIV:
                // Examples: Int64/Int64 gives Double, Decimal/Int64 gives Decimal, Decimal/Variant
                // gives Variant, and Variant/Decimal falls through to Double.
                if (l == DataType.Variant && r != DataType.Decimal) return DataType.Variant;
                if (l == DataType.Decimal && r == DataType.Variant) return DataType.Variant;
                if (l == DataType.Decimal && r != DataType.Decimal) return DataType.Decimal;
                return DataType.Double;

            case DaxParser.MULT:
                if (l == DataType.Variant || r == DataType.Variant) return DataType.Variant;
                // Exactly one Decimal operand gives Decimal (Decimal*Int64 → Decimal). Two Decimal
                // operands skip this line and end up at the final Double.
                if ((l == DataType.Decimal) ^ (r == DataType.Decimal)) return DataType.Decimal;

                // String and DateTime multiply as Double too, so String*Int64 yields Double.
                if (CoercedAsDouble(l) || CoercedAsDouble(r)) // l or r are FLOAT
                    return DataType.Double;

                if (CoercedAsInt(l) && CoercedAsInt(r)) // l and r are Int
                    return DataType.Int64;

                return DataType.Double;

            // DateTime is checked before Variant, so DateTime + Variant yields DateTime.
            case DaxParser.ADD:
                if (l == DataType.DateTime || r == DataType.DateTime) return DataType.DateTime;
                if (l == DataType.Variant || r == DataType.Variant) return DataType.Variant;

                if (CoercedAsDouble(l) || CoercedAsDouble(r)) // l or r are FLOAT
                    return DataType.Double;

                if (l == DataType.Decimal || r == DataType.Decimal)
                {
                    return DataType.Decimal;
                }

                if (CoercedAsInt(l) && CoercedAsInt(r)) // l and r are Int
                    return DataType.Int64;

                return DataType.Double;

            case DaxParser.SUB:
                // Only a DateTime on the left keeps DateTime: Int64 - DateTime hits the float
                // check and yields Double. A Variant on the right is checked after the float
                // check, so Double - Variant yields Double while Int64 - Variant yields Variant.
                if (l == DataType.Variant) return DataType.Variant;
                if (l == DataType.DateTime) return DataType.DateTime;
                if (CoercedAsDouble(l) || CoercedAsDouble(r)) // l or r are FLOAT
                    return DataType.Double;
                if (r == DataType.Variant) return DataType.Variant;

                if (l == DataType.Decimal || r == DataType.Decimal)
                {
                    return DataType.Decimal;
                }

                if (CoercedAsInt(l) && CoercedAsInt(r)) // l and r are Int
                    return DataType.Int64;

                return DataType.Double;

            case DaxParser.STRICTEQ:
            case DaxParser.EQ:
            case DaxParser.NE:
            case DaxParser.L:
            case DaxParser.G:
            case DaxParser.LE:
            case DaxParser.GE:
                // A failed check is reported, but Boolean is still returned so the analysis of the
                // surrounding expression can go on.
                if (!ValidComparison(left, right))
                    visitor.SemanticError(SemanticErrors.ComparisonDataTypes, context, l.GetName(), r.GetName());
                return DataType.Boolean;
            default:
                // Reached for any token type outside the operators handled above.
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The scalar check comes first, so a table operand fails even when it is blank. A blank scalar
    /// can be compared with any other scalar.
    /// </summary>
    public static bool ValidComparison(DaxResult left, DaxResult right)
    {
        if (!left.IsScalar || !right.IsScalar) return false;
        if (left.IsBlank || right.IsBlank) return true;

        return IsComparableTo(left.DataType, right.DataType);
    }

    public static bool ValidComparison(DaxBaseNode left, DaxBaseNode right)
        => ValidComparison(left.Result, right.Result);

    /// <summary>
    /// DateTime and String join Double in the floating-point group for arithmetic typing.
    /// </summary>
    static bool CoercedAsDouble(DataType dt) => dt == DataType.Double || dt == DataType.DateTime || dt == DataType.String;

    /// <summary>
    /// Example: Boolean becomes Int64; Double, DateTime and String become Double; every other type
    /// is returned unchanged.
    /// </summary>
    public static DataType CoerceAsNumeric(DataType dt)
        => dt switch
        {
            DataType.Boolean => DataType.Int64,
            var _ when CoercedAsDouble(dt) => DataType.Double,
            _ => dt,
        };

    /// <summary>
    /// Unknown counts as integer, so Unknown + Int64 yields Int64 and not Double.
    /// </summary>
    static bool CoercedAsInt(DataType dt)
        => dt == DataType.Int64 || dt == DataType.Boolean || dt == DataType.Unknown;
}

/// <summary>
/// Children yields Left before Right, the order in which the operands appear in the source.
/// </summary>
public class BinaryNode : DaxNode<DaxParser.BinaryExprContext>
{
    public override string ToString() => base.ToString() + " " + Operator.ToString();

    public override IEnumerable<DaxBaseNode> Children
    {
        get
        {
            yield return Left;
            yield return Right;
        }
    }

    public override bool IsLeaf => false;

    public DaxBaseNode Left { get; internal set; } = default!;
    public DaxBaseNode Right { get; internal set; } = default!;

    public BinaryOperator Operator { get; internal set; }

    public int OperatorToken { get; internal set; }

    /// <summary>
    /// The operands are visited left before right, so semantic errors are recorded in source order.
    /// The result type is computed only after both operands have results.
    /// </summary>
    internal override void Accept(DaxVisitor visitor, DaxParser.BinaryExprContext context)
    {
        Left = visitor.Visit(context.left);
        OperatorToken = context.op.Type;
        Operator = BinaryNodeHelper.FromToken(context.op.Type);

        var rhsExpr = context.right;
        // When the parser has recovered without a right operand, an UnknownNode stands in for it
        // so Right is never null and the result type can still be computed.
        if (rhsExpr == null)
        {
            visitor.SemanticError(SemanticErrors.MissingRightOperand, context, Operator.ToString());
            var stop = context.Stop ?? context.Start;
            // The placeholder span starts one character past the start of the last token of the
            // expression, falling back to the first token when there is no stop token.
            Right = new UnknownNode(visitor, stop.StartIndex + 1, stop.StopIndex + 1);
        }
        else
        {
            Right = visitor.Visit(rhsExpr);
        }
        visitor.Assert_IsScalar(Left.Result, context.left);
        visitor.Assert_IsScalar(Right.Result, rhsExpr);
        // Type errors in the operands were already reported by the scalar assertions above. This
        // line only wraps the computed type in a scalar result.
        Result = DaxResult.ScalarFactory.FromType(BinaryNodeHelper.BinaryOperatorResultType(Left.Result, Right.Result, context.op.Type, context, visitor));
    }
}
