// Stand-in for the lending back-end (the LMS API) that the loan application UI calls, plus plain
// pages for the customer, Blazor customer and retail portals it hands off to, the consent signing
// page, and BioCatch/Iovation script stand-ins. Data lives in memory; company data comes from the
// JSON files in data/. Listens on http://localhost:5080; the setting UiUrl (default
// http://localhost:5000) is where handoffs to the loan application land.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static Lms;

// Serves the lending back-end's routes from in-memory records held by one Lms singleton, so a
// change made through one route, such as a save, a registration or a signature, shows in later
// answers until the process stops. The section configuration is built once at startup from
// lms.Configuration, and isOmniaPayAch is also turned on by the CardProcessor setting. A dealer
// gets a copy of that configuration with LoanApplicationLink shown instead of ConsentsDisclosures.
// A handoff token is stored at create time, /h/{token} redirects without using it up, and only the
// UI's handoff lookup removes it, so each token can be redeemed once. Applications go from
// AppCreated or InPreQual to InProgress when saved, and Withdrawn stops further saves.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
builder.Services.AddSingleton<Lms>();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
app.UseCors();

var lms = app.Services.GetRequiredService<Lms>();
var uiUrl = app.Configuration["UiUrl"] ?? "http://localhost:5000";
var company = lms.Company;
var configuration = BuildConfiguration(lms.Configuration);
// An OmniaPay company (CardProcessor=omniapay) also takes bank accounts through the Finix form.
configuration["isOmniaPayAch"] = configuration["isOmniaPayAch"].B() == true || app.Configuration["CardProcessor"] == "omniapay";
string[] sectionNames = ["Unknown", "General", "Address", "Income", "Bank", "Identification", "Supplemental", "LoanRequest",
    "ConsentsDisclosures", "SelectStoreLocation", "PersonalPropertyInformation", "VehiclePropertyInformation", "PreQualification", "LoanApplicationLink"];

// ---- Products, portals, styles, company support -------------------------------------------
app.MapGet("/api/products", () => new
{
    ApiUrl = Lms.BaseUrl,
    CustomerPortalUrl = Lms.BaseUrl + "/portal",
    BlazorCustomerPortalUrl = Lms.BaseUrl + "/blazorportal",
    RetailPortalUrl = Lms.BaseUrl + "/retailportal"
});
foreach (var portal in new[] { "portal", "blazorportal", "retailportal" })
{
    app.MapGet($"/{portal}/{{**rest}}", (HttpContext ctx) => Page($"{company["name"]} {portal}",
        $"<p>Stand-in page: {WebUtility.HtmlEncode(ctx.Request.Path + ctx.Request.QueryString)}</p>"));
}
app.MapGet("/api/customerportal/styles/head.css", () => Results.Text("""
    body { font-family: "Segoe UI", Arial, sans-serif; color: #222; }
    header, .header { background: #0b3d6b; color: #fff; padding: 0.5rem 1rem; }
    .client-logo { display: block; width: 160px; height: 48px; margin: 0.5rem 1rem; background: #0b3d6b; border-radius: 4px; }
    .btn-primary, button.btn-primary { background: #1f7a4d; border-color: #1f7a4d; color: #fff; }
    .btn-secondary, button.btn-secondary { background: #e9ecef; border-color: #ced4da; color: #222; }
    """, "text/css"));
// item1 phone, item2 email, item3 web address
app.MapGet("/api/company/configuration/support", () => Results.Json(company["support"]));
app.MapGet("/api/company/configuration/support/{applicationId:guid}/all", (Guid applicationId) => Results.Json(company["support"]));
app.MapGet("/api/customerportal/company/configuration", () => new
{
    companyId = company["companyId"].I(), configurations = Array.Empty<object>(), supportNumber = company["support"]!["item1"].S(),
    supportEmail = company["support"]!["item2"].S(), supportUrl = new Uri(company["support"]!["item3"].S()!).Authority + "/portal/support"
});

// ---- System data -------------------------------------------------------------------------
app.MapGet("/api/options/classes/{name}/items", (string name) => new JsonArray(
    ((lms.Options.P(name) as JsonArray) ?? []).Select((o, i) => (JsonNode?)new JsonObject
    {
        ["optionItemId"] = o![0]!.DeepClone(), ["item"] = o[1]!.DeepClone(), ["sortOrder"] = i + 1,
        ["languages"] = new JsonArray(
            new JsonObject { ["languageId"] = 1, ["item"] = o[1]!.DeepClone(), ["locale"] = "en-US", ["cultureName"] = "en-US", ["languageName"] = "English" },
            new JsonObject { ["languageId"] = 2, ["item"] = o[2]!.DeepClone(), ["locale"] = "es-US", ["cultureName"] = "es-US", ["languageName"] = "Spanish" })
    }).ToArray()));
app.MapGet("/api/system/states", () => new { items = lms.States });
app.MapGet("/api/CustomerPortal/store/selectable", () => new { selectableStores = lms.Stores });
app.MapGet("/api/System/GetFeatureFlag/{flag:int}", (int flag) => company["featureFlags"].P(flag.ToString()).B() ?? false);
// Rules are asked for by number (or name); each known one comes back with its value.
app.MapPost("/api/System/GetRuleValues/{storeId}/{loanModelId}", async (HttpRequest req) => new JsonArray(
    ((await Body(req)) as JsonArray ?? []).Select(r => (r, rule: company["rules"]!.AsArray().FirstOrDefault(x => x.P("id").S() == r.S() || x.P("name").S() == r.S())))
        .Where(x => x.rule is not null)
        .Select(x => (JsonNode?)new JsonObject { ["rule"] = x.r!.DeepClone(), ["value"] = x.rule.P("value")?.DeepClone() }).ToArray()));
