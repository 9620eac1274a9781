/*
 * Wraps the loan-application HTTP API for the offer, funding, payment, consent and submission
 * steps. Each method builds a Flurl request from the ApiUrl in the shared SessionContext, attaches
 * the session's API key and bearer token, and appends path segments and query values taken from
 * its arguments. It then sends the request and maps the reply, JSON or raw string, to its return
 * type. The class keeps no state between calls, so the methods can be called in any order, but the
 * session's URL, key and token must already be set. Only GetApplicationDecision catches HTTP
 * errors; the other methods let Flurl's exceptions reach the caller.
 */
using Flurl;
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using Zenlaria.Lms.Api.Enumeration.Loan;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Shared.Api.Models.Card.Payliance;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers;
using Zenlaria.Shared.Api.Models.CustomerPortal.Offers.DecisionEngine;
using Zenlaria.Shared.Api.Models.Loan;
using Zenlaria.Shared.Api.Models.System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers
{
    /// <summary>
    /// Offers providers.
    /// </summary>
    public class OffersProvider
    {
        /// <summary>
        /// Read on every call for the base URL, API key and bearer token, so each request uses the
        /// values the session holds at that moment, not values captured at construction.
        /// </summary>
        private readonly SessionContext sessionContext;
        /// <summary>
        /// Used only by GetApplicationDecision, to leave the page when the decision call is
        /// rejected with status 400.
        /// </summary>
        private readonly NavigationManager navigationManager;

        /// <summary>
        /// Offers provider constructor.
        /// </summary>
        /// <param name="sessionContext"></param>
        public OffersProvider(SessionContext sessionContext, 
            NavigationManager navigationManager)
        {
            // Both dependencies are checked here so that a null one fails at construction instead
            // of surfacing later as a NullReferenceException inside a request.
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            this.navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
        }

        /// <summary>
        /// Gets the decision result for specified application id.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="cancellation">The cancellation token.</param>
        /// <returns><see cref="DecisionResult"/></returns>
        public async Task<DecisionResult> GetApplicationDecision(string applicationId, CancellationToken cancellation)
        {
            // Stays null unless the request succeeds, so callers must handle a null DecisionResult
            // whenever a FlurlHttpException was caught.
            DecisionResult result = null;
            try
            {
               // Posts an empty string body to api/application/{applicationId}/decision/full; the
               // path alone identifies the application.
               result = await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment($"decision/full")
                .PostAsync(new StringContent(string.Empty), cancellation)
                .ReceiveJson<DecisionResult>();
            } catch (FlurlHttpException flurlEx) {
                // Only a 400 response redirects. Any other FlurlHttpException, including one with
                // no response where StatusCode is null, is swallowed and null is returned without
                // navigating. Exceptions of other types are not caught here.
                if(flurlEx.StatusCode == 400) {
                    // Passing true forces a full page load of
                    // /loan-application/{applicationId}/error instead of client-side routing; the
                    // method still returns null afterwards.
                    navigationManager.NavigateTo($"/loan-application/{applicationId}/error",true);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the loan amounts for the offered loan models.
        /// </summary>
        /// <returns></returns>
        public async Task<List<LoanAmounts>> GetLoanAmounts(string applicationId , int[] offeredLoanModelIds, CancellationToken cancellation)
        {
            // Builds one "loanModelIdArray=<id>" string per id. For example, ids [3, 7] give
            // "loanModelIdArray=3" and "loanModelIdArray=7". An empty array yields no entries, and
            // a null array throws from Count().
            string[] loanModels = new string[offeredLoanModelIds.Count()];
            for(int i=0;i<offeredLoanModelIds.Count();i++)
            {
                loanModels[i]= "loanModelIdArray="+offeredLoanModelIds[i];
            }
            // The built strings are handed to SetQueryParams as the query for
            // api/Application/{applicationId}/loan_models/Amounts.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/Application")
                .AppendPathSegment($"{applicationId}")
                .AppendPathSegment($"loan_models/Amounts")
                .SetQueryParams(loanModels)
                .GetJsonAsync<List<LoanAmounts>>(cancellation);
        }

        /// <summary>
        /// Gets the available funding methods.
        /// </summary>
        /// <param name="loanModelId"></param>
        /// <param name="cancellation"></param>
        /// <returns></returns>
        public async Task<FundingMethodResponse> GetAvailableFundingMethods(int loanModelId, CancellationToken cancellation, Guid? applicationId = null)
        {
            // Kept as an IFlurlRequest so the optional query parameter can be added before the
            // request is sent.
            IFlurlRequest request = sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/loans/loanmodel")
                .AppendPathSegment(loanModelId)
                .AppendPathSegment($"funding/methods");

            // nameof yields the query key "applicationId". Without a value the URL has no query
            // string, so loan model 12 requests only .../loanmodel/12/funding/methods.
            if (applicationId is not null && applicationId.HasValue)
            {
                request = request.SetQueryParam(nameof(applicationId), applicationId.Value, NullValueHandling.Remove);
            }

            // The caller's token cancels only this GET; the query, if any, is already on the
            // request.
            return await request
                .GetJsonAsync<FundingMethodResponse>(cancellation);
        }

        /// <summary>
        /// Gets card header signature from payliance.
        /// </summary>
        /// <param name="signatureRequest">The CardHeaderSignatureRequest.</param>
        /// <returns>Card header signature.</returns>
        public async Task<string> GetCardHeaderSignature(CardHeaderSignatureRequest signatureRequest)
        {
            // ReceiveString returns the response body as written, with no JSON decoding.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Company/CreditCardProcessors/GetCardHeaderSignature")
                .PostJsonAsync(signatureRequest)
                .ReceiveString();
        }

        /// <summary>
        /// Gets Loan Values.
        /// </summary>
        /// <returns></returns>
        public async Task<LoanValues> GetLoanValues(LoanEstimateRequest request)
        {
            // Posts the estimate request as JSON and maps the reply to LoanValues. Like the other
            // methods here that take no token, it cannot be cancelled.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/application/loan/estimate")
                .PostJsonAsync(request)
                .ReceiveJson<LoanValues>();
        }

        /// <summary>
        /// Get Ach Type Funding Methods By LoanModelId.
        /// </summary>
        /// <returns></returns>
        public async Task<StoreLoanModelFundingMethods> GetAchTypeByLoanModelId(Guid applicationId, int loanModelId)
        {
            // The loan model id comes before the application id in the path:
            // api/CustomerPortal/Loans/LoanModel/{loanModelId}/{applicationId}.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Loans/LoanModel")
                .AppendPathSegment(loanModelId)
                .AppendPathSegment(applicationId)
                .GetJsonAsync<StoreLoanModelFundingMethods>();
        }

        /// <summary>
        /// Checks is customer valid for loan app.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetCustomerValidForLoanApply()
        {
            // The request carries no customer id, only the session's key and token, and the reply
            // is read as a single boolean.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Customer/Loan/IsEligible")
                .GetJsonAsync<bool>();
        }

        /// <summary>
        /// Saves consent documents.
        /// </summary>
        /// <param name="applicationId">The ApplicationId.</param>
        /// <returns></returns>
        public async Task SaveConsentDocs(string applicationId)
        {
            // Sends a POST with no body to
            // api/application/{applicationId}/customer/applicationconsentdocuments and discards
            // the reply. A non-success status surfaces as a FlurlHttpException.
            await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/application")
                .AppendPathSegment($"{applicationId}")
                .AppendPathSegment($"/customer/applicationconsentdocuments")
                .PostAsync(null);
        }

        /// <summary>
        /// Posts to api/customerportal/customer/communications/optin/{applicationId} and discards
        /// the reply.
        /// </summary>
        public async Task CustomerBusinessOptIn(string applicationId)
        {
            // The two values are sent as the JSON array [128, 256]; they are fixed and not derived
            // from any argument.
            var constraints = new List<uint>() { 128u, 256u }; 
            await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/customerportal/customer/communications/optin")
                .AppendPathSegment($"{applicationId}")
                .PostJsonAsync(constraints);
        }

        /// <summary>
        /// Submits the application.
        /// </summary>
        /// <returns></returns>
        public async Task<ApplicationSubmitResponse> SubmitApplication(string applicationId, ApplicationSubmitRequest submitRequest)
        {
            // Posts the request to api/application/{applicationId}/submit and returns the decoded
            // ApplicationSubmitResponse.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/application")
                .AppendPathSegment($"{applicationId}")
                .AppendPathSegment($"/submit")
                .PostJsonAsync(submitRequest)
                .ReceiveJson<ApplicationSubmitResponse>();
        }

        /// <summary>
        /// Checks the SAS log for an OTP response.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckSASLogForOTPResponse(string applicationId)
        {
            // Returns the server's boolean reply for
            // api/LexisNexis/CheckSASLogForOTPResponse/{applicationId}; no body is sent.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/LexisNexis/CheckSASLogForOTPResponse")
                .AppendPathSegment($"{applicationId}")
                .GetJsonAsync<bool>();
        }

       /// <summary>
       /// Gets payment methods.
       /// </summary>
        public async Task<AvailablePaymentMethodsResponse> GetAvailablePaymentMethods(int loanModelId, Guid applicationId, uint loanId)
        {
            // Only the loan id and application id travel in the JSON body; the loan model id goes
            // in the path.
            var requestModel = new AvailablePaymentMethodsRequest
            {
                LoanId =loanId,
                ApplicationId = applicationId,
            };

            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Loans/Payments/Methods/LoanModels")
                .AppendPathSegment($"{loanModelId}")
                .PostJsonAsync(requestModel)
                .ReceiveJson<AvailablePaymentMethodsResponse>();
        }

        /// <summary>
        /// Get Fees that gets applied for selected funding type
        /// </summary>
        /// <returns>List of FundingMethodFees</returns>
        public async Task<List<FundingMethodFeeModel>> GetFundingMethodFees(int? loanModelId, FundingType fundingType, decimal? loanAmount ,Guid? applicationId = null)
        {
            // loanModelId and loanAmount are nullable and appended directly as segments.
            // fundingType is interpolated, so its segment is the enum member's name, not its
            // number. For model 4 and amount 500m the path is
            // .../LoanModel/4/Funding/Methods/{name}/Fees/500.
            IFlurlRequest request = sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Loans/LoanModel")
                .AppendPathSegment(loanModelId)
                .AppendPathSegment($"/Funding/Methods")
                .AppendPathSegment($"{fundingType}")
                .AppendPathSegment($"/Fees")
                .AppendPathSegment(loanAmount);

            // Handles the optional query the same way as GetAvailableFundingMethods: the
            // applicationId parameter appears only when a value is given.
            if (applicationId is not null && applicationId.HasValue)
            {
                request = request.SetQueryParam(nameof(applicationId), applicationId.Value, NullValueHandling.Remove);
            }

            // No cancellation token is passed here, unlike in GetAvailableFundingMethods.
            return await request
                .GetJsonAsync<List<FundingMethodFeeModel>>();
        }

        /// <summary>
        /// Gets the Preferred banking provider.
        /// </summary>
        public async Task<RuleModel> GetPreferredBankingProvider()
        {
            // This getter and the next one send only the headers and map the JSON reply to
            // RuleModel.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Company/PreferredBankInformationProvider")
                .GetJsonAsync<RuleModel>();
        }

        /// <summary>
        /// Gets the Refinance restricetd to loan model rule value.
        /// </summary>
        public async Task<RuleModel> GetRefiRestrictedToLoanModelRule()
        {
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Company/GetRefinanceRestrictedToCurrentLoanModelRule")
                .GetJsonAsync<RuleModel>();
        }

        /// <summary>
        /// Gets loan details by id.
        /// </summary>
        public async Task<LoanCard> GetLoanDetails(uint loanId, CancellationToken cancellation)
        {
            // loanId becomes a path segment, and the caller's token can cancel this request.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/Loans/Details")
                .AppendPathSegment(loanId)
                .GetJsonAsync<LoanCard>(cancellation);
        }

        /// <summary>
        /// Gets the required refinance payment for a loan.
        /// </summary>
        public async Task<RefinanceEstimate> GetRequiredPayment(uint loanId, uint amountRequested)
        {
            // Both numbers go into the path in this order. For example, loan 42 with amount 1000
            // requests api/CustomerPortal/refinance/42/1000/estimate.
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/CustomerPortal/refinance")
                .AppendPathSegment($"{loanId}")
                .AppendPathSegment($"{amountRequested}")
                .AppendPathSegment($"estimate")
                .GetJsonAsync<RefinanceEstimate>();
        }

        /// <summary>
        /// Check for present offers per ApplicationId.
        /// </summary>
        /// <param name="appId">AppId.</param>
        /// <returns></returns>
        public async Task<bool> GetPresentOffersByApplicationId(Guid appId)
        {
            // The id is interpolated into a single segment using Guid's default hyphenated format,
            // giving api/application/{guid}/presentOffer.
            return await sessionContext.RelatedProducts.ApiUrl
                 .WithHeader("x-api-key", sessionContext.ApiKey)
                 .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                 .AppendPathSegment($"/api/application/{appId}/presentOffer")
                 .GetJsonAsync<bool>();
        }
    }
}
