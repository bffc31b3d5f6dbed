/*
 * Kinds of DAX source: query, model object, script or synthesized.
 */
namespace Dax.Analyzer.Syntax;

using Dax.Analyzer.Ast;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

internal enum DaxSourceKind
{
    Query,
    ModelObject,
    Script,
    Synthesized
}