app.MapGet("/api/customerportal/customer/banks/{routingNumber}/name", (string routingNumber) =>
{
    var d = routingNumber.Where(char.IsDigit).Select(c => c - '0').ToArray();
    var valid = routingNumber.Length == 9 && d.Length == 9 && (3 * (d[0] + d[3] + d[6]) + 7 * (d[1] + d[4] + d[7]) + d[2] + d[5] + d[8]) % 10 == 0;
    return Results.Json(valid ? lms.Banks.P(routingNumber).S() ?? "" : "");
});

// ---- Template scripts (BioCatch and Iovation stand-ins) -------------------------------------
app.MapGet("/api/customerportal/Scripts/head.js", () => Results.Text(
    (company["templateScripts"].P("biocatch").B() == true ? """
    <script id="biocatch-sdk">
    window.cdApi = (function () {
        var state = { sessionId: null, customerSessionId: null, context: null, events: [] };
        function log(name, value) { state.events.push({ name: name, value: value, at: new Date().toISOString() }); }
        return {
            startNewSession: function () { state.sessionId = "bc-" + Date.now().toString(36) + Math.random().toString(36).slice(2, 8); log("startNewSession", state.sessionId); },
            setCustomerSessionId: function (id) { state.customerSessionId = id; log("setCustomerSessionId", id); },
            changeContext: function (context) { state.context = context; log("changeContext", context); },
            getState: function () { return state; }
        };
    })();
    </script>

    """ : "") +
    (company["templateScripts"].P("iovation").B() == true ? """
    <script id="iojs-snare">
    window.IGLOO = {
        getBlackbox: function () {
            var raw = [navigator.userAgent, navigator.language, screen.width + "x" + screen.height, new Date().getTimezoneOffset(), Date.now()].join("|");
            return { blackbox: "0400" + btoa(unescape(encodeURIComponent(raw))), finished: true };
        }
    };
    window.getIoBlackbox = function () { return window.IGLOO.getBlackbox(); };
    </script>

    """ : ""), "text/plain"));
app.MapPost("/api/customerportal/scripts/update", async (HttpRequest req) =>
{
    var body = await Body(req);
    var rec = Guid.TryParse(body.P("applicationId").S(), out var id) ? lms.App(id) : null;
    if (rec is null)
    {
        return Results.Json(new { bcStatus = "error", customerSessionId = body.P("customerSessionId").S(), score = 0, errorDescription = "Unknown application" });
    }
    var count = Interlocked.Increment(ref rec.BiocatchUpdates);
    Console.WriteLine($"[biocatch] {id} {body.P("activityType").S()} session={body.P("customerSessionId").S()} (#{count})");
    // No behavioural scoring here: the score is 0 for every accepted update.
    return Results.Json(new { bcStatus = "updated", customerSessionId = body.P("customerSessionId").S() ?? "", score = 0, errorDescription = (string?)null });
});

