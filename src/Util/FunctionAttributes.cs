/*
 * Holds four yes/no flags describing a function, read and written by Newtonsoft.Json under
 * one-letter keys; a flag missing from the JSON stays false.
 */
using Newtonsoft.Json;

namespace Dax.Analyzer.Util
{
    public class FunctionAttributes
    {
        [JsonProperty("d")]
        public bool Deprecated { get; set; }
        [JsonProperty("n")]
        public bool NotRecommended { get; set; }
        [JsonProperty("t")]
        public bool ContextTransition { get; set; }
        [JsonProperty("c")]
        public bool CalculateModifier { get; set; }
    }
}
