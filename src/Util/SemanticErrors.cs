/*
 * Collects message texts for semantic checks as compile-time string constants, grouped by topic:
 * calculate arguments, UDFs, calendars, visual shapes, name clashes, circular dependencies,
 * relationships, argument checks and type comparisons. Many entries are composite format strings
 * whose numbered slots are filled in the order given by their trailing comment, while entries
 * without slots read exactly as written. Because the class is internal and the members are const,
 * each text is copied into the code that uses it inside this assembly at compile time. The slot
 * numbering does not always follow the order of the sentence, so arguments must be passed by slot
 * number rather than by where the value appears in the text.
 */
namespace Dax.Analyzer.Util
{
    // "Errors" is actually not accurate for some of these things, since several of them
    // are checked at query tme on the SSAS side (but not in the parser).
    internal static class SemanticErrors
    {
        /// <summary>
        /// Fixed text with no slots, so it is shown exactly as written; any format arguments passed
        /// with it would not appear in the output.
        /// </summary>
        public const string CalcShortcutError = "The calculate shortcut syntax can only be used with a measure reference.";
        /// <summary>
        /// The single slot takes the variable's name, shown inside single quotes: formatting with x
        /// gives Variable 'x' is declared but never used.
        /// </summary>
        public const string UnusedVariable = "Variable '{0}' is declared but never used.";
        /// <summary>
        /// This text and the three after it share one sentence and differ only in the kind of
        /// argument they name; none has slots, and only the variable and by-value parameter forms
        /// add a suggestion.
        /// </summary>
        public const string ConstantValueUsedAsCalculateArg = "Constant values are not impacted by context transition or filter context modifications.";
        public const string ConstantExpressionUsedAsCalculateArg = "Constant expressions are not impacted by context transition or filter context modifications.";
        public const string VariableUsedAsCalculateArg = "Variables are not impacted by context transition or filter context modifications. Did you mean to use a measure reference?";
        public const string ValueParamUsedAsCalculateArg = "UDF pass-by-value parameters are not impacted by context transition or filter context modifications. Did you mean to use an ANYREF or EXPR parameter?";
        /// <summary>
        /// {0} is the token named first in the sentence and {1} the token it cannot be combined
        /// with; for tokens A and B the text reads A cannot be used with B.
        /// </summary>
        public const string InvalidParamSpec = "Invalid parameter specification: {0} cannot be used with {1}"; // token1, token2
        /// <summary>
        /// The function name fills the single slot inside quotes; the text warns about performance
        /// rather than reporting a failure.
        /// </summary>
        public const string DoNotUseInProductionWarning = "The function '{0}' may negatively impact performance and should not be used in production."; // function name
        /// <summary>
        /// Takes two names in sentence order, the parameter first and then the function; no version
        /// value is inserted, unlike FunctionNotAvailable, which takes one as its second value.
        /// </summary>
        public const string ParameterNotAvailable = "The '{0}' parameter of the '{1}' function is not supported on this version of Analysis Services.";
        /// <summary>
        /// Paired with the next text: this form names only the function, while the next also
        /// appends detail text in {1} after a colon, shown as passed.
        /// </summary>
        public const string UdfHasError = "The User-Defined Function '{0}' has an error and cannot be used."; // name
        public const string UdfHasSpecificError = "The User-Defined Function '{0}' has error: {1}"; // name, details
        /// <summary>
        /// The slot takes a parameter number written bare, without quotes or brackets; with 2 the
        /// sentence reads parameter 2 of the User-Defined Function.
        /// </summary>
        public const string UdfParamMultipleColumns = "An expression with multiple columns was passed to parameter {0} of the User-Defined Function. The function expects a scalar value for this parameter."; // num
        /// <summary>
        /// This text and the next both take a shared expression name in {0} and end by saying the
        /// value is ignored; they differ only in the condition they report.
        /// </summary>
        public const string SharedExpressionNotFoundWarning = "The MPARAMETER references a shared expression with the name '{0}' but this doesn't exist. The parameter value will be ignored.";
        public const string SharedExpressionParamValuesColumnNotSpecifiedWarning = "The MPARAMETER references a shared expression '{0}', which does not have its Parameter Values Column property assigned. The parameter value will be ignored.";
        /// <summary>
        /// The table name goes in {0} inside single quotes and the column in {1} inside brackets,
        /// so table Sales and column Amount end the sentence with 'Sales'[Amount].
        /// </summary>
        public const string UseQuotes = "When referencing a column on this table, you must use quotes around the table name: '{0}'[{1}]"; // table, column
        /// <summary>
        /// {0} is the variation and {1} the column; the text supplies the brackets around both, so
        /// callers pass bare names.
        /// </summary>
        public const string VariationNotFound = "Variation [{0}] for column [{1}] cannot be found or may not be used in this expression."; // variation, column
        /// <summary>
        /// Three slots in the order of the trailing comment, variation, measure and table; the
        /// table is the one value wrapped in single quotes rather than brackets.
        /// </summary>
        public const string CantUseVariationForMeasure = "Variation [{0}] cannot be used for measure [{1}] in table '{2}'."; // variation, measure, table
        /// <summary>
        /// {1} is printed straight after the word SSAS with one space between, so whatever is
        /// passed second appears there unchanged.
        /// </summary>
        public const string FunctionNotAvailable = "The {0} function is not available on SSAS {1}."; // function, version
        /// <summary>
        /// Unlike the previous text, no version value is inserted; {0} takes a description of the
        /// syntax and the sentence refers only to this version.
        /// </summary>
        public const string SyntaxNotAvailable = "The {0} syntax is not available on this version of Analysis Services."; // msg
        public const string InvalidRollup = "ROLLUP function can only be used on groupBy_ColumnName parameters of the SUMMARIZE function.";
        public const string InvalidGenerateSeriesType = "The arguments of the GENERATESERIES function must be numeric or of type DateTime.";
        public const string CalendarRefOutsideTimeIntelFunc = "Calendar references can only be used in time intelligence functions.";
        /// <summary>
        /// Three slots: calendar name, function name and the minimal time unit; the calendar and
        /// time unit are wrapped in single quotes while the function name is inserted bare.
        /// </summary>
        public const string CalendarRefIncompatibleWithFunc = "The calendar reference '{0}' is not compatible with the function {1}. At minimum, ensure the calendar defines the '{2}' time unit.";
        /// <summary>
        /// Four slots filled in the order of the trailing comment; {0} is the interval keyword at
        /// the start of the sentence, and the calendar name in {1} and the time unit in {3} are the
        /// values wrapped in quotes.
        /// </summary>
        public const string CalendarRefIncompatibleWithInterval = "The {0} keyword is not compatible with the '{1}' calendar used in function {2}. Change the interval or use a calendar that defines the '{3}' time unit at minimum."; // YEAR/QUARTER/MONTH, calendarName, function, minGranularity
        /// <summary>
        /// {0} is the function and {1} the parameter position, printed exactly as passed, so the
        /// caller's numbering is what the user reads.
        /// </summary>
        public const string MissingCalendarRefArg = "The {0} function expects a Calendar reference as parameter {1}.";
        /// <summary>
        /// Takes the function and the argument number; the text names the table constructor syntax
        /// as the remedy and takes no value for it.
        /// </summary>
        public const string NotStaticTableArg = "The {0} function only accepts a static table value (use the DAX table constructor syntax) as argument number {1}.";
        /// <summary>
        /// The sentence names the parameter before the function, yet the function fills {0} and the
        /// parameter {1}, so arguments go in function-then-parameter order even though they read
        /// the other way.
        /// </summary>
        public const string InvalidStaticTableArg = "The static table used as the {1} param for function {0} did not have the expected content.";
        public const string CalcGroupUnavailable = "Calculation Groups are not supported on this version of Analysis Services.";
        public const string BlankCalcItemName = "A Calculation Item cannot have a blank name.";
        public const string CalcItemMissingExpression = "Missing expression for Calculation Item.";
        /// <summary>
        /// The item name in {0} appears between double quotes that are part of the text, so callers
        /// pass the bare name.
        /// </summary>
        public const string DuplicateCalcItem = "This Calculation Group already contains a definition of item \"{0}\".";
        /// <summary>
        /// {0} takes a table name inserted without quotes, unlike texts such as CannotFindTable,
        /// which quote the name themselves.
        /// </summary>
        public const string ExistingTableCannotConvert = "Cannot convert table {0} to a Calculation Group. Either rename the Calculation Group in the script or rename the existing table in the model."; // table
        public const string DateLiteralNotSupported = "The date literal syntax is not supported on this version of Analysis Services.";
        /// <summary>
        /// Has no slot; the escaped quotes render as dt followed by two double quotes, showing the
        /// literal form that was left empty.
        /// </summary>
        public const string DateLiteralEmpty = "The DateTime literal 'dt\"\"' cannot be empty.";
        /// <summary>
        /// The string that failed conversion fills {0} and is shown inside double quotes that
        /// belong to the message.
        /// </summary>
        public const string DateLiteralInvalid = "The string \"{0}\" cannot be converted to a DateTime value.";
        /// <summary>
        /// {0} is the axis hint and {1} the table; the next text swaps the roles, taking the column
        /// first and the hint second.
        /// </summary>
        public const string DuplicateAxis = "The {0} axis was specified more than once in the visual shape definition of table '{1}'."; // hint, table
        public const string DuplicateAxisColumn = "The [{0}] column was specified more than once in the {1} axis of the visual shape."; // column, hint
        /// <summary>
        /// Fixed text; the quoted axis keywords inside it are plain text, not slots.
        /// </summary>
        public const string MissingAxis = "Visual shape definition must include 'AXIS ROWS', 'AXIS COLUMNS', or both.";
        public const string MissingDensify = "The DENSIFY clause is missing in the visual shape definition of table '{0}'."; // table
        /// <summary>
        /// {0} takes the same kind of axis hint that fills {0} of DuplicateAxis and {1} of
        /// DuplicateAxisColumn.
        /// </summary>
        public const string AxisMissingOrderBy = "The {0} axis must include an ORDER BY clause."; // axis hint
        public const string AxisExpectsSimpleColumnRef = "Column references in the visual shape definition must not be fully qualified.";
        /// <summary>
        /// This text and the five after it cover what visual calculations may reference; only the
        /// function-name form and the function-and-column form take values.
        /// </summary>
        public const string VisualCalculationCannotUseFullyQualified = "Visual calculation expressions can only use simple column references to columns that exist in the visual shape table.";
        public const string VisualCalculationCannotUseTables = "Visual calculation expressions cannot reference tables in the model.";
        public const string VisualCalculationOnly = "Function {0} may only be used inside visual calculations."; // functionName
        public const string VisualCalculationCannotUseMeasures = "Visual calculation expressions cannot reference measures in the model.";
        /// <summary>
        /// {0} is the function name and {1} the column, placed in brackets; for F and Amount it
        /// reads Function F directly references column [Amount].
        /// </summary>
        public const string VisualCalculationOnlyWithColumn = "Function {0} directly references column [{1}], which is only valid inside a visual calculation."; // functionName, column
        public const string VisualCalculationOnlyAxis = "Referencing an axis (ROWS, COLUMNS, etc.) is invalid outside of visual calculations.";
        public const string EmptyParenthesis = "Operator or expression '( )' is not supported in this context.";
        /// <summary>
        /// {0} takes the operator symbol, shown inside single quotes: + gives An expression was
        /// expected to the right of the '+' operator.
        /// </summary>
        public const string MissingRightOperand = "An expression was expected to the right of the '{0}' operator."; // operator
        public const string BlankTableConstructorArg = "Table constructor cannot have optional argument.";
        /// <summary>
        /// The sentence reads the argument before the function, but {0} is the function and {1} the
        /// argument: formatting with F and 2 gives Argument 2 of the F function can not be blank.
        /// </summary>
        public const string BlankArgument = "Argument {1} of the {0} function can not be blank."; // function, argument
        /// <summary>
        /// {0} names the place where the sort order was given; the text names ORDERBY as the one
        /// function where it is allowed.
        /// </summary>
        public const string InvalidSortOrderWithBlanks = "Sort order with blanks cannot be specified in {0}. It can only be specified in ORDERBY function.";
        public const string TableAlreadyDefined = "The calculated table '{0}' cannot be created since a table with the same name already exists.";
        public const string ArgumentTableExpected = "A table expression is expected as a filter argument, whereas a scalar expression or a predicate was provided.";
        /// <summary>
        /// The parameter name in {0} appears in single quotes; the text takes no function name, so
        /// it does not say which function holds the duplicate.
        /// </summary>
        public const string DuplicateParameter = "The user-defined function has a duplicate parameter '{0}'. Please use a different parameter name.";
        public const string DuplicateProperty = "This object already contains a definition of the {0} property.";
        /// <summary>
        /// {0} is the property and {1} the object type, giving sentences such as The P property is
        /// invalid for T objects.
        /// </summary>
        public const string InvalidProperty = "The {0} property is invalid for {1} objects."; // prop, type
        /// <summary>
        /// First of the circular-dependency texts, ordered from least to most detail: this one
        /// takes no values, the next names one object, and the detailed form names two.
        /// </summary>
        public const string CircularDependency = "A circular dependency was detected.";
        public const string CircularDependencySelf = "A circular dependency was detected. {0} is referencing itself.";
        /// <summary>
        /// {0} appears twice, so one argument fills both the start and the end of the cycle: with A
        /// and B it reads A referenced B which has a dependency on A.
        /// </summary>
        public const string CircularDependencyDetailed = "A circular dependency was detected. {0} referenced {1} which has a dependency on {0}."; // active, via
        /// <summary>
        /// Takes table then column, shown as '{0}'[{1}]; the column named is the one holding the
        /// row context, and the column being evaluated is not named.
        /// </summary>
        public const string CircularDependencyContextTransition = "A circular dependency was detected while trying to apply context transition. Calculated column '{0}'[{1}] was in the active row context, but this column depends (directly or indirectly) on the column being evaluated."; // table1, col1
        /// <summary>
        /// The SameName texts come in pairs: forms without Ddl say the clash already exists in the
        /// model or table, while Ddl forms say the name was defined previously, so the choice
        /// follows where the earlier definition lives.
        /// </summary>
        public const string SameNameMeasure = "The measure [{0}] cannot be created because a measure with the same name already exists in this model.";
        /// <summary>
        /// The measure goes in {0} in brackets and the table in {1} in quotes; the column variants
        /// that follow use the same two-slot layout, except the Ddl column form, which takes only
        /// the column.
        /// </summary>
        public const string SameNameMeasureAsColumn = "The measure [{0}] cannot be created because a column with the same name already exists on table '{1}'."; // measure, table
        public const string SameNameMeasureDdl = "The measure [{0}] cannot be created because a measure with the same name was already defined previously.";
        public const string SameNameMeasureAsColumnDdl = "The measure [{0}] cannot be created because a column with the same name was defined previously on table '{1}'."; // measure, table
        public const string SameNameColumn = "The column [{0}] cannot be created because a column with the same name already exists on table '{1}'."; // column, table
        public const string SameNameColumnDdl = "The column [{0}] cannot be created because a column with the same name was already defined previously."; // column
        public const string SameNameColumnAsMeasure = "The column [{0}] cannot be created because a measure with the same name already exists on table '{1}'."; // column, table
        public const string SameNameTable = "The calculated table '{0}' cannot be created because a table with the same name already exists in this model.";
        public const string SameNameTableDdl = "The calculated table '{0}' cannot be created because a calculated table with the same name was already defined previously.";
        /// <summary>
        /// These three table-definition texts take only the table name; the last of them reports a
        /// clash with a variable rather than with another table.
        /// </summary>
        public const string SameNameAsTableDefine = "Table '{0}' cannot be created because a table with the same name already exists.";
        public const string SameNameAsTableDefineDdl = "Table '{0}' cannot be created because a table with the same name was already defined previously.";
        public const string SameNameAsVariableDefine = "Table '{0}' cannot be created because a variable with the same name already exists.";
        public const string BlankFunctionName = "Function name cannot be blank.";
        public const string SameNameUdf = "The User-Defined Function '{0}' cannot be created because a function with the same name is already defined previously.";
        /// <summary>
        /// {0} takes a single character shown in quotes; for a dot the text reads cannot contain
        /// the character '.' in their name.
        /// </summary>
        public const string InvalidUdfName = "User-Defined Functions cannot contain the character '{0}' in their name."; // char
        /// <summary>
        /// {0} is the function name, and this text and the next differ only in noting a call with
        /// no parameters.
        /// </summary>
        public const string InvalidTableFunction = "{0} function cannot be used as a table expression. It can appear only as a filter in CALCULATE."; // func
        public const string InvalidTableFunctionWithNoParams = "{0} function without parameters cannot be used as a table expression. It can appear only as a filter in CALCULATE."; // func
        public const string IncompleteRelationship = "A relationship must have both the FromColumn and ToColumn properties assigned.";
        public const string SelfPointingRelationship = "A relationship can not be defined between columns on the same table.";
        /// <summary>
        /// This text and the next both take the source table then the target table, each in quotes;
        /// one reports paths for expansion, the other for filtering.
        /// </summary>
        public const string AmbiguousExpandPaths = "There are ambiguous relationship paths between table '{0}' and table '{1}'."; // fromTable, toTable
        public const string AmbiguousFilteringPaths = "There are ambiguous filtering paths between table '{0}' and table '{1}'."; // fromTable, toTable
        public const string OneToOneRelationshipMustBeBiDi = "A One-to-One relationship must use bi-directional crossfiltering.";
        /// <summary>
        /// {0} takes a fully qualified name inserted bare, so the caller supplies any quotes and
        /// brackets; the three texts after it wrap the column in brackets themselves.
        /// </summary>
        public const string NoRelationshipToColumn = "Column {0} doesn't have a relationship to any table available in the current context."; // fullyQualifiedName
        public const string UnqualifiedUnknownColumn = "Cannot identify the table that contains [{0}] column."; // columnName
        /// <summary>
        /// Column in {0} and table in {1}, so formatting with Amount and Sales gives Column
        /// [Amount] cannot be found on table 'Sales'.
        /// </summary>
        public const string ColumnNotFoundOnTable = "Column [{0}] cannot be found on table '{1}'."; // column, table
        public const string ColumnNotFound = "Column [{0}] cannot be found or may not be used in this expression."; // column
        public const string CannotFindTable = "Cannot find table '{0}'."; // name
        public const string CannotFindCalendar = "Cannot find calendar '{0}'."; // name
        /// <summary>
        /// {0} takes the unresolved name; this text and the next differ in whether calendars are
        /// among the kinds of object listed.
        /// </summary>
        public const string CannotFindTableOrVariable = "Cannot find table or variable '{0}'."; // var
        public const string CannotFindTableCalendarOrVariable = "Cannot find table, calendar or variable '{0}'."; // var
        public const string MissingParenthesis = "Missing parenthesis after function {0}."; // function
        public const string BlankMeasureName = "A valid, non-blank measure name is required, but was not provided.";
        public const string BlankColumnName = "A valid, non-blank column name is required, but was not provided.";
        public const string BlankTableName = "A valid, non-blank table name is required, but was not provided.";
        /// <summary>
        /// Fixed text that lists ABS and REL as the accepted border types.
        /// </summary>
        public const string InvalidWindowBorderType = "Window function border type must be one of: ABS, REL.";
        /// <summary>
        /// {0} is the function and {1} the parameter given too early; the next two texts take only
        /// the function name.
        /// </summary>
        public const string NoRelationOrOrderByBefore = "{0} must specify the Relation or OrderBy parameter before the {1} parameter.";
        public const string MissingRelationOrOrderBy = "{0} must specify the Relation or OrderBy parameter.";
        /// <summary>
        /// The apostrophe and s follow {0} directly, so the text itself makes the function name
        /// possessive.
        /// </summary>
        public const string NoRelationAndNonColumnOrderBy = "{0}'s Relation parameter was omitted and its ORDERBY clause contained a non-column reference expression. This is not supported.";
        /// <summary>
        /// The next text extends this one with a {1} slot for the name the extension column ends up
        /// with, shown in brackets.
        /// </summary>
        public const string ReservedWordCannotUseUnquoted = "'{0}' is a reserved word which can not be used as an unquoted table reference."; // name
        public const string ReservedWordExtensionColumnWarning = "'{0}' is a reserved word which can not be used as an unquoted table reference. This extension column will have the name [{1}], which is likely unexpected."; // name, new name
        public const string QuotedVariableDecl = "Do not use quotes when defining a variable.";
        public const string InOperatorRightSideOfInMustBeTableExpr = "The operand on the right side of the IN operator must be a table expression.";
        /// <summary>
        /// {1}, the right-side count, is printed before {0}, the left-side count: with 2 values on
        /// the left and 3 columns on the right the text reads (3) must match the number of values
        /// in the expression on the left side (2).
        /// </summary>
        public const string InOperatorNumberOfColumns = "The number of columns in the table expression on the right side of the IN operator ({1}) must match the number of values in the expression on the left side ({0})."; // lhs, rhs
        public const string InOperatorMissingRightSide = "Missing expression on the right side of the IN operator.";
        public const string ContainsRowNumberOfColumns = "The number of arguments is invalid. Function CONTAINSROW must have a value for each column in the table expression.";
        /// <summary>
        /// {0} is the data source name and {1} the function, both in single quotes.
        /// </summary>
        public const string DataSourceNotFound = "Cannot find data source '{0}' in function '{1}'.";
        /// <summary>
        /// This text and the next three share one layout, the quoted function name in {0} and the
        /// argument number in {1}, and differ only in the required kind of value.
        /// </summary>
        public const string NotConstant = "The function '{0}' expects its argument number {1} to be constant."; // function name, index
        public const string NotLogical = "The function '{0}' expects its argument number {1} to be TRUE or FALSE."; // function name, index
        public const string NotConstantString = "The function '{0}' expects its argument number {1} to be a string constant."; // function name, index
        public const string ExpectedOneColumnDateTable = "The function '{0}' expects its argument number {1} to be a one-column table of DATE values."; // function name, index
        /// <summary>
        /// Both START AT texts are fixed; the second bounds START AT by ORDER BY, so two ORDER BY
        /// expressions allow at most two start expressions.
        /// </summary>
        public const string StartAtNoOrderBy = "START AT cannot be used when no ORDER BY clause is specified.";
        public const string TooManyStartAtExpressions = "The number of expressions specified in the START AT clause cannot be greater than the number of expressions in ORDER BY.";
        public const string MultipleColumns = "The expression refers to multiple columns. Multiple columns cannot be converted to a scalar value.";
        public const string MultipleValues = "A table of multiple values was supplied where a single value was expected.";
        public const string FormatStringExprNotString = "A Format String Expression must return a scalar value of type String.";
        /// <summary>
        /// {0} takes the function; the text asks for an even count because arguments come in name
        /// and value pairs, so four arguments fit and three do not.
        /// </summary>
        public const string InvalidNumberOfRestrictionArgs = "The '{0}' function requires an even number of arguments, consisting of pairs of restriction names and their corresponding values."; // function
        public const string GroupByNotAggregation = "Function 'GROUPBY' scalar expressions have to be Aggregation functions over CurrentGroup(). The expression of each Aggregation has to be either a constant or directly reference the columns in CurrentGroup().";
        /// <summary>
        /// Of the GROUPBY texts, only this one takes a value, the function name in {0}; the
        /// aggregation and CurrentGroup texts around it are fixed.
        /// </summary>
        public const string GroupByContextTransition = "The {0} function cannot be used in an expression argument for the GROUPBY() function."; // function
        /// <summary>
        /// The worked DAX call inside this text contains no braces, so it reads the same whether or
        /// not it passes through a format call.
        /// </summary>
        public const string CurrentGroupUsage = "CURRENTGROUP() must be specified as the table argument to a table aggregation function when it is specified as the expression argument to a GROUPBY() function. For example, GROUPBY(Sales, Geography[Country], 'Total Sales', SUMX(CURRENTGROUP(), Sales[Price] * Sales[Qty]))";
        public const string CurrentGroupUsage2 = "No table scans other than introduced by GroupBy() function are allowed before CurrentGroup() functions.";
        /// <summary>
        /// {0} and {1} are the two type names, left operand first; the text suggests VALUE or
        /// FORMAT as conversions.
        /// </summary>
        public const string ComparisonDataTypes = "DAX comparison operations do not support comparing values of type {0} with values of type {1}. Consider using the VALUE or FORMAT function to convert one of the values."; // lhs, rhs
        /// <summary>
        /// Four slots in index and value pairs: {0} and {1} describe the left argument, {2} and {3}
        /// the right one.
        /// </summary>
        public const string ComparisonSwitch = "The SWITCH function can not compare the value of argument {0} ({1}) with the value of argument {2} ({3})."; // leftIndex, left, rightIndex, right
        /// <summary>
        /// Like ComparisonDataTypes but with the function name added in front as {0}, which moves
        /// the type names to {1} and {2}.
        /// </summary>
        public const string ComparisonFunction = "Function '{0}' does not support comparing values of type {1} with values of type {2}. Consider using the VALUE or FORMAT function to convert one of the values."; // function, lhs, rhs
        /// <summary>
        /// {3} is the position of the column pair being joined, printed after the two type names.
        /// </summary>
        public const string ComparisonFunctionJoin = "Function '{0}' does not support joining a column of type {1} with a column of type {2} (column at position {3}).";
        /// <summary>
        /// {0} appears three times, so one column name fills all three bracketed places: with
        /// Amount the text names [Amount] each time.
        /// </summary>
        public const string NoRowContext1 = "The value for [{0}] cannot be determined. Either [{0}] doesn't exist, or there is no current row for a column named [{0}]."; // column
        /// <summary>
        /// Column then table, the column in brackets and the table in quotes.
        /// </summary>
        public const string NoRowContext2 = "A single value for column [{0}] in table '{1}' cannot be determined. This can happen when a measure formula refers to a column that contains many values without specifying an aggregation such as min, max, count, or sum to get a single result."; // column, table
        public const string AmbiguousColumnRef = "The ambiguous column reference [{0}] can't be resolved."; // column
        /// <summary>
        /// {1} is the minimum count; the next text takes the maximum in the same slot, and the one
        /// after it leaves the count out.
        /// </summary>
        public const string TooFewArgs = "Too few arguments were passed to the {0} function. The minimum argument count for the function is {1}."; // function, min
        public const string TooManyArgs = "Too many arguments were passed to the {0} function. The maximum argument count for the function is {1}."; // function, max
        public const string TooManyArgs2 = "Too many arguments were passed to the {0} function."; // function
        public const string OnlyOneColumnRef = "Function {0} does not allow multiple arguments when the first argument is a table reference."; // functionName
        public const string ColumnArgsSameTable = "All column arguments of the {0} function must be from the same table."; // functionName
        public const string MissingTableExprArg = "The {0} function expects a table expression for argument '{1}', but a string or numeric expression was used."; // function, argument
        /// <summary>
        /// Has no numbered slot, but '{{' and '}}' are composite-format escapes: they print as
        /// single braces only after a format call, and printed directly they stay doubled.
        /// </summary>
        public const string MissingDataArgument = "The table definition appears to be missing from the DATATABLE function; the last parameter of the DATATABLE function must be a list of tuples, enclosed within '{{' and '}}'.";
        public const string SetFunctionNumberOfColumns = "Each table argument of '{0}' must have the same number of columns."; // functionName
        public const string NoCommonJoinColumns = "No common join columns detected. The join function '{0}' requires at-least one common join column."; // function name
        /// <summary>
        /// {0} takes the column, inserted bare; the text names ROLLUPISSUBTOTAL as the other
        /// accepted way to list a group-by column.
        /// </summary>
        public const string ShowAllNotFoundAsGroupBy = "Column {0} is used as a 'ShowAll' column in ADDMISSINGITEMS, so it must also be specified as a 'GroupBy' column (either directly or through ROLLUPISSUBTOTAL)."; // col
        /// <summary>
        /// Of the four scalar-predicate texts starting here, only this one takes a value, the
        /// function name in {0}.
        /// </summary>
        public const string FunctionInFilterExpr = "A function {0} has been used in a scalar predicate filter expression. This is not allowed."; // func
        public const string MultipleColumnsInFilterExpr = "Only a single column can be used in a scalar predicate filter expression.";
        public const string MultipleColumnsDifferentTablesInFilterExpr = "All columns used in a scalar predicate filter expression must belong to the same table.";
        public const string MeasureInFilterExpr = "A measure reference has been used in a scalar predicate filter expression. This is not allowed.";
        /// <summary>
        /// The two InvalidPredicate texts differ only in the column count they name: exactly one
        /// column here, at least one in the next.
        /// </summary>
        public const string InvalidPredicate = "The specified expression is not a valid filter predicate expression (must be a table expression or a scalar predicate involving exactly one column).";
        public const string InvalidPredicateMultipleColumns = "The specified expression is not a valid filter predicate expression (must be a table expression or a scalar predicate involving at least one column).";
        /// <summary>
        /// {0} is the function; the text lists three accepted spellings each for descending and
        /// ascending order.
        /// </summary>
        public const string InvalidOrderArg = "Unexpected value for ORDER argument in {0} function. Use 0/FALSE/DESC for descending order or 1/TRUE/ASC for ascending order."; // function
        public const string InvalidTiesArg = "Unexpected value for TIES argument in {0} function. The admisible values are: SKIP, DENSE"; // function
        /// <summary>
        /// This form names only the function in quotes; the next puts the rejected value in {0} and
        /// the function in {1}, with the function made possessive.
        /// </summary>
        public const string InvalidBlanksArg = "'{0}' expects a valid value for its Blanks parameter. The admisible values are: KEEP, DEFAULT, FIRST, LAST."; // functionName
        public const string InvalidBlanksArg2 = "'{0}' is not a valid value for {1}'s Blanks parameter. The admisible values are: KEEP, DEFAULT, FIRST, LAST."; // blank, function
        /// <summary>
        /// Takes function then argument number; the next text is a fixed form that names neither.
        /// </summary>
        public const string ExpectedColumnName = "Function {0} expects a column name as argument number {1}."; // function, index
        public const string ExpectedColumnName2 = "A column name (string) was expected.";
        public const string ExpectedScalarArg = "Function {0} expects a scalar value as argument number {1}."; // function, index
        /// <summary>
        /// Three slots: the function, a description of the expected value, and the argument number
        /// last.
        /// </summary>
        public const string ExpectedParamValue = "Function {0} expects {1} as argument number {2}."; // function, value, index
        /// <summary>
        /// Column in brackets, then the argument label, then the function; all three are printed as
        /// passed.
        /// </summary>
        public const string ColumnNotFoundInOtherArg = "Column [{0}] not found in the {1} argument of the {2} function."; // columnName, argument, function
        public const string ExpectedIntegerGreaterThanZeroArg = "Function {0} expects an integer greater than zero as argument number {1}."; // function, index
        public const string ColumnMustHaveExpression = "Column [{0}] added by the '{1}' function must have the scalar expression specified."; // columnName, function
        /// <summary>
        /// This form puts the function first and the bare column in brackets; the next inserts a
        /// quoted table before the column, which moves the column to {2}.
        /// </summary>
        public const string ColumnAlreadyExists = "Function '{0}' cannot add column [{1}] since it already exists."; // function, columnName
        public const string ColumnAlreadyExists2 = "Function '{0}' cannot add column '{1}'[{2}] since it already exists."; // function, tableName, columnName
        /// <summary>
        /// This text and the next list the same six type keywords; only the second takes the
        /// function and argument number.
        /// </summary>
        public const string InvalidDataTableType = "The type in the DATATABLE function is invalid; valid types include BOOLEAN, DOUBLE, INTEGER, DATETIME, CURRENCY, STRING.";
        public const string NotDataTypeArg = "The {0} function only accepts one of the following keywords as argument number {1}: INTEGER, DOUBLE, STRING, BOOLEAN, CURRENCY, or DATETIME."; // function, index
        public const string NotPathItemTypeArg = "The {0} function only accepts one of the following keywords as argument number {1}: TEXT, INTEGER."; // function, index
        /// <summary>
        /// These three share the function and argument-number slots and differ in whether a column
        /// reference, a one-column table, or either is accepted.
        /// </summary>
        public const string NotColumnRefOrExprArg = "The {0} function only accepts a column reference or a one column table as the argument number {1}."; // function, index
        public const string NotColumnExprArg = "The {0} function only accepts a one column table as the argument number {1}."; // function, index
        public const string NotColumnRefArg = "The {0} function only accepts a column reference as the argument number {1}."; // function, index
        public const string NotColumnOrCalendarRefArg = "The {0} function only accepts a Date/Time column or a Calendar reference as the argument number {1}."; // function, index
        public const string NotColumnRefOrRollupArg = "The ADDMISSINGITEMS function only accepts a column reference or a call to ROLLUPISSUBTOTAL as the argument number {0}."; // index
        /// <summary>
        /// Two tables and two columns in '{0}'[{1}] and '{2}'[{3}] form name the pair of columns
        /// that broke the rule: with Sales, Id, Sales, Name they read 'Sales'[Id] and
        /// 'Sales'[Name].
        /// </summary>
        public const string NotValidPathArg = "The columns specified in the PATH function must be from the same table, have the same data type and that type must be Integer or Text. It is incorrect to reference the same column twice. The columns '{0}'[{1}] and '{2}'[{3}] do not satisfy these requirements."; // col1 table, col1, col2 table, col2
        /// <summary>
        /// Four slots: the function, whether a column or an expression was expected, the data type,
        /// and the argument number last.
        /// </summary>
        public const string InvalidArgDataType = "The {0} function only accepts a {1} of type {2} as argument number {3}."; // function, column/expression, datatype, index
        /// <summary>
        /// The keyword-list texts from here through the parallel-period pair share the function and
        /// argument-number slots; each WithWeek variant adds WEEK to the list and leaves the rest
        /// alone.
        /// </summary>
        public const string NotDateIntervalArg = "The {0} function only accepts one of the following keywords as argument number {1}: DAY, MONTH, QUARTER, or YEAR."; // function, index
        public const string NotDateIntervalArgWithWeek = "The {0} function only accepts one of the following keywords as argument number {1}: DAY, WEEK, MONTH, QUARTER, or YEAR."; // function, index
        public const string NotDateExtensionArg = "The {0} function only accepts one of the following keywords as argument number {1}: EXTENDING, PRECISE."; // function, index
        public const string NotDateTruncationArg = "The {0} function only accepts one of the following keywords as argument number {1}: ANCHORED, BLANKS."; // function, index
        public const string NotTimeIntervalArg = "The {0} function only accepts one of the following keywords as argument number {1}: SECOND, MINUTE, HOUR, DAY, WEEK, MONTH, QUARTER, or YEAR."; // function, index
        public const string NotParallelPeriodIntervalArg = "The {0} function only accepts one of the following keywords as argument number {1}: MONTH, QUARTER, or YEAR."; // function, index
        public const string NotParallelPeriodIntervalArgWithWeek = "The {0} function only accepts one of the following keywords as argument number {1}: MONTH, QUARTER, WEEK, or YEAR."; // function, index
        public const string NotColumnOrTableRefArg = "The {0} function expects a column or table reference for argument {1}."; // function, index
        public const string InvalidFunctionUsage = "The {0} function can only be used inside the {1} function."; // function, outer function
        public const string InvalidFunctionUsage2 = "The {0} function can only be used as the {1} argument of the {2} function."; // function, index, function
        public const string InvalidFunctionUsage3 = "The {0} function expects function {1} for its {2} argument."; // function, expected function, argument
        /// <summary>
        /// This text and the next both take the function and argument label; they differ in what
        /// was passed instead of a table reference, a string or number here and a table expression
        /// in the next.
        /// </summary>
        public const string NotTableRefArg1 = "The {0} function expects a table reference for argument '{1}', but a string or numeric expression was used."; // function, argument
        public const string NotTableRefArg2 = "The {0} function expects a table reference for argument '{1}', but a table expression was used."; // function, argument
        public const string NotTableExprArg = "The {0} function expects a table expression for argument '{1}'."; // function, argument
        /// <summary>
        /// The first two texts take the function name; the NAMEOF text names its function in the
        /// sentence and takes no value.
        /// </summary>
        public const string NotFullyQualifiedColumnRef = "Function {0} expects a fully qualified column reference as its argument."; // function
        public const string NotFullyQualifiedColumnMeasureRef = "Function {0} expects a fully qualified column/measure reference as its argument."; // function
        public const string NameOfFullyQualified = "Function NAMEOF expects a measure or fully qualified column reference.";
        public const string NotColumnRefOrTableExprArg = "The {0} function expects a column reference or a table expression for argument '{1}'."; // function, argument
        /// <summary>
        /// Three levels of the same rule; the first takes only the function name, and the next two
        /// add where the top level filter may appear.
        /// </summary>
        public const string OnlyTopLevelFilterArg1 = "{0} function can only be used as a top level filter argument."; // function
        public const string OnlyTopLevelFilterArg2 = "{0} function can only be used as a top level filter argument of CALCULATE and CALCULATETABLE or with a table argument of a function performing a table scan."; // function
        public const string OnlyTopLevelFilterArg3 = "{0} function can only be used as a top level filter argument of SUMMARIZECOLUMNS."; // function
        public const string NoRelationship = "{0} function can only use the two columns references participating in relationship."; // function
        /// <summary>
        /// Fixed text listing numeric codes 0 to 2 with their word forms; the next text extends the
        /// same list with codes 3 and 4.
        /// </summary>
        public const string CrossFilterArg = "The third argument to the CROSSFILTER function should be 0 for None or 1 for OneWay, or 2 for Both. It is also possible to use words None, OneWay, Both.";
        public const string CrossFilterArgDirectional = "The third argument to the CROSSFILTER function should be 0 for None or 1 for OneWay, 2 for Both, 3 for OneWay_RightFiltersLeft, or 4 for OneWay_LeftFiltersRight. It is also possible to use words None, OneWay, Both, OneWay_RightFiltersLeft, OneWay_LeftFiltersRight.";
        /// <summary>
        /// Function then two counts, output before input: with F, 2 and 3 it reads output columns
        /// (2) does not match the number of columns in the input table (3).
        /// </summary>
        public const string InvalidColumnMapping = "In the function {0} the number of output columns ({1}) does not match the number of columns in the input table ({2})."; // function, output columns, input columns
        public const string NotRefMeasureArg = "The {0} function expects a measure reference for argument '{1}'."; // function, argument
        public const string NoMeasureRefInContext = "There is no measure reference in the current context that can be used by {0}."; // function
        public const string EmptyCalculatedTableExpression = "The expression is empty. Please provide a valid calculation expression.";
        public const string NotTableExpression = "The expression specified in the query is not a valid table expression.";
        public const string NoColumnsInEvaluate = "An EVALUATE statement cannot return a table without columns.";
        /// <summary>
        /// {0} takes the variable name in quotes; the next two reject reserved words for variables
        /// and parameters, and the one after rejects a table name.
        /// </summary>
        public const string VariableAlreadyDefined = "A variable with the name '{0}' has already been defined in this scope.";
        public const string InvalidVariableName = "{0} is a reserved word and cannot be used to define a variable."; // variable name
        public const string InvalidParameterName = "{0} is a reserved word and cannot be used to define a parameter."; // param name
        public const string VariableTableName = "{0} is a table name and cannot be used to define a variable."; // name
        public const string UnknownFunction = "'{0}' is not a valid function name.";
        /// <summary>
        /// {0} is the function and {1} the repeated name, printed bare.
        /// </summary>
        public const string SameNameColumnsInFunction = "Function {0} does not allow two columns with the same name {1}."; // function, name
        public const string NumberOfTupleElements = "Each tuple in table constructor must have the same number of columns.";
        /// <summary>
        /// Of the tuple texts, only this DATATABLE form takes a value, the tuple index in quotes.
        /// </summary>
        public const string DataTableTupleNumberOfColumns = "The tuple at index '{0}' from the table definition of the DATATABLE function does not have the expected number of columns."; // index
        public const string TupleCannotBeEmpty = "Tuple cannot be empty.";
        /// <summary>
        /// This and the following Ref texts report a reference to an object that has an error; each
        /// takes the object's name, and the KPI form also takes which KPI expression.
        /// </summary>
        public const string RefMeasureError = "This expression references measure [{0}] which has an error."; // measure
        public const string RefDetailRowsError = "This expression references the detail rows expression on measure [{0}] which has an error."; // measure
        /// <summary>
        /// The table in {0} is printed bare before the bracketed column, so any quoting of the
        /// table name must come with the argument, unlike the calculated-table texts after it.
        /// </summary>
        public const string RefColumnError = "This expression references column {0}[{1}] which has an error."; // table, column
        public const string RefTableError = "This expression references calculated table '{0}' which has an error."; // name
        public const string RefTableColumnError = "This expression references table '{0}', but one or more calculated columns on the table has an error."; // name
        /// <summary>
        /// {0} is which KPI expression, status, target or weight per the trailing comment, and {1}
        /// the measure in brackets.
        /// </summary>
        public const string RefKpiError = "This expression references the KPI {0} expression on measure [{1}] which has an error."; // statusOrTargetOrWeight, measure
        public const string RefFormatStringError = "This expression references the Format String expression on measure [{0}] which has an error."; // measure
        /// <summary>
        /// Both texts name the reference table last in quotes; the first also quotes the checked
        /// table, the second brackets the column.
        /// </summary>
        public const string NotExpandedTable = "Table '{0}' is not an expanded table of '{1}'."; // tableName, refTable
        public const string NotExpandedColumn = "Column [{0}] is not an expanded column of table '{1}'."; // columnName, refTable
        /// <summary>
        /// Three variants of one argument rule: this one also accepts a Calendar reference, the
        /// next only Date/Time forms, the last any single column; all take function then argument
        /// number.
        /// </summary>
        public const string NotOneColumnDateOrCalendar = "The {0} function only accepts a Date/Time column reference, a table expression that returns a single column of Date/Time values, a scalar predicate on a Date/Time column, or a Calendar reference as argument {1}."; // function, index
        public const string NotOneColumnDateExpression = "The {0} function only accepts a Date/Time column reference, a table expression that returns a single column of Date/Time values or a scalar predicate on a Date/Time column as argument {1}."; // function, index
        public const string NotOneColumnExpression = "The {0} function only accepts a column reference, a table expression that returns a single column or a scalar predicate on a single column as argument {1}."; // function, index
        /// <summary>
        /// Column in brackets, then the function name printed bare.
        /// </summary>
        public const string ColumnSpecifiedMoreThanOnce = "The column [{0}] was specified more than once in the {1} function."; // column, function
        /// <summary>
        /// The calculated-table texts take the column in brackets; the calculated-column text after
        /// them is fixed.
        /// </summary>
        public const string CalculatedTableDuplicateColumns = "The calculated table expression specifies a column named [{0}] more than once."; // column
        public const string CalculatedTableVariantDataTypeColumn = "The column [{0}] resulted in a variant data type, which is not allowed on a calculated table."; // column
        public const string CalculatedColumnVariantDataType = "Expressions that yield variant data-type cannot be used to define calculated columns.";
        /// <summary>
        /// Fixed texts; the two TOPNSKIP entries cover an invalid table argument and an unsupported
        /// combination of parameters.
        /// </summary>
        public const string MoreThanOneRollupGroup = "Function SUMMARIZE does not support more than one group of subtotal columns specified in with the ROLLUP clause.";
        public const string TopNSkipTableArg = "TOPNSKIP requires a table expression made by physical columns of the data model that are not grouping the cardinality of the original table they belong to.";
        public const string TopNSkipNotSupported = "TOPNSKIP is not supported with the given parameter combination.";
    }
}
