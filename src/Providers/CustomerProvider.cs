/*
 * Wraps HTTP calls about a customer's vehicles and vehicle valuation lookups against the
 * related-products API. Every method starts from the base URL held in the shared SessionContext,
 * adds its API key as an x-api-key header and its authentication token as a bearer token, appends
 * a route, and deserializes the JSON reply into the return type. No state is kept between calls
 * beyond the session context passed in at construction, so each request uses whatever key and
 * token that context holds at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Core;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class CustomerProvider
{
    /// <summary>
    /// Source of the base URL, API key and auth token for every request; its properties are read on
    /// each call, so a token changed on the context is sent by later calls.
    /// </summary>
    private readonly SessionContext sessionContext;

    public CustomerProvider(SessionContext sessionContext)
    {
        // Rejecting null here makes a missing context fail at construction instead of as a
        // NullReferenceException on the first request.
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
    }

    /// <summary>
    /// Fetches the vehicles stored for the customer of the given application; the application id
    /// sits in the middle of the route, before customer/GetCustomerVehicles.
    /// </summary>
    public async Task<List<Zenlaria.Shared.Api.Models.Customer.CustomerVehicle>> GetCustomerVehicles(Guid applicationId)
    {
        var customerVehicles = await sessionContext.RelatedProducts.ApiUrl
                                                   .WithHeader("x-api-key", sessionContext.ApiKey)
                                                   .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                   .AppendPathSegment($"api/application/{applicationId}/customer/GetCustomerVehicles")
                                                   .GetJsonAsync<List<Zenlaria.Shared.Api.Models.Customer.CustomerVehicle>>();

        return customerVehicles;
    }

    /// <summary>
    /// Unlike GetCustomerVehicles, the application id is the last route segment and the reply is
    /// read as VehiclePropertyModel items rather than the shared CustomerVehicle type.
    /// </summary>
    public async Task<List<Model.Application.VehiclePropertyModel>> GetCustomerVehiclesInLoanApplications(Guid applicationId)
    {
        var customerVehicles = await sessionContext.RelatedProducts.ApiUrl
                                                   .WithHeader("x-api-key", sessionContext.ApiKey)
                                                   .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                   .AppendPathSegment($"api/application/GetCustomerVehiclesInLoanApplications/{applicationId}")
                                                   .GetJsonAsync<List<Model.Application.VehiclePropertyModel>>();

        return customerVehicles;
    }

    public async Task<Zenlaria.App.Components.Models.BlackbookResponse> GetVehiclesByVin(string vin)
    {
        // The VIN is concatenated onto the route as its last segment; no cancellation token is
        // passed, so the caller cannot cancel this lookup.
        return await sessionContext.RelatedProducts.ApiUrl
                                                .WithHeader("x-api-key", sessionContext.ApiKey)
                                                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                .AppendPathSegment($"api/appraisal/BlackBookSOAP/PassengerVehiclesByVin/" + vin)
                                                .GetJsonAsync<Zenlaria.App.Components.Models.BlackbookResponse>();
    }

    public async Task<List<Zenlaria.Shared.Api.Models.Customer.CustomerVehicle>> SaveVehicles(Guid applicationId, List<Components.ApplicationSection.VehiclePropertySection.VehiclePropertySectionData> customerVehicles, uint? storeId, CancellationToken cancellation = default)
    {
        // A null storeId becomes 0 through GetValueOrDefault, so null yields
        // .../SaveCustomerVehicles/0 while 12 yields .../SaveCustomerVehicles/12. The section data
        // list is posted as the JSON body and the reply is read back as the saved CustomerVehicle
        // list.
        var resp = await sessionContext.RelatedProducts.ApiUrl
                                                .WithHeader("x-api-key", sessionContext.ApiKey)
                                                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                .AppendPathSegment($"api/application/{applicationId}/customer/SaveCustomerVehicles/{storeId.GetValueOrDefault()}")
                                                .PostJsonAsync(customerVehicles, cancellationToken: cancellation)
                                                .ReceiveJson<List<Zenlaria.Shared.Api.Models.Customer.CustomerVehicle>>();
        return resp;
    }

    public async Task<Zenlaria.Shared.Api.Models.BlackBook.BlackBookAggregateResult> BlackBookLookup(string vin, Model.VehicleType vehicleType, uint storeId, uint? stateId, int? mileage, CancellationToken cancellation = default)
    {
        // The parameters are packed into one object so that SetQueryParams can turn each of its
        // properties into a query-string pair.
        var request = new Zenlaria.Shared.Api.Models.BlackBook.BlackBookLookupRequest()
        {
            Vin = vin,
            Type = vehicleType,
            StoreId = storeId,
            StateId = stateId,
            Mileage = mileage,
        }; 
        // NullValueHandling.Remove drops null properties from the query string: with stateId null
        // and mileage 42000, the query carries Vin, Type, StoreId and Mileage but no StateId key
        // at all.
        var resp = await sessionContext.RelatedProducts.ApiUrl
                                                .WithHeader("x-api-key", sessionContext.ApiKey)
                                                .WithOAuthBearerToken(sessionContext.AuthenticationToken)
                                                .AppendPathSegment($"api/appraisal/BlackBookSOAP/BlackBookLookup")
                                                .SetQueryParams(request, NullValueHandling.Remove)
                                                .GetJsonAsync<Zenlaria.Shared.Api.Models.BlackBook.BlackBookAggregateResult>(cancellation);
        return resp;
    }
}
