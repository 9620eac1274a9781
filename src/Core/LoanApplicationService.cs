/*
 * Loads a stored loan application, builds per-section screen models for the primary borrower and
 * one nested co-borrower, and writes edits back to storage. Load fetches the stored version and
 * converts version 2 into the version 1 shape. It then calls VerifyApplicationLink, which may
 * clear the login or navigate away, and feeds one shared configuration into LoadSection for every
 * section. Update and UpdateV2 go the other way: the section mappers fill a fresh
 * ApplicationModel, and UpdateV2 converts it to version 2 before saving. The other methods handle
 * registration and login, consent saving, customer-existence and eligibility checks, and sending
 * an application link by SMS, all through the provider and the shared session and navigation
 * objects.
 */
using Flurl;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Zenlaria.App.Components.Enumeration;
using Zenlaria.App.Components.Instrumentation;
using Zenlaria.App.Components.Providers;
using Zenlaria.App.Components.Services;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.Api.Enumeration.LoanApplication;
using Zenlaria.Lms.Api.Enumeration.Sbt;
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
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using System;
using System.Text.RegularExpressions;
using ConvertApp;
using Zenlaria.Shared.Api.Models;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

/// <summary>
/// Holds no per-application state of its own. Each call receives the application it works on, and
/// the only shared mutable state is the injected session context and navigation manager.
/// </summary>
public class LoanApplicationService
{
	/// <summary>
	/// Read for authentication state, user kind and the current token, and passed into every
	/// ConfigurationLoadingHelper that LoadSection builds.
	/// </summary>
	private readonly SessionContext sessionContext;
	private readonly ITracker tracker;
	/// <summary>
	/// Every read and write of application data, configuration, consents and messaging goes through
	/// this provider.
	/// </summary>
	private readonly LoanApplicationProvider loanApplicationProvider;
	private readonly IProfileProvider profileProvider;
	private readonly IProfileService profileService;
	/// <summary>
	/// Each section mapper is used in two directions. LoadConfiguration and MapToSection build the
	/// screen model in Load, and MapToApplication writes screen data back into an ApplicationModel
	/// in Update and UpdateV2.
	/// </summary>
	private readonly GeneralSectionMapper generalSectionMapper;
	private readonly AddressSectionMapper addressSectionMapper;
	private readonly IncomeSectionMapper incomeSectionMapper;
	private readonly BankSectionMapper bankSectionMapper;
	private readonly IdentificationSectionMapper identificationSectionMapper;
	private readonly SupplementalSectionMapper supplmentalSectionMapper;
	private readonly LoanRequestSectionMapper loanRequestSectionMapper;
	private readonly StoreSelectionSectionMapper storeSelectionSectionMapper;
	private readonly PersonalPropertySectionMapper personalPropertySectionMapper;
	private readonly VehiclePropertySectionMapper vehiclePropertySectionMapper;
	private readonly PreQualSectionMapper preQualSectionMapper;
	private readonly LoanApplicationLinkSectionMapper loanApplicationLinkSectionMapper;
	private readonly NavigationManager navigationManager;
	private readonly IHandoffProvider handoffProvider;

