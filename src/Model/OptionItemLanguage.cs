/*
 * One option's text in a single language, with that language's id, locale, culture and display
 * name.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public class OptionItemLanguage
{
    public uint LanguageId { get; set; }
    public string Item { get; set; }
    public string Locale { get; set; }
    public string CultureName { get; set; }
    public string LanguageName { get; set; }    
}
