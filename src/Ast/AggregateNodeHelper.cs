/*
 * Maps an aggregate function and the data type of its input to the data type the aggregation
 * returns, and flags the function and input-type pairs that need a data type warning. Both lookups
 * use one integer key built by GetKey, so the dictionary and the warning set must hold keys
 * computed the same way. A pair missing from the map gives DataType.Unknown, and a pair missing
 * from the set gives no warning.
 */
using Dax.Analyzer.Ast.Visitor;
using Microsoft.AnalysisServices.Tabular;
using System.Collections.Generic;

namespace Dax.Analyzer.Ast;

internal static class AggregateNodeHelper
{
  /// <summary>
  /// Keys of the function and input-type pairs that raise a data type warning; each key here also
  /// has an entry in the return type map, so a flagged pair still gets a concrete return type.
  /// </summary>
  private static readonly HashSet<int> AggregateFunctionDataTypeWarnings = new()
  {
    1302, 1352, 21102, 7552, 14502, 14652, 14852, 18152, 20802, 20852, 23552, 23602
  };

  /// <summary>
  /// Only pairs listed here have a known return type; a missing pair is not an error, and
  /// ReturnType just answers Unknown.
  /// </summary>
  private static readonly IReadOnlyDictionary<int, DataType> AggregateFunctionDataTypeMap = new Dictionary<int, DataType>
  {
    {1302,DataType.Int64},{1352,DataType.Double},{3502,DataType.Int64},{3552,DataType.Int64},{3652,DataType.Int64},{1052,DataType.Int64},{5402,DataType.Int64},{5452,DataType.Int64},{7552,DataType.Int64},{14502,DataType.Int64},{14652,DataType.Int64},{14852,DataType.Int64},{18152,DataType.Int64},{20802,DataType.Int64},{20852,DataType.Int64},{23552,DataType.Int64},{23602,DataType.Int64},
    {14452,DataType.String},{14802,DataType.String},{21102,DataType.Int64},
    {1310,DataType.Decimal},{1360,DataType.Decimal},{3510,DataType.Int64},{3560,DataType.Int64},{3660,DataType.Int64},{1060,DataType.Int64},{5410,DataType.Int64},{5460,DataType.Int64},{7560,DataType.Decimal},{14510,DataType.Decimal},{14660,DataType.Decimal},{14860,DataType.Decimal},{18160,DataType.Double},{20810,DataType.Decimal},{20860,DataType.Decimal},{23560,DataType.Double},{23610,DataType.Double},
    {14460,DataType.Decimal},{14810,DataType.Decimal},{21110,DataType.Decimal},
    {1306,DataType.Double},{1356,DataType.Double},{3506,DataType.Int64},{3556,DataType.Int64},{3656,DataType.Int64},{1056,DataType.Int64},{5406,DataType.Int64},{5456,DataType.Int64},{7556,DataType.Double},{14506,DataType.Int64},{14656,DataType.Variant},{14856,DataType.Int64},{18156,DataType.Double},{20806,DataType.Double},{20856,DataType.Double},{23556,DataType.Double},{23606,DataType.Double},
    {14456,DataType.Int64},{14806,DataType.Int64},{21106,DataType.Int64},
    {1309,DataType.Double},{1359,DataType.Double},{3509,DataType.Int64},{3559,DataType.Int64},{3659,DataType.Int64},{1059,DataType.Int64},{5409,DataType.Int64},{5459,DataType.Int64},{7559,DataType.Int64},{14509,DataType.DateTime},{14659,DataType.Int64},{14859,DataType.DateTime},{18159,DataType.Int64},{20809,DataType.Double},{20859,DataType.Double},{23559,DataType.Double},{23609,DataType.Double},
    {14459,DataType.DateTime},{14809,DataType.DateTime},{21109,DataType.DateTime},
    {1311,DataType.Int64},{1361,DataType.Double},{3511,DataType.Int64},{3561,DataType.Int64},{3661,DataType.Int64},{1061,DataType.Int64},{5411,DataType.Int64},{5461,DataType.Int64},{7561,DataType.Int64},{14511,DataType.Int64},{14661,DataType.Int64},{14861,DataType.Int64},{18161,DataType.Int64},{20811,DataType.Int64},{20861,DataType.Int64},{23561,DataType.Int64},{23611,DataType.Int64},
    {14461,DataType.Int64},{14811,DataType.Int64},{21111,DataType.Int64},
    {1308,DataType.Double},{1358,DataType.Double},{3508,DataType.Int64},{3558,DataType.Int64},{3658,DataType.Int64},{1058,DataType.Int64},{5408,DataType.Int64},{5458,DataType.Int64},{7558,DataType.Double},{14508,DataType.Double},{14658,DataType.Double},{14858,DataType.Double},{18158,DataType.Double},{20808,DataType.Double},{20858,DataType.Double},{23558,DataType.Double},{23608,DataType.Double},
    {14458,DataType.Double},{14808,DataType.Double},{21108,DataType.Double},
    {1319,DataType.Double},{1369,DataType.Double},{3519,DataType.Int64},{3569,DataType.Int64},{3669,DataType.Int64},{1069,DataType.Int64},{5419,DataType.Int64},{5469,DataType.Int64},{7569,DataType.Double},{14519,DataType.Int64},{14669,DataType.Variant},{14869,DataType.Int64},{18169,DataType.Double},{20819,DataType.Double},{20869,DataType.Double},{23569,DataType.Double},{23619,DataType.Double},
    {14469,DataType.Int64},{14819,DataType.Int64},{21119,DataType.Int64}
  };

  /// <summary>
  /// Looks up the result type for the function applied to an input of inputDataType, falling back
  /// to DataType.Unknown when the pair is not listed.
  /// </summary>
  public static DataType ReturnType(DaxFunction function, DataType inputDataType)
  {
    int key = GetKey(function, inputDataType);

    return AggregateFunctionDataTypeMap.TryGetValue(key, out var dataType) ? dataType : DataType.Unknown;
  }

  /// <summary>
  /// True only when the pair's key is in the warning set; the return type map is not consulted, so
  /// a pair can have a return type and no warning.
  /// </summary>
  public static bool DataTypeWarning(DaxFunction function, DataType inputDataType)
  {
    int key = GetKey(function, inputDataType);

    return AggregateFunctionDataTypeWarnings.Contains(key);
  }

  /// <summary>
  /// Packs both enum values into one int as the function value times 50 plus the data type value,
  /// so function value 3 with type value 4 gives 154. Distinct pairs get distinct keys only while
  /// every data type value stays below 50.
  /// </summary>
  private static int GetKey(DaxFunction function, DataType inputDataType)
    => (int)function * 50 + (int)inputDataType;
}
