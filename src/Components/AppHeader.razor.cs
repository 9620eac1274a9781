/*
 * Renders a navigation header with an optional home link and English/Spanish culture buttons,
 * built by hand in BuildRenderTree rather than from markup. After the first render it asks the
 * browser script for the forced language and shows the header only when that value is not
 * "English". It then subscribes to SessionContext events so that later language or login changes
 * redraw it. Picking a culture stores it through the script and reloads the page, so the new
 * culture takes effect on the next load rather than in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.Api.Enumeration;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

public class AppHeader : ComponentBase
{
	[Inject]private AppJavascript AppJavascript { get; set; }
	[Inject]private NavigationManager NavigationManager { get; set; }
	[Inject]private IStringLocalizer<MiscStrings> MiscStrings { get; set; }
	[Inject]private SessionContext SessionContext { get; set; }
	bool showHeader { get; set; }
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			// A null from the script counts as empty, so a missing value shows the header; the
			// script call can only run after the first render, hence the explicit StateHasChanged
			// to redraw with the new flag.
			showHeader = (await AppJavascript.GetForceLanguage()??"")!="English";
		    StateHasChanged();

			// Subscribing only on the first render attaches each handler once per component
			// instance.
			SessionContext.OnForceLanguageChanged += OnForceLanguageChanged;

			SessionContext.OnLoginChanged += OnLoginChanged;
		}

        await base.OnAfterRenderAsync(firstRender);
	}

	//If ForceLanguage is set, and current culture is not US english, switch 
	private async void OnForceLanguageChanged(object sender, EventArgs ev)
	{
		// Hides the header whenever a language is forced; e.g. ForceLanguage true in an es-US
		// session hides it and then switches to en-US, which reloads the page.
		showHeader = !SessionContext.ForceLanguage;
		StateHasChanged();
		if(SessionContext.ForceLanguage && System.Globalization.CultureInfo.CurrentCulture.Name != uSEnglishName)
		{
			await ChangeCulture(uSEnglishName);
		}
	}
	
	string uSEnglishName = "en-US";
	string uSSpanish = "es-US";

	/// <summary>
	/// Marks the button of the culture currently in effect as active, so after the reload the
	/// chosen language shows highlighted.
	/// </summary>
	private string GetCultureButtonClass(string name)
	{
		if (System.Globalization.CultureInfo.CurrentCulture.Name == name)
			return "btn btn-sm active";
		else
			return "btn btn-sm";
	}

	private async Task ChangeCulture(string name)
	{
		//Don't need to change the culture if we are already in it
		if(System.Globalization.CultureInfo.CurrentCulture.Name == name)
			return;

		// The culture is stored first so that the reloaded page starts up in it.
		await AppJavascript.SetCulture(name);
		await AppJavascript.ReloadPage();
	}


	private void GoHome()
	{
		// The customer portal base URL gets "/home" appended, e.g. a base of X navigates to
		// X/home.
		var loginUrl = SessionContext.RelatedProducts.CustomerPortalUrl;
		NavigationManager.NavigateTo($"{loginUrl}/home", false);	
	}

	/// <summary>
	/// Only redraws; BuildRenderTree reads IsAuthenticated and UserKind afresh, so the home link
	/// appears or disappears to match the new login state.
	/// </summary>
	void OnLoginChanged(object sender, EventArgs ev)
	{
	    StateHasChanged();
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Nothing renders until the first-render check sets showHeader, so the header starts
		// hidden.
		if (!showHeader)
			return;

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "navigation");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "header container");

		// The home link is offered only to signed-in users who are not employees.
		if (SessionContext.IsAuthenticated && SessionContext.UserKind != UserKind.Employee)
		{
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "home");
			builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
			builder.AddMarkupContent(7, "<span class=\"k-icon k-i-home\"></span>");
			builder.OpenElement(8, "label");
			builder.AddAttribute(9, "class", "home-text");
			builder.AddContent(10, MiscStrings["Home"].Value);
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "nav-btns");

		builder.OpenElement(13, "button");
		builder.AddAttribute(14, "id", "culture-en-us");
		builder.AddAttribute(15, "type", "button");
		builder.AddAttribute(16, "class", GetCultureButtonClass(uSEnglishName));
		builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeCulture(uSEnglishName)));
		builder.AddContent(18, MiscStrings["English"].Value);
		builder.CloseElement();

		builder.OpenElement(19, "button");
		builder.AddAttribute(20, "id", "culture-en-us");
		builder.AddAttribute(21, "type", "button");
		builder.AddAttribute(22, "class", GetCultureButtonClass(uSSpanish));
		builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeCulture(uSSpanish)));
		builder.AddContent(24, MiscStrings["Spanish"].Value);
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}
}
