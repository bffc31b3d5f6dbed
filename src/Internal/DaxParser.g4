parser grammar DaxParser;

// Keep the rule order: the visitor files and the RuleIndex checks of DaxParserHelper (expr 24, exprList 26,
// tableOrVariable 31) depend on it.

options { tokenVocab = DaxLexer; superClass = DaxParserBase; }

functionCall
    : function args=tupleExpr                                       # functionExpr
    | DATATABLE LPAREN exprList (COMMA dataTable)? RPAREN           # dataTableFunctionExpr
    ;

function : TABLE_OR_VARIABLE | OTHER_IDENTIFIER | functionName;

constantFunction : TRUE | FALSE | BLANK;

constantFunctionCall : constantFunction LPAREN RPAREN;

literalOrBlank : literal | constantFunctionCall;

literal : MINUS? (INTEGER_LITERAL | REAL_LITERAL) | STRING_LITERAL | DATETIME_LITERAL | TRUE | FALSE;

dataTypeKeyword : CURRENCY | INTEGER | DOUBLE | STRING | BOOLEAN | DATETIME | VARIANT | TEXT | INT64 | DECIMAL | LOGICAL;

directionKeyword : BOTH | NONE | ONEWAY | ONEWAY_RIGHTFILTERSLEFT | ONEWAY_LEFTFILTERSRIGHT;

sampleKeyword : NONE | ALPHABETICAL;

orderKeyword : ASC | DESC;

extensionKeyword : EXTENDING | PRECISE | ENDALIGNED;

truncationKeyword : ANCHORED | BLANKS;

tiesKeyword : SKIP_ | DENSE;

pathItemKeyword : INTEGER | TEXT;

timeKeyword : SECOND | MINUTE | HOUR | DAY | MONTH | QUARTER | YEAR | WEEK;

blanksKeyword : KEEP | FIRST | LAST | DEFAULT;

windowBoundsKeyword : ABS | REL;

nameofComponentKeyword : MEASURE | COLUMN | TABLE | CALENDAR | FULL | SELF | PARENT;

nameofEscapedKeyword : ESCAPED | UNESCAPED | MINIMALLYESCAPED;

associatedColumnsBehaviourKeyword : EXPLICIT | INFERRED;

textSearchMatchModeKeyword : TEXTMATCHING | FUZZYMATCHING | PHRASEMATCHING;

keyword
    : dataTypeKeyword | directionKeyword | sampleKeyword | orderKeyword | extensionKeyword | truncationKeyword
    | tiesKeyword | pathItemKeyword | timeKeyword | blanksKeyword | windowBoundsKeyword | nameofComponentKeyword
    | nameofEscapedKeyword | associatedColumnsBehaviourKeyword | textSearchMatchModeKeyword | visualCalcKeywords
    | HIGHESTPARENT | LOWESTPARENT
    ;

dataTable : OPEN_CURLY rows+=dataRow (COMMA rows+=dataRow)* CLOSE_CURLY;

dataRow : OPEN_CURLY (cells+=literalOrBlank (COMMA cells+=literalOrBlank)*)? CLOSE_CURLY;

expr
    : left=expr op=POW right=expr                                   # binaryExpr
    | left=expr op=(MULT | DIV) right=expr                          # binaryExpr
    | op=(PLUS | MINUS) expr                                        # unaryExpr
    | left=expr op=(PLUS | MINUS) right=expr                        # binaryExpr
    | left=expr op=CONC right=expr                                  # binaryExpr
    | left=expr IN table=expr                                       # inExpr
    | tupleExpr IN table=expr                                       # inExpr
    | left=expr op=(EQ | STRICTEQ | NE | L | G | LE | GE) right=expr # binaryExpr
    | op=NOT expr                                                   # unaryExpr
    | left=expr op=AND right=expr                                   # binaryExpr
    | left=expr op=OR right=expr                                    # binaryExpr
    | literal                                                       # literalExpr
    | columnOrMeasure tupleExpr                                     # calcShortcutExpr
    | functionCall                                                  # functionCallExpr
    | tableConstructor                                              # tableConstructorExpr
    | LPAREN expr? RPAREN                                           # parensExpr
    | varDeclaration+ RETURN expr                                   # varDeclarationBlockExpr
    | tableOrVariable                                               # tableOrVariableRefExpr
    | columnOrMeasure                                               # columnOrMeasureRefExpr
    ;

tupleExpr : LPAREN expr? delimitedExpr* RPAREN;

