/*
 * Gives nodes a typed parser context. Init wires in the visitor, a new evaluation context and the
 * source span. LeafNode supplies an empty child list for nodes without children.
 */
using Antlr4.Runtime;

using Dax.Analyzer.Ast.Visitor;

namespace Dax.Analyzer.Ast;

public abstract class LeafNode<C> : DaxNode<C>
    where C : ParserRuleContext
{
    public override bool IsLeaf => true;

    public override IEnumerable<DaxBaseNode> Children
    {
        get { yield break; }
    }
}

public abstract class DaxNode<C> : DaxBaseNode
    where C : ParserRuleContext
{
    internal abstract void Accept(DaxVisitor visitor, C context);

    internal DaxVisitor? Visitor;

    internal C? TypedContext;

    internal override ParserRuleContext? Context => TypedContext;

    internal virtual void Init(DaxVisitor visitor, C? context)
    {
        // The context takes the visitor's NextLocalContexts; a null parser context leaves
        // TypedContext and the span offsets unset.
        EvaluationContext = new EvaluationContext(this, visitor, visitor.NextLocalContexts);
        Visitor = visitor;
        if (context is not null)
        {
            TypedContext = context;
            FromChar = context.Start.StartIndex;
            ToChar = (context.Stop ?? context.Start).StopIndex;
        }
    }
}
