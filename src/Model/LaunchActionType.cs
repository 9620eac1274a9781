/*
 * Actions that can be taken at launch. Error = 0 is the default, so an unassigned value of this
 * type reads as Error.
 */
using FluentValidation;
using Telerik.Blazor.Components;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum LaunchActionType
{
    Error = 0,
    Logout = 1,
    Login = 2,
    Continue = 3,
    PreQualification = 4
}
