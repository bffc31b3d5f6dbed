/*
 * Base class for AST nodes that stand for a DAX function call: it turns the parse-tree arguments
 * into child nodes through the shared Visitor and reports semantic errors as it goes.
 * InitArgsArray sizes the argument arrays, AssertArgs checks the count, and the VisitArg,
 * VisitKeywordArg, VisitFilterArg and VisitIteratorArg helpers fill each position. The keyword,
 * filter and iterator helpers may push an evaluation rule on the visitor around the visit and pop
 * it afterwards, so checks that read Visitor.CurrentRule must run in between. ResolveNode chooses
 * which concrete node class is built for a call.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Dax.Analyzer.Util;
using System;
using System.Collections.Generic;
using System.Linq;
#nullable enable
namespace Dax.Analyzer.Ast
{
  public abstract class FunctionNodeBase<T> : DaxNode<T>, IInternalFunctionNode
    where T : ParserRuleContext
  {
    /// <summary>
    /// Parse-tree argument expressions in the same order as Args; an entry is null where the
    /// argument was left blank, which VisitArg reports.
    /// </summary>
    internal IReadOnlyList<ParserRuleContext> CstArgs;

    public int ArgCount { get; protected set; }
    public override bool IsLeaf => false;
    /// <summary>
    /// Filled position by position by the visit helpers; an entry stays null until its argument is
    /// visited, which GetCurrentArgIndex relies on.
    /// </summary>
    public DaxBaseNode[] Args { get; protected internal set; }
    public override IEnumerable<DaxBaseNode> Children => Args;

    /// <summary>
    /// A name that did not resolve to a known function falls back to the text of the call's first
    /// token, so error messages still show what was written.
    /// </summary>
    public virtual string FunctionName => Function == DaxFunction.Unknown ? Context.Start.Text : Function.GetName();
    public DaxFunction Function { get; protected internal set; }

    ParserRuleContext IAstNode.Context => Context;

    public override string ToString()
    {
      return base.ToString() + " " + FunctionName;
    }

    /// <summary>
    /// Must run before any visit helper, since they all index into the CstArgs and Args sized here.
    /// </summary>
    protected void InitArgsArray(DaxParser.TupleExprContext tupleExpr)
    {
      CstArgs = tupleExpr.AsList();
      ArgCount = CstArgs.Count;
      Args = new DaxBaseNode[ArgCount];
    }

    /// <summary>
    /// Visits every argument as a plain argument, with no keyword, filter or iterator rule pushed.
    /// </summary>
    protected void VisitChildren()
    {
      for (int i = 0; i < ArgCount; i++)
        VisitArg(i);
    }

    /// <summary>
    /// Returns true only when the argument exists, is not an UnknownNode and fails the type check,
    /// after the error has been reported; a missing or unknown argument returns false with no
    /// message.
    /// </summary>
    internal bool ValidateArg(int argIndex, ArgType argType)
    {
      if (argIndex >= ArgCount) return false;
      if (Args[argIndex] is UnknownNode) return false;
      var expected = FunctionHelper.ValidateArgType(Visitor, Args[argIndex], argType);
      if (expected != null)
      {
        Visitor.SemanticError(expected, CstArgs[argIndex], FunctionName, argIndex + 1/*input is zero based*/);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Visits the argument with a Keyword rule on top of the visitor's rule stack and pops it right
    /// after.
    /// </summary>
    protected virtual DaxBaseNode VisitKeywordArg(int argIndex, bool canBeBlank = false)
    {
      Visitor.PushRule(EvaluationRuleType.Keyword);
      var node = VisitArg(argIndex, canBeBlank);
      Visitor.PopRule();
      return node;
    }

    /// <summary>
    /// Always leaves a node in Args[argIndex] with its ArgIndex set: a blank source argument
    /// becomes an UnknownNode and the error is reported on the whole call.
    /// </summary>
    protected virtual DaxBaseNode VisitArg(int argIndex, bool canBeBlank = false, bool needsTypeInformation = true)
    {
      if (CstArgs[argIndex] == null)
      {
        Visitor.SemanticError(SemanticErrors.BlankArgument, Context, FunctionName, argIndex + 1/*argIndex is always zero-based*/);
        Args[argIndex] = new UnknownNode(Visitor, 0, 0);
      }
      else
      {
        // NeedsTypeInformation is changed only for this argument's subtree and then restored, so
        // the caller and sibling arguments keep the outer setting.
        var val = Visitor.NeedsTypeInformation;
        Visitor.NeedsTypeInformation = needsTypeInformation;
        var node = Visitor.Visit(CstArgs[argIndex]);
        Visitor.NeedsTypeInformation = val;
        Args[argIndex] = node;
        if (!canBeBlank)
        {
          // A BLANK literal is accepted only when canBeBlank is set; otherwise it is reported
          // against the argument, but the node is still kept.
          if (node is LiteralNode l && l.IsBlank)
            Visitor.SemanticError(SemanticErrors.BlankArgument, CstArgs[argIndex], FunctionName, argIndex + 1/*argIndex is always zero-based*/);
        }
      }
      Args[argIndex].ArgIndex = argIndex;
      return Args[argIndex];
    }



    /// <summary>
    /// Calls to filter modifier functions are checked against the allow flags, everything else goes
    /// through VisitFilterArgInternal, and whenever the argument exists the returned node carries a
    /// filter type.
    /// </summary>
    protected virtual DaxBaseNode VisitFilterArg(int argIndex,
      bool allowFilterModifiers,
      bool allowPredicate = true,
      bool allowRelationshipModifiers = true,
      bool allowNonVisual = false,
      bool allowKeepFilters = true,
      CalendarRef calendarRefs = CalendarRef.NotAllowed)
    {
      // A missing position yields a new UnknownNode that is not stored in Args.
      if (argIndex >= CstArgs.Count)
        return new UnknownNode(Visitor, 0, 0);

      DaxBaseNode node;

      if (CstArgs[argIndex] is DaxParser.FunctionCallExprContext functionCallExprContext)
      {
        switch (functionCallExprContext.Start.GetFunction())
        {
          // NONVISUAL, USERELATIONSHIP and CROSSFILTER report their own restriction and then jump
          // to the ALL branch, skipping the KEEPFILTERS check.
          case DaxFunction.NONVISUAL:
            if (!allowNonVisual)
              Visitor.SemanticError(SemanticErrors.InvalidTableFunction, functionCallExprContext.functionCall(), functionCallExprContext.Start.Text);
            goto case DaxFunction.ALL;
          case DaxFunction.USERELATIONSHIP:
            if (!allowRelationshipModifiers)
              Visitor.SemanticError(SemanticErrors.InvalidTableFunction, functionCallExprContext.functionCall(), functionCallExprContext.Start.Text);
            goto case DaxFunction.ALL;
          case DaxFunction.CROSSFILTER:
            if (!allowRelationshipModifiers)
              Visitor.SemanticError(SemanticErrors.InvalidTableFunction, functionCallExprContext.functionCall(), functionCallExprContext.Start.Text);
            goto case DaxFunction.ALL;
          case DaxFunction.KEEPFILTERS:
            if (!allowKeepFilters)
              Visitor.SemanticError(SemanticErrors.OnlyTopLevelFilterArg2, functionCallExprContext.functionCall(), functionCallExprContext.Start.Text);

            // With filter modifiers allowed the call is visited under a filter rule; otherwise it
            // is visited as a plain argument with no rule pushed.
            if (allowFilterModifiers)
              node = VisitFilterArgInternal(argIndex, allowNonVisual);
            else
              node = VisitArg(argIndex);
            break;
          case DaxFunction.ALL:
          case DaxFunction.ALLCROSSFILTERED:
          case DaxFunction.ALLEXCEPT:
          case DaxFunction.ALLNOBLANKROW:
          case DaxFunction.ALLSELECTED:
          case DaxFunction.REMOVEFILTERS:
            if (allowFilterModifiers)
              node = VisitFilterArgInternal(argIndex, allowNonVisual);
            else
              node = VisitArg(argIndex);
            break;
          // Any other function call is visited as a filter expression; calendarRefs is not passed
          // here, so the NotAllowed default applies.
          default:
            node = VisitFilterArgInternal(argIndex);
            break;
        }
      }
      else
      {
        node = VisitFilterArgInternal(argIndex, calendarRefs: calendarRefs);
        // allowPredicate is only enforced for arguments that are not function calls, rejecting a
        // scalar predicate where a table is required.
        if (!allowPredicate && node.IsScalarPredicate)
        {
          Visitor.SemanticError(SemanticErrors.ArgumentTableExpected, node);
        }
      }


      // A BLANK() call is reported as an invalid predicate unless the node already has an error,
      // so only one message appears.
      if (!node.HasError && node.IsFunction(DaxFunction.BLANK))
        Visitor.SemanticError(SemanticErrors.InvalidPredicate, node);

      // Results that are not yet a filter are marked as table filters.
      if (!node.Result.IsFilter())
        node.Result.FilterType = ResultFilterType.TableFilter;

      return node;
    }

    /// <summary>
    /// The Iterator rule is pushed only when allowKeepFilters is set, and PopRule runs under the
    /// same condition to keep the rule stack balanced.
    /// </summary>
    protected virtual DaxBaseNode VisitIteratorArg(int argIndex, bool allowKeepFilters)
    {
      if (allowKeepFilters)
        Visitor.PushIterator();
      var node = VisitArg(argIndex);
      if (allowKeepFilters)
        Visitor.PopRule();
      // A non-table argument is reported and its result replaced with UnknownTable, so later
      // checks can still treat it as a table.
      if (!node.Result.IsTable)
      {
        Visitor.SemanticError(SemanticErrors.MissingTableExprArg, CstArgs[argIndex], FunctionName, argIndex + 1/*argIndex is always zero-based*/);
        node.Result = DaxResult.UnknownTable;
      }
      return node;
    }

    /// <summary>
    /// Visits one filter argument under a FilterNonVisual or Filter rule, passing calendarRefs only
    /// with the Filter rule. A scalar, non-blank result is validated as a predicate, and those
    /// checks read Visitor.CurrentRule, so they must stay before the PopRule at the end.
    /// </summary>
    protected DaxBaseNode VisitFilterArgInternal(int argIndex, bool allowNonVisual = false, CalendarRef calendarRefs = CalendarRef.NotAllowed)
    {
      if (allowNonVisual)
        Visitor.PushRule(EvaluationRuleType.FilterNonVisual);
      else
        Visitor.PushRule(EvaluationRuleType.Filter, calendarRefs: calendarRefs);

      var node = VisitArg(argIndex);

      if (!node.Result.IsTable && node.Result.IsScalar && !node.Result.IsBlank)
      {
        // Scalar Predicate - run some basic validation
        Visitor.SetCheckpoint(); // Use a checkpoint as we need to reset columns
        // With the shortcut setting on, no offending reference is searched for; otherwise the
        // first measure reference that is not a pass-by-ref UDF parameter, or the first function
        // not allowed in a scalar predicate, is reported, and FirstOrDefault stops there so only
        // one such error is raised.
        DaxBaseNode unknownPredicateRef = Visitor.Settings.AllowCalculateShortcutMeasuresAndAggFunctions
          ? null
          : node.Bfs(n => n.Result.FilterType == ResultFilterType.NotApplicable).FirstOrDefault(n =>
          {
            // Nodes whose filter type is already set are skipped.
            if (n.Result.FilterType != default(ResultFilterType))
              return false;
            if (UdfTypeHelper.IsMeasureRef(n, out var mrn) && !(n is UdfParamPassByRefNode))
            {
              Visitor.SemanticError(SemanticErrors.MeasureInFilterExpr, mrn.Context);
              return true;
            }
            if (n is IInternalFunctionNode fn)
            {
              if (fn.IsInvalidScalarPredicateFunction())
              {
                Visitor.SemanticError(SemanticErrors.FunctionInFilterExpr, fn.Context, fn.FunctionName);
                return true;
              }
            }
            return false;
          });
        // Columns the predicate referenced, as held by the rule pushed at the top of this method.
        var paramColumns = Visitor.CurrentRule.ScalarPredicateColumns;
        // A predicate with no offending reference and no column is invalid, except a pass-by-ref
        // UDF parameter or a COLLAPSE, COLLAPSEALL, EXPAND or EXPANDALL call; the message depends
        // on whether multiple-column predicates are allowed.
        if (unknownPredicateRef == null && paramColumns.Count == 0
                                        && !(node is UdfParamPassByRefNode)
                                        && !node.IsFunction(DaxFunction.COLLAPSE, DaxFunction.COLLAPSEALL, DaxFunction.EXPAND, DaxFunction.EXPANDALL)
            )
        {
          // invalid scalar predicate
          if (Visitor.Settings.AllowMultipleColumnPredicates)
          {
            Visitor.SemanticError(SemanticErrors.InvalidPredicateMultipleColumns, CstArgs[argIndex]);
          }
          else
          {
            Visitor.SemanticError(SemanticErrors.InvalidPredicate, CstArgs[argIndex]);
          }
        }

        // The multiple-column checks run only when no offending reference was reported.
        if (unknownPredicateRef == null && Visitor.CurrentRule.FlagMultipleColumnRefs)
          Visitor.SemanticError(SemanticErrors.MultipleColumnsInFilterExpr, CstArgs[argIndex]);

        if (unknownPredicateRef == null && Visitor.CurrentRule.FlagMultipleColumnRefsDifferentTables)
          Visitor.SemanticError(SemanticErrors.MultipleColumnsDifferentTablesInFilterExpr, CstArgs[argIndex]);
        if (paramColumns.Count > 0)
        {
          // The scalar result becomes a column table, one column giving a single-column result and
          // two or more a multi-column one, with the filter type saved here copied back onto it.
          var filterType = node.Result.FilterType;  // since we're modifying this and we've already run our checks, we will keep this value
          node.Result = paramColumns.Count == 1
            ? DaxResult.TableFactory.Column(paramColumns[0])
            : DaxResult.TableFactory.Columns(paramColumns);
          node.Result.FilterType = filterType;
          node.IsScalarPredicate = true;
        }
      }
      // Balances the push at the top, after every check that reads CurrentRule.
      Visitor.PopRule();
      node.ArgIndex = argIndex;
      Args[argIndex] = node;
      return node;
    }

    /// <summary>
    /// A maxArgCount of -1 means no upper limit. Too few arguments are checked first and end the
    /// method with an error.
    /// </summary>
    protected bool AssertArgs(int minArgCount = 0, int maxArgCount = -1)
    {
      if (ArgCount < minArgCount)
      {
        Visitor.SemanticError(SemanticErrors.TooFewArgs, Context, FunctionName, minArgCount);
        return false;
      }
      if (maxArgCount != -1 && ArgCount > maxArgCount)
      {
        Visitor.SemanticError(SemanticErrors.TooManyArgs, Context, FunctionName, maxArgCount);
        if (Args != null)
        {
          // Each extra slot becomes an UnknownNode spanning that argument's text, so with
          // maxArgCount 2 and four arguments Args[2] and Args[3] are replaced; a null Stop token
          // falls back to the Start token.
          for (int i = maxArgCount; i < Args.Length; i++)
            Args[i] = new UnknownNode(Visitor, CstArgs[i].Start.StartIndex, (CstArgs[i].Stop ?? CstArgs[i].Start).StopIndex) { ArgIndex = i };
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// The functions in NodeResolver get their own node class, a name unknown to DaxMetadata is
    /// requested as a user-defined function, and anything else, including a name found as neither,
    /// becomes a plain FunctionNode.
    /// </summary>
    internal static FunctionNodeBase<DaxParser.FunctionExprContext> ResolveNode(DaxVisitor visitor, DaxParser.FunctionExprContext context)
    {
      var function = context.Start.GetFunction();
      if (NodeResolver.TryGetValue(function, out var nodeFactory))
        return nodeFactory.Invoke();
      if (!DaxMetadata.Functions.ContainsKey(function))
      {
        // udf
        var udfDetails = visitor.RequestUdf(context.Start.Text, out var error);
        if (udfDetails != null)
        {
          var node = new UdfInvocationNode(udfDetails);
          // A user-defined function that comes back with an error still yields its node, flagged
          // HasError, after the error is reported on the call.
          if (error.HasError)
          {
            visitor.SemanticError(error, context);
            node.HasError = true;
          }
          return node;
        }
      }

      return new FunctionNode();
    }

    /// <summary>
    /// USERELATIONSHIP shares CrossFilterNode with CROSSFILTER.
    /// </summary>
    protected static Dictionary<DaxFunction, Func<FunctionNode>> NodeResolver = new Dictionary<DaxFunction, Func<FunctionNode>>
    {
      {DaxFunction.CROSSFILTER, () => new CrossFilterNode()},
      {DaxFunction.USERELATIONSHIP, () => new CrossFilterNode()},
      {DaxFunction.KEEPFILTERS, () => new KeepFiltersNode()},
      {DaxFunction.NONVISUAL, () => new NonVisualNode()},
    };

    /// <summary>
    /// Reports the call's first token as an unknown function and gives the node an unknown scalar
    /// result.
    /// </summary>
    protected void InvalidFunction()
    {
      Visitor.SemanticError(SemanticErrors.UnknownFunction, Context, TypedContext.Start.Text);
      Result = DaxResult.UnknownScalar;
    }

  }
}
