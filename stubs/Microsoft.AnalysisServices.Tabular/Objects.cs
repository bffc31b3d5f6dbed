// Stands in for the Tabular Object Model (TOM): the metadata objects of a tabular model.
using Tabular = Microsoft.AnalysisServices.Tabular;

namespace Microsoft.AnalysisServices.Tabular;

public abstract class MetadataObject
{
    bool removed;

    public MetadataObject Parent { get; private set; }
    public bool IsRemoved => removed || (Parent?.IsRemoved ?? false);
    public Model Model => this as Model ?? Parent?.Model;

    public ObjectType ObjectType => this switch
    {
        Tabular.Model => ObjectType.Model, Table => ObjectType.Table, Column => ObjectType.Column, Partition => ObjectType.Partition,
        Relationship => ObjectType.Relationship, Measure => ObjectType.Measure, Annotation => ObjectType.Annotation,
        KPI => ObjectType.KPI, ModelRole => ObjectType.Role, TablePermission => ObjectType.TablePermission,
        Variation => ObjectType.Variation, NamedExpression => ObjectType.Expression,
        CalculationGroup => ObjectType.CalculationGroup, CalculationItem => ObjectType.CalculationItem,
        DetailRowsDefinition => ObjectType.DetailRowsDefinition, FormatStringDefinition => ObjectType.FormatStringDefinition,
        CalculationGroupExpression => ObjectType.CalculationExpression, DataCoverageDefinition => ObjectType.DataCoverageDefinition,
        Function => ObjectType.Function, Calendar => ObjectType.Calendar, _ => ObjectType.CalendarColumnGroup
    };

    internal void Attach(MetadataObject parent)
    {
        Parent = parent;
        removed = false;
    }

    internal void Detach()
    {
        Parent = null;
        removed = true;
    }

    // Sets a single-child property: the old child is detached, the new one gets this object as parent.
    protected void SetChild<T>(ref T field, T value) where T : MetadataObject
    {
        if (ReferenceEquals(field, value)) return;
        field?.Detach();
        value?.Attach(this);
        field = value;
    }
}

public abstract class NamedMetadataObject : MetadataObject
{
    public string Name { get; set; }
}

public class Database
{
    public int CompatibilityLevel { get; set; }
}

public class Model : NamedMetadataObject
{
    public Model()
    {
        Tables = new(this); Relationships = new(this); Functions = new(this); Roles = new(this); Annotations = new(this);
    }

    /// <summary>
    /// A plain settable property in this stub, not tied to any parent; in TOM it is read-only and
    /// gives the database that holds the model.
    /// </summary>
    public Database Database { get; set; }
    public ModeType DefaultMode { get; set; }
    public MetadataObjectCollection<Table> Tables { get; }
    public MetadataObjectCollection<Relationship> Relationships { get; }
    public MetadataObjectCollection<Function> Functions { get; }
    public MetadataObjectCollection<ModelRole> Roles { get; }
    public MetadataObjectCollection<Annotation> Annotations { get; }
}

public class Annotation : NamedMetadataObject
{
    public string Value { get; set; }
}

public class Table : NamedMetadataObject
{
    DetailRowsDefinition defaultDetailRows;
    CalculationGroup calculationGroup;

    public Table()
    {
        Columns = new(this); Measures = new(this); Partitions = new(this); Calendars = new(this);
    }

    public MetadataObjectCollection<Column> Columns { get; }
    public MetadataObjectCollection<Measure> Measures { get; }
    public MetadataObjectCollection<Partition> Partitions { get; }
    public MetadataObjectCollection<Calendar> Calendars { get; }
    public DetailRowsDefinition DefaultDetailRowsDefinition { get => defaultDetailRows; set => SetChild(ref defaultDetailRows, value); }
    public CalculationGroup CalculationGroup { get => calculationGroup; set => SetChild(ref calculationGroup, value); }
}

public abstract class Column : NamedMetadataObject
{
    protected Column() => Variations = new(this);

    public Table Table => Parent as Table;
    public DataType DataType { get; set; } = DataType.Unknown;
    public bool IsKey { get; set; }
    public bool IsDataTypeInferred { get; set; }
    public MetadataObjectCollection<Variation> Variations { get; }
    public ColumnType Type => this switch
    {
        CalculatedColumn => ColumnType.Calculated,
        RowNumberColumn => ColumnType.RowNumber,
        CalculatedTableColumn => ColumnType.CalculatedTableColumn,
        _ => ColumnType.Data
    };
}

public class DataColumn : Column
{
    public string SourceColumn { get; set; }
}

public class CalculatedColumn : Column
{
    public string Expression { get; set; }
    public ExpressionContext ExpressionContext { get; set; }
}

public class RowNumberColumn : Column { }

public class CalculatedTableColumn : Column
{
    public string SourceColumn { get; set; }
    public bool IsNameInferred { get; set; }
    public Column ColumnOrigin { get; set; }
}

public class Variation : NamedMetadataObject
{
    public Relationship Relationship { get; set; }
}

public class Measure : NamedMetadataObject
{
    KPI kpi;
    DetailRowsDefinition detailRows;
    FormatStringDefinition formatString;

