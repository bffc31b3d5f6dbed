/*
 * Checks the built-in function table and the naming rules: lookup that ignores case and returns
 * canonical names and parameter flags, one entry per DaxFunction token, which names may stand as
 * an unquoted table, and reserved words counting only when unquoted.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Tests;

public class MetadataTests
{
    [Fact]
    public void LooksUpAFunctionByNameIgnoringCase()
    {
        Assert.True(DaxMetadata.TryGetMetadata("sumx", out var sumx));
        Assert.Equal((DaxFunction.SUMX, "SUMX"), (sumx.Token, sumx.Name));
        Assert.Equal(new[] { ("Table", true, false), ("Expression", false, true) }, sumx.Parameters.Select(p => (p.Name, p.Iterator, p.RowContext)));
        Assert.False(DaxMetadata.TryGetMetadata("Sales", out _));
    }

    [Fact]
    public void HoldsEveryFunctionUnderItsOwnToken()
    {
        // Unknown is the only token allowed to lack an entry.
        Assert.DoesNotContain(Enum.GetValues<DaxFunction>(), f => f != DaxFunction.Unknown && !DaxMetadata.Functions.ContainsKey(f));
        Assert.All(DaxMetadata.Functions, f => Assert.Equal(f.Key, f.Value.Token));
        Assert.Equal(ReturnValue.Integer, DaxMetadata.Functions[DaxFunction.RANK].Returns);
    }

    /// <summary>
    /// Function names, the word Return, a space and a leading digit each rule a name out, while
    /// Calendar is accepted.
    /// </summary>
    [Theory]
    [InlineData("Sales", true)]
    [InlineData("Calendar", true)]
    [InlineData("SUM", false)]
    [InlineData("DATE", false)]
    [InlineData("Return", false)]
    [InlineData("My Sales", false)]
    [InlineData("1Sales", false)]
    public void TellsUnquotedTableNames(string name, bool valid) => Assert.Equal(valid, DaxMetadata.IsValidUnquotedTableName(name));

    [Fact]
    public void ReservedWordsAreReservedOnlyUnquoted()
    {
        // Channel 0 drops the whitespace, leaving 'Order', the plus sign and order.
        var tokens = AstHelper.Tokenize("'Order' + order").Where(t => t.Channel == 0).ToList();

        Assert.Equal(new[] { false, false, true }, tokens.Select(t => t.IsReservedTableName()));
    }
}
