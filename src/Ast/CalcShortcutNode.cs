/*
 * Analyzes the CALCULATE shortcut form, in which a column or measure reference is followed by
 * filter tuples. Init lays out the reference as argument 0 and the tuples as arguments 1..n.
 * Accept visits the filters first, then pushes a context transition and the modified filter
 * context, visits the reference inside them, and pops everything in reverse order. A reference
 * that is not a measure is reported as an error and visited with row context ignored. The result
 * is a scalar of the reference's type, or an unknown scalar when the reference fails.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;

namespace Dax.Analyzer.Ast;

public class CalcShortcutNode : FunctionNodeBase<DaxParser.CalcShortcutExprContext>
{
    internal override void Init(DaxVisitor visitor, DaxParser.CalcShortcutExprContext context)
    {
        base.Init(visitor, context);
        Function = DaxFunction.CALCULATE;
        // The column or measure reference comes first so that the filter tuples occupy indices 1
        // onward, matching how Accept splits Args.
        CstArgs = new ParserRuleContext[] { context.columnOrMeasure() }.Concat(context.tupleExpr().AsList()).ToList().AsReadOnly();
        ArgCount = CstArgs.Count;
        Args = new DaxBaseNode[ArgCount];
    }

    public MeasureRefNode? MeasureRef { get; private set; }

    public IReadOnlyList<DaxBaseNode> FilterArgs { get; private set; } = default!;

    internal override void Accept(DaxVisitor visitor, DaxParser.CalcShortcutExprContext context)
    {
        // When the argument check fails, nothing is visited and MeasureRef and FilterArgs keep
        // their defaults.
        if (!AssertArgs(1))
        {
            Result = Parser.DaxResult.UnknownScalar;
            return;
        }

        // The filters are visited before the context transition and filter context are pushed
        // below, so they are evaluated in the outer context.
        for (int i = 1; i < Args.Length; i++)
        {
            VisitFilterArg(i, true);
        }

        bool contextTransitionApplied = Visitor.PushContextTransition();
        bool modifiedFilterContext = Visitor.PushModifiedFilterContext(Args.Skip(1), out var filters);

        bool hasMeasureRef = ColumnOrMeasureHelper.IsMeasureRef(visitor, context.columnOrMeasure());
        if (!hasMeasureRef)
        {
            // The rule is pushed only for a non-measure reference and popped right after argument
            // 0 is visited, so it affects that visit alone.
            Visitor.PushRule(EvaluationRuleType.IgnoreRowContext);
            Visitor.SemanticError(SemanticErrors.CalcShortcutError, context.columnOrMeasure());
        }

        VisitArg(0, false);
        if (!hasMeasureRef)
        {
            Visitor.PopRule();
        }

        // The pops mirror the pushes in reverse order: the filter context first, then the context
        // transition that was pushed before it.
        if (modifiedFilterContext)
        {
            Visitor.PopFilterContext();
        }
        if (contextTransitionApplied)
        {
            Visitor.PopContextTransition(filters);
        }

        if (Args[0].IsMultiColumn())
        {
            Visitor.SemanticError(SemanticErrors.MultipleColumns, CstArgs[0]);
            Result = Parser.DaxResult.UnknownScalar;
        }
        else
        {
            Result = Parser.DaxResult.ScalarFactory.FromType(Args[0].Result.DataType);
        }

        if (Args.Length > 0)
        {
            // MeasureRef stays null when argument 0 is not a MeasureRefNode, for example for a
            // column reference.
            MeasureRef = Args[0] as MeasureRefNode;
        }

        FilterArgs = Args.Skip(1).ToList().AsReadOnly();
    }
}
