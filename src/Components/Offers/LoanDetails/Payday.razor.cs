/*
 * Shows payday loan details, keeping a loan amount and a repayment total in step with the offers
 * service. OnInitializedAsync subscribes OnParentChanges to three service events, fills the
 * figures through Configure, then builds the support contact text. Each later loan model, funding
 * method or loan values change re-runs Configure and re-renders. Dispose removes the same three
 * handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers.LoanDetails;

public partial class Payday : ComponentBase, IDisposable
{
    #region Fields

    /// <summary>
    /// Turns true only at the end of OnInitializedAsync, after the loan figures and support text
    /// are ready.
    /// </summary>
    private bool display;
    private LoanValues loanValues = null!;
    private decimal? loanAmount;
    private decimal repaymentAmount;
    private (string SupportPhone, string SupportEmail, string SupportUrl) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);
    private string ContactSupport = string.Empty;

    #endregion

    #region Initialization

    /// <summary>
    /// Offers string localizer.
    /// </summary>
    [Inject] private IStringLocalizer<OffersStrings> OffersStrings { get; set; } = null!;

    /// <summary>
    /// Gets or sets the misc string localizer.
    /// </summary>
    [Inject] private IStringLocalizer<MiscStrings> MiscStrings { get; set; } = null!;

    /// <summary>
    /// Gets or sets the offers service.
    /// </summary>
    [Inject] private OffersService OffersService { get; set; } = null!;

    /// <summary>
    /// Gets or sets the company configuration provider.
    /// </summary>
    [Inject] private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; } = null!;

    public void Dispose()
    {
        // Without these removals the service's events would keep a reference to this component and
        // call OnParentChanges after it is gone.
        OffersService.OnLoanModelChanged -= OnParentChanges;
        OffersService.OnFundingMethodChanged -= OnParentChanges;
        OffersService.OnLoanValuesChanged -= OnParentChanges;
    }

    protected override async Task OnInitializedAsync()
    {
        OffersService.OnLoanModelChanged += OnParentChanges;
        OffersService.OnFundingMethodChanged += OnParentChanges;
        OffersService.OnLoanValuesChanged += OnParentChanges;

        // Runs before the first await, so the loan figures are set before the support lookup
        // yields.
        Configure();

        supportNumberOrUrl = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId!.Value, CancellationToken.None);
        // The format depends on which of phone and email are non-blank, and the no-URL message is
        // used when both are blank. The URL part of the tuple is not read here.
        if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportPhone) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportEmail))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support_Email"], supportNumberOrUrl.SupportPhone, supportNumberOrUrl.SupportEmail);
        }
        else if (!string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportPhone) && string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportEmail))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support"], supportNumberOrUrl.SupportPhone);
        }
        else if (string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportPhone) && !string.IsNullOrWhiteSpace(supportNumberOrUrl.SupportEmail))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support"], supportNumberOrUrl.SupportEmail);
        }
        else
        {
            ContactSupport = MiscStrings["Contact_Support_NoURL"];
        }

        // Display now that we're configured.
        display = true;
    }

    /// <summary>
    /// Configures loan details.
    /// </summary>
    private void Configure()
    {
        loanValues = OffersService.LoanValues!;

        // When the service has no loan values, loanAmount and repaymentAmount keep their previous
        // values.
        if (loanValues != null)
        {
            loanAmount = OffersService.LoanAmount;
            // The total is principal plus fees, so an Amount of 300 with FeesAmount of 45 gives
            // 345.
            repaymentAmount = loanValues.Amount + loanValues.FeesAmount;
        }
    }

    #endregion

    #region Change & Event Handling

    /// <summary>
    /// Called when the parent class changes.
    /// </summary>
    private void OnParentChanges(object? sender, EventArgs ev)
    {
        Configure();

        // Needed because the call comes from a service event rather than a UI event, which Blazor
        // would not follow with a re-render.
        StateHasChanged();
    }

    #endregion
}
