// Card and bank-linking endpoints of the lending back-end stand-in, and stand-ins for the third
// parties behind them: the hosted card forms of Repay, Tunl, OmniaPay, Payliance and PlugNPay, the
// Finix form script with its token API, and Plaid Link (its script, its page and the token
// exchange). Each takes what is typed and hands back a token. The active card processor is
// "processor" in data/cards.json, overridden by the setting CardProcessor (e.g. CardProcessor=repay).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using static Lms;

/// <summary>Maps the card, Finix bank and Plaid endpoints and the processor stand-ins; saved cards live here.</summary>
public static class Cards
{
    /// <summary>A card a processor stand-in accepted, kept under the token it handed back.</summary>
    private record Card(string Token, string Holder, string Number, int Month, int Year, int Brand);

    /// <summary>A hosted form handed out: its page, the processor and funding it is for, and the origin its answer goes to.</summary>
    private record Session(string Form, string Processor, string Funding, string Origin);

    // Card type names by CardType number, as most processors write them and as Payliance does.
    private static readonly string[] Brands = ["", "MASTERCARD", "VISA", "AMERICAN EXPRESS", "DISCOVER"];
    private static readonly string[] PaylianceBrands = ["", "MasterCard", "Visa", "Amex", "Discover"];

    public static void MapCards(this WebApplication app, Lms lms)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "cards.json")))!;
        var active = app.Configuration["CardProcessor"] ?? data["processor"].S()!;
        var processors = data["processors"]!;
        var repay = processors["repay"]!;
        var payliance = processors["payliance"]!;
        var finix = processors["omniapay"]!["settings"]!;
        var finixEnvironment = finix["Sandbox"].S() == "true" ? "sandbox" : "live";
        var tokens = new ConcurrentDictionary<string, Card>();
        var sessions = new ConcurrentDictionary<string, Session>();
        var bankTokens = new ConcurrentDictionary<string, JsonObject>();
        var linkTokens = new ConcurrentDictionary<string, (uint Customer, DateTime Expires)>();
        var publicTokens = new ConcurrentDictionary<string, uint>();
        var accessTokens = new ConcurrentDictionary<uint, string>();
        Console.WriteLine($"[cards] card processor: {active}");

        // Checks a typed card as a processor would (Luhn, a known network, a future expiry, the
        // security code's length) and keeps it under the token given.
        (Card? Card, string? Error) Tokenize(Func<string, string?> field, string token)
        {
            var number = Digits(field("number"));
            var expiry = Digits(field("expiry"));
            var month = expiry.Length == 4 ? int.Parse(expiry[..2]) : 0;
            var year = expiry.Length == 4 ? 2000 + int.Parse(expiry[2..]) : 0;
            var holder = field("name")?.Trim() ?? "";
            var brand = number.Length >= 13 ? BrandOf(number) : 0;
            var error = holder.Length == 0 ? "Enter the name on the card."
                : number.Length > 19 || brand == 0 || !Luhn(number) ? "The card number is not valid."
                : month is < 1 or > 12 || new DateTime(year, month, 1).AddMonths(1) <= DateTime.Today ? "The expiry date is not valid or has passed."
                : Digits(field("cvv")).Length != (brand == 3 ? 4 : 3) ? "The security code is not valid." : null;
            if (error is not null) return (null, error);
            var card = new Card(token, holder, number, month, year % 100, brand);
            tokens[token] = card;
            return (card, null);
        }

        uint Save(Customer c, int type, string last4, int month, int year)
        {
            var id = lms.NewId();
            c.Cards.Enqueue(new JsonObject
            {
                ["customerCardId"] = id, ["cardType"] = type, ["accountNumberMasked"] = "XXXXXXXXXXXX" + last4,
                ["expirationMonth"] = month, ["expirationYear"] = year
            });
            Console.WriteLine($"[cards] customer {c.Id} saved card {id} ending in {last4}");
            return id;
        }

        // ---- The lender's card endpoints -----------------------------------------------------------
        app.MapGet("/api/CustomerPortal/Company/CreditCardProcessors/Settings", () =>
        {
            var p = processors.P(active)!;
            return Results.Json(new
            {
                providerName = active, fundingName = active, apiBaseUrl = $"{BaseUrl}/{active}/", authorizationToken = p.P("authorizationToken").S(),
                username = p.P("username").S(), storeNumber = p.P("storeNumber").I() ?? 0,
                settingList = p["settings"]!.AsObject().Select(s => new { settingName = s.Key, value = s.Value.S() })
            });
        });
        // A card is saved only under a reference a processor stand-in issued, and only once.
        app.MapPost("/api/CustomerPortal/Customer/Cards", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (lms.Caller(req) is not Customer c) return Results.Unauthorized();
            return tokens.TryRemove(body.P("cardReference").S() ?? "", out _)
                ? Results.Json(new { success = true, paymentId = Save(c, (int)(body.P("cardType").I() ?? 0), body.P("lastFourCardNumber").S() ?? "",
                    (int)(body.P("expireMonth").I() ?? 0), (int)(body.P("expireYear").I() ?? 0)) })
                : Results.Json(new { success = false, paymentId = 0 });
        });
        app.MapPost("/api/CustomerPortal/Customer/Cards/GetTunlIframeUrl", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (lms.Caller(req) is not Customer c) return Results.Unauthorized();
            var processor = body.P("preferredProcessor").S() ?? "";
            if (body.P("customerId").I() != c.Id || processor is not ("tunl" or "levlpay" or "usagpay" or "repay"))
                return Results.Json(new { message = "The customer or processor does not match." });
            var key = Key("tn");
            sessions[key] = new Session("tunl", processor, body.P("preferredFunding").S() ?? "", Origin(body.P("postUrl").S()));
            return Results.Json(new { message = "SUCCESS", iframeUrl = $"{BaseUrl}/tunl/form/{key}" });
        });
        app.MapPost("/api/CustomerPortal/Customer/Cards/GetOmniaPayIframeUrl", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (lms.Caller(req) is not Customer c) return Results.Unauthorized();
            if (body.P("customerId").I() != c.Id) return Results.BadRequest(new { message = "The customer does not match." });
            var key = Key("op");
            sessions[key] = new Session("flexpaymentsolutions", "flexpaymentsolutions", body.P("preferredFunding").S() ?? "", Origin((body.P("refererUrls") as JsonArray)?.FirstOrDefault().S()));
            return Results.Json(new { iframeUrl = $"{BaseUrl}/flexpaymentsolutions/form/{key}" });
        });
        app.MapGet("/api/CustomerPortal/Customer/Cards/TokenizeFinixCard/{tokenId}", (string tokenId, HttpRequest req) =>
            lms.Caller(req) is not Customer c ? Results.Unauthorized()
            : tokens.TryRemove(tokenId, out var card) ? Results.Json(Save(c, card.Brand, card.Number[^4..], card.Month, card.Year)) : Results.Json(0));
        app.MapGet("/api/customerportal/customer/banks/GetOmniaPayBankInfo", (HttpRequest req) => lms.Caller(req) is null ? Results.Unauthorized()
            : Results.Json(new { applicationId = finix["Application Id"].S(), isSandbox = finixEnvironment == "sandbox" }));
        app.MapGet("/api/CustomerPortal/Customer/Banks/TokenizeFinixBank/{tokenId}", (string tokenId, HttpRequest req) =>
            lms.Caller(req) is null ? Results.Unauthorized() : bankTokens.TryRemove(tokenId, out var bank) ? Results.Json(bank) : Results.NotFound());
        // Payliance's header signature: an HMAC of the time stamp and the page address.
        string Signature(string timeStamp, string signed) => Convert.ToBase64String(
            HMACSHA256.HashData(Encoding.UTF8.GetBytes(payliance["secret"].S()!), Encoding.UTF8.GetBytes(timeStamp + signed)));
        app.MapPost("/api/CustomerPortal/Company/CreditCardProcessors/GetCardHeaderSignature", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (lms.Caller(req) is null) return Results.Unauthorized();
            return body.P("preferredProcessor").S() != "payliance" ? Results.BadRequest(new { message = "Only Payliance headers are signed." })
                : Results.Text(Signature(body.P("timeStamp").S() ?? "", body.P("data").S() ?? ""));
        });

        // ---- Repay: checkout forms asked for with the app token, and their one-time form pages ----------
        bool RepayCaller(HttpRequest req) => req.Headers.Authorization.ToString() == "apptoken " + repay["authorizationToken"].S();
        app.MapPost("/repay/checkout/merchant/api/v1/checkout", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (!RepayCaller(req)) return Results.Unauthorized();
            if (body.P("paymentMethod").S() != "card" || body.P("environment").S() != repay["settings"].P("environment").S())
                return Results.BadRequest(new { message = "Unknown payment method or environment." });
            var formId = Key("cf");
            sessions[formId] = new Session("checkout", "repay", "", "");
            return Results.Json(new { checkoutFormId = formId });
        });
        app.MapPost("/repay/checkout/merchant/api/v1/checkout-forms/{formId}/one-time-use-url", async (string formId, HttpRequest req) =>
        {
            var body = await Body(req);
            if (!RepayCaller(req)) return Results.Unauthorized();
            if (!sessions.TryRemove(formId, out var checkout) || checkout.Form != "checkout" || body.P("merchantId").S() != repay["settings"].P("MerchantId").S()) return Results.NotFound();
            var key = Key("rp");
            sessions[key] = new Session("repay", "repay", "repay", "*");
            return Results.Json(new { url = $"{BaseUrl}/repay/form/{key}" });
        });

        // ---- Hosted forms in the page's iframe (Repay, Tunl, OmniaPay): each answers in its processor's
        // shape, which the form page posts to the page that holds it.
        var answers = new Dictionary<string, Func<Session, Card, object>>
        {
            ["repay"] = (s, c) => new
            {
                paymentReponseData = new { result = "0", paymentTypeId = Brands[c.Brand], nameOnCard = c.Holder, savedPaymentMethod = new { token = c.Token, isEligibleForDisbursement = c.Brand is 1 or 2 } },
                paymentData = new { cardLastFour = c.Number[^4..], cardExpiration = $"{c.Month:00}{c.Year:00}" }
            },
            ["tunl"] = (s, c) => new
            {
                phardcode = "SUCCESS", cardholderName = c.Holder, vaultToken = c.Token, expDate = $"{c.Month:00}{c.Year:00}", account = Masked(c.Number), card = Brands[c.Brand],
                additionalTokens = s.Processor == "repay" || s.Funding == "repay"
                    ? new[] { new { token = c.Token + "-rp", fullResponse = new { isEligibleForDisbursement = c.Brand is 1 or 2, repayCardType = Brands[c.Brand] } } } : null
            },
            ["flexpaymentsolutions"] = (s, c) => new
            {
                status = "SUCCESS", message = "Card added.", cardholderName = c.Holder, expirationDate = $"{c.Month:00}/{c.Year:00}", last4 = c.Number[^4..],
                tokens = new[] { new { token = c.Token, cardType = Brands[c.Brand], isEligibleForDisbursement = c.Brand is 1 or 2 } }
            }
        };
        foreach (var (name, answer) in answers)
        {
            app.MapGet($"/{name}/form/{{key}}", (string key) => sessions.TryGetValue(key, out var s) && s.Form == name
                ? CardForm(name switch { "repay" => "Repay", "tunl" => "Tunl", _ => "OmniaPay" } + " card", s.Origin) : Page("Card", "<p>This form has expired.</p>"));
            app.MapPost($"/{name}/form/{{key}}", async (string key, HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                if (!sessions.TryGetValue(key, out var s) || s.Form != name) return Results.Json(new { error = "This form has expired." });
                var (card, error) = Tokenize(f => form[f], Key(name[..2]));
                if (card is null) return Results.Json(new { error });
                sessions.TryRemove(key, out _);
                return Results.Json(answer(s, card));
            });
        }

        // ---- Payliance: a form opened with a signed header, answering in Payliance's (PascalCase) shape --
        string? PaylianceProblem(IQueryCollection q) =>
            q["userName"] != payliance["username"].S() || q["accessKey"] != payliance["authorizationToken"].S() ? "Unknown merchant."
            : !DateTime.TryParseExact(q["timeStamp"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var at)
                || Math.Abs((DateTime.UtcNow - at).TotalMinutes) > 15 ? "The request has expired."
            : q["authenticationKey"] != Signature(q["timeStamp"]!, q["originUrl"]!) ? "The signature does not match." : null;
        app.MapGet("/payliance/form", (HttpRequest req) => PaylianceProblem(req.Query) is string problem ? Page("Payliance", $"<p>{problem}</p>")
            : CardForm("Payliance card", Origin(req.Query["originUrl"]), $"{req.Query["firstName"]} {req.Query["lastName"]}".Trim(), true));
        app.MapPost("/payliance/form", async (HttpRequest req) =>
        {
            var form = await req.ReadFormAsync();
            if (PaylianceProblem(req.Query) is string problem) return Results.Json(new { error = problem });
            var (c, error) = Tokenize(f => form[f], Key("pl"));
            if (c is null) return Results.Json(new { error });
            var names = c.Holder.Split(' ', 2);
            return Results.Json(new
            {
                CardId = c.Token, CardType = PaylianceBrands[c.Brand], FirstName = names[0], LastName = names.Length > 1 ? names[1] : "",
                CardLastFour = c.Number[^4..], ExpirationDate = $"{c.Month:00}{c.Year:00}"
            }, new JsonSerializerOptions());
        });

        // ---- PlugNPay: a hosted payment page that returns to the success link with the result ----------
        app.MapMethods("/plugnpay/pay", ["GET", "POST"], async (HttpRequest req) =>
        {
            var q = req.Query;
            if (q["publisher-name"] != processors["plugnpay"]!["username"].S() || string.IsNullOrEmpty(q["order-id"])
                || !Uri.TryCreate(q["success-link"], UriKind.Absolute, out var back)) return Page("PlugNPay", "<p>Unknown merchant or missing order details.</p>");
            string? error = null, name = "";
            if (HttpMethods.IsPost(req.Method))
            {
                var form = await req.ReadFormAsync();
                name = form["name"].ToString();
                (var c, error) = Tokenize(f => form[f], q["order-id"]!);
                if (c is not null) return Results.Redirect(QueryHelpers.AddQueryString(back.ToString(), new Dictionary<string, string?>
                {
                    ["pi_response_status"] = "success", ["pt_order_id"] = c.Token, ["pt_payment_name"] = c.Holder, ["pt_card_number"] = Masked(c.Number, '*'),
                    ["pt_card_expiration"] = $"{c.Month:00}/{c.Year:00}", ["pt_card_type"] = Brands[c.Brand]
                }));
            }
            return CardForm("PlugNPay payment", null, name, error: error);
        });

        // ---- Finix: the form script, and its token API for cards and bank accounts ---------------------
        app.MapGet("/finix/finix.js", () => Results.Text(FinixScript, "text/javascript"));
        app.MapPost("/finix/{environment}/applications/{applicationId}/tokens", async (string environment, string applicationId, HttpRequest req) =>
        {
            var body = await Body(req);
            IResult Fail(string message) => Results.Json(new JsonObject
            {
                ["total"] = 1, ["_embedded"] = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = message }) }
            }, statusCode: 422);
            if (applicationId != finix["Application Id"].S() || environment.ToLowerInvariant() != finixEnvironment) return Fail("Unknown application or environment.");
            if (body.P("type").S() != "BANK_ACCOUNT")
            {
                var (card, error) = Tokenize(f => body.P(f).S(), Key("TK"));
                return card is null ? Fail(error!) : Results.Json(new { id = card.Token, type = "PAYMENT_CARD" });
            }
            var routing = body.P("bank_code").S() ?? "";
            var account = body.P("account_number").S() ?? "";
            if (string.IsNullOrWhiteSpace(body.P("name").S())) return Fail("name is required");
            if (!Regex.IsMatch(routing, "^[0-9]{9}$")) return Fail("bank_code must be exactly 9 numeric characters");
            if (!Regex.IsMatch(account, "^[0-9]{4,17}$")) return Fail("account_number must be 4 to 17 numeric characters");
            var id = Key("TK");
            bankTokens[id] = new JsonObject
            {
                ["maskedAccountNumber"] = Masked(account), ["accountType"] = body.P("account_type").S(), ["routingNumber"] = routing, ["vaultToken"] = Key("PI")
            };
            return Results.Json(new { id, type = "BANK_ACCOUNT" });
        });

        // ---- Plaid: link tokens for the signed-in customer, the Link script and page, the exchange -----
        app.MapPost("/api/plaid/LinkToken", (HttpRequest req) =>
        {
            if (lms.Caller(req) is not Customer c) return Results.Unauthorized();
            var token = $"link-sandbox-{Guid.NewGuid()}";
            var expires = DateTime.UtcNow.AddHours(4);
            linkTokens[token] = (c.Id, expires);
            return Results.Json(new { link_token = token, expiration = expires, request_id = Key("") });
        });
        app.MapPost("/api/plaid/token", async (HttpRequest req) =>
        {
            var publicToken = (await Body(req)).S() ?? "";
            if (lms.Caller(req) is not Customer c) return Results.Unauthorized();
            if (!publicTokens.TryGetValue(publicToken, out var owner) || owner != c.Id) return Results.Json(false);
            publicTokens.TryRemove(publicToken, out _);
            accessTokens[c.Id] = $"access-sandbox-{Guid.NewGuid()}";
            Console.WriteLine($"[plaid] customer {c.Id} linked a bank");
            return Results.Json(true);
        });
        app.MapPost("/api/plaid/VerifyAccessToken", (HttpRequest req) => Results.Json(lms.Caller(req) is Customer c && accessTokens.ContainsKey(c.Id)));
        app.MapGet("/plaid/link-initialize.js", () => Results.Text(PlaidScript, "text/javascript"));
        app.MapGet("/plaid/link", (string? token) => Page("Connect your bank", linkTokens.TryGetValue(token ?? "", out var link) && link.Expires > DateTime.UtcNow ? $$"""
            <form id="link">
            <p><label>Bank <select name="institution">{{string.Concat(lms.Banks.AsObject().Select(b => $"<option value=\"{b.Key}\">{WebUtility.HtmlEncode(b.Value.S())}</option>"))}}</select></label></p>
            <p><label>User name <input name="username" required autocomplete="off"></label></p>
            <p><label>Password <input name="password" type="password" required></label></p>
            <p><label>Account <select name="account"><option value="checking">Checking</option><option value="savings">Savings</option></select></label></p>
            <p id="error" style="color:#b00"></p>
            <button class="btn-primary" type="submit">Continue</button> <button type="button" id="exit">Exit</button>
            </form>
            <script>
            const send = message => parent.postMessage(JSON.stringify(message), "*");
            document.getElementById("exit").onclick = () => send({ event: "exit", error: null });
            document.getElementById("link").onsubmit = async e => {
                e.preventDefault();
                const body = { ...Object.fromEntries(new FormData(e.target)), token: {{JsonSerializer.Serialize(token)}} };
                const answer = await (await fetch("link", { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body) })).json();
                if (answer.error) document.getElementById("error").textContent = answer.error; else send({ event: "success", ...answer });
            };
            </script>
            """ : """<p>This Link session has expired.</p><button type="button" onclick="parent.postMessage(JSON.stringify({event:'exit',error:{error_code:'INVALID_LINK_TOKEN'}}),'*')">Exit</button>"""));
        app.MapPost("/plaid/link", async (HttpRequest req) =>
        {
            var body = await Body(req);
            var token = body.P("token").S() ?? "";
            var bank = lms.Banks.P(body.P("institution").S() ?? "").S();
            if (!linkTokens.TryGetValue(token, out var link) || link.Expires < DateTime.UtcNow) return Results.Json(new { error = "This Link session has expired." });
            if (bank is null) return Results.Json(new { error = "Choose your bank." });
            // Any non-empty user name and password links the chosen bank here, unlike Plaid Link,
            // which checks the credentials with the bank before it succeeds.
            if (string.IsNullOrWhiteSpace(body.P("username").S()) || string.IsNullOrWhiteSpace(body.P("password").S()))
                return Results.Json(new { error = "Enter your online banking user name and password." });
            linkTokens.TryRemove(token, out _);
            var publicToken = $"public-sandbox-{Guid.NewGuid()}";
            // The public token stays valid here until the customer exchanges it, unlike Plaid's,
            // which expires after 30 minutes.
            publicTokens[publicToken] = link.Customer;
            // The metadata holds only the institution and one account's type and subtype, whereas
            // Plaid Link's also gives each account's id, name and mask.
            return Results.Json(new
            {
                public_token = publicToken,
                metadata = new { institution = new { name = bank, institution_id = "ins_" + body.P("institution").S() }, accounts = new[] { new { type = "depository", subtype = body.P("account").S() } } }
            });
        });
    }

    private static string Key(string prefix) => prefix + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();

    private static string Origin(string? url) => Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.GetLeftPart(UriPartial.Authority) : "*";

    private static string Masked(string number, char mask = 'X') => new string(mask, number.Length - 4) + number[^4..];

    private static bool Luhn(string number) => number.Reverse().Select((c, i) => (c - '0') * (i % 2 == 1 ? 2 : 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;

    /// <summary>The CardType number of a card number's network, or 0 for an unknown one.</summary>
    private static int BrandOf(string n) => n[0] == '4' ? 2 : n[..2] is "34" or "37" ? 3 : n.StartsWith("6011") || n[..2] == "65" ? 4
        : int.Parse(n[..2]) is >= 51 and <= 55 || int.Parse(n[..4]) is >= 2221 and <= 2720 ? 1 : 0;

    /// <summary>
    /// A processor's card form. With an origin it posts the typed card to itself and hands the answer
    /// (JSON text) to the page holding it, or "close" from Cancel; without one it posts to the top window.
    /// </summary>
    private static IResult CardForm(string title, string? origin, string name = "", bool cancel = false, string? error = null) => Page(title, $$"""
        <form id="card" method="post" target="_top">
        <p><label>Name on card <input name="name" value="{{WebUtility.HtmlEncode(name)}}" required></label></p>
        <p><label>Card number <input name="number" inputmode="numeric" autocomplete="off" required></label></p>
        <p><label>Expiry (MM/YY) <input name="expiry" placeholder="MM/YY" required></label></p>
        <p><label>Security code <input name="cvv" inputmode="numeric" autocomplete="off" required></label></p>
        <p id="error" style="color:#b00">{{WebUtility.HtmlEncode(error)}}</p>
        <button class="btn-primary" type="submit">Save card</button>
        {{(cancel ? "<button type=\"button\" id=\"cancel\">Cancel</button>" : "")}}
        </form>
        """ + (origin is null ? "" : $$"""
        <script>
        const send = message => parent.postMessage(message, {{JsonSerializer.Serialize(origin)}});
        document.getElementById("cancel")?.addEventListener("click", () => send("close"));
        document.getElementById("card").onsubmit = async e => {
            e.preventDefault();
            const answer = await (await fetch(location.href, { method: "POST", body: new FormData(e.target) })).json();
            if (answer.error) document.getElementById("error").textContent = answer.error; else send(JSON.stringify(answer));
        };
        </script>
        """));

    // Stand-in for Finix's form library: CardTokenForm/BankTokenForm draw the fields in an element;
    // submit(environment, applicationId, callback) sends them to the token API and calls back (error, token).
    private const string FinixScript = """
        (() => {
            const base = new URL(".", document.currentScript.src);
            const fields = {
                PAYMENT_CARD: [["name", "Name on card"], ["number", "Card number"], ["expiry", "Expiry (MM/YY)"], ["cvv", "Security code"]],
                BANK_ACCOUNT: [["name", "Account holder"], ["bank_code", "Routing number"], ["account_number", "Account number"],
                    ["account_type", "Account type", ["PERSONAL_CHECKING", "PERSONAL_SAVINGS", "BUSINESS_CHECKING", "BUSINESS_SAVINGS"]]]
            };
            const form = type => elementId => {
                const holder = document.getElementById(elementId);
                holder.innerHTML = fields[type].map(([name, label, options]) => `<div class="field-holder"><label>${label}<br>` + (options
                    ? `<select class="field" name="${name}">${options.map(o => `<option>${o}</option>`).join("")}</select>`
                    : `<input class="field" name="${name}" autocomplete="off">`) + "</label></div>").join("");
                return {
                    submit(environment, applicationId, callback) {
                        const body = { type };
                        holder.querySelectorAll("[name]").forEach(field => body[field.name] = field.value);
                        fetch(new URL(`${environment.toLowerCase()}/applications/${applicationId}/tokens`, base),
                            { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body) })
                            .then(r => r.json().then(json => r.ok ? callback(null, json) : callback(json, null)))
                            .catch(e => callback({ total: 1, _embedded: { errors: [{ message: e.message }] } }, null));
                    }
                };
            };
            window.Finix = { CardTokenForm: form("PAYMENT_CARD"), BankTokenForm: form("BANK_ACCOUNT") };
        })();
        """;

    // Stand-in for Plaid Link's script: Plaid.create({ token, onSuccess, onExit }) gives a handler
    // whose open() shows the Link page over the app and reports its outcome to the callbacks.
    private const string PlaidScript = """
        (() => {
            const base = new URL(".", document.currentScript.src);
            window.Plaid = {
                create(config) {
                    let overlay = null, listener = null;
                    const close = () => { overlay?.remove(); overlay = null; window.removeEventListener("message", listener); };
                    return {
                        open() {
                            overlay = document.createElement("div");
                            overlay.style.cssText = "position:fixed;inset:0;background:rgba(0,0,0,.5);display:flex;align-items:center;justify-content:center;z-index:10000";
                            const frame = document.createElement("iframe");
                            frame.src = new URL("link?token=" + encodeURIComponent(config.token), base);
                            frame.style.cssText = "width:380px;height:560px;border:0;border-radius:8px;background:#fff";
                            overlay.appendChild(frame);
                            document.body.appendChild(overlay);
                            listener = e => {
                                if (e.source !== frame.contentWindow) return;
                                const message = JSON.parse(e.data);
                                close();
                                if (message.event === "success") config.onSuccess?.(message.public_token, message.metadata);
                                else config.onExit?.(message.error, message.metadata || {});
                            };
                            window.addEventListener("message", listener);
                        },
                        exit() { close(); config.onExit?.(null, {}); },
                        destroy: close
                    };
                }
            };
        })();
        """;
}
