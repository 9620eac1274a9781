// Endpoints of the complete, offers and decline pages: the fraud check, the credit decision (the
// requested amount and the income against the loan models of data/loanmodels.json), offers, amounts,
// estimates, funding and payment methods, ancillary products, the submission with a stand-in e-sign
// page that books the loan, refinance look-ups of booked loans, and the decision letter as a PDF.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using static Lms;

/// <summary>Maps the decision and offer endpoints; amounts are computed from the stored application.</summary>
public static class Offers
{
    private record Quote(decimal Amount, decimal Fees, decimal Payment, decimal Apr, int Payments, DateTime First, DateTime Second,
        string Wording, decimal Total, decimal Burden, JsonArray FeeSchedule);

    private static readonly string[] Frequencies = ["Weekly", "BiWeekly", "SemiMonthly", "Monthly"];
    private static readonly string[] Wordings = ["Weekly", "Bi-Weekly", "Semi-Monthly", "Monthly"];

    public static void MapOffers(this WebApplication app, Lms lms)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "loanmodels.json")))!;
        var models = data["loanModels"]!.AsArray();
        var company = lms.Company;
        foreach (var l in data["loans"]!.AsArray())
        {
            var loanId = (uint)l.P("id").I()!;
            lms.Loans[loanId] = new Loan(loanId, (uint)l.P("customerId").I()!, (uint)l.P("loanModelId").I()!, l.P("payoffAmount").D() ?? 0,
                l.P("amountDue").D() ?? 0, Today.AddDays(l.P("nextPaymentInDays").I() ?? 14));
        }

        JsonNode? Model(long? id) => models.FirstOrDefault(m => m.P("id").I() == id);
        IEnumerable<JsonNode> Funding(JsonNode m) => m["fundingMethods"]!.AsArray()
            .Select(i => data["fundingMethods"]!.AsArray().First(f => f.P("id").I() == i.I())!);
        string? BankAccount(AppRecord? rec) => Lms.Digits(rec?.Primary.P("bank").P("accountNumber").S()) is { Length: >= 4 } n ? n : null;

        // Methods needing a bank account are offered only when the application has one.
        JsonArray FundingMethods(AppRecord? rec, JsonNode m) => new(Funding(m)
            .Where(f => f.P("needsBank").B() != true || BankAccount(rec) is not null)
            .Select(f => (JsonNode?)new JsonObject
            {
                ["fundingId"] = f.P("id").I(), ["fundingType"] = f.P("type").S(), ["fundingName"] = f.P("name").S(),
                ["fundingAccountNumber"] = f.P("needsBank").B() == true ? BankAccount(rec) : null,
                ["requireEnrollAutomaticPayments"] = f.P("requireAutoPay").B() ?? false
            }).ToArray());

        // The ways to pay: the application's bank account and the customer's saved cards.
        JsonArray PaymentMethods(AppRecord rec) => new((BankAccount(rec) is string account
            ? [new JsonObject { ["paymentId"] = 1, ["paymentType"] = "BankAccount", ["paymentName"] = rec.Primary.P("bank").P("name").S() ?? "Bank account", ["paymentAccountNumber"] = account }]
            : Array.Empty<JsonNode?>())
            .Concat((rec.CustomerId is uint id && lms.Customers.TryGetValue(id, out var c) ? c.Cards.ToArray() : []).Select(card => (JsonNode?)new JsonObject
            {
                ["paymentId"] = card["customerCardId"]!.DeepClone(), ["paymentType"] = "DebitCard", ["paymentName"] = "Card",
                ["paymentAccountNumber"] = card["accountNumberMasked"]!.DeepClone(), ["cardType"] = card["cardType"]!.DeepClone(),
                ["paymentExpirationDate"] = new DateTime((int)(card["expirationYear"].I() % 100 + 2000)!, (int)card["expirationMonth"].I()!, 1).AddMonths(1).AddDays(-1)
            })).ToArray());

        IEnumerable<JsonNode> Products(JsonNode m, decimal? amount) => data["ancillaryProducts"]!.AsArray()
            .Where(p => m["ancillaryProducts"]!.AsArray().Any(i => i.I() == p.P("id").I()) && (amount is null || amount >= (p.P("minAmount").D() ?? 0)))!;
        List<(long Id, decimal Amount)> OptionalFees(JsonNode m, decimal amount) => Products(m, amount)
            .SelectMany(p => p["fees"]!.AsArray()).Select(f => (f.P("id").I()!.Value, Cents(amount * (f.P("percent").D() ?? 0) / 100))).ToList();

        Quote Price(JsonNode m, decimal amount, JsonNode? income, IEnumerable<long> optionalFeeIds)
        {
            var frequency = Frequency(income);
            var perYear = PerYear(frequency);
            var today = Today;
            var due = PayDates(income, today.AddDays((m.P("minDaysToFirstDue").I() ?? 7) - 1)).Take(2).ToArray();
            var optional = OptionalFees(m, amount).Where(f => optionalFeeIds.Contains(f.Id)).ToList();
            var extra = optional.Sum(f => f.Amount);
            var rate = (double)(m.P("rate").D() ?? 0) / 100 / perYear;
            decimal fee, payment, apr, total, burden;
            int count;
            var second = due[1];
            switch (m.P("class").S())
            {
                case "Payday":
                    fee = Cents(amount / 100 * (m.P("feePer100").D() ?? 0));
                    payment = total = burden = amount + fee + extra;
                    count = 1;
                    second = DateTime.MinValue;
                    apr = amount == 0 ? 0 : fee / amount * 365 / Math.Max(1, (due[0] - today).Days) * 100;
                    break;
                case "LineOfCredit":
                    // Each payment is the interest plus a share of the draw, at least the minimum payment.
                    fee = m.P("drawFeeFlat").D() is decimal flat && flat > 0 ? flat : Cents(amount * (m.P("drawFeePercent").D() ?? 0) / 100);
                    var principal = Math.Max(m.P("minimumPayment").D() ?? 0, Cents(amount * (m.P("principalPercentPerMonth").D() ?? 100) / 100 * 12 / perYear));
                    var balance = amount + extra + (m.P("isPrePaidPrincipalSubtract").B() == true ? 0 : fee);
                    payment = total = 0;
                    for (count = 0; balance > 0 && count < 1000; count++)
                    {
                        var interest = Cents(balance * (decimal)rate);
                        var pay = Math.Min(balance + interest, principal + interest);
                        if (count == 0) payment = pay;
                        balance -= pay - interest;
                        total += pay;
                    }
                    apr = m.P("rate").D() ?? 0;
                    burden = payment * perYear / 12;
                    break;
                default:
                    // Installments on every pay date over the term for the amount, amortised; the
                    // origination fee is financed, so the APR is solved on the amount paid out.
                    var terms = m["terms"]!.AsArray();
                    var months = (terms.FirstOrDefault(t => amount <= t.P("upTo").D()) ?? terms.Last()).P("months").I() ?? 12;
                    count = Math.Max(1, (int)Math.Round(months * perYear / 12.0));
                    fee = Cents(amount * (m.P("originationFeePercent").D() ?? 0) / 100);
                    var basePayment = Pmt(amount + fee, rate, count);
                    payment = Pmt(amount + fee + extra, rate, count);
                    total = payment * count;
                    apr = (decimal)(Rate(amount, basePayment, count) * perYear * 100);
                    burden = basePayment * perYear / 12;
                    break;
            }
            var schedule = new JsonArray(new JsonObject { ["feeId"] = m.P("feeId").I(), ["calculatedAmount"] = fee });
            foreach (var (id, charge) in optional) schedule.Add(new JsonObject { ["feeId"] = id, ["calculatedAmount"] = charge });
            return new Quote(amount, fee + extra, payment, Math.Round(apr, 3), count, due[0], second,
                Wordings[frequency], total, burden, schedule);
        }

        JsonObject Values(JsonNode m, Quote q) => new()
        {
            ["loanModelId"] = m.P("id").I(), ["amount"] = q.Amount, ["feesAmount"] = q.Fees, ["paymentAmount"] = q.Payment, ["apr"] = q.Apr,
            ["numberOfPayments"] = q.Payments, ["firstDueDate"] = q.First, ["secondDueDate"] = q.Second, ["payFrequencyWording"] = q.Wording,
            ["preventAutoPay"] = m.P("preventAutoPay").B() ?? false, ["minimumDrawAmount"] = m.P("minimumDraw").D() ?? 0,
            ["drawFeeFlat"] = m.P("drawFeeFlat").D() ?? 0, ["drawFeePercent"] = m.P("drawFeePercent").D() ?? 0,
            ["isPrePaidPrincipalSubtract"] = m.P("isPrePaidPrincipalSubtract").B() ?? false, ["feeSchedule"] = q.FeeSchedule.DeepClone(),
            ["totalOfPayments"] = q.Total
        };

        // The largest amount up to the request (kept within the model's range) whose payment the income supports.
        decimal? OfferAmount(JsonNode m, decimal? requested, JsonNode? income, decimal cap)
        {
            var (min, max) = Bounds(m);
            var target = Math.Clamp(requested ?? max, min, max);
            var candidates = AmountList(m)?.Where(a => a <= target).Reverse() ?? Enumerable.Range(0, (int)(target - min) + 1).Select(i => Math.Floor(target) - i);
            return candidates.Cast<decimal?>().FirstOrDefault(a => a >= min && Price(m, a!.Value, income, []).Burden <= cap);
        }

        // Approved when any loan model holds an amount the income supports; offered are those sold in
        // the application's state (its store's, else its primary address's).
        JsonObject Decide(AppRecord rec)
        {
            var income = rec.Primary.P("income");
            var monthly = Cents(MonthlyIncome(income));
            var requested = rec.Primary.P("loanRequestInformation").P("amountRequested").D();
            var addresses = rec.Primary.P("addresses") as JsonArray;
            var state = lms.Store(rec.StoreId).P("stateAbbrev").S()
                ?? (addresses?.FirstOrDefault(a => a.P("isPrimary").B() == true) ?? addresses?.FirstOrDefault()).P("stateAbbreviation").S();
            var offers = new JsonArray();
            var approved = false;
            foreach (var m in models)
            {
                if (OfferAmount(m!, requested, income, monthly * (data["maxPaymentToIncome"].D() ?? 0.25m)) is not decimal amount) continue;
                approved = true;
                if (!m!["states"]!.AsArray().Any(s => string.Equals(s.S(), state, StringComparison.OrdinalIgnoreCase))) continue;
                offers.Add(new JsonObject
                {
                    ["loanModelId"] = m.P("id").I(), ["displayName"] = m.P("name").S(), ["loanClassType"] = ClassOf(m),
                    ["decisionProductCode"] = m.P("code").S(), ["amount"] = amount, ["isSingleOffer"] = false,
                    ["isEnrollAutoPayments"] = m.P("enrollAutoPay").B() ?? false
                });
            }
            return new JsonObject
            {
                ["isApproved"] = approved, ["offers"] = offers, ["monthlyIncome"] = monthly, ["amountRequested"] = requested, ["decidedAt"] = DateTime.Now,
                ["reason"] = approved ? null : monthly <= 0 ? "No income was given on the application."
                    : $"A monthly income of {Money(monthly)} does not support the payment of any of our loans."
            };
        }

        JsonObject Denied(string reason) => new() { ["isApproved"] = false, ["offers"] = new JsonArray(), ["reason"] = reason, ["decidedAt"] = DateTime.Now };

        // ---- Identity, initial submit, decision ---------------------------------------------------
        app.MapPost("/api/customerIdentity/{id:guid}/verifyPotentialFraud", (Guid id) =>
        {
            if (lms.App(id) is not AppRecord rec) return Results.Json("Error");
            var ssn = Lms.Digits(rec.Primary.P("ssn").S());
            var problem = rec.Primary.P("birthDate").Date() is DateTime birth && birth.AddYears(18) > Today ? "The applicant is under 18."
                : ssn.Length > 0 && ssn.Distinct().Count() == 1 ? "The Social Security number is not a valid one." : null;
            if (problem is null) return Results.Json("Approve");
            lock (rec)
            {
                rec.Decision = Denied($"We could not verify the applicant's identity. {problem}");
                rec.Status = "Denied";
            }
            Console.WriteLine($"[fraud] {id} declined: {problem}");
            return Results.Json("Decline");
        });
        app.MapPost("/api/customerIdentity/{id:guid}/updateworkflow", (Guid id) =>
        {
            if (lms.App(id) is not AppRecord rec) return Results.Json("Error");
            rec.Notes["workflow"] = $"{DateTime.Now:o} identity verification resumed";
            return Results.Json("Approve");
        });
        app.MapPost("/api/application/{id:guid}/initialSubmit", (Guid id) => lms.WithApp(id, rec =>
        {
            lock (rec)
            {
                if (rec.Status is "Withdrawn") return Results.Json(new { isError = true, isApproved = false, errorMessage = "The application was withdrawn." });
                // Once an offer is submitted the decision stands.
                if (rec.Status is not ("OfferSubmitted" or "Complete") || rec.Decision is null)
                {
                    rec.Decision = Decide(rec);
                    rec.Status = rec.Decision["isApproved"].B() == true ? "AppOffered" : "Denied";
                    Console.WriteLine($"[decision] {id} {rec.Status}: {rec.Decision.ToJsonString()}");
                }
                return Results.Json(new { isError = false, isApproved = rec.Decision["isApproved"].B() == true, errorMessage = (string?)null });
            }
        }));
        app.MapPost("/api/application/{id:guid}/decision/email", async (Guid id, HttpRequest req) =>
        {
            var link = (await Body(req)).P("linkUrl").S();
            return lms.WithApp(id, rec =>
            {
                var decision = rec.Decision?["isApproved"].B() == true ? "approved" : "declined";
                Console.WriteLine($"[email to {rec.Primary.P("emailAddress").S()}] Your {company["name"]} loan application was {decision}. " +
                    $"{rec.Decision?["reason"].S()} Sign in at {link} for details.");
                return Results.Ok();
            });
        });
        app.MapPost("/api/application/{id:guid}/decision/full", (Guid id) => lms.WithApp(id, rec =>
        {
            if (rec.Status is "Withdrawn") return Results.BadRequest(new { message = "The application was withdrawn." });
            lock (rec) rec.Decision ??= Decide(rec);
            return Results.Json(new JsonObject { ["isApproved"] = rec.Decision["isApproved"]!.DeepClone(), ["offers"] = rec.Decision["offers"]!.DeepClone() });
        }));
        app.MapGet("/api/application/{id:guid}/presentOffer", (Guid id) => lms.WithApp(id, rec => Results.Json(rec.Status is "AppOffered")));
        app.MapGet("/api/LexisNexis/CheckSASLogForOTPResponse/{id:guid}", (Guid id) =>
            // No LexisNexis one-time passcode check runs here, so its log never has an entry.
            lms.WithApp(id, rec => Results.Json(false)));
        app.MapGet("/api/application/{id:guid}/decision/document", (Guid id) => lms.WithApp(id, rec =>
        {
            JsonObject decision;
            lock (rec) decision = rec.Decision ??= Decide(rec);
            var approved = decision["isApproved"].B() == true;
            var requested = rec.Primary.P("loanRequestInformation").P("amountRequested").D();
            var income = rec.Primary.P("income").P("afterTaxAmount") ?? rec.Primary.P("income").P("netPayAmount");
            var lines = new List<string>
            {
                $"{company["name"]}", "Notice of the decision on your loan application", "",
                $"Date: {Today.ToString("MMMM d, yyyy", CultureInfo.InvariantCulture)}",
                $"Applicant: {rec.Primary.P("firstName").S()} {rec.Primary.P("lastName").S()}", $"Application: {id}",
                $"Amount requested: {(requested is decimal r ? Money(r) : "not stated")}",
                $"Monthly income considered: {(income is null ? "not stated" : Money(Cents(MonthlyIncome(rec.Primary.P("income")))))}",
                $"Decision: {(approved ? "Approved" : "Declined")}"
            };
            if (decision["reason"].S() is string reason) lines.AddRange(Wrap($"Reason: {reason}", 90));
            foreach (var o in decision["offers"]!.AsArray()) lines.Add($"Offer: {o.P("displayName").S()} up to {Money(o.P("amount").D() ?? 0)}");
            lines.AddRange(["", .. Wrap($"Questions? Call {company["support"].P("item1").S()} or write to {company["support"].P("item2").S()}.", 90)]);
            return Results.Bytes(Pdf(lines), "application/pdf");
        }));

        // ---- Amounts, funding, estimates, payments, ancillary products ------------------------------
        app.MapGet("/api/Application/{id:guid}/loan_models/Amounts", (Guid id, HttpRequest req) => lms.WithApp(id, rec => Results.Json(new JsonArray(
            req.Query["loanModelIdArray"].Select(v => Model(long.TryParse(v, out var n) ? n : -1)).OfType<JsonNode>().Select(m => (JsonNode?)new JsonObject
            {
                ["loanModelId"] = m.P("id").I(),
                ["amounts"] = AmountList(m) is { } list ? new JsonArray(list.Select(a => (JsonNode?)a).ToArray()) : null,
                ["minMaxRanges"] = AmountList(m) is null ? new JsonArray(new JsonObject { ["minimum"] = Bounds(m).Min, ["maximum"] = Bounds(m).Max }) : null
            }).ToArray()))));
        app.MapGet("/api/CustomerPortal/loans/loanmodel/{modelId}/funding/methods", (long modelId, Guid? applicationId) => Model(modelId) is JsonNode m
            ? Results.Json(new JsonObject
            {
                ["cardSupported"] = m.P("cardPayments").B() ?? false,
                ["fundingMethods"] = FundingMethods(applicationId is Guid g ? lms.App(g) : null, m)
            })
            : Results.NotFound());
        app.MapGet("/api/CustomerPortal/Loans/LoanModel/{modelId}/{id:guid}", (long modelId, Guid id) => Model(modelId) is JsonNode m
            ? Results.Json(new { fundingMethodId = Funding(m).FirstOrDefault(f => f.P("type").S() == "Ach").P("achFundingMethodId").I() ?? 0 })
            : Results.NotFound());
        app.MapGet("/api/CustomerPortal/Loans/LoanModel/{modelId}/Funding/Methods/{fundingType}/Fees/{loanAmount}", (long modelId, string fundingType, string loanAmount) =>
        {
            if (Model(modelId) is not JsonNode m || !decimal.TryParse(loanAmount, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount))
                return Results.BadRequest(new { message = "Unknown loan model or amount." });
            var method = Funding(m).FirstOrDefault(f => string.Equals(f.P("type").S(), fundingType, StringComparison.OrdinalIgnoreCase));
            return Results.Json(new JsonArray((method?["fees"] as JsonArray ?? []).Select(f => (JsonNode?)new JsonObject
            {
                ["method"] = f.P("method").I(),
                ["feeAmount"] = Math.Clamp(Cents(amount * (f.P("percent").D() ?? 0) / 100 + (f.P("flat").D() ?? 0)), f.P("min").D() ?? 0, f.P("max").D() ?? decimal.MaxValue)
            }).ToArray()));
        });
        app.MapPost("/api/application/loan/estimate", async (HttpRequest req) =>
        {
            var body = await Body(req);
            var rec = Guid.TryParse(body.P("applicationPublicKey").S(), out var id) ? lms.App(id) : null;
            var amount = body.P("loanAmount").D() ?? 0;
            if (Model(body.P("loanModelId").I()) is not JsonNode m || rec is null || amount <= 0)
                return Results.BadRequest(new { message = "An application, a loan model and an amount are required." });
            var fees = (body.P("optionalFeeIds") as JsonArray ?? []).Select(f => f.I() ?? 0).ToArray();
            return Results.Json(Values(m, Price(m, amount, rec.Primary.P("income"), fees)));
        });
        app.MapPost("/api/CustomerPortal/Loans/Payments/Methods/LoanModels/{modelId}", async (long modelId, HttpRequest req) =>
        {
            var body = await Body(req);
            var rec = Guid.TryParse(body.P("applicationId").S(), out var id) ? lms.App(id) : null;
            return Model(modelId) is JsonNode m && rec is not null
                ? Results.Json(new JsonObject { ["isCardPaymentSupported"] = m.P("cardPayments").B() ?? false, ["availablePaymentMethodList"] = PaymentMethods(rec) })
                : Results.NotFound();
        });
        object Product(JsonNode p, decimal? amount, string lang) => new
        {
            headerText = T(p["header"], lang), descriptionText = T(p["description"], lang), videoUrl = p.P("videoUrl").S(),
            testimonial1 = T(p["testimonial1"], lang), testimonial2 = T(p["testimonial2"], lang), disclaimerText = T(p["disclaimer"], lang),
            fees = p["fees"]!.AsArray().Select(f => f!).Select(f => new
            {
                id = f.P("id").I(), isSelected = (bool?)null, costPerInstallment = 0m,
                name = amount is decimal a ? $"{T(f["name"], lang)} ({Money(Cents(a * (f.P("percent").D() ?? 0) / 100))})" : T(f["name"], lang)
            })
        };
        app.MapPost("/api/loanmodel/ancillaryproducts/offer", async (HttpRequest req) =>
        {
            var body = await Body(req);
            if (Model(body.P("loanModelId").I()) is not JsonNode m) return Results.BadRequest(new { message = "Unknown loan model." });
            var amount = body.P("loanAmount").D() ?? 0;
            var lang = body.P("languageType").E(["", "English", "Spanish"]) == 2 ? "es" : "en";
            var offer = data["ancillaryOffer"];
            return Results.Json(new
            {
                headerText = T(offer.P("header"), lang), descriptionText = T(offer.P("description"), lang), disclaimerText = T(offer.P("disclaimer"), lang),
                products = Products(m, amount).Select(p => Product(p, amount, lang))
            });
        });
        app.MapPost("/api/loanmodel/ancillaryproducts/{productId:long}", (long productId) =>
            data["ancillaryProducts"]!.AsArray().FirstOrDefault(p => p.P("id").I() == productId) is JsonNode p
                ? Results.Json(Product(p, null, "en")) : Results.NotFound());

        // ---- Submission and signing ------------------------------------------------------------------
        app.MapGet("/api/CustomerPortal/Customer/Loan/IsEligible", (HttpRequest req) => Results.Json(lms.Caller(req) is Customer c && !c.MustCall
            && lms.Loans.Values.Count(l => l.IsOpen && l.CustomerId == c.Id) < (data["maxOpenLoans"].I() ?? 1)));
        app.MapPost("/api/application/{id:guid}/customer/applicationconsentdocuments", (Guid id) => lms.WithApp(id, rec =>
        {
            rec.Notes["consentDocuments"] = $"{DateTime.Now:o} signed: {string.Join(",", rec.Signed.Keys)}";
            return Results.Ok();
        }));
        app.MapPost("/api/customerportal/customer/communications/optin/{id:guid}", async (Guid id, HttpRequest req) =>
        {
            var body = await Body(req);
            return lms.WithApp(id, rec => { rec.Notes["optIn"] = body?.ToJsonString() ?? "[]"; return Results.Ok(); });
        });
        app.MapPost("/api/application/{id:guid}/submit", async (Guid id, HttpRequest req) =>
        {
            var body = await Body(req);
            return lms.WithApp(id, rec =>
            {
                lock (rec)
                {
                    var modelId = body.P("loanModelId").I();
                    var offer = rec.Decision?["offers"]?.AsArray().FirstOrDefault(o => o.P("loanModelId").I() == modelId);
                    var amount = body.P("loanAmount").D() ?? 0;
                    var draw = body.P("drawAmount").D() ?? 0;
                    var optional = (body.P("optionalFeeIds") as JsonArray ?? []).Select(f => f.I() ?? 0).ToArray();
                    var autoPay = body.P("isAutoPay").B() == true;
                    string? problem = rec.Status is not "AppOffered" ? "This application has no open offer."
                        : offer is null || Model(modelId) is not JsonNode m ? "This loan model was not offered."
                        : !Allows(m, amount) || amount > offer.P("amount").D() ? $"Choose an amount the {m.P("name").S()} offers, up to {Money(offer.P("amount").D() ?? 0)}."
                        : FundingMethods(rec, m).All(f => f.P("fundingId").I() != body.P("disbursementId").I()) ? "Choose how to receive the funds."
                        : m.P("enrollAutoPay").B() == true && !autoPay ? "This loan requires automatic payments."
                        : autoPay && PaymentMethods(rec).All(p => p.P("paymentId").I() != body.P("paymentMethodId").I()) ? "Choose how to make the automatic payments."
                        : ClassOf(m) == 4 && draw != 0 && (draw > amount || draw < (m.P("minimumDraw").D() ?? 0)) ? "The draw must be between the minimum draw and the credit limit."
                        : optional.Except(OptionalFees(m, amount).Select(f => f.Id)).Any() ? "An optional product is not offered with this loan."
                        : RefinanceProblem(rec, body);
                    if (problem is not null) return Results.BadRequest(new { message = problem });
                    var model = Model(modelId)!;
                    var isLine = ClassOf(model) == 4;
                    var quote = Price(model, isLine && draw > 0 ? draw : amount, rec.Primary.P("income"), optional);
                    var financed = amount + OptionalFees(model, amount).Where(f => optional.Contains(f.Id)).Sum(f => f.Amount);
                    var owed = isLine ? (draw > 0 ? draw + (model.P("isPrePaidPrincipalSubtract").B() == true ? 0 : quote.Fees) : 0)
                        : ClassOf(model) == 1 ? quote.Payment : amount + quote.Fees;
                    var loanId = lms.NewId();
                    rec.Submission = new JsonObject
                    {
                        ["request"] = body!.DeepClone(), ["loanId"] = loanId, ["values"] = Values(model, quote), ["owed"] = owed, ["financed"] = financed, ["submittedAt"] = DateTime.Now
                    };
                    rec.Status = "OfferSubmitted";
                    Console.WriteLine($"[submit] {id} {model.P("name").S()} {Money(amount)} as loan {loanId}");
                    return Results.Json(new { eSignUrl = $"{Lms.BaseUrl}/api/application/{id}/esign?token={lms.DocumentToken(id, 0)}", loanHeaderId = loanId });
                }
            });
        });
        // The loan agreement: signing with the applicant's full name books the loan (closing a
        // refinanced one) and returns to the returnUrl the UI appended, its hand-off to the portal.
        app.MapMethods("/api/application/{id:guid}/esign", ["GET", "POST"], async (Guid id, HttpRequest req) =>
        {
            var rec = lms.App(id);
            var back = Uri.TryCreate(req.Query["returnUrl"], UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? u.ToString() : null;
            if (rec?.Submission is not JsonObject sub || req.Query["token"] != lms.DocumentToken(id, 0)) return Results.NotFound();
            var m = Model(sub["request"].P("loanModelId").I())!;
            var v = sub["values"]!;
            var name = $"{rec.Primary.P("firstName").S()} {rec.Primary.P("lastName").S()}".Trim();
            var message = "";
            if (HttpMethods.IsPost(req.Method))
            {
                var signature = (await req.ReadFormAsync())["signature"].ToString().Trim();
                if (signature.Length > 0 && (name.Length == 0 || signature.Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    lock (rec)
                    {
                        if (sub["signedAt"] is null)
                        {
                            var loanId = (uint)sub["loanId"].I()!;
                            var owed = sub["owed"].D() ?? 0;
                            lms.Loans[loanId] = new Loan(loanId, rec.CustomerId ?? 0, (uint)m.P("id").I()!, owed, owed > 0 ? v["paymentAmount"].D() ?? 0 : 0,
                                When(v["firstDueDate"]));
                            foreach (var old in sub["request"].P("refinanceData") as JsonArray ?? [])
                            {
                                if (lms.Loans.TryGetValue((uint)(old.P("headerId").I() ?? 0), out var refinanced)) lms.Loans[refinanced.Id] = refinanced with { IsOpen = false };
                            }
                            sub["signedAt"] = DateTime.Now;
                            rec.Status = "Complete";
                            Console.WriteLine($"[esign] {id} signed by {signature}; loan {loanId} booked, {Money(owed)} owed");
                        }
                    }
                    return back is not null ? Results.Redirect(back) : Page("Signed", "<p>Thank you, your loan agreement is signed.</p>");
                }
                message = "<p style=\"color:#b00\">Type your full name exactly as it appears on the application.</p>";
            }
            var amount = sub["request"].P("loanAmount").D() ?? 0;
            // A line of credit without a draw owes nothing yet: no draw fee, no payment.
            var drawn = (sub["request"].P("drawAmount").D() ?? 0) > 0;
            var rows = ClassOf(m) == 4
                ? new[] { ("Credit limit", Money(amount)), ("Draw", Money(sub["request"].P("drawAmount").D() ?? 0)), ("Draw fee", Money(drawn ? v["feesAmount"].D() ?? 0 : 0)),
                    ("Interest rate", $"{v["apr"].D():0.000}%"), ("Minimum payment", Money(drawn ? v["paymentAmount"].D() ?? 0 : 0)), ("First payment due", $"{When(v["firstDueDate"]):MM/dd/yyyy}") }
                : [("Amount financed", Money(sub["financed"].D() ?? amount)), ("Finance charge", Money((v["totalOfPayments"].D() ?? 0) - (sub["financed"].D() ?? amount))),
                    ("Total of payments", Money(v["totalOfPayments"].D() ?? 0)), ("Annual percentage rate", $"{v["apr"].D():0.000}%"),
                    ("Payment schedule", $"{v["numberOfPayments"].I()} {v["payFrequencyWording"].S()} payment(s) of {Money(v["paymentAmount"].D() ?? 0)}, the first on {When(v["firstDueDate"]):MM/dd/yyyy}")];
            var table = string.Concat(rows.Select(r => $"<tr><th style=\"text-align:left;padding-right:1rem\">{r.Item1}</th><td>{WebUtility.HtmlEncode(r.Item2)}</td></tr>"));
            return Page($"{m.P("name").S()} agreement", sub["signedAt"] is not null ? "<p>This agreement is already signed.</p>" : $"""
                <table>{table}</table>{message}
                <form method="post"><label>Type your full name{(name.Length > 0 ? $" ({WebUtility.HtmlEncode(name)})" : "")} to sign:
                <input name="signature" required autofocus></label> <button class="btn-primary" type="submit">Sign</button>
                {(back is not null ? $"<a href=\"{WebUtility.HtmlEncode(back)}\">Cancel</a>" : "")}</form>
                """);
        });
        app.MapGet("/api/CustomerPortal/Company/PreferredBankInformationProvider", () => Results.Json(new { value = data["preferredBankingProvider"].S() }));

        // ---- Refinance ------------------------------------------------------------------------------
        app.MapGet("/api/CustomerPortal/Company/GetRefinanceRestrictedToCurrentLoanModelRule", () =>
            Results.Json(new { value = (data["refinanceRestrictedToCurrentLoanModel"].B() ?? false).ToString() }));
        // The customer's latest open loan, other than one this application booked.
        app.MapGet("/api/customerportal/refinance/checkForLoan/{id:guid}", (Guid id) => lms.WithApp(id, rec => Results.Json(
            lms.Loans.Values.Where(l => l.IsOpen && rec.CustomerId == l.CustomerId && l.Id != rec.Submission?["loanId"].I())
                .OrderByDescending(l => l.Id).FirstOrDefault()?.Id ?? 0)));
        app.MapGet("/api/CustomerPortal/Loans/Details/{loanId}", (uint loanId) => lms.Loans.TryGetValue(loanId, out var l)
            ? Results.Json(new { loanHeaderId = l.Id, payoffAmount = l.PayoffAmount }) : Results.NotFound());
        app.MapGet("/api/customerportal/Loans/{loanId}", (uint loanId) => lms.Loans.TryGetValue(loanId, out var l)
            ? Results.Json(new { payoffAmount = l.PayoffAmount, nextPaymentDate = l.NextPaymentDate, amountDue = l.AmountDue }) : Results.NotFound());
        // The payment due soon (within the refinance payment window) must be made before refinancing.
        decimal Required(Loan l) => l.NextPaymentDate <= Today.AddDays(data["refinancePaymentWindowDays"].I() ?? 7) ? l.AmountDue : 0m;
        app.MapGet("/api/CustomerPortal/refinance/{loanId}/{amountRequested}/estimate", (uint loanId) => lms.Loans.TryGetValue(loanId, out var l)
            ? Results.Json(new { paymentAmountRequiredToRefinance = Required(l) }) : Results.NotFound());
        // Each loan a submission refinances must be an open loan of the applicant, paid at least what it requires.
        string? RefinanceProblem(AppRecord rec, JsonNode? body) => (body.P("refinanceData") as JsonArray ?? []).Select(r =>
            !lms.Loans.TryGetValue((uint)(r.P("headerId").I() ?? 0), out var l) || !l.IsOpen || l.CustomerId != rec.CustomerId ? $"Loan {r.P("headerId").I()} is not an open loan of yours."
            : (r.P("payment").P("amount").D() ?? 0) < Required(l) ? $"Loan {l.Id} needs a payment of {Money(Required(l))} before it is refinanced." : null)
            .FirstOrDefault(p => p is not null);
    }

    private static int ClassOf(JsonNode m) => m.P("class").S() switch { "Payday" => 1, "LineOfCredit" => 4, _ => 2 };

    private static (decimal Min, decimal Max) Bounds(JsonNode m) => m.P("amounts") is JsonArray a
        ? (a.Min(x => x.D() ?? 0), a.Max(x => x.D() ?? 0)) : (m.P("min").D() ?? 0, m.P("max").D() ?? 0);

    /// <summary>The amounts a model offers (listed, or min to max by step), or null for a range.</summary>
    private static List<decimal>? AmountList(JsonNode m)
    {
        var (min, max) = Bounds(m);
        return m.P("amounts") is JsonArray a ? a.Select(x => x.D() ?? 0).Order().ToList()
            : m.P("step").D() is decimal step && step > 0 ? Enumerable.Range(0, (int)((max - min) / step) + 1).Select(i => min + i * step).ToList() : null;
    }

    private static bool Allows(JsonNode m, decimal amount) =>
        AmountList(m) is { } list ? list.Contains(amount) : amount >= Bounds(m).Min && amount <= Bounds(m).Max;

    private static int Frequency(JsonNode? income) => income.P("frequency").E(Frequencies) ?? 1;

    private static int PerYear(int frequency) => frequency switch { 0 => 52, 1 => 26, 2 => 24, _ => 12 };

    /// <summary>Pay per pay date (after tax, else net) times pay dates a year, over twelve.</summary>
    private static decimal MonthlyIncome(JsonNode? income) =>
        (income.P("afterTaxAmount").D() ?? income.P("netPayAmount").D() ?? 0) * PerYear(Frequency(income)) / 12;

    /// <summary>
    /// The applicant's pay dates after a day, from the income section: the weekday (every other
    /// week counted from the last pay date for bi-weekly), the two days of the month (99 or past
    /// the month's end is its last day), or a monthly day or weekday of a week.
    /// </summary>
    private static IEnumerable<DateTime> PayDates(JsonNode? income, DateTime after)
    {
        var frequency = Frequency(income);
        var last = income.P("lastPayDate").Date()?.Date;
        var weekday = income.P("dayOfWeek").E(Enum.GetNames<DayOfWeek>()) ?? (int)(last ?? after.AddDays(5 - (int)after.DayOfWeek)).DayOfWeek;
        var day1 = income.P("isMonthlyLastDay").B() == true ? 99 : (int?)income.P("dayOfMonth1").I();
        var day2 = income.P("isDayOfMonth2Lastday").B() == true ? 99 : (int?)income.P("dayOfMonth2").I();
        var week = income.P("weekOfMonth").E(["None", "First", "Second", "Third", "Fourth", "Last"]) ?? 0;
        var sameWeek = income.P("sameDaySameWeek").E(["SameDay", "SameWeek"]) == 1 && week > 0;
        bool On(DateTime d, int day) => d.Day == Math.Min(day, DateTime.DaysInMonth(d.Year, d.Month));
        var anchor = last;
        for (var d = after.Date.AddDays(1); d < after.AddYears(2); d = d.AddDays(1))
        {
            var match = frequency switch
            {
                0 or 1 => (int)d.DayOfWeek == weekday,
                2 => On(d, day1 ?? 15) || On(d, day2 ?? 99),
                _ when sameWeek => (int)d.DayOfWeek == weekday && (week == 5 ? d.AddDays(7).Month != d.Month : (d.Day - 1) / 7 + 1 == week),
                _ => On(d, day1 ?? (last ?? after).Day)
            };
            if (!match) continue;
            if (frequency == 1 && (d - (anchor ??= d)).Days % 14 != 0) continue;
            yield return d;
        }
    }

    private static decimal Cents(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

    private static string Money(decimal value) => value.ToString("$#,0.00", CultureInfo.InvariantCulture);

    /// <summary>Today without a time zone, so dates go out as plain dates.</summary>
    private static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

    private static DateTime When(JsonNode? node) => node is JsonValue v && v.TryGetValue<DateTime>(out var d) ? d : Today;

    private static string? T(JsonNode? text, string lang) => text.P(lang).S() ?? text.P("en").S();

    private static decimal Pmt(decimal principal, double rate, int count) =>
        Cents(rate == 0 ? principal / count : principal * (decimal)(rate / (1 - Math.Pow(1 + rate, -count))));

    /// <summary>The rate per period at which the payments repay the amount (bisection).</summary>
    private static double Rate(decimal amount, decimal payment, int count)
    {
        double low = 0, high = 1;
        for (var i = 0; i < 200; i++)
        {
            var mid = (low + high) / 2;
            if ((double)payment * (1 - Math.Pow(1 + mid, -count)) / mid > (double)amount) low = mid; else high = mid;
        }
        return (low + high) / 2;
    }

    private static IEnumerable<string> Wrap(string text, int width)
    {
        var line = "";
        foreach (var word in text.Split(' '))
        {
            if (line.Length > 0 && line.Length + word.Length >= width) { yield return line; line = ""; }
            line += (line.Length > 0 ? " " : "") + word;
        }
        yield return line;
    }

    /// <summary>A one-page PDF in Helvetica: the first line as a heading, then the others.</summary>
    private static byte[] Pdf(IList<string> lines)
    {
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var content = $"BT\n/F1 16 Tf\n16 TL\n72 730 Td\n({Escape(lines[0])}) Tj\n/F1 11 Tf\nT* T*\n" +
            string.Concat(lines.Skip(1).Select(l => $"({Escape(l)}) Tj T*\n")) + "ET";
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
        ];
        // Latin-1 writes one byte per character (others become '?'), so lengths are byte offsets.
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
