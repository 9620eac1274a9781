/*
 * A Blazor component that draws a list of customer cards by building its render tree by hand. A
 * spinner shows until initialization turns on the Display flag. After that, each card's type,
 * masked account number and, when known, its expiry date appear in their own styled block.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Zenlaria.App.Components.ResourceFiles;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;
using Microsoft.Extensions.Localization;
using System.Threading.Tasks;
using System.Collections.Generic;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.App.Components.Providers;
using System;
using Zenlaria.Shared.Api.Models.Client;
using Zenlaria.Shared.Api.Models.Agreements;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;

public class DisplayCards : ComponentBase
{
    [Parameter]
    public IEnumerable<CustomerCreditCard> Cards { get; set; }

    [Inject]
    private IStringLocalizer<Lang> Lang { get; set; }

    /// <summary>
    /// This is false on the first render, so the spinner shows until OnInitializedAsync sets it.
    /// </summary>
    private bool Display { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The flag is set only after the base initialization finishes, and StateHasChanged asks
        // for a render with the card list.
        Display = true;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Display)
        {
            // This uses sequence number 16, which no card element uses, so the spinner and the
            // cards never share a sequence.
            builder.AddMarkupContent(16, "<div class=\"fa-10x\"><i class=\"fas fa-spinner fa-spin\"></i></div>");
            return;
        }

        // Cards must be set by the parent before Display turns true, because enumerating a null
        // value here would throw.
        foreach (var card in Cards)
        {
            // Each card reuses the same fixed sequence numbers, which lets Blazor's diff match
            // elements across renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "banksection-card-component-card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "fxFlex");
            builder.OpenElement(4, "span");
            builder.OpenElement(5, "b");
            builder.AddContent(6, card.CardType);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(7, "\r\n            ");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "fxFlex");
            builder.OpenElement(10, "span");
            builder.OpenElement(11, "b");
            builder.AddContent(12, card.AccountNumberMasked);
            builder.CloseElement();
            builder.CloseElement();

            // The expiry shows only when both month and year are positive. For example, month 7
            // and year 2027 give "07/27", because each value is reduced modulo 100 and padded to
            // two digits.
            if (card.ExpirationMonth > 0 && card.ExpirationYear > 0)
            {
                var expiration = (card.ExpirationMonth % 100).ToString("00") + "/" + (card.ExpirationYear % 100).ToString("00");
                builder.OpenElement(13, "span");
                builder.AddContent(14, " Exp. ");
                builder.AddContent(15, expiration);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
