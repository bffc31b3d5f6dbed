using Dax.Analyzer.Parser;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer;

/// <summary>
/// Translated objects cache
/// </summary>
public class TomObjectCache : IObjectCache {
    /// <summary>
    /// Supplies the data type of each measure; it is called again on every Get.
    /// </summary>
    private readonly Func<Measure, DataType> measureDeterminer;

    public TomObjectCache(Func<Measure, DataType> measureDeterminer) {
        this.measureDeterminer = measureDeterminer;
    }

    #region Updating cache

    /// <summary>
    /// The Cache and Clear methods do nothing, since every Get builds its result fresh.
    /// </summary>
    public void Cache(Column column, DaxColumn result) {
        // no need to cache a trivial wrapping
    }

    public void Cache(Measure measure, DaxResult result) {
        // no need to cache a trivial return type
    }

    public void Cache(ReferencableObject kpi, DaxResult result) {
        // no caching needed
    }

    public void Cache(Table table, DaxResult result) {
        // no need to cache trivial type
    }

    public void Clear() {
        // no cache
    }

    #endregion

    #region Accessing cache

    /// <inheritdoc />
    public DaxColumn Get(Column column) {
        return new(column);
    }

    /// <inheritdoc />
    public DaxResult Get(Measure measure) {
        return DaxResult.ScalarFactory.FromType(measureDeterminer(measure));
    }

    /// <inheritdoc />
    public DaxResult Get(ReferencableObject kpi) {
        // KPIs always resolve to a Double scalar, whatever the object is.
        return DaxResult.ScalarFactory.FromType(DataType.Double);
    }

    /// <inheritdoc />
    public DaxResult Get(Microsoft.AnalysisServices.Tabular.Table table) {
        // Tables are wrapped directly as table results, with nothing stored.
        return DaxResult.TableFactory.Table(table);
    }

    #endregion
}
