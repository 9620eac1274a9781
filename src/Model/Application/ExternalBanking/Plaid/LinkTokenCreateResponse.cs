/*
 * Holds the Plaid link-token creation reply; Newtonsoft maps the snake_case keys by attribute and
 * matches Expiration by name, ignoring case.
 */
using Newtonsoft.Json;

using System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model.Application.ExternalBanking.Plaid
{
    public class LinkTokenCreateResponse
    {
        [JsonProperty("link_token")]
        public string LinkToken { get; set; }
        public DateTime Expiration { get; set; }
        [JsonProperty("request_id")]
        public string RequestId { get; set; }

    }
}
