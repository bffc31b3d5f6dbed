/*
 * Holds the options that steer a DAX visitor: error reporting, which language features are
 * allowed, the target Analysis Services version and how dependencies are resolved. ErrorSettings
 * is a record with init-only members, so a variant is made from Default with a with-expression
 * instead of by changing the shared instance.
 */
using Dax.Analyzer.Util;

namespace Dax.Analyzer.Ast.Visitor
{
    public record ErrorSettings
    {
        public static ErrorSettings Default { get; } = new ErrorSettings();

        public bool SuppressErrorDataSourceNotFound { get; init; }

        public bool ShowWarningUnusedVariable { get; init; } = true;
    }

    public class DaxVisitorSettings
    {
        /// <summary>
        /// Every settings object starts with the same Default instance, which can't be changed
        /// after creation.
        /// </summary>
        public ErrorSettings ErrorSettings { get; set; } = ErrorSettings.Default;

        public bool ExpandMeasures { get; set; } = false;

        public ISemanticErrorHandler ErrorHandler { get; set; }

        public ExpressionType ExpressionType { get; set; } = ExpressionType.Object;

        public bool PreventDdlOverwrite { get; set; }

        public bool AllowMultipleColumnPredicates { get; set; } = false;

        public bool AllowDirectionalCrossFilter { get; set; } = false;

        public bool AllowDateLiterals { get; set; } = false;

        public bool AllowCalendarRefs { get; set; } = false;

        public bool AllowUDFs { get; set; } = false;
        public bool AllowCalculateShortcutMeasuresAndAggFunctions { get; set; } = false;

        public bool MeasureSelectionObject { get; set; }

        /// <summary>
        /// Defaults to 9_999, which is greater than every year constant below, so the default
        /// compares as newer than all of them.
        /// </summary>
        public int AsVersion { get; set; } = AS_VERSION_LATEST;

        public bool AllowTableNamedVariables { get; set; } = false;

        public bool SkipCTCircularDependencyDetection { get; set; } = false;

        /// <summary>
        /// Defaults to the shared TomOnlyDependencyResolver instance unless another resolver is
        /// assigned.
        /// </summary>
        public IDependencyResolver DependencyResolver { get; set; } = TomOnlyDependencyResolver.Instance;

        public const int AS_VERSION_LATEST = 9_999;
        public const int AS_VERSION_SSAS2016 = 2016;
        public const int AS_VERSION_SSAS2017 = 2017;
        public const int AS_VERSION_SSAS2019 = 2019;
        public const int AS_VERSION_SSAS2022 = 2022;
    }
}
