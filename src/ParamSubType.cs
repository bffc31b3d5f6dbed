/*
 * Finer scalar type of a function parameter, with NotSpecified as the zero default.
 */
using System;

namespace Dax.Analyzer
{
    public enum ParamSubType
    {
        NotSpecified,
        Variant,
        Int64,
        Decimal,
        Double,
        String,
        DateTime,
        Boolean,
        Numeric
    }
}
