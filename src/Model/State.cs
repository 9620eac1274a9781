/*
 * One state read from JSON, where the keys stateId, abbrev and state map to the id, the
 * abbreviation and the name.
 */
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;
public class State
{
    [JsonProperty(PropertyName = "stateId")]
    public uint StateId { get; set; }

    [JsonProperty(PropertyName = "abbrev")]
    public string Abbreviation { get; set; }

    [JsonProperty(PropertyName = "state")]
    public string Name { get; set; }
}
