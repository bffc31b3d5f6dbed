using Antlr4.Runtime;
using Dax.Analyzer.Internal;
using System.Collections.Generic;

namespace Dax.Analyzer.Parser
{
    /// <summary>
    /// Treats overlapping tokens as equal, so a probe at an offset compares equal to the token that
    /// covers it.
    /// </summary>
    internal class TokenComparer : IComparer<IToken>
    {
        /// <summary>
        /// Not a strict total order, since overlap is not transitive, so use it only for searching
        /// sorted, non-overlapping tokens.
        /// </summary>
        public static readonly TokenComparer Default = new TokenComparer();
        public static readonly TokenOverlapComparer WithOverlap = new TokenOverlapComparer();

        public int Compare(IToken x, IToken y)
        {
            // Check if there's overlap
            if (x.StartIndex >= y.StartIndex && x.StartIndex <= y.StopIndex)
            {
                return 0;
            }
            if (y.StartIndex >= x.StartIndex && y.StartIndex <= x.StopIndex)
            {
                return 0;
            }

            // No overlap here, so ordering by start alone is enough.
            if (x.StartIndex < y.StartIndex)
            {
                // x goes before y
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// Shifts bounds by channel: tokens on channels 1 and 2 start one character later, and other
    /// tokens gain one character at the end.
    /// </summary>
    internal class TokenOverlapComparer : IComparer<IToken>
    {
        public int Compare(IToken x, IToken y)
        {
            int xStart = x.StartIndex + ((x.Channel == TokenChannel.Hidden || x.Channel == DaxLexer.COMMENTS_CHANNEL) ? 1 : 0);
            // A probe at the offset just after a default-channel token still matches it, for
            // example stop 9 matches offset 10.
            int xEnd = x.StopIndex + ((x.Channel == TokenChannel.Hidden || x.Channel == DaxLexer.COMMENTS_CHANNEL) ? 0 : 1);
            int yStart = y.StartIndex + ((y.Channel == TokenChannel.Hidden || y.Channel == DaxLexer.COMMENTS_CHANNEL) ? 1 : 0);
            int yEnd = y.StopIndex;

            // Check if there's overlap
            if (xStart >= yStart && xStart <= yEnd && xStart <= xEnd)
            {
                return 0;
            }
            if (yStart >= xStart && yStart <= xEnd && yStart <= yEnd)
            {
                return 0;
            }

            if (xStart < yStart)
            {
                // x goes before y
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
