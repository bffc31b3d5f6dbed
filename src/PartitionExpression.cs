/*
 * Names the single DAX expression a partition can hold, its data coverage definition.
 */
namespace Dax.Analyzer
{
    public enum PartitionExpression
    {
        DataCoverageDefinition
    }
}
