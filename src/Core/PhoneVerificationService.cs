/*
 * Wraps the phone verification provider in two steps: starting verification for a number, then
 * confirming the PIN the user enters. Each provider response is recorded with the tracker together
 * with the application id. Responses are turned into flags the UI can act on: whether an error
 * occurred, whether a PIN is still needed, and whether the number is confirmed.
 */
using Zenlaria.App.Components;
using Zenlaria.App.Components.Instrumentation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public class PhoneVerificationService
{
    private readonly PhoneVerifyProvider phoneVerifyProvider;
    private readonly ITracker tracker;
    
    public PhoneVerificationService(PhoneVerifyProvider phoneVerifyProvider, ITracker tracker)
    {
        this.phoneVerifyProvider = phoneVerifyProvider ?? throw new ArgumentNullException(nameof(phoneVerifyProvider));
        this.tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
    }
    
    public async Task<BeginVerificationResult> BeginVerification(Guid applicationId, string phoneNumber)
    {
        var request = new PhoneVerifyRequest
        {
            PhoneNumber = phoneNumber,
            Type = MessageTriggerCategory.NotSpecified,
            GroupType = Api.Enumeration.Sbt.SbtGroupType.NotSpecified
        };

        var response = await phoneVerifyProvider.BeginVerification(request, CancellationToken.None);
        
        // The event is recorded before the response is interpreted, so every attempt is logged,
        // including skipped and failed ones.
        await tracker.RecordEvent(nameof(BeginVerification), new {applicationId, phoneNumber, response});

        // Received SKIP from the request, our cue that we can bypass phone verification for this session.
        if(response.Result && response.Message.ToUpper() == "SKIP")
        {
            return new BeginVerificationResult
            {
                HasError = false,
                ErrorMessage = string.Empty,
                NeedsConfirmation = false
            };
        }
        
        // An error is reported only when the call failed and carries a non-zero error code; a
        // failure with code 0 falls through and still asks for a PIN.
        if (!response.Result && response.ErrorCode != 0)
        {
            return new BeginVerificationResult
            {
                HasError = true,
                ErrorMessage = response.Message,
                NeedsConfirmation = false
            };
        }
        
        return new BeginVerificationResult
        {
            HasError = false,
            ErrorMessage = string.Empty,
            NeedsConfirmation = true
        };
    }
    
    public async Task<ConfirmVerificationResult> Confirm(Guid applicationId, string phoneNumber, string pin)
    {
        var confirmRequest = new PhoneConfirmationRequest
        {
            PhoneNumber = phoneNumber,
            Type = MessageTriggerCategory.NotSpecified,
            Pin = pin
        };

        var response = await phoneVerifyProvider.ConfirmVerification(confirmRequest, CancellationToken.None);

        await tracker.RecordEvent("ConfirmVerification", new {applicationId, phoneNumber, response});

        // Any non-zero error code counts as an error even if Result is true, and IsConfirmed then
        // passes that Result through unchanged.
        if (response.ErrorCode != 0)
        {
            return new ConfirmVerificationResult
            {
                HasError = true,
                ErrorMessage = response.Message,
                IsConfirmed = response.Result
            };
        }
        if (response.Result)
        {
            return new ConfirmVerificationResult
            {
                HasError = false,
                ErrorMessage = string.Empty,
                IsConfirmed = response.Result
            };
        }
        
        // Code 0 with a false Result is reported as not confirmed, with no error, so the user can
        // try again.
        return new ConfirmVerificationResult
        {
            HasError = false,
            ErrorMessage = string.Empty,
            IsConfirmed = false
        };
    }
}
