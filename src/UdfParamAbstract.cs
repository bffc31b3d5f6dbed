/*
 * Turns the declaration of one user-defined function parameter into a typed variable. The
 * constructor reads the written type, subtype and evaluation kind from the parse tree, fills in
 * the parts left out and reports invalid combinations to the visitor. It also keeps the tree for
 * later access to the default expression. The static helpers repeat the same read-and-infer path
 * for callers that hold only the parse tree, so both routes agree on a parameter's spec. Result
 * turns the inferred spec into a cached result shape, and ValidateUdfDefault checks a bound
 * default expression against that spec.
 */
using System.Collections.Immutable;
using Dax.Analyzer.Ast;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using DaxParser = Dax.Analyzer.Internal.DaxParser;
using Dax.Analyzer.Parser;
using DaxParserBase = Dax.Analyzer.Internal.DaxParserBase;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Antlr4.Runtime;
using DataType = Microsoft.AnalysisServices.Tabular.DataType;
using static Dax.Analyzer.Parser.DaxResult;

namespace Dax.Analyzer;

public class UdfParamAbstract : DaxVariable
{
    /// <summary>
    /// EXPR parameters are passed by reference, and a ref type written without a kind is inferred
    /// to EXPR, so it counts too.
    /// </summary>
    public bool PassByRef => ParamSpec.Kind == EvalKind.Expr;

    public UdfParamSpec ParamSpec { get; }

    /// <summary>
    /// The spec as written, with omitted parts left NotSpecified; ParamSpec is this spec after
    /// inference fills those parts.
    /// </summary>
    public UdfParamSpec ExactParamSpec { get; }

    internal DaxParser.UdfParamContext Context { get; }

    public bool HasDefault => Context?.defaultExpr is not null;

    private DaxResult? result;

    public override DaxResult Result
    {
        get
        {
            // Built on the first read and kept in the field, so later reads return the same
            // instance.
            if (result is null)
            {
                if (PassByRef)
                {
                    result = TableFactory.Column(new DaxColumn(this));
                }
                else if (ParamSpec.SubType is ParamSubType.NotSpecified)
                {
                    // Without a subtype the shape follows the type: SCALAR gives a Variant scalar
                    // and TABLE an empty table. Any other type, such as ANY or a ref type marked
                    // VAL, gives a column that stands for the parameter.
                    result = ParamSpec.Type switch
                    {
                        ParamType.Scalar => ScalarFactory.FromType(DataType.Variant),
                        ParamType.Table  => TableFactory.Empty(),
                        _                => TableFactory.Column(new DaxColumn(this))
                    };
                }
                else
                {
                    // Subtypes without a single data type fall back to Double; NUMERIC maps to
                    // Unknown in TryGetDataType, so a NUMERIC parameter yields a Double scalar.
                    if (!ParamSpec.SubType.TryGetDataType(out var dataType))
                    {
                        dataType = DataType.Double;
                    }
                    result = ScalarFactory.FromType(dataType);
                }
            }
            return result;
        }
    }

    internal DaxParser.ExprContext? DefaultExpressionCst => Context?.defaultExpr;

    internal UdfParamAbstract(DaxVisitor visitor, DaxParser.UdfParamContext cst)
    {
        Name = cst.Start.Text;
        ExactParamSpec = GetExactParamSpec(cst);
        ParamSpec = GetInferredParamSpec(ExactParamSpec);
        // Checks the inferred spec, so an omitted kind is judged as the kind inference chose;
        // problems are reported through the visitor rather than thrown, and construction still
        // completes.
        ValidateParamSpec(ParamSpec, visitor, cst);
        Context = cst;
    }

