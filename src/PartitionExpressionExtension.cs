/*
 * Maps a partition expression kind to its DaxProperty, and only DataCoverageDefinition is
 * supported.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

internal static class PartitionExpressionExtension {
    public static DaxProperty ToDaxProperty(this PartitionExpression value) {
        // Any other kind throws an ArgumentException.
        return value switch {
            PartitionExpression.DataCoverageDefinition => DaxProperty.PartitionDataCoverageDefinitionExpression,
            _ => throw new ArgumentException()
        };
    }
}
