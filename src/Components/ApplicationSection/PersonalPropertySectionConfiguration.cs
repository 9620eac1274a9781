/*
 * Defines the personal-property section of a loan application: a configuration holding one field
 * descriptor per input, a flat data record that the form binds to, and a mapper that builds the
 * configuration and copies values between the record and the application model. LoadConfiguration
 * first awaits the state list from SystemProvider and then builds every field through the loading
 * helper. MapToApplication writes the record into application.PersonalProperty and creates that
 * object if it is missing. MapToSection reads the values back, substituting empty strings and zero
 * when no personal property exists yet.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection;

/// <summary>
/// The null! initializers only silence nullable warnings; LoadConfiguration assigns all twelve
/// properties in its object initializer.
/// </summary>
public class PersonalPropertySectionConfiguration
{
    public string Title { get; set; } = null!;

    public ApplicationField Make { get; set; } = null!;
    public ApplicationField Model { get; set; } = null!;
    public ApplicationField SerialNumber { get; set; } = null!;
    public ApplicationField EstimatedValue { get; set; } = null!;
    /// <summary>
    /// Condition offers its choices as enum options built from PropertyConditionType.
    /// </summary>
    public ApplicationOptionField<EnumOption<PropertyConditionType>> Condition { get; set; } = null!;
    public ApplicationField AddressOne { get; set; } = null!;
    public ApplicationField AddressTwo { get; set; } = null!;
    public ApplicationField City { get; set; } = null!;
    public ApplicationField County { get; set; } = null!;
    public ApplicationField Zip { get; set; } = null!;
    /// <summary>
    /// The State choices are the items returned by SystemProvider.GetStates in LoadConfiguration.
    /// </summary>
    public ApplicationOptionField<State> State { get; set; } = null!;
}

/// <summary>
/// Condition and EstimatedValue are nullable, so an unanswered choice or amount can stay null
/// instead of taking a default value.
/// </summary>
public class PersonalPropertySectionData
{
    /// <summary>
    /// MapToApplication copies LocalId to the model, but MapToSection never sets it, so a record
    /// read back from the model has a null LocalId.
    /// </summary>
    public string LocalId { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string SerialNumber { get; set; }
    public PropertyConditionType? Condition { get; set; }
    public decimal? EstimatedValue { get; set; }
    public string AddressOne { get; set; }
    public string AddressTwo { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string Zip { get; set; }
    public string State { get; set; }
    /// <summary>
    /// These ids are not copied to the model, and MapToSection always resets them to an empty
    /// array.
    /// </summary>
    public uint[] SelectedConsentDocumentIds { get; set; }
}

public class PersonalPropertySectionMapper
{
    private readonly SystemProvider _systemProvider;

    public PersonalPropertySectionMapper(SystemProvider systemProvider)
    {
        // Rejects a null provider here, so LoadConfiguration can call it without a check.
        _systemProvider = systemProvider ?? throw new ArgumentNullException(nameof(systemProvider));
    }

    public async Task<PersonalPropertySectionConfiguration> LoadConfiguration(
        ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
        // The states are fetched before any field is built; a failure or cancellation here
        // propagates, and no configuration is returned.
        var states = await _systemProvider.GetStates(cancellation);

        return new PersonalPropertySectionConfiguration()
        {
            Title = helper.Title,

            Make = helper.CreateField(ApplicationFieldType.PersonalPropertyMake),
            Model = helper.CreateField(ApplicationFieldType.PersonalPropertyModel),
            SerialNumber = helper.CreateField(ApplicationFieldType.PersonalPropertySerialNum),
            AddressOne = helper.CreateField(ApplicationFieldType.PersonalPropertyAddressOne),
            AddressTwo = helper.CreateField(ApplicationFieldType.PersonalPropertyAddressTwo),
            City = helper.CreateField(ApplicationFieldType.PersonalPropertyCity),
            Zip = helper.CreateField(ApplicationFieldType.PersonalPropertyZip),
            County = helper.CreateField(ApplicationFieldType.PersonalPropertyCounty),
            State = helper.CreateOptionField(ApplicationFieldType.PersonalPropertyState, states.Items),
            EstimatedValue = helper.CreateField(ApplicationFieldType.PersonalPropertyEstimatedValue),
            Condition = helper.CreateOptionEnumField<PropertyConditionType>(ApplicationFieldType.PersonalPropertyCondition)
        };
    }

    /// <summary>
    /// Overwrites every mapped field, including with null or empty values, so the record fully
    /// replaces what the model held and nothing is merged.
    /// </summary>
    public void MapToApplication(ApplicationModel application, PersonalPropertySectionData data)
    {
        // ensure the personal assets exist
        application.PersonalProperty ??= new PersonalPropertyModel();

        application.PersonalProperty.LocalId = data.LocalId;
        application.PersonalProperty.Make = data.Make;
        application.PersonalProperty.Model = data.Model;
        application.PersonalProperty.SerialNumber = data.SerialNumber;
        application.PersonalProperty.AddressOne = data.AddressOne;
        application.PersonalProperty.AddressTwo = data.AddressTwo;
        application.PersonalProperty.City = data.City;
        application.PersonalProperty.Zip = data.Zip;
        application.PersonalProperty.County = data.County;
        // The section's State value is stored as the model's StateAbbreviation.
        application.PersonalProperty.StateAbbreviation = data.State;
        application.PersonalProperty.EstimatedValue = data.EstimatedValue;
        application.PersonalProperty.Condition = data.Condition;
    }

    public PersonalPropertySectionData MapToSection(ApplicationModel application)
    {
        // With no PersonalProperty, strings become "" and EstimatedValue becomes 0.0m, but
        // Condition stays null through the ?. operator; with one, its values pass through
        // unchanged, nulls included. For example, an empty application that is read here and then
        // saved by MapToApplication stores "" and 0 rather than null.
        var result = new PersonalPropertySectionData
        {
            Make = application.PersonalProperty == null ? "" : application.PersonalProperty.Make,
            Model = application.PersonalProperty == null ? "" : application.PersonalProperty.Model,
            SerialNumber = application.PersonalProperty == null ? "" : application.PersonalProperty.SerialNumber,
            AddressOne = application.PersonalProperty == null ? "" : application.PersonalProperty.AddressOne,
            AddressTwo = application.PersonalProperty == null ? "" : application.PersonalProperty.AddressTwo,
            City = application.PersonalProperty == null ? "" : application.PersonalProperty.City,
            Zip = application.PersonalProperty == null ? "" : application.PersonalProperty.Zip,
            County = application.PersonalProperty == null ? "" : application.PersonalProperty.County,
            State = application.PersonalProperty == null ? "" : application.PersonalProperty.StateAbbreviation,
            EstimatedValue = application.PersonalProperty == null ? 0.0m : application.PersonalProperty.EstimatedValue,
            Condition = application.PersonalProperty?.Condition
        };

        // Consent selections always start empty when a section is loaded from the model.
        result.SelectedConsentDocumentIds = [];

        return result;
    }
}
