using System.Collections.Generic;
using System.Globalization;
using Antlr4.Runtime;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;

namespace Dax.Analyzer.Util;

/// <summary>
/// The engine accepts only Unicode code point U+0020 (SPACE) HT (0x9), LF (0xA) or CR (0xD) in expressions.
/// Whitespace that Unicode itself classifies as such can still make a measure fail,
/// so such characters are surfaced as a finding.
/// </summary>
internal static class NonStandardWhitespace
{
    //We do not want to flood the editor with squiggles
    internal const int MaxFindingsPerExpression = 20;

    /// <summary>
    /// Fallback label for flagged characters that have no entry in the name table.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    private const string UnnamedCharacter = "unnamed whitespace character";

    [System.ComponentModel.Localizable(false)]
    private static readonly Dictionary<char, string> characterNames = new Dictionary<char, string>
    {
        {
            '\x000B', "line tabulation"
        },
        {
            '\x000C', "form feed"
        },
        {
            '\x0085', "next line"
        },
        {
            '\x00A0', "no-break space"
        },
        {
            '\x1680', "ogham space mark"
        },
        {
            '\x180E', "mongolian vowel separator"
        },
        {
            '\x2000', "en quad"
        },
        {
            '\x2001', "em quad"
        },
        {
            '\x2002', "en space"
        },
        {
            '\x2003', "em space"
        },
        {
            '\x2004', "three-per-em space"
        },
        {
            '\x2005', "four-per-em space"
        },
        {
            '\x2006', "six-per-em space"
        },
        {
            '\x2007', "figure space"
        },
        {
            '\x2008', "punctuation space"
        },
        {
            '\x2009', "thin space"
        },
        {
            '\x200A', "hair space"
        },
        //Not whitespace at all, but frequently pasted in and indistinguishable from a regular space
        {
            '\x200B', "zero width space"
        },
        {
            '\x200C', "zero width non-joiner"
        },
        {
            '\x200D', "zero width joiner"
        },
        {
            '\x2028', "line separator"
        },
        {
            '\x2029', "paragraph separator"
        },
        {
            '\x202F', "narrow no-break space"
        },
        {
            '\x205F', "medium mathematical space"
        },
        {
            '\x2060', "word joiner"
        },
        {
            '\x3000', "ideographic space"
        },
        {
            '\xFEFF', "zero width no-break space"
        }
    };

    /// <summary>
    /// Only the code point U+0020 SPACE and the characters 0x9, 0xA and 0xD are accepted as whitespace by the engine.
    /// Other Unicode whitespace may make the measure fail.
    /// </summary>
    public static bool IsEngineAcceptedWhitespace(char c)
    {
        return c == ' ' || c == '\t' || c == '\n' || c == '\r';
    }

    /// <summary>
    /// Returns findings in token order, and an empty list for null input. Only WS tokens are looked
    /// at, so odd characters elsewhere are not reported here.
    /// </summary>
    public static List<NonStandardWhitespaceFinding> Scan(IEnumerable<IToken>? tokens)
    {
        var findings = new List<NonStandardWhitespaceFinding>();
        if (tokens == null)
        {
            return findings;
        }

        foreach (var token in tokens)
        {
            if (token == null || token.Type != DaxLexer.WS)
            {
                continue;
            }

            var text = token.Text;
            if (string.IsNullOrEmpty(text))
            {
                continue;
            }

            var i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (IsEngineAcceptedWhitespace(c))
                {
                    i++;
                    continue;
                }

                //Adjacent characters are reported together as one run
                var runStart = i;
                // A run stops at the first accepted whitespace character. Mixed odd characters
                // therefore become one finding, named after the first character only.
                while (i < text.Length && !IsEngineAcceptedWhitespace(text[i]))
                {
                    i++;
                }

                // Offsets are absolute and inclusive. For a token starting at 10 with a run at
                // positions 2 to 3, FromChar is 12 and ToChar is 13.
                findings.Add(new NonStandardWhitespaceFinding(text[runStart], token.StartIndex + runStart,
                    token.StartIndex + i - 1));

                // The limit can stop the scan partway through a token. Later runs, even ones in
                // the same token, are dropped.
                if (findings.Count >= MaxFindingsPerExpression)
                {
                    return findings;
                }
            }
        }

        return findings;
    }

    public static string GetCharacterName(char c)
    {
        return characterNames.TryGetValue(c, out var name) ? name : UnnamedCharacter;
    }

    [System.ComponentModel.Localizable(false)]
    public static string GetCodePoint(char c)
    {
        // Pads to at least four upper-case hex digits, so a no-break space prints as U+00A0. Since
        // a char is one UTF-16 unit, this never goes above U+FFFF.
        return "U+" + ((int)c).ToString("X4", CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// One run of rejected whitespace. Character is the run's first character, and both offsets are
/// inclusive positions in the expression text.
/// </summary>
internal readonly struct NonStandardWhitespaceFinding
{
    public NonStandardWhitespaceFinding(char character, int fromChar, int toChar)
    {
        Character = character;
        FromChar = fromChar;
        ToChar = toChar;
    }

    public char Character { get; }

    public int FromChar { get; }

    public int ToChar { get; }

    public string CodePoint => NonStandardWhitespace.GetCodePoint(Character);

    public string CharacterName => NonStandardWhitespace.GetCharacterName(Character);
}
