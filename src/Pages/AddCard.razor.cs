/*
 * Blazor page that lets a loan applicant add a payment card through a hosted card form chosen by
 * the company's card processor settings. OnInitializedAsync loads the customer and the processor
 * settings, then sets one visibility flag and prepares the matching form, by fetching an iframe
 * URL or by calling a browser script. The Save methods take the data the chosen form sends back
 * and turn it into a CustomerCardRequest for CardProvider.SaveCard. SaveFinix instead passes a
 * token id to CardProvider.TokenizeFinixCard. A successful save sets cardSaved and calls Reload,
 * which navigates back to the bank step or the offers page depending on whether the starting URL
 * contained "bank".
 */
using Flurl.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Text.Json;
using Zenlaria.App.Components;
using Zenlaria.App.Components.Customer.Cards;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models.Card;
using Zenlaria.Shared.Api.Models.Card.Payliance;
using Zenlaria.Shared.Api.Models.CardProcessing;
using Zenlaria.Shared.Api.Models.CardProcessing.Exceptions;
using Zenlaria.Shared.Api.Models.CardProcessing.OmniaPay;
using Zenlaria.Shared.Api.Models.CardProcessing.Repay;
using Zenlaria.Shared.Api.Models.CardProcessing.Tunl;
using Zenlaria.Shared.Api.Models.CustomerPortal.Customer;


namespace Zenlaria.Lms.App.LoanApplication.UI.Pages;

[Route("/loan-application/{AppId:guid}/card/add")]
[Route("/loan-application/{AppId:guid}/bank/card/add")]
public partial class AddCard : ComponentBase
{
	#region bool
	/// <summary>
	/// OnInitializedAsync sets at most one of these form flags, because its branches exclude each
	/// other.
	/// </summary>
	private bool repayVisible;
	private bool paylianceVisible;
	private bool plugnpayVisible;
	private bool tunlVisible;
	private bool omniapayVisible;
	private bool finixVisible;
	/// <summary>
	/// Set only after a successful save. SaveRepay, SavePayliance, SaveTunl and SaveOmniaPay check
	/// it first, so a second callback from the same form does not store the card again.
	/// </summary>
	private bool cardSaved;
	#endregion

	#region var
	/// <summary>
	/// Loaded in OnInitializedAsync and read by the setup and save methods. SaveTunl and
	/// SaveOmniaPay fetch it again before they map the response.
	/// </summary>
	private Zenlaria.Shared.Api.Models.Company.CreditCardProcessorSettingsResponse cardProcessorSettings;
	[Parameter] public Guid? AppId { get; set; }
	[Inject] private OffersProvider OffersProvider { get; set; }
	[Inject] private CardProvider CardProvider { get; set; }
	[Inject] private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
	[Inject] private IJSRuntime Js { get; set; }
	[Inject] private AppJavascript AppJavascript { get; set; }
	[Inject] private NavigationManager NavigationManager { get; set; }
	[Inject] private SessionContext SessionContext { get; set; }
	[Inject] private IProfileProvider ProfileProvider { get; set; }
	[Inject] private IProfileService ProfileService { get; set; }
	#endregion

	#region string
	private string repayIframeUrl;
	private string omniaPayIframeUrl;
	/// <summary>
	/// Full URI captured at start-up. Whether it contains "bank" decides where Reload,
	/// ClosePayliance and SetupPlugNPay send the user or the form.
	/// </summary>
	private string currentRoute;
	#endregion

	#region objects
	/// <summary>
	/// The session's customer, or the fetched profile. The setup methods fill it again if it is
	/// still null when they run.
	/// </summary>
	private CustomerProfile customer;
	private TunlIframeUrlResponse tunlResponse;
	#endregion

