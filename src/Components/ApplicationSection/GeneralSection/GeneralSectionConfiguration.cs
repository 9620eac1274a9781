/*
 * Holds the title, field definitions and settings for a general applicant-details section: name,
 * contact, birth date, SSN, login credentials, referral source, military status and consents. Its
 * one method decides whether a chosen phone type needs text verification. It reads
 * IsTextVerificationEnabled and PhoneTypesToVerify, so set those before calling it.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.GeneralSection;

public class GeneralSectionConfiguration
{
    public string Title { get; set; }

    public ApplicationField FirstName { get; set; }
    public ApplicationField MiddleName { get; set; }
    public ApplicationField LastName { get; set; }

    public ApplicationField Suffix { get; set; }
    public Dictionary<string, string> SuffixSelectList { get; set; }

    public ApplicationField EmailAddress { get; set; }

    public ApplicationField PrimaryPhoneNumber { get; set; }
    public ApplicationOptionField<OptionItem> PrimaryPhoneTypeId { get; set; }

    /// <summary>
    /// Returns true only when an id is given, verification is enabled, and the list holds that id.
    /// For example, id 2 with list {1, 2} gives true, and a null or empty list gives false.
    /// </summary>
    public bool MustVerifyPhone(uint? phoneTypeId) {
        if (!phoneTypeId.HasValue) {
            return false;
        }

        if (!this.IsTextVerificationEnabled) {
            return false;
        }
        if (this.PhoneTypesToVerify == null || !this.PhoneTypesToVerify.Any()) {
            return false;
        }

        return this.PhoneTypesToVerify.Contains(phoneTypeId.Value);
    }

    public ApplicationField BirthDate { get; set; }

    public ApplicationField SSN { get; set; }
    public ApplicationField ConfirmSSN { get; set; }

    public ApplicationField Username { get; set; }

    public ApplicationField Password { get; set; }
    public ApplicationField ConfirmPassword { get; set; }

    public ApplicationOptionField<OptionItem> HeardAboutId { get; set; }

    public ApplicationOptionField<Item<bool>> IsMilitary { get; set; }

    public string ConsentsTitle { get; set; }

    public ApplicationConsent[] ConsentDocuments { get; set; }

    public bool AllowUserCreation { get; set; }
    public bool? UseUsaPhoneFormat { get; set; }
    public bool IsTextVerificationEnabled { get; set; }
    /// <summary>
    /// Null is treated the same as an empty list.
    /// </summary>
    public uint[] PhoneTypesToVerify { get; set; }

    public int PasswordMinLength { get; set; }
    public bool PasswordDigitRequired { get; set; }
    public bool PasswordSpecialRequired { get; set; }
}
