 /*
  * Only records whether any error occurred. Every error method sets HasError, warnings are
  * ignored, and messages, positions and arguments are dropped. Reset clears the flag, so one
  * instance can be reused for several checks.
  */
 using Dax.Analyzer.Util;
 using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast.Visitor;

internal class SimpleErrorHandler : ISemanticErrorHandler
{
    public bool HasError { get; private set; } = false;
    public void Reset()
    {
        HasError = false;
    }

    public void ObjectError(string errorMessage, MetadataObject metadataObject)
    {
        HasError = true;
    }

    public void SemanticError(string errorMessage, int fromChar, int toChar, params object[] args)
    {
        HasError = true;
    }

    public void SyntaxError(int line, int column, string offendingText)
    {
        HasError = true;
    }

    public void SyntaxError(string errorMessage, int fromChar, int toChar, params object[] args)
    {
        HasError = true;
    }

    public void Warning(string warningMessage, int fromChar, int toChar, params object[] args)
    {

    }
}
