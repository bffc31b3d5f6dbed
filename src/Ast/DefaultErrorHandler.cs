/*
 * Collects the analyzer's diagnostics as DocumentMessage entries in a collection supplied by the
 * caller. DefaultErrorHandler formats each error or warning text and records its character span,
 * marks syntax errors, and attaches the metadata object or propagating reference when one is
 * given. HasError looks only at entries of type Error, so warnings never make it true.
 */
using Microsoft.AnalysisServices.Tabular;
using Dax.Analyzer.Util;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace Dax.Analyzer.Ast;

[EditorBrowsable(EditorBrowsableState.Never)]
public class DocumentMessage
{
    /// <summary>
    /// Equals and GetHashCode use only Message, FromChar, ToChar, Type and Hidden. Two messages
    /// that differ only in SyntaxError or in their attached objects are therefore treated as equal.
    /// </summary>
    public string Message { set; get; } = default!;

    public ReferencingObject? ReferencingObject { get; internal set; }

    public ReferencingObject? PropagatedFrom { get; internal set; }

    public MetadataObject? Object { get; internal set; }

    public int FromChar { set; get; }

    public int ToChar { set; get; }

    /// <summary>
    /// The span is inclusive: FromChar 3 and ToChar 5 give Length 3. Object errors store -1 for
    /// both ends, which gives Length 1.
    /// </summary>
    public int Length => ToChar - FromChar + 1;

    public MessageType Type { set; get; }

    public bool SyntaxError { set; get; }

    public bool Hidden { set; get; }

    [SuppressMessage("Style", "IDE0062:Make local function 'static'", Justification = "<Pending>")]
    public override bool Equals(object? obj)
    {
        return obj is DocumentMessage m
            && Message == m.Message && FromChar == m.FromChar && ToChar == m.ToChar
            && Type == m.Type && Hidden == m.Hidden;
    }

    /// <summary>
    /// Combines the same five fields that Equals compares, so equal messages always produce equal
    /// hash codes.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = -997706585;
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Message);
        hashCode = hashCode * -1521134295 + FromChar.GetHashCode();
        hashCode = hashCode * -1521134295 + ToChar.GetHashCode();
        hashCode = hashCode * -1521134295 + Type.GetHashCode();
        hashCode = hashCode * -1521134295 + Hidden.GetHashCode();
        return hashCode;
    }
}

internal class DefaultErrorHandler : ISemanticErrorHandler
{
    /// <summary>
    /// Owned by the caller: every message is appended to the collection passed in, so the caller
    /// sees new entries without any copy.
    /// </summary>
    private readonly ICollection<DocumentMessage> messages;

    public bool HasError => messages.Any(m => m.Type == MessageType.Error);

    public DefaultErrorHandler(ICollection<DocumentMessage> messageCollection)
        => messages = messageCollection;

    private void AddError(string errorMessage, int fromChar, int toChar, bool syntaxError, MetadataObject? metadataObject,
        ReferencingObject? propagatedFrom = null)
    {
        messages.Add(new DocumentMessage
        {
            Type = MessageType.Error,
            SyntaxError = syntaxError,
            Message = errorMessage,
            FromChar = fromChar,
            ToChar = toChar,
            Object = metadataObject,
            PropagatedFrom = propagatedFrom
        });
    }

    private void AddWarning(string warningMessage, int fromChar, int toChar)
    {
        messages.Add(new DocumentMessage
        {
            Type = MessageType.Warning,
            SyntaxError = false,
            Message = warningMessage,
            FromChar = fromChar,
            ToChar = toChar
        });
    }

    public void ObjectError(string errorMessage, MetadataObject metadataObject)
    {
        var objString = metadataObject is NamedMetadataObject nmo
            ? $"{metadataObject.ObjectType} {nmo.Name}"
            : metadataObject.ObjectType.ToString();
        // Object errors have no position in the expression text, so both character indexes are -1.
        AddError(string.Format(Strings.ErrorOnObject, objString, errorMessage), -1, -1, false, metadataObject);
    }

    /// <summary>
    /// string.Format runs only when arguments are supplied, so a message without arguments that
    /// contains literal braces does not throw FormatException.
    /// </summary>
    public void SyntaxError(string errorMessage, int fromChar, int toChar, params object?[] args)
        => AddError(args.Length == 0 ? errorMessage : string.Format(errorMessage, args), fromChar, toChar, true, null);

    public void SemanticError(string errorMessage, int fromChar, int toChar, params object?[] args)
        => AddError(args.Length == 0 ? errorMessage : string.Format(errorMessage, args), fromChar, toChar, false, null);

    public void PropagatedSemanticError(string errorMessage, ReferencingObject propagatedFrom, int fromChar, int toChar, params object?[] args)
        => AddError(args.Length == 0 ? errorMessage : string.Format(errorMessage, args), fromChar, toChar, false, null, propagatedFrom);

    public void SyntaxError(int line, int column, string offendingText)
        => AddError(string.Format(Strings.SyntaxErrorOnLineColumn, line, column, offendingText), -line, column, true, null);

    public void Warning(string warningMessage, int fromChar, int toChar, params object?[] args)
        => AddWarning(args.Length == 0 ? warningMessage : string.Format(warningMessage, args), fromChar, toChar);
}