	protected override async Task OnInitializedAsync()
	{
		// Captured before any navigation, so later route checks see the page's own address.
		currentRoute = NavigationManager.Uri;
		// The session cache is tried first. The profile is fetched only on a miss and then stored
		// back in the session for reuse.
		customer = SessionContext.Customer;
		if (customer == null)
		{
			customer = await ProfileProvider.GetCustomerProfile();
			SessionContext.SetCustomer(customer);
		}

		cardProcessorSettings = await CardProvider.GetCreditCardProcessorSettings(CancellationToken.None);
		// A match on either ProviderName or FundingName selects the API-driven branch. For
		// example, ProviderName "omniapay" with FundingName "repay" lands here and not in the
		// "omniapay" case below.
		var knownAPIProcessors = new List<string>() { "tunl", "repay", "levlpay", "usagpay" };
		if (knownAPIProcessors.Contains(cardProcessorSettings.ProviderName) || knownAPIProcessors.Contains(cardProcessorSettings.FundingName))
		{
            // The "repay" checkout form is used only when feature flag 8 is off and "repay" is the
            // card provider. A "repay" provider with the flag on, or any other listed processor,
            // takes the GetTunlIframeUrl path.
            if (!await ProfileService.GetFeatureFlag(8) && cardProcessorSettings.ProviderName == "repay")
            {
				// The one-time form URL needs a checkout form id, so the two requests must run in
				// this order.
				var formId = await GetRepayCheckoutFormId();
				var url = await GetRepayCheckoutFormUrl(formId);
				repayIframeUrl = url;
				repayVisible = true;
			}
			else
			{
				tunlResponse = await GetTunlIframeUrl(cardProcessorSettings.ProviderName, cardProcessorSettings.FundingName, (uint)customer.CustomerId);
				// Any Message other than "SUCCESS" leaves every flag false, so no card form is
				// shown.
				if (tunlResponse.Message == "SUCCESS")
				{
					tunlVisible = true;
					// Asks for a render with the new flag before the script receives the response.
					StateHasChanged();

					// The response goes to the script as one JSON string serialized with
					// Newtonsoft.Json.
					string responseJson = JsonConvert.SerializeObject(tunlResponse);

					await Js.InvokeVoidAsync("setTunlVariables", responseJson);
				}
			}
		}
		else
        {
			// These processors are matched on ProviderName alone. A name not handled here leaves
			// every flag false.
			if (cardProcessorSettings.ProviderName == "omniapay")
			{
				// ProviderName "omniapay" drives the finix flag and SaveFinix, while
				// "flexpaymentsolutions" below drives the omniaPay iframe and SaveOmniaPay.
				finixVisible = true;
				StateHasChanged();
				// The script is called only when both the "Application Id" and "Sandbox" settings
				// exist with non-null values. Otherwise the flag is set but nothing is loaded.
				var appId = cardProcessorSettings.SettingList.Where(x => x.SettingName == "Application Id").FirstOrDefault();
				if (appId != null && appId.Value != null)
                {
					var sandBox = cardProcessorSettings.SettingList.Where(x => x.SettingName == "Sandbox").FirstOrDefault();
					if (sandBox != null && sandBox.Value != null)
                    {
						await Js.InvokeVoidAsync("setFinixIframe", sandBox, appId.Value);
					}
                }			
			}
			else if(cardProcessorSettings.ProviderName == "flexpaymentsolutions")
			{
				// The iframe URL comes from CardProvider. The script listener is started after the
				// flag is set.
				var url = await GetOmniaPayIframeUrl(cardProcessorSettings.ProviderName, cardProcessorSettings.FundingName, (uint)customer.CustomerId);
				omniaPayIframeUrl = url.IframeUrl;
				omniapayVisible = true;
				StateHasChanged();
				await Js.InvokeVoidAsync("omniaPayListener");
			}
			else if (cardProcessorSettings.ProviderName == "payliance")
            {
				// Only the flag and a script reset happen here. SetupPayliance builds the signed
				// configuration that loads the form.
				paylianceVisible = true;
				await Js.InvokeVoidAsync("resetVariables");
			}
			else if (cardProcessorSettings.ProviderName == "plugnpay")
			{
				// Only the flag is set here. SetupPlugNPay loads the iframe.
				plugnpayVisible = true;
			}
		}
		StateHasChanged();
	}

	/// <summary>
	/// Clears the form flags and leaves the page without a full reload. A route such as
	/// ".../bank/card/add" goes to "/loan-application/{AppId}/1#bank", and any other route goes to
	/// the offers page.
	/// </summary>
	private void Reload()
	{
		repayVisible = false;
		paylianceVisible = false;
		plugnpayVisible = false;
		omniapayVisible = false;
		finixVisible = false;

		if (currentRoute != null && currentRoute.Contains("bank"))
		{
			NavigationManager.NavigateTo($"/loan-application/{AppId}/1#bank", replace: false, forceLoad: false);
		}
		else
		{
			NavigationManager.NavigateTo($"/loan-application/{AppId}/offers", replace: false, forceLoad: false);
		}
	}

