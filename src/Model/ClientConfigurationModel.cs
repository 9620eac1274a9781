/*
 * Company-wide client settings: the company id, portal configuration entries, footer state, logo
 * URL, and support phone, web and email contacts that the error pages turn into support messages.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

[ExcludeFromCodeCoverage]
public class ClientConfigurationModel
{
    public uint CompanyId { get; set; }

    public IEnumerable<CustomerPortalConfigurationModel> Configurations { get; set; }

    public string InfoFooterState { get; set; }

    public string LogoUrl { get; set; }

    public string SupportNumber { get; set; }

    public string SupportUrl { get; set; }

    public string SupportEmail { get; set; }
}
