/*
 * Runs third-party page scripts after a section is handled. When Biocatch is on, it ties the
 * Biocatch session to the application, moves the Biocatch context to the next section, and reports
 * a continue or save activity to the server. When Iovation is on and this is the last section, it
 * reads the device blackbox and saves it into the application. SessionContext supplies the flags
 * and the token.
 */
using System.Text.Json;
using Microsoft.JSInterop;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class TemplateScriptsHelper
{
    private readonly SessionContext sessionContext;
    private readonly AppJavascript appJavascript;
    private readonly TemplateScriptsProvider templateScriptsProvider;
    private readonly LoanApplicationService loanApplicationService;
    private readonly IJSRuntime js;

    public TemplateScriptsHelper(SessionContext sessionContext, AppJavascript appJavascript,
        TemplateScriptsProvider templateScriptsProvider, LoanApplicationService loanApplicationService,
        IJSRuntime js)
    {
        this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        this.appJavascript = appJavascript ?? throw new ArgumentNullException(nameof(appJavascript));
        this.templateScriptsProvider =
            templateScriptsProvider ?? throw new ArgumentNullException(nameof(templateScriptsProvider));
        this.loanApplicationService =
            loanApplicationService ?? throw new ArgumentNullException(nameof(loanApplicationService));
        this.js = js ?? throw new ArgumentNullException(nameof(js));
    }

    public async Task RunScripts(bool isOnLastSection, Guid applicationId, string sectionId,
        LoanApplication.UI.Model.LoanApplication app, bool newCustomer = false)
    {
        if (sessionContext.BiocatchEnabled)
        {
            // The session id comes from the token's jti, but it is stored on the application only
            // when none is saved, so an earlier id is kept.
            var sessionId = await appJavascript.GetJti(sessionContext.AuthenticationToken);

            if (string.IsNullOrWhiteSpace(app.GeneralSection.Data.BiocatchSessionId))
            {
                app.GeneralSection.Data.BiocatchSessionId = sessionId;
            }

            var data = new BiocatchGeneralRequest
            {
                CustomerSessionId = app.GeneralSection.Data.BiocatchSessionId,
                ApplicationId = applicationId.ToString()
            };

            // sectionId must be numeric text within Int16 range; "2" gives "3", and non-numeric
            // text throws a FormatException.
            var nextSectionId = (Convert.ToInt16(sectionId) + 1).ToString();
            await sessionContext.SetBiocatchWupSessionId(sessionId);
            await SetBiocatchWupContext(nextSectionId, isOnLastSection);
            // Only an existing customer on section "1" reports a continue; a new customer or any
            // later section reports a save.
            if (!newCustomer && sectionId == "1")
            {
                data.UpdateType = "continue";
                data.ActivityType = "CONTINUE";
            }
            else
            {
                data.UpdateType = "save";
                data.ActivityType = "SAVE";
            }

            var resultObj = await templateScriptsProvider.UpdateBiocatch(data, CancellationToken.None);

            // Any status other than "updated" throws, and the scripts are then not marked as
            // loaded.
            if (resultObj.BcStatus != "updated")
            {
                throw new Exception("Error updating Biocatch status: " + resultObj.ErrorDescription);
            }

            sessionContext.LoadedScripts(ScriptLoadStatus.Loaded);
        }

        if (sessionContext.IovationEnabled && isOnLastSection)
        {
            var iovationResult = await js.InvokeAsync<JsonElement>("getIoBlackbox");
            // The result must have a blackbox property, or GetProperty throws; the application is
            // then saved with the value.
            app.GeneralSection.Data.IovationBlackbox = iovationResult.GetProperty("blackbox").ToString();
            await loanApplicationService.UpdateV2(app, CancellationToken.None);
        }
    }

    public async Task SetBiocatchWupContext(string sectionId, bool isOnLastSection = false)
    {
        if (sessionContext.BiocatchEnabled)
        {
            string context;
            if (!isOnLastSection)
            {
                // Section "3" gives APPLICATION_3; the last section always uses SAVE_APPLICATION
                // instead.
                context = $"APPLICATION_{sectionId}";
            }
            else
            {
                context = "SAVE_APPLICATION";
            }

            await js.InvokeVoidAsync("cdApi.changeContext", context);
        }
    }

    public enum ScriptLoadStatus
    {
        NotLoaded = 0,
        InitialLoad = 1,
        Loaded = 2
    }
}
