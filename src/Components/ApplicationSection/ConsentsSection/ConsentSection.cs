/*
 * Renders the consents and disclosures step of the loan application as a Blazor component whose
 * markup is built by hand in BuildRenderTree. Consent documents are fetched when the shared
 * SectionNavigationContext shows this section, either at initialization or through its
 * CurrentSectionChanged event, and CheckDocumentsComplete then decides whether Submit is enabled.
 * Clicking a document navigates to its signing URL with return and error addresses appended.
 * Submit runs template scripts, saves and syncs the application, then opens the completion page.
 * Add Applicant saves the consents and sends the user back to the general section.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.ConsentsSection
{
	public class ConsentSection : ComponentBase, IDisposable
	{
		[Parameter]
		public Model.LoanApplication Application { get; set; }

		/// <summary>
		/// Gates rendering of the section body; it becomes true only after documents have been
		/// loaded for this section at least once.
		/// </summary>
		private bool isInitialized = false;

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		[Inject]
		private Navigation Navigation { get; set; }

		[Inject]
		private IStringLocalizer<ConsentSectionStrings> ConsentSectionStrings { get; set; }

		[CascadingParameter]
		private SectionNavigationContext NavigationContext { get; set; }
		
		[Inject]
		private LoanApplicationProvider LoanApplicationProvider { get; set; }
		
		[Inject]
		private LoanApplicationService LoanApplicationService { get; set; }

		[Inject]
		private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

		[Inject]
		private SessionContext SessionContext { get; set; }

		[Inject]
		private IJSRuntime JS { get; set; }

		/// <summary>
		/// Starts empty rather than null, so the Count, Any and foreach calls never see null.
		/// </summary>
		private PrintChainConsentDocumentModel[] documents = Array.Empty<PrintChainConsentDocumentModel>();
		/// <summary>
		/// Starts true, so Submit stays disabled until CheckDocumentsComplete has looked at the
		/// loaded documents.
		/// </summary>
		private bool isDisabled = true;
		private bool showSignBeforeContinueMessage = false;
		/// <summary>
		/// Set while a navigation or save is in progress to disable the buttons; it is reset only
		/// when that action throws.
		/// </summary>
		private bool isBusy = false;

		public void Dispose()
		{
			// Unsubscribes so the shared context stops invoking the handler, and its
			// StateHasChanged calls, on this component after it is removed.
			NavigationContext.CurrentSectionChanged -= OnCurrentSectionChanged;
		}

		protected override async Task OnInitializedAsync()
		{
			// Subscribes before the section check, so later switches to this section still load
			// documents even when the component starts on another section.
			NavigationContext.CurrentSectionChanged += OnCurrentSectionChanged;

			// Documents are fetched only while this section is active; otherwise loading waits for
			// OnCurrentSectionChanged.
			if (NavigationContext.CurrentSection == ApplicationSectionType.ConsentsDisclosures)
			{
				documents = await LoanApplicationProvider.GetConsentDocuments(Application.ApplicationId, CancellationToken.None);

				CheckDocumentsComplete();
				isInitialized = true;
			}

			await base.OnInitializedAsync();
		}

		void OpenDocument(PrintChainConsentDocumentModel document)
		{
			isBusy = true;

			try {
				// The return address is this section's own URI, so after signing the user comes
				// back to this section.
				var returnUrl = System.Web.HttpUtility.UrlEncode(NavigationContext.GetUriForSection(ApplicationSectionType.ConsentsDisclosures).ToString());
				// Keeps the current scheme and host but replaces the path with "error".
				var errorUrl = System.Web.HttpUtility.UrlEncode(new UriBuilder(NavigationManager.Uri) { Path = "error" }.Uri.ToString());

				// Both addresses are joined with "&", so SigningUrl is expected to already carry a
				// query string. They are URL-encoded so they survive as parameter values.
				var url = $"{document.SigningUrl}&returnurl={returnUrl}&errorurl={errorUrl}";

				// On success isBusy stays true, which keeps the buttons disabled while the browser
				// moves away.
				NavigationManager.NavigateTo(url, forceLoad: false);
			}
			catch (Exception) {
				isBusy = false;
				throw;
			}
		}

		private async Task OnAddApplicantClicked()
		{
			// The order matters. The application is saved first, then consents are stored with the
			// borrower count from before the increment, and then the count goes up. Example: with
			// a count of 1, consents are saved with 1, the count becomes 2, and the user is sent
			// to General to enter the next applicant.
			await LoanApplicationService.UpdateV2(NavigationContext.Application, CancellationToken.None, numberOfBorrowers: 1);
			await LoanApplicationService.SaveSelectedConsents(NavigationContext.Application, NavigationContext.CurrentSection, (uint)NavigationContext.Application.NumberOfBorrowers, CancellationToken.None);
            NavigationContext.Application.NumberOfBorrowers++;

            NavigationContext.MoveTo(ApplicationSectionType.General);
        }

		async Task Submit()
		{
			isBusy = true;

			try {
				// Runs the template scripts for this section's index first. The update and the
				// customer sync then follow in that order before navigation.
				await TemplateScriptsHelper.RunScripts(
					NavigationContext.IsOnLastSection,
					Application.ApplicationId,
					NavigationContext.GetSectionIndex(ApplicationSectionType.ConsentsDisclosures),
					NavigationContext.Application);

				await LoanApplicationService.UpdateV2(NavigationContext.Application, CancellationToken.None, numberOfBorrowers: 1);
				await LoanApplicationService.SyncApplicationToCustomer(NavigationContext.Application, CancellationToken.None);

				// When the session flag is on, this tells the page's cdApi script that the context
				// is now SAVE_APPLICATION.
				if (SessionContext.BiocatchEnabled)
				{
					await JS.InvokeVoidAsync("cdApi.changeContext", "SAVE_APPLICATION");
				}

				Navigation.OpenApplicationComplete(NavigationContext.Application.ApplicationId);
			}
			catch (Exception) {
				isBusy = false;
				throw;
			}
		}

		/// <summary>
		/// This handler runs outside Blazor's own UI event handling, so each branch calls
		/// StateHasChanged itself to rerender.
		/// </summary>
		private async void OnCurrentSectionChanged(object sender, SectionNavigationChangedEventArgs ev)
		{
			// Entering the section reloads the documents every time, so the sign dates shown come
			// from a fresh fetch.
			if (ev.NewSectionType == ApplicationSectionType.ConsentsDisclosures)
			{
				documents = await LoanApplicationProvider.GetConsentDocuments(Application.ApplicationId, CancellationToken.None);
								
				CheckDocumentsComplete();
				isInitialized = true;

				StateHasChanged();
			}
			else if (ev.OldSelectionType == ApplicationSectionType.ConsentsDisclosures)
			{
				StateHasChanged();
			}
		}

		/// <summary>
		/// isDisabled ends up true if any document lacks a SignDate, and false when all are signed
		/// or the list is empty. Example: with three documents where the second is unsigned, the
		/// loop stops at the second and Submit stays disabled. An empty list enables Submit.
		/// </summary>
		void CheckDocumentsComplete()
		{
			if (documents.Count() > 0)
			{
				foreach (var item in documents)
				{
					if (item.SignDate == null)
					{
						isDisabled = true;
						return;
					}
					else
					{
						isDisabled = false;
					}
				}
			}
			else
			{
				isDisabled = false;
				return;
			}
		}

		/// <summary>
		/// Sequence numbers are fixed per source position, including those reused inside the
		/// document loop, so Blazor's diff can match elements between renders. Do not compute them
		/// at runtime.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The heading is drawn before the early return, so the section title and index show
			// even when another section is active.
			builder.OpenComponent<SectionHeading>(0);
			builder.AddComponentParameter(1, "Title", (string)Application.ConsentSectionTitle);
			builder.AddComponentParameter(2, "Index", NavigationContext.GetSectionIndex(ApplicationSectionType.ConsentsDisclosures));
			builder.CloseComponent();

			if (!isInitialized || NavigationContext.CurrentSection != ApplicationSectionType.ConsentsDisclosures)
			{
				return;
			}

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "consent-document-section");

			if (!documents.Any())
			{
				builder.OpenElement(5, "div");
				builder.AddAttribute(6, "class", "row row-cols-sm-1");
				builder.OpenElement(7, "div");
				builder.AddAttribute(8, "class", "col text-danger");
				builder.AddContent(9, ConsentSectionStrings["NoDocuments"].Value);
				builder.CloseElement();
				builder.CloseElement();
			}
			else
			{
				builder.OpenElement(10, "div");
				builder.AddAttribute(11, "class", "row row-cols-sm-1");
				builder.OpenElement(12, "div");
				builder.AddAttribute(13, "class", "col");
				builder.AddContent(14, ConsentSectionStrings["AcknowledgeDocument"].Value);
				builder.CloseElement();
				builder.CloseElement();
			}

			foreach (var document in documents)
			{
				builder.OpenElement(15, "div");
				builder.AddAttribute(16, "class", "card document-card");

				builder.OpenElement(17, "div");
				builder.AddAttribute(18, "class", "card-body");
				// Clicking anywhere on the card opens the document's signing page.
				builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument(document)));

				builder.OpenElement(20, "div");
				builder.AddAttribute(21, "class", "row");

				builder.OpenElement(22, "div");
				builder.AddAttribute(23, "class", "col");
				builder.OpenElement(24, "p");
				builder.AddContent(25, document.Name);
				builder.CloseElement();
				builder.CloseElement();

				builder.AddMarkupContent(26, "\r\n\t\t\t\t\t\t");

				builder.OpenElement(27, "div");
				builder.AddAttribute(28, "class", "col-auto");
				// A signed document shows a check mark; an unsigned one shows a View link.
				if (document.SignDate != null)
				{
					builder.AddMarkupContent(29, "<i class=\"fas fa-check text-success\"></i>");
				}
				else
				{
					builder.OpenElement(30, "a");
					builder.AddAttribute(31, "href", "");
					builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument(document)));
					// The anchor has an empty href, so preventing the default action stops the
					// browser from following it and reloading the page.
					builder.AddEventPreventDefaultAttribute(33, "onclick", true);
					builder.AddContent(34, ConsentSectionStrings["View"].Value);
					builder.CloseElement();
				}
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}

			if (showSignBeforeContinueMessage)
			{
				builder.AddMarkupContent(35, "<div class=\"row row-cols-sm-1\"><div class=\"col text-error\">\r\n\t\t\t\t\tAll documents must be signed before continuing\r\n\t\t\t\t</div></div>");
			}

			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "row justify-content-end");

			// Add Applicant appears only when the application allows more than one borrower and
			// just one has been entered so far.
			if (NavigationContext.Application.MaximumNumberOfBorrowers > 1 && NavigationContext.Application.NumberOfBorrowers == 1)
			{
				builder.OpenElement(38, "div");
				builder.AddAttribute(39, "class", "col-auto");
				builder.OpenElement(40, "button");
				builder.AddAttribute(41, "type", "button");
				builder.AddAttribute(42, "disabled", isBusy);
				builder.AddAttribute(43, "class", "btn btn-primary");
				builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAddApplicantClicked()));
				builder.AddContent(45, "Add Applicant");
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.OpenElement(46, "div");
			builder.AddAttribute(47, "class", "col-auto");
			builder.OpenElement(48, "button");
			builder.AddAttribute(49, "type", "button");
			builder.AddAttribute(50, "class", "btn btn-primary");
			builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
			// Submit stays disabled while busy or while any document is unsigned.
			builder.AddAttribute(52, "disabled", isBusy || isDisabled);
			builder.AddContent(53, "Submit");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