exprList : expr? ({TokenStream.LA(2) != OPEN_CURLY}? delimitedExpr)*;

delimitedExpr : COMMA expr?;

tableConstructor : OPEN_CURLY tableConstructorRow (COMMA tableConstructorRow)* CLOSE_CURLY;

tableConstructorRow : tupleExpr | expr?;

varDeclaration : VAR tableOrVariable EQ expr;

tableOrVariable : QTABLEIDENTIFIER | TABLE_OR_VARIABLE | keyword | otherValidTableNameKeywords | ddlKeyword;

functionName
    : TRUE | FALSE | BLANK | DETAILROWS_KEYWORD | CURRENCY | ABS | CALENDAR | FIRST | LAST
    | SECOND | MINUTE | HOUR | DAY | MONTH | QUARTER | YEAR | WEEK
    ;

ddlKeyword
    : MPARAMETER | CALCULATION_GROUP | CALCULATION_ITEM | DETAILROWS_KEYWORD
    | DISPLAY_FOLDER_PROPERTY | FORMAT_STRING_PROPERTY | DESCRIPTION_PROPERTY | VISIBLE_PROPERTY | DATA_TYPE_PROPERTY
    | KPI_STATUS_EXPRESSION_PROPERTY | KPI_STATUS_DESCRIPTION_PROPERTY | KPI_STATUS_GRAPHIC_PROPERTY
    | KPI_TREND_EXPRESSION_PROPERTY | KPI_TREND_DESCRIPTION_PROPERTY | KPI_TREND_GRAPHIC_PROPERTY
    | KPI_TARGET_EXPRESSION_PROPERTY | KPI_TARGET_DESCRIPTION_PROPERTY | KPI_TARGET_FORMAT_STRING_PROPERTY
    | PRECEDENCE_PROPERTY | ORDINAL_PROPERTY
    ;

otherValidTableNameKeywords
    : WITH | VISUAL | SHAPE | AXIS | GROUP | TOTAL | DENSIFY | ANY | SCALAR | ANYREF | COLUMNREF | TABLEREF
    | MEASUREREF | CALENDARREF | NUMERIC | EXPR | VAL
    ;

columnOrMeasure : tableOrVariable? COLUMN_OR_MEASURE columnVariation?;

columnVariation : DOT COLUMN_OR_MEASURE;

measureDeclaration : MEASURE tableOrVariable objName=COLUMN_OR_MEASURE EQ expr;

mParameterDeclaration : MPARAMETER tableOrVariable EQ expr;

columnDeclaration : COLUMN columnDeclarationName EQ expr;

tableDeclaration : TABLE tableOrVariable EQ expr visualShapeDefinition?;

functionDeclaration : FUNCTION function EQ udfExpr;

visualShapeDefinition : WITH VISUAL SHAPE visualShapeAxis+ densifyDefinition?;

visualShapeAxis : AXIS (ROWS | COLUMNS) visualShapeGroupDefinition+ orderByBlock?;

visualCalcKeywords : ROWS COLUMNS? | COLUMNS ROWS?;

visualShapeGroupDefinition : GROUP groupColumnList groupTotal?;

groupColumnList : columns+=columnOrMeasure (COMMA columns+=columnOrMeasure)*;

groupTotal : TOTAL columnOrMeasure;

densifyDefinition : DENSIFY literal;

ddlMeasureDeclaration : MEASURE tableOrVariable? objName=COLUMN_OR_MEASURE EQ ddlExprOrBlank;

ddlColumnDeclaration : COLUMN columnDeclarationName EQ ddlExprOrBlank;

ddlTableDeclaration : TABLE tableOrVariable EQ ddlExprOrBlank;

ddlFunctionDeclaration : FUNCTION function EQ udfExpr;

columnDeclarationName : tableOrVariable objName=COLUMN_OR_MEASURE;

ddlCalcGroupDeclaration : CALCULATION_GROUP columnDeclarationName;

ddlCalcItemDeclarations : calcItems+=ddlCalcItemDeclaration+;

ddlCalcItemDeclaration : CALCULATION_ITEM name=(QTABLEIDENTIFIER | TABLE_OR_VARIABLE | COLUMN_OR_MEASURE) EQ ddlExprOrBlank ddlCalcItemProperties?;

defineBlock
    : DEFINE (measureDeclaration | varDeclaration | tableDeclaration | columnDeclaration | functionDeclaration | mParameterDeclaration)+
    ;

