/*
 * Appends a hidden error spanning the whole expression text when the analysed result is not the
 * expected table or scalar, but only for non-blank text whose analysis holds no earlier error.
 */
using Dax.Analyzer.Ast;
using System;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer
{
    public static class SemanticAnalysisExtension
    {
        public static void ExpectTableIfNoOtherErrors(this SemanticAnalysis semanticAnalysis, string dax)
        {
            // The added message has type Error, so HasError becomes true afterwards and a later
            // check on the same analysis adds nothing.
            if (!string.IsNullOrWhiteSpace(dax) && !semanticAnalysis.HasError &&
                !semanticAnalysis.EvaluationResult.IsTable)
            {
                // ToChar is the last character's index, so "ABC" spans 0 to 2; the blank-text
                // check keeps it from going negative.
                semanticAnalysis.Messages.Add(new DocumentMessage()
                {
                    Message = SemanticErrors.NotTableExpressionDetailRows,
                    FromChar = 0,
                    ToChar = dax.Length - 1,
                    Type = MessageType.Error,
                    Hidden = true
                });
            }
        }

        public static void ExpectScalarIfNoOtherErrors(this SemanticAnalysis semanticAnalysis, string dax)
        {
            if (!string.IsNullOrWhiteSpace(dax) && !semanticAnalysis.HasError &&
                !semanticAnalysis.EvaluationResult.IsScalar)
            {
                semanticAnalysis.Messages.Add(new DocumentMessage()
                {
                    Message = SemanticErrors.NotScalarExpression,
                    FromChar = 0,
                    ToChar = dax.Length - 1,
                    Type = MessageType.Error,
                    Hidden = true
                });
            }
        }
    }
}
