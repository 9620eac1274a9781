/*
 * One selectable option with its text, an optional sort position and an entry per language.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model
{
    public class OptionItem
    {
        public uint OptionItemId { get; set; }
        public string Item { get; set; }
        public uint? SortOrder { get; set; }
        public OptionItemLanguage[] Languages { get; set; }
    }

}
