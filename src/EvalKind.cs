/*
 * Marks an evaluation kind; NotSpecified comes first, so a default instance has no kind.
 */
namespace Dax.Analyzer
{
    public enum EvalKind
    {
        NotSpecified,
        Val,
        Expr
    }
}