    /// <summary>
    /// At most one error is reported per parameter, since each failing check returns. With VAL, a
    /// table may not carry a subtype and no ref type is allowed.
    /// </summary>
    private static void ValidateParamSpec(UdfParamSpec spec, DaxVisitor visitor, DaxParser.UdfParamContext context)
    {
        if (spec.Kind == EvalKind.Val)
        {
            if (spec.Type == ParamType.Table && spec.SubType is not ParamSubType.NotSpecified)
            {
                visitor.SemanticError(
                    string.Format(SemanticErrors.InvalidParamSpec, spec.Type.GetName(), spec.SubType.GetName()), context);
                return;
            }
            if (spec.Type.IsObjectRef())
            {
                visitor.SemanticError(
                    string.Format(SemanticErrors.InvalidParamSpec, spec.Type.GetName(), spec.Kind.GetName()), context);
                return;
            }
        }
        else
        {
            // This branch covers EXPR and a kind left unspecified. Inference leaves the kind
            // unspecified only when a subtype was written without a type, which makes the type
            // SCALAR, and SCALAR passes both checks here.
            if ((spec.Type.IsObjectRef() || spec.Type == ParamType.Table) &&
                 spec.SubType is not ParamSubType.NotSpecified)
            {
                visitor.SemanticError(
                    string.Format(SemanticErrors.InvalidParamSpec, spec.Type.GetName(), spec.SubType.GetName()), context);
                return;
            }
            // Inference turns ANY with no kind into VAL, so reaching this check means ANY was
            // combined with EXPR; the message shows the type as ANYVAL.
            if (spec.Type is ParamType.AnyVal)
            {
                visitor.SemanticError(
                    string.Format(SemanticErrors.InvalidParamSpec, spec.Type.GetName(), spec.Kind.GetName()), context);
            }
        }
    }

    /// <summary>
    /// Gives the same inferred spec as the constructor, without creating a variable or reporting
    /// errors.
    /// </summary>
    internal static bool IsPassByReference(DaxParser.UdfParamContext param, out UdfParamSpec inferredSpec)
    {
        var exactSpec = GetExactParamSpec(param);
        inferredSpec = GetInferredParamSpec(exactSpec);
        return inferredSpec.Kind == EvalKind.Expr;
    }

    internal static bool HasDefaultExpression(DaxParser.UdfParamContext param) => param?.defaultExpr is not null;

    internal static UdfParamSpec GetParamSpec(DaxParser.UdfParamContext param)
        => GetInferredParamSpec(GetExactParamSpec(param));

    /// <summary>
    /// A mismatched default produces a warning rather than a semantic error, and the expected type
    /// text comes from GetExpectedTypeName.
    /// </summary>
    internal static void ValidateUdfDefault(DaxVisitor visitor, string paramName, UdfParamSpec spec,
        DaxBaseNode defaultExpr, ParserRuleContext cst)
    {
        var validation = UdfInvocationNode.ValidateUdfArg(defaultExpr, spec);
        if (validation.Status is ValidationStatus.Valid)
        {
            return;
        }

        visitor.Warning(Warnings.UDFDefaultExpressionTypeMismatch, defaultExpr, paramName, GetExpectedTypeName(spec));
    }

    internal static string GetExpectedTypeName(UdfParamSpec spec)
    {
        // Names the subtype when one was written, otherwise the type; SCALAR INT64 gives INT64,
        // TABLE gives TABLE, and a spec with no type gives an empty string.
        return spec.SubType switch
        {
            ParamSubType.NotSpecified => spec.Type is ParamType.NotSpecified ? string.Empty : spec.Type.GetName(),
            _                         => spec.SubType.GetName()
        };
    }

    private static UdfParamSpec GetExactParamSpec(DaxParser.UdfParamContext param)
    {
        var context = param.udfParamSpec();
        // With no spec clause every part stays NotSpecified, and inference turns that into ANY
        // with VAL, which equals UdfParamSpec.Default.
        if (context is null)
        {
            return UdfParamSpec.NotSpecified;
        }

        var evalKind = GetEvalKind(context);
        var subType = GetSubType(context);
        var type = GetParamType(context);

        return new UdfParamSpec(type, subType, evalKind);
    }

