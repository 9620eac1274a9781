/*
 * Shows a fixed not-eligible notice: a warning icon above the localized ineligible_text entry.
 * isLoading chooses between a LoadingSpinner and the notice. OnInitialized clears the flag before
 * calling the base implementation.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors
{
    [Route("/errors/not-eligible")]
    public class CustomerNotEligible : ComponentBase
    {
        [Inject]
        private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

        private bool isLoading = true;
        protected override void OnInitialized()
        {
            isLoading = false;
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            // Sequence 2 belongs to the spinner branch and 3 through 9 to the notice branch, so
            // each branch keeps stable numbers for diffing when the flag changes.
            if (isLoading)
            {
                builder.OpenComponent<LoadingSpinner>(2);
                builder.CloseComponent();
            }
            else
            {
                // The icon row is static markup; only the paragraph text below comes from the
                // resource strings.
                builder.AddMarkupContent(3, "<div class=\"row mb-3 text-center\"><i class=\"fa fa-exclamation-triangle text-danger\" aria-hidden=\"true\" style=\"font-size: xxx-large;\"></i></div>\r\n        ");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "row mb-3 justify-content-center");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-6");
                builder.OpenElement(8, "p");
                builder.AddContent(9, OffersStrings["ineligible_text"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
