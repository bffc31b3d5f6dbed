/*
 * An immutable tally pairing a referenced object with its counts of direct and indirect
 * references.
 */
namespace Dax.Analyzer;

public class ReferenceStatistics
{
    public object Object { get; private set; }
    public int DirectReferences { get; private set; }
    public int IndirectReferences { get; private set; }

    public ReferenceStatistics(object obj, int directReferences, int indirectReferences)
    {
        this.Object = obj;
        this.DirectReferences = directReferences;
        this.IndirectReferences = indirectReferences;
    }
}