// ---- Applications --------------------------------------------------------------------------
app.MapGet("/api/application/qrcodes/config", () => new
{
    companyId = company["companyId"].I(), qrCodeBaseUrl = uiUrl + "/loan-application/new?qr=",
    qrCodeInvalidEnglish = company["qrCodeInvalidEnglish"].S(), qrCodeInvalidSpanish = company["qrCodeInvalidSpanish"].S()
});
app.MapGet("/api/application/qrcodes/{qrCode}", (string qrCode) => ValidQr(qrCode));
app.MapPost("/api/application/v2/Create", async (HttpRequest req, string? qr) =>
{
    if (await Body(req) is not JsonObject model) return Results.BadRequest(new { message = "An application model is required." });
    if (!string.IsNullOrWhiteSpace(qr) && !ValidQr(qr)) return Results.BadRequest(new { message = "Unknown QR code." });
    // The converters need both parts present, so missing ones start empty.
    if (model.P("primaryApplicant") is null) model.Set("PrimaryApplicant", new JsonObject());
    if (model.P("coBorrowers") is null) model.Set("CoBorrowers", new JsonArray());
    // With unified pre-qualification on, a new application without the applicant's name (a link with a name starts at
    // General) is in pre-qualification until that is submitted or General is saved.
    var prequal = company["featureFlags"].P("3").B() == true && string.IsNullOrEmpty(model.P("primaryApplicant").P("firstName").S());
    var rec = new AppRecord { Id = Guid.NewGuid(), Model = model, QrCode = qr, Status = prequal ? "InPreQual" : "AppCreated" };
    // A store QR code (its digits name a store) places the application with that store.
    if (uint.TryParse(Lms.Digits(qr), out var storeId) && lms.Store(storeId) is not null) rec.StoreId = storeId;
    lms.Apps[rec.Id] = rec;
    return Results.Json(rec.Id);
});
app.MapGet("/api/application/v2/{id:guid}", (Guid id) => lms.WithApp(id, rec =>
{
    lock (rec) return Results.Text(rec.Model.ToJsonString(), "application/json");
}));
app.MapPost("/api/application/v2/{id:guid}", async (Guid id, HttpRequest req) =>
{
    var body = await Body(req);
    return lms.WithApp(id, rec =>
    {
        if (body is not JsonObject model) return Results.BadRequest(new { message = "An application model is required." });
        if (rec.Status is "Withdrawn") return Results.BadRequest(new { message = "The application was withdrawn." });
        lock (rec)
        {
            rec.Model.Merge(model);
            if (rec.Status is "AppCreated" || rec.Status is "InPreQual" && (rec.Primary.P("preQualification").P("hasBeenSubmitted").B() == true || !string.IsNullOrEmpty(rec.Primary.P("firstName").S())))
                rec.Status = "InProgress";
        }
        return Results.Ok();
    });
});
app.MapGet("/api/application/{id:guid}/Version", (Guid id) => lms.WithApp(id, rec => Results.Json(2)));
app.MapGet("/api/application/GetApplicationStatus/{id:guid}", (Guid id) => lms.WithApp(id, rec => Results.Json(rec.Status)));
// A dealer (retail portal user) is asked instead whether to text the applicant a link, with which the
// applicant signs the consents.
app.MapGet("/api/application/{id:guid}/configuration", (Guid id, HttpRequest req) => lms.WithApp(id, rec =>
{
    if (!IsDealer(req)) return Results.Json(configuration);
    var forDealer = configuration.DeepClone();
    foreach (var section in forDealer["applicationSectionConfigurationModels"]!.AsArray().Where(s => s.P("section").S() is "LoanApplicationLink" or "ConsentsDisclosures"))
        section!["isVisible"] = section.P("section").S() == "LoanApplicationLink";
    return Results.Json(forDealer);
}));
// The prequalification decision, from the prequal data stored on the primary applicant.
app.MapPost("/api/application/{id:guid}/preQualInitialSubmit", (Guid id) => lms.WithApp(id, rec =>
{
    var prequal = rec.Primary.P("preQualification");
    if (prequal.P("hasBeenSubmitted").B() != true) return Results.Json(new { isError = true, isApproved = false, errorMessage = "No prequalification was submitted." });
    var residence = prequal.P("stateResidenceId").S();
    var state = lms.States.FirstOrDefault(s => s.P("stateId").S() == residence || s.P("abbrev").S() == residence).P("abbrev").S();
    return Results.Json(new { isError = false, isApproved = lms.LendsIn(state) && prequal.P("requiredLoanAmount").D() > 0, errorMessage = (string?)null });
}));
app.MapPost("/api/application/{id:guid}/withdraw", (Guid id) => lms.WithApp(id, rec => { rec.Status = "Withdrawn"; return Results.Ok(); }));
app.MapGet("/api/application/{id:guid}/launch_actions", (Guid id, HttpRequest req) =>
{
    var rec = lms.App(id);
    var caller = lms.Caller(req);
    var type = rec is null ? "Error"
        : rec.Status is "InPreQual" ? "PreQualification"
        : rec.CustomerId is null || rec.CustomerId == caller?.Id ? "Continue"
        : caller is null ? "Login" : "Logout";
    return Results.Json(new { type });
});
app.MapPost("/api/application/{id:guid}/situate", async (Guid id, HttpRequest req) =>
{
    var selected = (uint)((await Body(req)).P("selectedStoreLocation").I() ?? 0);
    return lms.WithApp(id, rec =>
    {
        if (selected > 0)
        {
            if (lms.Store(selected) is null) return Results.Json(new { resolvedStoreLocation = 0, explanation = $"Store {selected} is not a selectable store." });
            rec.StoreId = selected;
            return Results.Json(new { resolvedStoreLocation = selected, explanation = "Selected by the applicant." });
        }
        if (rec.StoreId > 0) return Results.Json(new { resolvedStoreLocation = rec.StoreId, explanation = "Store already chosen for this application." });
        var state = PrimaryAddress(rec).P("stateAbbreviation").S();
        var near = lms.Stores.FirstOrDefault(s => string.Equals(s.P("stateAbbrev").S(), state, StringComparison.OrdinalIgnoreCase));
        return near is null
            ? Results.Json(new { resolvedStoreLocation = 0, explanation = "No store could be resolved." })
            : Results.Json(new { resolvedStoreLocation = near.P("storeId").I(), explanation = $"First store in the applicant's state {state}." });
    });
});
app.MapGet("/api/application/{id:guid}/eligibility/checkeligibility", (Guid id) => lms.WithApp(id, rec =>
{
    var reasons = new List<string>();
    var state = PrimaryAddress(rec).P("stateAbbreviation").S();
    if (!string.IsNullOrWhiteSpace(state) && !lms.LendsIn(state)) reasons.Add($"We do not lend in {state}.");
    if (rec.Primary.P("birthDate").Date() is DateTime birth && birth.AddYears(18) > DateTime.Today) reasons.Add("Applicants must be 18 or older.");
    return Results.Json(new { isEligible = reasons.Count == 0, action = reasons.Count == 0 ? "Continue" : "Decline: " + string.Join(" ", reasons) });
}));

