using System.Text.Json.Serialization;

namespace Zenlaria.Shared.Api.Models.Finix;

/// <summary>
/// An error from the Finix form, in Finix's shape ({"total", "_embedded": {"errors": [{"message"}]}});
/// read with System.Text.Json.
/// </summary>
public class FinixErrorResponse
{
    [JsonPropertyName("total")] public int Total { get; set; }
    [JsonPropertyName("_embedded")] public FinixErrorList Embedded { get; set; }
}

public class FinixErrorList
{
    [JsonPropertyName("errors")] public List<FinixError> Errors { get; set; }
}

public class FinixError
{
    [JsonPropertyName("message")] public string Message { get; set; }
}
