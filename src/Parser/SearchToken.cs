/*
 * Minimal token that holds only a character position, used to compare against real tokens by
 * offset; every other member throws NotImplementedException, so it must only reach code that reads
 * its indices and channel.
 */
using Antlr4.Runtime;
using System;

namespace Dax.Analyzer.Parser
{
    internal class SearchToken : IToken
    {
        public SearchToken(int charIndex)
        {
            StartIndex = charIndex;
        }

        /// <summary>
        /// Channel 0 matches neither the hidden nor the comment channel in TokenOverlapComparer, so
        /// as the first argument its range widens from StartIndex to StartIndex+1.
        /// </summary>
        public int Channel => 0;

        public int Column => throw new NotImplementedException();

        public ICharStream InputStream => throw new NotImplementedException();

        public int Line => throw new NotImplementedException();

        public int StartIndex { get; private set; }

        /// <summary>
        /// With StopIndex equal to StartIndex, TokenComparer returns 0 for any token whose range
        /// contains the index: index 5 against a token spanning 3 to 7 compares equal.
        /// </summary>
        public int StopIndex => StartIndex;

        public string Text => throw new NotImplementedException();

        public int TokenIndex => throw new NotImplementedException();

        public ITokenSource TokenSource => throw new NotImplementedException();

        public int Type => throw new NotImplementedException();
    }
}
