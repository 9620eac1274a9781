/*
 * Reads a resolved store location and an explanation from JSON, and a missing key leaves 0 or
 * null.
 */
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;
public class ResolvedStoreResult
{
	[JsonProperty("resolvedStoreLocation", Required = Required.Default)]
	public uint ResolvedStoreLocation { get; set; }

	[JsonProperty("explanation", Required = Required.Default)]
	public string Explanation { get; set; }
}
