/*
 * Shared helpers for parameter specs: mapping subtypes to Tabular data types, the spec record with
 * its two preset values, ref-type testing, and the upper-case names used in diagnostics.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using DaxParser = Dax.Analyzer.Internal.DaxParser;
using DaxParserBase = Dax.Analyzer.Internal.DaxParserBase;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

public static class ParamSubTypeExtension
{
    /// <summary>
    /// Returns false for subtypes with no single data type, such as Numeric and NotSpecified, which
    /// map to Unknown.
    /// </summary>
    public static bool TryGetDataType(this ParamSubType subType, out DataType dataType)
    {
        dataType = subType switch
        {
            ParamSubType.Variant                                      => DataType.Variant,
            ParamSubType.Int64                                        => DataType.Int64,
            ParamSubType.Decimal                                      => DataType.Decimal,
            ParamSubType.Double                                       => DataType.Double,
            ParamSubType.String                                       => DataType.String,
            ParamSubType.DateTime                                     => DataType.DateTime,
            ParamSubType.Boolean                                      => DataType.Boolean,
            _                                                         => DataType.Unknown,
        };
        return dataType != DataType.Unknown;
    }
}

/// <summary>
/// As a record it compares by value, so a spec can be matched against Default or NotSpecified with
/// ==.
/// </summary>
public record UdfParamSpec(ParamType Type, ParamSubType SubType, EvalKind Kind)
{
    /// <summary>
    /// The spec that inference gives a parameter written with no spec clause.
    /// </summary>
    public static UdfParamSpec Default { get; } = new(ParamType.AnyVal, ParamSubType.NotSpecified, EvalKind.Val);

    public static UdfParamSpec NotSpecified { get; } = new(ParamType.NotSpecified, ParamSubType.NotSpecified,
        EvalKind.NotSpecified);

    public bool IsNotSpecified
        => Type is ParamType.NotSpecified && SubType is ParamSubType.NotSpecified &&
           Kind is EvalKind.NotSpecified;
}

public static class ParamTypeExtensions
{
    /// <summary>
    /// These five ref types get EXPR by default during inference, and validation rejects them when
    /// marked VAL.
    /// </summary>
    public static bool IsObjectRef(this ParamType type)
    {
        return type is ParamType.ColumnRef or ParamType.TableRef or ParamType.MeasureRef or ParamType.CalendarRef
            or ParamType.AnyRef;
    }

    public static string GetName(this ParamType type)
    {
        // Names are the enum member names in upper case, so ParamType.ColumnRef gives COLUMNREF.
        return type.ToString().ToUpperInvariant();
    }

    public static string GetName(this ParamSubType type)
    {
        return type.ToString().ToUpperInvariant();
    }

    public static string GetName(this EvalKind type)
    {
        return type.ToString().ToUpperInvariant();
    }
}
