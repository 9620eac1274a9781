/*
 * Renders the Plaid connect button inside a column div only when the bank section shows its
 * instant-verification option and the chosen provider is Plaid; otherwise it renders nothing. The
 * option's label is passed on as the button label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ExternalBanking.Plaid;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ExternalBanking;

public class ConnectToExternalBank : ComponentBase
{
    [Parameter]
    public IntegratedBankDataProvider BankDataProvider { get; set; }

    [Parameter]
    public BankSectionConfiguration FieldConfiguration { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // FieldConfiguration is dereferenced at once, so the component must receive it before it
        // first renders.
        if (FieldConfiguration.UseInstantVerificationOption.IsVisible && BankDataProvider == IntegratedBankDataProvider.Plaid)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "col-auto");
            // Blazor diffs the render tree by these sequence numbers, so they must stay constant,
            // literal values.
            __builder.OpenComponent<PlaidLink>(2);
            __builder.AddComponentParameter(3, "ButtonLabel", (object)FieldConfiguration.UseInstantVerificationOption.Label);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
