/*
 * A field that also carries its selectable items of the given option type.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class ApplicationOptionField<TOption> : ApplicationField
{
    public TOption[] Items { get; set; }
}