// ---- Customers: exists, register, sync, profile, username ------------------------------------
app.MapGet("/api/application/{id:guid}/customer/exists", (Guid id) => lms.WithApp(id, rec =>
{
    var ssn = Lms.Digits(Field(rec, "ssn"));
    var email = Field(rec, "emailAddress");
    var match = lms.Customers.Values.FirstOrDefault(c => c.Id != rec.CustomerId &&
        ((ssn.Length == 9 && Lms.Digits(c.Ssn) == ssn) || (!string.IsNullOrWhiteSpace(email) && string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase))));
    return Results.Json(new
    {
        exists = match is not null, canLogin = match?.UserName is not null, mustCall = match?.MustCall ?? false,
        canRegister = match is { UserName: null, MustCall: false }, overrideLoginURL = (string?)null,
        // The profile is the matching customer's, or that of the customer the application already belongs to.
        mobileProfileExists = (match ?? CustomerOf(rec))?.UserName is not null, isMobileProfileComplete = (match ?? CustomerOf(rec))?.Password is not null
    });
}));
app.MapPost("/api/application/{id:guid}/customer/register", async (Guid id, HttpRequest req) =>
{
    var body = await Body(req);
    var caller = lms.Caller(req);
    return lms.WithApp(id, rec =>
    {
        lock (rec)
        {
            if (rec.CustomerId is uint linked && linked == caller?.Id) return Results.Text(lms.Token(caller));
            // The application's own customer without a login yet (a dealer's applicant) is the one registering.
            var owner = rec.CustomerId is uint ownerId ? lms.Customers.GetValueOrDefault(ownerId) : null;
            if (owner is { UserName: not null }) return Results.Conflict(new { message = "This application already belongs to a customer." });
            // A dealer registers the applicant without a login: the user name it sends is its own.
            var dealer = IsDealer(req);
            var userName = dealer ? null : body.P("userName").S();
            var password = dealer ? null : body.P("password").S();
            // A prequalification registers the customer without a login; otherwise both are checked.
            if (userName is not null || password is not null)
            {
                if (UserNameProblem(userName ?? "") is string problem) return Results.BadRequest(new { message = problem });
                if (PasswordProblem(password ?? "") is string weak) return Results.BadRequest(new { message = weak });
            }
            var ssn = Lms.Digits(Field(rec, "ssn"));
            var customer = owner ?? lms.Customers.Values.FirstOrDefault(c => ssn.Length == 9 && Lms.Digits(c.Ssn) == ssn);
            if (customer is { UserName: not null }) return Results.Conflict(new { message = "A login already exists for this customer." });
            customer ??= lms.Customers.GetOrAdd(lms.NewId(), newId => new Customer { Id = newId });
            customer.UserName = userName;
            customer.Password = password;
            rec.CustomerId = customer.Id;
            rec.Primary?.Set("CustomerId", customer.Id);
            SyncCustomer(rec);
            Console.WriteLine($"[register] {userName ?? "(no login)"} is customer {customer.Id} for application {id}");
            return Results.Text(lms.Token(customer));
        }
    });
});
app.MapPost("/api/application/{id:guid}/customer/sync", (Guid id) => lms.WithApp(id, rec => { lock (rec) SyncCustomer(rec); return Results.Ok(); }));
app.MapGet("/api/customerportal/customer/profile", (HttpRequest req) => lms.Caller(req) is Customer c
    ? Results.Json(new { customerId = c.Id, firstName = c.FirstName, lastName = c.LastName, emailAddress = c.Email, userName = c.UserName, primaryPhone = c.Phone, cards = c.Cards.ToArray() })
    // A dealer's own profile: a partner user, with no cards.
    : IsDealer(req) ? Results.Json(new { userName = lms.Claims(req).P("sub").S(), cards = Array.Empty<object>() })
    : Results.Unauthorized());
app.MapGet("/api/CustomerPortal/Customer/UserName/{username}/IsValidAndAvailable", (string username) => UserNameProblem(username) is null);
// Access is granted only to the signed-in customer the application belongs to, or the dealer who started it.
app.MapGet("/api/customerportal/customer/application/{id:guid}/verify", (Guid id, HttpRequest req) => Results.Json(lms.App(id) is AppRecord rec &&
    (lms.Caller(req) is Customer c ? rec.CustomerId == c.Id : IsDealer(req) && rec.Notes.GetValueOrDefault("dealer") == lms.Claims(req).P("id").S())));
app.MapGet("/api/customerportal/customer/application/latest", (HttpRequest req) =>
{
    var caller = lms.Caller(req);
    var latest = lms.Apps.Values.Where(a => caller is not null && a.CustomerId == caller.Id).OrderByDescending(a => a.Created).FirstOrDefault();
    return latest is null ? Results.Text("null", "application/json") : Results.Json(latest.Id);
});
app.MapPost("/api/customerportal/customer/application", (HttpRequest req) =>
    lms.Caller(req) is Customer c ? Results.Json(NewCustomerApp(c).Id) : Results.Unauthorized());
// A returning customer's new application, with the customer attached.
AppRecord NewCustomerApp(Customer c, uint storeId = 0)
{
    var rec = new AppRecord
    {
        Id = Guid.NewGuid(), CustomerId = c.Id, StoreId = storeId,
        Model = new JsonObject
        {
            ["PrimaryApplicant"] = new JsonObject { ["CustomerId"] = c.Id, ["FirstName"] = c.FirstName, ["LastName"] = c.LastName, ["EmailAddress"] = c.Email, ["SSN"] = c.Ssn },
            ["CoBorrowers"] = new JsonArray()
        }
    };
    lms.Apps[rec.Id] = rec;
    return rec;
}

// ---- Consents --------------------------------------------------------------------------------
app.MapGet("/api/application/{id:guid}/consents/configuration", (Guid id) => lms.WithApp(id, rec => Results.Json(new JsonArray(
    lms.Consents["sections"]!.AsArray().Select(s => (JsonNode?)new JsonObject
    {
        ["section"] = s!["section"]!.DeepClone(), ["heading"] = s["heading"]!.DeepClone(),
        ["documents"] = new JsonArray(s["documents"]!.AsArray().Select(d => (JsonNode?)new JsonObject
        {
            ["documentTemplateId"] = d!["id"]!.DeepClone(), ["title"] = d["title"]!.DeepClone(), ["isRequired"] = d["isRequired"]!.DeepClone(),
            ["downloadToken"] = lms.DocumentToken(id, (uint)d["id"].I()!), ["cultureName"] = null
        }).ToArray())
    }).ToArray()))));
