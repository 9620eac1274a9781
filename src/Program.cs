/*
 * Builds the Blazor WebAssembly host, with App mounted in #app and HeadOutlet after head,
 * registers services through AddServices and sends Flurl's HTTP clients through a Blazor factory.
 * The order in Main matters: registrations must come before Build, which creates the provider from
 * them. ApplyCulture and SessionContext.Prepare resolve services from that provider, so they come
 * after Build. Both are awaited before RunAsync, so culture and session are ready before the first
 * render.
 */
using System.Globalization;
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Zenlaria.App.Components.Instrumentation;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.SupplementalSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Services;

namespace Zenlaria.Lms.App.LoanApplication.UI
{
    /// <summary>
    /// Starts the WebAssembly host: registers every service the components inject, applies the
    /// stored culture and prepares the session before the first render.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            // HeadOutlet is added at the end of the head element, so pages can set their title and
            // meta tags there.
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");
            AddServices(builder.Services);

            // A global Flurl setting, so every Flurl request in the app uses clients from
            // HttpClientFactoryForBlazor; it is set before RunAsync, ahead of any component
            // request.
            FlurlHttp.Configure(settings => settings.HttpClientFactory = new HttpClientFactoryForBlazor());

            // After Build, further registrations on builder.Services would not reach
            // host.Services.
            var host = builder.Build();

            // Awaited before rendering starts, so components format text with the chosen culture
            // from their first render.
            await ApplyCulture(host.Services);

