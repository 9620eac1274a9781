/*
 * Builds the section configuration with localized Yes/No default options, and copies the answer
 * between the section data and the application model in both directions.
 */
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.LoanApplicationLinkSection;

public class LoanApplicationLinkSectionMapper
{
    public async Task<LoanApplicationLinkSectionConfiguration> LoadConfiguration(ConfigurationLoadingHelper helper, CancellationToken cancellation)
    {
		// Yes maps to true and No to false, and both names are taken from the resource strings
		// through the helper.
		var defaultItems = new Item<bool>[]
		{
			new Item<bool>
			{
				Name = helper.ResourceString(nameof(LoanApplicationLinkSectionStrings.Yes)),
				Value = true
			},
			new Item<bool>
			{
				Name = helper.ResourceString(nameof(LoanApplicationLinkSectionStrings.No)),
				Value = false
			}
		};

		var configuration = new LoanApplicationLinkSectionConfiguration
		{
		    Title = helper.Title,
			LoanApplicationLink = helper.CreateOptionField(ApplicationFieldType.LoanApplicationLink, defaultItems, nameof(LoanApplicationLinkSectionStrings.LoanApplicationLink)),
            };

		return configuration;
    }

	public void MapToApplication(ApplicationModel application, LoanApplicationLinkSectionData? data)
	{
		// Always replaces the model with a new one; null data stores a null answer rather than
		// leaving the previous model in place.
		application.LoanApplicationLink = new LoanApplicationLinkModel { LoanApplicationLink = data?.LoanApplicationLink };
	}

	public LoanApplicationLinkSectionData MapToSection(ApplicationModel application)
	{
		var data = new LoanApplicationLinkSectionData
		{
			LoanApplicationLink = application?.LoanApplicationLink?.LoanApplicationLink
		};
		return data;
	}
}
