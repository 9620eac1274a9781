/*
 * Tracks which form fields are being validated, in a list kept in the EditContext's Properties bag
 * under the key "validating". Marking and unmarking add or remove one entry each, so a field
 * marked twice needs two unmarks before IsValidating returns false. Both Mark methods create the
 * list on first use. IsValidating only reads it and returns false when the list does not exist.
 */
using Microsoft.AspNetCore.Components.Forms;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public static class EditContext_Extensions
{
    public static void MarkIsValidating(this EditContext editContext, FieldIdentifier fieldIdentifier)
    {
        var holder = new object();
        // When the key is missing, TryGetValue sets holder to null, so the cast gives null and a
        // fresh list is stored.
        editContext.Properties.TryGetValue("validating", out holder);
        var arr = holder as List<FieldIdentifier>;
        if (arr == null)
        {
            arr = new List<FieldIdentifier>();
            editContext.Properties["validating"] = arr;
        }

        arr.Add(fieldIdentifier);
    }

    public static void MarkIsNotValidating(this EditContext editContext, FieldIdentifier fieldIdentifier)
    {
        var holder = new object();
        editContext.Properties.TryGetValue("validating", out holder);
        var arr = holder as List<FieldIdentifier>;
        if (arr == null)
        {
            arr = new List<FieldIdentifier>();
            editContext.Properties["validating"] = arr;
        }

        arr.Remove(fieldIdentifier);
    }

    public static bool IsValidating(this EditContext editContext, FieldIdentifier fieldIdentifier)
    {
        var holder = new object();
        editContext.Properties.TryGetValue("validating", out holder);
        var arr = holder as List<FieldIdentifier>;
        if (arr == null)
        {
            return false;
        }

        return arr.Contains(fieldIdentifier);
    }
}
