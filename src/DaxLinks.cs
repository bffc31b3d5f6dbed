/*
 * The list of links recorded for one referenced object.
 */
namespace Dax.Analyzer;

public class DaxLinks : List<DaxLink>
{

}
