/*
 * Groups compatibility-level numbers under feature names, so callers compare a model's level
 * against named constants instead of raw integers.
 */
namespace Dax.Analyzer
{
    public static class ClHelper
    {
        // Compatibility levels
        public const int CalculationGroups = 1500;
        public const int Calendars = 1701;
        public const int UserDefinedFunctions = 1702;
        public const int UserContextCalculatedColumns = 1705;
        public const int FullTextIndexing = 1708;
    }
}
