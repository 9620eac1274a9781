/*
 * Registers one FluentValidation validator for each application-section data type in the
 * dependency-injection container. It also registers a transient FluentValidationContext for each
 * of those types. A flag chooses between the real validators and a NoopTestValidator for every
 * section, so tests can resolve the same services without real validation rules. Every
 * registration goes through RegisterValidator, so both registrations for each type stay paired.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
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
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

namespace Zenlaria.Lms.App.LoanApplication.UI
{
    public static class Services_Extensions
	{
		/// <summary>
		/// Twelve section types are registered. Calling this twice adds duplicate descriptors, and
		/// the container then resolves the last one registered for each IValidator&lt;T&gt;.
		/// </summary>
		public static void AddValidators(this IServiceCollection services, bool forTesting = false)
		{
			RegisterValidator<GeneralSectionData, GeneralSectionDataValidator>(services, forTesting);
			RegisterValidator<AddressSectionData, AddressSectionDataValidator>(services, forTesting);
			RegisterValidator<IncomeSectionData, IncomeSectionDataValidator>(services, forTesting);
			RegisterValidator<BankSectionData, BankSectionDataValidator>(services, forTesting);
			RegisterValidator<IdentificationSectionData, IdentificationSectionDataValidator>(services, forTesting);
			RegisterValidator<SupplementalSectionData, SupplementalSectionValidator>(services, forTesting);
			RegisterValidator<LoanRequestSectionData, LoanRequestSectionValidator>(services, forTesting);
			RegisterValidator<StoreSelectionSectionData, StoreSelectionSectionValidator>(services, forTesting);
			RegisterValidator<PersonalPropertySectionData, PersonalPropertySectionValidator>(services, forTesting);
			RegisterValidator<VehiclePropertySectionData, VehiclePropertySectionValidator>(services, forTesting);
			RegisterValidator<PreQualSectionData, PreQualSectionValidator>(services, forTesting);
			RegisterValidator<LoanApplicationLinkSectionData, LoanApplicationLinkSectionValidator>(services, forTesting);
		}

		/// <summary>
		/// Holds the per-type registration rule. The validator is a singleton, so one instance is
		/// shared by every consumer for the container's lifetime and must hold no per-request
		/// state.
		/// </summary>
		private static void RegisterValidator<TModelType, ValidatorType>(this IServiceCollection services, bool forTesting)
			where ValidatorType : class, IValidator<TModelType>
		{
			// With forTesting true, IValidator<TModelType> resolves to
			// NoopTestValidator<TModelType>, and ValidatorType is never registered.
			if (forTesting)
			{
				services.AddSingleton<IValidator<TModelType>, NoopTestValidator<TModelType>>();
			}
			else
			{
				services.AddSingleton<IValidator<TModelType>, ValidatorType>();
			}
			// The context is registered regardless of forTesting, and each resolution yields a new
			// instance.
			services.AddTransient<FluentValidationContext<TModelType>>();
		}
	}
}
