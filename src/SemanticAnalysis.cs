using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer
{
    /// <summary>
    /// The complete semantic analysis of a DAX expression, including the semantic tree, diagnostics, dependencies
    /// and the evaluation result.
    /// </summary>
    public class SemanticAnalysis
    {
        public Model Model { get; }
        public DaxBaseNode SemanticTree { get; internal set; }
        public DaxDependencies References { get; internal set; }
        public List<DocumentMessage> Messages { get; private set; }
        private bool hasError;
        /// <summary>
        /// True if the flag was set or any message is an error; setting false does not clear error
        /// messages.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (hasError)
                {
                    return true;
                }

                // Messages is null unless the four-argument constructor or Blank set it.
                if (Messages != null)
                {
                    return Messages.Any(m => m.Type == MessageType.Error);
                }

                return false;
            }
            set { hasError = value; }
        }

        /// <summary>
        /// The evaluation result type, this is used to be fairly sure which type is returned. This
        /// property is set AFTER the semantic analysis stage!
        /// </summary>
        public DaxResult EvaluationResult { get; internal set; }

        /// <summary>
        /// The user context column that the dependencies relate to.
        /// </summary>
        public CalculatedColumn UserContextColumnDependency { get; internal set; }

        /// <summary>
        /// Create the analysis with the result that should be set after the semantic analysis
        /// is done.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="evaluationResult"></param>
        private SemanticAnalysis(Model model, DaxResult evaluationResult)
        {
            Model = model;
            EvaluationResult = evaluationResult;
        }

        /// <summary>
        /// When the tree has errors its result is kept as is; otherwise unknown parts are stripped
        /// with WithUnknownsRemoved, and a null result stays null.
        /// </summary>
        public SemanticAnalysis(Model model, DaxBaseNode semanticTree) : this(model,
            semanticTree.HasError ? semanticTree.Result : semanticTree.Result?.WithUnknownsRemoved())
        {
            SemanticTree = semanticTree;
        }

        /// <summary>
        /// Constructors chain, so the result is always derived from the tree before references and
        /// messages are assigned.
        /// </summary>
        public SemanticAnalysis(Model model, DaxBaseNode semanticTree, DaxDependencies references) : this(model,
            semanticTree)
        {
            References = references;
        }

        public SemanticAnalysis(Model model, DaxBaseNode semanticTree, DaxDependencies references,
            List<DocumentMessage> messages) : this(model, semanticTree, references)
        {
            Messages = messages;
        }

        /// <summary>
        /// An empty analysis with no tree: scalar unknown result, empty messages and empty
        /// dependencies, so callers can add messages without null checks.
        /// </summary>
        public static SemanticAnalysis Blank(Model model)
        {
            // The cast picks the private constructor, since a null literal would also match the
            // DaxBaseNode overload.
            return new SemanticAnalysis(model, (DaxResult)null)
            {
                Messages = new List<DocumentMessage>(),
                EvaluationResult = DaxResult.UnknownScalar,
                References = new DaxDependencies(),
            };
        }
    }
}
