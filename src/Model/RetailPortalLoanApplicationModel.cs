/*
 * Flattens one loan application for a retail portal view: customer, state, location, loan, status
 * and partner fields, flags that choose which actions and alerts appear with their hint texts, and
 * error, e-sign, disbursement and document counts.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class RetailPortalLoanApplicationModel
{
    /// <summary>
    /// This int Id sits beside the uint ApplicationId and the ApplicationGuid, and nothing in this
    /// class ties the three together.
    /// </summary>
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public string CustomerFullName { get; set; }
    public int StateId { get; set; }
    public string StateAbbrev { get; set; }
    public string PhoneNumber { get; set; }
    public string PhoneType { get; set; }
    public string EmailAddress { get; set; }
    public DateTime ApplicationCreatedDt { get; set; }
    public int ApplicationAge { get; set; }
    public int LocationId { get; set; }
    public string LocationName { get; set; }
    public decimal LoanAmount { get; set; }
    /// <summary>
    /// Kept as raw JSON text, and this class never parses it.
    /// </summary>
    public string JsonData { get; set; }
    public int StatusId { get; set; }
    public string StatusName { get; set; }
    public int LoanId { get; set; }
    public string LoanPublicId { get; set; }
    /// <summary>
    /// Every Show flag is a plain bool that defaults to false, so each action or alert stays hidden
    /// until it is set to true.
    /// </summary>
    public bool ShowSubmitDocuments { get; set; }
    public bool ShowRequestResponse { get; set; }
    public string RequestResponseHint { get; set; }
    public bool ShowRetrieveDocuments { get; set; }
    public bool ShowDelete { get; set; }
    public bool ShowNewMsgAlert { get; set; }
    public bool ShowNotSubmittedDocAlert { get; set; }
    public bool ShowNotSignedLoanDocsAlert { get; set; }
    public bool ShowSendEsignLink { get; set; }
    public bool ShowDisburseFunds { get; set; }
    public string ReferenceNumber { get; set; }
    public uint ApplicationId { get; set; }
    public Guid ApplicationGuid { get; set; }
    public int ApplicationStatus { get; set; }
    public uint LeadId { get; set; }
    public int LeadStatus { get; set; }
    public uint PartnerLocationId { get; set; }
    public string PartnerLocationName { get; set; }
    public uint PartnerUserId { get; set; }
    public string PartnerUserName { get; set; }
    public string RequestedDocsHint { get; set; }
    public string RetrieveDocsHint { get; set; }
    public string DeleteHint { get; set; }
    public uint? Version { get; set; }

    public byte PartnerType { get; set; }

    /// <summary>
    /// Starts as an empty string, not null, so it can be read without a null check.
    /// </summary>
    public string ErrorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Has three states: null until it is set, then true or false.
    /// </summary>
    public bool? IsError { get; set; } = null;

    public bool IsEsignDeferred { get; set; } = false;

    public bool IsEsignComplete { get; set; }

    public bool IsWorkflowComplete { get; set; }

    public bool IsPendingDisbursement { get; set; } = false;

    /// <summary>
    /// Defaults to 0, which matches the false default of IsPendingDisbursement.
    /// </summary>
    public decimal DisbursementAmount { get; set; } = 0;

    public uint DocumentsOutstanding { get; set; } = 0;

    public string CustomerPortalAccessUri { get; set; }
}
