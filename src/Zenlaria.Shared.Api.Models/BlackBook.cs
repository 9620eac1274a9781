using Newtonsoft.Json;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Shared.Api.Models.BlackBook;

/// <summary>
/// Query of a BlackBook lookup; sent as query parameters, nulls left out.
/// </summary>
public class BlackBookLookupRequest
{
    public string Vin { get; set; }
    public VehicleType Type { get; set; }
    public uint StoreId { get; set; }
    public uint? StateId { get; set; }
    public int? Mileage { get; set; }
}

/// <summary>
/// What BlackBook knows of a vehicle: names, years, value and the mileage adjustment table.
/// </summary>
public class BlackBookAggregateResult
{
    public List<string> Makes { get; set; }
    public List<string> Models { get; set; }
    public List<int> Years { get; set; }
    public decimal EstimatedValue { get; set; }
    public List<VehicleMileage> VehicleMileages { get; set; }
}

/// <summary>
/// One mileage bracket; every property carries [JsonProperty], whose name the estimate code looks up.
/// </summary>
public class VehicleMileage
{
    [JsonProperty("beginrange")] public string Beginrange { get; set; }
    [JsonProperty("endrange")] public string Endrange { get; set; }
    [JsonProperty("extraclean")] public string ExtraClean { get; set; }
    [JsonProperty("clean")] public string Clean { get; set; }
    [JsonProperty("average")] public string Average { get; set; }
}
