/*
 * Wraps browser calls made through Blazor JS interop. It reads and writes the culture, JWT,
 * username, user kind and forced language as string entries in localStorage, and it runs
 * page-level script functions for scrolling, reloading and setting up the payment iframes. The
 * stored JWT is decoded in process to read its identifier and its 'id' claim. The interop members
 * need a loaded page that defines the named script functions.
 */
using Microsoft.JSInterop;

using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;

using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Shared.Api.Models.Card.Payliance;

#nullable enable

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class AppJavascript
{
    /// <summary>
    /// Injected runtime; the constructor rejects null, so every interop call below can rely on it.
    /// </summary>
    private readonly IJSRuntime jsRuntime;

    public AppJavascript(IJSRuntime jsRuntime)
    {
        this.jsRuntime = jsRuntime ?? throw new ArgumentNullException(nameof(jsRuntime));
    }

    /// <summary>
    /// Retrieves the culture from local storage.
    /// </summary>
    /// <returns>A string value retrieved from the browser's local storage. Null if the value didn't previously exist.</returns>
    public async Task<string?> GetCulture()
    {
        return await jsRuntime.InvokeAsync<string?>("localStorage.getItem", "culture");
    }

    /// <summary>
    /// Stores the culture to local storage.
    /// </summary>
    public async Task SetCulture(string cultureName)
    {
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", "culture", cultureName);
    }

    /// <summary>
    /// Retrieves the JWT from local storage.
    /// </summary>
    public async Task<string?> GetJwt()
    {
        return await jsRuntime.InvokeAsync<string?>("localStorage.getItem", "jwt");
    }

    /// <summary>
    /// Stores the JWT to local storage.
    /// </summary>
    public async Task SetJwt(string token)
    {
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", "jwt", token);
    }


    /// <summary>
    /// Retrieves the username from local storage.
    /// </summary>
    public async Task<string?> GetUsername()
    {
        return await jsRuntime.InvokeAsync<string?>("localStorage.getItem", "username");
    }

    /// <summary>
    /// Stores the username to local storage.
    /// </summary>
    public async Task SetUsername(string userName)
    {
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", "username", userName);
    }

    public async Task<UserKind?> GetUserKind()
    {
        // localStorage.getItem gives back null for a key that was never written.
        var fromStorage = await jsRuntime.InvokeAsync<string?>("localStorage.getItem", "userkind");
        // Enum.TryParse fails on null or empty text, so a missing key and the empty string written
        // by SetUserKind(null) both come back as null; a numeric string such as "1" still parses.
        if (Enum.TryParse(fromStorage, out UserKind kind))
        {
            return kind;
        }

        return null;
    }

    public async Task SetUserKind(UserKind? userKind)
    {
        // A null kind is stored as an empty string rather than removing the key.
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", "userkind", userKind?.ToString() ?? string.Empty);
    }

    public async Task ScrollTo(string selector)
    {
        // scrollToFirstMatch must be a global function defined by the page's own script; otherwise
        // the interop call throws a JSException.
        await jsRuntime.InvokeVoidAsync("scrollToFirstMatch", selector);
    }

    public async Task ReloadPage()
    {
        await jsRuntime.InvokeVoidAsync("window.location.reload");
    }

    public async Task MaskInput(string elementId, string pattern)
    {
        await Task.CompletedTask;
    }

    public async Task<string> GetJti(string jwt)
    {
        if (String.IsNullOrWhiteSpace(jwt)) return String.Empty;
        var handler = new JwtSecurityTokenHandler();
        // ReadJwtToken only decodes the token without checking its signature or expiry, and it
        // throws on text that is not a well-formed JWT.
        var token = handler.ReadJwtToken(jwt);
        return token.Id;
    }
    public async Task<string> GetMobileProfileId()
    {
        // Reads the token that SetJwt stored; an absent or blank token short-circuits to an empty
        // string before any parsing.
        var jwt = await GetJwt();
        if (String.IsNullOrWhiteSpace(jwt))
            return String.Empty;

        var handler = new JwtSecurityTokenHandler();
        var token = handler.ReadJwtToken(jwt);
        // Expects the token to carry a claim of type "id"; without one, FirstOrDefault yields null
        // and reading Value throws.
        return token.Claims.Where(x => x.Type == "id").FirstOrDefault()!.Value;
    }

    public async Task SetForceLanguage(string language)
    {
        await jsRuntime.InvokeVoidAsync("localStorage.setItem", "forceLanguage", language);
    }
    public async Task<string> GetForceLanguage()
    {
        // localStorage.getItem gives back null when SetForceLanguage was never called, despite the
        // non-nullable return type.
        return await jsRuntime.InvokeAsync<string>("localStorage.getItem", "forceLanguage");
    }

    public async Task LoadRepayIframeListener()
    {

        await jsRuntime.InvokeVoidAsync("loadRepayIframeListener");
    }

    public async Task LoadPaylianceIframeListener(Config config)
    {
        // The config object is serialized to JSON by the interop layer and handed to the page's
        // configurePaylianceIframe function.
        await jsRuntime.InvokeVoidAsync("configurePaylianceIframe", config);
    }
}
