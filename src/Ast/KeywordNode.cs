using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast;

/// <summary>
/// A keyword argument, such as YEAR in DATEADD or INTEGER in CONVERT.
/// </summary>
public class KeywordNode : LeafNode<DaxParser.KeywordContext>
{
    internal static readonly int[] TextSearchMatchModeKeywords = { 97, 98, 99 };

    /// <summary>
    /// The data type keywords of CONVERT and DATATABLE.
    /// </summary>
    internal static readonly IReadOnlyDictionary<int, DataType> DataTypeMap = new Dictionary<int, DataType>
    {
        { 43, DataType.Decimal }, { 44, DataType.Int64 }, { 45, DataType.Double }, { 46, DataType.String }, { 47, DataType.Boolean },
        { 48, DataType.DateTime }, { 50, DataType.String }, { 78, DataType.Int64 }, { 79, DataType.Decimal }, { 81, DataType.Boolean },
    };

    public int TokenType { get; private set; }

    public KeywordCategory Category { get; private set; } = KeywordCategory.Unknown;

    public DataType GetCorrespondingDataType() => DataTypeMap.TryGetValue(TokenType, out var dataType) ? dataType : DataType.Unknown;

    /// <summary>
    /// A name in a keyword position is a keyword when the parser took it as one; otherwise it is
    /// resolved as a variable or table.
    /// </summary>
    internal static DaxBaseNode FromTableOrVariableContext(DaxVisitor visitor, DaxParser.TableOrVariableContext context)
        => context.keyword() is { } keyword
            ? visitor.Visit(keyword)
            : visitor.CreateAndVisitAst(context, VariableRefNode.ResolveNode(visitor, context));

    internal override void Accept(DaxVisitor visitor, DaxParser.KeywordContext context)
    {
        TokenType = context.Start.Type;
        Category = TokenType switch
        {
            _ when DataTypeMap.ContainsKey(TokenType) => KeywordCategory.DataType,
            >= 38 and <= 42 => KeywordCategory.CrossfilterDirection,
            >= 30 and <= 37 => KeywordCategory.TimeInterval,
            24 or 25 => KeywordCategory.SortOrder,
            26 or 27 => KeywordCategory.RankTies,
            51 => KeywordCategory.Sampling,
            >= 52 and <= 55 => KeywordCategory.Blanks,
            58 or 59 => KeywordCategory.WindowBorderType,
            >= 84 and <= 86 => KeywordCategory.Extension,
            87 or 29 => KeywordCategory.Truncation,
            7 or 8 or 9 or (>= 88 and <= 91) => KeywordCategory.NameOfComponent,
            >= 92 and <= 94 => KeywordCategory.NameOfEscaped,
            95 or 96 => KeywordCategory.AssociatedColumnsBehaviour,
            >= 97 and <= 99 => KeywordCategory.TextSearchMatchMode,
            _ => KeywordCategory.Unknown
        };
        Result = DaxResult.UnknownScalar;
    }
}
