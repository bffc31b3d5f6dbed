/*
 * Holds the option flags, a version number and error settings for an analyzer run; a new instance
 * starts with every flag false, AsVersion 9999 and ErrorSettings.Default, or copies another
 * instance.
 */
using Dax.Analyzer.Ast.Visitor;

namespace Dax.Analyzer;

public class AnalyzerSettings
{
   public bool KeepMessages { get; set; }

   public bool KeepSemanticTree { get; set; }

   public bool KeepReferences { get; set; }

   public bool ExpandMeasures { get; set; }

   public bool AllowMultipleColumnPredicates { get; set; }

   public bool AllowDirectionalCrossFilter { get; set; }

   /// <summary>
   /// Stays 9999 unless a caller sets it.
   /// </summary>
   public int AsVersion { get; set; } = 9999;

   public bool AllowDateLiterals { get; set; }

   public bool AllowCalendarRefs { get; set; }

   public bool AllowUDFs { get; set; }

   public bool AllowCalculateShortcutMeasuresAndAggFunctions { get; set; }

   public bool AllowTableNamedVariables { get; set; }

   public bool SkipCTCircularDependencyDetection { get; set; }

   /// <summary>
   /// Starts as ErrorSettings.Default; the copy constructor assigns the source's value instead of
   /// building a new one.
   /// </summary>
   public ErrorSettings ErrorSettings { get; set; } = ErrorSettings.Default;

   public AnalyzerSettings()
   {
   }

   /// <summary>
   /// Copies every property from source, so a property added later must also be copied here or
   /// copies quietly keep its default; a null source throws NullReferenceException on the first
   /// read.
   /// </summary>
   public AnalyzerSettings(AnalyzerSettings source)
   {
      this.KeepMessages = source.KeepMessages;
      this.KeepSemanticTree = source.KeepSemanticTree;
      this.KeepReferences = source.KeepReferences;
      this.ExpandMeasures = source.ExpandMeasures;
      this.AsVersion = source.AsVersion;
      this.AllowMultipleColumnPredicates = source.AllowMultipleColumnPredicates;
      this.AllowDirectionalCrossFilter = source.AllowDirectionalCrossFilter;
      this.AllowDateLiterals = source.AllowDateLiterals;
      this.AllowCalendarRefs = source.AllowCalendarRefs;
      this.AllowUDFs = source.AllowUDFs;
      this.AllowCalculateShortcutMeasuresAndAggFunctions = source.AllowCalculateShortcutMeasuresAndAggFunctions;
      this.AllowTableNamedVariables = source.AllowTableNamedVariables;
      this.SkipCTCircularDependencyDetection = source.SkipCTCircularDependencyDetection;
      this.ErrorSettings = source.ErrorSettings;
   }
}
