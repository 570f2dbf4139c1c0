/*
 * View description holding a name, a numeric rank and the IsByLayer flag.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ViewDto
    {
        [JsonProperty("IsByLayer")] public bool IsByLayer { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("Rank")] public int Rank { get; set; }
    }
}
