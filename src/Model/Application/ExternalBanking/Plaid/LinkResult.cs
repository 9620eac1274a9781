namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.ExternalBanking.Plaid
{
    /// <summary>
    /// What the Plaid Link script hands back, read with System.Text.Json under Plaid's own
    /// snake_case names; error stays null on success.
    /// </summary>
    public class LinkResult
    {
        public string public_token { get; set; }
        public object error { get; set; }
    }
}