	private async Task<string> GetRepayCheckoutFormId()
	{
		var request = new RepayCheckoutFormIdRequest();
		// The path is appended directly, so ApiBaseUrl has to end with a path separator for the
		// URL to be well formed.
		var url = cardProcessorSettings.ApiBaseUrl + "checkout/merchant/api/v1/checkout";
		// The "environment" setting is read without a null check, so it is required here, while
		// "MerchantCode" is optional and set only when present.
		var repayEnvironment = cardProcessorSettings.SettingList.Find(x => x.SettingName == "environment");
		request.PaymentMethod = "card";
		request.TransactionType = "auth";
		request.StoreNumber = cardProcessorSettings.StoreNumber.ToString();
		request.Environment = repayEnvironment.Value;
		var merchantCode = cardProcessorSettings.SettingList.Find(x => x.SettingName == "MerchantCode");
		if (merchantCode != null)
        {
			request.MerchantCode = merchantCode.Value;
		}
		var response = await CardProvider.GetRepayCheckoutFormId(request, url, cardProcessorSettings.AuthorizationToken);
		return response.CheckoutFormId;
	}

	private async Task<string> GetRepayCheckoutFormUrl(string repayCheckoutFormId)
	{
		// The customer id sent to the checkout form is the mobile profile id read through
		// AppJavascript, not customer.CustomerId.
		var mobileProfileId = await AppJavascript.GetMobileProfileId();
		var url = cardProcessorSettings.ApiBaseUrl + "checkout/merchant/api/v1/checkout-forms/" + repayCheckoutFormId + "/one-time-use-url";
		var repayMerchantId = cardProcessorSettings.SettingList.Find(x => x.SettingName == "MerchantId");
		var request = new RepayCheckoutFormUrlRequest();
		// A zero amount with an "auth" transaction type, so opening the form authorizes the card
		// without a charge amount.
		request.Amount = "0.00";
		request.CustomerId = mobileProfileId.ToString();
		request.TransactionType = "auth";
		request.MerchantId = repayMerchantId.Value;
		request.StoreNumber = cardProcessorSettings.StoreNumber.ToString();
		var response = await CardProvider.GetRepayCheckoutFormUrl(request, url, cardProcessorSettings.AuthorizationToken);

		// The iframe listener is loaded only when a response came back, before its Url is returned
		// to OnInitializedAsync.
		if (response != null)
		{
			await AppJavascript.LoadRepayIframeListener();
		}

		return response.Url;
	}

	private async Task SaveRepay(Zenlaria.Shared.Api.Models.CardProcessing.Repay.RepayData repayData)
	{
		if (!cardSaved)
		{
			// A Result of "0" is treated as success. Any other result leaves the page as it is.
			if ((repayData.PaymentReponseData.Result == "0") || (repayData.PaymentReponseData.Result == "0"))
			{
				//Save Card
				CardType cardType = 0;
				// Payment type names are matched exactly. An unmatched name leaves cardType at the
				// enum's zero value.
				switch (repayData.PaymentReponseData.PaymentTypeId)
				{
					case "VISA":
						cardType = CardType.Visa;
						break;
					case "MASTERCARD":
						cardType = CardType.Mastercard;
						break;
					case "AMERICAN EXPRESS":
						cardType = CardType.AmericanExpress;
						break;
					case "DISCOVER":
						cardType = CardType.Discover;
						break;
				}

				var request = new CustomerCardRequest();
				request.CardType = cardType;
				request.CardHolderName = repayData.PaymentReponseData.NameOnCard;
				request.LastFourCardNumber = repayData.PaymentData.CardLastFour;
				// CardExpiration is read as MMYY: "0727" gives month 7 and year 27.
				request.ExpireMonth = Convert.ToInt32(repayData.PaymentData.CardExpiration.Substring(0, 2));
				request.ExpireYear = Convert.ToInt32(repayData.PaymentData.CardExpiration.Substring(2, 2));
				request.CardReference = repayData.PaymentReponseData.SavedPaymentMethod.Token;
				request.IsEligibleForDisbursement = repayData.PaymentReponseData.SavedPaymentMethod.IsEligibleForDisbursement;
				request.Status = true;
				request.PreferredCardProcessor = "repay";
				var response = await CardProvider.SaveCard(request);
				// The card counts as saved only when the call succeeds and returns a positive
				// PaymentId.
				if (response.Success && response.PaymentId > 0)
				{
					cardSaved = true;
					Reload();
				}
			}
		}
	}

