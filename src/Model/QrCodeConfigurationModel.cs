/*
 * Per-company QR code settings: a base URL plus the text for an invalid code in English and in
 * Spanish.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model
{
    [ExcludeFromCodeCoverage]
    public class QrCodeConfigurationModel
    {
        public uint CompanyId { get; set; }

        public string QrCodeBaseUrl { get; set; }
        public string QrCodeInvalidEnglish { get; set; }
        public string QrCodeInvalidSpanish { get; set; }
    }
}
