/*
 * Fetches reference data and configuration for the loan application UI from the API the session
 * points at: option lists by class, states, selectable stores, feature flags and rule values. The
 * first four methods authenticate with the session's API key only. The two rule lookups send only
 * the session's bearer token, so they rely on AuthenticationToken being set. Each method is one
 * independent request and reads SessionContext at call time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Zenlaria.Lms.Api.Enumeration.Rules;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Shared.Api.Models.System;

namespace Zenlaria.Lms.App.LoanApplication.UI.Providers;

public class SystemProvider
{
	private readonly SessionContext sessionContext;

	public SystemProvider(SessionContext sessionContext)
	{
		this.sessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
	}

	public async Task<OptionItem[]?> GetOptionItems(OptionClass optionClass, CancellationToken cancellation)
	{
		// Uses the enum member's name, not its number, so a member named Foo gives
		// .../api/options/classes/Foo/items.
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("x-api-key", this.sessionContext.ApiKey)
			.AppendPathSegment("/api/options/classes")
			.AppendPathSegment(Enum.GetName(optionClass))
			.AppendPathSegment("items")
			.GetJsonAsync<OptionItem[]?>(cancellation);
	}

	public async Task<StateResult?> GetStates(CancellationToken cancellation)
	{
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("x-api-key", this.sessionContext.ApiKey)
			.AppendPathSegment("api/system/states")
			.GetJsonAsync<StateResult>(cancellation);
	}

	public async Task<SelectableStoreResult?> GetSelectableStores(CancellationToken cancellation)
	{
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("x-api-key", this.sessionContext.ApiKey)
			.AppendPathSegment("api/CustomerPortal/store/selectable")
			.GetJsonAsync<SelectableStoreResult>(cancellation);
	}

	/// <summary>
	/// The int is appended as its decimal text; no cancellation token is passed.
	/// </summary>
	public async Task<bool> GetFeatureFlag(int featureFlagType)
	{
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("x-api-key", this.sessionContext.ApiKey)
			.AppendPathSegment("api/System/GetFeatureFlag")
			.AppendPathSegment(featureFlagType)
			.GetJsonAsync<bool>();
	}

	public async Task<string> GetRuleValue(Rule rule, uint storeId, uint loanModelId)
	{
		// The rule is cast to uint, so its numeric value goes in the path, unlike GetOptionItems;
		// the body is returned as an unparsed string.
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("Authorization", "Bearer " + this.sessionContext.AuthenticationToken)
			.AppendPathSegment("api/System/GetRuleValue")
			.AppendPathSegment((uint)rule)
			.AppendPathSegment(storeId)
			.AppendPathSegment(loanModelId)
			.GetStringAsync();
	}
	
	public async Task<List<ZenlariaRule>?> GetRuleValues(List<Rule> rules, uint storeId, uint loanModelId)
	{
		// Store and loan model ids go in the path while the list of rules is posted as the JSON
		// body; the reply is parsed as a list of ZenlariaRule.
		return await this.sessionContext.RelatedProducts.ApiUrl
			.WithHeader("Authorization", "Bearer " + this.sessionContext.AuthenticationToken)
			.AppendPathSegment("api/System/GetRuleValues")
			.AppendPathSegment(storeId)
			.AppendPathSegment(loanModelId)
			.PostJsonAsync(rules)
			.ReceiveJson<List<ZenlariaRule>>();
	}
}
