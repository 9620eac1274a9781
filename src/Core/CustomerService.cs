/*
 * Passes vehicle and valuation requests for a loan application straight through to
 * CustomerProvider. It keeps no state of its own beyond the provider, and it adds no checks,
 * caching or result changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.App.Components.Models;
using Zenlaria.Shared.Api.Models.BlackBook;
using Zenlaria.Shared.Api.Models.Customer;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;
public class CustomerService
{
    readonly CustomerProvider customerProvider;

    /// <summary>
    /// The provider is not null-checked; a null one fails only on the first call.
    /// </summary>
    public CustomerService(CustomerProvider customerProvider)
    {
        this.customerProvider = customerProvider;
    }

    public async Task<List<CustomerVehicle>> GetVehicles(Guid applicationId)
    {
        return await customerProvider.GetCustomerVehicles(applicationId);
    }

    public async Task<List<VehiclePropertyModel>> GetCustomerVehiclesInLoanApplications(Guid applicationId)
    {
        return await customerProvider.GetCustomerVehiclesInLoanApplications(applicationId);
    }


    public async Task<BlackbookResponse> GetVehicleValuesByVin(string vin)
    {
        return await customerProvider.GetVehiclesByVin(vin);
    }

    /// <summary>
    /// All lookup inputs, including the optional state id and the cancellation token, are forwarded
    /// unchanged.
    /// </summary>
    public async Task<BlackBookAggregateResult> GetBlackbookLookup(string vin, VehicleType vehicleType, uint storeId, uint? stateId, int mileage, CancellationToken cancel)
    {
        return await customerProvider.BlackBookLookup(vin, vehicleType, storeId, stateId, mileage, cancel);
    }

    /// <summary>
    /// Forwards the section's vehicle data with the optional store id and returns whatever list the
    /// provider reports back.
    /// </summary>
    public async Task<List<CustomerVehicle>> SaveVehicles(Guid applicationId, List<Components.ApplicationSection.VehiclePropertySection.VehiclePropertySectionData> customerVehicles, uint? storeId, CancellationToken cancellation = default)
    {
        return await customerProvider.SaveVehicles(applicationId, customerVehicles, storeId, cancellation);
    }
}
