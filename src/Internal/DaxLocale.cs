/*
 * Two locale modes: US conventions, or any non-US convention.
 */
namespace Dax.Analyzer.Internal;

public enum DaxLocale
{
    US,
    NonUS
}
