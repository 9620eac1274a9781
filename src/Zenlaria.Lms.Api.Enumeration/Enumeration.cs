namespace Zenlaria.Lms.Api.Enumeration;

/// <summary>
/// Who is signed in; kept in local storage by name, so members may be added but not renamed.
/// </summary>
public enum UserKind
{
    NotSpecified,
    Employee,
    StorePersonnel,
    Applicant,
    System,
    Coborrower,
    ThirdParty,
    Token,
    Dealer,
    Borrower,
    Associate
}

/// <summary>
/// Card brand, numbered as the project's own V2 CardType; the second spellings are aliases of the same values.
/// </summary>
public enum CardType
{
    None = 0,
    MasterCard = 1,
    Visa = 2,
    AmericanExpress = 3,
    Discover = 4,
    Mastercard = MasterCard,
    Amex = AmericanExpress
}

/// <summary>
/// Language of offer texts; numbered from 1 like Model.PreferredLanguage.
/// </summary>
public enum LanguageType
{
    English = 1,
    Spanish = 2
}

/// <summary>
/// Loan class of an offer; zero is no class (an offer of unknown class keeps it). The short names
/// are aliases, and a Draw is taken on a line of credit.
/// </summary>
public enum LoanClassType
{
    PaydayLoan = 1,
    InstallmentLoan = 2,
    TitleLoan = 3,
    LineOfCredit = 4,
    Payday = PaydayLoan,
    Installment = InstallmentLoan,
    Title = TitleLoan,
    Draw = LineOfCredit
}

/// <summary>
/// Feature flag numbers for SystemProvider.GetFeatureFlag(int), which puts them in the URL; they
/// are int constants so they pass without a cast. 1 chooses the new offers page, 5 the Blazor portal.
/// </summary>
public static class SystemFlag
{
    public const int ApplicationOffers = 1;
    public const int FullApplication = 2;
    public const int UnifiedPrequal = 3;
    public const int NewCustomerPortal = 5;
}
