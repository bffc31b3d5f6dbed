/*
 * Newtonsoft.Json fills each tagged property from the one-letter key of a function's JSON entry;
 * the JsonIgnore properties are neither read nor written, so they keep their defaults until code
 * sets them.
 */
using Newtonsoft.Json;

namespace Dax.Analyzer.Util
{
    /// <summary>
    /// Metadata of a built-in DAX function, as read from the DaxFunctions resource and corrected by
    /// DaxMetadata.
    /// </summary>
    public class FunctionMetadata
    {
        [JsonProperty("n")]
        public string Name { get; set; }
        [JsonProperty("d")]
        public string Description { get; set; }
        [JsonProperty("c")]
        public string Category { get; set; }
        [JsonProperty("r")]
        public ReturnValue Returns { get; set; }
        /// <summary>
        /// A missing p key leaves this empty array rather than null, so an entry without parameters
        /// still gives a usable array.
        /// </summary>
        [JsonProperty("p")]
        public ParameterMetadata[] Parameters { get; set; } = [];
        /// <summary>
        /// Likewise, a missing a key keeps a fresh attributes object.
        /// </summary>
        [JsonProperty("a")]
        public FunctionAttributes Attributes { get; set; } = new();
        [JsonProperty("v")]
        public int AsVersion { get; set; }
        [JsonProperty("x")]
        public bool DaxExtension { get; set; }
        [JsonProperty("u")]
        public bool ValidAsUnquotedTableName { get; set; }

        [JsonIgnore]
        public DaxFunction Token { get; set; }
        [JsonIgnore]
        public bool HasOptionalParameters { get; set; }
        [JsonIgnore]
        public bool HasRepeatableParameters { get; set; }
        [JsonIgnore]
        public bool VisualCalculationOnly { get; set; }
        [JsonIgnore]
        public bool Deprecated { get; set; }
        [JsonIgnore]
        public bool NotRecommended { get; set; }
        [JsonIgnore]
        public bool HasError { get; set; }
    }
}
