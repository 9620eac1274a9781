/*
 * Steps a user through the ancillary products of the offer held by the injected OffersService, one
 * product at a time, letting them accept or decline one fee per product. The current position
 * lives in OffersService.AncillaryProductIndex, so it is shared with anything else using that
 * service, and every method reads the product at that index. Whenever the position changes, the
 * fee list is rebuilt as Id-to-Name pairs and SelectFeeId picks the fee to show. Accept and
 * Decline record the choice on the fee objects themselves, then move on, raising OnExit after the
 * last product.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Telerik.DataSource.Extensions;
using Zenlaria.Lms.App.LoanApplication.UI.Services;
using Zenlaria.Shared.Api.Models.LoanModel.AncillaryProducts;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Offers;

public partial class AncillaryProductPicker : ComponentBase
{
    public bool IsAncillaryProductModalVisible
    {
        get; set;
    }

    [Parameter]
    public EventCallback OnExit { get; set; }

    private int OfferSelection = 1;
    private bool IsVisible = false;

    [Inject]
    private IStringLocalizer<Resources.OffersStrings> OffersStrings { get; set; }

    [Inject]
    private OffersService OffersService { get; set; }

    /// <summary>
    /// Maps fee Id to fee Name for the current product; replaced with a new dictionary whenever the
    /// current product changes.
    /// </summary>
    private Dictionary<uint, string> feeSelections = new();
    /// <summary>
    /// Id of the fee being shown; Accept and Decline mark only the fee with this Id.
    /// </summary>
    private uint SelectedFeeId = 0;

    /// <summary>
    /// Loads fees for the product at the shared index, which may already be past the first product
    /// when the component opens.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        List<KeyValuePair<uint, string>> selectedFee = OffersService.AncillaryProductOffer.Products[(int)OffersService.AncillaryProductIndex].Fees.Select(f =>
        {
            return new KeyValuePair<uint, string>(f.Id, f.Name);
        }).ToList();

        feeSelections.AddRange(selectedFee);

        SelectFeeId();
    }

    /// <summary>
    /// Jumps to the product at index; indexes at or beyond the product count are ignored.
    /// </summary>
    private void SelectProduct(uint index)
    {
        bool goToProduct = true;
        if (index < OffersService.AncillaryProductOffer.Products.Length)
        {
            // Moving forward, or re-picking the current product, is allowed only when the product
            // just before the target has a fee with a recorded accept or decline; moving back or
            // to index 0 skips this check. With the current index at 1, picking 3 checks product
            // 2.
            if (index > 0 && index >= OffersService.AncillaryProductIndex)
            {
                AncillaryProductFee? fee = OffersService.AncillaryProductOffer.Products[index - 1].Fees.FirstOrDefault(f => f.IsSelected.HasValue);
                if (fee == null || fee.IsSelected.HasValue == false)
                {
                    goToProduct = false;
                }
            }

            if (goToProduct)
            {
                OffersService.AncillaryProductIndex = index;

                List<KeyValuePair<uint, string>> selectedFee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.Select(f =>
                {
                    return new KeyValuePair<uint, string>(f.Id, f.Name);
                }).ToList();

                feeSelections = new();
                feeSelections.AddRange(selectedFee);

                SelectFeeId();

                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Prefers the fee already accepted, otherwise falls back to the first fee, so First throws if
    /// the product has no fees.
    /// </summary>
    private void SelectFeeId()
    {
        AncillaryProductFee fee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.FirstOrDefault(f => f.IsSelected.HasValue && f.IsSelected.Value);
        if (fee != null)
        {
            SelectedFeeId = fee.Id;
        }
        else
        {
            SelectedFeeId = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.First().Id;
        }
    }

    /// <summary>
    /// Clearing every fee first leaves at most one fee of this product marked, and only the shown
    /// fee is then set to true.
    /// </summary>
    private async Task Accept()
    {
        foreach (AncillaryProductFee item in OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees)
        {
            item.IsSelected = null;
        }

        // If no fee has SelectedFeeId, the choices stay cleared and the component does not
        // advance.
        AncillaryProductFee fee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.FirstOrDefault(f => f.Id == SelectedFeeId);
        if (fee != null)
        {
            int productIndex = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.IndexOf(fee);
            OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees[productIndex].IsSelected = true;

            await ShowNextProduct();
            StateHasChanged();
        }
    }

    private async Task Decline()
    {
        // Like Accept, clears every fee's choice first so no earlier accepted fee stays true.
        foreach (AncillaryProductFee item in OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees)
        {
            item.IsSelected = null;
        }

        AncillaryProductFee fee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.FirstOrDefault(f => f.Id == SelectedFeeId);
        if (fee != null)
        {
            int productIndex = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.IndexOf(fee);
            OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees[productIndex].IsSelected = false;

            await ShowNextProduct();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Resets OfferSelection to 0, then either advances the shared index and reloads fees, or at
    /// the last product keeps the index and raises OnExit. With three products at index 2, 2 + 1
    /// &lt; 3 fails, so OnExit runs.
    /// </summary>
    private async Task ShowNextProduct()
    {
        OfferSelection = 0;
        if (OffersService.AncillaryProductIndex + 1 < OffersService.AncillaryProductOffer.Products.Length)
        {
            OffersService.AncillaryProductIndex++;
            List<KeyValuePair<uint, string>> selectedFee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.Select(f =>
            {
                return new KeyValuePair<uint, string>(f.Id, f.Name);
            }).ToList();

            feeSelections = new();
            feeSelections.AddRange(selectedFee);

            SelectFeeId();

            StateHasChanged();
        }
        else
        {
            await OnExit.InvokeAsync();
        }
    }

    /// <summary>
    /// Returns the deselected class unless the shown fee is accepted; when it is accepted, this
    /// call made during rendering also sets OfferSelection to 1.
    /// </summary>
    private string GetAcceptButtonClass()
    {
        string class_ = string.Empty;
        AncillaryProductFee fee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.FirstOrDefault(f => f.Id == SelectedFeeId);
        if (fee != null)
        {
            if (fee.IsSelected.HasValue == false || fee.IsSelected.Value == false)
            {
                class_ = " ancillary-product-deselected";
            }
            else
            {
                OfferSelection = 1;
            }
        }

        return class_;
    }

    /// <summary>
    /// Mirrors GetAcceptButtonClass: the class is dropped only when the shown fee is declined,
    /// which sets OfferSelection to 2, while null or true keep it deselected.
    /// </summary>
    private string GetDeclineButtonClass()
    {
        string class_ = string.Empty;
        AncillaryProductFee fee = OffersService.AncillaryProductOffer.Products[OffersService.AncillaryProductIndex].Fees.FirstOrDefault(f => f.Id == SelectedFeeId);
        if (fee != null)
        {
            if (fee.IsSelected.HasValue == false || fee.IsSelected.Value == true)
            {
                class_ = " ancillary-product-deselected";
            }
            else
            {
                OfferSelection = 2;
            }
        }

        return class_;
    }
}
