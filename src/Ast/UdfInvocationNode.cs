/*
 * Analyzes a call to a user-defined DAX function. Init collects the call's arguments. Accept
 * visits them and checks their count against the declared parameters, and binds each parameter as
 * a variable from its explicit argument, its default expression or nothing. It then visits the
 * function body in a nested scope and takes the body's result as the call's result. Each binding
 * keeps its UdfArgValidation, which UdfParamPassByRefNode reads later. The scope push and
 * object-scope entry in Accept are undone in reverse order at its end, so every path that reaches
 * the body must also reach both exits.
 */
using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dax.Analyzer.Internal.DaxParser;

namespace Dax.Analyzer.Ast
{
    public class UdfInvocationNode : FunctionNodeBase<FunctionExprContext>
    {
        public IReadOnlyList<UdfParamVariable> Parameters => _parameters;
        /// <summary>
        /// Filled by Accept in declaration order, one entry per declared parameter; stays empty
        /// when there is no UDF syntax tree or its parameter list is missing.
        /// </summary>
        private readonly List<UdfParamVariable> _parameters = [];
        private readonly UdfDetails _udfDetails;
        /// <summary>
        /// When null, Accept only visits the arguments: no count check, no parameter binding and no
        /// body visit, so Body stays null.
        /// </summary>
        private readonly UdfExprContext? _udfCst;
        public Microsoft.AnalysisServices.Tabular.Function? Udf { get; }
        public IUdfDeclarationNode? UdfDeclarationNode { get; private set; }
        public DaxBaseNode? Body { get; private set; }
        /// <summary>
        /// UdfDeclarationNode comes from the details here and is never reassigned inside this
        /// class.
        /// </summary>
        internal UdfInvocationNode(UdfDetails udfDetails)
        {
            _udfDetails = udfDetails;
            _udfCst = udfDetails.UdfCst;
            Udf = udfDetails.Udf;
            UdfDeclarationNode = udfDetails.UdfDeclarationNode;
        }

        /// <summary>
        /// Args, CstArgs and ArgCount, which Accept relies on, are only available after
        /// InitArgsArray has run on the call's tuple expression.
        /// </summary>
        internal override void Init(DaxVisitor visitor, FunctionExprContext context)
        {
            base.Init(visitor, context);
            InitArgsArray(context.tupleExpr());
        }

        /// <summary>
        /// A missing parameter list reports UdfHasError and returns null, which makes Accept stop
        /// before binding anything; a list whose _params is null yields an empty list, so the call
        /// is treated as taking no parameters.
        /// </summary>
        private IList<UdfParamContext>? GetParams(UdfParamListContext udfParamList)
        {
            if (udfParamList == null)
            {
                Visitor.ReportSemanticError(SemanticErrors.UdfHasError, Udf == null ? null : new ReferencingObject(Udf), this, FunctionName);

                return null;
            }
            return udfParamList._params
                ?? [];
        }

