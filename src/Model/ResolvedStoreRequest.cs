/*
 * Carries one selected store location for Newtonsoft.Json, and Required.Default lets the key be
 * absent.
 */
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;
public class ResolvedStoreRequest
{
	[JsonProperty("SelectedStoreLocation", Required = Required.Default)]
	public uint SelectedStoreLocation { get; set; }
}
