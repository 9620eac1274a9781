/*
 * Validates the store selection data: the state id and the store id must each have a value when
 * the matching configuration field, LocationState or LocationStore, is required. Failures are
 * reported with localized messages looked up by resource name.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;

using UI;

public class StoreSelectionSectionValidator : AbstractValidator<StoreSelectionSectionData>
{
    public StoreSelectionSectionValidator(IStringLocalizer<StoreSelectionSectionStrings> storeSelectionSectionStrings)
    {
        RuleFor(data => data.LocationStateId)
            .HasValueWhenApplicationFieldRequired((StoreSelectionSectionConfiguration configuration) => configuration.LocationState)
            .WithResourceMessage(storeSelectionSectionStrings, nameof(StoreSelectionSectionStrings.LocationStateRequired));

        // The store rule is tied to the LocationStore field, whose options ResetLocationStore
        // refills per state.
        RuleFor(data => data.LocationStoreId)
            .HasValueWhenApplicationFieldRequired((StoreSelectionSectionConfiguration configuration) => configuration.LocationStore)
            .WithResourceMessage(storeSelectionSectionStrings, nameof(StoreSelectionSectionStrings.LocationStoreRequired));
    }
}
