namespace Zenlaria.Lms.Api.Enumeration.Rules;

/// <summary>
/// System rules; the number goes into the rule URL and the posted rule list, and names end in
/// their number where the code relies on it.
/// </summary>
public enum Rule
{
    LMS_VEHICLE_BLACKBOOK_USE_API = 1,
    LMS_VEHICLE_BLACKBOOK_OWN_API_AVAILABLE,
    LMS_VEHICLE_OWN_API_MANUAL_ENTRY,
    LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE,
    LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE_COMMERCIAL,
    SetLOC_Draw_To_Loan_Amount_or_Minimum_Draw_Amount_1408 = 1408
}
