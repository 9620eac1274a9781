/*
 * Shows an ancillary-product offer held by the shared OffersService and records whether the user
 * wants to learn more about it or declines it. On initialization it subscribes LoadOfferDetails to
 * the service's change event, then either fetches the offer or reads an offer that is already
 * loaded. Visibility follows whether the offer has any products. User actions write the choice or
 * the chosen product index back into OffersService, and the parent is notified through the
 * EventCallback parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Lms.App.LoanApplication.UI.Services;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers;
public partial class AncillaryProducts : ComponentBase
{
    /// <summary>
    /// True only when the loaded offer has at least one product; recomputed on every change event.
    /// </summary>
    bool IsVisible = false;

    [Inject]
    private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

    [Inject]
    private OffersService OffersService { get; set; } = default!;

    public bool IsAncillaryProductModalVisible { get; set; } = false;

    [Parameter]
    public EventCallback OnOfferSelection { get; set; }

    [Parameter]
    public EventCallback OnIsVisible { get; set; }

    [Parameter]
    public EventCallback OnProductPickerClose { get; set; }

    /// <summary>
    /// Subscribing before the fetch means a change event raised during GetAncillaryProductOffer
    /// reaches LoadOfferDetails. When the offer is already loaded, visibility is set directly and
    /// OnIsVisible is not raised.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        OffersService.OnAncillaryProductsChanged += LoadOfferDetails;
        if (OffersService.AncillaryProductOffer is null)
        {
            await OffersService.GetAncillaryProductOffer();
        }
        else
        {
            IsVisible = OffersService.AncillaryProductOffer.Products.Length > 0;
        }
    }

    /// <summary>
    /// Finds the product owning feeId. The break leaves only the fee loop, so the last matching
    /// product wins: with products [A(fee 5), B(fee 5)] and feeId 5 the index is 1. If no fee
    /// matches, the index stays 0.
    /// </summary>
    public void SelectProduct(uint feeId)
    {
        uint offerIndex = 0;
        for (uint i = 0; i < OffersService.AncillaryProductOffer.Products.Length; i++)
        {
            foreach (var fee in OffersService.AncillaryProductOffer.Products[i].Fees)
            {
                if (fee.Id == feeId)
                {
                    offerIndex = i;
                    break;
                }
            }
        }
        OffersService.AncillaryProductIndex = offerIndex;
        IsAncillaryProductModalVisible = true;
    }

    /// <summary>
    /// Runs from the service event, not from a UI event, so StateHasChanged is needed to re-render.
    /// OnIsVisible fires only when there are products.
    /// </summary>
    void LoadOfferDetails(

        object? sender, EventArgs ev)
    {
        IsVisible = OffersService.AncillaryProductOffer.Products.Length > 0;

        if (IsVisible)
        {
            OnIsVisible.InvokeAsync();
        }

        StateHasChanged();
    }

    private void LearnMore()
    {
        OffersService.AncillaryProductOfferSelection = true;
        OnOfferSelection.InvokeAsync();
        IsAncillaryProductModalVisible = true;
    }

    private void Decline()
    {
        OffersService.AncillaryProductOfferSelection = false;
        OnOfferSelection.InvokeAsync();
    }

    private void OnExit()
    {
        IsAncillaryProductModalVisible = false;
        OnProductPickerClose.InvokeAsync();
    }

    private void ProductPickerVisibleChangedHandler(bool isVisible)
    {
        if (!isVisible)
        {
            OnProductPickerClose.InvokeAsync();
        }
    }

    /// <summary>
    /// The leading space lets the result be appended to a class list. A null or false selection
    /// marks Learn More as deselected.
    /// </summary>
    private string GetLearnMoreButtonClass()
    {
        string buttonClass = string.Empty;
        if (OffersService.AncillaryProductOfferSelection is null || (bool)!OffersService.AncillaryProductOfferSelection)
        {
            buttonClass = " ancillary-product-offer-deselected";
        }

        return buttonClass;
    }

    /// <summary>
    /// The mirror of the Learn More rule: a null or true selection marks Decline as deselected, so
    /// with no choice yet both buttons look deselected.
    /// </summary>
    private string GetDeclineButtonClass()
    {
        string buttonClass = string.Empty;
        if (OffersService.AncillaryProductOfferSelection is null || (bool)OffersService.AncillaryProductOfferSelection)
        {
            buttonClass = " ancillary-product-offer-deselected";
        }

        return buttonClass;
    }
}
