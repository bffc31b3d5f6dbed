/*
 * Supplies the marker type the compiler needs for init accessors and records on older target
 * frameworks.
 */
namespace System.Runtime.CompilerServices;

internal class IsExternalInit
{
}