app.MapGet("/api/application/{id:guid}/consents/document/{token}", (Guid id, string token) => lms.WithApp(id, rec =>
{
    var doc = lms.Consents["sections"]!.AsArray().SelectMany(s => s!["documents"]!.AsArray()).FirstOrDefault(d => lms.DocumentToken(id, (uint)d!["id"].I()!) == token);
    return doc is null ? Results.NotFound() : Page(doc["title"].S()!, $"<p>{WebUtility.HtmlEncode(doc["text"].S())}</p>");
}));
app.MapPost("/api/application/{id:guid}/consents/section/{sectionTypeId:int}/borrower/{borrower:int}/select", async (Guid id, int sectionTypeId, int borrower, HttpRequest req) =>
{
    var ids = ((await Body(req)) as JsonArray ?? []).Select(x => (uint)(x.I() ?? 0)).ToArray();
    return lms.WithApp(id, rec =>
    {
        var section = sectionTypeId >= 0 && sectionTypeId < sectionNames.Length ? sectionNames[sectionTypeId] : "Unknown";
        var docs = lms.Consents["sections"]!.AsArray().FirstOrDefault(s => s!["section"].S() == section)?["documents"]?.AsArray() ?? [];
        if (ids.FirstOrDefault(i => docs.All(d => d!["id"].I() != i)) is var unknown and > 0)
            return Results.BadRequest(new { message = $"Document {unknown} is not a consent of the {section} section." });
        if (docs.FirstOrDefault(d => d!["isRequired"].B() == true && !ids.Contains((uint)d["id"].I()!)) is JsonNode missing)
            return Results.BadRequest(new { message = $"The required consent '{missing["title"].S()}' was not accepted." });
        rec.SelectedConsents[$"{section}/{borrower}"] = ids;
        return Results.Ok();
    });
});
app.MapGet("/api/application/{id:guid}/customer/consentsAndDisclosures", (Guid id) => lms.WithApp(id, rec => Results.Json(
    lms.Consents["signing"]!.AsArray().Select(d =>
    {
        var docId = (uint)d!["id"].I()!;
        return new
        {
            id = docId, storeId = rec.StoreId, loanModelId = 0, name = d["name"].S(), outputType = 1,
            signingUrl = $"{Lms.BaseUrl}/api/application/{id}/consents/sign/{docId}?token={lms.DocumentToken(id, docId)}",
            signDate = rec.Signed.TryGetValue(docId, out var at) ? at : (DateTime?)null
        };
    }))));
