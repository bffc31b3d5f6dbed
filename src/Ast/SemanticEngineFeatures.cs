/*
 * Holds the switches for optional DAX language features, plus the target version and error
 * settings, and copies them onto DaxVisitorSettings. Latest turns on every Allow flag. Passing
 * null to ApplyEngineFeatures turns every flag off and uses the default error settings instead. A
 * new feature flag has to be added to the class, to Latest and to both branches of
 * ApplyEngineFeatures.
 */
using Dax.Analyzer.Ast.Visitor;
using Newtonsoft.Json;

namespace Dax.Analyzer.Ast;

public class SemanticEngineFeatures
{
    public bool AllowMultipleColumnPredicates { get; set; }

    public bool AllowDirectionalCrossFilter { get; set; }

    public bool AllowDateLiterals { get; set; }

    public bool AllowCalendarRefs { get; set; }

    public bool AllowUDFs { get; set; }

    public bool AllowCalculateShortcutMeasuresAndAggFunctions { get; set; }

    public bool AllowTableNamedVariables { get; set; }

    /// <summary>
    /// Latest keeps this default, and the null branch of ApplyEngineFeatures sets the same value.
    /// </summary>
    public int AsVersion { get; set; } = 9999;

    public ErrorSettings ErrorSettings { get; set; } = new();

    public static SemanticEngineFeatures Latest
    {
        get
        {
            return new()
            {
                AllowCalculateShortcutMeasuresAndAggFunctions = true,
                AllowDateLiterals = true,
                AllowCalendarRefs = true,
                AllowUDFs = true,
                AllowDirectionalCrossFilter = true,
                AllowMultipleColumnPredicates = true,
                AllowTableNamedVariables = true,
            };
        }
    }
}

public static class DaxVisitorSettingsExtension
{
    /// <summary>
    /// Each Allow flag on the settings is overwritten in both branches, so no value from the
    /// previous settings survives.
    /// </summary>
    public static void ApplyEngineFeatures(this DaxVisitorSettings settings, SemanticEngineFeatures? features)
    {
        if (features == null)
        {
            settings.AsVersion = 9999;
            settings.AllowMultipleColumnPredicates = false;
            settings.AllowDirectionalCrossFilter = false;
            settings.AllowDateLiterals = false;
            settings.AllowCalendarRefs = false;
            settings.AllowUDFs = false;
            settings.AllowCalculateShortcutMeasuresAndAggFunctions = false;
            settings.AllowTableNamedVariables = false;

            // The null case uses ErrorSettings.Default, whereas a features object with untouched
            // error settings supplies its own instance created with new().
            settings.ErrorSettings = ErrorSettings.Default;
        }
        else
        {
            settings.AsVersion = features.AsVersion;
            settings.AllowMultipleColumnPredicates = features.AllowMultipleColumnPredicates;
            settings.AllowDirectionalCrossFilter = features.AllowDirectionalCrossFilter;
            settings.AllowDateLiterals = features.AllowDateLiterals;
            settings.AllowCalendarRefs = features.AllowCalendarRefs;
            settings.AllowUDFs = features.AllowUDFs;
            settings.AllowCalculateShortcutMeasuresAndAggFunctions = features.AllowCalculateShortcutMeasuresAndAggFunctions;
            settings.AllowTableNamedVariables = features.AllowTableNamedVariables;

            // The settings receive the features object's ErrorSettings value as it is.
            settings.ErrorSettings = features.ErrorSettings;
        }
    }
}
