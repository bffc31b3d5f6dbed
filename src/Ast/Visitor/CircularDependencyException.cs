/*
 * Reports a circular dependency. Reversing the stack lists names in push order, so pushing A, then
 * B, then A gives the message "A - B - A".
 */
using System.ComponentModel;

namespace Dax.Analyzer.Ast.Visitor;

[Localizable(false)]
public class CircularDependencyException : Exception
{
    public CircularDependencyException(Stack<string> dependencyStack)
        : base(string.Join(" - ", dependencyStack.Reverse().ToArray()))
    { }
}
