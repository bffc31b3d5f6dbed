/*
 * Result kinds an expression can return, from tables to specific scalars.
 */
using Antlr4.Runtime.Misc;
using Dax.Analyzer.Ast.Visitor;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util;

public enum ReturnValue
{
    /// <summary>
    /// Zero, so a default ReturnValue reads as None.
    /// </summary>
    None = 0,
    SingleColumnTable,
    Table,
    AnyScalar,
    Boolean,
    Decimal,
    DateTime,
    Double,
    Integer,
    String,
    Variant,
    TableOrScalar
}
