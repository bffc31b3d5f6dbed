/*
 * Classifies how a filter is removed, with Regular first as the default value.
 */
namespace Dax.Analyzer
{
    public enum FilterRemoval
    {
        Regular,
        DateTable,
        RestoreShadowFilterContext,
        Overridden
    }
}
