using System.Globalization;
using ILogger = Serilog.ILogger;

namespace Zenlaria.App.Components.Helper;

/// <summary>
/// A phone number kept as its national digits and shown in the national format of a culture's
/// region, e.g. "(555) 123-4567" for a 10-digit US number. Regions without a format of their own
/// use the US one.
/// </summary>
public class PhoneNumber
{
    private static readonly Dictionary<string, (string CountryCode, string Pattern)> Formats = new()
    {
        ["US"] = ("1", "(###) ###-####"),
        ["CA"] = ("1", "(###) ###-####"),
        ["PR"] = ("1", "(###) ###-####"),
        ["MX"] = ("52", "## #### ####"),
    };

    private readonly string digits;
    private readonly string countryCode;

    /// <summary>
    /// Keeps the digits of the phone; a leading country code of the culture's region is dropped.
    /// </summary>
    public PhoneNumber(string phone, CultureInfo culture, ILogger logger)
    {
        var format = FormatFor(culture);
        countryCode = format.CountryCode;
        digits = new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
        if (digits.Length == countryCode.Length + format.Pattern.Count(c => c == '#') && digits.StartsWith(countryCode))
        {
            digits = digits[countryCode.Length..];
        }
        if (digits.Length == 0)
        {
            logger?.Warning("Phone number {Phone} has no digits", phone);
        }
    }

    /// <summary>
    /// Returns the number in the culture's national format, prefixed with "+country code" when
    /// asked, with all but the last four digits shown as '*' when masked, or the fallback (logged)
    /// when the number does not fit the format.
    /// </summary>
    public string FormattedDisplay(CultureInfo culture, bool includeCountryCode, bool maskDigits, string fallback, ILogger logger)
    {
        var pattern = FormatFor(culture).Pattern;
        if (digits.Length != pattern.Count(c => c == '#'))
        {
            logger?.Warning("Phone number {Digits} cannot be formatted for {Culture}", digits, culture?.Name);
            return fallback;
        }

        var shown = maskDigits ? new string('*', digits.Length - 4) + digits[^4..] : digits;
        var next = 0;
        var text = new string(pattern.Select(c => c == '#' ? shown[next++] : c).ToArray());
        return includeCountryCode ? $"+{countryCode} {text}" : text;
    }

    private static (string CountryCode, string Pattern) FormatFor(CultureInfo culture)
    {
        var name = culture?.Name ?? string.Empty;
        var region = name.Length > 3 ? name[^2..].ToUpperInvariant() : "US";
        return Formats.GetValueOrDefault(region, Formats["US"]);
    }
}
