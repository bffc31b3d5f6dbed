using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AnalysisServices.Tabular;
using CalculatedColumn = Microsoft.AnalysisServices.Tabular.CalculatedColumn;

namespace Dax.Analyzer;

/// <summary>
/// Pure decision rules for <c>USERCONTEXT</c> calculated columns. All inputs are plain Tabular metadata.
/// </summary>
public static class UserContextColumnRules
{
    private static readonly Regex OneLakeSourceFunction = new(
        @"\bAzureStorage\.DataLake\b",
        RegexOptions.CultureInvariant);

    /// <summary>
    /// Matches M string literals, where a doubled quote is an escaped quote, along with line and
    /// block comments. Blanking these out stops a function name inside text or comments from
    /// counting.
    /// </summary>
    private static readonly Regex MTextOrComment = new(
        @"""(?:[^""]|"""")*""|//[^\r\n]*|/\*.*?\*/",
        RegexOptions.Singleline | RegexOptions.CultureInvariant);

    /// <summary>
    /// Whether the calculated column has the <c>USERCONTEXT</c> expression context.
    /// </summary>
    internal static bool IsUserContext(CalculatedColumn? column)
        => column?.ExpressionContext == ExpressionContext.UserContext;

    /// <summary>
    /// Classifies a reference consumer into a forbidden consumer class, or
    /// <see cref="ForbiddenConsumer.None"/> for consumers where a <c>USERCONTEXT</c> column is
    /// permitted.
    /// </summary>
    internal static ForbiddenConsumer Classify(ReferencingObject? consumer)
    {
        if (consumer == null)
        {
            return ForbiddenConsumer.None;
        }

        switch (consumer.DaxProperty)
        {
            case DaxProperty.CalculatedColumnExpression:
                // A user-context calculated column may reference another one. Only a standard
                // calculated column is forbidden from doing so.
                return IsUserContext(consumer.Owner as CalculatedColumn)
                    ? ForbiddenConsumer.None
                    : ForbiddenConsumer.StandardCalcColumn;
            case DaxProperty.CalculatedTableExpression:
                return ForbiddenConsumer.CalculatedTable;
            case DaxProperty.RoleFilterExpression:
                return ForbiddenConsumer.RlsFilter;
            // Consumers not listed here, such as measures, are allowed.
            default:
                return ForbiddenConsumer.None;
        }
    }

    /// <summary>Diagnostic for a forbidden consumer, or null when the consumer is not forbidden.</summary>
    internal static string? GetReferenceError(
        ForbiddenConsumer consumer,
        CalculatedColumn referenced)
    {
        switch (consumer)
        {
            case ForbiddenConsumer.StandardCalcColumn:
                return string.Format(
                    SemanticErrors.UserContextColumnInStandardCalcColumn,
                    referenced.Table.Name,
                    referenced.Name);
            case ForbiddenConsumer.CalculatedTable:
                return string.Format(
                    SemanticErrors.UserContextColumnInCalculatedTable,
                    referenced.Table.Name,
                    referenced.Name);
            case ForbiddenConsumer.RlsFilter:
                return string.Format(
                    SemanticErrors.UserContextColumnInRls,
                    referenced.Table.Name,
                    referenced.Name);
            default:
                return null;
        }
    }

    /// <summary>
    /// Whether any partition of the table is a DirectLake partition whose M expression source
    /// uses <c>AzureStorage.DataLake</c> outside of text literals and comments.
    /// </summary>
    public static bool RequiresUserContext(Table? table)
        => table is not null &&
           table.Partitions.Any(static p =>
               IsDirectLake(p) &&
               p.Source is EntityPartitionSource { ExpressionSource.Kind: ExpressionKind.M } source &&
               source.ExpressionSource.Expression is { } expression &&
               OneLakeSourceFunction.IsMatch(MTextOrComment.Replace(expression, " ")));

    private static bool IsDirectLake(Partition partition)
    {
        // A partition in Default mode takes its mode from the model. If there is no model, mode is
        // null and the partition is not DirectLake.
        var mode = partition.Mode == ModeType.Default
            ? partition.Model?.DefaultMode
            : partition.Mode;
        return mode == ModeType.DirectLake;
    }

    /// <summary>
    /// Non-null diagnostic when the column is not <c>USERCONTEXT</c> but its table requires it;
    /// a different message is returned when the model compatibility level is below the
    /// <c>USERCONTEXT</c> minimum.
    /// </summary>
    internal static string? GetExpressionContextError(CalculatedColumn column)
    {
        // No diagnostic when the column is already user-context or its table does not need it.
        if (IsUserContext(column) || !RequiresUserContext(column.Table))
        {
            return null;
        }

        var database = column.Model?.Database;
        // When the database is unknown, the level check is skipped and the general message is
        // used. Level 1705 is the threshold used here.
        if (database is null || database.CompatibilityLevel >= ClHelper.UserContextCalculatedColumns)
        {
            return SemanticErrors.DirectLakeCalcColumnRequiresUserContext;
        }

        return string.Format(
            SemanticErrors.DirectLakeCalcColumnRequiresUserContextCompatibilityLevel,
            ClHelper.UserContextCalculatedColumns,
            database.CompatibilityLevel);
    }
}
