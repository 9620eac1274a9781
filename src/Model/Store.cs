/*
 * One store read from JSON, where camel-case keys map to its id, its number and name, and its
 * state's id, abbreviation and name.
 */
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;
public class Store
{
	[JsonProperty(PropertyName = "storeId")]
	public uint StoreId { get; set; }

	[JsonProperty(PropertyName = "storeNum")]
	public uint StoreNum { get; set; }

	[JsonProperty(PropertyName = "storeName")]
	public string StoreName { get; set; }

	[JsonProperty(PropertyName = "stateId")]
	public uint StateId { get; set; }

	[JsonProperty(PropertyName = "stateAbbrev")]
	public string StateAbbrev { get; set; }

	[JsonProperty(PropertyName = "stateName")]
	public string StateName { get; set; }
}
