using Zenlaria.Lms.Api.Enumeration;

namespace Zenlaria.Shared.Api.Models.CustomerPortal.Customer;

/// <summary>
/// The signed-in customer and the cards on record.
/// </summary>
public class CustomerProfile
{
    public int CustomerId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public List<CustomerCreditCard> Cards { get; set; }
}

/// <summary>
/// A card on the customer's record, shown masked.
/// </summary>
public class CustomerCreditCard
{
    public CardType CardType { get; set; }
    public string AccountNumberMasked { get; set; }
    public int ExpirationMonth { get; set; }
    public int ExpirationYear { get; set; }
}

public class CustomerDocument
{
}

public class CustomerSearchRequest
{
}

public class CustomerRegistration
{
}
