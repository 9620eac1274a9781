using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Shared.Api.Models.LoanModel.AncillaryProducts;

/// <summary>
/// Asks for the ancillary products offered with a loan model and amount.
/// </summary>
public class AncillaryProductsOfferRequest
{
    public uint LoanModelId { get; set; }
    public decimal LoanAmount { get; set; }
    public LanguageType LanguageType { get; set; }
}

/// <summary>
/// The offer of ancillary products; the texts are HTML.
/// </summary>
public class AncillaryProductsOfferResponse
{
    public string HeaderText { get; set; }
    public string DescriptionText { get; set; }
    public string DisclaimerText { get; set; }
    public AncillaryProduct[] Products { get; set; }
}

/// <summary>
/// An ancillary product and its fee choices; the texts are HTML.
/// </summary>
public class AncillaryProduct
{
    public string HeaderText { get; set; }
    public string DescriptionText { get; set; }
    public string VideoUrl { get; set; }
    public string Testimonial1 { get; set; }
    public string Testimonial2 { get; set; }
    public string DisclaimerText { get; set; }
    public List<AncillaryProductFee> Fees { get; set; }
}

/// <summary>
/// One fee choice of a product; IsSelected null means not yet answered.
/// </summary>
public class AncillaryProductFee
{
    public uint Id { get; set; }
    public string Name { get; set; }
    public bool? IsSelected { get; set; }
    public decimal CostPerInstallment { get; set; }
}

public class AncillaryProductRequest
{
}
