/*
 * Builds a serializable record from an expression's source text, one of its nodes and that node's
 * evaluated result; the parameterless constructor lets Newtonsoft.Json read records back, and
 * Equals compares them field by field, columns in order.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dax.Analyzer.Util.Tests
{
    /// <summary>
    /// What one node of a recorded tree evaluates to: its text, whether it is a table, its data
    /// type and its columns.
    /// </summary>
    public class Result
    {
        public Result()
        { }

        public Result(string orgDax, DaxResult result, DaxBaseNode node)
        {
            // Text is taken only when the node's inclusive range lies inside the source: FromChar
            // 2, ToChar 4 gives three characters; a node without a range keeps Text null.
            if (node.FromChar >= 0 && node.ToChar >= node.FromChar && node.ToChar < orgDax.Length)
                Text = orgDax.Substring(node.FromChar, node.ToChar - node.FromChar + 1);
            if (result == null)
                return;
            IsTable = result.IsTable;
            DataType = result.DataType;
            if (result.IsTable)
                Columns = result.Columns.Select(c => new Column(c)).ToList();
        }

        public string Text { get; set; }

        public bool IsTable { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public Microsoft.AnalysisServices.Tabular.DataType DataType { get; set; }

        public List<Column> Columns { get; set; } = new List<Column>();
        /// <summary>
        /// Newtonsoft.Json calls this by name and leaves Columns out of the output when the list is
        /// empty, as it is for scalars.
        /// </summary>
        public bool ShouldSerializeColumns()
        {
            return Columns.Count > 0;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Result;
            return other != null &&
                   Text == other.Text &&
                   IsTable == other.IsTable &&
                   DataType == other.DataType &&
                   Columns.SequenceEqual(other.Columns);
        }

        public override int GetHashCode() => HashCode.Combine(Text, IsTable, DataType, Columns.Count);
    }
}
