/*
 * Code-behind for a Blazor component that shows the payment-amount label for the current loan
 * offer, the contact-support text and the ancillary product fee choices. It subscribes to three
 * OffersService events, and each one reruns Config to rebuild the label from
 * OffersService.LoanValues and then re-renders. OnInitializedAsync builds the support text from
 * the company support configuration. Fee toggles are written back into
 * OffersService.AncillaryProductOffer before the parent is notified. Dispose removes the same
 * three handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.LoanModel.AncillaryProducts;
using Telerik.Blazor;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers.LoanDetails;

public partial class InstallmentTitle : IDisposable
{
    #region Fields
    [Inject] private IStringLocalizer<OffersStrings> OffersStrings { get; set; } = null!;
    [Inject] private IStringLocalizer<MiscStrings> MiscStrings { get; set; } = null!;
    [Inject] private OffersService OffersService { get; set; } = null!;
    [Inject] private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; } = null!;
    [CascadingParameter] private DialogFactory Dialogs { get; set; } = null!;
    [Parameter] public EventCallback<uint> OnProductSelected { get; set; }
    [Parameter] public EventCallback OnFeeChange { get; set; }
    #endregion

    #region Properties
    /// <summary>
    /// Set to true only at the end of OnInitializedAsync, after the support text has been built.
    /// </summary>
    bool display;
    Zenlaria.Shared.Api.Models.CustomerPortal.Offers.LoanValues loanValues = null!;
    string payFrequency = string.Empty;
    private (string supportNumber, string? friendlyName, string? displayLoginURLOption) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);
    private string ContactSupport = string.Empty;
    /// <summary>
    /// Never reset in this class, so the alert in ToggleFee shows at most once per component
    /// instance.
    /// </summary>
    bool requiresRefresh = false;
    #endregion

    #region Methods

    /// <summary>
    /// Suscribe to parent changes and configure payment details.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // These handlers let the service hold a reference to this component until Dispose removes
        // them.
        OffersService.OnLoanModelChanged += OnParentChanges;
        OffersService.OnFundingMethodChanged += OnParentChanges;
        OffersService.OnLoanValuesChanged += OnParentChanges;

        Config();

        // AppId!.Value throws if the service has no AppId yet, so it must be set before this
        // component initializes.
        var supportConfiguration = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId!.Value, CancellationToken.None);
        // Both values present uses the email format with both; only one present uses
        // Contact_Support with that one; neither present falls back to Contact_Support_NoURL.
        if (!string.IsNullOrWhiteSpace(supportConfiguration.Item1) && !string.IsNullOrWhiteSpace(supportConfiguration.Item2))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support_Email"], supportConfiguration.Item1, supportConfiguration.Item2);
        }
        else if (!string.IsNullOrWhiteSpace(supportConfiguration.Item1) && string.IsNullOrWhiteSpace(supportConfiguration.Item2))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support"], supportConfiguration.Item1);
        }
        else if (string.IsNullOrWhiteSpace(supportConfiguration.Item1) && !string.IsNullOrWhiteSpace(supportConfiguration.Item2))
        {
            ContactSupport = string.Format(MiscStrings["Contact_Support"], supportConfiguration.Item2);
        }
        else
        {
            ContactSupport = MiscStrings["Contact_Support_NoURL"];
        }
        display = true;
    }

    /// <summary>
    /// Respond to offers service changes.
    /// </summary>
    private void OnParentChanges(object? sender, EventArgs ev)
    {
        Config();
        // The service raises these events outside the component's own event handling, so a
        // re-render has to be requested explicitly.
        StateHasChanged();
    }

    private void Config()
    {
        loanValues = OffersService.LoanValues;

        // When LoanValues is null, payFrequency keeps its previous value, which is empty before
        // the first successful Config.
        if (loanValues != null)
        {
            // This is an exact, case-sensitive match, so for example "monthly" falls through to
            // the generic payment_amount label.
            switch (loanValues.PayFrequencyWording)
            {
                case "Monthly":
                    payFrequency = OffersStrings["monthly_payment_amount"];
                    break;
                case "Bi-Weekly":
                    payFrequency = OffersStrings["biweekly_payment_amount"];
                    break;
                case "Semi-Monthly":
                    payFrequency = OffersStrings["semi_monthly_payment_amount"];
                    break;
                default:
                    payFrequency = OffersStrings["payment_amount"];
                    break;
            }
        }
    }

    private async Task ToggleFee(AncillaryProductFee fee)
    {
        if (!requiresRefresh)
        {
            await Dialogs.AlertAsync(OffersStrings["dialog_alert_body_update_loan_details"], OffersStrings["dialog_alert_title_action_needed"]);
        }
        requiresRefresh = true;

        // Only the first product containing the fee's Id is changed. That fee takes the passed
        // IsSelected value and every other fee in the product becomes null, so at most one fee per
        // product is chosen. If no product has the Id, nothing changes, but OnFeeChange still
        // fires.
        foreach (var product in OffersService.AncillaryProductOffer.Products)
        {
            bool hasFee = product.Fees.Where(f => f.Id == fee.Id).FirstOrDefault() != null;
            if (hasFee)
            {
                foreach (var p in product.Fees)
                {
                    if (p.Id == fee.Id)
                    {
                        p.IsSelected = fee.IsSelected;
                    }
                    else
                    {
                        p.IsSelected = null;
                    }
                }

                break;
            }
        }
        await OnFeeChange.InvokeAsync();
    }

    private async Task SelectProduct(AncillaryProductFee fee)
    {
        // Only the fee's Id reaches the parent; the selection itself is handled there.
        await OnProductSelected.InvokeAsync(fee.Id);
    }

    /// <summary>
    /// Unsuscribe from parent changes.
    /// </summary>
    public void Dispose()
    {
        OffersService.OnLoanModelChanged -= OnParentChanges;
        OffersService.OnFundingMethodChanged -= OnParentChanges;
        OffersService.OnLoanValuesChanged -= OnParentChanges;
    }
    #endregion
}
