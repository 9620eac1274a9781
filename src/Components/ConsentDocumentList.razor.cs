/*
 * Renders a titled list of consent documents as checkboxes, each linking to its document, and
 * keeps a two-way bound array of selected document ids. Ticking or clearing a box rebuilds the
 * array and raises SelectedDocumentIdsChanged so the parent can store it. It then tells the
 * cascading EditContext that the per-document field changed so validation reruns. Validation
 * messages are looked up per document through ConsentDocumentValidation, so each box shows its own
 * errors beneath it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;
public class ConsentDocumentList : ComponentBase
{
    ///<summary>
    /// This should point to a Collection of Consent Document Id's
    ///</summary>
    [Parameter] public Expression<Func<uint[]>> ValidationFor { get; set; }
    
    /// <summary>
    /// Supplied by the enclosing form; CheckChanged and GetValidationMessages both call it
    /// directly, so the component must sit inside one.
    /// </summary>
    [CascadingParameter] public Microsoft.AspNetCore.Components.Forms.EditContext EditContext { get; set; }
    
    [Parameter] public uint[] SelectedDocumentIds { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public ApplicationConsent[] Documents { get; set; }
    [Parameter] public bool IsDisabled { get; set; }
    [Parameter] public EventCallback<uint[]> SelectedDocumentIdsChanged { get; set; }
    
    string GetInputId(ApplicationConsent document)
    {
        return $"consent-{document.DocumentId}";
    }

    async Task CheckChanged(ApplicationConsent document, bool isChecked)
    {
        // A null selection is treated as empty so the set operations below always have an array to
        // work on.
        SelectedDocumentIds ??= Array.Empty<uint>();
        
        if (isChecked)
        {
            // Union drops duplicates, so ticking an already selected id changes nothing; e.g.
            // {3,5} checked for 5 stays {3,5}, and checked for 7 becomes {3,5,7}.
            SelectedDocumentIds = SelectedDocumentIds.Union(new uint[] { document.DocumentId }).ToArray();
        }
        else
        {
            // Removes every occurrence of the id; e.g. {3,5,7} unchecked for 5 gives {3,7}.
            SelectedDocumentIds = SelectedDocumentIds.Where(id => document.DocumentId != id).ToArray();
        }

        // Raised before the EditContext is notified so the bound model already holds the new array
        // when validation runs.
        await SelectedDocumentIdsChanged.InvokeAsync(SelectedDocumentIds);

        var updatedFieldIdentifier = Microsoft.AspNetCore.Components.Forms.FieldIdentifier.Create(ValidationFor);
        
        //Have to manually notify the field is changed since it isn't inside InputCheckbox
        updatedFieldIdentifier = ConsentDocumentValidation.GetDocumentPropertyFieldIdentifier(ValidationFor, document.DocumentId);
        // Notifying the per-document identifier rather than the whole array refreshes the message
        // for just this checkbox.
        EditContext.NotifyFieldChanged(updatedFieldIdentifier);
    }

    bool IsChecked(ApplicationConsent document)
    {
	    // With no selection, no box is checked.
	    if (SelectedDocumentIds == null)
		    return false;
	    
        return SelectedDocumentIds.Any(id => document.DocumentId == id);
    }

    private string[] GetValidationMessages(ApplicationConsent document)
    {
	    Microsoft.AspNetCore.Components.Forms.FieldIdentifier fieldId = ConsentDocumentValidation.GetDocumentPropertyFieldIdentifier(ValidationFor, document.DocumentId);
	    
	    // Uses the same per-document field identifier that CheckChanged notifies, so each checkbox
	    // shows only the errors for its own document.
	    return EditContext.GetValidationMessages(fieldId)?.ToArray();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing renders, not even the title, when there are no documents or the list is
        // disabled.
        if (!Documents.Any() || IsDisabled)
            return;

        builder.OpenElement(0, "b");
        builder.AddContent(1, Title);
        builder.CloseElement();

        builder.OpenElement(2, "div");
        foreach (var document in Documents)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "consent-document form-check");

            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "id", GetInputId(document));
            builder.AddAttribute(7, "type", "checkbox");
            builder.AddAttribute(8, "class", "form-check-input");
            // The change value is cast to bool, and the document is captured per iteration so each
            // handler updates its own id.
            builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ev => CheckChanged(document, (bool)ev.Value)));
            // The checked state is driven from SelectedDocumentIds, so the box reflects the bound
            // array after each render.
            builder.AddAttribute(10, "checked", IsChecked(document));
            builder.AddAttribute(11, "value", document.DocumentId);
            builder.CloseElement();

            builder.OpenElement(12, "label");
            builder.AddAttribute(13, "class", "form-check-label");
            builder.OpenElement(14, "a");
            builder.AddAttribute(15, "target", "_blank");
            builder.AddAttribute(16, "href", document.Url);
            builder.AddContent(17, document.Title);
            builder.CloseElement();
            // Required documents get a red asterisk after the link.
            if (document.IsRequired)
            {
                builder.AddMarkupContent(18, "<i class=\"fas fa-asterisk text-danger required-asterik \"></i>");
            }
            builder.CloseElement();

            foreach (var message in GetValidationMessages(document))
            {
                builder.OpenElement(19, "p");
                builder.AddAttribute(20, "class", "text-danger");
                builder.AddContent(21, message);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
