/*
 * A validator with no rules, so every instance passes validation.
 */
using FluentValidation;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public class NoopTestValidator<T> : AbstractValidator<T>
{
    public NoopTestValidator()
    {

    }
}
