using System;
using Antlr4.Runtime.Misc;
using ErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

namespace Dax.Analyzer.Internal
{
	using System.CodeDom.Compiler;
	using Antlr4.Runtime.Tree;

/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="DaxParser"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[GeneratedCode("ANTLR", "4.13.1")]
[CLSCompliant(false)]
public interface IDaxParserVisitor<Result> : IParseTreeVisitor<Result>
{
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.funcExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionExpr([NotNull] DaxParser.FunctionExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.dataTableFuncExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataTableFunctionExpr([NotNull] DaxParser.DataTableFunctionExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.function"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunction([NotNull] DaxParser.FunctionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.constantFunction"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConstantFunction([NotNull] DaxParser.ConstantFunctionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.constantFunctionCall"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitConstantFunctionCall([NotNull] DaxParser.ConstantFunctionCallContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.literalOrBlank"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteralOrBlank([NotNull] DaxParser.LiteralOrBlankContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.literal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteral([NotNull] DaxParser.LiteralContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.dataTypeKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataTypeKeyword([NotNull] DaxParser.DataTypeKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.directionKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDirectionKeyword([NotNull] DaxParser.DirectionKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.sampleKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSampleKeyword([NotNull] DaxParser.SampleKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.orderKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrderKeyword([NotNull] DaxParser.OrderKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.extensionKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExtensionKeyword([NotNull] DaxParser.ExtensionKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.truncationKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTruncationKeyword([NotNull] DaxParser.TruncationKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tiesKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTiesKeyword([NotNull] DaxParser.TiesKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.pathItemKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitPathItemKeyword([NotNull] DaxParser.PathItemKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.timeKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTimeKeyword([NotNull] DaxParser.TimeKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.blanksKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBlanksKeyword([NotNull] DaxParser.BlanksKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.windowBoundsKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitWindowBoundsKeyword([NotNull] DaxParser.WindowBoundsKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.nameofComponentKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNameofComponentKeyword([NotNull] DaxParser.NameofComponentKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.nameofEscapedKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNameofEscapedKeyword([NotNull] DaxParser.NameofEscapedKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.associatedColumnsBehaviourKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAssociatedColumnsBehaviourKeyword([NotNull] DaxParser.AssociatedColumnsBehaviourKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.textSearchMatchModeKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTextSearchMatchModeKeyword([NotNull] DaxParser.TextSearchMatchModeKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.keyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitKeyword([NotNull] DaxParser.KeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.dataTable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataTable([NotNull] DaxParser.DataTableContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.dataRow"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDataRow([NotNull] DaxParser.DataRowContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>UnaryExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUnaryExpr([NotNull] DaxParser.UnaryExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>InExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitInExpr([NotNull] DaxParser.InExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>LiteralExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteralExpr([NotNull] DaxParser.LiteralExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>CalcShortcutExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCalcShortcutExpr([NotNull] DaxParser.CalcShortcutExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>FunctionCallExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionCallExpr([NotNull] DaxParser.FunctionCallExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>TableConstructorExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableConstructorExpr([NotNull] DaxParser.TableConstructorExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>BinaryExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBinaryExpr([NotNull] DaxParser.BinaryExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>ParensExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitParensExpr([NotNull] DaxParser.ParensExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>TableOrVariableRefExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableOrVariableRefExpr([NotNull] DaxParser.TableOrVariableRefExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>VarDeclarationBlockExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVarDeclarationBlockExpr([NotNull] DaxParser.VarDeclarationBlockExprContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>ColumnOrMeasureRefExpr</c>
	/// labeled alternative in <see cref="DaxParser.expr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitColumnOrMeasureRefExpr([NotNull] DaxParser.ColumnOrMeasureRefExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tupleExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTupleExpr([NotNull] DaxParser.TupleExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.exprList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExprList([NotNull] DaxParser.ExprListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.delimitedExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDelimitedExpr([NotNull] DaxParser.DelimitedExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tableConstructor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableConstructor([NotNull] DaxParser.TableConstructorContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tableConstructorRow"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableConstructorRow([NotNull] DaxParser.TableConstructorRowContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.varDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVarDeclaration([NotNull] DaxParser.VarDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tableOrVariable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableOrVariable([NotNull] DaxParser.TableOrVariableContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.functionName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionName([NotNull] DaxParser.FunctionNameContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlKeyword"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlKeyword([NotNull] DaxParser.DdlKeywordContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.otherValidTableNameKeywords"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOtherValidTableNameKeywords([NotNull] DaxParser.OtherValidTableNameKeywordsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.columnOrMeasure"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitColumnOrMeasure([NotNull] DaxParser.ColumnOrMeasureContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.columnVariation"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitColumnVariation([NotNull] DaxParser.ColumnVariationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.measureDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMeasureDeclaration([NotNull] DaxParser.MeasureDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.mParameterDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMParameterDeclaration([NotNull] DaxParser.MParameterDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.columnDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitColumnDeclaration([NotNull] DaxParser.ColumnDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.tableDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitTableDeclaration([NotNull] DaxParser.TableDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.functionDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFunctionDeclaration([NotNull] DaxParser.FunctionDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.visualShapeDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVisualShapeDefinition([NotNull] DaxParser.VisualShapeDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.visualShapeAxis"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVisualShapeAxis([NotNull] DaxParser.VisualShapeAxisContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.visualCalcKeywords"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVisualCalcKeywords([NotNull] DaxParser.VisualCalcKeywordsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.visualShapeGroupDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitVisualShapeGroupDefinition([NotNull] DaxParser.VisualShapeGroupDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.groupColumnList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitGroupColumnList([NotNull] DaxParser.GroupColumnListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.groupTotal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitGroupTotal([NotNull] DaxParser.GroupTotalContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.densifyDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDensifyDefinition([NotNull] DaxParser.DensifyDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlMeasureDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlMeasureDeclaration([NotNull] DaxParser.DdlMeasureDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlColumnDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlColumnDeclaration([NotNull] DaxParser.DdlColumnDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlTableDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlTableDeclaration([NotNull] DaxParser.DdlTableDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlFunctionDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlFunctionDeclaration([NotNull] DaxParser.DdlFunctionDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.columnDeclarationName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitColumnDeclarationName([NotNull] DaxParser.ColumnDeclarationNameContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlCalcGroupDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlCalcGroupDeclaration([NotNull] DaxParser.DdlCalcGroupDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlCalcItemDeclarations"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlCalcItemDeclarations([NotNull] DaxParser.DdlCalcItemDeclarationsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlCalcItemDeclaration"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlCalcItemDeclaration([NotNull] DaxParser.DdlCalcItemDeclarationContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.defineBlock"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDefineBlock([NotNull] DaxParser.DefineBlockContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.orderByExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrderByExpression([NotNull] DaxParser.OrderByExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.orderByBlock"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrderByBlock([NotNull] DaxParser.OrderByBlockContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.startAtBlock"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitStartAtBlock([NotNull] DaxParser.StartAtBlockContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.evaluateExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitEvaluateExpr([NotNull] DaxParser.EvaluateExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.queryExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitQueryExpr([NotNull] DaxParser.QueryExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParamType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParamType([NotNull] DaxParser.UdfParamTypeContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParamSubType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParamSubType([NotNull] DaxParser.UdfParamSubTypeContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParamEvalKind"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParamEvalKind([NotNull] DaxParser.UdfParamEvalKindContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParamSpec"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParamSpec([NotNull] DaxParser.UdfParamSpecContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParam([NotNull] DaxParser.UdfParamContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfParamList"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfParamList([NotNull] DaxParser.UdfParamListContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfExpr([NotNull] DaxParser.UdfExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.udfObjectExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitUdfObjectExpr([NotNull] DaxParser.UdfObjectExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.objectExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitObjectExpr([NotNull] DaxParser.ObjectExprContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlExprOrBlank"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlExprOrBlank([NotNull] DaxParser.DdlExprOrBlankContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyDetailRows"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyDetailRows([NotNull] DaxParser.DdlPropertyDetailRowsContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyFormatString"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyFormatString([NotNull] DaxParser.DdlPropertyFormatStringContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiStatusExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiStatusExpression([NotNull] DaxParser.DdlPropertyKpiStatusExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTrendExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTrendExpression([NotNull] DaxParser.DdlPropertyKpiTrendExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTargetExpression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTargetExpression([NotNull] DaxParser.DdlPropertyKpiTargetExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyDescription"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyDescription([NotNull] DaxParser.DdlPropertyDescriptionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyDisplayFolder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyDisplayFolder([NotNull] DaxParser.DdlPropertyDisplayFolderContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiStatusDescription"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiStatusDescription([NotNull] DaxParser.DdlPropertyKpiStatusDescriptionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiStatusGraphic"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiStatusGraphic([NotNull] DaxParser.DdlPropertyKpiStatusGraphicContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTrendDescription"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTrendDescription([NotNull] DaxParser.DdlPropertyKpiTrendDescriptionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTrendGraphic"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTrendGraphic([NotNull] DaxParser.DdlPropertyKpiTrendGraphicContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTargetDescription"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTargetDescription([NotNull] DaxParser.DdlPropertyKpiTargetDescriptionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyKpiTargetFormatString"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyKpiTargetFormatString([NotNull] DaxParser.DdlPropertyKpiTargetFormatStringContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyDataType"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyDataType([NotNull] DaxParser.DdlPropertyDataTypeContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyVisible"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyVisible([NotNull] DaxParser.DdlPropertyVisibleContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyPrecedence"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyPrecedence([NotNull] DaxParser.DdlPropertyPrecedenceContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlPropertyOrdinal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlPropertyOrdinal([NotNull] DaxParser.DdlPropertyOrdinalContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlProperty"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlProperty([NotNull] DaxParser.DdlPropertyContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlCalcItemProperty"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlCalcItemProperty([NotNull] DaxParser.DdlCalcItemPropertyContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlProperties"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlProperties([NotNull] DaxParser.DdlPropertiesContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlCalcItemProperties"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlCalcItemProperties([NotNull] DaxParser.DdlCalcItemPropertiesContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlObjDefinition"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlObjDefinition([NotNull] DaxParser.DdlObjDefinitionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="DaxParser.ddlExpr"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDdlExpr([NotNull] DaxParser.DdlExprContext context);
}
} // namespace Dax.Analyzer.Internal