	private async Task SetupPayliance()
	{
		if (customer == null)
		{
			customer = SessionContext.Customer;
			if (customer == null)
			{
				customer = await ProfileProvider.GetCustomerProfile();
				SessionContext.SetCustomer(customer);
			}
		}

		// A 14-digit UTC stamp: a four-digit year, then zero-padded two-digit month, day, hour,
		// minute and second.
		var timeStamp = DateTime.UtcNow.Year.ToString() + DateTime.UtcNow.Month.ToString().PadLeft(2, '0') + DateTime.UtcNow.Day.ToString().PadLeft(2, '0') + DateTime.UtcNow.Hour.ToString().PadLeft(2, '0') + DateTime.UtcNow.Minute.ToString().PadLeft(2, '0') + DateTime.UtcNow.Second.ToString().PadLeft(2, '0');
		var request = new CardHeaderSignatureRequest();
		request.PreferredProcessor = "payliance";
		request.TimeStamp = timeStamp;
		// The signature covers the same timestamp and page URI that the config below passes to the
		// form, so the two have to stay in step.
		request.Data = NavigationManager.Uri;
		var authenticationKey = await OffersProvider.GetCardHeaderSignature(request);

		var config = new Config()
		{
			UserName = cardProcessorSettings.Username,
			AccessKey = cardProcessorSettings.AuthorizationToken,
			TimeStamp = timeStamp,
			OriginUrl = NavigationManager.Uri,
			AuthenticationKey = authenticationKey,
			SourceUrl = cardProcessorSettings.ApiBaseUrl,
			ContainerId = "payliance-iframe-container",
			FirstName = customer.FirstName,
			LastName = customer.LastName,
			CustomerId = (uint)customer.CustomerId
		};

		await AppJavascript.LoadPaylianceIframeListener(config);
	}

	private async Task SavePayliance(string data)
	{
		// Null data is ignored without an error.
		if (data != null)
		{
			try
			{
				// System.Text.Json matches property names case-sensitively by default.
				var response = System.Text.Json.JsonSerializer.Deserialize<TokenizeResponse>(data);
				if (!cardSaved && response != null)
				{
					CardType cardType = 0;
					// This form reports names such as "Visa" and "Amex", a different spelling from
					// the "repay" mapping. Unknown names stay at zero.
					switch (response.CardType)
					{
						case "Visa":
							cardType = CardType.Visa;
							break;
						case "Amex":
							cardType = CardType.AmericanExpress;
							break;
						case "MasterCard":
							cardType = CardType.Mastercard;
							break;
						case "Discover":
							cardType = CardType.Discover;
							break;
					}
					var request = new CustomerCardRequest();
					request.CardType = cardType;
					request.CardHolderName = response.FirstName + " " + response.LastName;
					request.LastFourCardNumber = response.CardLastFour;
					// ExpirationDate is read as MMYY, as in SaveRepay.
					request.ExpireMonth = Convert.ToInt32(response.ExpirationDate.Substring(0, 2));
					request.ExpireYear = Convert.ToInt32(response.ExpirationDate.Substring(2, 2));
					request.CardReference = response.CardId;
					// Cards from this form are always marked eligible for disbursement.
					request.IsEligibleForDisbursement = true;
					request.Status = true;
					request.PreferredCardProcessor = "payliance";
					var cardSave = await CardProvider.SaveCard(request);
					if (cardSave.Success && cardSave.PaymentId > 0)
					{
						cardSaved = true;
						Reload();
					}
				}
				else
				{
					throw new Exception("Could not deserialize card data.");
				}
			}
			catch (Exception ex)
			{
				// Every exception in the block, including the ones thrown above, is rewrapped here
				// with this prefix.
				throw new Exception("Error deserialzing card data. " + ex.Message);
			}
		}
	}

	private void ClosePayliance()
	{
		// Same destination rule as Reload, but without clearing the visibility flags.
		if (currentRoute.Contains("bank"))
		{
			NavigationManager.NavigateTo($"/loan-application/{AppId}/1#bank", replace: false, forceLoad: false);
		}
		else
		{
			NavigationManager.NavigateTo($"/loan-application/{AppId}/offers", replace: false, forceLoad: false);
		}
	}

