using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.Api.Enumeration.Rules;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers.LoanDetails;

public partial class LOC : ComponentBase, IDisposable
{
    #region Fields

    private bool display;
    private LoanValues loanValues = null!;
    private decimal drawAmount;
    private decimal? loanAmount;
    private bool isNoDraw;
    private decimal drawMinimum;
    private decimal drawFee;
    private decimal drawProceeds;
    private string? placeholderText;
    private bool isEnabledSetLOCDrawToLoanAmount;
    private string payFrequency = string.Empty;
    private bool isDrawValid = true;
    private (string SupportPhone, string SupportEmail, string SupportUrl) supportNumberOrUrl = (string.Empty, string.Empty, string.Empty);
    private string ContactSupport = string.Empty;

    #endregion

    #region Injection

    /// <summary>
    /// Gets or sets the offers string localizer.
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

    /// <summary>
    /// Gets or sets the loan application provider.
    /// </summary>
    [Inject] private LoanApplicationProvider LoanApplicationProvider { get; set; } = null!;

    /// <summary>
    /// Gets or sets the system provider.
    /// </summary>
    [Inject] private SystemProvider SystemProvider { get; set; } = null!;

    #endregion

    #region Initialization

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
        // A loan model or selected amount change resets the draw; funding method and loan value
        // changes only reconfigure. Each subscription must be matched in Dispose to avoid leaking
        // this component through the service.
        OffersService.OnLoanModelChanged += OnParentChangesResetDrawAmount;
        OffersService.OnFundingMethodChanged += OnParentChanges;
        OffersService.OnLoanValuesChanged += OnParentChanges;
        OffersService.OnSelectedAmountChanged += OnParentChangesResetDrawAmount;
        await GetRules();

        Configure();
        // The support text picks a format by which of phone and email are non-blank; with neither,
        // the no-URL message is used. The URL part of the tuple is not read here.
        supportNumberOrUrl = await CompanyConfigurationProvider.GetCompanySupportConfiguration(OffersService.AppId!.Value, CancellationToken.None);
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

        // Initial configuration.
        DrawAmountChanged(drawAmount);

