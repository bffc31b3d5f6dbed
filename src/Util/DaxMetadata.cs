namespace Dax.Analyzer.Util;
using System.Collections.Frozen;
using System.ComponentModel;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using DataType = Microsoft.AnalysisServices.Tabular.DataType;

// see https://learn.microsoft.com/en-us/dax/dax-function-reference
public static class DaxMetadata
{
    /// <summary>
    /// Both caches fill lazily with ??= and no lock, so two threads racing on first use can each
    /// build a copy. The last one stored wins, and both copies are built from the same resource.
    /// </summary>
    static FrozenDictionary<DaxFunction,FunctionMetadata> _functions;
    static FrozenDictionary<string,FunctionMetadata> _functionNames;

    /// <summary>
    /// Dictionary of built:in DAX functions
    /// </summary>
    /// <value>DAX function names - metadata</value>
    /// <remarks>
    /// DaxFunction enum - FunctionMetadata
    /// Function names are like SUM, DIVIDE, but also like COUNTAX, DATEADD.GREGORIAN”
    /// </remarks>
    public static FrozenDictionary<DaxFunction, FunctionMetadata> Functions => _functions ??= LoadDaxFunctions();

    /// <summary>
    /// Built from Functions, so the first lookup by name also triggers the load and corrections.
    /// Matching is case-insensitive, so "sum" and "SUM" give the same entry, and two names
    /// differing only by case would throw ArgumentException while it is built.
    /// </summary>
    public static FrozenDictionary<string, FunctionMetadata> FunctionNames => _functionNames ??=
        Functions.Values.ToFrozenDictionary(f => f.Name , f => f , StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Tries finding the specified function
    /// </summary>
    /// <param name="name">function name</param>
    /// <param name="functionMetadata">metdata</param>
    /// <returns>true if found</returns>
    public static bool TryGetMetadata(string name, out FunctionMetadata functionMetadata)
    {
        return FunctionNames.TryGetValue(name, out functionMetadata);
    }
    const string DOT = ".";

    public static bool IsValidUnquotedTableName(string tableName)
    {
        // https://learn.microsoft.com/en-us/dax/dax-syntax-reference#schema-name and
        // https://learn.microsoft.com/en-us/dax/dax-query-syntax-reference#define-calculated-tables-and-columns
        return IsDaxIdentifierLetterFirst(tableName[0]) // tableName must start with a letter or _ or $
            && tableName.All(c => c.IsDaxIdentifierLetterSub()) // characters 2+ must be letters or underscores or digits 0-9
            && (!FunctionNames.TryGetValue(tableName, out var func) || func.ValidAsUnquotedTableName) // function names are deemed function calls, not table names
            && !KeywordMetadata.ReservedWords.Contains(tableName); // keywords are invalid
    }

    private static bool IsDaxIdentifierLetterFirst(this char c) => c is >= 'a' and <= 'z' or >= 'A' and <= 'Z' or '_' or '$';
    private static bool IsDaxIdentifierLetterSub(this char c) => c.IsDaxIdentifierLetterFirst() || c is >= '0' and <= '9';

    /// <summary>
    /// Has an empty body. Calling it runs the class's static initialisers, such as Overloads and
    /// the lookup sets, but not the lazy Functions load.
    /// </summary>
    public static void Init()
    {
    }

    public static FunctionMetadata DateAdd { get; private set; }
    public static FunctionMetadata DateAddCalendar { get; private set; }

    private static void RemoveExcessParameters(FunctionMetadata function, int parametersToRemove)
    {
        // Keeps the leading parameters and drops the trailing ones. For example, 4 parameters with
        // parametersToRemove = 1 leaves the first 3. If parametersToRemove is larger than the
        // length, Take gets a negative count and returns an empty array.
        function.Parameters = function.Parameters.Take(function.Parameters.Length - parametersToRemove).ToArray();
    }

    [Localizable(false)]
    private static FrozenDictionary<DaxFunction,FunctionMetadata> LoadDaxFunctions()
    {
        List<FunctionMetadata> functions = JsonConvert.DeserializeObject<List<FunctionMetadata>>(Encoding.UTF8.GetString(Unzip(Properties.Resources.DaxFunctions)));
        var functionTokenNames = Enum.GetValues<DaxFunction>().ToDictionary(v => Enum.GetName(v));

        // "NOT" is dropped before keying, and each remaining name has its dots stripped to find
        // its DaxFunction member (DATEADD.GREGORIAN maps to DATEADDGREGORIAN). A name with no
        // matching enum member throws KeyNotFoundException, and two names that collapse to the
        // same key throw ArgumentException, so the enum and the bundled list must stay in step.
        var dictionary = functions.Where(f => f.Name != "NOT") .ToDictionary(f => functionTokenNames[f.Name.Replace(DOT,"")], f => f);
        // Corrections run on the mutable dictionary before freezing, because the frozen dictionary
        // cannot take the entries added for KMEANSCLUSTERING and TABLETRAITS.
        CorrectFunctionMetadata(dictionary, functionTokenNames);
        return dictionary.ToFrozenDictionary();
    }

    private static void CorrectFunctionMetadata(Dictionary<DaxFunction,FunctionMetadata> functions, Dictionary<string,DaxFunction> functionTokenNames)
    {
        // remove improper parameters
        RemoveExcessParameters(functions[DaxFunction.INDEX], 1);
        RemoveExcessParameters(functions[DaxFunction.OFFSET], 1);
        RemoveExcessParameters(functions[DaxFunction.RANK], 1);
        RemoveExcessParameters(functions[DaxFunction.ROWNUMBER], 1);
        RemoveExcessParameters(functions[DaxFunction.WINDOW], 1);
        FunctionMetadata f = functions[DaxFunction.TOPNSKIP];
        // Keeps at most the first five parameters. A list that is already shorter is left
        // unchanged.
        f.Parameters = f.Parameters.Take(5).ToArray(); // remove excess parameter docs
        // remove bad table names
        functions[DaxFunction.DATE].ValidAsUnquotedTableName = false;
        // RANK loses one parameter above and is also barred as a bare table name here. Both edits
        // apply to the same shared metadata object.
        functions[DaxFunction.RANK].ValidAsUnquotedTableName = false;
        // correct the return types
        functions[DaxFunction.RANK].Returns = ReturnValue.Integer;
        functions[DaxFunction.ROWNUMBER].Returns = ReturnValue.Integer;
        functions[DaxFunction.LINESTX].Returns = ReturnValue.Table;
        functions[DaxFunction.DATESWTD].Returns = ReturnValue.Table;
        functions[DaxFunction.ENDOFWEEK].Returns = ReturnValue.Table;
        functions[DaxFunction.NEXTWEEK].Returns = ReturnValue.Table;
        functions[DaxFunction.PREVIOUSWEEK].Returns = ReturnValue.Table;
        functions[DaxFunction.STARTOFWEEK].Returns = ReturnValue.Table;
        // Visual calculation functions are given AnyScalar. ReturnsNumeric, ReturnsText and
        // ReturnsDate all accept AnyScalar, so these functions pass every scalar type check.
        functions[DaxFunction.COLLAPSE].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.COLLAPSEALL].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.EXPAND].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.EXPANDALL].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.FIRST].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.ISATLEVEL].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.LAST].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.LOOKUP].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.MOVINGAVERAGE].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.NEXT].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.PREVIOUS].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.RANGE].Returns = ReturnValue.AnyScalar;
        functions[DaxFunction.RUNNINGSUM].Returns = ReturnValue.AnyScalar;

        // visual calc only functions
        functions[DaxFunction.COLLAPSE].VisualCalculationOnly = true;
        functions[DaxFunction.COLLAPSEALL].VisualCalculationOnly = true;
        functions[DaxFunction.EXPAND].VisualCalculationOnly = true;
        functions[DaxFunction.EXPANDALL].VisualCalculationOnly = true;
        functions[DaxFunction.FIRST].VisualCalculationOnly = true;
        functions[DaxFunction.ISATLEVEL].VisualCalculationOnly = true;
        functions[DaxFunction.LAST].VisualCalculationOnly = true;
        functions[DaxFunction.LOOKUP].VisualCalculationOnly = true;
        // LOOKUPWITHTOTALS is marked visual-calculation-only but keeps whatever return type the
        // bundled list gives it.
        functions[DaxFunction.LOOKUPWITHTOTALS].VisualCalculationOnly = true;
        functions[DaxFunction.MOVINGAVERAGE].VisualCalculationOnly = true;
        functions[DaxFunction.NEXT].VisualCalculationOnly = true;
        functions[DaxFunction.PREVIOUS].VisualCalculationOnly = true;
        functions[DaxFunction.RANGE].VisualCalculationOnly = true;
        functions[DaxFunction.RUNNINGSUM].VisualCalculationOnly = true;

        functions[DaxFunction.SAMPLECARTESIANPOINTSBYCOVER].Returns = ReturnValue.Table;
        functions[DaxFunction.EVALUATEANDLOG].Returns = ReturnValue.TableOrScalar;
        functions[DaxFunction.EVALUATEANDLOG].AsVersion = 2022;

        // correct the params
        functions[DaxFunction.ORDERBY].Parameters[0].RowContext = true;
        // Every parameter of these functions becomes optional, which sets HasOptionalParameters to
        // true in the pass below.
        foreach (var cp in functions[DaxFunction.GROUPCROSSAPPLY].Parameters) cp.Optional = true;
        foreach (var cp in functions[DaxFunction.FILTERCLUSTER].Parameters) cp.Optional = true;
        // Add throws ArgumentException if the bundled list already holds this function, so this
        // entry must be removed once the list includes it.
        functions.Add(DaxFunction.KMEANSCLUSTERING, new FunctionMetadata()
        {
            Name = "KMEANSCLUSTERING",
            Description = Strings.DaxFunctionKMeansClusteringDescription,
            AsVersion = 9999,
            DaxExtension = true,
            Returns = ReturnValue.Table,
            Attributes = new FunctionAttributes(),
            ValidAsUnquotedTableName = true,
            Parameters = new ParameterMetadata[] {
                new() { Name = "Data" }, new() { Name = "InputConfig" }, new() { Name = "OutputConfig" }, new() { Name = "OptionsValue" }
            }
        });
        functions[DaxFunction.INFOVIEWCOLUMNS].Returns = ReturnValue.Table;
        functions[DaxFunction.INFOVIEWMEASURES].Returns = ReturnValue.Table;
        functions[DaxFunction.INFOVIEWRELATIONSHIPS].Returns = ReturnValue.Table;
        functions[DaxFunction.INFOVIEWTABLES].Returns = ReturnValue.Table;
        // Parameters is an empty collection rather than null, so the Any calls in the pass below
        // still work.
        functions.Add(DaxFunction.TABLETRAITS, new FunctionMetadata()
        {
            Name = "TABLETRAITS",
            Description = Strings.DaxFunctionTableTraitsDescription,
            AsVersion = 9999,
            Returns = ReturnValue.Table,
            Attributes = new FunctionAttributes(),
            ValidAsUnquotedTableName = true,
            Parameters = [],
        });

        // This pass must come after every parameter correction above, because
        // HasOptionalParameters and HasRepeatableParameters are taken from the parameter lists as
        // they stand at this point.
        foreach (FunctionMetadata m in functions.Values)
        {
            m.HasOptionalParameters = m.Parameters.Any(p => p.Optional);
            m.HasRepeatableParameters = m.Parameters.Any(p => p.Repeatable);

            // Token is set here for every entry, including the two added by hand above, so those
            // hand-added names must also have an enum member after dot removal.
            m.Token = functionTokenNames[m.Name.Replace(DOT,"")];

            // Join.Type doesn't have similar, so set valid use unquoted to false.
            // Note: SUMMARIZE can be used as a table name
            if (m.Name.Contains('.')) m.ValidAsUnquotedTableName = false;

            // corrections to properties
            switch (m.Token)
            {
                case DaxFunction.KEYWORDMATCH:
                    m.Deprecated = true;
                    break;
                case DaxFunction.AVERAGEA:
                case DaxFunction.EARLIER:
                case DaxFunction.EARLIEST:
                    m.NotRecommended = true;
                    break;
                case DaxFunction.DATATABLE:
                    m.AsVersion = 2012;
                    break;
            }
        };
    }

    /// <summary>
    /// The resource is expected to be gzip data. Input that is not valid gzip throws while CopyTo
    /// runs.
    /// </summary>
    static byte[] Unzip(byte[] data)
    {
        using MemoryStream input = new(data);
        using GZipStream gzip = new(input, CompressionMode.Decompress);
        using MemoryStream output = new();
        gzip.CopyTo(output);
        return output.ToArray();
    }

    public static OverloadedFunctionMetadata Overloads { get; } = new OverloadedFunctionMetadata();

    /// <summary>
    /// Is the function a constant or not.
    /// </summary>
    /// <param name="function">function to check if a constant or not.</param>
    /// <returns>true if the function is classified as a constant</returns>
    public static bool IsConstantFunction(DaxFunction function)
    {
        // A linear search over three entries.
        return Array.IndexOf(ConstantFunctions, function) >= 0;
    }

    /// <summary>
    /// Is the function an iterator - something that iterates a table.
    /// </summary>
    /// <param name="function">DAX function to check</param>
    /// <returns>true if the function has a corresponding aggregator e.g. 'SUM' for 'SUMX'.</returns>
    public static bool IsScalarIterator(DaxFunction function)
    {
        return IteratorToAggregator.ContainsKey(function);
    }

    /// <summary>
    /// For a given iterator (Xxx functions) return the aggregator function. For example the
    /// corresponding aggregator for the 'SUMX' function is 'SUM'. Note that not
    /// all iterators have aggregator counterparts.
    /// </summary>
    /// <param name="iteratorFunction">Iterator to get the counterpart for.</param>
    /// <returns>the name of the corresponding aggregator e.g. 'SUM' for 'SUMX'.</returns>
    public static string GetCorrespondingAggregator(DaxFunction iteratorFunction)
    {
        // Throws KeyNotFoundException for a function that is not in IteratorToAggregator, so call
        // IsScalarIterator first. For example, FILTER is an iterator but has no entry here.
        return IteratorToAggregator[iteratorFunction].GetName();
    }

    /// <summary>
    /// Tests whether or not the specified function is an aggregator. Examples would be SUM, COUNT.
    /// </summary>
    /// <param name="function">Function to check.</param>
    /// <returns>true when the function is an aggregator function, otherwise false.</returns>
    public static bool IsAggregator(DaxFunction function)
    {
        // AVERAGEA, MAXA and MINA count as aggregators but have no iterator mapped to them in
        // IteratorToAggregator.
        return Aggregators.Contains(function);
    }

    /// <summary>
    /// Tests whether or the the specified function is an iterator. Examples would be FILTER, SUMX.
    /// </summary>
    /// <param name="function">Function to check.</param>
    /// <returns>true when the function is an iterator function, otherwise false.</returns>
    public static bool IsIterator(DaxFunction function)
    {
        // This is wider than IsScalarIterator: table iterators such as FILTER and ADDCOLUMNS are
        // listed here but not in IteratorToAggregator.
        return Iterators.Contains(function);
    }

    /// <summary>
    /// Map scalar functions to their aggregator equivalent e.g. SUMX -> SUM.
    /// </summary>
    public static readonly Dictionary<DaxFunction,DaxFunction> IteratorToAggregator = new()
    {
        { DaxFunction.AVERAGEX , DaxFunction.AVERAGE },
        { DaxFunction.COUNTAX , DaxFunction.COUNTA },
        { DaxFunction.COUNTX , DaxFunction.COUNT },
        { DaxFunction.GEOMEANX , DaxFunction.GEOMEAN },
        { DaxFunction.MAXX , DaxFunction.MAX },
        { DaxFunction.MEDIANX , DaxFunction.MEDIAN },
        { DaxFunction.MINX , DaxFunction.MIN },
        { DaxFunction.PERCENTILEXEXC , DaxFunction.PERCENTILEEXC },
        { DaxFunction.PERCENTILEXINC , DaxFunction.PERCENTILEINC },
        { DaxFunction.PRODUCTX , DaxFunction.PRODUCT },
        { DaxFunction.STDEVXP , DaxFunction.STDEVP },
        { DaxFunction.STDEVXS , DaxFunction.STDEVS },
        { DaxFunction.SUMX , DaxFunction.SUM },
        { DaxFunction.VARXP , DaxFunction.VARP },
        { DaxFunction.VARXS , DaxFunction.VARS }
    };

    /// <summary>
    /// Aggregator functions.
    /// </summary>
    public static readonly HashSet<DaxFunction> Aggregators = [
        DaxFunction.AVERAGE ,
        DaxFunction.AVERAGEA ,
        DaxFunction.COUNT ,
        DaxFunction.COUNTA ,
        DaxFunction.GEOMEAN ,
        DaxFunction.MAX ,
        DaxFunction.MAXA ,
        DaxFunction.MEDIAN ,
        DaxFunction.MIN ,
        DaxFunction.MINA ,
        DaxFunction.PERCENTILEEXC ,
        DaxFunction.PERCENTILEINC ,
        DaxFunction.PRODUCT ,
        DaxFunction.STDEVP ,
        DaxFunction.STDEVS ,
        DaxFunction.SUM ,
        DaxFunction.VARP ,
        DaxFunction.VARS
    ];

    /// <summary>
    /// Iterator functions.
    /// </summary>
    public static readonly HashSet<DaxFunction> Iterators = [
        DaxFunction.ADDCOLUMNS,
        DaxFunction.AVERAGEX,
        DaxFunction.CONCATENATEX,
        DaxFunction.COUNTAX,
        DaxFunction.COUNTX,
        DaxFunction.FILTER,
        DaxFunction.FIRSTNONBLANK,
        DaxFunction.FIRSTNONBLANKVALUE,
        DaxFunction.GENERATE,
        DaxFunction.GENERATEALL,
        DaxFunction.GEOMEANX,
        DaxFunction.LASTNONBLANK,
        DaxFunction.LASTNONBLANKVALUE,
        DaxFunction.MAXX,
        DaxFunction.MEDIANX,
        DaxFunction.MINX,
        DaxFunction.PERCENTILEXEXC,
        DaxFunction.PERCENTILEXINC,
        DaxFunction.PRODUCTX,
        DaxFunction.RANKX,
        DaxFunction.SAMPLE,
        DaxFunction.SELECTCOLUMNS,
        DaxFunction.STDEVXP,
        DaxFunction.STDEVXS,
        DaxFunction.SUBSTITUTEWITHINDEX,
        DaxFunction.SUMX,
        DaxFunction.TOPN,
        DaxFunction.TOPNSKIP,
        DaxFunction.VARXP,
        DaxFunction.VARXS,
        DaxFunction.XIRR,
        DaxFunction.XNPV
    ];

    /// <summary>
    /// Constant functions i.e. those that return a constant value
    /// </summary>
    public static readonly DaxFunction[] ConstantFunctions = [
        DaxFunction.TRUE, DaxFunction.FALSE, DaxFunction.BLANK
    ];

    /// <summary>
    /// Return whether or not the function returns a Table or SingleColumnTable
    /// </summary>
    /// <param name="function">The function that may or may not return a table value</param>
    /// <returns>true if the function returns a table value - false otherwise</returns>
    public static bool ReturnsTable(this FunctionMetadata function)
        => function.Returns == ReturnValue.SingleColumnTable || function.Returns == ReturnValue.Table || function.Returns == ReturnValue.TableOrScalar;

    /// <summary>
    /// Whether or not the function/operator is allowed in a scalar predicate context. A scalar predicate is one which must
    ///  return a TRUE or FALSE.
    /// </summary>
    /// <param name="function">The DAX function to check.</param>
    /// <returns>true if allowed</returns>
    [Localizable(false)]
    public static bool AllowedInScalarPredicate(this FunctionMetadata function)
        // 3.4 Allowed Functions and Restrictions https://technet.microsoft.com/library/gg492185.aspx
        // functions with Transition attributes not allowed in a filter context
        => !function.Attributes.ContextTransition
            && !function.Attributes.CalculateModifier
            // functions that take arguments with Iterator or RowContext not allowed in a filter context
            && !function.Parameters.Any(p => p.Iterator || p.RowContext)
            // Functions that return Table or SingleColumnTable or TableOrScalar not allowed in a filter context
            && !ReturnsTable(function)
            // Aggregation functions not allowed in a filter context (even though in technet it says they are)
            && function.Category != "Aggregation";

    /// <summary>
    /// Whether or not the function is a table filter function. Filter functions have a
    /// CalculateModifier attribute - or return a table type.
    /// </summary>
    /// <param name="function"></param>
    /// <returns></returns>
    public static bool IsFilterFunction(this FunctionMetadata function)
        => function.Attributes.CalculateModifier || ReturnsTable(function);

    /// <summary>
    /// Whether or not the function returns a scalar value. When a function <b>not</b> returning
    /// a scalar value is outside of a table filter function, the formula will return an error.
    /// </summary>
    /// <param name="function">The function to check for a scalar/table return value.</param>
    /// <returns>true if the function returns a scalar (or TableOrScalar), false if returns a Table.</returns>
    public static bool ReturnsScalar(this FunctionMetadata function)
        => function.Returns >= ReturnValue.AnyScalar || function.Returns == ReturnValue.TableOrScalar;

    /// <summary>
    /// Whether or not the function returns a numeric value. When a function <b>not</b> returning
    /// a scalar value is used in an arithmetic expression, an error will be returned.
    /// </summary>
    /// <param name="function">The function to check for a scalar/table return value.</param>
    /// <returns>true if the function returns a numeric type (or AnyScalar/Variant or TableOrScalar), false if Boolean, String</returns>
    public static bool ReturnsNumeric(this FunctionMetadata function)
        => function.Returns is >= ReturnValue.Decimal and <= ReturnValue.Integer or ReturnValue.AnyScalar or ReturnValue.Variant or ReturnValue.TableOrScalar;

    /// <summary>
    /// Whether or not the function returns a text value.
    /// </summary>
    /// <param name="function">The function to check for a text return value.</param>
    /// <returns>true if the function returns a String type (or AnyScalar/Variant or TableOrScalar)</returns>
    public static bool ReturnsText(this FunctionMetadata function)
        => function.Returns == ReturnValue.String || function.Returns == ReturnValue.AnyScalar || function.Returns == ReturnValue.Variant || function.Returns == ReturnValue.TableOrScalar;

    /// <summary>
    /// Whether or not the function returns a DateTime value.
    /// </summary>
    /// <param name="function">The function to check for a DateTime return value.</param>
    /// <returns>true if the function returns a DateTime type (or AnyScalar/Variant or TableOrScalar)</returns>
    public static bool ReturnsDate(this FunctionMetadata function)
        => function.Returns == ReturnValue.DateTime || function.Returns == ReturnValue.AnyScalar || function.Returns == ReturnValue.Variant || function.Returns == ReturnValue.TableOrScalar;
}

public static class ReturnValueExtensions
{
    /// <summary>
    /// Return the corresponding TOM API DataType for a given DAX function/metadata scalar return value.
    /// </summary>
    /// <param name="value">The return value/scalar</param>
    /// <returns>The corresponding TOM API DataType</returns>
    public static DataType DataTypeFromReturnValue(this ReturnValue value) =>
        value switch
        {
            ReturnValue.AnyScalar => DataType.Automatic,
            ReturnValue.Boolean => DataType.Boolean,
            ReturnValue.Decimal => DataType.Decimal,
            ReturnValue.DateTime => DataType.DateTime,
            ReturnValue.Double => DataType.Double,
            ReturnValue.Integer => DataType.Int64,
            ReturnValue.String => DataType.String,
            ReturnValue.Variant => DataType.Variant,
            _ => throw new NotSupportedException()
        };
}
