/*
 * Receives a vehicle record deserialized by Json.NET, where each JsonProperty attribute names the
 * snake_case key that fills the PascalCase property beside it. Every field is a string, including
 * years, prices and counts, so callers parse whatever they need as numbers. The value fields come
 * in repeating families: tiered value kinds, each with a base_ twin, and residual columns for
 * fixed month terms. Mileage_adj_, ad_adj_ and reg_adj_ variants of those follow, and descriptive
 * specifications come last.
 */
using Newtonsoft.Json;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class VehicleResponseModel
{
    /// <summary>
    /// Json.NET reads and writes the attribute string, not the C# name, as the key. A property can
    /// be renamed freely, but editing the string changes which JSON key fills it.
    /// </summary>
    [JsonProperty("country")] public string Country { get; set; }
    
    [JsonProperty("frequency")] public string Frequency { get; set; }

    /// <summary>
    /// Year arrives as a string, so a caller that needs a number must parse it and handle an empty
    /// value. When the key is absent from the JSON, the property stays null.
    /// </summary>
    [JsonProperty("year")] public string Year { get; set; }

    [JsonProperty("make")] public string Make { get; set; }
    
    [JsonProperty("model")] public string Model { get; set; }
    
    [JsonProperty("series")] public string Series { get; set; }
    
    [JsonProperty("style")] public string Style { get; set; }
    
    /// <summary>
    /// vin_year is a separate key from year, and nothing here reconciles the two.
    /// </summary>
    [JsonProperty("vin_year")] public string VinYear { get; set; }
    
    /// <summary>
    /// Each tier key is followed by a base_ key for the same tier, giving two strings per tier, for
    /// example whole_xclean and base_whole_xclean.
    /// </summary>
    [JsonProperty("whole_xclean")] public string WholeXclean { get; set; }
    
    [JsonProperty("base_whole_xclean")] public string BaseWholeXclean { get; set; }
    
    [JsonProperty("whole_clean")] public string WholeClean { get; set; }
    
    [JsonProperty("base_whole_clean")] public string BaseWholeClean { get; set; }
    
    [JsonProperty("whole_avg")] public string WholeAvg { get; set; }
    
    [JsonProperty("base_whole_avg")] public string BaseWholeAvg { get; set; }
    
    [JsonProperty("whole_rough")] public string WholeRough { get; set; }
    
    [JsonProperty("base_whole_rough")] public string BaseWholeRough { get; set; }
    
    [JsonProperty("retail_xclean")] public string RetailXclean { get; set; }
    
    [JsonProperty("base_retail_xclean")] public string BaseRetailXclean { get; set; }
    
    [JsonProperty("retail_clean")] public string RetailClean { get; set; }
    
    [JsonProperty("base_retail_clean")] public string BaseRetailClean { get; set; }
    
    [JsonProperty("retail_avg")] public string RetailAvg { get; set; }
    
    [JsonProperty("base_retail_avg")] public string BaseRetailAvg { get; set; }
    
    [JsonProperty("retail_rough")] public string RetailRough { get; set; }
    
    [JsonProperty("base_retail_rough")] public string BaseRetailRough { get; set; }
    
    /// <summary>
    /// whole_ and retail_ each have four tiers (xclean, clean, avg, rough), while tradein_ has only
    /// three, with no xclean key.
    /// </summary>
    [JsonProperty("tradein_clean")] public string TradeinClean { get; set; }
    
    [JsonProperty("base_tradein_clean")] public string BaseTradeinClean { get; set; }
    
    [JsonProperty("tradein_avg")] public string TradeinAvg { get; set; }
    
    [JsonProperty("base_tradein_avg")] public string BaseTradeinAvg { get; set; }
    
    [JsonProperty("tradein_rough")] public string TradeinRough { get; set; }
    
    [JsonProperty("base_tradein_rough")] public string BaseTradeinRough { get; set; }
    
    /// <summary>
    /// finadv is a single value with a base_finadv twin. Further down it also has its own
    /// mileage_adj_, ad_adj_ and reg_adj_ variants.
    /// </summary>
    [JsonProperty("finadv")] public string Finadv { get; set; }
    
    [JsonProperty("base_finadv")] public string BaseFinadv { get; set; }
    
    /// <summary>
    /// Residual keys cover eight terms, 12, 24, 30, 36, 42, 48, 60 and 72, each with a base_ twin.
    /// The same eight appear again under mileage_adj_ and ad_adj_.
    /// </summary>
    [JsonProperty("resid12")] public string Resid12 { get; set; }
    
    [JsonProperty("base_resid12")] public string BaseResid12 { get; set; }
    
    [JsonProperty("resid24")] public string Resid24 { get; set; }
    
    [JsonProperty("base_resid24")] public string BaseResid24 { get; set; }
    
    [JsonProperty("resid30")] public string Resid30 { get; set; }
    
    [JsonProperty("base_resid30")] public string BaseResid30 { get; set; }
    
    [JsonProperty("resid36")] public string Resid36 { get; set; }
    
    [JsonProperty("base_resid36")] public string BaseResid36 { get; set; }
    
    [JsonProperty("resid42")] public string Resid42 { get; set; }
    
    [JsonProperty("base_resid42")] public string BaseResid42 { get; set; }
    
    [JsonProperty("resid48")] public string Resid48 { get; set; }
    
    [JsonProperty("base_resid48")] public string BaseResid48 { get; set; }
    
    [JsonProperty("resid60")] public string Resid60 { get; set; }
    
    [JsonProperty("base_resid60")] public string BaseResid60 { get; set; }
    
    [JsonProperty("resid72")] public string Resid72 { get; set; }
    
    [JsonProperty("base_resid72")] public string BaseResid72 { get; set; }
    
    /// <summary>
    /// Region columns run from region2 to region6; this model has no region1 key.
    /// </summary>
    [JsonProperty("region2")] public string Region2 { get; set; }
    
    [JsonProperty("region3")] public string Region3 { get; set; }
    
    [JsonProperty("region4")] public string Region4 { get; set; }
    
    [JsonProperty("region5")] public string Region5 { get; set; }
    
    [JsonProperty("region6")] public string Region6 { get; set; }
    
    [JsonProperty("group_number")] public string GroupNumber { get; set; }
    
    /// <summary>
    /// msrp and the tier values are strings, so comparing them without parsing first is a text
    /// comparison: "9000" sorts after "10000".
    /// </summary>
    [JsonProperty("msrp")] public string Msrp { get; set; }
    
    [JsonProperty("ert")] public string Ert { get; set; }
    
    [JsonProperty("mileage_category")] public string MileageCategory { get; set; }
    
    /// <summary>
    /// actualdate is kept as an unparsed string, so its format is whatever the source sends.
    /// </summary>
    [JsonProperty("actualdate")] public string Actualdate { get; set; }
    
    /// <summary>
    /// full_vin, full_uvc and uvc are three separate keys, and none is derived from another here.
    /// </summary>
    [JsonProperty("full_vin")] public string FullVin { get; set; }
    
    [JsonProperty("full_uvc")] public string FullUvc { get; set; }
    
    [JsonProperty("uvc")] public string Uvc { get; set; }
    
    [JsonProperty("model_number")] public string ModelNumber { get; set; }
    
    [JsonProperty("veh_class")] public string VehClass { get; set; }
    
    [JsonProperty("wheel_base")] public string WheelBase { get; set; }
    
    /// <summary>
    /// base_hp shares the base_ prefix but has no un-prefixed hp key to pair with, unlike the value
    /// twins above.
    /// </summary>
    [JsonProperty("base_hp")] public string BaseHp { get; set; }
    
    [JsonProperty("taxable_hp")] public string TaxableHp { get; set; }
    
    [JsonProperty("gvw")] public string Gvw { get; set; }
    
    [JsonProperty("cylinders")] public string Cylinders { get; set; }
    
    [JsonProperty("fuel_type")] public string FuelType { get; set; }
    
    [JsonProperty("tire_size")] public string TireSize { get; set; }
    
    [JsonProperty("engine")] public string Engine { get; set; }
    
    [JsonProperty("transmission")] public string Transmission { get; set; }
    
    [JsonProperty("drivetrain")] public string Drivetrain { get; set; }
    
    /// <summary>
    /// Adjustment keys put a prefix in front of the tier names. mileage_adj_, ad_adj_ and reg_adj_
    /// each give four whole_ keys, four retail_ keys and three tradein_ keys, matching the tiers
    /// above, and none of them has a base_ twin.
    /// </summary>
    [JsonProperty("mileage_adj_whole_xclean")] public string MileageAdjWholeXclean { get; set; }
    
    [JsonProperty("mileage_adj_whole_clean")] public string MileageAdjWholeClean { get; set; }
    
    [JsonProperty("mileage_adj_whole_avg")] public string MileageAdjWholeAvg { get; set; }
    
    [JsonProperty("mileage_adj_whole_rough")] public string MileageAdjWholeRough { get; set; }
    
    [JsonProperty("ad_adj_whole_xclean")] public string AdAdjWholeXclean { get; set; }
    
    [JsonProperty("ad_adj_whole_clean")] public string AdAdjWholeClean { get; set; }
    
    [JsonProperty("ad_adj_whole_avg")] public string AdAdjWholeAvg { get; set; }
    
    [JsonProperty("ad_adj_whole_rough")] public string AdAdjWholeRough { get; set; }
    
    [JsonProperty("reg_adj_whole_xclean")] public string RegAdjWholeXclean { get; set; }
    
    [JsonProperty("reg_adj_whole_clean")] public string RegAdjWholeClean { get; set; }
    
    [JsonProperty("reg_adj_whole_avg")] public string RegAdjWholeAvg { get; set; }
    
    [JsonProperty("reg_adj_whole_rough")] public string RegAdjWholeRough { get; set; }
    
    [JsonProperty("mileage_adj_retail_xclean")] public string MileageAdjRetailXclean { get; set; }
    
    [JsonProperty("mileage_adj_retail_clean")] public string MileageAdjRetailClean { get; set; }
    
    [JsonProperty("mileage_adj_retail_avg")] public string MileageAdjRetailAvg { get; set; }
    
    [JsonProperty("mileage_adj_retail_rough")] public string MileageAdjRetailRough { get; set; }
    
    [JsonProperty("ad_adj_retail_xclean")] public string AdAdjRetailXclean { get; set; }
    
    [JsonProperty("ad_adj_retail_clean")] public string AdAdjRetailClean { get; set; }
    
    [JsonProperty("ad_adj_retail_avg")] public string AdAdjRetailAvg { get; set; }
    
    [JsonProperty("ad_adj_retail_rough")] public string AdAdjRetailRough { get; set; }
    
    [JsonProperty("reg_adj_retail_xclean")] public string RegAdjRetailXclean { get; set; }
    
    [JsonProperty("reg_adj_retail_clean")] public string RegAdjRetailClean { get; set; }
    
    [JsonProperty("reg_adj_retail_avg")] public string RegAdjRetailAvg { get; set; }
    
    [JsonProperty("reg_adj_retail_rough")] public string RegAdjRetailRough { get; set; }
    
    /// <summary>
    /// Like the plain tradein_ keys, the trade-in adjustments stop at clean and have no xclean
    /// variant.
    /// </summary>
    [JsonProperty("mileage_adj_tradein_clean")] public string MileageAdjTradeinClean { get; set; }
    
    [JsonProperty("mileage_adj_tradein_avg")] public string MileageAdjTradeinAvg { get; set; }
    
    [JsonProperty("mileage_adj_tradein_rough")] public string MileageAdjTradeinRough { get; set; }
    
    [JsonProperty("ad_adj_tradein_clean")] public string AdAdjTradeinClean { get; set; }
    
    [JsonProperty("ad_adj_tradein_avg")] public string AdAdjTradeinAvg { get; set; }
    
    [JsonProperty("ad_adj_tradein_rough")] public string AdAdjTradeinRough { get; set; }
    
    [JsonProperty("reg_adj_tradein_clean")] public string RegAdjTradeinClean { get; set; }
    
    [JsonProperty("reg_adj_tradein_avg")] public string RegAdjTradeinAvg { get; set; }
    
    [JsonProperty("reg_adj_tradein_rough")] public string RegAdjTradeinRough { get; set; }
    
    [JsonProperty("mileage_adj_finadv")] public string MileageAdjFinadv { get; set; }
    
    [JsonProperty("ad_adj_finadv")] public string AdAdjFinadv { get; set; }
    
    [JsonProperty("reg_adj_finadv")] public string RegAdjFinadv { get; set; }
    
    [JsonProperty("mileage_adj_resid12")] public string MileageAdjResid12 { get; set; }
    
    [JsonProperty("mileage_adj_resid24")] public string MileageAdjResid24 { get; set; }
    
    [JsonProperty("mileage_adj_resid30")] public string MileageAdjResid30 { get; set; }
    
    [JsonProperty("mileage_adj_resid36")] public string MileageAdjResid36 { get; set; }
    
    [JsonProperty("mileage_adj_resid42")] public string MileageAdjResid42 { get; set; }
    
    [JsonProperty("mileage_adj_resid48")] public string MileageAdjResid48 { get; set; }
    
    [JsonProperty("mileage_adj_resid60")] public string MileageAdjResid60 { get; set; }
    
    [JsonProperty("mileage_adj_resid72")] public string MileageAdjResid72 { get; set; }
    
    /// <summary>
    /// The residual block ends with ad_adj_resid72. There are no reg_adj_resid keys, so a caller
    /// looking for a reg_adj_ residual finds none here.
    /// </summary>
    [JsonProperty("ad_adj_resid12")] public string AdAdjResid12 { get; set; }
    
    [JsonProperty("ad_adj_resid24")] public string AdAdjResid24 { get; set; }
    
    [JsonProperty("ad_adj_resid30")] public string AdAdjResid30 { get; set; }
    
    [JsonProperty("ad_adj_resid36")] public string AdAdjResid36 { get; set; }
    
    [JsonProperty("ad_adj_resid42")] public string AdAdjResid42 { get; set; }
    
    [JsonProperty("ad_adj_resid48")] public string AdAdjResid48 { get; set; }
    
    [JsonProperty("ad_adj_resid60")] public string AdAdjResid60 { get; set; }
    
    [JsonProperty("ad_adj_resid72")] public string AdAdjResid72 { get; set; }
    
    /// <summary>
    /// end_of_term_value is a single string with no base_ twin and no adjustment variants.
    /// </summary>
    [JsonProperty("end_of_term_value")] public string EndOfTermValue { get; set; }
    
    /// <summary>
    /// bbr_score and bbf_rating are separate keys, and each fills only its own property.
    /// </summary>
    [JsonProperty("bbr_score")] public string BbrScore { get; set; }
    
    [JsonProperty("bbf_rating")] public string BbfRating { get; set; }
    
    /// <summary>
    /// City and highway fuel economy arrive as strings, so averaging them needs both parsed first:
    /// "20" and "30" give 25.
    /// </summary>
    [JsonProperty("city_fuel_econ")] public string CityFuelEcon { get; set; }
    
    [JsonProperty("hwy_fuel_econ")] public string HwyFuelEcon { get; set; }
    
    [JsonProperty("fuel_cap")] public string FuelCap { get; set; }
    
    [JsonProperty("seat_cap")] public string SeatCap { get; set; }
    
    [JsonProperty("fuel_del")] public string FuelDel { get; set; }
    
    [JsonProperty("oil_cap")] public string OilCap { get; set; }
    
    [JsonProperty("torque")] public string Torque { get; set; }
    
    [JsonProperty("ext_doors")] public string ExtDoors { get; set; }
    
    [JsonProperty("airbags")] public string Airbags { get; set; }
    
    [JsonProperty("anti_corrosion")] public string AntiCorrosion { get; set; }
    
    [JsonProperty("basic_warranty")] public string BasicWarranty { get; set; }
    
    [JsonProperty("powertrain")] public string Powertrain { get; set; }
    
    [JsonProperty("eng_displacement")] public string EngDisplacement { get; set; }
    
    /// <summary>
    /// first_values_flag is a string, not a bool, so a caller must decide which text values count
    /// as set.
    /// </summary>
    [JsonProperty("first_values_flag")] public string FirstValuesFlag { get; set; }
    
    /// <summary>
    /// ext_veh_class_code and ext_veh_class_name come as a pair, separate from veh_class above, and
    /// nothing here links the code to the name.
    /// </summary>
    [JsonProperty("ext_veh_class_code")] public string ExtVehClassCode { get; set; }
    
    [JsonProperty("ext_veh_class_name")] public string ExtVehClassName { get; set; }
    
}