orderByExpression : expr (ASC | DESC)?;

orderByBlock : ORDER BY orderByExpression (COMMA orderByExpression)*;

startAtBlock : START AT expr (COMMA expr)*;

evaluateExpr : EVALUATE expr orderByBlock? startAtBlock?;

queryExpr : defineBlock? evaluateExpr* EOF;

udfParamType : TABLE | ANY | SCALAR | ANYREF | COLUMNREF | TABLEREF | MEASUREREF | CALENDARREF;

udfParamSubType : DOUBLE | STRING | BOOLEAN | DATETIME | VARIANT | INT64 | DECIMAL | NUMERIC;

udfParamEvalKind : EXPR | VAL;

udfParamSpec : udfParamType? udfParamSubType? udfParamEvalKind?;

udfParam : tableOrVariable (COLON udfParamSpec)? (EQ defaultExpr=expr)?;

udfParamList : (params+=udfParam (COMMA params+=udfParam)*)?;

udfExpr : LPAREN udfParamList RPAREN LAMBDA expr;

udfObjectExpr : udfExpr EOF;

objectExpr : expr? EOF;

ddlExprOrBlank : ({TokenStream.LA(2) != EQ || !Dax.Analyzer.Parser.DaxParserHelper.IsProperty(TokenStream.LT(1))}? expr)?;

ddlPropertyDetailRows : DETAILROWS_KEYWORD EQ ddlExprOrBlank;

ddlPropertyFormatString : FORMAT_STRING_PROPERTY EQ ddlExprOrBlank;

ddlPropertyKpiStatusExpression : KPI_STATUS_EXPRESSION_PROPERTY EQ ddlExprOrBlank;

ddlPropertyKpiTrendExpression : KPI_TREND_EXPRESSION_PROPERTY EQ ddlExprOrBlank;

ddlPropertyKpiTargetExpression : KPI_TARGET_EXPRESSION_PROPERTY EQ ddlExprOrBlank;

ddlPropertyDescription : DESCRIPTION_PROPERTY EQ literal;

ddlPropertyDisplayFolder : DISPLAY_FOLDER_PROPERTY EQ literal;

ddlPropertyKpiStatusDescription : KPI_STATUS_DESCRIPTION_PROPERTY EQ literal;

ddlPropertyKpiStatusGraphic : KPI_STATUS_GRAPHIC_PROPERTY EQ literal;

ddlPropertyKpiTrendDescription : KPI_TREND_DESCRIPTION_PROPERTY EQ literal;

ddlPropertyKpiTrendGraphic : KPI_TREND_GRAPHIC_PROPERTY EQ literal;

ddlPropertyKpiTargetDescription : KPI_TARGET_DESCRIPTION_PROPERTY EQ literal;

ddlPropertyKpiTargetFormatString : KPI_TARGET_FORMAT_STRING_PROPERTY EQ literal;

ddlPropertyDataType : DATA_TYPE_PROPERTY EQ keyword;

ddlPropertyVisible : VISIBLE_PROPERTY EQ literal;

ddlPropertyPrecedence : PRECEDENCE_PROPERTY EQ literal;

ddlPropertyOrdinal : ORDINAL_PROPERTY EQ literal;

ddlProperty
    : ddlPropertyDetailRows | ddlPropertyFormatString | ddlPropertyKpiStatusExpression | ddlPropertyKpiTrendExpression
    | ddlPropertyKpiTargetExpression | ddlPropertyDescription | ddlPropertyDisplayFolder | ddlPropertyKpiStatusDescription
    | ddlPropertyKpiStatusGraphic | ddlPropertyKpiTrendDescription | ddlPropertyKpiTrendGraphic | ddlPropertyKpiTargetDescription
    | ddlPropertyKpiTargetFormatString | ddlPropertyDataType | ddlPropertyVisible | ddlPropertyPrecedence
    ;

ddlCalcItemProperty : ddlPropertyFormatString | ddlPropertyDescription | ddlPropertyOrdinal;

ddlProperties : ddlProperty+;

ddlCalcItemProperties : ddlCalcItemProperty+;

ddlObjDefinition
    : (ddlMeasureDeclaration | ddlColumnDeclaration | ddlTableDeclaration | ddlFunctionDeclaration | ddlCalcGroupDeclaration)
      ddlProperties? ddlCalcItemDeclarations?
    ;

ddlExpr : ddlObjDefinition* EOF;
