using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models;
using Zenlaria.Shared.Api.Models.CardProcessing;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/loan-application/{AppId:guid}/card/add/plugnpay")]
    [Route("/loan-application/{AppId:guid}/bank/card/add/plugnpay")]
    public partial class AddPlugNPayCard : ComponentBase
    {
        private string currentRoute;

        [Parameter] public Guid? AppId { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private AppJavascript AppJavascript { get; set; }
        [Inject] private CardProvider CardProvider { get; set; }

        protected override async Task OnInitializedAsync()
        {
            currentRoute = NavigationManager.Uri;

            var queryStrings = QueryHelpers.ParseQuery(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).Query);

            await SavePlugNPayCard(queryStrings);
        }

        private async Task SavePlugNPayCard(
            Dictionary<string, StringValues> queryStrings)
        {
            queryStrings.TryGetValue("pi_response_status", out var piResponseStatus);
            queryStrings.TryGetValue("pi_duplicate_transaction", out var piDupTrans);
            queryStrings.TryGetValue("pt_error_message", out var ptErrorMessage);
            queryStrings.TryGetValue("pt_order_id", out var ptOrderId);
            queryStrings.TryGetValue("pt_payment_name", out var ptPaymentName); // card name
            queryStrings.TryGetValue("pt_card_number", out var ptCardNumber);
            queryStrings.TryGetValue("pt_card_expiration", out var ptCardExpiration);
            queryStrings.TryGetValue("pt_card_expiration", out var ptCardExpirationYear);
            StringValues ptCardType = string.Empty;
            queryStrings.TryGetValue("pt_card_type", out ptCardType);

            if (piResponseStatus != "success")
            {
                throw new Exception($"Error saving card: {piResponseStatus}, {ptErrorMessage}");
            }

            // save the card
            CardType cardType = CardType.None;
            switch (ptCardType.ToString())
            {
                case "VISA":
                    cardType = CardType.Visa;
                    break;
                case "MASTERCARD":
                    cardType = CardType.Mastercard;
                    break;
                case "AMERICAN EXPRESS":
                    cardType = CardType.Amex;
                    break;
                case "DISCOVER":
                    cardType = CardType.Discover;
                    break;
            }

            var request = new CustomerCardRequest()
            {
                CustomerCardId = null,
                CardType = cardType,
                CardHolderName = ptPaymentName.ToString(),
                LastFourCardNumber = ptCardNumber.ToString().Substring(12, 4),
                ExpireMonth = Convert.ToInt32(ptCardExpiration.ToString().Substring(0, 2)),
                ExpireYear = Convert.ToInt32(ptCardExpirationYear.ToString().Substring(3, 2)),
                CCV = null,
                CardReference = ptOrderId.ToString(),
                IsEligibleForDisbursement = false,
                Status = true
            };

            var response = await this.CardProvider.SaveCard(request);

            if (response.Success && response.PaymentId > 0)
            {
                if (currentRoute.Contains("bank"))
                {
                    NavigationManager.NavigateTo($"/loan-application/{AppId}/1#bank",
                        false, false);
                }
                else
                {
                    NavigationManager.NavigateTo($"/loan-application/{AppId}/offers",
                        false, false);
                }
            }
        }
    }
}
