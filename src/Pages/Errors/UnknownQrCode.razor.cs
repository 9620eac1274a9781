/*
 * Error page for an unrecognized QR code. Initialization loads the client configuration and then
 * the QR code configuration behind a spinner. The message prefers the configured invalid-code text
 * for the current language and falls back to localized resources. It adds the support number and
 * link when both are configured. A Home button sends the user to the customer portal by handoff or
 * by direct reload.
 */
using System;
using System.Globalization;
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

[Route("/errors/unknown_qr_code")]
public class UnknownQrCode : ComponentBase
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private LoanApplicationProvider LoanAppProvider { get; set; }

    [Inject]
    private LoanApplicationConfigurationProvider ConfigurationProvider { get; set; }

    [Inject]
    private IHandoffProvider HandoffProvider { get; set; }

    [Inject]
    private IProfileService ProfileService { get; set; }

    [Inject]
    private IStringLocalizer<MiscStrings> MiscStringsLocalizer { get; set; }

    /// <summary>
    /// Both stay null until OnInitializedAsync fills them; the render reads them only after
    /// isLoading is cleared.
    /// </summary>
    private ClientConfigurationModel clientConfiguration;
    private QrCodeConfigurationModel qrCodeConfiguration;
    private bool isLoading;

    [Inject]
    private SessionContext SessionContext { get; set; }

    protected override async Task OnInitializedAsync()
    {
        isLoading = true;

        try
        {
            clientConfiguration = await ConfigurationProvider.GetClientConfiguration();
            // The loads run one after the other; if the first throws, the second is skipped and
            // the finally still clears the spinner.
            qrCodeConfiguration = await LoanAppProvider.GetQrCodeConfiguration();
        }
        finally
        {
            isLoading = false;
        }

        await base.OnInitializedAsync();
    }

    private static string CreateHtmlLink(string src, string text)
    {
        return $@"<a href=""https://{src}"">{text}</a>";
    }

    private MarkupString GetErrorMessage(ClientConfigurationModel clientConfig, QrCodeConfigurationModel qrCodeConfig)
    {
        var tempMessage = string.Empty;
        var qrCodeInvalidMessage = (string)null;
        // Lowercases the culture name and checks its prefix, so es-MX and es-ES both pick the
        // Spanish text, and any other culture picks the English text.
        if (CultureInfo.CurrentCulture.Name.ToLower().StartsWith("es"))
        {
            // Blank or whitespace configured text counts as unset and leaves the message null for
            // the fallbacks below.
            if (!string.IsNullOrWhiteSpace(qrCodeConfig.QrCodeInvalidSpanish))
            {
                qrCodeInvalidMessage = qrCodeConfig.QrCodeInvalidSpanish;
            }
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(qrCodeConfig.QrCodeInvalidEnglish))
            {
                qrCodeInvalidMessage = qrCodeConfig.QrCodeInvalidEnglish;
            }
        }

        // The detailed form needs both the support number and the support URL to be non-empty; the
        // email is not used here.
        if (clientConfig != null && clientConfig.SupportNumber?.Length > 0 && clientConfig.SupportUrl?.Length > 0)
        {
            if (string.IsNullOrWhiteSpace(qrCodeInvalidMessage))
            {
                qrCodeInvalidMessage = ((IStringLocalizer)MiscStringsLocalizer)["Unknown_Qr_Code_Detailed"];
            }

            // The chosen text, configured or localized, is used as a format string with the number
            // as argument 0 and the https link as argument 1. Literal braces in configured text
            // must be doubled, and any placeholder beyond 1 makes Format throw.
            tempMessage = string.Format(qrCodeInvalidMessage, clientConfig.SupportNumber,
                CreateHtmlLink(clientConfig.SupportUrl, clientConfig.SupportUrl));
        }
        else
        {
            if (string.IsNullOrWhiteSpace(qrCodeInvalidMessage))
            {
                qrCodeInvalidMessage = ((IStringLocalizer)MiscStringsLocalizer)["Unknown_Qr_Code"];
            }

            // Without both contacts the text is used as it is and never passes through Format.
            tempMessage = qrCodeInvalidMessage;
        }

        // Wrapped as MarkupString so the anchor inside renders as HTML and not as escaped text.
        return new MarkupString(tempMessage);
    }

    private async Task GotoCustomerPortal()
    {
        // The same navigation as the no-products page: an empty portal URL throws, and otherwise a
        // handoff is tried first.
        var customerPortalUrl = await ProfileService.GetCustomerPortalProductUrl();

        if (string.IsNullOrWhiteSpace(customerPortalUrl))
        {
            throw new Exception("No customer portal url was found");
        }

        PreparedHandoffRequest handoff = null;

        try
        {
            // Uses the portal URL's authority, meaning host and any non-default port. Handoff
            // failures and unparsable URLs land in the empty catch, leaving handoff null.
            handoff = await HandoffProvider.CreateHandOff(new Uri(customerPortalUrl).Authority, "home");
        }
        catch
        {
            // ignore and just navigate to login page
        }

        // Follows the handoff only when its token and URL are both present.
        if (handoff != null && handoff.Token != null && handoff.HandoffUrl != null)
        {
            NavigationManager.NavigateTo(handoff.HandoffUrl);
        }
        else
        {
            // Otherwise it forces a full page load of the portal address with a trailing slash.
            NavigationManager.NavigateTo($"{customerPortalUrl}/", true);
        }
    }

    /// <summary>
    /// Fixed sequence numbers per call site let Blazor's diff match frames; the loading and content
    /// branches never share numbers.
    /// </summary>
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
            builder.AddContent(8, GetErrorMessage(clientConfiguration, qrCodeConfiguration));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col text-center");
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn btn-outline-danger");
            // Created with this component as receiver, so the page rerenders after the handler
            // finishes.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GotoCustomerPortal));
            builder.AddContent(17, "Home");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