    private static UdfParamSpec GetInferredParamSpec(UdfParamSpec exactParamSpec)
    {
        var (paramType, subType, evalKind) = exactParamSpec;

        // Only missing parts are filled; a written kind is never changed even if it clashes with
        // the type, so such clashes are left to ValidateParamSpec.
        switch (paramType)
        {
            case ParamType.ColumnRef or ParamType.TableRef or ParamType.MeasureRef or ParamType.CalendarRef
                or ParamType.AnyRef:
            {
                if (evalKind is EvalKind.NotSpecified)
                {
                    evalKind = EvalKind.Expr;
                }
                break;
            }
            case ParamType.Scalar or ParamType.Table or ParamType.AnyVal:
            {
                if (evalKind is EvalKind.NotSpecified)
                {
                    evalKind = EvalKind.Val;
                }
                break;
            }
            case ParamType.NotSpecified:
            {
                // A written subtype implies a scalar, and the kind stays as written, possibly
                // unspecified; a parameter typed only INT64 becomes SCALAR INT64 with no kind.
                if (subType is not ParamSubType.NotSpecified)
                {
                    paramType = ParamType.Scalar;
                    break;
                }
                // EXPR alone means any reference, while VAL alone or no kind at all means any
                // value.
                if (evalKind is EvalKind.Expr)
                {
                    paramType = ParamType.AnyRef;
                    break;
                }
                if (evalKind is EvalKind.Val)
                {
                    paramType = ParamType.AnyVal;
                    break;
                }
                paramType = ParamType.AnyVal;
                evalKind = EvalKind.Val;
                break;
            }
        }
        return new UdfParamSpec(paramType, subType, evalKind);
    }

    private static EvalKind GetEvalKind(DaxParser.UdfParamSpecContext paramSpec)
    {
        // Each reader looks at the first token of its optional subrule; when the subrule is absent
        // the token type is null and the reader falls through to NotSpecified.
        return (paramSpec.udfParamEvalKind()?.Start.Type) switch
        {
            DaxParser.EXPR => EvalKind.Expr,
            DaxParser.VAL  => EvalKind.Val,
            _              => EvalKind.NotSpecified
        };
    }

    private static ParamSubType GetSubType(DaxParser.UdfParamSpecContext paramSpec)
    {
        return (paramSpec.udfParamSubType()?.Start.Type) switch
        {
            DaxParser.INT64    => ParamSubType.Int64,
            DaxParser.DECIMAL  => ParamSubType.Decimal,
            DaxParser.DOUBLE   => ParamSubType.Double,
            DaxParser.STRING   => ParamSubType.String,
            DaxParser.DATETIME => ParamSubType.DateTime,
            DaxParser.BOOLEAN  => ParamSubType.Boolean,
            DaxParser.NUMERIC  => ParamSubType.Numeric,
            DaxParser.VARIANT  => ParamSubType.Variant,
            _                  => ParamSubType.NotSpecified
        };
    }

    private static ParamType GetParamType(DaxParser.UdfParamSpecContext paramSpec)
    {
        // The ANY keyword maps to AnyVal, so messages built with GetName show it as ANYVAL.
        return (paramSpec.udfParamType()?.Start.Type) switch
        {
            DaxParser.ANY         => ParamType.AnyVal,
            DaxParser.TABLE       => ParamType.Table,
            DaxParser.SCALAR      => ParamType.Scalar,
            DaxParser.ANYREF      => ParamType.AnyRef,
            DaxParser.COLUMNREF   => ParamType.ColumnRef,
            DaxParser.TABLEREF    => ParamType.TableRef,
            DaxParser.CALENDARREF => ParamType.CalendarRef,
            DaxParser.MEASUREREF  => ParamType.MeasureRef,
            _                     => ParamType.NotSpecified,
        };
    }
}
