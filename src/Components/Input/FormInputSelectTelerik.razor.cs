using System.Linq;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using System.Collections.Generic;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input;

public partial class FormInputSelectTelerik : FormInputBase<ApplicationField, string>
{

	[Parameter]
	public bool ForceSelectionOnSingleItem { get; set; } = true;

	[Parameter]
	public Dictionary<string, string> OptionList { get; set; }

	public override string InputCssClass
	{
		get
		{
			var valid = EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty;
			return "form-select " + valid;
		}
	}

	/// <summary>
	/// Will determine if the `item` selection should be forced and will
	/// disallow changing of the `item`
	/// </summary>
	bool IsForcedSelection
		=> ForceSelectionOnSingleItem && OptionList.Count == 1;

	protected override void OnParametersSet()
	{
		// This will set the initial value
		// if its the only item and no value has been pushed yet
		base.OnParametersSet();

		if (IsForcedSelection && string.IsNullOrWhiteSpace(CurrentValueAsString))
		{
			// This uses the dictionary value, matching ValueField="Value" in the markup. The key
			// is never bound.
			CurrentValueAsString = OptionList.First().Value;
		}
	}
	
	/// <summary>
	/// Method is used to force all external text inputs to conform to an expected `TValue` object through it's understanding of the `TValue` type.
	/// Such as when using a `string` type with a `decimal?` type then this method would return `false`.
	/// </summary>
	/// <param name="value">Any `string` value sent to the input, this is usually when `InputBase` initalized with `FormatValueAsString`.</param>
	/// <param name="result">The parsed value when successful.</param>
	/// <param name="validationErrorMessage">Error thrown when parsing fails.</param>
	/// <returns>
	/// Used to determine if the external `string` input contained a vaild parsible `TValue` type.
	/// </returns>
	protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
	{
		// Any string is accepted as is, including values not in OptionList.
		result = value;
		validationErrorMessage = null;
	
		return true;
	}
}
