using System;
using System.Linq;
using System.Text;

namespace Dax.Analyzer
{
    /// <summary>
    /// Splits DAX column reference text into table and column with a small state machine. Any
    /// unsupported syntax returns the input unchanged.
    /// </summary>
    internal static class ColumnNameParser
    {
        private enum State
        {
            Begin,
            ColumnOrTableUnquoted,
            TableQuote,
            ColumnQuote
        }
        /// <summary>
        /// Try to parse a value that is the text of a <b>DAX</b> column reference.<br/>
        /// The value is a text string of different syntaxes, see remarks for each different case.
        /// </summary>
        /// <remarks>
        /// The return string represents the column name of a reference - it can for instance be: ItemIndex in Templ[ItemIndex], or Itemind in '2017Templ'[Itemind]<br/>
        /// The definition is a text string wiith a column name. Possible input values (together with parsed output):
        /// <list type="table">
        /// <listheader>
        /// <term>input</term>
        /// <detail>output column</detail>
        /// <detail>output table</detail>
        /// </listheader>
        /// <item>
        /// <term>'</term>
        /// <description>'</description>
        /// <description>-</description>
        /// </item>
        /// <item>
        /// <term>Month</term>
        /// <description>Month</description>
        /// <description>-</description>
        /// </item>
        /// <item>
        /// <term>Month Date</term>
        /// <description>Month Date</description>
        /// <description>-</description>
        /// </item>
        /// <item>
        /// <term>2 months ago</term>
        /// <description>2 months ago</description>
        /// <description>-</description>
        /// </item>
        /// <item>
        /// <term>'Order Date'[MonthKey]</term>
        /// <description>MonthKey</description>
        /// <description>Order Date</description>
        /// </item>
        /// <item>
        /// <term>'SourceQuery'[Last Refresh (UTC)]</term>
        /// <description>Last Refresh (UTC)</description>
        /// <description>SourceQuery</description>
        /// </item>
        /// <item>
        /// <term>'2017Templ'[ItemIndex]</term>
        /// <description>ItemIndex</description>
        /// <description>2017Templ</description>
        /// </item>
        /// <item>
        /// <term>Templ[ItemIndex]</term>
        /// <description>ItemIndex</description>
        /// <description>Templ</description>
        /// </item>
        /// </list>
        /// </remarks>
        /// <param name="value">The string value to parse if it is of known format.</param>
        /// <param name="tableName">The string name of the table if successfully parsed, <b>NULL</b> if nsupported syntax(s).</param>
        /// <param name="tableNameIsQuoted">Boolean value indicating whether the table name was quoted in the source code.</param>
        /// <returns>
        /// The column name is returnd if it could be parsed, OR the original string.
        /// This happens if a an error in parsing the expression encountered.
        /// </returns>
        public static string Parse(string value, out string tableName, out bool tableNameIsQuoted)
        {
            // Null or empty input gives null for both the column and the table.
            tableNameIsQuoted = false;
            if(string.IsNullOrEmpty(value))
            {
                tableName = null;
                return null;
            }
            StringBuilder sb = new StringBuilder();
            tableName = null;
            State state = State.Begin;
            bool hasPossibleWhitespaces = false;
            int start = -1;
            for(int i = 0; i < value.Length;)
            {
                var c = value[i];
                // A NUL character stands for the end of the text, so an embedded NUL looks like
                // the end.
                var n = i + 1 < value.Length ? value[i + 1] : '\0'; // Get next char

                switch(state)
                {
                    // Determine starting quote or not
                    case State.Begin:
                        {
                            // A leading quote opens a quoted table name. A letter or underscore
                            // starts an unquoted name, leading whitespace is skipped, and anything
                            // else is rejected.
                            if(c == '\'')
                            {
                                state = State.TableQuote;
                                tableNameIsQuoted = true;
                            }
                            else if(c >= 'a' && c <= 'z'
                                  || c >= 'A' && c <= 'Z'
                                  || c == '_')
                            {
                                state = State.ColumnOrTableUnquoted;
                                sb.Append(c);
                            }
                            else if(!char.IsWhiteSpace(c))
                                // Syntax error - not supported
                                return value;
                            i++;
                            break;
                        }
                    // Determine end of table ref. with Quote
                    case State.TableQuote:
                        {
                            // A closing quote directly followed by [ ends the table name; the
                            // column text starts after the bracket.
                            if(c == '\'' && n == '[')
                            {
                                tableName = sb.ToString();
                                state = State.ColumnQuote;
                                start = i + 2;
                            }
                            else if(c == '\'' && n == '\'')
                            { // Skip next character if this is a quote used as escape
                                // A doubled quote is an escape: one is skipped and the other
                                // appended, so 'O''Neil' gives O'Neil.
                                i++;
                            }
                            else if(c == '\'' && char.IsWhiteSpace(n))
                            {
                                // A quoted name followed by whitespace continues as unquoted text,
                                // and the whitespace is appended by the next state.
                                state = State.ColumnOrTableUnquoted;
                                tableNameIsQuoted = true;
                                i++;
                                break;
                            }
                            else if(c == '\'' || n == '\0')
                            {
                                tableName = null;
                                tableNameIsQuoted = false;
                                return value; // Syntax error
                            }
                            sb.Append(c);
                            i++;
                            break;
                        }
                    // Determine end of column ref with quote
                    case State.ColumnQuote:
                        {
                            // The column ends at the last ] before the end or before trailing
                            // whitespace. The text is taken raw, so an escaped ]] stays doubled.
                            if(c == ']' && n == '\0')
                                // Found the column
                                return value.Substring(start, i - start);
                            // Scans the rest of the text on every ], so cost grows with bracket
                            // count.
                            if(c == ']' && value.Skip(i + 1).All(char.IsWhiteSpace))
                                // Found the column
                                return value.Substring(start, i - start);
                            // ]] escapes a bracket inside the name; the second one is skipped.
                            if(c == ']' && n == ']')
                                // Skip next character
                                i++;
                            else if(n == '\0')
                            {
                                // Syntax error
                                tableName = null;
                                tableNameIsQuoted = false;
                                return value;
                            }
                            i++;
                            break;
                        }
                    // Determine end of unquoted colum ref
                    case State.ColumnOrTableUnquoted:
                        {
                            // [ ends an unquoted table name, with surrounding whitespace trimmed,
                            // unless it is the final character.
                            if(c == '[' && n != '\0')
                            {
                                // Found table-end - reset sb
                                tableName = sb.ToString().Trim();
                                state = State.ColumnQuote;
                                start = i + 1;
                                i++;
                            }
                            else if(c >= 'a' && c <= 'z'
                                 || c >= 'A' && c <= 'Z'
                                 || c >= '0' && c <= '9'
                                 || c == '_')
                            {
                                // This is valid text
                                if(hasPossibleWhitespaces)
                                    // Syntax error - found non-valid chars after whitespace
                                    return value;
                                sb.Append(c);
                                i++;
                            }
                            else if(char.IsWhiteSpace(c))
                            {
                                hasPossibleWhitespaces = true;
                                sb.Append(c);
                                i++;
                            }
                            else
                                // Syntax error however this must be wrong - should be handled by the Begin transition
                                return value;
                            break;
                        }
                }
            }
            // Text that runs out without a bracket, such as a bare column name, comes back
            // unchanged.
            return value;
        }
    }
}
