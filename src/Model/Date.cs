/*
 * A date kept as three separate, unparsed strings for month, day and year.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class Date
{
    public string Month { get; set; }

    public string Day { get; set; }

    public string Year { get; set; }
}