        // Display now that we're configured.
        display = true;
    }

    /// <summary>
    /// Called when the parent class changes.
    /// <para>
    /// The draw amount is reset to the loan amount or the draw minimum
    /// if the loan model or the selected amount changes.
    /// </para>
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="ev">Event data.</param>
    private void OnParentChangesResetDrawAmount(object? sender, EventArgs ev)
    {
        // Configure resets the draw to its default, and the manual change call then recomputes fee
        // and proceeds from it.
        Configure();
        // Fire manual change, since telerik isn't firing for us.
        DrawAmountChanged(drawAmount);

        // Allow telerik to update.
        StateHasChanged();
    }

    /// <summary>
    /// Updates the draw fee based on a percentage of the draw amount, or a flat amount if provided by <see cref="LoanValues"/>.
    /// </summary>
    private void UpdateDrawFee()
    {
        if (loanValues.DrawFeeFlat > 0m)
        {
            drawFee = loanValues.DrawFeeFlat;
        }
        else if (loanValues.DrawFeePercent > 0m)
        {
            // The percentage is a whole-number percent, so 5 on a draw of 200 gives 5 / 100 * 200
            // = 10.00. A flat fee takes precedence. When both are zero the fee is zero.
            drawFee = loanValues.DrawFeePercent / 100m * drawAmount;
        }
        else
        {
            drawFee = 0m;
        }
    }

    /// <summary>
    /// Configures the LOC details from the provided loan values.
    /// </summary>
    private void Configure()
    {
        // The null-forgiving operator only silences the compiler; LoanValues can still be null, so
        // the check below is required and the markup shows the no-values message in that case.
        loanValues = OffersService.LoanValues!;

        if (loanValues != null)
        {
            loanAmount = OffersService.LoanAmount;
            drawMinimum = loanValues.MinimumDrawAmount;
            if (drawMinimum == 0m)
            {
                // A zero minimum is raised to 1 so the numeric box never accepts a zero draw while
                // a draw is being taken.
                drawMinimum = 1;
            }
            // With rule 1408 enabled the draw starts at the full loan amount, otherwise at the
            // draw minimum. GetRules must run before this, which is why initialization awaits it
            // first.
            drawAmount = isEnabledSetLOCDrawToLoanAmount ? loanAmount.Value : drawMinimum;
            OffersService.SetDrawAmount(drawAmount);
            UpdateDrawFee();
            drawProceeds = loanValues.IsPrePaidPrincipalSubtract ? drawAmount - drawFee : drawAmount;
            placeholderText = OffersStrings["draw_amount"];
        }
    }

    /// <summary>
    /// Gets the rule 1408: Should LOC Draw default to the loan amount, or minimum draw amount.
    /// </summary>
    private async Task GetRules()
    {
        var systemRules = new List<Rule> { Rule.SetLOC_Draw_To_Loan_Amount_or_Minimum_Draw_Amount_1408 };
        uint resolvedStoreLocation = (await LoanApplicationProvider.ResolveStore(
            OffersService.AppId!.Value, 0, CancellationToken.None)).ResolvedStoreLocation;
        // The rule is resolved per store location and loan model; when missing, the draw defaults
        // to the minimum.
        var rules = await SystemProvider.GetRuleValues(systemRules, resolvedStoreLocation, (uint)OffersService.SelectedLoanModelId!.Value);
        if (rules != null)
        {
            var systemRule = rules.FirstOrDefault(x => x.Rule == Rule.SetLOC_Draw_To_Loan_Amount_or_Minimum_Draw_Amount_1408);
            if (systemRule != null)
            {
                isEnabledSetLOCDrawToLoanAmount = systemRule.Boolean();
            }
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

        StateHasChanged();
    }

    /// <summary>
    /// Called when the draw amount changes and re-calculates the draw fee and draw proceeds.
    /// <para>Draw amounts must be set from within <see cref="drawMinimum"/> and <see cref="loanAmount"/>.</para>
    /// </summary>
    /// <param name="amount">Draw amount.</param>
    private void DrawAmountChanged(object amount)
    {
        drawAmount = Convert.ToDecimal(amount);

        // Typed values below the minimum are clamped here as well as by the Min bound on the text
        // box, so the service never receives a draw under the minimum.
        if (drawAmount < drawMinimum)
        {
            drawAmount = drawMinimum;
        }

        // The service is updated before the fee is computed, so it holds the clamped amount even
        // for fractional draws.
        OffersService.SetDrawAmount(drawAmount);

        if (loanValues == null)
        {
            return;
        }

        UpdateDrawFee();

        // Proceeds are only recalculated for whole-dollar draws. A fractional draw keeps the
        // previous proceeds while the markup shows the whole-number error.
        if (drawAmount % 1 == 0)
        {
            // When prepaid principal is subtracted, a 200 draw with a 10 fee nets 190; otherwise
            // the customer receives the full draw.
            drawProceeds = loanValues.IsPrePaidPrincipalSubtract ? drawAmount - drawFee : drawAmount;

            // Reset placeholder text if user backspaces all text.
            if (drawAmount is 0)
            {
                placeholderText = OffersStrings["draw_amount"];
            }
        }
    }

    /// <summary>
    /// Called when the Is Draw? value changes and validates the LOC active boolean.
    /// </summary>
    /// <param name="isNoDrawValue">Whether no draw is taken.</param>
    private Task IsDrawChanged(object isNoDrawValue)
    {
        isNoDraw = (bool)isNoDrawValue;
        OffersService.SetIsNoDraw(isNoDraw);
        if (isNoDraw)
        {
            // A no-draw choice zeroes every draw figure locally and in the service so no stale fee
            // or proceeds remain.
            drawAmount = default;
            drawFee = default;
            drawProceeds = default;
            OffersService.SetDrawAmount(0);
            StateHasChanged();
        }
        else
        {
            // The draw is first pushed through the clamp and then Configure resets it to the
            // rule-driven default, recomputing the fee and proceeds.
            DrawAmountChanged(1.0m);
            Configure();
        }

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        OffersService.OnLoanModelChanged -= OnParentChangesResetDrawAmount;
        OffersService.OnFundingMethodChanged -= OnParentChanges;
        OffersService.OnLoanValuesChanged -= OnParentChanges;
        OffersService.OnSelectedAmountChanged -= OnParentChangesResetDrawAmount;
    }

    #endregion
}
