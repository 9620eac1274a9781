/*
 * Visibility levels for a form field. It adds None = 0 ahead of Hidden, Optional and Required,
 * which keep the same values 1–3 as in the V2 enum.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum ApplicationFieldVisibility
{
    None = 0,
    Hidden = 1,
    Optional = 2,
    Required = 3
}
