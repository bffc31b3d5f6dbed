namespace Dax.Analyzer.Parser;

/// <summary>
/// Classifies what a filter argument does, as the examples per member show.
/// </summary>
public enum ResultFilterType
{
    NotApplicable,        // For use in non-Calculate function types and Calculate(Table, X)
    TableFilter,          // Calculate(Measure, X)
    FilterRemoval,        // Calculate(Measure, REMOVEFILTERS(Table))
    KeepFilters,          // Calculate(Measure, KEEPFILTERS(Table))
    RelationshipModifier  // Calculate(Measure, USERELATIONSHIP(Table[Column], Table[Column]))
}