	private async Task SetupPlugNPay()
	{

		var currentDate = DateTime.UtcNow;
		var year = currentDate.Year.ToString();
		// Keeps the last two characters of the year: for a four-digit year the start index is 2
		// and the length is 2.
		year = year.Substring(year.Length - 2, year.Length - (year.Length - 2));

		if (customer == null)
		{
			customer = SessionContext.Customer;
			if (customer == null)
			{
				customer = await ProfileProvider.GetCustomerProfile();
				SessionContext.SetCustomer(customer);
			}
		}

		// Concatenates the parts as text without padding: CustomerId 42, month 3, day 9 and minute
		// 5 give "42", the two year digits, then "395".
		var token = customer.CustomerId + year + currentDate.Month + currentDate.Day + currentDate.Minute;
		// The form posts back to a plugnpay sub-route of whichever add-card route the page was
		// opened on.
		var responseUrl = NavigationManager.BaseUri + $"loan-application/{AppId}/card/add/plugnpay";
		if (currentRoute.Contains("bank"))
		{
			responseUrl = NavigationManager.BaseUri + $"loan-application/{AppId}/bank/card/add/plugnpay";
		}

		await Js.InvokeVoidAsync("loadPlugNPayIframe", token, cardProcessorSettings.Username, responseUrl);
	}

	private async Task<TunlIframeUrlResponse> GetTunlIframeUrl(string processorName, string fundingName, uint customerId)
	{
		// PostUrl is the application's base URI.
		var request = new TunlApiRequest()
		{
			PreferredProcessor = processorName,
			PreferredFunding = fundingName,
			PostUrl = NavigationManager.BaseUri,
			CustomerId = customerId
		};

		var response = await CardProvider.GetTunlIframeUrl(request);
		return response;
	}

	private async Task<OmniaPayIframeUrlResponse> GetOmniaPayIframeUrl(string processorName, string fundingName, uint customerId)
	{
		// The application's base URI is the only referer URL sent.
		var request = new OmniaPayApiRequest()
		{
			PreferredProcessor = processorName,
			PreferredFunding = fundingName,
			CustomerId = customerId,
			RefererUrls = new List<string>
		{
			NavigationManager.BaseUri
		}
		};

		var response = await CardProvider.GetOmniaPayIframeUrl(request);
		return response;
	}

