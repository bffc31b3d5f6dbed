/*
 * Checks that ColumnNameParser splits a quoted, table-qualified name into its column, its table
 * and a quoted flag, and returns a bare name whole with a null table.
 */
using Dax.Analyzer;

namespace Dax.Analyzer.Tests;

public class ColumnNameParserTests
{
    [Fact]
    public void SplitsTableAndColumnOfAColumnName()
    {
        Assert.Equal("MonthKey", ColumnNameParser.Parse("'Order Date'[MonthKey]", out var table, out var quoted));
        Assert.Equal("Order Date", table);
        Assert.True(quoted);
        Assert.Equal("Month Date", ColumnNameParser.Parse("Month Date", out table, out _));
        Assert.Null(table);
    }
}
