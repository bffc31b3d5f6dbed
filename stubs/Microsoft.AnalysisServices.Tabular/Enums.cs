// Stands in for the Tabular Object Model (TOM): its enums, with TOM's numbers where the code relies on them.
namespace Microsoft.AnalysisServices.Tabular;

public enum DataType { Automatic = 1, String = 2, Int64 = 6, Double = 8, DateTime = 9, Decimal = 10, Boolean = 11, Binary = 17, Unknown = 19, Variant = 20 }

public enum ColumnType { Data = 1, Calculated = 2, RowNumber = 3, CalculatedTableColumn = 4 }

public enum RelationshipEndCardinality { None = 0, One = 1, Many = 2 }

public enum CrossFilteringBehavior { OneDirection = 1, BothDirections = 2 }

public enum ObjectType
{
    Model, Table, Column, Partition, Relationship, Measure, Annotation, KPI, Role, TablePermission, Variation,
    Expression, CalculationGroup, CalculationItem, DetailRowsDefinition, FormatStringDefinition,
    CalculationExpression, DataCoverageDefinition, Function, Calendar, CalendarColumnGroup
}

public enum PartitionSourceType { None, Calculated }

public enum ModeType { Import, Default, DirectLake }

public enum ExpressionKind { M }

public enum ExpressionContext { Default, UserContext }

// Finer units (QuarterOfYear, MonthOf..., WeekOf..., DayOf...) would sit between these anchors.
public enum TimeUnit { Unknown = 0, Year = 1, Quarter = 10, Month = 20, Week = 30, Date = 40 }
