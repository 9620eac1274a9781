/*
 * Wraps the loan-application REST API behind the session's related-products API URL. Each method
 * builds one Flurl request from that base URL, sends it, and returns the JSON reply as a model.
 * Every request carries the session API key in an x-api-key header. Whether a bearer token is also
 * sent depends on the method: always, only when the session is authenticated, only when
 * authenticated and the user is not a System user, or never. The session is read again on every
 * call, so a new token or URL in the session applies to the next request without rebuilding this
 * provider. Most methods let Flurl exceptions reach the caller; the store, submit and
 * retail-portal methods instead catch every exception and return a response object that carries
 * the error.
 */
using Flurl;
using Flurl.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2;
using Zenlaria.Shared.Api.Models.CustomerPortal.Decision;
using Zenlaria.Shared.Api.Models.CustomerPortal.Loan;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers
{
    /// <summary>
    /// Its only state is the two injected dependencies below, so calls share nothing except the
    /// session they read.
    /// </summary>
    public class LoanApplicationProvider
    {
        /// <summary>
        /// Supplies the API base URL, API key, authentication token, IsAuthenticated and UserKind
        /// that each method reads at the moment it builds its request.
        /// </summary>
        private readonly SessionContext sessionContext;
        /// <summary>
        /// Only SendDecisionEmail uses this, to read the feature flag that decides which portal URL
        /// goes into the decision email.
        /// </summary>
        private readonly SystemProvider systemProvider;

        public LoanApplicationProvider(SessionContext sessionContext, SystemProvider systemProvider)
        {
            // Both dependencies are required. A null argument throws ArgumentNullException here,
            // not a NullReferenceException on the first request.
            this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
            this.systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
        }

        /// <summary>
        /// Reads the version-one application model. The Authorization header is always set from the
        /// session token, even for a session that is not authenticated. When the session is
        /// authenticated, WithOAuthBearerToken then sets that header again from the same token.
        /// </summary>
        public async Task<ApplicationModel> GetApplication(Guid applicationId, CancellationToken cancellation)
        {
            // AppendPathSegment handles the slashes in "/api/application", so the URL becomes the
            // base, then api/application, then the Guid in its default hyphenated form.
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId);

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            // ResponseContentRead makes the call complete only after the whole body is buffered.
            // By default Flurl throws on a non-success status, and nothing here catches it.
            return await request.GetJsonAsync<ApplicationModel>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Version-two read. An anonymous session sends only the API key, with no Authorization
        /// header at all.
        /// </summary>
        public async Task<ApplicationModelV2> GetApplicationV2(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application/v2")
                .AppendPathSegment(applicationId);

            // System users are left without a bearer token even when authenticated.
            // SaveApplicationV2, SaveSelectedConsents, GetConsentDocuments and
            // CheckCustomerEligibility apply the same two-part test.
            if (sessionContext.IsAuthenticated && sessionContext.UserKind != UserKind.System)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<ApplicationModelV2>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Creates a version-one application using the API key only. It returns the Guid from the
        /// response body, which the other methods take as applicationId.
        /// </summary>
        public async Task<Guid> NewApplication(ApplicationModel application, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .PostJsonAsync(application, cancellation, HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<Guid>();
        }

        /// <summary>
        /// The code travels as a path segment after api/application/qrcodes, not as a query string.
        /// The result is the bool the server returns.
        /// </summary>
        public async Task<bool> IsValidQrCode(string qrCode, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment("qrcodes")
                .AppendPathSegment(qrCode)
                .GetJsonAsync<bool>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Takes no cancellation token and passes default, so the caller cannot cancel this
        /// request. A JSON null body gives a null result. "qrcodes/config" is appended as one
        /// segment and keeps its slash.
        /// </summary>
        public async Task<QrCodeConfigurationModel?> GetQrCodeConfiguration()
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment("qrcodes/config")
                .GetJsonAsync<QrCodeConfigurationModel?>(default, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Posts to api/application/v2/Create and returns the new application's Guid. No bearer
        /// token is sent.
        /// </summary>
        public async Task<Guid> NewApplicationV2(ApplicationModelV2 applicationV2, string? qrCode, CancellationToken cancellation)
        {
            var request = sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment("v2")
                .AppendPathSegment("Create");

            // A null, empty or whitespace code adds no qr parameter, so the URL matches a plain
            // creation. Any other code is URL-encoded, because isEncoded is false.
            if (!string.IsNullOrWhiteSpace(qrCode))
            {
                request = request.SetQueryParam("qr", qrCode, false, Flurl.NullValueHandling.Remove);
            }

            // The Guid is read from the response body only after the POST succeeds. A failed
            // status throws before ReceiveJson runs.
            return await request.PostJsonAsync(applicationV2, cancellation, HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<Guid>();
        }

        /// <summary>
        /// Sends the bearer token without checking IsAuthenticated. The body is an empty anonymous
        /// object, which serializes as {}, so the URL and headers are all the request carries.
        /// </summary>
        public async Task<Guid> NewReturningApplication(CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/customerportal/customer/application")
                .PostJsonAsync(new { }, cancellation, HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<Guid>();
        }

        /// <summary>
        /// Gets the id from api/customerportal/customer/application/latest, always with the bearer
        /// token. A JSON null reply becomes a null Guid?, not an exception.
        /// </summary>
        public async Task<Guid?> GetExistingApplicationId(CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/customerportal/customer/application/latest")
                .GetJsonAsync<Guid?>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Returns the version number as uint?, so a JSON null reply gives null instead of zero.
        /// The bearer token is sent unconditionally.
        /// </summary>
        public async Task<uint?> GetApplicationVersion(Guid applicationId, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("Version")
                .GetJsonAsync<uint?>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Asks the server whether the token's holder may use this application. The result is the
        /// server's bool; a non-success status throws rather than returning false.
        /// </summary>
        public async Task<bool> VerifyApplicationAccess(Guid applicationId, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/customerportal/customer/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("verify")
                .GetJsonAsync<bool>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Fetches the launch actions for an application from api/application/{id}/launch_actions,
        /// always sending the bearer token.
        /// </summary>
        public async Task<LaunchActionsResponse> GetLaunchActions(Guid applicationId, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("launch_actions")
                .GetJsonAsync<LaunchActionsResponse>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Posts the whole version-one model to the same path GetApplication reads from. It uses
        /// the API key only and discards the response body.
        /// </summary>
        public async Task SaveApplication(Guid applicationId, ApplicationModel application, CancellationToken cancellation)
        {
            await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .PostJsonAsync(application, cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Version-two save to api/application/v2/{id}. Bearer handling matches GetApplicationV2,
        /// so a System user saves with the API key alone.
        /// </summary>
        public async Task SaveApplicationV2(Guid applicationId, ApplicationModelV2 applicationV2, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment("v2")
                .AppendPathSegment(applicationId);

            if (sessionContext.IsAuthenticated && sessionContext.UserKind != UserKind.System)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            await request.PostJsonAsync(applicationV2, cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// The application id goes both in the path and as the JSON body, which is a bare quoted
        /// Guid string. The leading slash in "/withdraw" is absorbed when the segment is appended.
        /// </summary>
        public async Task WithdrawApplication(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("/withdraw");

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            await request.PostJsonAsync(applicationId, cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Any exception, including one raised by cancellation or by a failed status, is caught and
        /// turned into a new ResolvedStoreResult. Callers therefore get an object back in every
        /// case, and a failure looks like a result with default values.
        /// </summary>
        public async Task<ResolvedStoreResult?> ResolveStore(Guid applicationId, uint selectedStoreId, CancellationToken cancellation)
        {
            try
            {
                // The body carries only the chosen store id. Properties of ResolvedStoreRequest
                // that are not set keep their defaults.
                var request = new ResolvedStoreRequest
                {
                    SelectedStoreLocation = selectedStoreId,
                };

                // The Guid is interpolated into one segment string, which gives
                // api/application/{applicationId}/situate after the base URL.
                var flurlRequest = sessionContext
                    .RelatedProducts
                    .ApiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .AppendPathSegment($"/api/application/{applicationId}/situate");

                if (sessionContext.IsAuthenticated)
                {
                    flurlRequest = flurlRequest.WithOAuthBearerToken(sessionContext.AuthenticationToken);
                }

                return await flurlRequest
                    .PostJsonAsync(request, cancellation, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<ResolvedStoreResult>();
            }
            catch (Exception)
            {
                // This instance holds only the defaults its type assigns, and the exception's
                // details are dropped.
                return new ResolvedStoreResult();
            }
        }

        /// <summary>
        /// Posts the selected consent ids as a JSON array to a path that encodes the section type
        /// and borrower number. An empty array is posted as [], and whether that clears the
        /// selection is up to the server.
        /// </summary>
        public async Task SaveSelectedConsents(Guid applicationId, uint sectionTypeId, uint borrowerNumber, uint[] selectedConsentIds, CancellationToken cancellation)
        {
            // As in GetApplication, the Authorization header is set from the token even for
            // anonymous or System sessions. So the UserKind test below does not by itself keep the
            // token off the request.
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment($"/api/application/{applicationId}/consents/section/{sectionTypeId}/borrower/{borrowerNumber}/select");

            if (sessionContext.IsAuthenticated && sessionContext.UserKind != UserKind.System)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            await request.PostJsonAsync(selectedConsentIds, cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Before building the request, this is the only method that checks the base URL. A null or
        /// empty URL throws a plain Exception with a message instead of letting Flurl fail on it.
        /// </summary>
        public async Task<ApplicationConfiguration> GetApplicationConfiguration(Guid applicationId, CancellationToken cancellation)
        {
            var apiUrl = sessionContext.RelatedProducts.ApiUrl;

            var apiKey = sessionContext.ApiKey;
            if (string.IsNullOrEmpty(apiUrl))
            {
                throw new Exception("Unable to determine api url to get the application configuration.");
            }

            // The Authorization header is always sent, with "Bearer " followed by whatever token
            // the session holds.
            return await apiUrl
                .WithHeader("x-api-key", apiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("configuration")
                .GetJsonAsync<ApplicationConfiguration>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Asks the server to sync the customer for this application. The empty StringContent sends
        /// a POST with no payload, and the response body is not read.
        /// </summary>
        public async Task Sync(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("customer/sync");

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            await request.PostAsync(new StringContent(string.Empty), cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Path api/application/{id}/customer/HasPreQualSubmitted, always with the bearer token.
        /// The bool comes straight from the server.
        /// </summary>
        public async Task<bool> HasPreQualDataSubmitted(Guid applicationId, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("customer")
                .AppendPathSegment("HasPreQualSubmitted")
                .GetJsonAsync<bool>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Posts an empty body to initialSubmit. Any exception becomes a model with IsError true
        /// and the exception's message, so callers must check IsError rather than catch.
        /// </summary>
        public async Task<ApplicationInitialSubmitResponseModel?> InitialSubmit(Guid applicationId, CancellationToken cancellation)
        {
            var apiUrl = sessionContext.RelatedProducts.ApiUrl;

            try
            {
                return await apiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                    .AppendPathSegment("/api/application")
                    .AppendPathSegment(applicationId)
                    .AppendPathSegment("initialSubmit")
                    .PostAsync(new StringContent(string.Empty), cancellation, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<ApplicationInitialSubmitResponseModel?>();
            }
            catch (Exception ex)
            {
                return new ApplicationInitialSubmitResponseModel
                {
                    IsError = true,
                    ErrorMessage = ex.Message.ToString()
                };
            }
        }

        /// <summary>
        /// Same flow as InitialSubmit against the preQualInitialSubmit endpoint, with the same
        /// conversion of every failure into an IsError model.
        /// </summary>
        public async Task<ApplicationInitialSubmitResponseModel?> PreQualInitialSubmit(Guid applicationId, CancellationToken cancellation)
        {
            var apiUrl = sessionContext.RelatedProducts.ApiUrl;

            try
            {
                return await apiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("preQualInitialSubmit")
                .PostAsync(new StringContent(string.Empty), cancellation, HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<ApplicationInitialSubmitResponseModel?>();
            }
            catch (Exception ex)
            {
                return new ApplicationInitialSubmitResponseModel
                {
                    IsError = true,
                    ErrorMessage = ex.Message.ToString()
                };
            }
        }

        /// <summary>
        /// Reads customer/exists for the application, always with the bearer token. Failures
        /// propagate as Flurl exceptions.
        /// </summary>
        public async Task<CustomerExistsResponse> CustomerExists(Guid applicationId, CancellationToken cancellation)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("customer/exists")
                .GetJsonAsync<CustomerExistsResponse>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// The bearer token is set unconditionally in the chain. When the token is not blank, the
        /// check below sets it again with the same value, so the header is present either way.
        /// </summary>
        public async Task<ApplicationIntegratedConsentConfigurationModel[]> GetIntegratedConsentConfiguration(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("consents/configuration");

            if (!string.IsNullOrWhiteSpace(sessionContext.AuthenticationToken))
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<ApplicationIntegratedConsentConfigurationModel[]>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Fetches customer/consentsAndDisclosures as an array. Bearer handling follows the
        /// authenticated-and-not-System rule.
        /// </summary>
        public async Task<PrintChainConsentDocumentModel[]> GetConsentDocuments(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("customer/consentsAndDisclosures");

            if (sessionContext.IsAuthenticated && sessionContext.UserKind != UserKind.System)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<PrintChainConsentDocumentModel[]>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// AppendPathSegments appends its arguments in order, giving
        /// api/application/{id}/eligibility/checkeligibility.
        /// </summary>
        public async Task<CustomerEligibilityResponse> CheckCustomerEligibility(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegments("eligibility", "checkeligibility");

            if (sessionContext.IsAuthenticated && sessionContext.UserKind != UserKind.System)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<CustomerEligibilityResponse>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Picks the portal link for the decision email, then posts it. The feature flag is awaited
        /// first, so if reading it throws, no email request is sent.
        /// </summary>
        public async Task SendDecisionEmail(Guid applicationId, CancellationToken cancellation)
        {
            var requestData = new EmailDecisionRequest();
            string? customerPortalBaseUrl = null;

            // Flag on uses BlazorCustomerPortalUrl; flag off uses CustomerPortalUrl. Whichever one
            // is chosen may still be null, which the next step handles.
            if (await systemProvider.GetFeatureFlag(SystemFlag.NewCustomerPortal))
            {
                // Link the email back to the retail portal
                customerPortalBaseUrl = sessionContext.RelatedProducts.BlazorCustomerPortalUrl;
            }
            else
            {
                // Use the Customer Portal Url
                customerPortalBaseUrl = sessionContext.RelatedProducts.CustomerPortalUrl;
            }

            if (customerPortalBaseUrl != null)
            {
                // The chosen URL is sent as is, with no path or application id added here.
                requestData.LinkUrl = customerPortalBaseUrl;
            }
            else
            {
                // The api requires a link url
                requestData.LinkUrl = "n/a";
            }

            var request = sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("decision/email");

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            // The request body is the EmailDecisionRequest with only LinkUrl set. Its other
            // properties keep their defaults.
            await request.PostJsonAsync(requestData, cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// The date goes into the path as four-digit year, two-digit month and two-digit day joined
        /// by hyphens, so any time of day is dropped before the server compares it with the pay
        /// frequency.
        /// </summary>
        public async Task<bool> GetDateMatchesPayFrequency(uint payFrequencyId, DateTime lastPayDate, CancellationToken cancellation)
        {
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api/CustomerPortal/Company/PayFrequencies")
                .AppendPathSegment(payFrequencyId)
                .AppendPathSegment("Matches")
                .AppendPathSegment(lastPayDate.ToString("yyyy-MM-dd"))
                .GetJsonAsync<bool>(cancellation, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Posts the whole income section and returns the pay frequency id the server matches it
        /// to. No bearer token is sent.
        /// </summary>
        public async Task<uint> GetPayFrequencyId(IncomeSectionData incomeSectionData, CancellationToken cancellation)
        {
            return await sessionContext.RelatedProducts.ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api/CustomerPortal/Company/PayFrequencies/Match/IncomeSectionData/PayFrequencyId")
                .PostJsonAsync(incomeSectionData, cancellation, HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<uint>();
        }

        /// <summary>
        /// Downloads the decision document into memory as raw bytes. It is always labelled
        /// application/pdf, whatever content the server actually sends.
        /// </summary>
        public async Task<FileContentResult> GetDecisionDocument(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("/api/application")
                .AppendPathSegment(applicationId)
                .AppendPathSegment("/decision/document");

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            // The whole body is buffered before FileContentResult is built. The document's size
            // therefore sets how much memory this uses.
            return new FileContentResult(await request.GetBytesAsync(cancellation, HttpCompletionOption.ResponseContentRead), "application/pdf");
        }

        /// <summary>
        /// Reads a uint for the application from api/customerportal/refinance/checkForLoan/{id}.
        /// The request is sent with the default token.
        /// </summary>
        public async Task<uint> CheckForRefinanceLoan(Guid applicationId, CancellationToken cancellation)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api/customerportal/refinance/checkForLoan")
                .AppendPathSegment(applicationId);

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<uint>(default, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Reads one loan by its numeric id. There is no cancellation parameter, so the request
        /// runs with the default token.
        /// </summary>
        public async Task<LoanResponse> GetLoanDetails(uint loanId)
        {
            var request = sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api/customerportal/Loans")
                .AppendPathSegment(loanId);

            if (sessionContext.IsAuthenticated)
            {
                request = request.WithOAuthBearerToken(sessionContext.AuthenticationToken);
            }

            return await request.GetJsonAsync<LoanResponse>(default, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Reads the status with the API key only, whatever the session's authentication state, and
        /// converts the JSON into the ApplicationStatus enumeration.
        /// </summary>
        public async Task<ApplicationStatus> GetApplicationStatus(Guid applicationId)
        {
            return await sessionContext
                .RelatedProducts
                .ApiUrl
                .WithHeader("x-api-key", sessionContext.ApiKey)
                .AppendPathSegment("api/application/GetApplicationStatus")
                .AppendPathSegment(applicationId)
                .GetJsonAsync<ApplicationStatus>(default, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Overloads GetApplication by parameter count. This form reads the retail-portal model and
        /// converts any exception into a model with IsError set and the exception's message.
        /// </summary>
        public async Task<RetailPortalLoanApplicationModel> GetApplication(Guid publicId)
        {
            RetailPortalLoanApplicationModel result;
            try
            {
                result = await sessionContext
                    .RelatedProducts
                    .ApiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                    .AppendPathSegment("api/RetailPortal/Application")
                    .AppendPathSegment(publicId)
                    .GetJsonAsync<RetailPortalLoanApplicationModel>(default, HttpCompletionOption.ResponseContentRead);
            }
            catch (Exception ex)
            {
                var output = new RetailPortalLoanApplicationModel
                {
                    IsError = true,
                    ErrorMessage = ex.Message.ToString()
                };
                return output;
            }

            // Reached only when the request and deserialization both succeeded, so result has
            // always been assigned here.
            return result;
        }

        public async Task<RetailPortalUserLocationResponse> GetUserLocationInfo()
        {
            // Fixed at zero, so the request always goes to api/RetailPortal/User/0/locations.
            uint id = 0;
            try
            {
                return await sessionContext.RelatedProducts.ApiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                    .AppendPathSegment("api/RetailPortal/User")
                    .AppendPathSegment(id)
                    .AppendPathSegment("locations")
                    .GetJsonAsync<RetailPortalUserLocationResponse>(default, HttpCompletionOption.ResponseContentRead);
            }
            catch (Exception ex)
            {
                // Only ErrorMessage is set. Unlike the other error models, this type gets no
                // IsError flag here.
                return new RetailPortalUserLocationResponse
                {
                    ErrorMessage = ex.Message.ToString()
                };
            }
        }

        /// <summary>
        /// Reads the partner record from api/RetailPortal/Partner. Any failure comes back as a
        /// response carrying only the exception message.
        /// </summary>
        public async Task<RetailPortalPartnerResponse> GetPartnerInfo()
        {
            try
            {
                return await sessionContext.RelatedProducts.ApiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                    .AppendPathSegment("api/RetailPortal/Partner")
                    .GetJsonAsync<RetailPortalPartnerResponse>(default, HttpCompletionOption.ResponseContentRead);
            }
            catch (Exception ex)
            {
                var output = new RetailPortalPartnerResponse
                {
                    ErrorMessage = ex.Message.ToString()
                };
                return output;
            }
        }

        /// <summary>
        /// Posts the request model to api/Communication/TextApplicationLink without a cancellation
        /// token. Any failure yields Result false plus the exception message, so callers must check
        /// Result.
        /// </summary>
        public async Task<SendMessageResponseModel> SendMessageWithLoanApplicationLink(SendMessageRequestModel request)
        {
            try
            {
                return await sessionContext.RelatedProducts.ApiUrl
                    .WithHeader("x-api-key", sessionContext.ApiKey)
                    .WithHeader("Authorization", "Bearer " + sessionContext.AuthenticationToken)
                    .AppendPathSegment("api/Communication/TextApplicationLink")
                    .PostJsonAsync(request)
                    .ReceiveJson<SendMessageResponseModel>();
            }
            catch (Exception ex)
            {
                var output = new SendMessageResponseModel
                {
                    Result = false,
                    ErrorMessage = ex.Message.ToString()
                };
                return output;
            }
        }
    }
}