        internal override void Accept(DaxVisitor visitor, FunctionExprContext context)
        {
            UdfDefinitionNode? definition = UdfDeclarationNode?.Definition;

            // Reports an error when the definition runs in visual mode but no visual shape is
            // active and the visit is not nested inside a visual definition.
            if (definition != null && definition.VisualCalculationMode == VisualCalculationMode.Visual
                && visitor.VisualShape == null
                // visiting visual calculation by recursion
                && (visitor.UdfDefinitionNode == null || !visitor.UdfDefinitionNode.FlagVisual()))
            {
                // The error names the first column of the definition, searched breadth-first, that
                // is flagged as an unknown visual-shape column.
                ColumnRefNode unknownColumn = DaxNodeHelper.FirstOfTypeBfs<ColumnRefNode>(UdfDeclarationNode!.Definition, c => c.IsUnknownVisualShapeColumn);
                visitor.SemanticError(SemanticErrors.VisualCalculationOnlyWithColumn, context, FunctionName, unknownColumn.Column.Name);
            }

            if (Udf != null)
            {
                visitor.AddReference(Udf, context);
            }

            if (_udfCst is null)
            {
                for (int i = 0; i < ArgCount; i++)
                {
                    VisitArg(i);
                }
                return;
            }

            IList<UdfParamContext>? udfParams = GetParams(_udfCst.udfParamList());

            if (udfParams == null)
            {
                return;
            }

            // Example: parameters a, b (with a default) and c, called as F(1). Then minArgs is 2
            // (a and c). Index 0 has an argument, index 1 has a default, and index 2 is past
            // ArgCount without a default, so tooFewArgs is 1 and the error reports 2.
            int minArgs = 0;
            int tooFewArgs = 0;

            for (int i = 0; i < udfParams.Count; i++)
            {
                bool hasDefault = UdfParamAbstract.HasDefaultExpression(udfParams[i]);
                if (!hasDefault)
                {
                    minArgs++;
                }
                if (!(i < ArgCount && !IsOmittedArg(CstArgs[i])) && !hasDefault)
                {
                    tooFewArgs++;
                }
            }
            if (tooFewArgs > 0)
            {
                visitor.SemanticError(SemanticErrors.TooFewArgs, context, FunctionName, minArgs);
            }

            AssertArgs(0, udfParams.Count);

            // First pass over the call's arguments. Arguments beyond the declared parameters are
            // still visited normally.
            for (int i = 0; i < ArgCount; i++)
            {
                // An omitted argument whose parameter has a default is skipped here because its
                // default expression is visited in the binding loop below.
                if (IsOmittedArg(CstArgs[i]) && i < udfParams.Count && UdfParamAbstract.HasDefaultExpression(udfParams[i]))
                {
                    continue;
                }

                // Errors of pass-by-reference arguments are suppressed while visiting them here.
                UdfParamSpec? paramSpec = null;
                if (i < udfParams.Count && UdfParamAbstract.IsPassByReference(udfParams[i], out paramSpec))
                {
                    // Suppress and resume must stay paired around the visit, or later diagnostics
                    // would stay silenced.
                    visitor.SuppressErrors();
                    VisitArg(i);
                    visitor.ResumeErrors();
                }
                else
                {
                    VisitArg(i);
                }
            }

            // Default expressions are evaluated in the pre-UDF scope, so they cannot reference
            // the parameters of the function definition itself.
            Visitor.PushUdfVariableScope();
            // The flag passed in records whether a tabular Function object backs this call.
            Visitor.EnterObjectScope(Udf is not null);

            // Makes sure at most one default-type warning is emitted per invocation, however many
            // defaults mismatch.
            bool defaultTypeWarned = false;

            for (int i = 0; i < udfParams.Count; i++)
            {
                // An argument written as an empty slot, as in F(, 2), counts as absent, the same
                // as one beyond ArgCount.
                bool hasArg = i < ArgCount && !IsOmittedArg(CstArgs[i]);
                DaxBaseNode? arg;
                ParserRuleContext? argCst;
                UdfParamSpec paramSpec = UdfParamAbstract.GetParamSpec(udfParams[i]);

                if (hasArg)
                {
                    arg = Args[i];
                    argCst = CstArgs[i];
                }
                else if (UdfParamAbstract.HasDefaultExpression(udfParams[i]))
                {
                    // The syntax tree of the default expression also becomes the parameter's
                    // argument syntax tree, so later uses see the default as if it had been
                    // passed.
                    ExprContext defaultExpr = udfParams[i].defaultExpr;

                    // Switch back to the pre-UDF scope stack so the default expression cannot
                    // resolve sibling parameters, then restore the invocation scope below.
                    visitor.RestorePreUdfScope();

                    // Errors of expression-kind defaults are suppressed.
                    if (paramSpec.Kind == EvalKind.Expr)
                    {
                        visitor.SuppressErrors();
                        // The default is visited anew for each invocation, so a parameter bound
                        // from a default gets its own node.
                        arg = visitor.Visit(defaultExpr);
                        visitor.ResumeErrors();
                    }
                    else
                    {
                        arg = visitor.Visit(defaultExpr);
                    }

                    // Must follow RestorePreUdfScope; without it, the following AddVariable calls
                    // would register parameters in the wrong scope.
                    visitor.RestoreUdfScope();

                    argCst = defaultExpr;
                }
                else
                {
                    // A required parameter with no argument is still bound, with null values; the
                    // missing argument was already reported through TooFewArgs.
                    arg = null;
                    argCst = null;
                }

                // Stays at its default value when no argument or default exists, so such a
                // parameter is never validated.
                UdfArgValidation validation = default;
                if (arg != null)
                {
                    validation = ValidateUdfArg(arg, paramSpec);
                    if (hasArg)
                    {
                        // Explicit argument: tolerate the implicit shape conversions that the DAX engine
                        // performs at runtime (e.g. column ref to scalar = first row; table ref to scalar = one
                        // row x one column). Only flag truly invalid arguments.
                        if (validation.Status == ValidationStatus.Invalid)
                        {
                            // Specific diagnostics for the common scalar/table mismatches.
                            if (validation.Expected == ParamType.Scalar && validation.Actual == ParamType.Table)
                            {
                                // Parameter positions in messages are 1-based.
                                Visitor.SemanticError(SemanticErrors.UdfParamMultipleColumns, arg, i + 1);
                            }
                            else if (validation.Expected == ParamType.Table && validation.Actual == ParamType.Scalar)
                            {
                                Visitor.SemanticError(SemanticErrors.MissingTableExprArg, arg, FunctionName, i + 1);
                            }
                            else
                            {
                                Visitor.SemanticError(SemanticErrors.UdfInvalidArgumentType, arg, i + 1, validation.Expected, validation.Actual);
                            }
                        }
                        else if (validation.Status == ValidationStatus.ImplicitConversion)
                        {
                            Visitor.Warning(Warnings.UDFImplicitTypeConversion, arg, FunctionName, i + 1, validation.ExpectedSubType);
                        }
                    }
                    else if (validation.Status != ValidationStatus.Valid && !defaultTypeWarned)
                    {
                        // Warn once per invocation.
                        string name = udfParams[i].tableOrVariable().GetText();
                        Visitor.Warning(Warnings.UDFDefaultExpressionTypeMismatch, this, name, UdfParamAbstract.GetExpectedTypeName(paramSpec));
                        defaultTypeWarned = true;
                    }
                }

                UdfParamVariable param = new(visitor, udfParams[i], arg, argCst, i, validation);
                _parameters.Add(param);

                // Registering the variable inside the invocation scope makes the parameter
                // resolvable by name while the body below is visited.
                Visitor.AddVariable(param, out _);
            }

            Visitor.EnterUdfInvocationBody(_udfDetails);
            Body = Visitor.Visit(_udfCst.expr());
            Visitor.ExitUdfInvocationBody();
            // The call's result is the body's result; both exits below undo the enter and push
            // done before the binding loop.
            Result = Body!.Result;
            Visitor.ExitObjectScope();
            Visitor.PopVariableScope();
        }

