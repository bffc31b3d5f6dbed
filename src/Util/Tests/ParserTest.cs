/*
 * A parser regression test case is stored as JSON: the DAX text, home table, expression type,
 * expected messages and an expected tree. FromParseResult records a case from a finished parse,
 * and IsIdentical replays a new SemanticAnalysis against it. Node mirrors a DaxBaseNode tree
 * recursively, keeping each node's type name, a Result and its character span. Column captures a
 * column's identity for results. The ShouldSerialize methods follow the Json.NET convention to
 * leave empty or default members out of the file.
 */
using Dax.Analyzer.Ast;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dax.Analyzer.Util.Tests
{
    public class ParserTest
    {
        public bool IsIdentical(SemanticAnalysis parseResults)
        {
            // Messages are compared first, in order and element by element, so the result tree is
            // only built when they already match.
            if(!Messages.SequenceEqual(parseResults.Messages))
            {
                return false;
            }

            // false is passed here as in FromParseResult, so both trees mark expanded-measure
            // subexpressions the same way.
            var resultTree = new Node(Dax, parseResults.SemanticTree, false);
            return resultTree.Equals(ParsedTree);
        }
        
        public string TestCategory { get; set; }

        public string Dax { get; set; }
        public string HomeTable { get; set; }

        /// <summary>
        /// The enum is written by name rather than number, and Object is used when the JSON omits
        /// it.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ExpressionType ExpressionType{ get; set; } = ExpressionType.Object;

        public Node ParsedTree { get; set; }

        public bool ShouldSerializeParsedTree()
        {
            return ParsedTree != null;
        }

        public List<DocumentMessage> Messages { get; set; } = new List<DocumentMessage>();
        public bool ShouldSerializeMessages()
        {
            // An empty list is left out of the JSON, and after loading it falls back to the empty
            // initializer.
            return Messages.Count > 0;
        }

        public static ParserTest FromParseResult(string category, string dax, ExpressionType expressionType, string homeTable, DaxBaseNode root, IList<DocumentMessage> messages)
        {
            var testCase = new ParserTest() { TestCategory = category, HomeTable = homeTable, Dax = dax, ExpressionType = expressionType };
            testCase.Messages.AddRange(messages);
            testCase.ParsedTree = new Node(dax, root, false);
            return testCase;
        }
    }

    public class Node
    { 
        public string Type { get; set; }

        public Node()
        { }

        [Browsable(false)]
        public int FromChar { get; private set; }

        [Browsable(false)]
        public int ToChar { get; private set; }

        [Browsable(false)]
        public bool IsExpandedMeasureSubExpression { get; private set; }
        /// <summary>
        /// Always false, so this flag is never written and a deserialized Node always has it false.
        /// </summary>
        public bool ShouldSerializeIsExpandedMeasureSubExpression()
        {
            return false;
        }

        /// <summary>
        /// The flag is inherited downward. A node sets it for its children when it is itself an
        /// ExpandedMeasureRefNode or already had it. For example, an ExpandedMeasureRefNode reached
        /// with false keeps false, but all of its descendants get true.
        /// </summary>
        public Node(string orgDax, DaxBaseNode node, bool isExpandedMeasureSubExpression, Func<DaxBaseNode, Result> resultCreatorDelegate)
        {
            Type = node.GetType().Name;
            // The Result is created for the parent before any child is visited.
            Result = resultCreatorDelegate(node);

            FromChar = node.FromChar;
            ToChar = node.ToChar;
            IsExpandedMeasureSubExpression = isExpandedMeasureSubExpression;
            foreach(var child in node.Children)
            {
                Children.Add(new Node(orgDax, child, isExpandedMeasureSubExpression || node is ExpandedMeasureRefNode, resultCreatorDelegate));
            }
        }

        /// <summary>
        /// The default delegate builds each Result from the original DAX text, the node's own
        /// Result and the node.
        /// </summary>
        public Node(string orgDax, DaxBaseNode node, bool isExpandedMeasureSubExpression) :
            this(orgDax, node, isExpandedMeasureSubExpression, (n) => new Result(orgDax, n.Result, n))
        {
        }

        public List<Node> Children { get; set; } = new List<Node>();
        public bool ShouldSerializeChildren()
        {
            return Children.Count > 0;
        }

        public Result Result { get; set; }

        /// <summary>
        /// Equality compares the type name, the children in order (recursively) and the Result.
        /// FromChar, ToChar and the expanded-measure flag are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Node;
            return other != null &&
                   Type == other.Type &&
                   Children.SequenceEqual(other.Children) &&
                   EqualityComparer<Result>.Default.Equals(Result, other.Result);
        }

        public override int GetHashCode()
        {
            var hashCode = 1278077952;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + EqualityComparer<List<Node>>.Default.GetHashCode(Children);
            hashCode = hashCode * -1521134295 + FromChar.GetHashCode();
            hashCode = hashCode * -1521134295 + ToChar.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Result>.Default.GetHashCode(Result);
            return hashCode;
        }
    }

    public class Column
    {
        public string Name { get; set; }
        public bool IsExtensionColumn { get; set; } = false;
        /// <summary>
        /// The flag is written only when true.
        /// </summary>
        public bool ShouldSerializeIsExtensionColumn()
        {
            return IsExtensionColumn;
        }

        /// <summary>
        /// All four properties must match, so the same column name in different tables or with
        /// different data types is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Column;
            return other != null &&
                   Name == other.Name &&
                   IsExtensionColumn == other.IsExtensionColumn &&
                   TableName == other.TableName &&
                   DataType == other.DataType;
        }

        public override int GetHashCode()
        {
            var hashCode = 782790615;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + IsExtensionColumn.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TableName);
            hashCode = hashCode * -1521134295 + DataType.GetHashCode();
            return hashCode;
        }

        public string TableName { get; set; }
        public Microsoft.AnalysisServices.Tabular.DataType DataType { get; set; }

        public Column()
        {

        }

        public Column(DaxColumn column)
        {
            Name = column.Name;
            IsExtensionColumn = column.IsExtensionColumn;
            // If there is no TOM column, the whole chain yields null and the extension column's
            // table name is used instead.
            TableName = column.TomColumn?.Table.Name ?? column.ExtensionColumnTableName;
            DataType = column.DataType;
        }
    }
}
