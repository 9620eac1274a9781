/*
 * Validates the applicant's general details (name, contact, SSN, birth date, consents and optional
 * account credentials) with FluentValidation rules built once in the constructor. Most rules are
 * switched on or off by a GeneralSectionConfiguration that each condition reads from the
 * validation context under the key "SectionConfiguration". The private When… helpers wrap that
 * lookup so groups of rules apply only for a given configuration value. Two rules reach outside
 * the data: username availability asks the profile provider asynchronously, and phone verification
 * checks a flag set on the data.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.App.Components.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;

public class GeneralSectionDataValidator : AbstractValidator<GeneralSectionData>
{
  private readonly IStringLocalizer<GeneralSectionStrings> _generalSectionResource;
  /// <summary>
  /// Used only by IsUserNameAvailable, so availability checks depend on this provider.
  /// </summary>
  private readonly IProfileProvider _profileProvider;

  public GeneralSectionDataValidator(
          IStringLocalizer<GeneralSectionStrings> generalSectionResource,
          IProfileProvider profileProvider
          )
  {
    _generalSectionResource = generalSectionResource;
    _profileProvider = profileProvider;

    // Each name rule first applies the configurable required check, then the name-character check,
    // then a length cap: 64 for first name, 32 for middle and last.
    RuleFor(data => data.FirstName)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.FirstName, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "FirstNameRequired")
              .ValidName()
              .WithResourceMessage(_generalSectionResource, "FirstNameNumbersNotAllowed")
              .MaximumLength(64);

    RuleFor(data => data.MiddleName)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.MiddleName, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "MiddleNameRequired")
              .ValidName()
              .WithResourceMessage(_generalSectionResource, "MiddleNameNumbersNotAllowed")
              .MaximumLength(32);

    RuleFor(data => data.LastName)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.LastName, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "LastNameRequired")
              .ValidName()
              .WithResourceMessage(_generalSectionResource, "LastNameNumbersNotAllowed")
              .MaximumLength(32);

    RuleFor(data => data.Suffix)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.Suffix, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "SuffixRequired");

    RuleFor(data => data.EmailAddress)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.EmailAddress, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "EmailRequired")
           .MaximumLength(48);

    // The format check is wrapped so that a blank optional email is not reported as invalid;
    // emptiness is left to the required rule above.
    When(data => !string.IsNullOrWhiteSpace(data.EmailAddress), () =>
    {
      RuleFor(data => data.EmailAddress)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .WithResourceMessage(_generalSectionResource, "EmailInvalid");
    });

    RuleFor(data => data.PrimaryPhoneTypeId)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.PrimaryPhoneTypeId, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "PhoneTypeRequired");

    // Exactly one of these two blocks applies, chosen by UseUsaPhoneFormat. In USA format the
    // number must be empty or exactly 10 characters, all digits.
    WhenUseUsaPhoneFormatIs(true, () =>
    {
      RuleFor(data => data.PrimaryPhoneNumber)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.PrimaryPhoneNumber, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "PhoneNumberRequired")
           .LengthOrEmpty(10)
           .WithResourceMessage(_generalSectionResource, "PhoneNumberTenDigits")
           .OnlyNumbers();
    });

    // Outside USA format the number may hold up to 24 characters, limited by the character class
    // passed to Only.
    WhenUseUsaPhoneFormatIs(false, () =>
    {
      RuleFor(data => data.PrimaryPhoneNumber)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.PrimaryPhoneNumber, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "PhoneNumberRequired")
           .MaximumLength(24)
           .Only("^[0-9-()\\s]*$");

    });

    // Length and digit checks are skipped for a null or empty SSN via
    // ApplyConditionTo.CurrentValidator, which scopes each Unless to the validator just before it.
    // The last-four check still runs, so an empty SSN fails when SsnLast4 is set.
    RuleFor(data => data.SSN)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.SSN, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "SSNRequired")
           .Length(9)
           .WithResourceMessage(_generalSectionResource, "MustHave9Digits", "SSN/ITIN")
           .Unless(data => string.IsNullOrEmpty(data.SSN), FluentValidation.ApplyConditionTo.CurrentValidator)
           .OnlyNumbers()
           .WithResourceMessage(_generalSectionResource, "SSNOnlyNumbers")
           .Unless(data => string.IsNullOrEmpty(data.SSN), FluentValidation.ApplyConditionTo.CurrentValidator)
           .Must((data, SSN) => IsMatchLast4Ssn(data.SsnLast4, SSN))
           .WithResourceMessage(_generalSectionResource, "SSNLast4Verify");

    // The comparison with SSN is skipped when SSN is empty, but the last-four check runs on the
    // confirmation value itself.
    RuleFor(data => data.ConfirmSSN)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.ConfirmSSN, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "ConfirmSSNRequired")
           .Equal(data => data.SSN)
           .WithResourceMessage(_generalSectionResource, "SSNMustMatch")
           .Unless(data => string.IsNullOrEmpty(data.SSN), FluentValidation.ApplyConditionTo.CurrentValidator)
           .Must((data, SSN) => IsMatchLast4Ssn(data.SsnLast4, SSN))
           .WithResourceMessage(_generalSectionResource, "SSNLast4Verify");

    RuleFor(data => data.HeardAboutId)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.HeardAboutId, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "HeardAboutRequired");

    RuleFor(data => data.IsMilitary)
           .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.IsMilitary, "SectionConfiguration")
           .WithResourceMessage(_generalSectionResource, "MilitaryStatusRequired");

    RuleFor(data => data.BirthDate)
              .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.BirthDate, "SectionConfiguration")
              .WithResourceMessage(_generalSectionResource, "BirthDateRequired")
              .LessThan(DateTime.Now.Date)
              .WithResourceMessage(_generalSectionResource, "BirthDateIsPast")
              .GreaterThan(new DateTime(1900, 01, 01))
              .WithResourceMessage(_generalSectionResource, "BirthDateRequired");

    // The consent check receives the configured ConsentDocuments list, the message key and the
    // configuration key.
    RuleFor(data => data.SelectedConsentDocumentIds)
        .RequireSelectedDocumentWhenConfigured(
            (GeneralSectionConfiguration configuration) => configuration.ConsentDocuments,
            _generalSectionResource,
            "ConsentsRequired",
            "SectionConfiguration");

    // Username and password rules apply only when the configuration allows creating a user.
    WhenAllowUserCreation(() =>
    {
      RuleFor(data => data.Username)
          .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.Username, "SectionConfiguration")
          .WithResourceMessage(_generalSectionResource, "UserNameRequired");

      // ApplyConditionTo.AllValidators makes the blank-username condition cover both the async
      // availability lookup and the length cap, so no provider call is made for a blank username.
      RuleFor(data => data.Username)
        .MustAsync(IsUserNameAvailable)
        .WithResourceMessage(_generalSectionResource, "UserNameNotAvailable")
        .MaximumLength(128)
        .When(data => !string.IsNullOrWhiteSpace(data.Username), ApplyConditionTo.AllValidators);

      RuleFor(data => data.Password)
            .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.Password, "SectionConfiguration")
            .WithResourceMessage(_generalSectionResource, "PasswordRequired");

      WhenPasswordRequireDigit(true, () =>
      {
        RuleFor(data => data.Password)
              .Matches("[0-9]")
              .WithResourceMessage(_generalSectionResource, "PasswordDigit");
      });

      WhenPasswordRequireSpecial(true, () =>
      {
        // Passes when the password contains at least one character from SpecialChars; a null
        // password fails.
        RuleFor(data => data.Password)
              .Must((data, val) => { return data.Password != null && data.Password.IndexOfAny(SpecialChars) != -1; })
              .WithResourceMessage(_generalSectionResource, "PasswordSpecial");
      });

      // The block is entered only when the password is shorter than the configured minimum, and
      // the rule inside always fails to report that message. A null password gives a null length,
      // the comparison is false, and no length error is raised.
      WhenPasswordLength(true, () =>
      {
        RuleFor(data => data.Password)
              .Must((data, val) => { return false; })
              .WithResourceMessage(_generalSectionResource, "PasswordLength");
      });

      // Equal compares with Password as entered, so a mismatch is reported even when both fields
      // are optional.
      RuleFor(data => data.ConfirmPassword)
            .HasValueWhenApplicationFieldRequired((GeneralSectionConfiguration configuration) => configuration.ConfirmPassword, "SectionConfiguration")
            .WithResourceMessage(_generalSectionResource, "ConfirmPasswordRequired")
            .Equal(data => data.Password)
            .WithResourceMessage(_generalSectionResource, "ConfirmPasswordMatch");
    });

    // MustVerifyPhone decides from the primary phone type whether verification is needed. When it
    // does, the number fails until IsPhoneNumberVerified is true, whatever its format.
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").MustVerifyPhone(data.PrimaryPhoneTypeId), () =>
    {
      RuleFor(data => data.PrimaryPhoneNumber)
          .Must((data, val) =>
          {
            return data.IsPhoneNumberVerified;
          })
          .WithResourceMessage(_generalSectionResource, "PhoneNumberVerify");

    });

  }

  private void WhenAllowUserCreation(Action action)
  {
    // Reads AllowUserCreation afresh on each validation, so one validator instance can serve
    // different configurations.
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").AllowUserCreation, action);
  }

  private void WhenUseUsaPhoneFormatIs(bool value, Action action)
  {
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").UseUsaPhoneFormat == value, action);
  }

  private void WhenPasswordRequireDigit(bool value, Action action)
  {
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").PasswordDigitRequired == value, action);
  }

  private void WhenPasswordRequireSpecial(bool value, Action action)
  {
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").PasswordSpecialRequired == value, action);
  }

  private void WhenPasswordLength(bool value, Action action)
  {
    // Unlike its siblings, this condition compares the configured minimum with the current
    // password length.
    When((data, context) => context.GetConfigurationFromContext<GeneralSectionData, GeneralSectionConfiguration>("SectionConfiguration").PasswordMinLength > data.Password?.Length , action);
  }

  /// <summary>
  /// Delegates to the profile provider with the cancellation token passed through; the result is
  /// true when the name may be used.
  /// </summary>
  private async Task<bool> IsUserNameAvailable(string userName, CancellationToken cancellation)
  {
    return await _profileProvider.IsUsernameAvailable(userName, cancellation);
  }

  /// <summary>
  /// Ten characters; a password needs at least one of them when special characters are required.
  /// </summary>
  private static readonly char[] SpecialChars = "!@#$%^&*()".ToCharArray();

  /// <summary>
  /// Compares the last four characters of a full SSN with a separately stored last-four value.
  /// </summary>
  private bool IsMatchLast4Ssn(string ssnLast4, string ssn)
  {
    // With no stored last four there is nothing to match against, so any value passes.
    if (string.IsNullOrWhiteSpace(ssnLast4))
    {
      return true;
    }
    // Only a nine-character value is compared; null or any other length fails here, so the range
    // below never sees a short string.
    if (ssn == null || ssn.Length != 9)
    {
      return false;
    }

    // For example, "123456789" gives "6789", which matches a stored "6789" and fails for "1234".
    return ssn[^4..] == ssnLast4;
  }
}