        private static bool IsOmittedArg(ParserRuleContext cst)
        {
            // An omitted argument is a delimited slot with no expression inside.
            return cst is DelimitedExprContext delimitedExpr && delimitedExpr.expr() == null;
        }

        /// <summary>
        /// Returns OK for any null input, so unresolved arguments never produce diagnostics here.
        /// </summary>
        internal static UdfArgValidation ValidateUdfArg(DaxBaseNode arg, UdfParamSpec paramSpec)
        {
            if (arg == null || arg.Result == null || paramSpec == null)
            {
                return UdfArgValidation.OK;
            }

            // The checks run in a fixed order: a table reference wins over a measure reference,
            // which wins over a column reference, then a calendar reference; only when none
            // applies does the result's table-ness choose between Table and Scalar.
            ParamType argType = UdfTypeHelper.IsTableRef(arg) ? ParamType.TableRef : UdfTypeHelper.IsMeasureRef(arg) ? ParamType.MeasureRef :
                UdfTypeHelper.IsColumnRef(arg) ? ParamType.ColumnRef : UdfTypeHelper.IsCalendarRef(arg) ? ParamType.CalendarRef : arg.Result.IsTable ? ParamType.Table : ParamType.Scalar;

            // Named references must match exactly
            if (paramSpec.Type is ParamType.TableRef or ParamType.MeasureRef or ParamType.ColumnRef or ParamType.CalendarRef)
            {
                if (paramSpec.Type != argType)
                {
                    return UdfArgValidation.Error(paramSpec.Type, argType);
                }
            }

            // Shape context: implicit conversions are accepted
            if (arg.Result.Columns.Count > 1)
            {
                if (paramSpec.Type == ParamType.Scalar || paramSpec.SubType != ParamSubType.NotSpecified)
                {
                    return UdfArgValidation.Error(ParamType.Scalar, ParamType.Table);
                }
                return UdfArgValidation.OK;
            }

            // The (only) parameter is a table and the argument isn't
            return paramSpec.Type == ParamType.Table && !arg.Result.IsTable
                ? UdfArgValidation.Error(ParamType.Table, ParamType.Scalar)
                : paramSpec.SubType is ParamSubType.NotSpecified or ParamSubType.Variant or ParamSubType.String
                ? UdfArgValidation.OK
                : paramSpec.SubType == ParamSubType.Numeric && !BinaryNodeHelper.IsDateOrNumeric(arg.Result.DataType) && arg.Result.DataType != Tabular.DataType.Boolean
                ? UdfArgValidation.Implicit(paramSpec.SubType)
                : paramSpec.SubType.TryGetDataType(out Tabular.DataType paramDataType)
                ? (arg.Result.DataType == Tabular.DataType.Boolean
                && paramDataType is Tabular.DataType.Int64 or Tabular.DataType.Decimal)
                || arg.Result.DataType == paramDataType
                ? UdfArgValidation.OK
                : UdfArgValidation.Implicit(paramSpec.SubType)
                : UdfArgValidation.OK;
        }
    }

