/*
 * Leaf syntax-tree node for a parser context, attached under the visitor's current node when
 * built.
 */
using Antlr4.Runtime;
using Dax.Analyzer.Ast.Visitor;

namespace Dax.Analyzer.Ast;

public sealed class PassByRefNode : LeafNode<ParserRuleContext>
{
    /// <summary>
    /// Null until code in this assembly assigns it.
    /// </summary>
    public UdfParamVariable? UdfParam { get; internal set; }

    internal PassByRefNode(DaxVisitor visitor, ParserRuleContext context)
    {
        Parent = visitor.CurrentNode;
        Init(visitor, context);
    }

    internal override void Accept(DaxVisitor visitor, ParserRuleContext context)
    {
    }
}
