/*
 * Renders the address step of a loan application and writes what the user enters into the address
 * data of either the primary borrower or the coborrower. When the prequalification step has been
 * submitted, initialisation first copies its state of residence into that data and can lock the
 * state field. The form is wrapped in a SectionEditForm, which reports its busy state back through
 * BusyChanged and calls OnAfterApplicationUpdate after an update. For the Address section, that
 * handler syncs the application to the customer, may run an eligibility check that cancels
 * navigation, and then runs template scripts. With more than one borrower, Yes/No buttons either
 * copy the primary borrower's address into the coborrower's data or clear it.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.AddressSection;

public class AddressSectionComponent : ComponentBase
{
	/// <summary>
	/// Mirrors the busy flag reported by the edit form through BusyChanged; while it is true, every
	/// input in the section is rendered disabled.
	/// </summary>
	private bool isBusy;

	/// <summary>
	/// Tracks the last Yes/No choice so the two buttons can swap their blue and gray backgrounds;
	/// it starts false, so "No" shows as selected before any click.
	/// </summary>
	private bool isSame;

	/// <summary>
	/// Set once during initialisation, and only when the submitted prequalification gave a
	/// non-blank state; it keeps the state select locked even after the form stops being busy.
	/// </summary>
	private bool hasStateFromPrequal;

	[Parameter]
	public Model.LoanApplication Application { get; set; }

	[CascadingParameter]
	private SectionNavigationContext NavigationContext { get; set; }

	[Inject]
	private LoanApplicationService LoanApplicationService { get; set; }

	[Inject]
	private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

	[Inject]
	private IStringLocalizer<AddressSectionStrings> AddressSectionStrings { get; set; }

	/// <summary>
	/// The state select alone uses this instead of isBusy, so a state taken from prequalification
	/// cannot be edited.
	/// </summary>
	private bool DisableState => isBusy || hasStateFromPrequal;

	private string MaskPattern
	{
		get
		{
			// GetValueOrDefault treats a null setting as false, so the phone format is used only
			// when the setting is explicitly true.
			if (!Configuration.UseUsaPhoneFormat.GetValueOrDefault())
			{
				return "************************";
			}
			return "(000) 000-0000";
		}
	}

	/// <summary>
	/// Every field configuration comes from the primary borrower's address section, even when the
	/// values are written to the coborrower's data.
	/// </summary>
	private AddressSectionConfiguration Configuration => Application.AddressSection.Configuration;

	private AddressSectionData Data
	{
		get
		{
			// Any borrower count other than 1, including 0, routes reads and writes to the
			// coborrower's address data; all bindings, SameAsBorrower and initialisation go
			// through this property.
			if (Application.NumberOfBorrowers != 1)
			{
				return Application.CoborrowerApplication.AddressSection.Data;
			}
			return Application.AddressSection.Data;
		}
	}

	protected override async Task OnInitializedAsync()
	{
		// The prequalification state is copied only after that step has been submitted; the
		// assignment happens even when the value is blank, so a blank value still replaces any
		// existing state.
		if (Application.PreQualificationSection.Data.HasBeenSubmitted)
		{
			Data.State = Application.PreQualificationSection.Data.StateResidenceId;
			// A whitespace-only or null state leaves the field editable, so the user can still
			// pick a state themselves.
			hasStateFromPrequal = !string.IsNullOrWhiteSpace(Data.State);
		}
		await base.OnInitializedAsync();
	}

	/// <summary>
	/// Wired to the edit form's IsBusyChanged callback; because the callback is created with this
	/// component as receiver, the component re-renders after each change.
	/// </summary>
	private void BusyChanged(bool newBusy)
	{
		isBusy = newBusy;
	}

	private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
	{
		// The edit form can report updates for other section types; only the Address section
		// triggers the sync, eligibility check and scripts below.
		if (applicationSectionDetails.ApplicationSectionType != ApplicationSectionType.Address)
		{
			return;
		}
		// The sync is awaited before the eligibility check, so the check runs against customer
		// data that already includes the new address.
		await LoanApplicationService.SyncApplicationToCustomer(Application, CancellationToken.None);
		// The eligibility check runs here only when there is no store selection configuration.
		if (Application.StoreSelectionSection.Configuration == null)
		{
			bool flag = await LoanApplicationService.CheckCustomerEligibility(Application, CancellationToken.None);
			// A failed check sets CancelNavigation on the shared details object, which the caller
			// reads to keep the user on this section; a passed check clears it.
			applicationSectionDetails.CancelNavigation = !flag;
		}
		// The scripts run after every Address update, whether or not navigation was cancelled, and
		// receive this section's index and whether it is the last section.
		await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection, Application.ApplicationId, NavigationContext.GetSectionIndex(ApplicationSectionType.Address), NavigationContext.Application);
	}

	/// <summary>
	/// Reached only from the Yes/No buttons, which render only when there is more than one
	/// borrower, so Data is then the coborrower's data and the copy source is the primary
	/// borrower's.
	/// </summary>
	private void SameAsBorrower(bool isSame)
	{
		this.isSame = isSame;
		if (isSame)
		{
			// Fields are copied one by one; a field added to AddressSectionData must also be added
			// here and in the reset branch below, or it will be left unchanged.
			Data.Address = Application.AddressSection.Data.Address;
			Data.Address2 = Application.AddressSection.Data.Address2;
			Data.AddressTypeId = Application.AddressSection.Data.AddressTypeId;
			Data.City = Application.AddressSection.Data.City;
			Data.LengthMonths = Application.AddressSection.Data.LengthMonths;
			Data.LengthYears = Application.AddressSection.Data.LengthYears;
			Data.LocalId = Application.AddressSection.Data.LocalId;
			Data.MonthlyPayment = Application.AddressSection.Data.MonthlyPayment;
			Data.MortgageLandlordName = Application.AddressSection.Data.MortgageLandlordName;
			Data.MortgageLandlordPhone = Application.AddressSection.Data.MortgageLandlordPhone;
			Data.Ownership = Application.AddressSection.Data.Ownership;
			// Consent selections are never copied, so the coborrower has to pick the consent
			// documents again in both branches.
			Data.SelectedConsentDocumentIds = null;
			Data.State = Application.AddressSection.Data.State;
			Data.Zip = Application.AddressSection.Data.Zip;
		}
		else
		{
			Data.Address = null;
			Data.Address2 = null;
			Data.AddressTypeId = null;
			Data.City = null;
			Data.LengthMonths = null;
			Data.LengthYears = null;
			Data.LocalId = null;
			Data.MonthlyPayment = null;
			Data.MortgageLandlordName = null;
			Data.MortgageLandlordPhone = null;
			// Ownership is not cleared to null but reset to Own, which is therefore what the
			// select shows after choosing "No".
			Data.Ownership = OwnershipType.Own;
			Data.SelectedConsentDocumentIds = null;
			Data.State = null;
			Data.Zip = null;
		}
	}

	/// <summary>
	/// Blazor uses the sequence numbers passed to each builder call to match frames between
	/// renders; they are fixed and increase through the code, and any new call needs its own unused
	/// number placed in order.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SectionEditForm<AddressSectionData, AddressSectionConfiguration>>(0);
		builder.AddComponentParameter(1, "SectionType", ApplicationSectionType.Address);
		builder.AddComponentParameter(2, "SectionTitle", Configuration.Title);
		builder.AddComponentParameter(3, "SectionData", Data);
		builder.AddComponentParameter(4, "SectionConfiguration", Configuration);
		builder.AddComponentParameter(5, "IsBusyChanged", EventCallback.Factory.Create<bool>(this, BusyChanged));
		builder.AddComponentParameter(6, "AfterApplicationUpdate", EventCallback.Factory.Create<ApplicationSectionDetails>(this, OnAfterApplicationUpdate));
		builder.AddComponentParameter(7, "id", "address-section-form");
		// The child content is the method group BuildSectionContent, so the edit form renders this
		// component's fields inside itself and they read the current Data and flags on every
		// render.
		builder.AddComponentParameter(8, "ChildContent", (RenderFragment)BuildSectionContent);
		builder.CloseComponent();
	}

	private void BuildSectionContent(RenderTreeBuilder builder)
	{
		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "container");

		// The Yes/No choice appears only with two or more borrowers, matching the Data property,
		// which then points to the coborrower.
		if (Application.NumberOfBorrowers > 1)
		{
			builder.OpenElement(11, "div");
			builder.AddAttribute(12, "class", "col-auto");
			builder.AddMarkupContent(13, "<b>Same as Borrower's </b>\r\n\t\t\t");
			builder.OpenElement(14, "button");
			builder.AddAttribute(15, "type", "button");
			builder.AddAttribute(16, "class", "btn btn-primary");
			// The two styles are complementary: with isSame true, Yes is blue and No is gray, and
			// the reverse when it is false.
			builder.AddAttribute(17, "style", "background-color:" + (isSame ? "blue" : "gray"));
			builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SameAsBorrower(true)));
			builder.AddContent(19, "Yes");
			builder.CloseElement();
			builder.AddMarkupContent(20, "\r\n\t\t\t");
			builder.OpenElement(21, "button");
			builder.AddAttribute(22, "type", "button");
			builder.AddAttribute(23, "class", "btn btn-primary");
			builder.AddAttribute(24, "style", "background-color:" + (isSame ? "gray" : "blue"));
			builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SameAsBorrower(false)));
			builder.AddContent(26, "No");
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "row row-cols-1 row-cols-lg-4");
		// Each input gets a Value, ValueChanged and ValueExpression trio for two-way binding, with
		// the same expression passed as ValidationFor so validation messages attach to the
		// matching Data property.
		builder.OpenComponent<FormInputSelect<OptionItem, uint?>>(29);
		builder.AddComponentParameter(30, "Id", "address-type");
		builder.AddComponentParameter(31, "FieldConfiguration", Configuration.AddressTypeId);
		builder.AddComponentParameter(32, "ValidationFor", (Expression<Func<uint?>>)(() => Data.AddressTypeId));
		builder.AddComponentParameter(33, "IsDisabled", isBusy);
		builder.AddComponentParameter(34, "Value", Data.AddressTypeId);
		// The setter lambdas go through Data, so an edit lands in whichever borrower's data the
		// property picks at the moment the change fires.
		builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<uint?>(this, value => Data.AddressTypeId = value));
		builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<uint?>>)(() => Data.AddressTypeId));
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(37, "\r\n\r\n\t\t");
		builder.OpenElement(38, "div");
		builder.AddAttribute(39, "class", "row row-cols-1 row-cols-lg-4");
		builder.OpenComponent<FormInputText>(40);
		builder.AddComponentParameter(41, "Id", "address");
		builder.AddComponentParameter(42, "FieldConfiguration", Configuration.Address);
		builder.AddComponentParameter(43, "ValidationFor", (Expression<Func<string>>)(() => Data.Address));
		builder.AddComponentParameter(44, "IsDisabled", isBusy);
		builder.AddComponentParameter(45, "Value", Data.Address);
		builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.Address = value));
		builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => Data.Address));
		builder.CloseComponent();
		builder.AddMarkupContent(48, "\r\n\t\t\t");
		builder.OpenComponent<FormInputText>(49);
		builder.AddComponentParameter(50, "Id", "address2");
		builder.AddComponentParameter(51, "FieldConfiguration", Configuration.Address2);
		builder.AddComponentParameter(52, "ValidationFor", (Expression<Func<string>>)(() => Data.Address2));
		builder.AddComponentParameter(53, "IsDisabled", isBusy);
		builder.AddComponentParameter(54, "Value", Data.Address2);
		builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.Address2 = value));
		builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<string>>)(() => Data.Address2));
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(57, "\r\n\r\n\t\t");
		builder.OpenElement(58, "div");
		builder.AddAttribute(59, "class", "row row-cols-1 row-cols-lg-4");
		builder.OpenComponent<FormInputText>(60);
		builder.AddComponentParameter(61, "Id", "city");
		builder.AddComponentParameter(62, "FieldConfiguration", Configuration.City);
		builder.AddComponentParameter(63, "ValidationFor", (Expression<Func<string>>)(() => Data.City));
		builder.AddComponentParameter(64, "IsDisabled", isBusy);
		builder.AddComponentParameter(65, "Value", Data.City);
		builder.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.City = value));
		builder.AddComponentParameter(67, "ValueExpression", (Expression<Func<string>>)(() => Data.City));
		builder.CloseComponent();
		builder.AddMarkupContent(68, "\r\n\t\t\t");
		builder.OpenComponent<FormInputSelect<State, string>>(69);
		builder.AddComponentParameter(70, "Id", "state");
		builder.AddComponentParameter(71, "FieldConfiguration", Configuration.State);
		builder.AddComponentParameter(72, "ValidationFor", (Expression<Func<string>>)(() => Data.State));
		// Unlike the other inputs, the state select uses DisableState, so it stays disabled after
		// the busy state ends when the state came from prequalification.
		builder.AddComponentParameter(73, "IsDisabled", DisableState);
		builder.AddComponentParameter(74, "Value", Data.State);
		builder.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.State = value));
		builder.AddComponentParameter(76, "ValueExpression", (Expression<Func<string>>)(() => Data.State));
		builder.CloseComponent();
		builder.AddMarkupContent(77, "\r\n\t\t\t");
		builder.OpenComponent<FormInputText>(78);
		builder.AddComponentParameter(79, "Id", "zip");
		builder.AddComponentParameter(80, "FieldConfiguration", Configuration.Zip);
		builder.AddComponentParameter(81, "ValidationFor", (Expression<Func<string>>)(() => Data.Zip));
		builder.AddComponentParameter(82, "IsDisabled", isBusy);
		builder.AddComponentParameter(83, "Value", Data.Zip);
		builder.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.Zip = value));
		builder.AddComponentParameter(85, "ValueExpression", (Expression<Func<string>>)(() => Data.Zip));
		builder.CloseComponent();
		builder.CloseElement();

		// Static markup between the rows, including an empty full-width row, is emitted as raw
		// markup and has no bindings.
		builder.AddMarkupContent(86, "\r\n\r\n\t\t<div class=\"row row-cols-1\"></div>\r\n\r\n\t\t");
		builder.OpenElement(87, "div");
		builder.AddAttribute(88, "class", "row row-cols-1 row-cols-lg-4");
		builder.OpenComponent<FormInputSelect<EnumOption<OwnershipType>, OwnershipType>>(89);
		builder.AddComponentParameter(90, "Id", "ownership");
		builder.AddComponentParameter(91, "FieldConfiguration", Configuration.Ownership);
		builder.AddComponentParameter(92, "ValidationFor", (Expression<Func<OwnershipType>>)(() => Data.Ownership));
		builder.AddComponentParameter(93, "IsDisabled", isBusy);
		builder.AddComponentParameter(94, "Value", Data.Ownership);
		builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<OwnershipType>(this, value => Data.Ownership = value));
		builder.AddComponentParameter(96, "ValueExpression", (Expression<Func<OwnershipType>>)(() => Data.Ownership));
		builder.CloseComponent();
		builder.AddMarkupContent(97, "\r\n\t\t\t");
		builder.OpenComponent<FormCurrencyInput>(98);
		builder.AddComponentParameter(99, "Id", "monthlyPayment");
		builder.AddComponentParameter(100, "FieldConfiguration", Configuration.MonthlyPayment);
		builder.AddComponentParameter(101, "ValidationFor", (Expression<Func<decimal?>>)(() => Data.MonthlyPayment));
		builder.AddComponentParameter(102, "IsDisabled", isBusy);
		builder.AddComponentParameter(103, "Value", Data.MonthlyPayment);
		builder.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Data.MonthlyPayment = value));
		builder.AddComponentParameter(105, "ValueExpression", (Expression<Func<decimal?>>)(() => Data.MonthlyPayment));
		builder.CloseComponent();
		builder.CloseElement();

		// The shared "length lived here" label is shown when at least one of the years and months
		// fields is not hidden, and is left out only when both are hidden.
		if (Configuration.LengthYears.Visibility != ApplicationFieldVisibility.Hidden
			|| Configuration.LengthMonths.Visibility != ApplicationFieldVisibility.Hidden)
		{
			builder.OpenElement(106, "label");
			builder.AddAttribute(107, "class", "form-label");
			builder.AddContent(108, AddressSectionStrings["LengthLivedHere"].Value);
			builder.CloseElement();
		}

		builder.OpenElement(109, "div");
		builder.AddAttribute(110, "class", "row row-cols-1 row-cols-lg-4");
		// Years and months are separate nullable unsigned fields; nothing here combines them or
		// checks that months stay below twelve.
		builder.OpenComponent<FormNumberInput>(111);
		builder.AddComponentParameter(112, "Id", "lengthLivedThereYears");
		builder.AddComponentParameter(113, "FieldConfiguration", Configuration.LengthYears);
		builder.AddComponentParameter(114, "ValidationFor", (Expression<Func<uint?>>)(() => Data.LengthYears));
		builder.AddComponentParameter(115, "IsDisabled", isBusy);
		builder.AddComponentParameter(116, "Value", Data.LengthYears);
		builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<uint?>(this, value => Data.LengthYears = value));
		builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<uint?>>)(() => Data.LengthYears));
		builder.CloseComponent();
		builder.AddMarkupContent(119, "\r\n\t\t\t");
		builder.OpenComponent<FormNumberInput>(120);
		builder.AddComponentParameter(121, "Id", "lengthLivedThereMonths");
		builder.AddComponentParameter(122, "FieldConfiguration", Configuration.LengthMonths);
		builder.AddComponentParameter(123, "ValidationFor", (Expression<Func<uint?>>)(() => Data.LengthMonths));
		builder.AddComponentParameter(124, "IsDisabled", isBusy);
		builder.AddComponentParameter(125, "Value", Data.LengthMonths);
		builder.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<uint?>(this, value => Data.LengthMonths = value));
		builder.AddComponentParameter(127, "ValueExpression", (Expression<Func<uint?>>)(() => Data.LengthMonths));
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(128, "\r\n\r\n\t\t");
		builder.OpenElement(129, "div");
		builder.AddAttribute(130, "class", "row row-cols-1 row-cols-lg-4");
		builder.OpenComponent<FormInputText>(131);
		builder.AddComponentParameter(132, "Id", "mortgageLandlordName");
		builder.AddComponentParameter(133, "FieldConfiguration", Configuration.MortgageLandlordName);
		builder.AddComponentParameter(134, "ValidationFor", (Expression<Func<string>>)(() => Data.MortgageLandlordName));
		builder.AddComponentParameter(135, "IsDisabled", isBusy);
		builder.AddComponentParameter(136, "Value", Data.MortgageLandlordName);
		builder.AddComponentParameter(137, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.MortgageLandlordName = value));
		builder.AddComponentParameter(138, "ValueExpression", (Expression<Func<string>>)(() => Data.MortgageLandlordName));
		builder.CloseComponent();
		builder.AddMarkupContent(139, "\r\n\t\t\t");
		// The landlord phone uses a masked input whose mask depends on the phone format setting,
		// while the placeholder text stays the same in both cases.
		builder.OpenComponent<PatternMaskedFormInputText>(140);
		builder.AddComponentParameter(141, "Id", "mortgageCoLandlordPhone");
		builder.AddComponentParameter(142, "FieldConfiguration", Configuration.MortgageLandlordPhone);
		builder.AddComponentParameter(143, "ValidationFor", (Expression<Func<string>>)(() => Data.MortgageLandlordPhone));
		builder.AddComponentParameter(144, "MaskPattern", MaskPattern);
		builder.AddComponentParameter(145, "Placeholder", "(###) ###-####");
		builder.AddComponentParameter(146, "PhoneSymbolsOnly", true);
		builder.AddComponentParameter(147, "IsDisabled", isBusy);
		builder.AddComponentParameter(148, "Value", Data.MortgageLandlordPhone);
		builder.AddComponentParameter(149, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.MortgageLandlordPhone = value));
		builder.AddComponentParameter(150, "ValueExpression", (Expression<Func<string>>)(() => Data.MortgageLandlordPhone));
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(151, "\r\n\r\n\t\t");
		builder.OpenElement(152, "div");
		builder.AddAttribute(153, "class", "row row-cols-1");
		builder.OpenElement(154, "div");
		builder.AddAttribute(155, "class", "col");
		// Consent documents and their title come from the configuration, and the selected ids are
		// bound to the data as an array, which SameAsBorrower sets to null in both branches.
		builder.OpenComponent<ConsentDocumentList>(156);
		builder.AddComponentParameter(157, "Documents", Configuration.ConsentDocuments);
		builder.AddComponentParameter(158, "Title", Configuration.ConsentsTitle);
		builder.AddComponentParameter(159, "ValidationFor", (Expression<Func<uint[]>>)(() => Data.SelectedConsentDocumentIds));
		builder.AddComponentParameter(160, "IsDisabled", isBusy);
		builder.AddComponentParameter(161, "SelectedDocumentIds", Data.SelectedConsentDocumentIds);
		builder.AddComponentParameter(162, "SelectedDocumentIdsChanged", EventCallback.Factory.Create<uint[]>(this, value => Data.SelectedConsentDocumentIds = value));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Closes the outer container div opened at the top of the child content, after the consent
		// row's two inner divs have been closed.
		builder.CloseElement();
	}
}
