/*
 * Lets the user pick a loan amount held by OffersService, either from a list of allowed amounts or
 * typed into a textbox that is checked against min/max ranges. On start it subscribes to the
 * service's loan-model and funding-method events and runs Configure, which copies the service
 * values into fields and chooses the input mode. Each event re-runs Configure and re-renders. Each
 * amount change records validity on the service, sends the amount through UpdateLoanAmount and
 * keeps the returned value, and Dispose detaches both handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Telerik.Blazor.Components;
using Zenlaria.App.Components.Helper;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Enumeration.LoanTerm;
using Zenlaria.Shared.Api.Enumeration.Offer;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers;

public partial class AmountSelector : ComponentBase, IDisposable
{
    [Parameter]
    public EventCallback<bool> EnterPressed { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private OffersService OffersService { get; set; }

    [Inject]
    private IStringLocalizer<OffersStrings> OffersStrings { get; set; }
    [Inject]
    private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }



    private bool display;
    private decimal loanAmount;
    private decimal minAmount;
    private decimal maxAmount;
    private List<decimal> amounts = new List<decimal>();
    private List<MinMaxRange> ranges = new List<MinMaxRange>();
    private bool isUniform;
    private decimal stepSize;
    private bool showTextbox;
    private List<DdlDecimal> ddl;
    private AvailableLoanModel selectedLoanModel;

    protected override async Task OnInitializedAsync()
    {
        // These handlers are removed in Dispose; both events lead to the same Configure-and-render
        // path.
        OffersService.OnLoanModelChanged += OnParentChanges;
        OffersService.OnFundingMethodChanged += OnParentChanges;
        Configure();
        display = true;
    }

    private async Task LoanAmountChanged(decimal amount)
    {
        OffersService.SetIsValidAmount(true);

        // A zero amount is treated as a request for the maximum, so 0 becomes maxAmount before
        // validation.
        if (amount == 0) { amount = maxAmount; }
        if (showTextbox)
        {
            // In textbox mode the amount starts invalid and becomes valid if it lies inside any
            // range, bounds included. For example, with ranges 500–1000 and 2000–3000, 1500 stays
            // invalid and 2000 is valid. The update below is sent either way.
            OffersService.SetIsValidAmount(false);

            foreach (var range in ranges)
            {
                if (amount >= range.Minimum && amount <= range.Maximum)
                {
                    OffersService.SetIsValidAmount(true);
                }
            }
        }

        var updatedLoanAmount = await OffersService.UpdateLoanAmount(amount);
        // The field takes the value the service returns rather than the typed amount.
        loanAmount = updatedLoanAmount.Value;
        StateHasChanged();
    }

    private async Task EnterButtonPressed()
    {
        // Re-runs validation and the service update on the current amount before the parent hears
        // about Enter.
        await LoanAmountChanged(loanAmount);
        await EnterPressed.InvokeAsync(true);
    }

    private void Configure()
    {
        showTextbox = false;

        // When the service has no LoanAmount, the fields keep their previous values. When it does
        // have one, MinAmount and MaxAmount are read with .Value as well.
        if (OffersService.LoanAmount is not null)
        {
            selectedLoanModel = OffersService.SelectedLoanModel;
            loanAmount = OffersService.LoanAmount.Value;
            minAmount = OffersService.MinAmount.Value;
            maxAmount = OffersService.MaxAmount.Value;
            amounts = OffersService.Amounts;
            ranges = OffersService.Ranges; ;
        }


        if (amounts != null && amounts.Count() > 0)
        {
            if (amounts.Count() == 1)
            {
                isUniform = false;
                ddl = new List<DdlDecimal>() { new() { Id = amounts[0], Type = string.Format("{0:0.00}", amounts[0]) } };
                return;
            }

            isUniform = true;
            // For example, amounts 100, 200, 300 give stepSize 100 and stay uniform. Amounts 100,
            // 200, 350 fail at the third entry, and the loop stops there.
            stepSize = amounts[1] - amounts[0];

            for (int i = 1; isUniform && i < amounts.Count(); i++) { isUniform = isUniform && amounts[i] - amounts[i - 1] == stepSize; }

            if (!isUniform)
            {
                ddl = new List<DdlDecimal>();
                foreach (var amount in amounts)
                {
                    // Non-uniform lists get one entry per amount with no decimals, unlike the
                    // two-decimal text used for a single amount.
                    var decimalToAdd = new DdlDecimal() { Id = amount, Type = string.Format("{0:0}", amount)};
                    ddl.Add(decimalToAdd);
                }
            }
        }
        else if (ranges != null && ranges.Count() > 0)
        {
            showTextbox  = true;
        }
        else { NavigationManager.NavigateTo("errors/no-amounts-or-ranges"); }
    }

    private void OnParentChanges(object sender, EventArgs ev)
    {
        Configure();
        StateHasChanged();
    }

    public void Dispose()
    {
        OffersService.OnLoanModelChanged -= OnParentChanges;
        OffersService.OnFundingMethodChanged -= OnParentChanges;
    }
}
