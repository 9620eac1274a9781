/*
 * Builds UI field, option and consent models for one application section. The constructor picks
 * the first section matching the section type and indexes its field configurations by field type.
 * Each factory method looks up that configuration to set visibility and resolves labels through
 * the string localizer. Consents are filtered by the current culture and given download URLs under
 * the related API.
 */
using Flurl;

using Microsoft.Extensions.Localization;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class ConfigurationLoadingHelper
{
    /// <summary>
    /// Localizer used for field labels, enum option names and the fixed captions exposed as
    /// properties.
    /// </summary>
    private readonly IStringLocalizer strings;
    private readonly ApplicationSectionType sectionType;
    private readonly ApplicationConfiguration configurationModel;
    private readonly ApplicationSectionConfiguration sectionConfiguration;
    private readonly ApplicationIntegratedConsentConfigurationModel consentConfiguration;
    /// <summary>
    /// Field configurations of the chosen section keyed by field type; empty when the section or
    /// its field list is absent.
    /// </summary>
    private readonly Dictionary<ApplicationFieldType, ApplicationFieldConfiguration> fieldsByType;
    private readonly Guid applicationId;

    public ConfigurationLoadingHelper(IStringLocalizer strings, ApplicationSectionType sectionType, ApplicationConfiguration configurationModel, ApplicationIntegratedConsentConfigurationModel consentConfiguration, Guid applicationId, SessionContext sessionContext)
    {
        this.strings = strings ?? throw new ArgumentNullException(nameof(strings));
        this.sectionType = sectionType;
        this.configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        this.consentConfiguration = consentConfiguration;
        this.applicationId = applicationId;

        // Only the first section whose Section equals sectionType is used; later duplicates are
        // ignored, and a missing match leaves this null, which makes IsVisible false.
        sectionConfiguration = this.configurationModel.ApplicationSectionConfigurationModels.FirstOrDefault(section => section.Section == this.sectionType);
        // ToDictionary throws if two field configurations share the same Field value.
        fieldsByType = sectionConfiguration?.FieldConfigurations?.ToDictionary(itemForKey => itemForKey.Field) ?? new Dictionary<ApplicationFieldType, ApplicationFieldConfiguration>();
    }

    private readonly SessionContext sessionContext;

    public Guid ApplicationId => applicationId;

    public ApplicationConfiguration Configuration => configurationModel;
    public ApplicationSectionType SectionType => sectionType;

    public ApplicationSectionConfiguration SectionConfiguration => sectionConfiguration;

    public bool IsVisible => sectionConfiguration is { IsVisible: true };

    public string AddCard => strings["AddCard"];

    public string CardInformation => strings["CardInformation"];

    public string Title => strings["Title"];

    public string ConsentsHeading => consentConfiguration?.Heading ?? string.Empty;

    /// <summary>
    /// Returns the localized resource string for the specified name.
    /// </summary>
    /// <param name="name">The name of the string to retrieve, where the name is consisted of the PropertyType name followed by a period, and then the value. Example: ApplicationFieldType.FirstName.</param>
    /// <returns>The localized resource string for the specified name.</returns>
    public string ResourceString(string name) => strings[name];

    public ApplicationFieldConfiguration GetFieldConfiguration(ApplicationFieldType fieldType)
    {
        // With an empty dictionary (section not configured), every lookup lands here, so all
        // Create methods throw for that section.
        if (!fieldsByType.ContainsKey(fieldType))
        {
            throw new Exception($"Missing configuration for field type '{fieldType}'");
        }

        return fieldsByType[fieldType];
    }

    public ApplicationField CreateField(ApplicationFieldType fieldType)
    {
        // The resource key is the bare enum member name, e.g. ApplicationFieldType.FirstName looks
        // up "FirstName".
        var fieldLabel = Enum.GetName(fieldType);
        return CreateField(fieldType, fieldLabel);
    }

    public ApplicationField CreateField(ApplicationFieldType fieldType, string localizedFieldLabelName)
    {
        var fieldConfiguration = GetFieldConfiguration(fieldType);
        return new ApplicationField()
        {
            Label = strings[localizedFieldLabelName],
            FieldType = fieldType,
            Visibility = fieldConfiguration?.FieldVisibility ?? ApplicationFieldVisibility.Optional
        };
    }

    /// <summary>
    /// A call passing an OptionItem[] binds to this non-generic overload rather than the generic
    /// one, so these items are filtered by BuildOptionsList.
    /// </summary>
    public ApplicationOptionField<OptionItem> CreateOptionField(ApplicationFieldType fieldType, OptionItem[] optionItems)
    {
        var fieldLabel = Enum.GetName(fieldType);
        return CreateOptionField(fieldType, optionItems, fieldLabel);
    }

    public ApplicationOptionField<OptionItem> CreateOptionField(ApplicationFieldType fieldType, OptionItem[] optionItems, string localizedFieldLabelName)
    {
        var options = BuildOptionsList(fieldType, optionItems);

        var fieldConfiguration = GetFieldConfiguration(fieldType);
        return new ApplicationOptionField<OptionItem>()
        {
            FieldType = fieldType,
            Label = strings[localizedFieldLabelName],
            Visibility = fieldConfiguration?.FieldVisibility ?? ApplicationFieldVisibility.Optional,
            Items = options
        };
    }

    public OptionItem[] BuildOptionsList(ApplicationFieldType fieldType, OptionItem[] optionItems)
    {
        var fieldConfiguration = GetFieldConfiguration(fieldType);
        // Null or empty FieldOptions count as "no restriction".
        var hasFieldConfigurationOptions = fieldConfiguration?.FieldOptions?.Any() ?? false;
        if (hasFieldConfigurationOptions)
        {
            // Keeps the caller's order and drops ids not configured: items with ids 1, 2 and 3
            // against FieldOptions {3, 1} yield the items with ids 1 and 3.
            return optionItems.Where(option => fieldConfiguration.FieldOptions.Contains(option.OptionItemId)).ToArray();
        }

        // Unrestricted fields get the same array instance back, not a copy.
        return optionItems;
    }

    public ApplicationOptionField<OptionType> CreateOptionField<OptionType>(ApplicationFieldType fieldType, OptionType[] optionItems)
    {
        var fieldLabel = Enum.GetName(fieldType);
        return CreateOptionField(fieldType, optionItems, fieldLabel);
    }

    /// <summary>
    /// Unlike the OptionItem overload, these items pass through unfiltered.
    /// </summary>
    public ApplicationOptionField<OptionType> CreateOptionField<OptionType>(ApplicationFieldType fieldType, OptionType[] optionItems, string localizedFieldLabelName)
    {
        var fieldConfiguration = GetFieldConfiguration(fieldType);
        return new ApplicationOptionField<OptionType>()
        {
            Label = strings[localizedFieldLabelName],
            FieldType = fieldType,
            Visibility = fieldConfiguration?.FieldVisibility ?? ApplicationFieldVisibility.Optional,
            Items = optionItems
        };
    }

    public ApplicationOptionField<EnumOption<TEnum>> CreateOptionEnumField<TEnum>(ApplicationFieldType fieldType, string localizedFieldLabelName = null) where TEnum : struct
    {
        var stringLabelPrefix = typeof(TEnum).Name;
        // Each enum member becomes an option whose name is localized under "TypeName_Member", e.g.
        // a member Red of an enum Color uses the key "Color_Red".
        var options = Enum.GetValues(typeof(TEnum))
            .Cast<TEnum>()
            .Select(val => new EnumOption<TEnum>
            {
                Name = strings[stringLabelPrefix + "_" + Enum.GetName(typeof(TEnum), val)],
                Value = val
            }).ToList();

        var fieldConfiguration = GetFieldConfiguration(fieldType);
        // A null or empty label key falls back to the field type's member name, as in CreateField.
        if (string.IsNullOrEmpty(localizedFieldLabelName))
        {
            localizedFieldLabelName = Enum.GetName(fieldType);
        }

        return new ApplicationOptionField<EnumOption<TEnum>>()
        {
            Label = strings[localizedFieldLabelName],
            FieldType = fieldType,
            Visibility = fieldConfiguration?.FieldVisibility ?? ApplicationFieldVisibility.Optional,
            Items = options.ToArray()
        };
    }

    public ApplicationConsent[] CreateConsents()
    {
        // No consent configuration, or no documents, yields an empty array rather than null.
        if (consentConfiguration?.Documents == null || consentConfiguration?.Documents.Length == 0)
        {
            return [];
        }

        // A document is kept when it has no culture or its culture name equals CurrentCulture.Name
        // exactly (so "en" does not match "en-US"), and only when it has a download token.
        return consentConfiguration.Documents
            .Where(document => (string.IsNullOrEmpty(document.CultureName) || document.CultureName == CultureInfo.CurrentCulture.Name) && document.DownloadToken != null)
            .Select(document => new ApplicationConsent
            {
                DocumentId = document.DocumentTemplateId,
                IsRequired = document.IsRequired,
                Title = document.Title,
                Url = sessionContext.RelatedProducts.ApiUrl.AppendPathSegment("api/application").AppendPathSegment(applicationId).AppendPathSegment("consents/document").AppendPathSegment(document.DownloadToken)
            }).ToArray();
    }
}
