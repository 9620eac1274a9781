// Namespaces the code imports but takes no type from; an empty declaration is enough for the usings.
namespace Zenlaria.Shared.Api.Models.Client { }
namespace Zenlaria.Shared.Api.Models.Agreements { }
namespace Zenlaria.Shared.Api.Models.CardProcessing.Exceptions { }
namespace Zenlaria.Shared.Api.Enumeration.LoanTerm { }
namespace Zenlaria.Shared.Api.Enumeration.Offer { }
