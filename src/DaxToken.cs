using Antlr4.Runtime;
using Dax.Analyzer.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dax.Analyzer
{
    /// <summary>
    /// Represents a lexical token in a DAX expression, encapsulating information about its type, position, and text within
    /// the source code.
    /// </summary>
    [Localizable(false)]
    public partial class DaxToken
	{
		private readonly IList<DaxToken> Collection;

		/// <summary>
		/// Gets the numeric identifier that indicates the kind of token represented by this instance.
		/// </summary>
		public int Type { get; private set; }
		/// <summary>
		/// Gets the zero-based index of the token within the collection.
		/// </summary>
		public int TokenIndex { get; private set; }
		/// <summary>
		/// Gets the zero-based index of the  first character in current token.
		/// </summary>
		public int StartIndex { get; private set; }
		/// <summary>
		/// Gets the  zero-based index of the  last character in current token.
		/// </summary>
		public int StopIndex { get; private set; }
		/// <summary>
		/// Gets the original text of the token.
		/// </summary>
		public string Text { get; private set; }
		/// <summary>
		/// Gets the previous token, or <see langword="null"/>.
		/// </summary>
		/// <remarks>
		/// Only visible tokens, with <see cref="CommentOrWhitespace"/> false are considered.
		/// This accessor is useful in order to make floating decisionmaking on the way.
		/// </remarks>
		public DaxToken Prev
		{
			get
			{
				// Goes backward from the token just before this one and skips hidden tokens; for
				// the first token the loop does not run and the result is null.
				for (var i = TokenIndex - 1; i >= 0; i--)
				{
					var item = Collection[i];
					if (!item.CommentOrWhitespace)
					{
						return item;
					}
				}
				// Reached when every earlier token is a comment or whitespace.
				return null;
			}
		}
		/// <summary>
		/// Gets the next token, or <see langword="null"/>.
		/// </summary>
		/// <remarks>
		/// Only visible tokens, with <see cref="CommentOrWhitespace"/> false are considered.
		/// This accessor is useful in order to make floating decisionmaking on the way.
		/// </remarks>
		public DaxToken Next
		{
			get
			{
				// Reads Collection.Count on every call, so the result reflects the list as it is
				// now, not as it was when the token was made.
				for (var i = TokenIndex + 1; i < Collection.Count; i++)
				{
					var item = Collection[i];
					if (!item.CommentOrWhitespace)
					{
						return item;
					}
				}
				// Reached when no visible token comes after this one, including for the last
				// token.
				return null;
			}
		}
		/// <summary>
		/// Gets a value indicating wehter this token is a comment or whitespace, to be ignored by the parser.
		/// </summary>
		public bool CommentOrWhitespace { get; private set; }
        /// <summary>
        /// Initializes a new instance of the DaxToken class using the specified ANTLR token, collection, and legacy
        /// token type setting.
        /// </summary>
        /// <param name="antlrToken">The ANTLR token to wrap with additional DAX-specific metadata.</param>
        /// <param name="collection">The list of DaxToken objects that this token will belong to.</param>
        /// <param name="useLegacyTypes">true to use the original token type from the ANTLR token; false to determine the token type based on DAX
        /// function metadata.</param>
		internal DaxToken(IToken antlrToken, IList<DaxToken> collection, bool useLegacyTypes = false)
		{
			// With legacy types the lexer code is stored unchanged, so function names keep their
			// identifier code and never get a code of 1000 or above.
			if (useLegacyTypes)
			{
				Type = antlrToken.Type;
			}
			else
			{
                // Only lexer types above Z__LASTPROPERTY__ (118) are looked up as functions, which
                // keeps keyword and property codes as they are. A match becomes 1000 plus the
                // function value, for example value 37 gives 1037 (CALCULATE); with no match the
                // lexer type is kept.
                Type = antlrToken.Type > DaxToken.Z__LASTPROPERTY__ && DaxFunctionExtensions.TryGetFunction(antlrToken, out DaxFunction function)
                    ? 1000 + (int)function
                    : antlrToken.Type;
			}
			// TokenIndex is used as the position in Collection by Prev and Next, so the ANTLR
			// token index and the list position have to be the same.
			TokenIndex = antlrToken.TokenIndex;
			StartIndex = antlrToken.StartIndex;
			StopIndex = antlrToken.StopIndex;
			Text = antlrToken.Text;
			// Channels 1 and 2 both count as hidden; tokens on any other channel are visible, so
			// they take part in Prev, Next and parsing.
			CommentOrWhitespace = antlrToken.Channel == DaxLexer.COMMENTS_CHANNEL || antlrToken.Channel == TokenChannel.Hidden;
			// The list is kept by reference, not copied, so tokens added to it later are still
			// found by Next.
			Collection = collection;
		}
        /// <summary>
        /// Returns a string that represents the current DaxToken, including its index, position, and textual representation.
        /// </summary>
        /// <returns>A string containing details about the DaxToken, including its token index, source position, token type, and
        /// text value.</returns>
		public override string ToString()
		{
			// Hidden tokens get a "*** " prefix in the output so they stand out from the rest.
			var hidden = CommentOrWhitespace ? "*** " : string.Empty;
			// Codes of 1000 and above are named by subtracting 1000 and looking up DaxFunction,
			// for example 1422 gives value 422 (SUM); lower codes take the lexer's symbolic name.
			return $"Token #{TokenIndex}, {hidden}{StartIndex}-{StopIndex}: DaxToken.{(Type >= 1000 ? Enum.GetName(typeof(DaxFunction), Type - 1000) : DaxLexer.DefaultVocabulary.GetSymbolicName(Type))}: \"{Text}\"";
		}
	}
}