	private async Task SaveTunl(string data)
	{
		// Empty or whitespace data throws instead of being ignored.
		if (!string.IsNullOrWhiteSpace(data))
		{
			try
			{
				var response = new TunlCardAddResponse();
				response = JsonConvert.DeserializeObject<TunlCardAddResponse>(data);
				// Settings are fetched again so the processor and funding names written to the
				// card match the current configuration.
				cardProcessorSettings = await CardProvider.GetCreditCardProcessorSettings(CancellationToken.None);
				if (response != null)
				{
					if (!cardSaved)
					{
						// Only a Phardcode of "SUCCESS" is saved. Any other value returns without
						// a save or an error.
						if (response.Phardcode == "SUCCESS")
						{
							var request = new CustomerCardRequest();
							request.CardHolderName = response.CardholderName;
							request.CardReference = response.VaultToken;
							request.IsEligibleForDisbursement = false;
							request.Status = true;
							request.PreferredCardProcessor = cardProcessorSettings.ProviderName;
							request.PreferredFundingProcessor = cardProcessorSettings.FundingName;
							if (!string.IsNullOrWhiteSpace(response.ExpDate))
							{
								// The month is always the first two characters and the year is
								// always the last two, whichever length is sent: MMYY, MM/YY,
								// MMYYYY or MM/YYYY. Other lengths throw.
								switch (response.ExpDate.Length)
								{
									case 4:
										request.ExpireMonth = Convert.ToInt16(response.ExpDate.Substring(0, 2));
										request.ExpireYear = Convert.ToInt16(response.ExpDate.Substring(2, 2));
										break;
									case 5:
										request.ExpireMonth = Convert.ToInt16(response.ExpDate.Substring(0, 2));
										request.ExpireYear = Convert.ToInt16(response.ExpDate.Substring(3, 2));
										break;
									case 6:
										request.ExpireMonth = Convert.ToInt16(response.ExpDate.Substring(0, 2));
										request.ExpireYear = Convert.ToInt16(response.ExpDate.Substring(4, 2));
										break;
									case 7:
										request.ExpireMonth = Convert.ToInt16(response.ExpDate.Substring(0, 2));
										request.ExpireYear = Convert.ToInt16(response.ExpDate.Substring(5, 2));
										break;
									default:
										throw new Exception("Could not determine card expiration date supplied by provider. " + response.ExpDate);
								}
							}
							else
							{
								throw new Exception("Could not determine card expiration date supplied by provider. " + response.ExpDate);
							}
							// Takes the last four characters of Account only when it is longer
							// than four; an account of exactly four characters or fewer, or a null
							// account, is stored as "0000".
							if (response.Account != null && response.Account.Length > 4)
							{
								request.LastFourCardNumber = response.Account.Substring(response.Account.Length - 4);
							}
							else
							{
								request.LastFourCardNumber = "0000";
							}
							if (response.AdditionalTokens != null)
							{
								request.SecondaryToken = response.AdditionalTokens[0].Token;
							}

							var cardType = string.Empty;
							//for card provider as repay or funding provider as repay
							if (cardProcessorSettings.ProviderName == "repay" || cardProcessorSettings.FundingName == "repay")
							{
								if (response.AdditionalTokens != null && response.AdditionalTokens[0].FullResponse != null)
                                {
									if (response.AdditionalTokens.Count > 0)
									{
										request.IsEligibleForDisbursement = Convert.ToBoolean(
											response.AdditionalTokens[0].FullResponse.IsEligibleForDisbursement);
										if (response !=null && response.AdditionalTokens[0] != null && response.AdditionalTokens[0].FullResponse != null
											&& !string.IsNullOrWhiteSpace(response.AdditionalTokens[0].FullResponse.RepayCardType))
                                        {
											cardType = response.AdditionalTokens[0].FullResponse.RepayCardType;
										}
										else
                                        {
											throw new Exception("Card type (VISA, Mastercard, etc) could not be determined.");
										}												
									}
									else
									{
										throw new Exception("Additional token data not supplied. Please contact provider.");
									}
								}
							}
							// Reached only when cardType is still empty. "levlpay" or "usagpay" as
							// either name makes the card eligible for disbursement, and any other
							// setup makes it ineligible. Both take the type from response.Card and
							// throw when it is blank.
							if (string.IsNullOrEmpty(cardType) && (cardProcessorSettings.ProviderName == "levlpay" || cardProcessorSettings.ProviderName == "usagpay" || cardProcessorSettings.FundingName == "levlpay" || cardProcessorSettings.FundingName == "usagpay"))
							{
								request.IsEligibleForDisbursement = true;
								if (!string.IsNullOrWhiteSpace(response.Card))
                                {
									cardType = response.Card;
								}
								else
								{
									throw new Exception("Card type (VISA, Mastercard, etc) could not be determined.");
								}
							}
							else if (string.IsNullOrEmpty(cardType))
							{
								request.IsEligibleForDisbursement = false;
								if (!string.IsNullOrWhiteSpace(response.Card))
                                {
									cardType = response.Card;
								}
                                else
                                {
									throw new Exception("Card type (VISA, Mastercard, etc) could not be determined.");
								}
							}

							CardType responseCardType = 0;
							// Exact, case-sensitive match that also accepts "MC". Other values
							// leave the type at zero.
							switch (cardType)
							{
								case "VISA":
									responseCardType = CardType.Visa;
									break;
								case "MASTERCARD":
								case "MC":
									responseCardType = CardType.Mastercard;
									break;
								case "AMERICAN EXPRESS":
									responseCardType = CardType.AmericanExpress;
									break;
								case "DISCOVER":
									responseCardType = CardType.Discover;
									break;
							}
							request.CardType = responseCardType;
							var cardSave = await CardProvider.SaveCard(request);
							// Unlike SaveRepay, only Success is checked here, not PaymentId.
							if (cardSave.Success)
							{
								cardSaved = true;
								Reload();
							}
						}
					}
				}
				else
				{
					throw new Exception("Error processing card response: Data could not be parsed.");
				}
			}
			catch (Exception ex)
			{
				// Every inner exception comes out with this prefix added to its own message.
				throw new Exception("Error processing card response: " + ex.Message);
			}
		}
		else
		{
			throw new Exception("Error processing card response. No response found.");
		}
	}