app.MapMethods("/api/application/{id:guid}/consents/sign/{docId}", ["GET", "POST"], async (Guid id, uint docId, HttpRequest req) =>
{
    var rec = lms.App(id);
    var doc = lms.Consents["signing"]!.AsArray().FirstOrDefault(d => d!["id"].I() == docId);
    string? Back(string name) => Uri.TryCreate(req.Query[name], UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? u.ToString() : null;
    if (rec is null || doc is null || req.Query["token"] != lms.DocumentToken(id, docId))
    {
        return Back("errorurl") is string error ? Results.Redirect(error) : Results.NotFound();
    }
    var fullName = $"{rec.Primary.P("firstName").S()} {rec.Primary.P("lastName").S()}".Trim();
    var message = "";
    if (HttpMethods.IsPost(req.Method))
    {
        var signature = ((await req.ReadFormAsync())["signature"].ToString() ?? "").Trim();
        if (signature.Length > 0 && (fullName.Length == 0 || signature.Equals(fullName, StringComparison.OrdinalIgnoreCase)))
        {
            rec.Signed[docId] = DateTime.UtcNow;
            return Back("returnurl") is string back ? Results.Redirect(back) : Page("Signed", "<p>Thank you, the document is signed.</p>");
        }
        message = "<p style=\"color:#b00\">Type your full name exactly as it appears on the application.</p>";
    }
    return Page(doc["name"].S()!, $"""
        <p>{WebUtility.HtmlEncode(doc["text"].S())}</p>{message}
        <form method="post"><label>Type your full name{(fullName.Length > 0 ? $" ({WebUtility.HtmlEncode(fullName)})" : "")} to sign:
        <input name="signature" required autofocus></label> <button class="btn-primary" type="submit">Sign</button>
        {(Back("returnurl") is string r ? $"<a href=\"{WebUtility.HtmlEncode(r)}\">Cancel</a>" : "")}</form>
        """);
});

// ---- Income: pay frequency schedules -------------------------------------------------------
app.MapPost("/api/CustomerPortal/Company/PayFrequencies/Match/IncomeSectionData/PayFrequencyId", async (HttpRequest req) =>
{
    if (PayFrequencyOf(await Body(req)) is not PayFrequencySpec spec) return Results.Json(0);
    var id = lms.PayFrequencies.FirstOrDefault(kv => kv.Value == spec).Key;
    if (id == 0) lms.PayFrequencies[id = lms.NewId()] = spec;
    return Results.Json(id);
});
app.MapGet("/api/CustomerPortal/Company/PayFrequencies/{id}/Matches/{date}", (uint id, string date) =>
    lms.PayFrequencies.TryGetValue(id, out var spec) && DateTime.TryParseExact(date, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var d)
        ? Results.Json(PayDateMatches(spec, d)) : Results.NotFound());

// ---- Phone PINs (the text message goes to this console) --------------------------------------
app.MapPost("/api/Communication/RequestPinByText", async (HttpRequest req) =>
{
    var phone = Lms.Digits((await Body(req)).P("phoneNumber").S());
    if (phone.Length != 10) return new { result = false, errorCode = 1, message = "The phone number must have 10 digits." };
    if (lms.VerifiedPhones.ContainsKey(phone)) return new { result = true, errorCode = 0, message = "SKIP" };
    var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
    lms.Pins[phone] = new Pin(code, DateTime.UtcNow.AddMinutes(10), 0);
    Console.WriteLine($"[sms to {phone}] Your {company["name"]} verification code is {code}");
    return new { result = true, errorCode = 0, message = $"A code was sent to the number ending in {phone[^4..]}." };
});
app.MapPost("/api/Communication/VerifyPin", async (HttpRequest req) =>
{
    var body = await Body(req);
    var phone = Lms.Digits(body.P("phoneNumber").S());
    if (!lms.Pins.TryGetValue(phone, out var pin)) return new { result = false, errorCode = 2, message = "No code was requested for this number." };
    if (pin.Expires < DateTime.UtcNow || pin.Attempts >= 5)
    {
        lms.Pins.TryRemove(phone, out _);
        return new { result = false, errorCode = 3, message = "The code has expired or was tried too often. Request a new one." };
    }
    if (pin.Code != body.P("pin").S()?.Trim())
    {
        lms.Pins[phone] = pin with { Attempts = pin.Attempts + 1 };
        return new { result = false, errorCode = 0, message = "The code is not valid." };
    }
    lms.Pins.TryRemove(phone, out _);
    lms.VerifiedPhones[phone] = true;
    return new { result = true, errorCode = 0, message = "Verified." };
});

// ---- Handoffs --------------------------------------------------------------------------------
app.MapPost("/api/authenticate/handoff/create", async (HttpRequest req) =>
{
    var body = await Body(req);
    // The handoff signs in as the caller: a customer or a dealer, with the caller's own token.
    var claims = lms.Claims(req);
    var bearer = req.Headers.Authorization.ToString() is var a && a.Length > 7 ? a[7..].Trim() : "";
    var token = lms.AddHandoff(new Handoff(claims.P("sub").S() ?? "", claims is null ? "" : bearer, body.P("targetRelativePage").S() ?? "", claims.P("kind").S() ?? "Applicant"));
    var authority = body.P("expectedReferrerAuthority").S() ?? new Uri(Lms.BaseUrl).Authority;
    return new { handoffUrl = $"http://{authority}/h/{token}", token };
});
// An unknown or used token answers null, which the UI turns into its handoff-failed page.
app.MapGet("/api/authenticate/handoff/{token}", (string token) => lms.Handoffs.TryRemove(token, out var h)
    ? Results.Json(new { username = h.UserName, token = h.Token, targetRelativePage = h.TargetRelativePage, userKind = h.UserKind })
    : Results.Text("null", "application/json"));
app.MapGet("/h/{token}", (string token) => !lms.Handoffs.TryGetValue(token, out var h) ? Page("Handoff", "<p>This link has expired.</p>")
    : h.TargetRelativePage.StartsWith("loan-application", StringComparison.OrdinalIgnoreCase) ? Results.Redirect($"{uiUrl}/h/{token}")
    : Results.Redirect($"/portal/{h.TargetRelativePage.TrimStart('/')}"));

// ---- Retail portal: a dealer starts an application for a customer and may text them its link ----
var retail = company["retailPortal"]!;
// Stand-in for the retail portal's "new application" for one of the lender's customers (?customer=, by
// default the first): starts it and signs the dealer user in to it through a handoff.
app.MapGet("/retailportal/apply", (uint? customer) =>
{
    if (!lms.Customers.TryGetValue(customer ?? lms.Customers.Keys.Min(), out var c)) return Page("Retail portal", "<p>Unknown customer.</p>");
    var rec = NewCustomerApp(c, (uint)retail["locations"]![0].P("identifiedStoreId").I()!);
    var dealer = new Customer { Id = (uint)retail["user"].P("id").I()!, UserName = retail["user"].P("userName").S() };
    rec.Notes["dealer"] = dealer.Id.ToString();
    var token = lms.AddHandoff(new Handoff(dealer.UserName!, lms.Token(dealer, "Dealer"), $"loan-application/{rec.Id}/1", "Dealer"));
    return Results.Redirect($"{uiUrl}/h/{token}");
});
IResult ForDealer(HttpRequest req, Func<IResult> answer) => IsDealer(req) ? answer() : Results.Unauthorized();
app.MapGet("/api/RetailPortal/User/{userId}/locations", (HttpRequest req) =>
    ForDealer(req, () => Results.Json(new { count = retail["locations"]!.AsArray().Count, items = retail["locations"] })));
app.MapGet("/api/RetailPortal/Partner", (HttpRequest req) =>
    ForDealer(req, () => Results.Json(new { count = 1, items = new JsonArray(retail["partner"]!.DeepClone()) })));
app.MapGet("/api/RetailPortal/Application/{id:guid}", (Guid id, HttpRequest req) => ForDealer(req, () => lms.WithApp(id, rec =>
{
    var p = rec.Primary;
    return Results.Json(new
    {
        applicationGuid = rec.Id, customerFullName = $"{p.P("firstName").S()} {p.P("lastName").S()}", emailAddress = p.P("emailAddress").S(),
        locationId = retail["locations"]![0].P("locationId").I(), locationName = retail["locations"]![0].P("name").S(),
        customerPortalAccessUri = $"/applications/{rec.Id}", isError = false
    });
})));
app.MapPost("/api/Communication/TextApplicationLink", async (HttpRequest req) =>
{
    var body = await Body(req);
    if (!IsDealer(req)) return Results.Unauthorized();
    var phone = Lms.Digits(body.P("phoneNumber").S());
    if (phone.Length != 10) return Results.Json(new { result = false, errorCode = 1, errorMessage = "A 10-digit phone number is required." });
    // The dealer's message is only written to this console and no text message is sent, so every
    // 10-digit number gets a true result.
    Console.WriteLine($"[sms to {phone}] {body.P("message").S()}");
    return Results.Json(new { result = true, errorCode = 0 });
});

// ---- Vehicles, BlackBook, vehicle photos ---------------------------------------------------
app.MapGet("/api/application/{id:guid}/customer/GetCustomerVehicles", (Guid id) =>
    lms.WithApp(id, rec => Results.Json(new JsonArray(CustomerOf(rec)?.Vehicles.Select(v => (JsonNode?)v.DeepClone()).ToArray() ?? []))));
app.MapGet("/api/application/GetCustomerVehiclesInLoanApplications/{id:guid}", (Guid id) => lms.WithApp(id, rec => Results.Json(new JsonArray(
    lms.Apps.Values.Where(a => a.Id != id && a.CustomerId is not null && a.CustomerId == rec.CustomerId && a.Status != "Withdrawn")
        .SelectMany(a => (a.Primary.P("vehicleProperties") as JsonArray ?? []).Where(v => v.P("secureLoanWithVehicle").B() == true))
        .Select(v => v!.DeepClone()).ToArray()))));
app.MapPost("/api/application/{id:guid}/customer/SaveCustomerVehicles/{storeId}", async (Guid id, HttpRequest req) =>
{
    var posted = (await Body(req)) as JsonArray ?? [];
    return lms.WithApp(id, rec =>
    {
        if (CustomerOf(rec) is not Customer customer) return Results.BadRequest(new { message = "Register before saving vehicles." });
        var saved = new JsonArray();
        lock (customer)
        {
            foreach (var v in posted)
            {
                var vehicleId = (uint?)v.P("customerVehicleId").I() ?? lms.NewId();
                var type = v.P("vehicleType").E(["", "Passenger", "Motorcycle", "Trailer", "Boat", "RV", "Commercial"]) ?? 0;
                var vehicle = new JsonObject
                {
                    ["id"] = vehicleId, ["vehicleYear"] = int.TryParse(v.P("year").S(), out var year) ? year : null,
                    ["vehicleMake"] = v.P("make").S(), ["vehicleModel"] = v.P("model").S(), ["vehicleVin"] = v.P("vin").S(),
                    ["vehicleColor"] = v.P("color").S(), ["vehicleTagCounty"] = v.P("tagCounty").S(), ["vehicleTagNum"] = v.P("tagNumber").S(),
                    ["vehicleTitleNum"] = v.P("titleNumber").S(), ["vehicleType"] = type is > 0 and < 7 ? "_pmtbrc"[type].ToString() : null,
                    ["amountOwed"] = v.P("amountOwed").D(), ["insuranceType"] = v.P("insuranceCoverageType").E(["NotAvailable", "None", "Full", "Comprehensive", "Liability", "Other"]) ?? 0,
                    ["mileage"] = v.P("mileage").S(), ["isMileageExempt"] = v.P("exempt").B(), ["vehicleTagStateId"] = v.P("tagStateId").I(),
                    ["active"] = v.P("noLongerOwnThisVehicle").B() != true
                };
                customer.Vehicles.RemoveAll(x => x["id"].I() == vehicleId);
                customer.Vehicles.Add(vehicle);
                saved.Add(vehicle.DeepClone());
            }
        }
        return Results.Json(saved);
    });
});
// BlackBook stand-in: a VIN starting with one of data/blackbook.json's prefixes gets its names, years and
// value (less for commercial use) with a mileage adjustment table; any other VIN is not found (null).
app.MapGet("/api/appraisal/BlackBookSOAP/BlackBookLookup", (string? vin, string? type) =>
{
    var match = lms.BlackBook.FirstOrDefault(b => vin is not null && vin.StartsWith(b.P("vin").S()!, StringComparison.OrdinalIgnoreCase));
    if (match is null) return Results.Text("null", "application/json");
    var value = match.P("value").D()!.Value * (type is "Commercial" or "6" ? 0.9m : 1m);
    string Pct(decimal p) => Math.Round(value * p).ToString();
    return Results.Json(new
    {
        vehicleMileages = new[]
        {
            new { beginrange = "0", endrange = "30000", extraclean = Pct(0.04m), clean = Pct(0.02m), average = "0" },
            new { beginrange = "30001", endrange = "80000", extraclean = Pct(0.01m), clean = "0", average = Pct(-0.03m) },
            new { beginrange = "80001", endrange = "999999", extraclean = Pct(-0.02m), clean = Pct(-0.05m), average = Pct(-0.1m) }
        },
        makes = new[] { match.P("make").S() }, models = new[] { match.P("model").S() }, years = match.P("years"), estimatedValue = value
    });
});
app.MapGet("/api/application/{id:guid}/documents/VehiclePhotos/{vehicleId}", (Guid id, uint vehicleId) => lms.WithApp(id, rec => Results.Json(
    lms.Photos.Values.Where(p => p.AppId == id && p.VehicleId == vehicleId).OrderBy(p => p.Id)
        .Select(p => new { id = p.Id, isActive = p.IsActive, fullFile = p.DataUri, createdDate = p.Created, name = p.Name }))));
app.MapGet("/api/application/{id:guid}/documents/VehiclePhotos/thumbnails/{vehicleId}", (Guid id, uint vehicleId) => lms.WithApp(id, rec => Results.Json(
    lms.Photos.Values.Where(p => p.AppId == id && p.VehicleId == vehicleId && p.IsActive).ToDictionary(p => p.Id.ToString(), p => p.DataUri))));
app.MapPost("/api/application/{id:guid}/documents/VehiclePhotos/{vehicleId}", async (Guid id, uint vehicleId, HttpRequest req) =>
{
    var body = await Body(req);
    var ext = (body.P("extension").S() ?? "").TrimStart('.').ToLowerInvariant();
    var data = body.P("stream").S() ?? "";
    return lms.WithApp(id, rec =>
    {
        if (ext is not ("jpg" or "jpeg" or "png" or "tiff")) return Results.BadRequest(new { message = "Photos must be jpg, jpeg, png or tiff." });
        if (data.Length == 0 || data.Length * 3L / 4 > 4 * 1024 * 1024) return Results.BadRequest(new { message = "Photos must be between 1 byte and 4 MB." });
        var photoId = lms.NewId();
        lms.Photos[photoId] = new Photo(photoId, id, vehicleId, body.P("name").S() ?? $"photo.{ext}", $"data:image/{(ext == "jpg" ? "jpeg" : ext)};base64,{data}", DateTime.UtcNow, true);
        return Results.Ok();
    });
});
app.MapPost("/api/application/{id:guid}/documents/UpdateVehiclePhotoStatus/{photoId}/{isActive}", (Guid id, uint photoId, bool isActive) =>
    Results.Json(lms.Photos.TryGetValue(photoId, out var p) && p.AppId == id && lms.Photos.TryUpdate(photoId, p with { IsActive = isActive }, p)));

app.MapOffers(lms);
app.MapCards(lms);

app.Run(Lms.BaseUrl);

// ---- Helpers ---------------------------------------------------------------------------------
bool ValidQr(string code) => company["qrCodes"]!.AsArray().Any(c => string.Equals(c.S(), code.Trim(), StringComparison.OrdinalIgnoreCase));

Customer? CustomerOf(AppRecord rec) => rec.CustomerId is uint c && lms.Customers.TryGetValue(c, out var customer) ? customer : null;

JsonNode? PrimaryAddress(AppRecord rec) => rec.Primary.P("addresses") is JsonArray list
    ? list.FirstOrDefault(a => a.P("isPrimary").B() == true) ?? list.FirstOrDefault() : null;

// Whether a retail portal dealer's valid token signs the request.
bool IsDealer(HttpRequest req) => lms.Claims(req).P("kind").S() == "Dealer";

// A primary applicant's detail, or the one given in its prequalification.
string? Field(AppRecord rec, string name) =>
    rec.Primary.P(name).S() is { Length: > 0 } value ? value : rec.Primary.P("preQualification").P(name).S();

// Copies the applicant's details on the application to the customer it belongs to.
void SyncCustomer(AppRecord rec)
{
    if (CustomerOf(rec) is not Customer c) return;
    var p = rec.Primary;
    c.FirstName = Field(rec, "firstName") ?? c.FirstName;
    c.LastName = Field(rec, "lastName") ?? c.LastName;
    c.Email = Field(rec, "emailAddress") ?? c.Email;
    c.Ssn = Lms.Digits(Field(rec, "ssn")) is { Length: 9 } ssn ? ssn : c.Ssn;
    var phones = p.P("phoneNumbers") as JsonArray;
    c.Phone = Lms.Digits((phones?.FirstOrDefault(n => n.P("isPrimary").B() == true) ?? phones?.FirstOrDefault()).P("number").S()) is { Length: > 0 } phone ? phone : c.Phone;
}

string? UserNameProblem(string userName) =>
    !Regex.IsMatch(userName ?? "", "^[A-Za-z0-9._@-]{4,50}$") ? "User names have 4 to 50 letters, digits or . _ @ -."
    : lms.Customers.Values.Any(c => string.Equals(c.UserName, userName, StringComparison.OrdinalIgnoreCase)) ? "This user name is taken." : null;

string? PasswordProblem(string password) =>
    password.Length < (configuration["passwordMinLength"].I() ?? 0) ? $"Passwords have at least {configuration["passwordMinLength"]} characters."
    : configuration["passwordDigitRequired"].B() == true && !password.Any(char.IsDigit) ? "Passwords need a digit."
    : configuration["passwordSpecialRequired"].B() == true && password.All(char.IsLetterOrDigit) ? "Passwords need a special character." : null;

// The schedule an income section describes, or null when it is incomplete.
static PayFrequencySpec? PayFrequencyOf(JsonNode? income)
{
    var frequency = income.P("frequency").E(["Weekly", "BiWeekly", "SemiMonthly", "Monthly"]);
    var sameWeek = income.P("sameDaySameWeek").E(["SameDay", "SameWeek"]);
    var week = income.P("weekOfMonth").E(["None", "First", "Second", "Third", "Fourth", "Last"]);
    var day = income.P("dayOfWeek").E(Enum.GetNames<DayOfWeek>());
    int? d1 = (int?)income.P("dayOfMonth1").I(), d2 = (int?)income.P("dayOfMonth2").I();
    return frequency switch
    {
        0 or 1 when day is not null => new(frequency.Value, null, null, day, null, null),
        2 when d1 is not null && d2 is not null => new(2, null, null, null, d1, d2),
        3 when sameWeek == 0 && d1 is not null => new(3, 0, null, null, d1, null),
        3 when sameWeek == 1 && day is not null && week is > 0 => new(3, 1, week, day, null, null),
        _ => null
    };
}

// Whether a pay date falls on the schedule; day 99 stands for the last day of the month.
static bool PayDateMatches(PayFrequencySpec s, DateTime d)
{
    bool OnDay(int? day) => day == d.Day || (day == 99 && d.AddDays(1).Day == 1);
    return s.Frequency switch
    {
        0 or 1 => (int)d.DayOfWeek == s.DayOfWeek,
        2 => OnDay(s.Day1) || OnDay(s.Day2),
        3 when s.SameDaySameWeek == 0 => OnDay(s.Day1),
        3 => (int)d.DayOfWeek == s.DayOfWeek && (s.WeekOfMonth == 5 ? d.AddDays(7).Month != d.Month : (d.Day - 1) / 7 + 1 == s.WeekOfMonth),
        _ => false
    };
}

// The configuration the UI reads, built from the compact form in data/configuration.json.
static JsonObject BuildConfiguration(JsonNode data)
{
    var result = new JsonObject();
    foreach (var (name, value) in data.AsObject().Where(kv => kv.Key != "sections")) result[name] = value?.DeepClone();
    result["applicationSectionConfigurationModels"] = new JsonArray(data["sections"]!.AsObject().Select(section => (JsonNode?)new JsonObject
    {
        ["section"] = section.Key,
        ["isVisible"] = section.Value!["visible"]!.DeepClone(),
        ["fieldConfigurations"] = new JsonArray(section.Value["fields"]!.AsObject().Select(field => (JsonNode?)new JsonObject
        {
            ["field"] = field.Key,
            ["fieldVisibility"] = (field.Value is JsonArray a ? a[0] : field.Value)!.DeepClone(),
            ["fieldOptions"] = new JsonArray((field.Value as JsonArray)?.Skip(1).Select(o => o!.DeepClone()).ToArray() ?? [])
        }).ToArray())
    }).ToArray());
    return result;
}