    /// <summary>
    /// Implicit fills only Status and ExpectedSubType and leaves Expected and Actual at their
    /// defaults, while Error leaves ExpectedSubType as NotSpecified.
    /// </summary>
    internal record struct UdfArgValidation(ValidationStatus Status, ParamType Expected, ParamType Actual, ParamSubType ExpectedSubType = ParamSubType.NotSpecified)
    {
        public static readonly UdfArgValidation OK = new(ValidationStatus.Valid, default, default);

        public static UdfArgValidation Error(ParamType expected, ParamType actual)
            => new(ValidationStatus.Invalid, expected, actual);

        public static UdfArgValidation Implicit(ParamSubType expected)
            => new() { Status = ValidationStatus.ImplicitConversion, ExpectedSubType = expected };

        /// <summary>
        /// Gives the result a use site should assume when the argument is invalid: an unknown table
        /// for table-like expected types, otherwise a scalar of the subtype's data type, or an
        /// unknown scalar if the subtype has none.
        /// </summary>
        public DaxResult GetExpectedResult()
        {
            return Expected is ParamType.Table or ParamType.TableRef or ParamType.CalendarRef
                ? DaxResult.UnknownTable
                : ExpectedSubType.TryGetDataType(out Tabular.DataType dt) ? DaxResult.ScalarFactory.FromType(dt) : DaxResult.UnknownScalar;
        }
    }
}
