/*
 * Holds a process-wide UseCache switch, off by default.
 */
using Dax.Analyzer.Internal;

namespace Dax.Analyzer;
public static class GlobalConfig
{
    public static bool UseCache { get; set; } = false;
}
