/*
 * Blazor component that shows a button for connecting a bank account through Plaid Link. After
 * every render it asks PlaidProvider whether an access token is valid. On the first render it also
 * marks itself rendered, loads the Link script and imports a JavaScript module. A click creates a
 * link token, runs Link through that module, parses the JSON result and hands the public token to
 * the provider. Once connected, the button is no longer drawn, and errors are logged rather than
 * rethrown.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.ExternalBanking.Plaid;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ExternalBanking.Plaid;

[Route("/plaid")]
public class PlaidLink : ComponentBase
{
    [Parameter]
    public string ButtonLabel { get; set; }

    [Inject]
    private PlaidProvider PlaidProvider { get; set; } = null!;

    [Inject]
    private IJSRuntime JS { get; set; } = null!;
    [Inject]
    private Logger<PlaidLink> Logger { get; set; } = null!;
    [Inject]
    private IConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Set on the first render and never cleared; the button is drawn only after it is set.
    /// </summary>
    private bool isRendered;
    /// <summary>
    /// Updated from VerifyAccessToken on each render and from SavePublicToken after a Link run.
    /// </summary>
    private bool isConnected;
    /// <summary>
    /// Assigned only on the first render; InvokeLinkJSAsync depends on it.
    /// </summary>
    private IJSObjectReference plaidModule;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        try
        {
            // Runs on every render, including the one triggered by the StateHasChanged call below,
            // and passes no cancellation token.
            var response = await PlaidProvider.VerifyAccessToken(default);
            isConnected = response;

            if (firstRender)
            {
                isRendered = true;
                // Requests another render so the button can appear; that render calls this method
                // again with firstRender false.
                StateHasChanged();

                // load the plaid LINK library
                await JS.InvokeVoidAsync("loadJs", Configuration["PlaidLinkScriptUrl"] ?? "https://cdn.plaid.com/link/v2/stable/link-initialize.js");

                // The imported module supplies launch_link, which InvokeLinkJSAsync calls.
                plaidModule = await JS.InvokeAsync<IJSObjectReference>("import", "./js/PlaidLink.js");
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so the component keeps running with whatever state was set
            // before the exception.
            Logger.LogError(ex, $"Failed to load Plaid JS {ex.GetType().Name}: {ex.Message}");
        }
    }

    /// <summary>
    /// Click handler for the button. If no link token is returned, it does nothing.
    /// </summary>
    private async Task LaunchPlaidLink()
    {
        try
        {
            var response = await PlaidProvider.CreateLinkToken(default);

            if (response.LinkToken != null)
            {
                var linkResult = await InvokeLinkJSAsync(response.LinkToken);

                // Only a result without an error is saved; a Link error leaves isConnected
                // unchanged and is not logged.
                if (linkResult.error == null)
                {
                    // process the result
                    var result = await PlaidProvider.SavePublicToken(linkResult.public_token, default);
                    // After the handler finishes, Blazor re-renders, and a true result removes the
                    // button.
                    isConnected = result;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, $"Failed to launch Plaid service: {ex.GetType().Name}: {ex.Message}");
        }
    }
  
    /// <summary>
    /// Calls launch_link with the token and expects a JSON string back. A null result or a JSON
    /// null becomes an ApplicationException, and malformed JSON makes the deserializer throw;
    /// LaunchPlaidLink catches all of these.
    /// </summary>
    private async Task<LinkResult> InvokeLinkJSAsync(string link_token)
    {
        var result = await plaidModule.InvokeAsync<string>("launch_link", link_token);

        if (result == null)
        {
            throw new ApplicationException("Calling Plaid link failed");
        }

        var linkResult = JsonSerializer.Deserialize<LinkResult>(result);
        if (linkResult == null)
        {
            throw new ApplicationException("Failed to parse Plaid link result");
        }

        return linkResult;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The button shows only after the first render and while no valid connection is known.
        if (isRendered && !isConnected)
        {
            __builder.OpenElement(0, "button");
            __builder.AddAttribute(1, "type", "button");
            __builder.AddAttribute(2, "class", "btn btn-secondary");
            __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LaunchPlaidLink));
            __builder.AddContent(4, ButtonLabel);
            __builder.CloseElement();
        }
    }
}
