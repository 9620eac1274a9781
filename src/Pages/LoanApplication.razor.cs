/*
 * Hosts one loan application page. On first load it records an open event, checks the
 * application's status, loads the application, builds a SectionNavigationContext and maps its
 * available section types to component types. It then pushes template scripts to the page and sets
 * the fraud-session flags on SessionContext. On each parameter change it moves the navigation
 * context to the requested start section and may rebuild the section list for the default or
 * prequal flow. Rendering shows a spinner while loading; otherwise it shows an optional refinance
 * component and then each section through DynamicComponent inside a cascading
 * SectionNavigationContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Zenlaria.App.Components.Instrumentation;
using Zenlaria.App.Components.Providers;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Lms.App.LoanApplication.UI.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.BankSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.ConsentsSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IdentificationSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.IncomeSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanRequestSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PersonalPropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PreQualSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.RefinanceSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.StoreSelectionSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.SupplementalSection;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.App.Components;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages;

/// <summary>
///     Primary wrapper component for the loan application. Contains layout skeleton and provides cascading values for child
///     components
/// </summary>
[RouteAttribute("/loan-application/{ApplicationId:guid}")]
[RouteAttribute("/loan-application/{ApplicationId:guid}/{startSection:int}")]
public class LoanApplication : ComponentBase
{
	/// <summary>
	/// Pairs a component type with the parameter dictionary given to DynamicComponent; every list
	/// built below shares one dictionary that holds only the "Application" entry.
	/// </summary>
	private record SectionComponent(Type ComponentType, Dictionary<string, object?> SectionParameters);

	/// <summary>
	/// BuildRenderTree renders these in array order; starting empty keeps the field from ever being
	/// null.
	/// </summary>
	private SectionComponent[] Sections = [];

	private bool isLoading;
	private Model.LoanApplication application = null!;
	/// <summary>
	/// Assigned in OnInitializedAsync; Blazor runs OnParametersSetAsync only after that method's
	/// task completes, and OnParametersSetAsync dereferences this field.
	/// </summary>
	private SectionNavigationContext navigationContext = null!;
	/// <summary>
	/// Stays null unless an authenticated non-borrower user loads the page and the service returns
	/// an id; a value makes BuildRenderTree add the RefinanceSectionComponent.
	/// </summary>
	private uint? refinanceLoanId = null;

	[Parameter] public Guid ApplicationId { get; set; }
	[Parameter] public int? StartSection { get; set; }

	[Inject] private IJSRuntime JsRuntime { get; set; } = null!;
	[Inject] private NavigationManager NavigationManager { get; set; } = null!;
	[Inject] private ITracker Tracker { get; set; } = null!;
	[Inject] private LoanApplicationService LoanApplicationService { get; set; } = null!;
	[Inject] private SessionContext SessionContext { get; set; } = null!;
	[Inject] private IHandoffProvider HandoffProvider { get; set; } = null!;
	[Inject] private TemplateScriptsProvider TemplateScriptsProvider { get; set; } = null!;
	[Inject] private AppJavascript AppJavascript { get; set; } = null!;
	[Inject] private SystemProvider SystemProvider { get; set; } = null!;
	[Inject] private IProfileService ProfileService { get; set; } = null!;

	protected override async Task OnParametersSetAsync()
	{
		await base.OnParametersSetAsync();

		// A missing route segment means the default flow; the cast below accepts any int,
		// including one that matches no named start section.
		StartSection ??= (int)ApplicationStartSection.Default; // dp Handles input values too - when user changes 'StartSection' query string manually

		var isFullApplicationEnabled = await SystemProvider.GetFeatureFlag(SystemFlag.FullApplication);

		// dp Update app navigation
		navigationContext.UpdateStartSection((ApplicationStartSection)StartSection);

		// Default rebuilds the full section list. Prequal rebuilds it only when the
		// FullApplication flag is on, the context reports full-application sections, and the user
		// is a borrower. Every other case keeps the Sections built earlier.
		if ((ApplicationStartSection)StartSection is ApplicationStartSection.Default)
		{
			var parameters = new Dictionary<string, object?> { { "Application", application } };

			// dp we may need to rename these types, they encapsulate app sections AND components
			Sections = navigationContext.AvailableSectionTypes
				.Select(type => GetSectionComponentType(type))
				.Select(type => new SectionComponent(type, parameters))
				.ToArray();
		}
		else if ((ApplicationStartSection)StartSection is ApplicationStartSection.Prequal && isFullApplicationEnabled && navigationContext.FullApplicationSectionsAvailable)
		{
			if (SessionContext.UserKind.HasValue) // doing this to remove compiler warnings. We will know for sure
			{
				if (SessionContext.UserKind == UserKind.Borrower)
				{
					var parameters = new Dictionary<string, object?> { { "Application", application } };

					// dp we may need to rename these types, they encapsulate app sections AND components
					Sections = navigationContext.AvailableSectionTypes
						.Select(type => GetPrequalSectionComponentType(type))
						.Select(type => new SectionComponent(type, parameters))
						.ToArray();
				}
			}
		}
	}

	protected override async Task OnInitializedAsync()
	{
		// While true, BuildRenderTree shows only the spinner; the finally block clears it even if
		// a call throws, though the exception still propagates.
		isLoading = true;

		try
		{
			await Tracker.RecordEvent("OpenApplication", new { ApplicationId });

			var currentStatus = await LoanApplicationService.GetApplicationStatus(ApplicationId);

			// dp can't imagine a case for an application with 'Funded' or 'Rejected' status being deep-linked into, but just in case
			if (currentStatus is ApplicationStatus.AppOffered)
			{
				var isApplicationOffersEnabled = await SystemProvider.GetFeatureFlag(SystemFlag.ApplicationOffers);

				if (isApplicationOffersEnabled)
				{
					// With offers enabled the user goes to this app's offers route; otherwise they
					// go to a handoff URL for the customer portal host. In both cases NavigateTo
					// does not end this method, so the loading below still runs.
					NavigationManager.NavigateTo($"loan-application/{ApplicationId}/offers");
				}
				else
				{
					// The Uri constructor throws on a value that is not an absolute URI; only its
					// Authority (host and port) is passed to the handoff.
					var customerPortalProductUri = new Uri(await ProfileService.GetCustomerPortalProductUrl());
					var preQualifyHandoff = await HandoffProvider.CreateHandOff(customerPortalProductUri.Authority, $"loan-application/{ApplicationId}/offers");
					NavigationManager.NavigateTo(preQualifyHandoff.HandoffUrl);
				}
			}

			// dp They can bootstrap as many times as they wish
			var app = await LoanApplicationService.Load(ApplicationId, CancellationToken.None);
			application = app;

			if (SessionContext.IsAuthenticated && SessionContext.UserKind != UserKind.Borrower)
			{
				// Only authenticated non-borrower sessions check for a refinance loan; a null
				// result means no refinance component is rendered.
				refinanceLoanId = await LoanApplicationService.CheckForRefinanceLoan(ApplicationId, CancellationToken.None);
			}

			StartSection ??= (int)ApplicationStartSection.Default; // dp Handles input values too - when user changes 'StartSection' query string manually
			// Takes the loaded application, so it must be built after Load.
			navigationContext = new(NavigationManager, app, (ApplicationStartSection)StartSection);

			SessionContext.SetForceLanguage(application.ForceLanguage);

			// Always maps with GetSectionComponentType, whatever StartSection is;
			// OnParametersSetAsync, which runs next, may replace this list for the prequal flow.
			var parameters = new Dictionary<string, object?> { { "Application", application } };

			// dp we may need to rename these types, they encapsulate app sections AND components
			Sections = navigationContext.AvailableSectionTypes
				.Select(type => GetSectionComponentType(type))
				.Select(type => new SectionComponent(type, parameters))
				.ToArray();

			var templateScripts = await TemplateScriptsProvider.GetTemplateScripts(CancellationToken.None);

			// Scripts are pushed to the page only when the provider returns non-blank text;
			// otherwise the Biocatch and Iovation flags on SessionContext are left untouched.
			if (!string.IsNullOrWhiteSpace(templateScripts))
			{
				await JsRuntime.InvokeVoidAsync("setTemplateScripts", templateScripts);
				var biocatchEnabled = await JsRuntime.InvokeAsync<bool>("checkScriptsEnabled", "Biocatch");
				var iovationEnabled = await JsRuntime.InvokeAsync<bool>("checkScriptsEnabled", "iojs");
				SessionContext.SetBiocatch(biocatchEnabled);
				SessionContext.SetIovation(iovationEnabled);
				SessionContext.LoadedScripts(TemplateScriptsHelper.ScriptLoadStatus.InitialLoad);
				var jti = await AppJavascript.GetJti(SessionContext.AuthenticationToken);
				// With no jti and Biocatch enabled, a fresh client session is started. Otherwise
				// the jti is stored as the Biocatch session id, and it may be blank when Biocatch
				// is off.
				if (string.IsNullOrWhiteSpace(jti) && biocatchEnabled)
				{
					await JsRuntime.InvokeVoidAsync("cdApi.startNewSession");
				}
				else
				{
					await SessionContext.SetBiocatchWupSessionId(jti);
				}
			}
		}
		finally
		{
			isLoading = false;
		}

		await base.OnInitializedAsync();
	}

	private Type GetSectionComponentType(ApplicationSectionType sectionType)
	{
		// A section type with no arm here throws SwitchExpressionException, so any
		// ApplicationSectionType that the context can return needs a mapping.
		return sectionType switch
		{
			ApplicationSectionType.PreQualification => typeof(PreQualSectionComponent),
			ApplicationSectionType.General => typeof(GeneralSectionComponent),
			ApplicationSectionType.Address => typeof(AddressSectionComponent),
			ApplicationSectionType.Income => typeof(IncomeSection),
			ApplicationSectionType.Bank => typeof(BankSection),
			ApplicationSectionType.Identification => typeof(IdentificationSection),
			ApplicationSectionType.Supplemental => typeof(SupplementalSection),
			ApplicationSectionType.LoanRequest => typeof(LoanRequestSection),
			ApplicationSectionType.SelectStoreLocation => typeof(StoreSelectionSection),
			ApplicationSectionType.PersonalPropertyInformation => typeof(PersonalPropertySection),
			ApplicationSectionType.ConsentsDisclosures => typeof(ConsentSection),
			ApplicationSectionType.VehiclePropertyInformation => typeof(VehiclePropertySection),
			ApplicationSectionType.LoanApplicationLink => typeof(LoanApplicationLinkSection)
		};
	}

	private Type GetPrequalSectionComponentType(ApplicationSectionType sectionType)
	{
		// Only two section types map here; any other type in AvailableSectionTypes throws while
		// the prequal list is being built.
		return sectionType switch
		{
			ApplicationSectionType.PreQualification => typeof(PreQualSectionComponent),
			ApplicationSectionType.LoanApplicationLink => typeof(LoanApplicationLinkSection)
		};
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (isLoading)
		{
			// Sequence numbers are literals so they stay the same across renders, which lets the
			// diff match frames between the loading and loaded states.
			builder.OpenComponent<LoadingSpinner>(0);
			builder.CloseComponent();
			return;
		}

		builder.OpenElement(1, "div");
		builder.AddAttribute(2, "class", "container loan-application-container");

		if (refinanceLoanId.HasValue)
		{
			builder.OpenComponent<RefinanceSectionComponent>(3);
			builder.AddComponentParameter(4, "RefinanceLoanId", refinanceLoanId);
			builder.CloseComponent();
		}

		// Descendant sections can receive navigationContext as a cascading parameter of type
		// SectionNavigationContext.
		builder.OpenComponent<CascadingValue<SectionNavigationContext>>(5);
		builder.AddComponentParameter(6, "Value", navigationContext);
		builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(sectionsBuilder =>
		{
			foreach (var section in Sections)
			{
				// Reusing sequence 8 for every loop pass is allowed for repeated content; each
				// DynamicComponent gets its section's type and the shared parameter dictionary.
				sectionsBuilder.OpenComponent<DynamicComponent>(8);
				sectionsBuilder.AddComponentParameter(9, "Type", section.ComponentType);
				sectionsBuilder.AddComponentParameter(10, "Parameters", section.SectionParameters);
				sectionsBuilder.CloseComponent();
			}
		}));
		builder.CloseComponent();

		builder.CloseElement();
	}
}
