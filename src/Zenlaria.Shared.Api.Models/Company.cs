namespace Zenlaria.Shared.Api.Models.Company;

/// <summary>
/// The company's card processor and its settings (e.g. "Application Id", "Sandbox", "MerchantId").
/// </summary>
public class CreditCardProcessorSettingsResponse
{
    public string ProviderName { get; set; }
    public string FundingName { get; set; }
    public string ApiBaseUrl { get; set; }
    public string AuthorizationToken { get; set; }
    public string Username { get; set; }
    public uint StoreNumber { get; set; }
    public List<CreditCardProcessorSetting> SettingList { get; set; }
}

public class CreditCardProcessorSetting
{
    public string SettingName { get; set; }
    public string Value { get; set; }
}
