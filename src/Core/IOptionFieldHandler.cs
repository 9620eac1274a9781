/*
 * Converts option inputs between option objects, string values, typed values and display text.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Core;

public interface IOptionFieldHandler<TOption, TValue>
{
    bool Parse(string value, out TValue result);
    bool GetOption(TValue value, IEnumerable<TOption> allOptions, out TOption parsedValue);
    string GetValue(TOption option);
    string GetDisplay(TOption option);
}
