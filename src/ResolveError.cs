namespace Dax.Analyzer;

/// <summary>
/// Conveys a notification that a given DAX expression could not be fully resolved to a function or variable
/// during Semantic Analysis. Includes a meaningful error message, 
/// </summary>
public readonly record struct ResolveError(string Message, ReferencingObject PropagatedFrom)
{
    /// <summary>
    /// The default value has a null Message, so HasError is false for None.
    /// </summary>
    public static ResolveError None => default;
    public bool HasError => Message is not null;

    /// <summary>
    /// Creates a ResolveError that was not propagated from a ReferencingObject,
    /// therefore the propety <see cref="PropagatedFrom"/> should be null
    /// </summary>
    public static ResolveError Root(string message) 
        => new ResolveError (message, null);
    /// <summary>
    /// Records the referenced object the error came from. Root leaves this as null.
    /// </summary>
    public static ResolveError Propagated(string message, ReferencingObject propagatedFrom)
        => new ResolveError(message, propagatedFrom);
}
