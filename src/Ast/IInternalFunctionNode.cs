namespace Dax.Analyzer.Ast;

/// <summary>
/// A function call whose parse context the analyser may read.
/// </summary>
internal interface IInternalFunctionNode : IFunctionNode, IAstNode
{
}
