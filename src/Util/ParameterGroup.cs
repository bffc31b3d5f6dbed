/*
 * Bundles parameter descriptions with group-level optional and repeatable flags; the constructor
 * and setters are internal, so only this assembly builds or changes a group.
 */
namespace Dax.Analyzer.Util
{
    public class ParameterGroup
    {
        public Util.ParameterMetadata[] Parameters { get; internal set; }

        public bool Optional { get; internal set; }

        public bool Repeatable { get; internal set; }

        internal ParameterGroup(bool groupOptional, bool repeatable, params ParameterMetadata[] parameters)
        {
            this.Optional = groupOptional;
            this.Repeatable = repeatable;
            this.Parameters = parameters;
        }
    }
}
