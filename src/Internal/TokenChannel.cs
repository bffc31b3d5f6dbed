/*
 * Numbers of the token channels: 0 is the parser's default, 1 hidden.
 */
namespace Dax.Analyzer.Internal;

public static class TokenChannel
{
    public const int Default = 0;
    public const int Hidden = 1;
}
