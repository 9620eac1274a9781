using Microsoft.AspNetCore.Components;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

public partial class LoadingSpinner : ComponentBase
{
	/// <summary>
	/// Represents a visual element to display before the loading spinner.
	/// </summary>
	[Parameter]
	public RenderFragment Before { get; set; }

	/// <summary>
	/// Represents a visual element to display after the loading spinner.
	/// </summary>
	[Parameter]
	public RenderFragment After { get; set; }
}
