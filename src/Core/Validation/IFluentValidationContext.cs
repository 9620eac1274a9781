/*
 * Contract for validating a whole model or one field, raising an event on state changes and
 * filling a Blazor validation message store.
 */
using Microsoft.AspNetCore.Components.Forms;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public interface IFluentValidationContext
{
    event EventHandler<FluentValidationChangedEventArgs> OnValidationStateChanged;

    Task<bool> Validate(object model);
    Task<bool> ValidateField(FieldIdentifier field);
    void PopulateMessageStore(ValidationMessageStore store);
}
