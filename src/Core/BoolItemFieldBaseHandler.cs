/*
 * Parses item field text into a bool, accepting only "true" or "false" in any letter case.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Core
{

	public class BoolItemFieldBaseHandler : ItemFieldBaseHandler<bool>
	{
		protected override bool TryParse(string value, out bool parsedValue)
#nullable disable
			=> bool.TryParse(value, out parsedValue);
	}

}
