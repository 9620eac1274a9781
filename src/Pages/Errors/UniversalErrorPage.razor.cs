/*
 * Generic error page, reached at the root error route or under a loan application id. With an id
 * it fetches that application's support contacts and places them between two localized sentences.
 * Without one it shows a single localized sentence. A spinner shows until that optional lookup
 * finishes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors;

[Route("/error")]
[Route("/loan-application/{ApplicationId:guid}/error")]
public class UniversalErrorPage : ComponentBase
{
    /// <summary>
    /// Starts true, so even the first render shows the spinner; it is cleared only after the
    /// optional lookup.
    /// </summary>
    private bool isLoading = true;
    
    [Parameter]
    public Guid? ApplicationId { get; set; }

    [Inject]
    private CompanyConfigurationProvider CompanyConfigurationProvider { get; set; }

    [Inject]
    private IStringLocalizer<OffersStrings> OffersStrings { get; set; }

    /// <summary>
    /// Defaults to three empty strings so the field holds values when no lookup runs.
    /// </summary>
    private (string SupportNumber, string SupportEmail, string SupportUrl) SupportNumberOrURL { get; set; } = (string.Empty, string.Empty, string.Empty);

    protected override async Task OnInitializedAsync()
    {
        if (ApplicationId != null)
        {
            // CancellationToken.None means the lookup is not cancelled if the user leaves the
            // page.
            var supportNumberOrURL = await this.CompanyConfigurationProvider.GetCompanySupportConfiguration(ApplicationId.Value, CancellationToken.None);
            this.SupportNumberOrURL = supportNumberOrURL;
        }

        this.isLoading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        if (isLoading)
        {
            builder.OpenComponent<LoadingSpinner>(2);
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(3, "<div class=\"row mb-3 text-center\"><i class=\"fa fa-exclamation-triangle text-danger\" aria-hidden=\"true\" style=\"font-size: xxx-large;\"></i></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row mb-3 justify-content-center");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-6");
            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "style", "text-align: center;");

            // Tests the same ApplicationId condition as initialization, so the contact sentence
            // appears only when a lookup ran.
            if (ApplicationId.HasValue)
            {
                builder.AddContent(10, (string)OffersStrings["universal_error_text_1"]);
                builder.AddContent(11, (object)SupportNumberOrURL);
                builder.AddContent(12, (string)OffersStrings["universal_error_text_2"]);
            }
            else
            {
                // Without an application id, one localized sentence replaces the two-part message.
                builder.AddContent(13, (string)OffersStrings["universal_error_text_3"]);
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
