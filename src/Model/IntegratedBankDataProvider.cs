/*
 * External bank data services. None = 0 is the default when no provider is chosen.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum IntegratedBankDataProvider
{
    [Description( "None" )]
    None = 0,
    [Description( "Plaid" )]
    Plaid = 1,
    [Description( "Decision Logic" )]
    DecisionLogic = 2
}