    public Table Table => Parent as Table;
    public string Expression { get; set; }
    public DataType DataType { get; set; } = DataType.Unknown;
    public KPI KPI { get => kpi; set => SetChild(ref kpi, value); }
    public DetailRowsDefinition DetailRowsDefinition { get => detailRows; set => SetChild(ref detailRows, value); }
    public FormatStringDefinition FormatStringDefinition { get => formatString; set => SetChild(ref formatString, value); }
}

public class KPI : MetadataObject
{
    public Measure Measure => Parent as Measure;
    public string StatusExpression { get; set; }
    public string TargetExpression { get; set; }
    public string TrendExpression { get; set; }
}

public class FormatStringDefinition : MetadataObject
{
    public MetadataObject Object => Parent;
    public string Expression { get; set; }
}

public class DetailRowsDefinition : MetadataObject
{
    public string Expression { get; set; }
}

public class Partition : NamedMetadataObject
{
    PartitionSource source;
    DataCoverageDefinition dataCoverage;

    public Table Table => Parent as Table;
    public ModeType Mode { get; set; } = ModeType.Default;
    public PartitionSource Source
    {
        get => source;
        set
        {
            if (source != null) source.Partition = null;
            if (value != null) value.Partition = this;
            source = value;
        }
    }
    public PartitionSourceType SourceType => source is CalculatedPartitionSource ? PartitionSourceType.Calculated : PartitionSourceType.None;
    public DataCoverageDefinition DataCoverageDefinition { get => dataCoverage; set => SetChild(ref dataCoverage, value); }
}

public abstract class PartitionSource
{
    public Partition Partition { get; internal set; }
}

public class CalculatedPartitionSource : PartitionSource
{
    public string Expression { get; set; }
}

public class EntityPartitionSource : PartitionSource
{
    public NamedExpression ExpressionSource { get; set; }
}

public class NamedExpression : NamedMetadataObject
{
    public ExpressionKind Kind { get; set; }
    public string Expression { get; set; }
}

public class DataCoverageDefinition : MetadataObject
{
    public Partition Partition => Parent as Partition;
    public string Expression { get; set; }
}

public class CalculationGroup : MetadataObject
{
    CalculationGroupExpression noSelection, multipleOrEmpty;

    public CalculationGroup() => CalculationItems = new(this);

    public Table Table => Parent as Table;
    public MetadataObjectCollection<CalculationItem> CalculationItems { get; }
    public CalculationGroupExpression NoSelectionExpression { get => noSelection; set => SetChild(ref noSelection, value); }
    public CalculationGroupExpression MultipleOrEmptySelectionExpression { get => multipleOrEmpty; set => SetChild(ref multipleOrEmpty, value); }
}

public class CalculationGroupExpression : MetadataObject
{
    FormatStringDefinition formatString;

    public string Expression { get; set; }
    public FormatStringDefinition FormatStringDefinition { get => formatString; set => SetChild(ref formatString, value); }
}

public class CalculationItem : NamedMetadataObject
{
    FormatStringDefinition formatString;

    public CalculationGroup CalculationGroup => Parent as CalculationGroup;
    public string Expression { get; set; }
    public FormatStringDefinition FormatStringDefinition { get => formatString; set => SetChild(ref formatString, value); }
}

public abstract class Relationship : NamedMetadataObject
{
    public abstract Table FromTable { get; }
    public abstract Table ToTable { get; }
    public bool IsActive { get; set; } = true;
    public CrossFilteringBehavior CrossFilteringBehavior { get; set; } = CrossFilteringBehavior.OneDirection;
}

public class SingleColumnRelationship : Relationship
{
    public Column FromColumn { get; set; }
    public Column ToColumn { get; set; }
    public RelationshipEndCardinality FromCardinality { get; set; } = RelationshipEndCardinality.Many;
    public RelationshipEndCardinality ToCardinality { get; set; } = RelationshipEndCardinality.One;
    public override Table FromTable => FromColumn?.Table;
    public override Table ToTable => ToColumn?.Table;
}

public class ModelRole : NamedMetadataObject
{
    public ModelRole() => TablePermissions = new(this);

    public MetadataObjectCollection<TablePermission> TablePermissions { get; }
}

public class TablePermission : NamedMetadataObject
{
    public ModelRole Role => Parent as ModelRole;
    public Table Table { get; set; }
    public string FilterExpression { get; set; }
}

public class Function : NamedMetadataObject
{
    public string Expression { get; set; }
    public string Description { get; set; }
}

public class Calendar : NamedMetadataObject
{
    public Calendar() => CalendarColumnGroups = new(this);

    public Table Table => Parent as Table;
    public MetadataObjectCollection<CalendarColumnGroup> CalendarColumnGroups { get; }
}

public abstract class CalendarColumnGroup : MetadataObject { }

public class TimeUnitColumnAssociation : CalendarColumnGroup
{
    public TimeUnit TimeUnit { get; set; }
    public Column PrimaryColumn { get; set; }
}

public class TimeRelatedColumnGroup : CalendarColumnGroup
{
    public IList<Column> Columns { get; } = new List<Column>();
}