	/// <summary>
	/// One localizer per section, handed to LoadSection so that section's configuration can resolve
	/// its texts. The consent localizer is only read for its "Title" entry.
	/// </summary>
	private readonly IStringLocalizer<GeneralSectionStrings> generalSectionStrings;
	private readonly IStringLocalizer<AddressSectionStrings> addressSectionStrings;
	private readonly IStringLocalizer<IncomeSectionStrings> incomeSectionStrings;
	private readonly IStringLocalizer<BankSectionStrings> bankSectionStrings;
	private readonly IStringLocalizer<IdentificationSectionStrings> identificationSectionStrings;
	private readonly IStringLocalizer<SupplementalSectionStrings> supplementalSectionStrings;
	private readonly IStringLocalizer<LoanRequestSectionStrings> loanRequestSectionStrings;
	private readonly IStringLocalizer<StoreSelectionSectionStrings> storeSelectionSectionStrings;
	private readonly IStringLocalizer<PersonalPropertySectionStrings> personalPropertySectionStrings;
	private readonly IStringLocalizer<ConsentSectionStrings> consentSectionStrings;
	private readonly IStringLocalizer<VehiclePropertySectionStrings> vehiclePropertySectionStrings;
	private readonly IStringLocalizer<PreQualSectionStrings> preQualSectionStrings;
	private readonly IStringLocalizer<LoanApplicationLinkSectionStrings> loanApplicationLinkSectionStrings;
	/// <summary>
	/// Every dependency is checked at construction, so a missing registration fails when the
	/// service is created rather than on first use.
	/// </summary>
	public LoanApplicationService(
		SessionContext sessionContext,
		ITracker tracker,
		LoanApplicationProvider loanApplicationProvider,
		IProfileProvider profileProvider,
		IProfileService profileService,
		GeneralSectionMapper generalSectionMapper,
		AddressSectionMapper addressSectionMapper,
		IncomeSectionMapper incomeSectionMapper,
		BankSectionMapper bankSectionMapper,
		IdentificationSectionMapper identificationSectionMapper,
		SupplementalSectionMapper supplmentalSectionMapper,
		LoanRequestSectionMapper loanRequestSectionMapper,
		StoreSelectionSectionMapper storeSelectionSectionMapper,
		PersonalPropertySectionMapper personalPropertySectionMapper,
		VehiclePropertySectionMapper vehiclePropertySectionMapper,
		PreQualSectionMapper preQualSectionMapper,
		LoanApplicationLinkSectionMapper loanApplicationLinkSectionMapper,
		NavigationManager navigationManager,
		IHandoffProvider handoffProvider,
		IStringLocalizer<GeneralSectionStrings> generalSectionStrings,
		IStringLocalizer<AddressSectionStrings> addressSectionStrings,
		IStringLocalizer<IncomeSectionStrings> incomeSectionStrings,
		IStringLocalizer<BankSectionStrings> bankSectionStrings,
		IStringLocalizer<IdentificationSectionStrings> identificationSectionStrings,
		IStringLocalizer<SupplementalSectionStrings> supplementalSectionStrings,
		IStringLocalizer<LoanRequestSectionStrings> loanRequestSectionStrings,
		IStringLocalizer<StoreSelectionSectionStrings> storeSelectionSectionStrings,
		IStringLocalizer<PersonalPropertySectionStrings> personalPropertySectionStrings,
		IStringLocalizer<ConsentSectionStrings> consentSectionStrings,
		IStringLocalizer<VehiclePropertySectionStrings> vehiclePropertySectionStrings,
		IStringLocalizer<PreQualSectionStrings> preQualPropertySectionStrings,
		IStringLocalizer<LoanApplicationLinkSectionStrings> loanApplicationLinkSectionStrings
		)
	{
		this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
		this.tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
		this.loanApplicationProvider = loanApplicationProvider ?? throw new ArgumentNullException(nameof(loanApplicationProvider));
		this.profileProvider = profileProvider ?? throw new ArgumentNullException(nameof(profileProvider));
		this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
		this.generalSectionMapper = generalSectionMapper ?? throw new ArgumentNullException(nameof(generalSectionMapper));
		this.addressSectionMapper = addressSectionMapper ?? throw new ArgumentNullException(nameof(addressSectionMapper));
		this.incomeSectionMapper = incomeSectionMapper ?? throw new ArgumentNullException(nameof(incomeSectionMapper));
		this.bankSectionMapper = bankSectionMapper ?? throw new ArgumentNullException(nameof(bankSectionMapper));
		this.identificationSectionMapper = identificationSectionMapper ?? throw new ArgumentNullException(nameof(identificationSectionMapper));
		this.supplmentalSectionMapper = supplmentalSectionMapper ?? throw new ArgumentNullException(nameof(supplmentalSectionMapper));
		this.loanRequestSectionMapper = loanRequestSectionMapper ?? throw new ArgumentNullException(nameof(loanRequestSectionMapper));
		this.storeSelectionSectionMapper = storeSelectionSectionMapper ?? throw new ArgumentNullException(nameof(storeSelectionSectionMapper));
		this.personalPropertySectionMapper = personalPropertySectionMapper ?? throw new ArgumentNullException(nameof(personalPropertySectionMapper));
		this.vehiclePropertySectionMapper = vehiclePropertySectionMapper ?? throw new ArgumentNullException(nameof(vehiclePropertySectionMapper));
		this.preQualSectionMapper = preQualSectionMapper ?? throw new ArgumentNullException(nameof(preQualSectionMapper));
        this.loanApplicationLinkSectionMapper = loanApplicationLinkSectionMapper ?? throw new ArgumentException(nameof(loanApplicationLinkSectionMapper));

        this.handoffProvider = handoffProvider ?? throw new ArgumentNullException(nameof(handoffProvider));
        this.navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
		this.generalSectionStrings = generalSectionStrings ?? throw new ArgumentNullException(nameof(generalSectionStrings));
		this.addressSectionStrings = addressSectionStrings ?? throw new ArgumentNullException(nameof(addressSectionStrings));
		this.incomeSectionStrings = incomeSectionStrings ?? throw new ArgumentNullException(nameof(incomeSectionStrings));
		this.bankSectionStrings = bankSectionStrings ?? throw new ArgumentNullException(nameof(bankSectionStrings));
		this.identificationSectionStrings = identificationSectionStrings ?? throw new ArgumentNullException(nameof(identificationSectionStrings));
		this.supplementalSectionStrings = supplementalSectionStrings ?? throw new ArgumentNullException(nameof(supplementalSectionStrings));
		this.loanRequestSectionStrings = loanRequestSectionStrings ?? throw new ArgumentNullException(nameof(loanRequestSectionStrings));
		this.storeSelectionSectionStrings = storeSelectionSectionStrings ?? throw new ArgumentNullException(nameof(storeSelectionSectionStrings));
		this.personalPropertySectionStrings = personalPropertySectionStrings ?? throw new ArgumentNullException(nameof(personalPropertySectionStrings));
		this.consentSectionStrings = consentSectionStrings ?? throw new ArgumentNullException(nameof(consentSectionStrings));
		this.vehiclePropertySectionStrings = vehiclePropertySectionStrings ?? throw new ArgumentNullException(nameof(vehiclePropertySectionStrings));
		// The parameter name differs from the field it fills. This localizer serves the
		// pre-qualification section in Load.
		this.preQualSectionStrings = preQualPropertySectionStrings ?? throw new ArgumentNullException(nameof(preQualPropertySectionStrings));
		this.loanApplicationLinkSectionStrings = loanApplicationLinkSectionStrings ?? throw new ArgumentNullException(nameof(loanApplicationLinkSectionStrings));
    }
	/// <summary>
	/// Builds the full screen model for one application. It loads the stored model by version,
	/// checks the session against the applicant, and loads shared configuration once. It then
	/// starts every primary-section load, and after the general section the co-borrower loads,
	/// awaiting them while the result object is assembled. The returned object nests the
	/// co-borrower one level deep.
	/// </summary>
	public async Task<Model.LoanApplication> Load(Guid applicationId, CancellationToken cancellation)
	{
		// get application
		var version = await this.loanApplicationProvider.GetApplicationVersion(applicationId, cancellation);

        // The co-borrower model starts as an empty instance, not null, so the co-borrower sections
        // below always have a model to map from even when no co-borrower exists.
        ApplicationModel applicationModelV1 = null;
        ApplicationModelV2 applicationModelV2 = null;
        ApplicationModel coBorrowerApplicationModelV1 = new ApplicationModel();

        // A missing version stops loading before any section work starts, and the caller receives
        // a plain exception.
        if (version is null)
        {
			throw new Exception("Application version not found");
		}


        if (version != null)
		{
			// The version number decides which provider call loads the data and whether a
			// conversion step is needed.
			switch (version)
			{
				case 1:
					applicationModelV1 = await this.loanApplicationProvider.GetApplication(applicationId, cancellation);
					coBorrowerApplicationModelV1 = await this.loanApplicationProvider.GetApplication(applicationId, cancellation);
					break;
				// Version 2 is converted to the version 1 shape so every section mapper handles
				// one model type. The stored co-borrower, if any, becomes the co-borrower's copy;
				// without one the copy starts empty.
				case 2:
					applicationModelV2 = await this.loanApplicationProvider.GetApplicationV2(applicationId, cancellation);

					applicationModelV1 = new global::ConvertApp.AppModel2_to_AppModel1(applicationModelV2).ConvertedApplicationV1Model;
					coBorrowerApplicationModelV1 = new ConvertApp.AppModel2_to_AppModel1(applicationModelV2).CoBorrower ?? coBorrowerApplicationModelV1;
					break;
				default:
					break;
			}
		}
		

        // This runs before any section is built and reads applicationModelV1.Applicant, so a model
        // must have been loaded by now. A redirect issued inside it does not stop the rest of
        // Load.
        await this.VerifyApplicationLink(applicationModelV1, applicationId, cancellation);
		// Both configurations are fetched once and shared by every LoadSection call, primary and
		// co-borrower alike.
		var configuration = await this.loanApplicationProvider.GetApplicationConfiguration(applicationId, cancellation);
		var consentConfiguration = await this.loanApplicationProvider.GetIntegratedConsentConfiguration(applicationId, cancellation);

		Console.WriteLine("applicationId: " + applicationId.ToString());

		// The loaded model and both configurations are sent to the tracker along with the
		// application id.
		await this.tracker.RecordEvent("loadedApplication", new { applicationModelV1, applicationId });
		await this.tracker.RecordEvent("loadedApplicationConfiguration", new { configuration, consentConfiguration, applicationId });

		// These tasks are started without being awaited, so the section loads run concurrently.
		// Each is awaited later, inside the object initializer.
		var preQualTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.PreQualification, preQualSectionStrings, preQualSectionMapper.LoadConfiguration, preQualSectionMapper.MapToSection);
		var generalSectionTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.General, generalSectionStrings, generalSectionMapper.LoadConfiguration, generalSectionMapper.MapToSection);
		var addressTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.Address, addressSectionStrings, addressSectionMapper.LoadConfiguration, addressSectionMapper.MapToSection);
		var incomeTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.Income, incomeSectionStrings, incomeSectionMapper.LoadConfiguration, incomeSectionMapper.MapToSection);
		var bankTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.Bank, bankSectionStrings, bankSectionMapper.LoadConfiguration, bankSectionMapper.MapToSection);
		var identificationTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.Identification, identificationSectionStrings, identificationSectionMapper.LoadConfiguration, identificationSectionMapper.MapToSection);
		var supplementalSectionTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.Supplemental, supplementalSectionStrings, supplmentalSectionMapper.LoadConfiguration, supplmentalSectionMapper.MapToSection);
		var loanRequestSectionTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.LoanRequest, loanRequestSectionStrings, loanRequestSectionMapper.LoadConfiguration, loanRequestSectionMapper.MapToSection);
		var storeSelectionSectionTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.SelectStoreLocation, storeSelectionSectionStrings, storeSelectionSectionMapper.LoadConfiguration, storeSelectionSectionMapper.MapToSection);
		var personalPropertyTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.PersonalPropertyInformation, personalPropertySectionStrings, personalPropertySectionMapper.LoadConfiguration, personalPropertySectionMapper.MapToSection);
		var vehiclePropertyTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.VehiclePropertyInformation, vehiclePropertySectionStrings, vehiclePropertySectionMapper.LoadConfiguration, vehiclePropertySectionMapper.MapToSection);
		var loanApplicationLinkTask = LoadSection(applicationId, configuration, consentConfiguration, applicationModelV1, ApplicationSectionType.LoanApplicationLink, loanApplicationLinkSectionStrings, loanApplicationLinkSectionMapper.LoadConfiguration, loanApplicationLinkSectionMapper.MapToSection);

		// The general section is awaited first because the password rules must be copied into its
		// configuration before the result is assembled.
		var generalSectionResult = await generalSectionTask;

		// Configuration is null when LoadSection finds the section hidden, so the password rules
		// are only copied for a visible section.
		if (generalSectionResult != null && generalSectionResult.Configuration != null)
		{
			generalSectionResult.Configuration.PasswordDigitRequired = configuration.PasswordDigitRequired;
			generalSectionResult.Configuration.PasswordMinLength = configuration.PasswordMinLength;
			generalSectionResult.Configuration.PasswordSpecialRequired = configuration.PasswordSpecialRequired;
		}

		// The co-borrower applicant gets a new GUID string as its LocalId on every load, assigned
		// before any co-borrower section is mapped.
		if(coBorrowerApplicationModelV1.Applicant != null)
		{
            coBorrowerApplicationModelV1.Applicant.LocalId = Guid.NewGuid().ToString();
        }
		

		// The co-borrower's general section is awaited at once so its password rules can be set
		// the same way as the primary's.
		var coBorrowersGeneralSectionResult = await LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.General, generalSectionStrings, generalSectionMapper.LoadConfiguration, generalSectionMapper.MapToSection);

		if (coBorrowersGeneralSectionResult != null && coBorrowersGeneralSectionResult.Configuration != null)
		{
			coBorrowersGeneralSectionResult.Configuration.PasswordDigitRequired = configuration.PasswordDigitRequired;
			coBorrowersGeneralSectionResult.Configuration.PasswordMinLength = configuration.PasswordMinLength;
			coBorrowersGeneralSectionResult.Configuration.PasswordSpecialRequired = configuration.PasswordSpecialRequired;
		}

		// The co-borrower set mirrors the primary set minus pre-qualification. Its result object
		// gets no pre-qualification section and no consent fields.
		var coBorrowerAddressTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.Address, addressSectionStrings, addressSectionMapper.LoadConfiguration, addressSectionMapper.MapToSection);
		var coBorrowerIncomeTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.Income, incomeSectionStrings, incomeSectionMapper.LoadConfiguration, incomeSectionMapper.MapToSection);
		var coBorrowerBankTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.Bank, bankSectionStrings, bankSectionMapper.LoadConfiguration, bankSectionMapper.MapToSection);
		var coBorroweridentificationTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.Identification, identificationSectionStrings, identificationSectionMapper.LoadConfiguration, identificationSectionMapper.MapToSection);
		var coBorrowerSupplementalSectionTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.Supplemental, supplementalSectionStrings, supplmentalSectionMapper.LoadConfiguration, supplmentalSectionMapper.MapToSection);
		var coBorrowerStoreSelectionSectionTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.SelectStoreLocation, storeSelectionSectionStrings, storeSelectionSectionMapper.LoadConfiguration, storeSelectionSectionMapper.MapToSection);
		var coBorrowerPersonalPropertyTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.PersonalPropertyInformation, personalPropertySectionStrings, personalPropertySectionMapper.LoadConfiguration, personalPropertySectionMapper.MapToSection);
		var coBorrowerVehiclePropertyTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.VehiclePropertyInformation, vehiclePropertySectionStrings, vehiclePropertySectionMapper.LoadConfiguration, vehiclePropertySectionMapper.MapToSection);
		var coBorrowerLoanApplicationLinkTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.LoanApplicationLink, loanApplicationLinkSectionStrings, loanApplicationLinkSectionMapper.LoadConfiguration, loanApplicationLinkSectionMapper.MapToSection);

		var coBorrowerLoanRequestSectionTask = LoadSection(applicationId, configuration, consentConfiguration, coBorrowerApplicationModelV1, ApplicationSectionType.LoanRequest, loanRequestSectionStrings, loanRequestSectionMapper.LoadConfiguration, loanRequestSectionMapper.MapToSection);


		// Both levels report NumberOfBorrowers = 1. The nested co-borrower has
		// CoborrowerApplication = null, so the chain is exactly two deep. That is the chain
		// SaveSelectedConsents walks by borrower number.
		var applicant = new Model.LoanApplication
		{
			ApplicationId = applicationId,
			GeneralSection = generalSectionResult,
			AddressSection = await addressTask,
			IncomeSection = await incomeTask,
			BankSection = await bankTask,
			IdentificationSection = await identificationTask,
			SupplementalSection = await supplementalSectionTask,
			StoreSelectionSection = await storeSelectionSectionTask,
			LoanRequestSection = await loanRequestSectionTask,
			PersonalPropertySection = await personalPropertyTask,
			VehiclePropertySection = await vehiclePropertyTask,
			PreQualificationSection = await preQualTask,
			LoanApplicationLinkSection = await loanApplicationLinkTask,
			ForceLanguage = configuration.ForceLanguage,
			MaximumNumberOfBorrowers = configuration.MaximumNumberOfBorrowers,
			UseUsaPhoneFormat = configuration.UseUsaPhoneFormat,
			BankDataProvider = configuration.BankDataProvider,
			IsOmniaPayAch = configuration.IsOmniaPayAch,
			Applicant = applicationModelV1.Applicant,
			CoborrowerApplication = new Model.LoanApplication
			{
				ApplicationId = applicationId,
				GeneralSection = coBorrowersGeneralSectionResult,
				AddressSection = await coBorrowerAddressTask,
				IncomeSection = await coBorrowerIncomeTask,
				BankSection = await coBorrowerBankTask,
				IdentificationSection = await coBorroweridentificationTask,
				SupplementalSection = await coBorrowerSupplementalSectionTask,
				StoreSelectionSection = await coBorrowerStoreSelectionSectionTask,
				PersonalPropertySection = await coBorrowerPersonalPropertyTask,
				VehiclePropertySection = await coBorrowerVehiclePropertyTask,
				VehiclePropertySectionData = GetUserVehicles(coBorrowerApplicationModelV1),
				LoanRequestSection = await coBorrowerLoanRequestSectionTask,
				LoanApplicationLinkSection = await coBorrowerLoanApplicationLinkTask,
				ForceLanguage = configuration.ForceLanguage,
				MaximumNumberOfBorrowers = configuration.MaximumNumberOfBorrowers,
				UseUsaPhoneFormat = configuration.UseUsaPhoneFormat,
				BankDataProvider = configuration.BankDataProvider,
				NumberOfBorrowers = 1,
				CoborrowerApplication = null
			},
			NumberOfBorrowers = 1
		};

		var result = applicant;
		// The consent section shows if any configuration entry of type ConsentsDisclosures is
		// visible. For example, one hidden and one visible entry gives true, while no entries give
		// false.
		result.IsConsentSectionVisible = configuration.ApplicationSectionConfigurationModels.Where(section => section.Section == ApplicationSectionType.ConsentsDisclosures).Where(section => section.IsVisible).Any();
		result.ConsentSectionTitle = this.consentSectionStrings[ "Title" ];
		// Vehicle rows for the primary come from the primary model. The co-borrower's rows were
		// built from its own model in the initializer above.
		result.VehiclePropertySectionData = GetUserVehicles(applicationModelV1);

		// PersonalPropertySection itself must be non-null here, while its Configuration may be
		// null for a hidden section.
		Console.WriteLine("result: " + result.PersonalPropertySection.Configuration?.ToString());
		
		return result;
	}

	/// <summary>
	/// Registers a profile for the application and completes the login. The application is synced
	/// to the customer first, and then the profile is registered with the general section's
	/// username and password.
	/// </summary>
	public async Task Register(Model.LoanApplication application, CancellationToken cancellation)
	{
		Console.WriteLine($"LoanApplicationService.Register: Register application {application}");

		// GeneralSection and its Data must be set, since the username and, below, the password are
		// read from them without null checks.
		var username = application.GeneralSection.Data.Username;

		Console.WriteLine($"LoanApplicationService.Register: Before Syncing application {application}");
		await this.loanApplicationProvider.Sync(application.ApplicationId, cancellation);

		var token = await this.profileProvider.Register(application.ApplicationId, username, application.GeneralSection.Data.Password, cancellation);
		// Store personnel stay logged in as store personnel and keep their existing token, falling
		// back to the new one only when none is held. Any other user is logged in as an applicant
		// with the new token.
		if (sessionContext.UserKind == UserKind.StorePersonnel)
		{
			await this.sessionContext.CompleteLogin(username, this.sessionContext?.AuthenticationToken ?? token, UserKind.StorePersonnel);
		}
		else
		{
			await this.sessionContext.CompleteLogin(username, token, UserKind.Applicant);
		}
	}

	/// <summary>
	/// Saves the primary borrower only, in the version 1 shape. A fresh model is filled by each
	/// mapper with numberOfBorrowers 1, so the saved model holds only what these sections write.
	/// Every listed section and its Data must be non-null because they are passed without checks.
	/// No co-borrower or application-link data is mapped here.
	/// </summary>
	public async Task Update(Model.LoanApplication application, CancellationToken cancellation)
	{
		Console.WriteLine($"Update V1 application ");

		var applicationModel = new ApplicationModel();

		this.generalSectionMapper.MapToApplication(applicationModel, application.GeneralSection.Data, numberOfBorrowers: 1);
		this.addressSectionMapper.MapToApplication(applicationModel, application.AddressSection.Data, numberOfBorrowers: 1);
		this.incomeSectionMapper.MapToApplication(applicationModel, application.IncomeSection.Data, numberOfBorrowers: 1);
		this.bankSectionMapper.MapToApplication(applicationModel, application.BankSection.Configuration, application.BankSection.Data, numberOfBorrowers: 1);
		this.identificationSectionMapper.MapToApplication(applicationModel, application.IdentificationSection.Data, numberOfBorrowers: 1);
		this.supplmentalSectionMapper.MapToApplication(applicationModel, application.SupplementalSection.Data, numberOfBorrowers: 1);
		this.loanRequestSectionMapper.MapToApplication(applicationModel, application.LoanRequestSection.Data, numberOfBorrowers: 1);
		this.personalPropertySectionMapper.MapToApplication(applicationModel, application.PersonalPropertySection.Data);
		this.vehiclePropertySectionMapper.MapToApplication(applicationModel, application.VehiclePropertySection.Data, application.VehiclePropertySectionData, numberOfBorrowers: 1);
		this.preQualSectionMapper.MapToApplication(applicationModel, application.PreQualificationSection.Data);


		// The tracker event is recorded before the save, so it appears even if the save then
		// fails.
		await this.tracker.RecordEvent("updateApplication", new { applicationId = application.ApplicationId });
		await this.loanApplicationProvider.SaveApplication(application.ApplicationId, applicationModel, cancellation);
	}

	/// <summary>
	/// Saves in the version 2 shape. When numberOfBorrowers is above 1, only the co-borrower's
	/// sections are mapped, and the converter is told to treat them as the main applicant.
	/// Otherwise the primary's sections are mapped much as in Update, with the bank and vehicle
	/// steps made conditional and the application link added. Either way the version 1 model is
	/// converted and saved through SaveApplicationV2.
	/// </summary>
	public async Task UpdateV2(Model.LoanApplication application, CancellationToken cancellation, int numberOfBorrowers = 1)
	{
        Console.WriteLine($"Update V2 application ");

        var applicationModel = new ApplicationModel();
		var update_coBorrower_as_main_applicant = false;

		// The else branches below index Coborrowers[0], so the general mapping with
		// numberOfBorrowers above 1 must leave at least one co-borrower entry in the model.
		if (numberOfBorrowers > 1)
		{
			update_coBorrower_as_main_applicant = true;

            // map coborrower application as main application - since it'is treated like main application
            this.generalSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.GeneralSection.Data, numberOfBorrowers: numberOfBorrowers);
			
			// The address is mapped only when both the data and its Address are set. Otherwise the
			// co-borrower gets an empty address list rather than none.
			if (application.CoborrowerApplication.AddressSection.Data != default && application.CoborrowerApplication.AddressSection.Data.Address != default)
			{
                this.addressSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.AddressSection.Data, numberOfBorrowers: numberOfBorrowers);
			}
			else
			{
				applicationModel.Coborrowers[0].Addresses = new List<AddressModel>();
			}
			
			// Missing income, identification, supplemental or loan-request data each leaves an
			// empty model on the co-borrower in the same way.
			if (application.CoborrowerApplication.IncomeSection.Data != default)
			{
				this.incomeSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.IncomeSection.Data, numberOfBorrowers: numberOfBorrowers);
			}
			else
			{
				applicationModel.Coborrowers[0].Income = new IncomeModel();
			}
			
			// The bank step has no fallback. When either the configuration or the data is missing,
			// nothing is written for the co-borrower's bank.
			if (application.CoborrowerApplication.BankSection.Configuration != default && application.CoborrowerApplication.BankSection.Data != default)
			{
				this.bankSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.BankSection.Configuration, application.CoborrowerApplication.BankSection.Data, numberOfBorrowers);
			}
			
			if (application.CoborrowerApplication.IdentificationSection.Data != default)
			{
				this.identificationSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.IdentificationSection.Data, numberOfBorrowers: numberOfBorrowers);
			}
			else
			{
				applicationModel.Coborrowers[0].Identification = new IdentificationCardModel();
			}
				
			
			if (application.CoborrowerApplication.SupplementalSection.Data != default)
			{
				this.supplmentalSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.SupplementalSection.Data, numberOfBorrowers: numberOfBorrowers);
			}
			else
			{
				applicationModel.Coborrowers[0].SupplementalInformation = new SupplementalInformationModel();
			}
			
			
			
			if (application.CoborrowerApplication.LoanRequestSection.Data != null)
			{
				this.loanRequestSectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.LoanRequestSection.Data, numberOfBorrowers: numberOfBorrowers);
			}
			else
			{
				applicationModel.Coborrowers[0].LoanRequestInformation = new LoanRequestModel();
            }


            // This gate reads the primary application's vehicle section configuration, while the
            // data mapped below is the co-borrower's. Both levels must be present for vehicles to
            // be written.
            if (application?.VehiclePropertySection?.Configuration != default) // vehicle is not registered when the vehicle property section is not shown
				if (application.CoborrowerApplication.VehiclePropertySection.Data != default)
				{
                    this.vehiclePropertySectionMapper.MapToApplication(applicationModel, application.CoborrowerApplication.VehiclePropertySection.Data, application.CoborrowerApplication.VehiclePropertySectionData, numberOfBorrowers: numberOfBorrowers);
                }
		}
		else
		{
			// The single-borrower path maps the primary's sections with numberOfBorrowers 1.
			// Unlike the co-borrower path, it also maps personal property, pre-qualification and
			// the application link.
			this.generalSectionMapper.MapToApplication(applicationModel, application.GeneralSection.Data, numberOfBorrowers: 1);
			this.addressSectionMapper.MapToApplication(applicationModel, application.AddressSection.Data, numberOfBorrowers: 1);
			this.incomeSectionMapper.MapToApplication(applicationModel, application.IncomeSection.Data, numberOfBorrowers: 1);
			// A hidden bank section has a null Configuration from LoadSection, so no bank data is
			// written in that case.
			if (application.BankSection.Configuration != default) // bank is not registered when the bank section is not shown
			{
				this.bankSectionMapper.MapToApplication(applicationModel, application.BankSection.Configuration, application.BankSection.Data, numberOfBorrowers: 1);
			}
				
			this.identificationSectionMapper.MapToApplication(applicationModel, application.IdentificationSection.Data, numberOfBorrowers: 1);
			this.supplmentalSectionMapper.MapToApplication(applicationModel, application.SupplementalSection.Data, numberOfBorrowers: 1);
			this.loanRequestSectionMapper.MapToApplication(applicationModel, application.LoanRequestSection.Data, numberOfBorrowers: 1);
			this.personalPropertySectionMapper.MapToApplication(applicationModel, application.PersonalPropertySection.Data);
			if(application?.VehiclePropertySection?.Configuration != default) // vehicle is not registered when the vehicle property section is not shown
				this.vehiclePropertySectionMapper.MapToApplication(applicationModel, application.VehiclePropertySection.Data, application.VehiclePropertySectionData, numberOfBorrowers: 1);
			
			this.preQualSectionMapper.MapToApplication(applicationModel, application.PreQualificationSection.Data);
			this.loanApplicationLinkSectionMapper.MapToApplication(applicationModel, application.LoanApplicationLinkSection.Data);
		}

		var jsonModelV1Data = JsonConvert.SerializeObject(applicationModel, Formatting.Indented);

		// The flag set above tells the converter whether the mapped borrower becomes the main
		// applicant in the version 2 model.
		var convertor = new AppModel1_to_AppModel2(applicationModel, update_coBorrower_as_main_applicant);
		ApplicationModelV2 applicationModelV2 = convertor.ConvertedApplicationModelV2;

		var jsonModelData = JsonConvert.SerializeObject(applicationModelV2, Formatting.Indented);

		await this.tracker.RecordEvent("updateApplicationV2", new { applicationId = application.ApplicationId });

        await this.loanApplicationProvider.SaveApplicationV2(application.ApplicationId, applicationModelV2, cancellation);

		Console.WriteLine($"Update V2 application finished");
    }

	/// <summary>
	/// Saves the consent document ids one section holds for one borrower. borrowerNumber 0 or 1
	/// selects the primary, and 2 selects the nested co-borrower. The section type picks which
	/// section's selection is read. Section types not listed leave the ids null, so nothing is
	/// saved, and an empty selection is skipped too.
	/// </summary>
	public async Task SaveSelectedConsents(Model.LoanApplication application, ApplicationSectionType sectionType, uint borrowerNumber, CancellationToken cancellation)
	{
		// The id comes from the top-level application before the walk. A null application yields
		// Guid.Empty here and then throws at the null check below.
		var applicationId = application?.ApplicationId ?? default;

		// Each step down the chain lowers a counter copied from borrowerNumber. For example, 2
		// moves to the co-borrower and the counter ends at 1; a number past the end of the chain
		// reaches null and throws.
		var remainingSteps = borrowerNumber;
		while (application != null && remainingSteps > 1)
		{
			application = application.CoborrowerApplication;
			remainingSteps--;
		}

		if (application == null) throw new Exception($"No applicant data for borrower {borrowerNumber}.");

		uint[] consentDocumentIds = null;
		// The chosen section and its Data must be non-null, since SelectedConsentDocumentIds is
		// read without checks.
		switch (sectionType)
		{
			case ApplicationSectionType.Address:
				consentDocumentIds = application.AddressSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.Bank:
				consentDocumentIds = application.BankSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.General:
				consentDocumentIds = application.GeneralSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.Identification:
				consentDocumentIds = application.IdentificationSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.Income:
				consentDocumentIds = application.IncomeSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.LoanRequest:
				consentDocumentIds = application.LoanRequestSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.Supplemental:
				consentDocumentIds = application.SupplementalSection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.PersonalPropertyInformation:
				consentDocumentIds = application.PersonalPropertySection.Data.SelectedConsentDocumentIds;
				break;
			case ApplicationSectionType.VehiclePropertyInformation:
				// Vehicle consents are flattened across all vehicle rows and deduplicated. For
				// example, rows holding [1,2] and [2,3] give [1,2,3].
				consentDocumentIds = application.VehiclePropertySectionData.SelectMany(x => x.SelectedConsentDocumentIds).Distinct().ToArray();
				break;
			case ApplicationSectionType.PreQualification:
				consentDocumentIds = application.PreQualificationSection.Data.SelectedConsentDocumentIds;
				break;
		}

		if (consentDocumentIds != null && consentDocumentIds.Any())
		{
			// The section type's enum value is sent as its numeric id, along with the unchanged
			// borrowerNumber.
			await this.loanApplicationProvider.SaveSelectedConsents(applicationId, (uint)sectionType, borrowerNumber, consentDocumentIds, cancellation);
		}
	}

	/// <summary>
	/// Forwards the application id and chosen store to the provider and returns its result
	/// unchanged.
	/// </summary>
	public async Task<ResolvedStoreResult> ResolveStore(Model.LoanApplication application, uint selectedStoreId, CancellationToken cancellation)
	{
		return await this.loanApplicationProvider.ResolveStore(application.ApplicationId, selectedStoreId, cancellation);
	}

	/// <summary>
	/// Turns the provider's customer-existence flags into one action. The checks run in order and
	/// each later match overwrites the earlier one, so MustCall wins over CanRegister, which wins
	/// over CanLogin. For example, CanLogin and CanRegister both true give PromptRegister. With no
	/// flag set, the action stays Continue.
	/// </summary>
	public async Task<CustomerExistActionDetails> CheckCustomerExists(Guid applicationId, CancellationToken cancellation)
	{
		var result = new CustomerExistActionDetails();
		var data = await this.loanApplicationProvider.CustomerExists(applicationId, cancellation);

		result = new CustomerExistActionDetails();
		result.Action = CustomerExistsAction.Continue;

		if (!data.Exists)
		{
			result.Action = CustomerExistsAction.Continue;
		}

		if (data.CanLogin)
		{
			result.Action = CustomerExistsAction.PromptLogin;
		}

		if (data.CanRegister)
		{
			result.Action = CustomerExistsAction.PromptRegister;
		}

		if (data.MustCall)
		{
			result.Action = CustomerExistsAction.PromptHelp;
		}

		// A blank override URL is ignored, leaving the result's URL unset.
		if (!string.IsNullOrWhiteSpace(data.OverrideLoginURL))
		{
			result.OverrideLoginURL = data.OverrideLoginURL;
		}

		result.MobileProfileExists = data.MobileProfileExists;
		result.IsMobileProfileComplete = data.IsMobileProfileComplete;

		return result;
	}
	/// <summary>
	/// Returns the provider's raw existence response without reducing it to an action.
	/// </summary>
	public async Task<CustomerExistsResponse> CustomerExists(Guid applicationId, CancellationToken cancellation)
	{
		return await this.loanApplicationProvider.CustomerExists(applicationId, cancellation);
	}

	/// <summary>
	/// Returns the provider's eligibility answer. When the customer is not eligible, it first
	/// creates a hand-off to the customer portal host with the decline page as return path and
	/// navigates there. The method still returns false to its caller afterwards.
	/// </summary>
	public async Task<bool> CheckCustomerEligibility(Model.LoanApplication application, CancellationToken cancellation)
	{
		var response = await this.loanApplicationProvider.CheckCustomerEligibility(application.ApplicationId, cancellation);

		if (!response.IsEligible)
		{
			var cpUrl = await profileService.GetCustomerPortalProductUrl();
			
			// An empty portal URL throws, while a relative one makes the Uri constructor throw, so
			// no navigation happens in either case.
			if (string.IsNullOrEmpty(cpUrl))
			{
				throw new Exception("No customer portal url was found");
			}

			// Authority keeps the host and any non-default port and drops the scheme and path.
			// That is the form the hand-off call receives.
			var uri = new Uri(cpUrl);
			var returnUrl = $"loan-application/{application.ApplicationId}/decline";
			var result = await this.handoffProvider.CreateHandOff(uri.Authority, returnUrl, cancellation);

			this.navigationManager.NavigateTo(result.HandoffUrl, forceLoad: false);
		}

		return response.IsEligible;
	}

	/// <summary>
	/// Records a sync event and then asks the provider to sync the application to its customer.
	/// </summary>
	public async Task SyncApplicationToCustomer(Model.LoanApplication application, CancellationToken cancellation)
	{
		await this.tracker.RecordEvent("sync", new { applicationId = application.ApplicationId });
		await this.loanApplicationProvider.Sync(application.ApplicationId, cancellation);
	}

	/// <summary>
	/// Aligns the session with the application's applicant. A store personnel session is never
	/// cleared on any path below. Other authenticated users are logged out when there is no
	/// applicant or no customer id, and checked against the provider when a customer id exists.
	/// </summary>
	public async Task VerifyApplicationLink(ApplicationModel applicationModel, Guid applicationId, CancellationToken cancellation)
	{
		//If no applicant is attached to the application let the encapsulating logic determine the user path
		if(applicationModel.Applicant == null)
        {
			//if the user's role is a partner or a operator, the following stetment will affect his profile and will lead to an error
			if (sessionContext.IsAuthenticated)
			{
				if (!(sessionContext.UserKind.HasValue && sessionContext.UserKind == UserKind.StorePersonnel))
				{
					await sessionContext.ClearLogin();
				}
			}
				
			return;
        }

		//If a customer is attached let's validate any existing user
		if (applicationModel.Applicant.CustomerId.HasValue)
		{
			// Access starts as false, so an unauthenticated user or a failed verification call ends
			// in the redirect below; a store personnel user keeps access without the check.
			var hasAccess = false;
			if (sessionContext.IsAuthenticated)
			{
				//if the user's role is a partner or a operator, the following stetment will affect his profile and will lead to an error
				if (!(sessionContext.UserKind.HasValue && sessionContext.UserKind == UserKind.StorePersonnel))
				{
					// Only a Flurl HTTP failure is caught. It is logged and leaves hasAccess
					// false, which leads to the logout and redirect below. Any other exception
					// propagates to Load.
					try
					{
						hasAccess = await this.loanApplicationProvider.VerifyApplicationAccess(applicationId, cancellation);
					}
					catch (Flurl.Http.FlurlHttpException ex)
					{
						var status = ex.Call.HttpResponseMessage.StatusCode;
						if (status == System.Net.HttpStatusCode.Unauthorized)
						{
							Console.WriteLine("unauthorized user: clearing sessions and logging out");
						}
						else
						{
							Console.WriteLine("error verifying user: clearing sessions and logging out");
						}
					}
				}
				else
				{
					hasAccess = true;
				}
			}

			// The portal URL is fetched before the login is cleared. Navigation then goes to the
			// portal's login path.
			if (!hasAccess)
			{
				var cpUrl = await profileService.GetCustomerPortalProductUrl();
				await sessionContext.ClearLogin();

				navigationManager.NavigateTo($"{cpUrl}/login", forceLoad: false);
			}
		}
		//If the customerId was not found on the application let's make sure the session is cleared to allow for the user to register/login
		else
		{
			if (sessionContext.IsAuthenticated)
			{
				//if the user's role is a partner or a operator, the following stetment will affect his profile and will lead to an error
				if (!(sessionContext.UserKind.HasValue && sessionContext.UserKind == UserKind.StorePersonnel))
				{
					await sessionContext.ClearLogin();
				}
			}
		}
	}

	/// <summary>
	/// Submits pre-qualification data. On an error response, it navigates to the portal's error
	/// path instead of throwing, so the caller carries on after this returns.
	/// </summary>
	public async Task PreQualInitialSubmit(Guid applicationId, CancellationToken cancellation)
	{
		var responseData = await this.loanApplicationProvider.PreQualInitialSubmit(applicationId, cancellation);
		if (responseData.IsError)
		{
			var cpUrl = await profileService.GetCustomerPortalProductUrl();
			this.navigationManager.NavigateTo($"{cpUrl}/error", forceLoad: false);
		}
	}

	/// <summary>
	/// Returns the provider's answer on whether pre-qualification data was already submitted.
	/// </summary>
	public async Task<bool> CheckIfPreQualificationDataExists(Guid applicationId, CancellationToken cancellation)
	{
		return await this.loanApplicationProvider.HasPreQualDataSubmitted(applicationId, cancellation);
	}

	/// <summary>
	/// A default provider result, such as 0 from a non-nullable id, comes back as null, so callers
	/// only need to test for null.
	/// </summary>
	public async Task<uint?> CheckForRefinanceLoan(Guid applicationId, CancellationToken cancellation)
	{
		var result = await this.loanApplicationProvider.CheckForRefinanceLoan(applicationId, cancellation);
		return result == default ? null : result;
	}

	/// <summary>
	/// Returns the application status from the provider. This call takes no cancellation token.
	/// </summary>
	public async Task<ApplicationStatus> GetApplicationStatus(Guid applicationId)
	{
		return await this.loanApplicationProvider.GetApplicationStatus(applicationId);
	}
	
	/// <summary>
	/// Sends an SMS with the application's portal link. It loads the application, builds the link
	/// from the portal URL and the application's access path, and strips the phone number to
	/// digits. It adds the store phone and partner name, fixes the language, and hands the request
	/// to the provider. A missing or failed application, or a failed send, ends quietly without an
	/// exception.
	/// </summary>
	public async Task SendLoanApplicationLink(Guid applicationId, string phoneNumber, CancellationToken cancellation)
	{
		// Get loan application
		var retailPortalLoanApplication = await this.loanApplicationProvider.GetApplication(applicationId);
		if (retailPortalLoanApplication is null || retailPortalLoanApplication.IsError == true)
		{
			return;
		}

		// Get cp url
		var cpUrl = await this.profileService.GetCustomerPortalProductUrl();
		cpUrl = (cpUrl != null && !cpUrl.StartsWith("https://") ? "https://" : string.Empty) + cpUrl;
		var loanStatusUrl = cpUrl + retailPortalLoanApplication.CustomerPortalAccessUri;

		// Construct SMS
		var sendMessageRequest = new SendMessageRequestModel();
		sendMessageRequest.ApplicationID = applicationId;

		// Replace any non-numeric chars in the phone number
		var formattedPhoneNumber = Regex.Replace(phoneNumber, "[^0-9]+", string.Empty);
		sendMessageRequest.PhoneNumber = formattedPhoneNumber;

		// Get store info
		var userLocation = await this.loanApplicationProvider.GetUserLocationInfo();
		// The phone of the first location item is used. With no items it is null, and the message
		// then ends with "Call " followed by nothing.
		var storePhoneNumber = userLocation?.Items?.FirstOrDefault()?.Phone ?? null;
		
		// Get vendor name
		var vendorInfo = await this.loanApplicationProvider.GetPartnerInfo();
		// Items must be non-null. When it has no entry or the first entry's name is null, a fixed
		// default name is used.
		var vendorName = vendorInfo.Items.FirstOrDefault()?.CompanyName ?? "Zenlaria LMS";

		sendMessageRequest.Type = MessageTriggerCategory.Business;
		sendMessageRequest.GroupType = SbtGroupType.SalesAssociate;
		// The language is fixed to English just before the switch, so the English message is
		// always chosen.
		sendMessageRequest.PreferredLangId = (int)LanguageCode.English;

		switch (sendMessageRequest.PreferredLangId)
		{
			case (int)LanguageCode.English:				
				sendMessageRequest.Message = $"Tap the link to complete your {vendorName} loan application." 
					+ Environment.NewLine + loanStatusUrl + Environment.NewLine + $"Call {storePhoneNumber}";
				break;

			case (int)LanguageCode.Spanish:				
				sendMessageRequest.Message = $"Toca el enlace para completar tu solicitud de {vendorName}." 
					+ Environment.NewLine + loanStatusUrl + Environment.NewLine + $"Llama al {storePhoneNumber}";
				break;
		}

		// A failed send is only logged. The caller is not told.
		var res = await this.loanApplicationProvider.SendMessageWithLoanApplicationLink(sendMessageRequest);
		if (!res.Result)
		{
			Console.WriteLine(res.ErrorMessage);		
		}
	}

	/// <summary>
	/// Builds one section's screen model. The data is mapped from the given model every time, even
	/// for a hidden section. The helper, built from the section's strings, shared configuration and
	/// its consent configuration, decides visibility. A hidden section gets a default (null)
	/// configuration, which is why Load checks Configuration before use. A visible section loads
	/// its configuration through the mapper, passing a default token rather than the caller's.
	/// </summary>
	private async Task<LoanApplicationSection<TSectionData, TSectionConfiguration>> LoadSection<TSectionData, TSectionConfiguration>(
		Guid applicationId,
		ApplicationConfiguration configurationModel,
		ApplicationIntegratedConsentConfigurationModel[] consentConfigurations,
		ApplicationModel applicationModel,
		ApplicationSectionType sectionType,
		IStringLocalizer strings,
		Func<ConfigurationLoadingHelper, CancellationToken, Task<TSectionConfiguration>> loadConfiguration,
		Func<ApplicationModel, TSectionData> loadSection)
	{
		var section = loadSection(applicationModel);
		// The first consent configuration for this section type is used. With none, the helper
		// receives null.
		var consentConfiguration = consentConfigurations.FirstOrDefault(consent => consent.Section == sectionType);

		var loadingHelper = new ConfigurationLoadingHelper(strings, sectionType, configurationModel, consentConfiguration, applicationId, sessionContext);
		if (loadingHelper.IsVisible == false)
		{
			return new LoanApplicationSection<TSectionData, TSectionConfiguration>(section, Configuration: default);
		}

		var configuration = await loadConfiguration(loadingHelper, default);
		return new LoanApplicationSection<TSectionData, TSectionConfiguration>(section, configuration);
	}

	/// <summary>
	/// Converts the model's vehicles into row data, sorted by Year from newest to oldest. For
	/// example, 2015 and 2020 put 2020 first. A null model or vehicle list gives an empty list,
	/// never null. Each call creates new TempIds and resets CustomerVehicleId and
	/// NoLongerOwnThisVehicle.
	/// </summary>
	private List<VehiclePropertySectionData> GetUserVehicles(ApplicationModel applicationModelV1)
	{

		// Coverage values at or below NotAvailable are clamped up to NotAvailable. Null consent
		// ids become an empty array, so the flattening in SaveSelectedConsents never meets null
		// for rows built here.
		return applicationModelV1?.VehicleProperties?.Select(x => new VehiclePropertySectionData()
		{
			CustomerVehicleId = null,
			Year = x.Year,
			Make = x.Make,
			Model = x.Model,
			Vin = x.Vin,
			AmountOwed = x.AmountOwed,
			SecureLoanWithVehicle = x.SecureLoanWithVehicle,
			NoLongerOwnThisVehicle = false,
			InsuranceCoverageType = x.InsuranceCoverageType > InsuranceCoverageType.NotAvailable ? x.InsuranceCoverageType : InsuranceCoverageType.NotAvailable,
			Mileage = x.Mileage,
			Exempt = x.Exempt,
			LocalId = x.LocalId,
			TempId = Guid.NewGuid(),
			Color = x.Color,
			SelectedConsentDocumentIds = x.SelectedConsentDocumentIds ?? Array.Empty<uint>(),
			TagCounty = x.TagCounty,
			TagNumber = x.TagNumber,
			TagStateId = x.TagStateId,
			TitleNumber = x.TitleNumber,
			VehicleType = x.VehicleType

		})?.OrderByDescending(x => x.Year)?.ToList() ?? new List<VehiclePropertySectionData>();
	}
}
