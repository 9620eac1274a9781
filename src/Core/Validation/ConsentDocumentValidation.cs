/*
 * Builds field names that point at one consent document inside an array of selected document ids.
 * It also adds a validation rule that reports each required document missing from that array. The
 * rule reads a configuration object from the validation context's root data under a key, which
 * must be set before validation or the lookup throws. It then emits one failure per unselected
 * required id, named so that it reaches that document's own FieldIdentifier.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public static class ConsentDocumentValidation
{
    public static string GetDocumentPropertyName(string propertyName, uint documentId)
    {
        return $"{propertyName}[{documentId}]";
    }

    public static FieldIdentifier GetDocumentPropertyFieldIdentifier(Expression<Func<uint[]>> propertyExpression, uint documentId)
    {
        var fieldIdentifier = FieldIdentifier.Create(propertyExpression);
        // Keeps the original model and appends the id suffix, so the identifier equals one built
        // from a failure's property name.
        return new FieldIdentifier(fieldIdentifier.Model, $"{fieldIdentifier.FieldName}[{documentId}]");
    }

    public static IRuleBuilderOptionsConditions<T, uint[]> RequireSelectedDocumentWhenConfigured<T, TConfiguration>(
        this IRuleBuilder<T, uint[]> rule,
        Func<TConfiguration, ApplicationConsent[]> configurationFieldFactory,
        IStringLocalizer resource,
        string resourceKey,
        string configurationContextKey = "SectionConfiguration")
        where TConfiguration : class
    {
        // Custom is used instead of a simple predicate so that one rule can add several failures,
        // one per missing document.
        return rule.Custom((selectedDocumentIds, context) =>
        {
            var configuration = context.GetConfigurationFromContext<T, TConfiguration>(configurationContextKey);
            var requiredDocumentIds = configurationFieldFactory(configuration)
                .Where(consent => consent.IsRequired)
                .Select(consent => consent.DocumentId);
            var errorMessage = resource[resourceKey];

            // Example: required ids {3, 5}, selected {5} gives a single failure named "Prop[3]";
            // if no consent is required, no failure is added.
            var failures = requiredDocumentIds
                .Where(id => !selectedDocumentIds.Any(selected => selected == id))
                .Select(id => GetDocumentPropertyName(context.PropertyName, id))
                .Select(name => new FluentValidation.Results.ValidationFailure(name, errorMessage));

            foreach (var failure in failures)
            {
                context.AddFailure(failure);
            }
        });
    }
}
