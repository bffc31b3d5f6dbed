/*
 * Small support types for the analyzer: a start/end pair, the contract through which analysis
 * reports errors and warnings tied to character positions or metadata objects, and parameter
 * metadata that also carries a UDF parameter spec.
 */
using Dax.Analyzer.Ast;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util
{
    public class Range
    {
        public int Start;
        public int End;

        /// <summary>
        /// Values are stored as given, and no ordering between Start and End is enforced.
        /// </summary>
        public Range(int start, int end)
        {
            Start = start;
            End = end;
        }
    }

    public interface ISemanticErrorHandler
    {
        void ObjectError(string errorMessage, MetadataObject metadataObject);
        void SemanticError(string errorMessage, int fromChar, int toChar, params object[] args);
        void SyntaxError(string errorMessage, int fromChar, int toChar, params object[] args);
        void Warning(string warningMessage, int fromChar, int toChar, params object[] args);
        bool HasError { get; }

        /// <summary>
        /// By default a propagated error is reported as a plain semantic error and propagatedFrom
        /// is dropped. Implementers can override this to use the source object.
        /// </summary>
        void PropagatedSemanticError(string errorMessage, ReferencingObject propagatedFrom, int fromChar, int toChar, params object[] args)
        {
            SemanticError(errorMessage, fromChar, toChar, args);
        }
    }

    public class UdfParameterMetadata : ParameterMetadata
    {
        public UdfParamSpec Spec { get; set; }
    }
}
