/*
 * Backs a Blazor component for the personal property section. It exposes that section's
 * configuration and data from the bound application, reruns template scripts after an application
 * update, and keeps a busy flag set through a callback.
 */
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.PersonalPropertySection
{
	public partial class PersonalPropertySection : ComponentBase
	{
		[Parameter]
		public LoanApplication.UI.Model.LoanApplication? Application { get; set; }

		[CascadingParameter] private SectionNavigationContext NavigationContext { get; set; }
		[Inject] private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

		private bool isBusy = false;

		/// <summary>
		/// Both properties read through Application, so they assume the parameter has been
		/// supplied.
		/// </summary>
		private PersonalPropertySectionConfiguration Configuration => Application.PersonalPropertySection.Configuration;
		private PersonalPropertySectionData Data => Application.PersonalPropertySection.Data;

		private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
		{
			// The section index is looked up by this section's type rather than stored.
			await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection, Application.ApplicationId, NavigationContext.GetSectionIndex(ApplicationSectionType.PersonalPropertyInformation), NavigationContext.Application, false);
		}

		private void BusyChanged(bool newBusy)
		{
			// The flag only changes here.
			isBusy = newBusy;
		}
	}
}
