/*
 * Error page shown when no products are available. On initialization it loads the client
 * configuration while a spinner shows. It then renders a warning icon, a message built from
 * whichever support contacts are configured, and a Home button. The button asks the profile
 * service for the customer portal URL and tries to create a handoff for that host. It then
 * navigates to the handoff URL, or, if no usable handoff comes back, reloads the portal address
 * directly.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Shared.Api.Models;
using Microsoft.Extensions.Localization;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages.Errors;

[Route("/errors/no_products_available")]
public class NoProductsAvailable : ComponentBase
{
    /// <summary>
    /// Starts as an empty model so the message builder has an object before loading ends;
    /// GetErrorMessage also accepts null here.
    /// </summary>
    private ClientConfigurationModel clientConfiguration = new ClientConfigurationModel();

    /// <summary>
    /// Set true before the configuration await, so the render that happens while the await is
    /// pending shows the spinner.
    /// </summary>
    private bool isLoading;

    [Inject]
    private IStringLocalizer<MiscStrings> MiscStringsLocalizer { get; set; }

    [Inject]
    private SessionContext SessionContext { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private LoanApplicationConfigurationProvider ConfigurationProvider { get; set; }

    [Inject]
    private IHandoffProvider HandoffProvider { get; set; }

    [Inject]
    private IProfileService ProfileService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        isLoading = true;

        try
        {
            clientConfiguration = await ConfigurationProvider.GetClientConfiguration();
        }
        finally
        {
            // The finally clears the flag even when loading throws, so the spinner does not stay
            // on; the exception itself still propagates.
            isLoading = false;
        }

        await base.OnInitializedAsync();
    }

    private static string CreateHtmlLink(string src, string text)
    {
        return $@"<a href=""https://{src}"">{text}</a>";
    }

    private MarkupString GetErrorMessage(ClientConfigurationModel model)
    {
        var tempMessage = string.Empty;
        // Picks the most detailed template whose contacts are all non-empty. With number, URL and
        // email it passes number, email and link as format arguments 0, 1 and 2. With only number
        // and URL it uses the Detailed template with number and link as arguments 0 and 1, so an
        // empty email falls here. Otherwise, including a null model, it uses the plain text.
        if (model != null && model.SupportNumber?.Length > 0 && model.SupportUrl?.Length > 0 && model.SupportEmail?.Length > 0)
        {
            if (model.SupportEmail?.Length > 0)
            {
                tempMessage = string.Format(((IStringLocalizer)MiscStringsLocalizer)["No_Products_Available_Detailed_Email"], model.SupportNumber, model.SupportEmail, CreateHtmlLink(model.SupportUrl, model.SupportUrl));
            }
        }
        else if (model != null && model.SupportNumber?.Length > 0 && model.SupportUrl?.Length > 0)
        {
            tempMessage = string.Format((string)((IStringLocalizer)MiscStringsLocalizer)["No_Products_Available_Detailed"], (object)model.SupportNumber, (object)CreateHtmlLink(model.SupportUrl, model.SupportUrl));
        }
        else
        {
            tempMessage = ((IStringLocalizer)MiscStringsLocalizer)["No_Products_Available"];
        }

        // MarkupString makes Blazor render the text as raw HTML, which the anchor from
        // CreateHtmlLink needs in order to appear as a link.
        return new MarkupString(tempMessage);
    }

    private async Task GotoCustomerPortal()
    {
        var customerPortalUrl = await ProfileService.GetCustomerPortalProductUrl();

        // With no portal URL there is nowhere to go, so the click fails with an exception instead
        // of navigating.
        if (string.IsNullOrWhiteSpace(customerPortalUrl))
        {
            throw new Exception("No customer portal url was found");
        }

        PreparedHandoffRequest handoff = null;

        try
        {
            // Authority is the portal URL's host plus any non-default port. A failed handoff, or a
            // URL that Uri cannot parse, ends in the empty catch and falls through to direct
            // navigation.
            handoff = await HandoffProvider.CreateHandOff(new Uri(customerPortalUrl).Authority, "home");
        }
        catch
        {
            // ignore and just navigate to login page
        }

        // Uses the handoff only when the result, its token and its URL are all non-null.
        if (handoff != null && handoff.Token != null && handoff.HandoffUrl != null)
        {
            NavigationManager.NavigateTo(handoff.HandoffUrl);
        }
        else
        {
            // Appends a slash to the portal address and forces a full page load instead of router
            // navigation.
            NavigationManager.NavigateTo($"{customerPortalUrl}/", true);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        // Sequence numbers are fixed per call site so Blazor's diff can match frames between
        // renders; the spinner branch and the content branch use different numbers.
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
            builder.AddContent(8, GetErrorMessage(clientConfiguration));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col text-center");
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn btn-outline-danger");
            // The callback is created with this component as receiver, so the component rerenders
            // after GotoCustomerPortal completes.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GotoCustomerPortal));
            builder.AddContent(17, "Home");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
