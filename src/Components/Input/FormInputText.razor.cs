using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input;

public partial class FormInputText : FormInputBase<ApplicationField, string>
{
	[Inject]
	public AppJavascript AppJavascript { get; set; }

    /// <summary>
    /// Will set the maximum number of characters this field supports. By default it sets the length to `256`.
    /// </summary>
    [Parameter]
	public int? MaxLength { get; set; }

    /// <summary>
    /// Will set the placeholder of the control. Placeholder text will show when the input is empty and lose focus.
    /// </summary>
	[Parameter]
	public string Placeholder { get; set; }

    /// <summary>
    /// This will call into the Javascript Layer and set an oberver on the input to mask the provided text.
    /// The symbol `*` can be used to signify a place with any type of character whereas `#` which signifies integers.
    /// Values should be seperated by `-` symbol. An example for a phone number would be `(#)###-####`.
    /// </summary>
	[Parameter]
	public string MaskPattern { get; set; }

    /// <summary>
    /// Used to tell the input what it characters should be allow to be used. The input has two values
    /// `NUMBER` & `NO-NUMBER`, where `NUMBER` tell the input it can only enter numbers and `NO-NUMBER` will
    /// not allow any numbers to be typed into the input. If no `CharactersAllowed` is passed
    /// will be just a generic `string` input.
    /// </summary>
	[Parameter]
	public string CharactersAllowed { get; set; }

	[Parameter]
	public EventCallback OnBlur { get; set; }

	[Parameter]
	public string Type { get; set; } = "text";


	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);

        // The mask is attached once, on the first render, so a later change to MaskPattern or Id
        // is not applied.
        if(!string.IsNullOrEmpty(MaskPattern) & firstRender)
            await this.AppJavascript.MaskInput(this.Id, this.MaskPattern);
	}

	protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
	{
		result = value;
		validationErrorMessage = null;
		return true;
	}

	protected void OnValueChangedNoNumbers(string value)
	{
		// Clearing the box is always allowed.
		if (value != "")
		{
			char[] val = value.ToCharArray();

			// Only the last character is checked. A pasted value with digits before its last
			// character passes, and a rejected keystroke simply leaves the old value.
			if (!char.IsNumber(val[val.Length - 1]))
				CurrentValueAsString = value;
		}
		else
		{
			CurrentValueAsString = "";
		}
	}

	protected void OnValueChangedOnlyNumbers(string value)
	{
		if (value != "")
		{
			char[] val = value.ToCharArray();

			// Only the last character is checked, so "a1" is accepted while "1a" is rejected.
			// char.IsNumber also accepts Unicode numerals, not just 0 to 9.
			if (char.IsNumber(val[val.Length - 1]))
				CurrentValueAsString = value;
		}
		else
		{
			CurrentValueAsString = "";
		}
	}
}