	private async Task SaveOmniaPay(string data)
	{
		if (!string.IsNullOrWhiteSpace(data))
		{
			try
			{
				var response = new OmniaPayCardAddResponse();
				response = JsonConvert.DeserializeObject<OmniaPayCardAddResponse>(data);
				// Fetched again for the same reason as in SaveTunl.
				cardProcessorSettings = await CardProvider.GetCreditCardProcessorSettings(CancellationToken.None);
				if (response != null)
				{
					if (!cardSaved)
					{
						// Unlike SaveTunl, a status other than "SUCCESS" throws with the
						// provider's message, as does a response with no tokens.
						if (response.Status == "SUCCESS")
						{
							if (response.Tokens != null && response.Tokens.Count > 0)
							{
								// Only the first token is used. It supplies the card reference,
								// the disbursement eligibility and the card type.
								var token = response.Tokens[0];
								var request = new CustomerCardRequest();
								request.CardHolderName = response.CardholderName;
								request.CardReference = token.Token;
								request.IsEligibleForDisbursement = token.IsEligibleForDisbursement;
								request.Status = true;
								request.PreferredCardProcessor = cardProcessorSettings.ProviderName;
								request.PreferredFundingProcessor = cardProcessorSettings.FundingName;
								if (!string.IsNullOrWhiteSpace(response.ExpirationDate))
								{
									// Same layout rule as SaveTunl: the month is the first two
									// characters and the year is the last two.
									switch (response.ExpirationDate.Length)
									{
										case 4:
											request.ExpireMonth = Convert.ToInt16(response.ExpirationDate.Substring(0, 2));
											request.ExpireYear = Convert.ToInt16(response.ExpirationDate.Substring(2, 2));
											break;
										case 5:
											request.ExpireMonth = Convert.ToInt16(response.ExpirationDate.Substring(0, 2));
											request.ExpireYear = Convert.ToInt16(response.ExpirationDate.Substring(3, 2));
											break;
										case 6:
											request.ExpireMonth = Convert.ToInt16(response.ExpirationDate.Substring(0, 2));
											request.ExpireYear = Convert.ToInt16(response.ExpirationDate.Substring(4, 2));
											break;
										case 7:
											request.ExpireMonth = Convert.ToInt16(response.ExpirationDate.Substring(0, 2));
											request.ExpireYear = Convert.ToInt16(response.ExpirationDate.Substring(5, 2));
											break;
										default:
											throw new Exception("Could not determine card expiration date supplied by provider. " + response.ExpirationDate);
									}
								}
								else
								{
									throw new Exception("Could not determine card expiration date supplied by provider. " + response.ExpirationDate);
								}
								request.LastFourCardNumber = response.Last4;

								CardType responseCardType = 0;
								// Upper-cased first, so "Visa" and "visa" both map to Visa.
								switch (token.CardType.ToUpper())
								{
									case "VISA":
										responseCardType = CardType.Visa;
										break;
									case "MASTERCARD":
									case "MC":
										responseCardType = CardType.Mastercard;
										break;
									case "AMERICAN EXPRESS":
										responseCardType = CardType.AmericanExpress;
										break;
									case "DISCOVER":
										responseCardType = CardType.Discover;
										break;
								}
								request.CardType = responseCardType;
								var cardSave = await CardProvider.SaveCard(request);
								if (cardSave.Success)
								{
									cardSaved = true;
									Reload();
								}
							}
							else
                            {
								throw new Exception("Error processing card: " + response.Message);
							}
						}
                        else
                        {
							throw new Exception("Error processing card: " + response.Message);
						}
					}
				}
				else
				{
					throw new Exception("Error processing card response: Data could not be parsed.");
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error processing card response: " + ex.Message);
			}
		}
		else
		{
			throw new Exception("Error processing card response. No response found.");
		}
	}

	/// <summary>
	/// The form's token id goes to CardProvider.TokenizeFinixCard. A positive returned id counts as
	/// a saved card, and this method does not check cardSaved first.
	/// </summary>
	private async Task SaveFinix(string data)
    {
		if (!string.IsNullOrWhiteSpace(data))
		{
			try
			{
				var tokenData = new FinixTokenData();
				// System.Text.Json is used here, so property names must match case exactly by
				// default.
				tokenData = System.Text.Json.JsonSerializer.Deserialize<FinixTokenData>(data);
				if(tokenData != null && !string.IsNullOrWhiteSpace(tokenData.Id))
				{
					var id = await CardProvider.TokenizeFinixCard(tokenData.Id);
					if (id > 0)
					{
						cardSaved = true;
						Reload();
					}
				}
                else
                {
					throw new Exception("Error processing card response: No data found.");
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error processing card response: " + ex.Message);
			}
		}
		else
		{
			throw new Exception("Error processing card response. No response found.");
		}
	}
}
