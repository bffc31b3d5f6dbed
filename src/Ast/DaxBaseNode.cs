/*
 * Defines the state shared by every analyzed syntax-tree node: source span, parent link,
 * evaluation rule and context, result, and error flags. Each node kind supplies its own children
 * and parser context. UnknownNode is a childless leaf with an unknown scalar result, built from
 * either raw offsets or a parser context.
 */
using System.ComponentModel;

using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Ast;

[Localizable(false)]
public abstract class DaxBaseNode
{
    public EvaluationContext? EvaluationContext { get; internal set; }

    public EvaluationRule EvaluationRule { get; internal set; }

    /// <summary>
    /// True only when an evaluation context exists and reports an active transition; a node without
    /// a context gives false.
    /// </summary>
    public virtual bool ContextTransition => EvaluationContext?.HasActiveContextTransition ?? false;

    public abstract bool IsLeaf { get; }

    public abstract IEnumerable<DaxBaseNode> Children { get; }

    public virtual DaxResult Result { get; internal set; } = DaxResult.UnknownTable;

    /// <summary>
    /// Defaults to -1 when no argument position has been assigned.
    /// </summary>
    public int ArgIndex { get; internal set; } = -1;

    /// <summary>
    /// FromChar and ToChar come from the start token's StartIndex and the stop token's StopIndex,
    /// and both ANTLR indexes are inclusive.
    /// </summary>
    public int FromChar { get; internal set; }

    public int ToChar { get; internal set; }

    public int Parentheses { get; internal set; }

    public DaxBaseNode? Parent { get; internal set; }

    public bool IsScalarPredicate { get; internal set; }

    public bool HasError { get; internal set; }

    public string? ErrorMessage { get; internal set; }

    public UdfParamPassByRefNode? ParamRefNode { get; internal set; }

    internal abstract ParserRuleContext? Context { get; }

    public override string ToString() => GetType().Name;
}

public class UnknownNode : DaxBaseNode
{
    public override bool IsLeaf => true;

    internal override ParserRuleContext? Context => null;

    public override IEnumerable<DaxBaseNode> Children
    {
        get { yield break; }
    }

    /// <summary>
    /// The visitor may be null; the node then has no parent and keeps the default evaluation rule,
    /// but it still gets an evaluation context.
    /// </summary>
    internal UnknownNode(DaxVisitor? visitor, int fromChar, int toChar)
    {
        EvaluationContext = new EvaluationContext(this, visitor, null);
        Parent = visitor?.CurrentNode;
        FromChar = fromChar;
        ToChar = toChar;
        Result = DaxResult.UnknownScalar;
        if (visitor is not null)
        {
            EvaluationRule = visitor.CurrentRule;
        }
    }

    /// <summary>
    /// When the parser produced no stop token, the span ends where the start token ends.
    /// </summary>
    internal UnknownNode(DaxVisitor visitor, ParserRuleContext context) :
        this(visitor, context.Start.StartIndex, (context.Stop ?? context.Start).StopIndex)
    { }
}
