/*
 * Sections that group an application's fields. Every member except Unknown has a heading label
 * through DescriptionAttribute, and values run without gaps from 0 to 13.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum ApplicationSectionType
{
    /// <summary>
    /// Unknown = 0 has no Description attribute, so reading a label for it through reflection finds
    /// none.
    /// </summary>
    Unknown = 0,
    [Description( "General Information" )]
    General = 1,
    [Description( "Address Information" )]
    Address = 2,
    [Description( "Income Information" )]
    Income = 3,
    [Description( "Account & Card Information" )]
    Bank = 4,
    [Description( "Identification Information" )]
    Identification = 5,
    [Description( "Supplemental Information" )]
    Supplemental = 6,
    [Description( "Loan Request" )]
    LoanRequest = 7,
    [Description( "Consents & Disclosures" )]
    ConsentsDisclosures = 8,
    [Description( "Select Store Location" )]
    SelectStoreLocation = 9,
    [Description( "Personal Property Information" )]
    PersonalPropertyInformation = 10,
    [Description( "Vehicle Property Information" )]
    VehiclePropertyInformation = 11,
    [Description( "Pre-Qualification" )]
    PreQualification = 12,
    [Description( "Loan Application Link" )]
    LoanApplicationLink = 13,
}
