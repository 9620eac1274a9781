/*
 * Builds relative routes for the loan application flow and the error pages, then hands each one to
 * the Blazor NavigationManager. Routes are joined from path segments with Flurl. Sections go into
 * the path as the enum's integer, and some routes also add the lower-cased enum name as a fragment
 * so the page can jump to that section. Most methods navigate at once; one waits first, and one
 * rejects a blank target.
 */
using Flurl;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class Navigation
{
    private readonly NavigationManager navigationManager;

    public Navigation(NavigationManager navigationManager)
    {
        this.navigationManager =
            navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
    }

    public void PreQualApplication(Guid applicationId)
    {
        // The section becomes its integer, so the route reads
        // loan-application/{id}/{PreQualification as a number}.
        var url = $"loan-application".AppendPathSegment(applicationId)
            .AppendPathSegment(Convert.ToInt32(ApplicationSectionType.PreQualification));
        navigationManager.NavigateTo(url);
    }

    public void NewApplication()
    {
        navigationManager.NavigateTo("loan-application/new/1");
    }

    public void OpenApplication(Guid applicationId, ApplicationStartSection startSection, bool preQualComplete = false)
    {
        var url = $"loan-application".AppendPathSegment(applicationId)
            .AppendPathSegment(Convert.ToInt32(startSection));
        // The same section also goes into the fragment in lower case; for example, a member named
        // Income would give #income.
        url.Fragment = Enum.GetName(startSection)?.ToLower();
        navigationManager.NavigateTo(url);
    }

    public void OpenApplication(Guid applicationId, ApplicationSectionType sectionType)
    {
        // Unlike the other overload, only the fragment carries the section; the path has no
        // section number.
        var url = $"loan-application".AppendPathSegment(applicationId);
        url.Fragment = Enum.GetName(sectionType)?.ToLower();

        navigationManager.NavigateTo(url);
    }

    public void OpenApplicationComplete(Guid applicationId)
    {
        var url = $"loan-application".AppendPathSegment(applicationId)
            .AppendPathSegment("complete");
        navigationManager.NavigateTo(url);
    }

    public void OpenAccessError()
    {
        var url = "errors/no-access";
        navigationManager.NavigateTo(url);
    }

    public void OpenCustomerExistsLoginPrompt(Guid applicationId, string firstName, string overrideDefaultUrl)
    {
        var url = $"errors/customer_exists_login_prompt".AppendPathSegment(applicationId)
            .AppendPathSegment(firstName);

        // Only a non-blank override adds the targetURL and autoRedirect=true query parameters;
        // otherwise the prompt page gets the bare path.
        if (!string.IsNullOrWhiteSpace(overrideDefaultUrl))
        {
            url.SetQueryParam("targetURL", overrideDefaultUrl);
            url.SetQueryParam("autoRedirect", "true");
        }

        navigationManager.NavigateTo(url);
    }

    public void OpenCustomerExistsRegisterPrompt(Guid applicationId, string firstName)
    {
        var url = $"errors/customer_exists_register_prompt".AppendPathSegment(applicationId)
            .AppendPathSegment(firstName);
        navigationManager.NavigateTo(url);
    }

    public void OpenCustomerExistsGeneralPrompt(Guid applicationId, string firstName)
    {
        var url = $"errors/customer_exists_general_prompt".AppendPathSegment(applicationId)
            .AppendPathSegment(firstName);
        navigationManager.NavigateTo(url);
    }

    public void OpenPhoneVerification(Guid applicationId, string phoneNumber, ApplicationStartSection startSection)
    {
        var url = $"loan-application".AppendPathSegment(applicationId)
            .AppendPathSegment("phone-verify").AppendPathSegment(phoneNumber).AppendPathSegment(Convert.ToInt32(startSection));
        navigationManager.NavigateTo(url);
    }

    public async Task RedirectAfterDelay(int seconds, string uri)
    {
        // Seconds are converted to milliseconds, so 3 waits 3000 ms before navigating.
        await Task.Delay(seconds * 1000);
        navigationManager.NavigateTo(uri);
    }

    public void RedirectToUrl(string? url)
    {
        // Null, empty or whitespace-only input throws instead of navigating.
        if (string.IsNullOrWhiteSpace(url)) throw new Exception("No url was found to navigate.");

        navigationManager.NavigateTo(url);
    }
}