            // App reads SessionContext.RelatedProducts on its first render.
            await host.Services.GetRequiredService<SessionContext>().Prepare();
            // RunAsync starts rendering and completes only when the host stops.
            await host.RunAsync();
        }

        /// <summary>
        /// The header's language buttons store the culture and reload; it is applied here. A first
        /// visit stores US English, which the pages read back from storage. An address with
        /// ForceLanguage=English stores English and the flag first, so its first load is already in
        /// English, and the header, which reads the flag on its first render, stays hidden.
        /// </summary>
        public static async Task ApplyCulture(IServiceProvider services)
        {
            var appJavascript = services.GetRequiredService<AppJavascript>();
            // Null or empty on a first visit, which the else-if branch below handles.
            var culture = await appJavascript.GetCulture();
            // An ordinal, case-sensitive search of the whole address, query included:
            // "?ForceLanguage=English" matches, "?forcelanguage=english" does not.
            if (services.GetRequiredService<NavigationManager>().Uri.Contains("ForceLanguage=English"))
            {
                // This branch overrides any stored culture, so a stored "es-MX" becomes "en-US".
                culture = "en-US";
                await appJavascript.SetCulture(culture);
                await appJavascript.SetForceLanguage("English");
            }
            else if (string.IsNullOrEmpty(culture))
            {
                culture = "en-US";
                await appJavascript.SetCulture(culture);
            }
            // Both defaults are set so that formatting of dates and numbers (CurrentCulture) and
            // resource lookup (CurrentUICulture) follow the same culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
        }

        /// <summary>
        /// Every service is a singleton: the session state, and the offer selection that the
        /// offers page shares with its parts, must be one instance.
        /// </summary>
        public static void AddServices(IServiceCollection services)
        {
            // Lets components inject IStringLocalizer<T> for the culture set in ApplyCulture.
            services.AddLocalization();
            services.AddValidators();
            // Registered as an open generic, so each closed Logger<T> requested is built once and
            // reused as a singleton of that closed type.
            services.AddSingleton(typeof(Logger<>));

            // Every ITracker consumer gets LogTracker, so tracked events end up in the log;
            // changing this line changes them all.
            services.AddSingleton<ITracker, LogTracker>();
            services.AddSingleton<IProductsProvider, ProductsProvider>();
            services.AddSingleton<IHandoffProvider, HandoffProvider>();
            services.AddSingleton<IProfileProvider, ProfileProvider>();
            services.AddSingleton<IProfileService, ProfileService>();

            // Main resolves this same instance and calls Prepare on it, so components that inject
            // it see the prepared state.
            services.AddSingleton<SessionContext>();
            services.AddSingleton<AppJavascript>();
            services.AddSingleton<TemplateScriptsHelper>();
            services.AddSingleton<LoanApplicationService>();
            services.AddSingleton<PhoneVerificationService>();
            services.AddSingleton<Navigation>();
            services.AddSingleton<HandoffService>();
            services.AddSingleton<CustomerService>();
            services.AddSingleton<DocumentService>();
            services.AddSingleton<OffersService>();

            services.AddSingleton<AncillaryProductsProvider>();
            services.AddSingleton<BankProvider>();
            services.AddSingleton<CardProvider>();
            services.AddSingleton<CompanyConfigurationProvider>();
            services.AddSingleton<CustomerProvider>();
            services.AddSingleton<DocumentProvider>();
            services.AddSingleton<IdentityVerifyProvider>();
            services.AddSingleton<LoanApplicationConfigurationProvider>();
            services.AddSingleton<LoanApplicationProvider>();
            services.AddSingleton<OffersProvider>();
            services.AddSingleton<PhoneVerifyProvider>();
            services.AddSingleton<PlaidProvider>();
            services.AddSingleton<SystemProvider>();
            services.AddSingleton<TemplateScriptsProvider>();

            // Each section mapper is a single shared instance; a mapper that kept per-form fields
            // would share them across every form.
            services.AddSingleton<GeneralSectionMapper>();
            services.AddSingleton<AddressSectionMapper>();
            services.AddSingleton<IncomeSectionMapper>();
            services.AddSingleton<BankSectionMapper>();
            services.AddSingleton<IdentificationSectionMapper>();
            services.AddSingleton<SupplementalSectionMapper>();
            services.AddSingleton<LoanRequestSectionMapper>();
            services.AddSingleton<StoreSelectionSectionMapper>();
            services.AddSingleton<PersonalPropertySectionMapper>();
            services.AddSingleton<VehiclePropertySectionMapper>();
            services.AddSingleton<PreQualSectionMapper>();
            services.AddSingleton<LoanApplicationLinkSectionMapper>();

            // The option handlers have one type parameter where the interface has two, so each
            // closed type the forms use is registered by itself.
            services.AddSingleton<IOptionFieldHandler<OptionItem, uint?>, OptionItemFieldHandler>();
            // State maps to string here and to uint? on the next line; both can be registered
            // because the second type argument of the interface differs.
            services.AddSingleton<IOptionFieldHandler<State, string>, StateItemFieldHandler>();
            services.AddSingleton<IOptionFieldHandler<State, uint?>, LocationStateItemFieldHandler>();
            services.AddSingleton<IOptionFieldHandler<Store, uint?>, LocationStoreItemFieldHandler>();
            // Item<bool> and Item<uint> values reach the forms as the nullable bool? and uint?.
            services.AddSingleton<IOptionFieldHandler<Item<bool>, bool?>, BoolItemFieldBaseHandler>();
            services.AddSingleton<IOptionFieldHandler<Item<uint>, uint?>, UIntItemFieldBaseHandler>();
            // OwnershipType is the only enum registered with a non-nullable value type; the enums
            // below get TEnum? through AddEnumHandler.
            services.AddSingleton<IOptionFieldHandler<EnumOption<OwnershipType>, OwnershipType>, EnumItemFieldHandler<OwnershipType>>();
            // For example, AddEnumHandler<PayFrequency> registers
            // IOptionFieldHandler<EnumOption<PayFrequency>, PayFrequency?> with
            // NullableEnumItemFieldHandler<PayFrequency> as the implementation.
            AddEnumHandler<AccountType>(services);
            AddEnumHandler<IncomeType>(services);
            AddEnumHandler<PayFrequency>(services);
            AddEnumHandler<MonthlyPayFrequencyType>(services);
            AddEnumHandler<WeekOfMonth>(services);
            AddEnumHandler<DayOfWeek>(services);
            AddEnumHandler<PayrollMethod>(services);
            AddEnumHandler<InsuranceCoverageType>(services);
            AddEnumHandler<VehicleType>(services);
            AddEnumHandler<PropertyConditionType>(services);
            AddEnumHandler<MaritalStatus>(services);
        }

        /// <summary>
        /// The struct constraint lets TEnum? mean Nullable&lt;TEnum&gt;; it does not limit TEnum to
        /// enum types, so any struct would compile.
        /// </summary>
        private static void AddEnumHandler<TEnum>(IServiceCollection services) where TEnum : struct =>
            services.AddSingleton<IOptionFieldHandler<EnumOption<TEnum>, TEnum?>, NullableEnumItemFieldHandler<TEnum>>();
    }
}
