/*
 * Generic pair of a display name and a typed value.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class Item<TValueType>
{
    public string Name { get; set; }

    public TValueType Value { get; set; }
}
