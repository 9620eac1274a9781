/*
 * A named option whose enum value is nullable, so an entry may carry no value.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class EnumOption<TEnum> where TEnum : struct
{
    public string Name { get; set; }

    public TEnum? Value { get; set; }
}
