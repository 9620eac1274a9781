/*
 * Outcomes for an existing-customer check: one continues and three are prompts. Continue = 0 is
 * the default for an unset value.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum CustomerExistsAction
{
	Continue = 0,
	PromptLogin = 1,
	PromptRegister = 2,
	PromptHelp = 3
}
