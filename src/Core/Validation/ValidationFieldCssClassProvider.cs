/*
 * Gives a form field the classes "is-invalid text-danger" when the EditContext holds any
 * validation message for it, and an empty class string otherwise.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.RenderTree;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public class ValidationFieldCssClassProvider : FieldCssClassProvider
{
    public override string GetFieldCssClass(EditContext editContext, in FieldIdentifier fieldIdentifier)
    {
        var hasErrors = editContext.GetValidationMessages(fieldIdentifier).Any();
        var isValidating = editContext.IsValidating(fieldIdentifier);

        if (hasErrors)
        {
            return "is-invalid text-danger";
        }

        return string.Empty;

    }
}
