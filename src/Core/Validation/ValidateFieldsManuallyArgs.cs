/*
 * Event data pairing a validation context with the names of the fields to validate through it.
 */
using Microsoft.AspNetCore.Components.Forms;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public class ValidateFieldsManuallyArgs : EventArgs
{
    public IFluentValidationContext ValidationContext { get; set; } = null!;
    public string[] FieldNames { get; set; } = null!;
}
