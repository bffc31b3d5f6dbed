using Antlr4.Runtime;

namespace Dax.Analyzer.Internal;

/// <summary>A recognition error whose message is reported as it is.</summary>
public class CustomRecognitionException(string message, IRecognizer recognizer, IIntStream input, ParserRuleContext ctx)
    : RecognitionException(message, recognizer, input, ctx);
