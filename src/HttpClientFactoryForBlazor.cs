using Flurl.Http;
using Flurl.Http.Configuration;
using System.Net;
using static System.Net.WebRequestMethods;

namespace Zenlaria.Lms.App.LoanApplication.UI
{
	/// <summary>
	/// Handler for Flurl clients in the browser; each setting is guarded because WebAssembly may
	/// not support it.
	/// </summary>
	public class HttpClientFactoryForBlazor : DefaultHttpClientFactory
    {
		public override HttpMessageHandler CreateMessageHandler()
		{
			var handler = new HttpClientHandler();
			try
			{
				// IMPORTANT: This prevents the client from sending the session cookie back to the server. 
				// This breaks impersonation logic: if the user is already logged in as a Lender, any portal page will immediately send them back to their own portal.
				handler.UseCookies = false;
			}
			catch (PlatformNotSupportedException) { }
			// The browser handles automatic redirects, not the C# client. Without this, C# tries to fetch the HTML of the target site directly, which fails.
			if (handler.SupportsRedirectConfiguration)
				handler.AllowAutoRedirect = false;
			// Only gzip and deflate are requested; other encodings are left undecoded.
			if (handler.SupportsAutomaticDecompression)
			{
				try
				{
					handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
				}
				catch (PlatformNotSupportedException) { }
			}
			// The handler is returned even when none of the optional settings could be applied.
			return handler;
		}
	}
}
