/*
 * Holds an array of State entries under the Items property.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class StateResult
{
	public State[] Items { get; set; }
}
