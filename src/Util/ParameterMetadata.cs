/*
 * Describes one function parameter, stored in JSON under one-letter keys; Localizable(false) marks
 * Name as text not to be translated, while Description carries no such mark.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Dax.Analyzer.Util
{
    public class ParameterMetadata
    {
        [JsonProperty("n"), Localizable(false)]
        public string Name { get; set; }
        [JsonProperty("d")]
        public string Description { get; set; }
        [JsonProperty("o")]
        public bool Optional { get; set; }
        [JsonProperty("p")]
        public bool Repeatable { get; set; }
        [JsonProperty("r")]
        public bool RowContext { get; set; }
        [JsonProperty("i")]
        public bool Iterator { get; set; }
    }
}
