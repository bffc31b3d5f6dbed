/*
 * Decides whether a calendar's time-unit column associations can serve a given DAX
 * time-intelligence function or interval keyword. The comparisons split TimeUnit into bands:
 * exactly Year, [Quarter, Month), [Month, Week), [Week, Date), and Date or above. The
 * calendar-level methods run a per-unit check over every TimeUnitColumnAssociation in
 * CalendarColumnGroups and succeed when any one association passes. The out overloads also report
 * the TimeUnit the function or keyword needs, which callers can use in messages.
 */
using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using Microsoft.AnalysisServices.Tabular;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Dax.Analyzer.Ast
{
    /// <summary>
    /// Contains helper methods for calendar functionalities.
    /// </summary>
    public static class CalendarHelper
    {
        /// <summary>
        /// True when at least one association falls in the week band, from Week up to but not
        /// including Date; a calendar with no associations gives false.
        /// </summary>
        public static bool HasWeek(Calendar calendar)
        {
            return calendar.CalendarColumnGroups.OfType<TimeUnitColumnAssociation>().Any(c =>
                c.TimeUnit is >= TimeUnit.Week and < TimeUnit.Date);
        }

        /// <summary>
        /// Lists the same eight week functions that IsTimeUnitFunctionCompatible places in its week
        /// band, so both must be changed together.
        /// </summary>
        public static bool IsWeekFunction(DaxFunction functionToken)
        {
            return functionToken switch
            {
                DaxFunction.CLOSINGBALANCEWEEK => true,
                DaxFunction.DATESWTD => true,
                DaxFunction.ENDOFWEEK => true,
                DaxFunction.NEXTWEEK => true,
                DaxFunction.OPENINGBALANCEWEEK => true,
                DaxFunction.PREVIOUSWEEK => true,
                DaxFunction.STARTOFWEEK => true,
                DaxFunction.TOTALWTD => true,
                _ => false
            };
        }

        /// <summary>
        /// On success requiredTimeUnit is the unit the function needs; a calendar without any
        /// TimeUnitColumnAssociation yields false, even for functions that otherwise accept every
        /// unit, such as DATEADD.
        /// </summary>
        public static bool IsCalendarFunctionCompatible(Calendar calendar, DaxFunction function, out TimeUnit requiredTimeUnit)
        {
            requiredTimeUnit = default;

            // NAMEOF and TABLEOF return before the scan, so they pass even for a calendar with no
            // associations, and requiredTimeUnit stays default.
            if (function is
                    DaxFunction.NAMEOF or DaxFunction.TABLEOF)
                return true;

            // A lambda cannot capture an out parameter, so the value is collected in a local and
            // copied out afterwards.
            var reqTimeUnit = default(TimeUnit);
            // Any stops at the first match; each call overwrites reqTimeUnit, but the value
            // depends only on the function, so the last write is correct whether the scan succeeds
            // or fails.
            var result = calendar.CalendarColumnGroups.OfType<TimeUnitColumnAssociation>().Any(c =>
                IsTimeUnitFunctionCompatible(c.TimeUnit, function, out reqTimeUnit));

            requiredTimeUnit = reqTimeUnit;
            return result;
        }

        /// <summary>
        /// Same check, discarding the required unit.
        /// </summary>
        public static bool IsCalendarFunctionCompatible(Calendar calendar, DaxFunction function)
        {
            return IsCalendarFunctionCompatible(calendar, function, out _);
        }

        /// <summary>
        /// Passes when any association of the calendar fits the interval keyword for the given
        /// function.
        /// </summary>
        public static bool IsCalendarIntervalCompatible(DaxFunction function, Calendar calendar, int intervalKeyword)
        {
            return calendar.CalendarColumnGroups.OfType<TimeUnitColumnAssociation>().Any(c =>
                IsTimeUnitIntervalCompatible(function, c.TimeUnit, intervalKeyword));
        }

        /// <summary>
        /// Only DAY uses the function: PARALLELPERIOD is rejected for DAY, and other functions need
        /// a unit of Date or finer. The other keywords test the same bands as the out overload, and
        /// an unknown keyword gives false.
        /// </summary>
        public static bool IsTimeUnitIntervalCompatible(DaxFunction function, TimeUnit timeUnit, int intervalKeyword)
        {
            return intervalKeyword switch
            {
                DaxLexer.DAY => !(function == DaxFunction.PARALLELPERIOD) && !(timeUnit is < TimeUnit.Date),
                DaxLexer.WEEK => timeUnit is >= TimeUnit.Week and < TimeUnit.Date,
                DaxLexer.MONTH => timeUnit is >= TimeUnit.Month and < TimeUnit.Week,
                DaxLexer.QUARTER => timeUnit is >= TimeUnit.Quarter and < TimeUnit.Month,
                DaxLexer.YEAR => timeUnit == TimeUnit.Year,
                _ => false
            };
        }

        public static bool IsCalendarIntervalCompatible(Calendar calendar, int intervalKeyword, out TimeUnit requiredTimeUnit)
        {
            // Collected in a local for the same lambda capture reason as in
            // IsCalendarFunctionCompatible.
            var reqTimeUnit = default(TimeUnit);
            var result = calendar.CalendarColumnGroups.OfType<TimeUnitColumnAssociation>().Any(c =>
                IsTimeUnitIntervalCompatible(c.TimeUnit, intervalKeyword, out reqTimeUnit));
            requiredTimeUnit = reqTimeUnit;
            return result;
        }

        /// <summary>
        /// Unlike the overload that takes a function, DAY is not refused for PARALLELPERIOD here.
        /// An unknown keyword returns false and leaves requiredTimeUnit at default.
        /// </summary>
        public static bool IsTimeUnitIntervalCompatible(TimeUnit timeUnit, int intervalKeyword, out TimeUnit requiredTimeUnit)
        {
            requiredTimeUnit = default;
            switch (intervalKeyword)
            {
                case DaxLexer.DAY:
                    requiredTimeUnit = TimeUnit.Date;
                    return timeUnit >= TimeUnit.Date;
                // Example: a unit of Week passes WEEK, but a unit of Date fails it, because Date
                // is outside [Week, Date).
                case DaxLexer.WEEK:
                    requiredTimeUnit = TimeUnit.Week;
                    return timeUnit is >= TimeUnit.Week and < TimeUnit.Date;
                case DaxLexer.MONTH:
                    requiredTimeUnit = TimeUnit.Month;
                    return timeUnit is >= TimeUnit.Month and < TimeUnit.Week;
                case DaxLexer.QUARTER:
                    requiredTimeUnit = TimeUnit.Quarter;
                    return timeUnit is >= TimeUnit.Quarter and < TimeUnit.Month;
                case DaxLexer.YEAR:
                    requiredTimeUnit = TimeUnit.Year;
                    return timeUnit == TimeUnit.Year;
                default:
                    return false;
            }
        }

        /// <summary>
        /// requiredTimeUnit is the lowest unit of the band the function needs; it stays default for
        /// functions with no restriction and for unknown functions.
        /// </summary>
        public static bool IsTimeUnitFunctionCompatible(TimeUnit timeUnit, DaxFunction function, out TimeUnit requiredTimeUnit)
        {
            requiredTimeUnit = default;
            switch (function)
            {
                case
                    // no restriction
                    DaxFunction.NAMEOF or DaxFunction.TABLEOF:
                    return true;
                // These shift functions accept any unit, and requiredTimeUnit stays default.
                case DaxFunction.DATEADD:
                case DaxFunction.DATESINPERIOD:
                case DaxFunction.PARALLELPERIOD:
                    return true;
                // DATESBETWEEN needs exactly Date, whereas the day functions below accept Date or
                // anything after it.
                case DaxFunction.DATESBETWEEN:
                    requiredTimeUnit = TimeUnit.Date;
                    return timeUnit is TimeUnit.Date;
                case DaxFunction.FIRSTDATE:
                case DaxFunction.LASTDATE:
                case DaxFunction.NEXTDAY:
                case DaxFunction.PREVIOUSDAY:
                    requiredTimeUnit = TimeUnit.Date;
                    return timeUnit >= TimeUnit.Date;
                // Example: a week-band unit passes for DATESWTD, while a Date unit fails and
                // reports Week as required.
                case DaxFunction.CLOSINGBALANCEWEEK:
                case DaxFunction.DATESWTD:
                case DaxFunction.ENDOFWEEK:
                case DaxFunction.NEXTWEEK:
                case DaxFunction.OPENINGBALANCEWEEK:
                case DaxFunction.PREVIOUSWEEK:
                case DaxFunction.STARTOFWEEK:
                case DaxFunction.TOTALWTD:
                    requiredTimeUnit = TimeUnit.Week;
                    return timeUnit is >= TimeUnit.Week and < TimeUnit.Date;
                // Example: a Week unit fails DATESMTD, since Week is outside [Month, Week), and
                // Month is reported as required.
                case DaxFunction.CLOSINGBALANCEMONTH:
                case DaxFunction.DATESMTD:
                case DaxFunction.ENDOFMONTH:
                case DaxFunction.NEXTMONTH:
                case DaxFunction.OPENINGBALANCEMONTH:
                case DaxFunction.PREVIOUSMONTH:
                case DaxFunction.STARTOFMONTH:
                case DaxFunction.TOTALMTD:
                    requiredTimeUnit = TimeUnit.Month;
                    return timeUnit is >= TimeUnit.Month and < TimeUnit.Week;
                case DaxFunction.CLOSINGBALANCEQUARTER:
                case DaxFunction.DATESQTD:
                case DaxFunction.ENDOFQUARTER:
                case DaxFunction.NEXTQUARTER:
                case DaxFunction.OPENINGBALANCEQUARTER:
                case DaxFunction.PREVIOUSQUARTER:
                case DaxFunction.STARTOFQUARTER:
                case DaxFunction.TOTALQTD:
                    requiredTimeUnit = TimeUnit.Quarter;
                    return timeUnit is >= TimeUnit.Quarter and < TimeUnit.Month;
                // Year functions, including SAMEPERIODLASTYEAR, need a unit equal to Year; values
                // inside the quarter band do not qualify.
                case DaxFunction.CLOSINGBALANCEYEAR:
                case DaxFunction.DATESYTD:
                case DaxFunction.ENDOFYEAR:
                case DaxFunction.NEXTYEAR:
                case DaxFunction.OPENINGBALANCEYEAR:
                case DaxFunction.PREVIOUSYEAR:
                case DaxFunction.SAMEPERIODLASTYEAR:
                case DaxFunction.STARTOFYEAR:
                case DaxFunction.TOTALYTD:
                    requiredTimeUnit = TimeUnit.Year;
                    return timeUnit == TimeUnit.Year;
                // Unknown functions are incompatible with every unit.
                default:
                    return false;
            }
        }
    }
}
